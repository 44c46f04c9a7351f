using System.ComponentModel;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Base of the P360 open-project screens' view models: each screen says how it moves on and how its help is
    /// invoked, and tells its listeners through property-change notifications.
    /// </summary>
    internal abstract class P360OpenProjectViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public abstract void MoveToNextScreen(object obj);

        public abstract void HelpInvoked(object obj);

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>The P360 open-project list screen's view model: the text that filters the listed projects.</summary>
    internal class P360OpenProject_ProjectsListViewModel : P360OpenProjectViewModel
    {
        private string m_filter = string.Empty;

        public string Filter
        {
            get { return m_filter; }
            set
            {
                m_filter = value ?? string.Empty;
                RaisePropertyChanged("Filter");
            }
        }

        public override void MoveToNextScreen(object obj)
        {
            RaisePropertyChanged("MoveToNextScreen");
        }

        public override void HelpInvoked(object obj)
        {
            RaisePropertyChanged("HelpInvoked");
        }
    }
}

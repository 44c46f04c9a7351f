/*
 * Abstract base for share-project screen view models. Its constructor wraps the four abstract
 * actions (next screen, try BIM Docs, back to BIM Team and help) in P360RelayCommand objects that
 * views can bind buttons to. Subclasses call RaisePropertyChanged to notify bindings through
 * INotifyPropertyChanged.
 */
using System;
using System.Windows.Input;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public abstract class P360ShareProjectViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        public abstract void MoveToNextScreen(object obj);
        public abstract void TryBIMDocsScreen(object obj);
		public abstract void BackToBIMTeamScreen(object obj);
		public abstract void HelpInvoked(object obj);

        private ICommand _NextScreenCommand;
        public ICommand NextScreenCommand
        {
            get { return _NextScreenCommand; }
            set { _NextScreenCommand = value; }
        }

        private ICommand _HelpCommand;
        public ICommand HelpCommand
        {
            get { return _HelpCommand; }
            set { _HelpCommand = value; }
        }


        private ICommand _TryBIMDocsCommand;
        public ICommand TryBIMDocsCommand
        {
            get { return _TryBIMDocsCommand; }
            set { _TryBIMDocsCommand = value; }
        }

        private ICommand _KeepBIMTeamCommand;
        public ICommand KeepBIMTeamCommand
        {
            get { return _KeepBIMTeamCommand; }
            // In the constructor this command is wired to BackToBIMTeamScreen.
            set {  _KeepBIMTeamCommand = value;  }
        }

        /// <summary>
        /// The delegates bind to the subclass overrides, which run only when a command executes,
        /// not during construction. The setters are public, so callers can replace any of these
        /// commands later.
        /// </summary>
        public P360ShareProjectViewModel()
        {
            NextScreenCommand = new P360RelayCommand(new Action<object>(MoveToNextScreen));

            TryBIMDocsCommand = new P360RelayCommand(new Action<object>(TryBIMDocsScreen));
            KeepBIMTeamCommand = new P360RelayCommand(new Action<object>(BackToBIMTeamScreen));

            HelpCommand = new P360RelayCommand(new Action<object>(HelpInvoked));
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copying the handler to a local first means a subscriber removed on another thread
        /// between the null check and the call cannot cause a null invocation.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>

    /// Base class that includes INotifyPropertyChanged 

    /// </summary>

    public class DataSourceItem : INotifyPropertyChanged
    {
        /// <summary>

        /// PropertyChanged event

        /// </summary>

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>

        /// Notify PropertyChanged event with a changed property

        /// </summary>

        /// <param name="propertyName">The name of the changed property</param>

        protected internal void NotifyPropertyChanged(
            [CallerMemberName]string propertyName = null)
        {
            // Raises nothing when no one subscribes. With no argument, CallerMemberName supplies
            // the calling member's name, so a setter can call it bare.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

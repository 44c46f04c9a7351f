using System.ComponentModel;
using System.Windows;

using Autodesk.ProcessPower.PnPProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Base class to AdminPrjBackup ViewModels
    /// </summary>
    public abstract class AdminProjectBackupVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Initializes a new instance
        /// </summary>
        public AdminProjectBackupVM()
            : base()
        { }

        /// <summary>
        /// Implements INotifyPropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Implements PropertyChanged, a utility method to raise property changed event. 
        /// </summary>
        /// <param name="propertyName"></param>
        protected void RaisePropertyChanged(string propertyName)
        {
            // Copying the delegate keeps the null check and the call on the same handler list,
            // even if a subscriber is removed between them.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            { 
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

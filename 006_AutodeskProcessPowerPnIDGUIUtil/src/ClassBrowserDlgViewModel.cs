/*
 * Holds the class tree items for a class browser dialog and raises PropertyChanged so that bound
 * views can refresh when a caller reports a change.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public class ClassBrowserDlgViewModel : INotifyPropertyChanged
    {
        #region Events
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When no name is passed, CallerMemberName fills in the name of the calling property or
        /// method.
        /// </summary>
        protected internal void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Properties
        /// <summary>
        /// Assigning this list does not raise PropertyChanged; call NotifyPropertyChanged with
        /// "ClassItems" to refresh bindings.
        /// </summary>
        public List<ClassTreeItem> ClassItems { get; set; }
        #endregion
    }
}

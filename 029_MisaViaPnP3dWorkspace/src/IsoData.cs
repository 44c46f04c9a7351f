using System.ComponentModel;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using acAppSerVices = Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using AcEd = Autodesk.AutoCAD.EditorInput;

namespace MisaVia.PnP3dWorkspace
{
    /// <summary>
    /// iso ui data
    /// </summary>
    public class IsoData : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members
        /// <summary>
        /// when property changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region public methods
        /// <summary>
        /// protected internal. can be accessed from ui.
        /// </summary>
        /// <param name="propertyName"></param>
        protected internal void NotifyPropertyChanged(string propertyName)
        {
            // Without listeners the event is null and nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

    }
}

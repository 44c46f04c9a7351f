using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    /// <summary>
    /// Class for ControlValve Browser's ViewModel
    /// </summary>
    public class ControlValveBrowserViewModel : INotifyPropertyChanged
    {
        #region Member Variables and Proeprties
        /// <summary>
        /// ValveBodies
        /// </summary>
        private List<ClassTreeItem> m_valveBodies;

        /// <summary>
        /// ValveActuators
        /// </summary>
        private List<ClassTreeItem> m_valveActuators;

        /// <summary>
        /// PreviewImage
        /// </summary>
        private BitmapImage m_previewImage;

        /// <summary>
        /// IsSubstituteEnabled
        /// </summary>
        private bool m_isSubstituteEnabled;

        /// <summary>
        /// Property change event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies changes in properties
        /// </summary>
        /// <param name="propertyName">name of the UI property mapped to the Value</param>
        protected internal void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Nothing is raised when no handler is attached. The event is read once, so a handler
            // removed meanwhile does not cause a null call.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// ValveBodies
        /// </summary>
        public List<ClassTreeItem> ValveBodies
        {
            get { return m_valveBodies; }
            // CallerMemberName passes "ValveBodies", so bindings receive the property's own name,
            // and renaming the property renames the event. It fires even when the same list is set
            // again. Adding to or removing from the list raises nothing; only assigning a new list
            // notifies the screen.
            set { m_valveBodies = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// ValveActuators
        /// </summary>
        public List<ClassTreeItem> ValveActuators
        {
            get { return m_valveActuators; }
            set { m_valveActuators = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// PreviewImage
        /// </summary>
        public BitmapImage PreviewImage
        {
            get { return m_previewImage; }
            set { m_previewImage = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// IsSubstituteEnabled
        /// </summary>
        public bool IsSubstituteEnabled
        {
            get { return m_isSubstituteEnabled; }
            set { m_isSubstituteEnabled = value; NotifyPropertyChanged(); }
        }

        #endregion
    }
}

/*
 * Bindable item pairing a property name with a string value and an optional display label.
 */
using System.ComponentModel;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public class OverrideItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChange(string propertyname)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyname));
        }

        private string m_property;
        private string m_displayName;
        public string Property
        {
            get {
                return m_property; 
            }
            set
            {
                // Only "Property" is announced here, even when DisplayName is falling back to this
                // value.
                m_property = value;
                OnPropertyChange("Property");
            }
        }
        /// <summary>
        /// Plain auto-property, so changes to Value raise no PropertyChanged.
        /// </summary>
        public string Value { get; set;}
        public string DisplayName
        {
            get
            {
                // Only null triggers the fallback. An empty label stays empty rather than showing
                // Property.
                if (m_displayName == null)
                    return Property;
                else
                    return m_displayName;
            }
            set
            {
                m_displayName = value;
                OnPropertyChange("DisplayName");
            }
        }
    }
}

/*
 * Bindable row for a settings display whose Value setter pushes each new value through
 * UpdateAction before notifying the view. IsEnabled, IsReadOnly and Value raise PropertyChanged;
 * the other properties do not.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using Autodesk.ProcessPower.PartsRepository;
namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public class DisplaySetting : INotifyPropertyChanged
    {
        public string DisplayName { get; set; }        
        

        public event PropertyChangedEventHandler PropertyChanged;

        public IEnumerable<Object> Source { get; set; }
        private bool m_isEnabled = true;
        public bool IsEnabled
        {
            get
            {
                return m_isEnabled;
            }
            set
            {
                // Notifies on every set, even when the value is unchanged.
                m_isEnabled = value;
                OnPropertyChange("IsEnabled");
            }
        }
        private bool m_bIsReadOnly = false;
        public bool IsReadOnly 
        {
            get
            {
                return m_bIsReadOnly;
            }
            set
            {
                m_bIsReadOnly = value;
                OnPropertyChange("IsReadOnly");
            }
        }

        private object m_value;
        public object Value
        {
            get
            {
                return m_value;
            }
            set
            {
                // Kept so a failed update can be rolled back.
                object oldValue = m_value;
                try
                {
                    m_value = value;
                    // The field is set before the callback, so UpdateAction sees the new value
                    // already stored in Value.
                    UpdateAction?.Invoke(value);
                    OnPropertyChange("Value");
                }
                catch(Exception)
                {
                    // If UpdateAction or a handler throws, the old value is restored and the
                    // exception is swallowed; when UpdateAction throws, no change notification is
                    // raised.
                    m_value = oldValue;
                }
                
            }

        }
        public bool IsImage { get; set; }
        public Action<Object> UpdateAction { get; set; }

        public void OnPropertyChange(string propertyname)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyname));
        }
    }
}

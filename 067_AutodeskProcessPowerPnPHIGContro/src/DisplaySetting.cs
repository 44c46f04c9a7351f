using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Autodesk.ProcessPower.PnPHIGControls
{
    /// <summary>
    /// One row of an editable settings grid. DynamicDataTemplateSelector picks its editor from
    /// Source, the type of Value and IsImage.
    /// </summary>
    public class DisplaySetting : INotifyPropertyChanged
    {
        #region Local Field
        private bool m_bIsReadOnly=false;
        private object m_value;
        private bool m_isEnabled = true;
        #endregion

        #region Properties
        public string DisplayName { get; set; }
        public System.Windows.TextAlignment TextAlignment { get; set; } = TextAlignment.Center;
        public event PropertyChangedEventHandler PropertyChanged;

        // if Source is not null, will show as comboBox
        public IEnumerable<object> Source { get; set; }

        /// <summary>
        /// Notifies on every set, even when the value is unchanged.
        /// </summary>
        public bool IsEnabled
        {
            get => m_isEnabled;

            set
            {
                m_isEnabled = value;
                OnPropertyChange("IsEnabled");
            }
        }
        public bool IsReadOnly
        {
            get => m_bIsReadOnly;

            set
            {
                m_bIsReadOnly = value;
                OnPropertyChange("IsReadOnly");
            }
        }


        public virtual object Value 
        {
            get => m_value;

            // The value is stored before UpdateAction runs, so the action sees the new value. If
            // the action throws, the old value is restored, no change is raised and the exception
            // does not propagate.
            set
            {
                var OldValue = m_value;
                try
                {
                    m_value = value;
                    UpdateAction?.Invoke(value);
                    OnPropertyChange("Value");
                }
                catch (Exception)
                {
                    m_value = OldValue;
                }
            }
        }



        /*
         *  Gets or Sets if the value of item is an url of a image or not.
         *  If it's true, it will render it as a image.
         */
        public bool IsImage { get; set; }

        /*
         *  Gets or Sets an action that will executed when user change the data in the UI.
         */
        public Action<object> UpdateAction { get; set; }

        public virtual void OnPropertyChange(string propertyname)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyname));
        }

        #endregion
    }
}

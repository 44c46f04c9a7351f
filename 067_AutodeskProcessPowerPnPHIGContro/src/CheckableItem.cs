/*
 * Represents one named entry in a check list, with checked and enabled flags. Each set of Name,
 * IsChecked or IsEnabled raises PropertyChanged, so bound views refresh; new items start enabled.
 */
using System.ComponentModel;

namespace Autodesk.ProcessPower.PnPHIGControls
{
    public class CheckableItem : INotifyPropertyChanged
    {
        private string m_name;
        private bool m_isChecked;
        private bool m_isEnabled = true;

        public CheckableItem(string name, bool isChecked = false)
        {
            m_name = name;
            m_isChecked = isChecked;
        }


        public string Name
        {
            get => m_name;

            set
            {
                m_name =value;
                NotifyPropertyChanged("Name");
            }
        }

        public bool IsChecked 
        {
            get => m_isChecked;

            set
            {
                // The event fires on every assignment, even when the new value equals the old one.
                m_isChecked = value;
                NotifyPropertyChanged("IsChecked");
            }
        }

        public bool IsEnabled 
        {
            get => m_isEnabled;

            set
            {
                m_isEnabled = value;
                NotifyPropertyChanged("IsEnabled");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers nothing is raised, so properties can be set before any binding
            // attaches.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

}

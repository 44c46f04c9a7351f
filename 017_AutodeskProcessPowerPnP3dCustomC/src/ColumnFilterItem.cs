/*
 * Models one value in a column filter dropdown: its stored Name, a DisplayName that turns the
 * IDS_ALL entry into blank text, and a check state. Only Check_Status raises PropertyChanged, and
 * this is what lets an owning model refresh its checked-value summary.
 */
using System.ComponentModel;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary.Properties;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class ColumnFilterItem : INotifyPropertyChanged
    {
        private string m_name = string.Empty;

        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                // Setting Name raises no PropertyChanged, so bindings to Name or DisplayName do
                // not refresh on their own after a rename.
                m_name = value;
            }
        }



        public string DisplayName
        {
            get
            {
                // This is an exact, case-sensitive match, unlike the OrdinalIgnoreCase checks in
                // the template selectors. An entry named "all" in different casing keeps its text
                // here.
                if (Name == Resources.IDS_ALL)
                    return string.Empty;
                    
                else
                    return Name;
            }
        }

        private bool m_check_status;



        public ColumnFilterItem(string name, bool ischecked)
        {
            m_name = name;
            m_check_status = ischecked;
        }

        public override string ToString()
        {
            // Returns DisplayName, so a control that shows the item as plain text shows the
            // IDS_ALL entry as an empty string.
            return DisplayName;
        }


        public bool Check_Status
        {
            get
            {
                return m_check_status;
            }
            set
            {
                m_check_status = value;
                OnPropertyChanged("Check_Status");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

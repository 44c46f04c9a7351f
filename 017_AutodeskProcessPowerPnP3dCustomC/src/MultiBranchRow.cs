/*
 * Bindable row for a branch legend table: whether the branch is used, its legend symbol and name,
 * and a priority kept as text. Each setter raises PropertyChanged with its own property name so
 * grid bindings refresh.
 */
using System.Windows;
using System.Windows.Controls;

using Autodesk.ProcessPower.PartsRepository.Specification;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    using System.ComponentModel;

    public class MultiBranchRow : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion


        #region Helper
        /// <summary>
        /// Does nothing when no handler is attached; public so callers can announce a change for
        /// any name.
        /// </summary>
        public void OnPropertyChange(string propertyname)
        {
            if (PropertyChanged != null)
            {
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyname);
                PropertyChanged(this, args);
            }
        }
        #endregion

        private bool isUsed = false;
        private string m_strLegendSymbol = string.Empty;
        private string m_strLegendName = string.Empty;
        private string m_strPriority = string.Empty;

        /// <summary>
        /// Writes the fields directly, so construction raises no notifications.
        /// </summary>
        public MultiBranchRow(bool used, string symbol, string name, string priority)
        {
            this.isUsed = used;
            this.m_strLegendSymbol = symbol;
            this.m_strLegendName = name;
            this.m_strPriority = priority;
        }

        public bool IsUsedBranch
        {
            get
            {
                return isUsed;
            }
            // Setters notify even when the new value equals the old one.
            set
            {
                isUsed = value;
                OnPropertyChange("IsUsedBranch");
            }
        }

        public string LegendSymbol
        {
            get
            {
                return m_strLegendSymbol;
            }
            set
            {
                m_strLegendSymbol = value;
                OnPropertyChange("LegendSymbol");
            }
        }

        public string LegendName
        {
            get
            {
                return m_strLegendName;
            }
            set
            {
                m_strLegendName = value;
                OnPropertyChange("LegendName");
            }
        }

        /// <summary>
        /// Priority is text, so any ordering by it is string ordering, for example "10" before "9".
        /// </summary>
        public string Priority
        {
            get
            {
                return m_strPriority;
            }
            set
            {
                m_strPriority = value;
                OnPropertyChange("Priority");
            }
        }
    }
}

/*
 * Holds one grid row as string-keyed cells, each with a value, tooltip and change and validation
 * flags, next to an optional DataRow. Replacing Row or DataRow raises PropertyChanged with that
 * property's name so bindings refresh. HasChange is worked out from the cell flags on each read
 * and is not stored.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Data;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    internal class GVRow: INotifyPropertyChanged
    {
        private Dictionary<string, GVCell> m_Row = null;
        private DataRow m_DataRow = null;
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChange(string propertyname)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyname));
        }
        public Dictionary<string, GVCell> Row
        {
            get { return m_Row; }
            set { m_Row = value; OnPropertyChange("Row"); }
        }
        public DataRow DataRow
        {
            get
            {
                return m_DataRow;
            }
            set
            {
                m_DataRow = value;
                OnPropertyChange("DataRow");
            }
        }
        public bool HasChange
        {
            get
            {
                // A null or empty cell dictionary counts as unchanged.
                if (m_Row == null || m_Row.Count == 0)
                    return false;

                // Any single cell flagged IsChanged makes the row changed. No PropertyChanged is
                // raised for HasChange, so a binding sees a new value only when it reads it again.
                return m_Row.Values.Any(p => p.IsChanged == true );
            }
        }
    }
    internal class GVCell
    {
        public string ColumnName { get; set; }
        public object Value { get; set; }
        public object ToolTip { get; set; }
        public bool IsChanged { get; set; }
        public bool Validated { get; set; }
    }
}

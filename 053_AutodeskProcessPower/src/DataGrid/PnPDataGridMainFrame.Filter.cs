using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.DataGrid
{
    public partial class PnPDataGridMainFrame
    {
        /// <summary>
        /// Shows the grid rows whose PnPID is in rowIds; with bHideOthers the other rows are hidden, else they keep
        /// their state. Rows are hidden or shown in place, as the general search does.
        /// </summary>
        private void FilterPipingComponents(List<int> rowIds, bool bHideOthers)
        {
            if (m_gridView == null || m_gridView.GridView == null || m_gridView.GridView.DataSource == null || rowIds == null)
                return;
            HashSet<int> ids = new HashSet<int>(rowIds);
            // Hiding the row that holds the current cell is not allowed by DataGridView.
            m_gridView.GridView.CurrentCell = null;
            foreach (DataGridViewRow row in m_gridView.GridView.Rows)
            {
                if (row.IsNewRow)
                    continue;
                object value = row.Cells[PnPDatabase.PnPID].Value;
                int rowId;
                bool match = value != null && int.TryParse(value.ToString(), out rowId) && ids.Contains(rowId);
                if (match)
                    row.Visible = true;
                else if (bHideOthers)
                    row.Visible = false;
            }
        }
    }
}

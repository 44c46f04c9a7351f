/*
 * Orders DataGridView rows by grid Index so the printer's selected rows print in grid order.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.DataGrid
{
    public class PnPDataGridRowComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            try
            {
                // comparer for datagridview rows
                return ((DataGridViewRow)x).Index - ((DataGridViewRow)y).Index;
            }
            catch (Exception) { }
            // Non-row arguments count as equal.
            return 0;
        }
    }
}

/*
 * Orders two list view rows by the text in one chosen column, compared in the current culture
 * without case, and flips the sign of the result for descending order.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>Sorts list view items by the text of one column, in the order given (case ignored).</summary>
    public class ListViewItemComparer : IComparer
    {
        private readonly int m_column;
        private readonly SortOrder m_order;

        public ListViewItemComparer(int column, SortOrder order)
        {
            m_column = column;
            m_order = order;
        }

        public int Compare(object x, object y)
        {
            int result = string.Compare(ColumnText(x as ListViewItem), ColumnText(y as ListViewItem), StringComparison.CurrentCultureIgnoreCase);
            // Only Descending negates the result, so None sorts ascending too. For example,
            // "apple" against "Banana" compares negative, and descending turns that positive so
            // "Banana" comes first.
            return m_order == SortOrder.Descending ? -result : result;
        }

        private string ColumnText(ListViewItem item)
        {
            // A null item, or a column past the row's subitems, reads as empty text, so such rows
            // come before any non-empty text in ascending order.
            return item == null || m_column >= item.SubItems.Count ? string.Empty : item.SubItems[m_column].Text;
        }
    }
}

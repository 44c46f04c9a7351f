using System.ComponentModel;
using System.Data;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>How two values of a column compare when a handler sorts the column its own way.</summary>
    public delegate int PnPSortCompare(object left, object right, PnPColumn column);

    /// <summary>A column about to be sorted by: a handler may set its own comparison and mark the event handled.</summary>
    public class PnPPrepareSortColumnEventArgs : EventArgs
    {
        public PnPPrepareSortColumnEventArgs(PnPColumn sortColumn)
        {
            SortColumn = sortColumn;
        }

        public PnPColumn SortColumn { get; private set; }

        public PnPSortCompare SortCompareOverride { get; set; }

        public bool Handled { get; set; }
    }

    public delegate void PnPPrepareSortColumnEventHandler(object sender, PnPPrepareSortColumnEventArgs args);

    public partial class PnPDataView
    {
        /// <summary>The view's order when a handler's comparison sorts it (indexes into the underlying view), else null.</summary>
        private List<int> m_sortOrder;

        /// <summary>Raised before the view sorts by a column.</summary>
        public event PnPPrepareSortColumnEventHandler PrepareSortColumnEvent;

        /// <summary>The row ids the view was limited to; null when it was not.</summary>
        public PnPRowIdArray RowIdFilter { get; private set; }

        /// <summary>While disconnected, changes of the underlying rows are not announced to the view's listeners.</summary>
        public bool Disconnected { get; set; }

        private int SortedIndex(int index)
        {
            return m_sortOrder == null || index >= m_sortOrder.Count ? index : m_sortOrder[index];
        }

        /// <summary>
        /// Sorts by a result column: a PrepareSortColumnEvent handler may give its own comparison (applied to the
        /// rows in view), else the underlying view sorts by the column's values.
        /// </summary>
        private void SortBy(PropertyDescriptor property, ListSortDirection direction)
        {
            m_sortOrder = null;
            KeyValuePair<PnPTable, PnPColumn> described = m_columns.FirstOrDefault(c => c.Value != null && c.Value.Name == property.Name);
            PnPPrepareSortColumnEventArgs args = described.Value == null ? null : new PnPPrepareSortColumnEventArgs(described.Value);
            if (args != null)
                PrepareSortColumnEvent?.Invoke(this, args);
            if (args == null || !args.Handled || args.SortCompareOverride == null)
            {
                m_view.Sort = "[" + property.Name + "]" + (direction == ListSortDirection.Descending ? " DESC" : string.Empty);
                return;
            }
            m_view.Sort = string.Empty;
            int sign = direction == ListSortDirection.Descending ? -1 : 1;
            m_sortOrder = Enumerable.Range(0, m_view.Count)
                .OrderBy(i => m_view[i][property.Name], Comparer<object>.Create((a, b) => sign * args.SortCompareOverride(a is DBNull ? null : a, b is DBNull ? null : b, args.SortColumn)))
                .ToList();
        }
    }
}

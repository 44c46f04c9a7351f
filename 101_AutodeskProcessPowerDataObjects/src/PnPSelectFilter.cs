using System.ComponentModel;

namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPTable
    {
        /// <summary>A filter over this table's rows (a DataTable.Select expression; empty: every row), to run later.</summary>
        public PnPSelectFilter PrepareFilter(string filter)
        {
            return new PnPSelectFilter(this, filter, null);
        }

        /// <summary>A filter over this table's rows whose results come in the order of the sort items.</summary>
        public PnPSelectFilter PrepareFilter(string filter, List<PnPSortItem> sortItems)
        {
            return new PnPSelectFilter(this, filter, sortItems);
        }
    }

    /// <summary>A prepared select over one table: its filter and the order of its rows.</summary>
    public class PnPSelectFilter : IDisposable
    {
        private readonly PnPTable m_table;
        private readonly string m_filter;
        private readonly List<PnPSortItem> m_sortItems;

        internal PnPSelectFilter(PnPTable table, string filter, List<PnPSortItem> sortItems)
        {
            m_table = table;
            m_filter = filter;
            m_sortItems = sortItems;
        }

        /// <summary>The rows passing the filter (among rowIds when given), sorted by the sort items (nulls first, then by value).</summary>
        public PnPRow[] Execute(PnPRowIdArray rowIds, bool includeDerived, bool cachedOnly)
        {
            PnPRow[] rows = m_table.Select(m_filter, rowIds, includeDerived, cachedOnly, false);
            if (m_sortItems == null || m_sortItems.Count == 0)
                return rows;
            Comparison<PnPRow> compare = (a, b) =>
            {
                foreach (PnPSortItem item in m_sortItems)
                {
                    int c = m_table.AllColumns[item.SortColumn].Compare(a[item.SortColumn], b[item.SortColumn]);
                    if (c != 0)
                        return item.SortDirection == ListSortDirection.Descending ? -c : c;
                }
                return a.RowId.CompareTo(b.RowId);
            };
            List<PnPRow> sorted = new List<PnPRow>(rows);
            sorted.Sort(compare);
            return sorted.ToArray();
        }

        public void Dispose()
        {
        }
    }
}

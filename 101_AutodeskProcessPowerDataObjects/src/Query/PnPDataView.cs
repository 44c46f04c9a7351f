using System.Collections;
using System.ComponentModel;
using System.Data;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// The results of a query (or the rows of a table) as a list of row views, with a filter over the
    /// result columns that can be changed and removed.
    /// </summary>
    public partial class PnPDataView : IEnumerable, IDisposable
    {
        private readonly DataView m_view;
        private readonly PnPQueryRelation m_relation;
        private readonly List<KeyValuePair<PnPTable, PnPColumn>> m_columns;
        private readonly string m_baseFilter;
        private string m_filter = string.Empty;

        public PnPDataView(PnPTable table)
            : this(new PnPQuery(table.Database, new PnPQueryDefinition(null, new PnPTableQuerySpecification(table.Name))))
        {
        }

        /// <summary>The rows of the table (and its derived tables) passing the filter; with rowIds, only those rows.</summary>
        public PnPDataView(PnPTable table, string filter, PnPRowIdArray rowIds)
            : this(new PnPQuery(table.Database, new PnPQueryDefinition(null, new PnPTableQuerySpecification(table.Name))), filter, rowIds)
        {
        }

        public PnPDataView(PnPQuery query)
            : this(query, string.Empty, null)
        {
        }

        public PnPDataView(PnPQuery query, string filter)
            : this(query, filter, null)
        {
        }

        /// <summary>The query's results passing the filter; with rowIds, only those whose leftmost row has one of the ids.</summary>
        public PnPDataView(PnPQuery query, string filter, PnPRowIdArray rowIds)
        {
            PnPQueryRelation relation;
            m_view = query.Run(out relation);
            m_relation = relation;
            m_columns = query.DescribeResults(relation).ToList();
            List<string> parts = new List<string>();
            if (!string.IsNullOrEmpty(m_view.RowFilter))
                parts.Add("(" + m_view.RowFilter + ")");
            if (rowIds != null)
            {
                HashSet<int> keep = new HashSet<int>(rowIds);
                List<int> tuples = new List<int>();
                for (int i = 0; i < relation.Tuples.Count; i++)
                {
                    if (keep.Contains(relation.Tuples[i][0].RowId))
                        tuples.Add(i);
                }
                parts.Add(tuples.Count == 0 ? "1 = 0" : "[" + PnPQueryResultTable.TupleColumn + "] IN (" + string.Join(",", tuples) + ")");
            }
            m_baseFilter = string.Join(" AND ", parts);
            RowIdFilter = rowIds;
            Filter = filter;
        }

        /// <summary>A filter over the result columns, on top of the query's own.</summary>
        public string Filter
        {
            get { return m_filter; }
            set
            {
                m_filter = value ?? string.Empty;
                List<string> parts = new List<string>();
                if (!string.IsNullOrEmpty(m_baseFilter))
                    parts.Add(m_baseFilter);
                if (!string.IsNullOrEmpty(m_filter))
                    parts.Add("(" + PnPTable.DataTableFilter(m_filter) + ")");
                m_view.RowFilter = string.Join(" AND ", parts);
            }
        }

        public void RemoveFilter()
        {
            Filter = string.Empty;
        }

        public int Count
        {
            get { return m_view.Count; }
        }

        public object this[int index]
        {
            get { return new PnPRowView(m_view[SortedIndex(index)], m_relation); }
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < m_view.Count; i++)
                yield return this[i];
        }

        /// <summary>The result columns, each with the table it comes from.</summary>
        public List<KeyValuePair<PnPTable, PnPColumn>> DescribeResults()
        {
            return m_columns;
        }

        /// <summary>The name of the list: the leftmost table's.</summary>
        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            return m_relation.TableNames.Count > 0 ? m_relation.TableNames[0] : string.Empty;
        }

        /// <summary>The rows in view as a table of the result columns.</summary>
        public DataTable GetDataTable()
        {
            DataTable table = m_view.ToTable();
            table.Columns.Remove(PnPQueryResultTable.TupleColumn);
            return table;
        }

        public void Dispose()
        {
            m_view.Dispose();
        }
    }
}

using System.ComponentModel;
using System.Data;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>A query definition run against a database.</summary>
    public partial class PnPQuery : IDisposable
    {
        public PnPQuery(PnPDatabase database, PnPQueryDefinition queryDefinition)
        {
            Database = database;
            QueryDefinition = queryDefinition;
        }

        public PnPDatabase Database { get; private set; }

        public PnPQueryDefinition QueryDefinition { get; private set; }

        /// <summary>Checks the query: its tables, join and result columns, filter and order; throws when one is wrong.</summary>
        public void Prepare()
        {
            PnPQueryRelation relation;
            Run(out relation);
        }

        /// <summary>Runs the query; the results are read one row at a time.</summary>
        public PnPQueryResults Execute()
        {
            PnPQueryRelation relation;
            DataView view = Run(out relation);
            return new PnPQueryResults(this, relation, view);
        }

        /// <summary>The results as a view of the result table, filtered and ordered.</summary>
        internal DataView Run(out PnPQueryRelation relation)
        {
            if (QueryDefinition == null || QueryDefinition.QuerySpecification == null)
                throw new PnPException(PnPCompletionStatus.PnPES_FAIL, "The query has no specification.");
            relation = QueryDefinition.QuerySpecification.Evaluate(Database);
            PnPQueryResultTable result = BuildResult(relation);
            DataView view = new DataView(result.Table);
            view.RowFilter = QueryDefinition.Filter ?? string.Empty;
            if (QueryDefinition.OrderBy != null && QueryDefinition.OrderBy.Count > 0)
            {
                view.Sort = string.Join(", ", QueryDefinition.OrderBy.Select(item =>
                    "[" + item.SortColumn + "]" + (item.SortDirection == ListSortDirection.Descending ? " DESC" : " ASC")));
            }
            m_lastResult = result;
            return view;
        }

        private PnPQueryResultTable m_lastResult;

        /// <summary>The result columns of the last run, with the table each comes from.</summary>
        internal IEnumerable<KeyValuePair<PnPTable, PnPColumn>> DescribeResults(PnPQueryRelation relation)
        {
            return m_lastResult.Columns.Select(c => new KeyValuePair<PnPTable, PnPColumn>(relation.Tables[c.Key], c.Value));
        }

        public void Dispose()
        {
        }
    }
}

using System.Collections.Specialized;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// A query: what it reads (its specification), the result columns (all when no select list), a
    /// filter over the results and their order.
    /// </summary>
    public partial class PnPQueryDefinition
    {
        public PnPQueryDefinition()
        {
        }

        public PnPQueryDefinition(StringCollection selectList, PnPQuerySpecification querySpecification)
        {
            SelectList = selectList;
            QuerySpecification = querySpecification;
        }

        public PnPQuerySpecification QuerySpecification { get; set; }

        /// <summary>The result columns: plain column names or "Table.Column".</summary>
        public StringCollection SelectList { get; set; }

        /// <summary>A filter over the result columns (a DataTable.Select expression).</summary>
        public string Filter { get; set; }

        public List<PnPSortItem> OrderBy { get; set; }
    }
}

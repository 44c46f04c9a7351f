using System.Collections.Specialized;

namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPQueryDefinition
    {
        /// <summary>
        /// A query whose results are grouped by the group columns (one result per distinct set of their
        /// values; none: every result is its own group), with the derived properties computed per group.
        /// </summary>
        public PnPQueryDefinition(StringCollection selectList, PnPQuerySpecification querySpecification, List<PnPDerivedProperty> derivedProperties,
                                  string filter, StringCollection groupBy, List<PnPSortItem> orderBy)
            : this(selectList, querySpecification)
        {
            DerivedProperties = derivedProperties;
            Filter = filter;
            GroupBy = groupBy;
            OrderBy = orderBy;
        }

        public PnPQueryDefinition(StringCollection selectList, PnPQuerySpecification querySpecification, string filter, List<PnPSortItem> orderBy)
            : this(selectList, querySpecification, null, filter, null, orderBy)
        {
        }

        public List<PnPDerivedProperty> DerivedProperties { get; set; }

        /// <summary>The columns whose distinct values form the groups.</summary>
        public StringCollection GroupBy { get; set; }
    }
}

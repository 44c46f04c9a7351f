using System.Collections.Specialized;
using System.Data;

namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPTable
    {
        /// <summary>The distinct values of the columns over the rows that pass the filter (all rows).</summary>
        public DataTable SelectDistinct(StringCollection columns, string filter)
        {
            return SelectDistinct(columns, filter, (PnPRowIdArray)null);
        }
    }
}

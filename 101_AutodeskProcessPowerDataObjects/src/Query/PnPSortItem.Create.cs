/*
 * Builds a sort key in one call, from a result column name and its direction.
 */
using System.ComponentModel;

namespace Autodesk.ProcessPower.DataObjects
{
    public partial struct PnPSortItem
    {
        public PnPSortItem(string sortColumn, ListSortDirection sortDirection)
        {
            SortColumn = sortColumn;
            SortDirection = sortDirection;
        }
    }
}

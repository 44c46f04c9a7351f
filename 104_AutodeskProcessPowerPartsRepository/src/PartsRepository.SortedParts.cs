/*
 * Orders the parts of a type by a list of sort items, each item ascending or descending, comparing
 * column values with ObjectComparer.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PartsRepository
{
    public partial class PartsRepository
    {
        /// <summary>The parts of a type that pass the filter, ordered by the sort items (the first item first).</summary>
        public PartQueryResults SelectParts(string partType, string filter, List<PnPSortItem> sortItems)
        {
            IEnumerable<Part> parts = SelectParts(partType, filter);
            // Stays null until the first sort item, so with no items the parts keep the order
            // SelectParts gives them.
            IOrderedEnumerable<Part> ordered = null;
            foreach (PnPSortItem item in sortItems ?? new List<PnPSortItem>())
            {
                string column = item.SortColumn;
                // Any direction other than Descending sorts ascending.
                bool descending = item.SortDirection == ListSortDirection.Descending;
                // The first item starts the ordering; each later item only breaks ties left by the
                // ones before it.
                if (ordered == null)
                    ordered = descending ? parts.OrderByDescending(p => p[column], new ObjectComparer()) : parts.OrderBy(p => p[column], new ObjectComparer());
                else
                    ordered = descending ? ordered.ThenByDescending(p => p[column], new ObjectComparer()) : ordered.ThenBy(p => p[column], new ObjectComparer());
            }
            return new PartQueryResults((ordered ?? parts).ToArray());
        }
    }
}

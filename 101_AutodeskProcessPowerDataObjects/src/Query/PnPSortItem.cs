using System.ComponentModel;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>One key of a query's order: a result column and its direction.</summary>
    public partial struct PnPSortItem
    {
        public string SortColumn { get; set; }

        public ListSortDirection SortDirection { get; set; }
    }
}

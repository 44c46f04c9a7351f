using System.Data;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>A query result read as a row: the result columns' values, the id of its leftmost table's row.</summary>
    internal sealed class PnPQueryResultRow : PnPRow
    {
        internal PnPQueryResultRow(PnPRow principal, DataRow resultRow)
            : base(principal.Table, resultRow)
        {
            RowId = principal.RowId;
        }
    }
}

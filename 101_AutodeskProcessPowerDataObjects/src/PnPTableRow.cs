using System.Data;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// A row held by a table (PnPTable.NewRow makes them).
    /// </summary>
    public class PnPTableRow : PnPRow
    {
        internal PnPTableRow(PnPTable table, DataRow dataRow)
            : base(table, dataRow)
        {
        }
    }
}

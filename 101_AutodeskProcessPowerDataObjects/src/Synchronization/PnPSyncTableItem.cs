/*
 * Wraps a table row as a sync item, reading its table name, timestamp and values from the row on
 * each call, so later edits to the row show through.
 */
namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    /// <summary>
    /// A row of a table as a sync item.
    /// </summary>
    public class PnPSyncTableItem : IPnPSyncItem
    {
        public PnPSyncTableItem(PnPSyncDbId syncId, PnPRow row)
        {
            SyncId = syncId;
            Row = row;
        }

        public PnPSyncId SyncId { get; private set; }

        public PnPRow Row { get; private set; }

        public string TableName
        {
            get { return Row.Table.Name; }
        }

        public DateTime Timestamp
        {
            // The row keeps its timestamp as ticks.
            get { return new DateTime(Row.Timestamp); }
        }

        public object this[string strColumn]
        {
            get { return Row[strColumn]; }
        }
    }
}

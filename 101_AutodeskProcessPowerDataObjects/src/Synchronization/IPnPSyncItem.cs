namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    /// <summary>
    /// A synchronized object's content: its sync id, table, change time and values by column name.
    /// </summary>
    public interface IPnPSyncItem
    {
        PnPSyncId SyncId { get; }

        string TableName { get; }

        DateTime Timestamp { get; }

        object this[string strColumn] { get; }
    }
}

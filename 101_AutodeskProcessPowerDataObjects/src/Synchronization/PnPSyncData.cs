namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    /// <summary>
    /// One detected change: the object, when it changed and how.
    /// </summary>
    public class PnPSyncData
    {
        public PnPSyncData(PnPSyncId syncId, DateTime timestamp, PnPChangeDataOp operation)
        {
            SyncId = syncId;
            Timestamp = timestamp;
            Operation = operation;
        }

        public PnPSyncId SyncId { get; private set; }

        public DateTime Timestamp { get; private set; }

        public PnPChangeDataOp Operation { get; private set; }
    }
}

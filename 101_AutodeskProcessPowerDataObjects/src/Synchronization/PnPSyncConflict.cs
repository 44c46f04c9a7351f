namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    /// <summary>
    /// A difference found between the two sides (the changes on each side and where their items are
    /// read and written), or an error of the synchronization. Status is SYNC_NOERROR while pending,
    /// STATUS_COMPLETED once resolved, else an error code.
    /// </summary>
    public class PnPSyncConflict
    {
        public const int SYNC_NOERROR = 0;
        public const int STATUS_COMPLETED = 1;
        public const int SYNC_ERROR = 2;
        public const int SYNC_ERROR_NOCOLUMN = 3;
        public const int SYNC_ERROR_NOTABLE = 4;
        public const int SYNC_ERROR_NOROWFORRELATIONSHIP = 5;
        public const int SYNC_CUSTOME_ERROR_BASE = 1000;

        public PnPSyncConflict(PnPSyncConflictType conflictType, PnPSyncId clientSyncId, PnPSyncId serverSyncId, IPnPSyncItemProvider clientItemProvider, IPnPSyncItemProvider serverItemProvider)
        {
            ConflictType = conflictType;
            ClientSyncId = clientSyncId;
            ServerSyncId = serverSyncId;
            ClientItemProvider = clientItemProvider;
            ServerItemProvider = serverItemProvider;
        }

        public PnPSyncConflict(int status, string message)
        {
            ConflictType = PnPSyncConflictType.PNP_SYNC_CONFLICT_NOT_CONFLICT;
            Status = status;
            Data = message;
        }

        /// <summary>A conflict that is no row pair: its status and what it is about (e.g. a duplicated tag).</summary>
        public PnPSyncConflict(int status, object data)
        {
            ConflictType = PnPSyncConflictType.PNP_SYNC_CONFLICT_NOT_CONFLICT;
            Status = status;
            Data = data;
        }

        public PnPSyncConflictType ConflictType { get; private set; }

        public PnPSyncId ClientSyncId { get; set; }

        public PnPSyncId ServerSyncId { get; set; }

        public IPnPSyncItemProvider ClientItemProvider { get; private set; }

        public IPnPSyncItemProvider ServerItemProvider { get; private set; }

        public PnPSyncObjectType ConflictObjectType
        {
            get { return (ServerSyncId ?? ClientSyncId) == null ? PnPSyncObjectType.Item : (ServerSyncId ?? ClientSyncId).ObjectType; }
        }

        public int Status { get; set; }

        public bool Resolved
        {
            get { return Status == STATUS_COMPLETED; }
            set { Status = value ? STATUS_COMPLETED : SYNC_NOERROR; }
        }

        public object Data { get; set; }

        /// <summary>The table of the conflict's row (on the side that holds it), or null.</summary>
        public PnPTable Table
        {
            get
            {
                PnPSyncId id = ServerSyncId ?? ClientSyncId;
                IPnPSyncItemProvider items = ServerSyncId != null ? ServerItemProvider : ClientItemProvider;
                PnPSyncProvider provider = items == null ? null : items.SyncProvider as PnPSyncProvider;
                if (id == null || provider == null || !provider.Database.Tables.Contains(id.TableName))
                    return null;
                return provider.Database.Tables[id.TableName];
            }
        }

        public Exception Error { get; set; }
    }
}

namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    /// <summary>
    /// The sync id of a row or relationship of a database: its GUID plus its id in that database.
    /// </summary>
    public class PnPSyncDbId : PnPSyncId
    {
        public PnPSyncDbId(string tableName, PnPSyncObjectType objectType, Guid rawGuid, int rowId)
            : base(tableName, objectType, rawGuid)
        {
            RowId = rowId;
        }

        public int RowId { get; private set; }
    }
}

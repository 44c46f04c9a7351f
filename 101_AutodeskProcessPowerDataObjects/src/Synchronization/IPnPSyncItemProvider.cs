namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    /// <summary>
    /// Reads and writes the items of one side by sync id. GetItem finds a row by its GUID when
    /// bByGuid is set (ids differ between databases), else by its row id; DeleteItem likewise
    /// (by GUID when not told).
    /// </summary>
    public interface IPnPSyncItemProvider
    {
        IPnPSyncProvider SyncProvider { get; }

        IPnPSyncItem GetItem(PnPSyncId id, bool bByGuid);

        PnPSyncId InsertItem(IPnPSyncItem item, Dictionary<string, object> overrides, bool bNewGuid);

        PnPSyncId InsertItem(IPnPSyncItem item);

        void UpdateItem(IPnPSyncItem src, IPnPSyncItem dst);

        void DeleteItem(PnPSyncId id);

        void DeleteItem(PnPSyncId id, bool bByGuid);
    }
}

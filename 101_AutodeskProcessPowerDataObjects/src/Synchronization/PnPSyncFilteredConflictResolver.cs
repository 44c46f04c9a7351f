namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    /// <summary>
    /// The resolver of the filtered (row set) synchronization; it resolves as the default one.
    /// </summary>
    public class PnPSyncFilteredConflictResolver : PnPSyncDefaultConflictResolver
    {
        public PnPSyncFilteredConflictResolver(PnPSyncDirection dir, PnPSyncConflictResolution res)
            : base(dir, res)
        {
        }
    }
}

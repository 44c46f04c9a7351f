namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    /// <summary>
    /// The agent of a synchronization limited to row sets (see PnPSyncProviderFilter). With
    /// ClosedSet the providers' row sets are taken as complete.
    /// </summary>
    public class PnPSyncAgentFilter : PnPSyncAgent
    {
        public PnPSyncAgentFilter(PnPSyncDirection dir, PnPSyncConflictResolution res)
            : base(dir, res)
        {
            ClosedSet = true;
        }

        public bool ClosedSet { get; set; }
    }
}

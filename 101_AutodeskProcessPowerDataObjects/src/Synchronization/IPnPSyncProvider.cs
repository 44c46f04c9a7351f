namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    /// <summary>
    /// One side of a synchronization: a session is begun, changes are read and written, and the
    /// session is ended against the other side.
    /// </summary>
    public interface IPnPSyncProvider
    {
        PnPDatabase Database { get; }

        void BeginSession();

        void EndSession(IPnPSyncProvider couple);

        PnPSyncData[] SelectChanges(PnPSyncObjectType objectType);

        IPnPSyncItemProvider ItemProvider { get; }
    }
}

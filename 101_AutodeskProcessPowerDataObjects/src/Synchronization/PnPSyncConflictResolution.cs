namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    /// <summary>
    /// Which side's values are kept when the same row changed on both sides.
    /// </summary>
    public enum PnPSyncConflictResolution
    {
        ServerWins = 0,
        ClientWins = 1,
        /// <summary>Each row is relayed from the side it changed on; a row changed on both sides keeps the server's values.</summary>
        eRelayChangesForEachRow = 2,
        RESOLVED_WITHIN_CONTENT_ORDER = eRelayChangesForEachRow
    }
}

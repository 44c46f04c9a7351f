namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    /// <summary>
    /// Which way changes travel: both ways (merge), only from the client to the server, or only from
    /// the server to the client.
    /// </summary>
    public enum PnPSyncDirection
    {
        PNP_SYNC_DIR_MERGE = 0,
        ClientToServer = 1,
        eLocalWorkspaceToExternalDataSource = ClientToServer,
        ServerToClient = 2,
        DownloadOnly = ServerToClient,
        SyncDown = ServerToClient,
        FROM_SERVER = ServerToClient,
        UploadOnly = ClientToServer
    }
}

namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    /// <summary>
    /// Carries each change to the other side as far as the direction allows (client to server,
    /// server to client, or both for a merge). A row changed or added on both sides keeps the
    /// winner's values (the server's unless the client wins); a row deleted on one side and changed
    /// on the other is deleted when the deleting side wins, else written back to it.
    /// </summary>
    public class PnPSyncDefaultConflictResolver : PnPSyncConflictResolver
    {
        public PnPSyncDefaultConflictResolver(PnPSyncDirection dir, PnPSyncConflictResolution res)
            : base(dir, res)
        {
        }

        // A relay (eRelayChangesForEachRow) carries each row from the side it changed on, whatever the direction.
        protected bool ToClient
        {
            get { return Direction != PnPSyncDirection.ClientToServer || Resolution == PnPSyncConflictResolution.eRelayChangesForEachRow; }
        }

        protected bool ToServer
        {
            get { return Direction != PnPSyncDirection.ServerToClient || Resolution == PnPSyncConflictResolution.eRelayChangesForEachRow; }
        }

        protected bool ClientWins
        {
            get { return Resolution == PnPSyncConflictResolution.ClientWins; }
        }

        public override void Resolve(PnPSyncConflict conflict)
        {
            IPnPSyncItemProvider client = conflict.ClientItemProvider;
            IPnPSyncItemProvider server = conflict.ServerItemProvider;
            switch (conflict.ConflictType)
            {
                case PnPSyncConflictType.t10:
                case PnPSyncConflictType.t12:
                    if (ToServer)
                        Copy(client, conflict.ClientSyncId, server);
                    break;
                case PnPSyncConflictType.t11:
                case PnPSyncConflictType.t13:
                    if (ToClient)
                        Copy(server, conflict.ServerSyncId, client);
                    break;
                case PnPSyncConflictType.t1:
                case PnPSyncConflictType.t2:
                    if (ClientWins ? ToServer : !ToClient)
                        Copy(client, conflict.ClientSyncId, server);
                    else
                        Copy(server, conflict.ServerSyncId, client);
                    break;
                case PnPSyncConflictType.t8:
                    if (ToServer)
                        server.DeleteItem(conflict.ClientSyncId);
                    break;
                case PnPSyncConflictType.t9:
                    if (ToClient)
                        client.DeleteItem(conflict.ServerSyncId);
                    break;
                case PnPSyncConflictType.t4:
                    if (ClientWins && ToServer)
                        server.DeleteItem(conflict.ServerSyncId);
                    else if (!ClientWins && ToClient)
                        Copy(server, conflict.ServerSyncId, client);
                    break;
                case PnPSyncConflictType.t5:
                    if (!ClientWins && ToClient)
                        client.DeleteItem(conflict.ClientSyncId);
                    else if (ClientWins && ToServer)
                        Copy(client, conflict.ClientSyncId, server);
                    break;
            }
            conflict.Resolved = true;
        }

        /// <summary>
        /// Writes the source's item over the target's item with the same GUID, or adds it.
        /// </summary>
        protected void Copy(IPnPSyncItemProvider source, PnPSyncId id, IPnPSyncItemProvider target)
        {
            IPnPSyncItem item = source.GetItem(id, false);
            if (item == null)
                return;
            IPnPSyncItem existing = target.GetItem(id, true);
            if (existing == null)
                target.InsertItem(item, null, false);
            else
                target.UpdateItem(item, existing);
        }
    }
}

/*
 * Runs a synchronization between a server provider and a client provider. Synchronize begins a
 * session on the server and then on the client. It collects conflicts, item changes first and
 * relationship changes after, and passes them to the conflict resolver. It then ends the client's
 * session and then the server's. Both providers must be set before Synchronize runs. The Conflicts
 * list is shared state: it is cleared and refilled on each collection.
 */
namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    /// <summary>
    /// Synchronizes a client and a server: begins a session on both, pairs their changes by sync id
    /// into conflicts, has the conflict resolver carry them over, and ends both sessions.
    /// </summary>
    public class PnPSyncAgent
    {
        protected IPnPSyncProvider m_server;
        protected IPnPSyncProvider m_client;
        /// <summary>
        /// Reused across runs. CollectConflicts clears it first, so it holds only the latest
        /// collection.
        /// </summary>
        private PnPSyncConflicts m_conflicts = new PnPSyncConflicts();

        public PnPSyncAgent(PnPSyncDirection dir, PnPSyncConflictResolution res)
        {
            Direction = dir;
            Resolution = res;
            // The default resolver gets the same direction and resolution. Replacing
            // ConflictResolver later leaves Direction and Resolution unchanged.
            ConflictResolver = new PnPSyncDefaultConflictResolver(dir, res);
        }

        public PnPSyncDirection Direction { get; private set; }

        public PnPSyncConflictResolution Resolution { get; private set; }

        public PnPSyncConflicts Conflicts
        {
            get { return m_conflicts; }
        }

        public PnPSyncConflictResolver ConflictResolver { get; set; }

        public IPnPSyncProvider ServerProvider
        {
            get { return m_server; }
            // Setting either side re-couples both. Once both are set, each points at the other
            // whichever was set first.
            set { m_server = value; Couple(); }
        }

        public IPnPSyncProvider ClientProvider
        {
            get { return m_client; }
            set { m_client = value; Couple(); }
        }

        public virtual void Synchronize()
        {
            m_server.BeginSession();
            m_client.BeginSession();
            ToServer();
            // Sessions end in reverse order of their begin, and each side is handed the other as
            // its couple.
            m_client.EndSession(m_server);
            m_server.EndSession(m_client);
        }

        public virtual void CollectConflicts()
        {
            Conflicts.Clear();
            // Items are paired before relationships, so item conflicts come first in the list.
            ProcessSyncData(PnPSyncObjectType.Item, Conflicts);
            ProcessSyncData(PnPSyncObjectType.Relationship, Conflicts);
        }

        protected virtual void ToServer()
        {
            CollectConflicts();
            ResolveConflicts(Conflicts);
        }

        /// <summary>
        /// Pairs both sides' changes of one kind by sync id (both lists sorted) and adds a conflict
        /// for each: t1/t2 changed or added on both sides, t4/t5 deleted on one side and changed on
        /// the other, t8-t13 changed on one side only; a row deleted on both sides needs nothing.
        /// </summary>
        protected void ProcessSyncData(PnPSyncObjectType objectType, PnPSyncConflicts conflicts)
        {
            PnPSyncData[] clientChanges = m_client.SelectChanges(objectType);
            PnPSyncData[] serverChanges = m_server.SelectChanges(objectType);
            int c = 0, s = 0;
            // A merge over two id-sorted lists. For client [A,C] and server [B,C], A comes out
            // alone as client-only, then B as server-only, then C as a pair.
            while (c < clientChanges.Length || s < serverChanges.Length)
            {
                PnPSyncData cdata = c < clientChanges.Length ? clientChanges[c] : null;
                PnPSyncData sdata = s < serverChanges.Length ? serverChanges[s] : null;
                // An exhausted side compares as larger, so the remaining side's entries are taken
                // alone.
                int order = cdata == null ? 1 : sdata == null ? -1 : cdata.SyncId.CompareTo(sdata.SyncId);
                if (order == 0)
                {
                    c++;
                    s++;
                }
                else if (order < 0)
                {
                    // The server entry belongs to a later id. It is left out of this pair and read
                    // again on the next pass.
                    sdata = null;
                    c++;
                }
                else
                {
                    cdata = null;
                    s++;
                }
                PnPSyncConflictType type = ConflictTypeOf(cdata, sdata);
                // t3, deleted on both sides, is the only type not recorded.
                if (type != PnPSyncConflictType.t3)
                    conflicts.Add(new PnPSyncConflict(type, cdata == null ? null : cdata.SyncId, sdata == null ? null : sdata.SyncId, m_client.ItemProvider, m_server.ItemProvider));
            }
        }

        private static PnPSyncConflictType ConflictTypeOf(PnPSyncData cdata, PnPSyncData sdata)
        {
            // Client-only change: for example, an Add with no server entry gives t10.
            if (sdata == null)
                return cdata.Operation == PnPChangeDataOp.Delete ? PnPSyncConflictType.t8 : cdata.Operation == PnPChangeDataOp.Add ? PnPSyncConflictType.t10 : PnPSyncConflictType.t12;
            if (cdata == null)
                return sdata.Operation == PnPChangeDataOp.Delete ? PnPSyncConflictType.t9 : sdata.Operation == PnPChangeDataOp.Add ? PnPSyncConflictType.t11 : PnPSyncConflictType.t13;
            if (cdata.Operation == PnPChangeDataOp.Delete)
                return sdata.Operation == PnPChangeDataOp.Delete ? PnPSyncConflictType.t3 : PnPSyncConflictType.t4;
            if (sdata.Operation == PnPChangeDataOp.Delete)
                return PnPSyncConflictType.t5;
            // Any other pair is t1. For example, a client Add against a server Modify.
            return cdata.Operation == PnPChangeDataOp.Add && sdata.Operation == PnPChangeDataOp.Add ? PnPSyncConflictType.t2 : PnPSyncConflictType.t1;
        }

        protected void ResolveConflicts(PnPSyncConflicts conflicts)
        {
            Resolve(conflicts);
        }

        protected virtual void Resolve(PnPSyncConflicts conflicts)
        {
            // Without a resolver, the collected conflicts stay as they are.
            if (ConflictResolver == null)
                return;
            bool started = ConflictResolver.StartResolving(conflicts);
            if (started)
                ConflictResolver.Resolve(conflicts);
            // DoneResolving always runs. Its flag is true when StartResolving returned false and
            // Resolve was skipped.
            ConflictResolver.DoneResolving(conflicts, !started);
        }

        private void Couple()
        {
            // Only PnPSyncProvider instances take a couple. Other IPnPSyncProvider implementations
            // are left untouched.
            PnPSyncProvider server = m_server as PnPSyncProvider;
            PnPSyncProvider client = m_client as PnPSyncProvider;
            if (server != null)
                server.Couple = m_client;
            if (client != null)
                client.Couple = m_server;
        }
    }
}

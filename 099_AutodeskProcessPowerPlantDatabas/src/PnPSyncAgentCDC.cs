/*
 * Synchronizes a server and a client plant database by collecting change rows from each side,
 * pairing them into conflicts and passing those to a conflict resolver. Synchronize opens a
 * session on both providers, calls CollectConflicts, then Resolve, and then ends both sessions.
 * Each kind of change (metadata, table rows, tags, relationships) is gathered by one task per
 * provider, run in parallel, and the two change arrays are merged in ProcessSyncData, which
 * classifies each pair with MakeConflict. Collection stores metadata conflicts, tag conflicts and
 * per-side counts in fields that Resolve and AllocateCounters read later, so collection must run
 * before resolution.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.ProcessPower.PlantDatabaseReplication;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.PlantDatabaseReplication
{
    public class PnPSyncAgentCDC : PnPSyncAgent
    {
        /// <summary>
        /// Overwritten by every ProcessSyncData call, so after CollectConflicts it reflects
        /// whichever category was merged last (relationships when any table rows changed, otherwise
        /// tags or table rows).
        /// </summary>
        private bool m_bClientChanges;
        private bool m_bServerChanges;
        /// <summary>
        /// Filled by CollectConflicts and consumed by the resolver's ResolveMetadata step; kept
        /// apart from Conflicts, which holds only row and relationship conflicts.
        /// </summary>
        private List<PnPSyncConflict> m_metadataconflicts = new List<PnPSyncConflict>();

        /// <summary>
        /// Replaced only when a row conflict touches PnPTagRegistry; otherwise it keeps its
        /// previous contents, initially an empty list.
        /// </summary>
        private List<PnPSyncConflict> m_tagconflicts = new List<PnPSyncConflict>();

        /// <summary>
        /// Counts table-row conflicts of type t13 (server-only Modify in MakeConflict);
        /// AllocateCounters reserves this many ids on the client database.
        /// </summary>
        private int m_server_inserts = 0;
        /// <summary>
        /// Counts table-row conflicts of type t12 (client-only Modify); AllocateCounters reserves
        /// this many ids on the server database.
        /// </summary>
        private int m_client_inserts = 0;
        /// <summary>
        /// Same as the two counters above, but for relationship conflicts, and allocated against
        /// the RelationshipSystem counter instead.
        /// </summary>
        private int m_rel_server_inserts = 0;
        private int m_rel_client_inserts = 0;

        public PnPSyncAgentCDC(PnPSyncDirection dir, PnPSyncConflictResolution res) :
            base(dir, res)
        {

        }

        public bool HasClientChanges
        {
            get { return m_bClientChanges; }
        }

        public bool HasServerChanges
        {
            get { return m_bServerChanges; }

        }

        /// <summary>
        /// Runs the collectors in a fixed order: metadata first, then table rows, then tags only if
        /// a row conflict involved PnPTagRegistry, then relationships only if either side had any
        /// changed rows at all.
        /// </summary>
        public override void CollectConflicts()
        {
            Conflicts.Clear();
            m_metadataconflicts =  CollectMeatadataConflicts();
            bool bHasTags = false;
            int c_ch = 0;
            int s_ch = 0;
            // The first out parameter of CollectTableConflicts is the server change count, so c_ch
            // holds the server count and s_ch the client count; the later calls pass them
            // positionally as server flag then client flag, which keeps the two sides matched.
            var list = CollectTableConflicts(out c_ch, out s_ch);
            foreach (var c in list)
            {
                var sid = c.ServerSyncId as PnPSyncDbId;
                var cid = c.ClientSyncId as PnPSyncDbId;
                // The table name is checked on both ids because a conflict from one side only has
                // a null id on the other side.
                if ((sid != null && string.Compare(sid.TableName, "PnPTagRegistry", StringComparison.OrdinalIgnoreCase) == 0) ||
                        (cid != null && string.Compare(cid.TableName, "PnPTagRegistry", StringComparison.OrdinalIgnoreCase) == 0))
                {
                    bHasTags = true;
                }
                PnPDbReplicator.Log(LogLevel.Debug, string.Format("Row: {0} c<{1} - {2}> s<{3} - {4}>", c.ConflictType,
                    cid != null ? cid.TableName : string.Empty,
                    cid != null ? cid.RawGuid.ToString() : string.Empty,
                    sid != null ? sid.TableName : string.Empty,
                    sid != null ? sid.RawGuid.ToString() : string.Empty));

                // Only these two conflict types are counted, because they are the ones
                // AllocateCounters reserves new ids for.
                if (c.ConflictType == PnPSyncConflictType.t13)
                {
                    m_server_inserts++;
                }
                if (c.ConflictType == PnPSyncConflictType.t12)
                {
                    m_client_inserts++;
                }

                Conflicts.Add(c);
            }
            PnPDbReplicator.Log(LogLevel.Debug, string.Format("{0} Row conflicts", list.Count));
            if (bHasTags)
            {
                // Both flags are true only when that side reported at least one changed row, so a
                // side with no row changes does not gather tag changes.
                m_tagconflicts = CollectTagConflicts(c_ch != 0, s_ch != 0);
                if (m_tagconflicts != null)
                {
                    PnPDbReplicator.Log(LogLevel.Debug, string.Format("{0} Tag conflicts", m_tagconflicts.Count));
                }
            }
            if (c_ch != 0 || s_ch != 0)
            {
                var rels = CollectRelationshipConflicts(c_ch != 0, s_ch != 0);
                foreach (var c in rels)
                {
                    var sid = c.ServerSyncId as PnPSyncDbId;
                    var cid = c.ClientSyncId as PnPSyncDbId;
                    PnPDbReplicator.Log(LogLevel.Debug, string.Format("Rel: {0} c<{1} - {2}> s<{3} - {4}>", c.ConflictType,
                        cid != null ? cid.TableName : string.Empty,
                        cid != null ? cid.RawGuid.ToString() : string.Empty,
                        sid != null ? sid.TableName : string.Empty,
                        sid != null ? sid.RawGuid.ToString() : string.Empty));

                    if (c.ConflictType == PnPSyncConflictType.t13)
                    {
                        m_rel_server_inserts++;
                    }
                    if (c.ConflictType == PnPSyncConflictType.t12)
                    {
                        m_rel_client_inserts++;
                    }

                    Conflicts.Add(c);
                }
                PnPDbReplicator.Log(LogLevel.Debug, string.Format("{0} Relationship conflicts", rels.Count));

            }
        }

        /// <summary>
        /// Returns an empty list without querying anything when neither provider reports a metadata
        /// change; otherwise it merges four metadata tables, each matched on its own composite key
        /// columns, e.g. PnPColumnAttributes on TableName, ColumnName and AttributeName.
        /// </summary>
        private List<PnPSyncConflict> CollectMeatadataConflicts()
        {
            List<PnPSyncConflict> lst = new List<PnPSyncConflict>();
            PnPSyncProviderCDC spvr = m_server as PnPSyncProviderCDC;
            PnPSyncProviderCDC cpvr = m_client as PnPSyncProviderCDC;
            if (!spvr.MetadataChanged && !cpvr.MetadataChanged)
                return lst;
            lst.AddRange(CollectMetadataItemConflicts("PnPTables", new string[] { 
                "TableName" }));
            lst.AddRange(CollectMetadataItemConflicts("PnPProperties", new string[] { 
                "TableName",
                "PropertyName"}));
            lst.AddRange(CollectMetadataItemConflicts("PnPTableAttributes", new string[] {
                "TableName",
                "AttributeName"}));
            lst.AddRange(CollectMetadataItemConflicts("PnPColumnAttributes", new string[] { 
                "TableName",
                "ColumnName",
                "AttributeName"}));
            return lst;
        }

        /// <summary>
        /// Returns an empty list if either provider is not a PnPSyncProviderCDC. Parallel.ForEach
        /// blocks until both tasks finish, so both SyncData arrays are complete when they are read.
        /// </summary>
        internal List<PnPSyncConflict> CollectMetadataItemConflicts(string tabname, string[] key)
        {
            PnPSyncProviderCDC spvr = m_server as PnPSyncProviderCDC;
            PnPSyncProviderCDC cpvr = m_client as PnPSyncProviderCDC;

            if (spvr == null || cpvr == null)
            {
                return new List<PnPSyncConflict>();
            }

            var scta = new CollectMetadataItemChanges(spvr, tabname, key);
            var ccta = new CollectMetadataItemChanges(cpvr, tabname, key);
            ReplicationTask[] blocks = new ReplicationTask[] { scta, ccta };
            Parallel.ForEach(blocks, t =>
            {
                t.Execute();
            });
            var sdlst = scta.SyncData;
            var cdlst = ccta.SyncData;

            return ProcessSyncData(sdlst, cdlst);

        }

        /// <summary>
        /// The out counts are set to zero first so they hold a defined value even when the method
        /// returns early for a non-CDC provider.
        /// </summary>
        internal List<PnPSyncConflict> CollectTableConflicts(out int changedOnServer, out int changedOnClient)
        {
            changedOnServer = 0;
            changedOnClient = 0;
            PnPSyncProviderCDC spvr = m_server as PnPSyncProviderCDC;
            PnPSyncProviderCDC cpvr = m_client as PnPSyncProviderCDC;

            if (spvr == null || cpvr == null)
            {
                return new List<PnPSyncConflict>();
            }

            var sctask = new CollectTableChanges(spvr);
            var cctask = new CollectTableChanges(cpvr);

            ReplicationTask[] blocks = new ReplicationTask[] { sctask, cctask };
            Parallel.ForEach(blocks, t => 
            {
                t.Execute();
            });

            var sdlst = sctask.SyncData;
            var cdlst = cctask.SyncData;

            // These counts are the raw number of changed rows per side, before merging, not the
            // number of conflicts.
            changedOnServer = sdlst.Length;
            changedOnClient = cdlst.Length;

            PnPDbReplicator.Log(LogLevel.Debug, string.Format("Changed on server = {0}, changed on client {1}", sdlst.Length, cdlst.Length));
            return ProcessSyncData(sdlst, cdlst);
        }

        internal List<PnPSyncConflict> CollectRelationshipConflicts(bool hasServer, bool hasClient)
        {
            PnPSyncProviderCDC spvr = m_server as PnPSyncProviderCDC;
            PnPSyncProviderCDC cpvr = m_client as PnPSyncProviderCDC;

            if (spvr == null || cpvr == null)
            {
                return new List<PnPSyncConflict>();
            }

            // Each provider's task is given its own side's flag, so a side with no changed table
            // rows can be told to skip relationship work.
            var sctask = new CollectRelationshipChanges(spvr, hasServer);
            var cctask = new CollectRelationshipChanges(cpvr, hasClient);

            ReplicationTask[] blocks = new ReplicationTask[] { sctask, cctask };
            Parallel.ForEach(blocks, t =>
            {
                t.Execute();
            });

            var sdlst = sctask.SyncData;
            var cdlst = cctask.SyncData;

            return ProcessSyncData(sdlst, cdlst);

        }

        /// <summary>
        /// Unlike the other collectors, this one does not check the provider casts for null before
        /// building its tasks.
        /// </summary>
        private List<PnPSyncConflict> CollectTagConflicts(bool bHasServer, bool bHasClient)
        {
            PnPSyncProviderCDC spvr = m_server as PnPSyncProviderCDC;
            PnPSyncProviderCDC cpvr = m_client as PnPSyncProviderCDC;

            var sctask = new CollectTagChanges(spvr, bHasServer);
            var cctask = new CollectTagChanges(cpvr, bHasClient);

            ReplicationTask[] blocks = new ReplicationTask[] { sctask, cctask };
            Parallel.ForEach(blocks, t =>
            {
                t.Execute();
            });

            var sdlst = sctask.SyncData;
            var cdlst = cctask.SyncData;

            return ProcessSyncData(sdlst, cdlst);

        }


        /// <summary>
        /// Walks the two change arrays as a merge join on SyncId, and pairs rows correctly only
        /// when both arrays are ordered ascending by SyncId. Equal ids form one two-sided conflict;
        /// otherwise the smaller id becomes a one-sided conflict and the other side's current row
        /// is held back for the next pass. Example: client [1,3], server [2,3] yields client-only
        /// 1, server-only 2, then the pair 3/3.
        /// </summary>
        private List<PnPSyncConflict> ProcessSyncData(PnPSyncData[] sdlst, PnPSyncData[] cdlst)
        {
            List < PnPSyncConflict > ret = new List<PnPSyncConflict>();

            PnPSyncProviderCDC spvr = m_server as PnPSyncProviderCDC;
            PnPSyncProviderCDC cpvr = m_client as PnPSyncProviderCDC;
            PnPSyncItemProviderCDC cip = cpvr.ItemsProvider;
            PnPSyncItemProviderCDC sip = spvr.ItemsProvider;

            bool bCHasMore = cdlst != null && cdlst.Length > 0;
            bool bSHasMore = sdlst != null && sdlst.Length > 0;

            m_bClientChanges = bCHasMore;
            m_bServerChanges = bSHasMore;

            PnPSyncData cdata = null;
            PnPSyncData sdata = null;

            // Indices start at -1 because each pass pre-increments before reading.
            int cHitCount = -1;
            int sHitCount = -1;

            PnPSyncConflict dc = null;

            while (bCHasMore || bSHasMore)
            {
                dc = null;
                // A side is only advanced when its flag is true; when the flag is false, the
                // previous row in cdata or sdata is reused unchanged on the next pass.
                if (bCHasMore)
                {
                    if (cdlst != null && ++cHitCount < cdlst.Length)
                    {
                        cdata = cdlst[cHitCount];
                    }
                    else
                    {
                        cdata = null;
                    }
                }

                if (bSHasMore)
                {
                    if (sdlst != null && ++sHitCount < sdlst.Length)
                    {
                        sdata = sdlst[sHitCount];
                    }
                    else
                    {
                        sdata = null;
                    }
                }


                // Both sides exhausted: clearing both flags ends the loop.
                if (cdata == null && sdata == null)
                {
                    bCHasMore = false;
                    bSHasMore = false;
                    continue;
                }

                if (cdata != null && sdata != null && cdata.SyncId.CompareTo(sdata.SyncId) == 0)
                {
                    dc = MakeConflict(cdata, sdata, cip, sip);
                    bSHasMore = true;
                    bCHasMore = true;
                }
                else if (sdata == null || (cdata != null && sdata.SyncId.CompareTo(cdata.SyncId) > 0))
                {
                    //server doesn't have a row (deleted) while client would
                    dc = MakeConflict(cdata, null, cip, sip);
                    bSHasMore = false;
                    bCHasMore = true;
                }
                else if (cdata == null || (sdata != null && sdata.SyncId.CompareTo(cdata.SyncId) < 0))
                {
                    //client doesn't have a row (deleted) while server would
                    dc = MakeConflict(null, sdata, cip, sip);
                    bSHasMore = true;
                    bCHasMore = false;
                }

                if (dc != null)
                {
                    ret.Add(dc);
                }
            }

            return ret;
        }

        /// <summary>
        /// Maps the pair of change operations to a conflict type. Combinations not listed, such as
        /// client Delete with server Modify or Modify with Add, leave v null, so null is returned
        /// and ProcessSyncData drops the pair.
        /// </summary>
        private PnPSyncConflict MakeConflict(PnPSyncData cdata, PnPSyncData sdata, PnPSyncItemProviderCDC cip, PnPSyncItemProviderCDC sip)
        {
            PnPSyncConflict dc = null;
            PnPSyncConflictType? v = null;

            if (cdata != null && sdata != null)
            {
                if (cdata.Operation == PnPChangeDataOp.Delete && sdata.Operation == PnPChangeDataOp.Delete)
                {
                    // Both equal
                    v = PnPSyncConflictType.t3;
                }
                else if (cdata.Operation == PnPChangeDataOp.Delete && sdata.Operation == PnPChangeDataOp.Add)
                {
                    v = PnPSyncConflictType.t4;
                }
                else if (cdata.Operation == PnPChangeDataOp.Add && sdata.Operation == PnPChangeDataOp.Delete)
                {
                    v = PnPSyncConflictType.t5;
                }
                else if (cdata.Operation == PnPChangeDataOp.Modify && sdata.Operation == PnPChangeDataOp.Modify)
                {
                    v = PnPSyncConflictType.t1;
                }
                else if (cdata.Operation == PnPChangeDataOp.Add && sdata.Operation == PnPChangeDataOp.Add)
                {
                    v = PnPSyncConflictType.t2;
                }
            }

            if (cdata != null && sdata == null)
            {
                if (cdata.Operation == PnPChangeDataOp.Delete)
                {
                    v = PnPSyncConflictType.t8;
                }
                else if (cdata.Operation == PnPChangeDataOp.Modify)
                {
                    v = PnPSyncConflictType.t12;
                }
                else if (cdata.Operation == PnPChangeDataOp.Add)
                {
                    v = PnPSyncConflictType.t10;
                }
            }
            if (cdata == null && sdata != null)
            {
                if (sdata.Operation == PnPChangeDataOp.Delete)
                {
                    v = PnPSyncConflictType.t9;
                }
                else if (sdata.Operation == PnPChangeDataOp.Modify)
                {
                    v = PnPSyncConflictType.t13;
                }
                else if (sdata.Operation == PnPChangeDataOp.Add)
                {
                    v = PnPSyncConflictType.t11;
                }
            }

            if (v != null)
            {
                // Each side's SyncId is null when that side had no row, which is why the
                // collectors check both ids for null when reading them.
                dc = new PnPSyncConflict(v.Value, cdata != null ? cdata.SyncId : null, sdata != null ? sdata.SyncId : null, cip, sip);
            }

            return dc;
        }

        public override void Synchronize()
        {
            m_server.BeginSession();
            m_client.BeginSession();

            Conflicts.Clear();

            // The stopwatch is restarted without a reset, so Elapsed keeps growing; e2 subtracts
            // the collect time, leaving resolve plus both EndSession calls. Example: 2 s
            // collecting and 5 s total gives e2 = 3 s.
            Stopwatch sw = new Stopwatch();
            sw.Start();
            CollectConflicts();
            sw.Stop();
            var e1 = sw.Elapsed;
            sw.Start();
            Resolve(Conflicts);
            // Sessions are ended only after Resolve has finished, each provider being given the
            // other as its peer.
            m_client.EndSession(m_server);
            m_server.EndSession(m_client);
            sw.Stop();
            var e2 = sw.Elapsed - e1;

            PnPDbReplicator.Log(LogLevel.Debug, string.Format("Collect = {0}, Resolve = {1}", e1, e2));
        }

        /// <summary>
        /// Gathers ComponentNozzle row ids separately for each side, so one conflict can add to
        /// both lists, and then preloads both providers in parallel. The cache tasks still run when
        /// a list ends up empty.
        /// </summary>
        private void PreloadConflictRows(PnPSyncConflicts conflicts)
        {
            if (conflicts.Count == 0)
            {
                return;
            }

            PnPRowIdArray clientRowIdsToCache = new PnPRowIdArray();
            PnPRowIdArray serverRowIdsToCache = new PnPRowIdArray();

            for (int i = 0; i < conflicts.Count; i++)
            {
                var ci = conflicts[i];

                // Client changes, so prefetch client componentnozzles.
                if (ci.ClientSyncId is PnPSyncDbId)
                {
                    PnPSyncDbId cid = ci.ClientSyncId as PnPSyncDbId;
                    if (cid.ObjectType == PnPSyncObjectType.ComponentNozzle)
                    {
                        clientRowIdsToCache.AddLast(cid.RowId);
                    }
                }

                if (ci.ServerSyncId is PnPSyncDbId)
                {
                    PnPSyncDbId cid = ci.ServerSyncId as PnPSyncDbId;
                    if (cid.ObjectType == PnPSyncObjectType.ComponentNozzle)
                    {
                        serverRowIdsToCache.AddLast(cid.RowId);
                    }
                }
            }
            PreloadCache serverTask = new PreloadCache(m_server as PnPSyncProviderCDC, serverRowIdsToCache);
            PreloadCache clientTask = new PreloadCache(m_client as PnPSyncProviderCDC, clientRowIdsToCache);
            ReplicationTask[] blocks = new ReplicationTask[] { serverTask, clientTask };
            Parallel.ForEach(blocks, t => 
            {
                t.Execute();
            });


        }

        /// <summary>
        /// Returns immediately on an empty list. Otherwise it computes a nozzle tag for each side
        /// that carries a PnPTagSyncId and then runs a PreloadTags task on each provider in
        /// parallel.
        /// </summary>
        private void PreloadTags(List<PnPSyncConflict> conflicts)
        {
            if (conflicts.Count == 0)
            {
                return;
            }

            StringCollection serverNozzleTags = new StringCollection();
            StringCollection clientNozzleTags = new StringCollection();

            PnPSyncProviderCDC spvr = m_server as PnPSyncProviderCDC;
            PnPSyncProviderCDC cpvr = m_client as PnPSyncProviderCDC;

            foreach (var c in conflicts)
            {
                PnPTagSyncId clientSid = c.ClientSyncId as PnPTagSyncId;
                if (clientSid != null)
                {
                    string t = MakeNozzleTagHelper(c.ClientItemProvider as PnPSyncItemProviderCDC, clientSid);
                    clientNozzleTags.Add(t);
                }

                PnPTagSyncId serverSid = c.ServerSyncId as PnPTagSyncId;
                if (serverSid != null)
                {
                    string t = MakeNozzleTagHelper(c.ServerItemProvider as PnPSyncItemProviderCDC, serverSid);
                    serverNozzleTags.Add(t);
                }

            }

            PreloadTags serverTask = new PreloadTags(m_server as PnPSyncProviderCDC, null);
            PreloadTags clientTask = new PreloadTags(m_client as PnPSyncProviderCDC, null);
            ReplicationTask[] blocks = new ReplicationTask[] { serverTask, clientTask };
            Parallel.ForEach(blocks, t => 
            {
                t.Execute();
            });


        }

        // Helper to make the tag if this nozzle is mapped.
        private string MakeNozzleTagHelper(PnPSyncItemProviderCDC p, PnPTagSyncId cid)
        {
                string tag = cid.Tag; // default to client sync id.
                if (p == null)
                {
                    return tag;
                }

                // See if the row has been mapped.  If so, use the server tag. (Assume done on servers).
                var other = p.FindNozzleIdOther(cid.RefRowId);
                if (other != null)
                {
                    var serv = p.MakeMappedNozzleTag(cid, other.Item2);
                    if (serv != null)
                    {
                        tag = serv.Tag;
                    }
                }
                return tag;
            }

        /// <summary>
        /// The full pipeline runs only when StartResolving returns true and the resolver is a
        /// PnPConflictResolverCDC. Ids are reserved by AllocateCounters before cr.Resolve runs, and
        /// tags are resolved after the row conflicts. bClean stays true, and DoneResolving is still
        /// called, when that pipeline is skipped.
        /// </summary>
        protected override void Resolve(PnPSyncConflicts conflicts)
        {
            if (ConflictResolver != null)
            {
                bool bClean = true;
                if (ConflictResolver.StartResolving(conflicts))
                {
                    PnPConflictResolverCDC cr = ConflictResolver as PnPConflictResolverCDC;
                    if (cr != null)
                    {
                        using (var x = new Swatch("Resolve Metadata"))
                        {
                            cr.ResolveMetadata(m_metadataconflicts);
                        }
                        using (var x = new Swatch("Preload conflict rows"))
                        {
                            PreloadConflictRows(conflicts);
                        }
                        using (var x = new Swatch("Preload nozzles"))
                        {
                            cr.PreloadNozzles(conflicts);
                        }
                        using (var x = new Swatch("Allocate counters"))
                        {
                            AllocateCounters();
                        }
                        using (var x = new Swatch("Resolve conflicts"))
                        {
                            cr.Resolve(conflicts);
                        }
                        using (var x = new Swatch("Preload tags"))
                        {
                            PreloadTags(m_tagconflicts);
                        }
                        using (var x = new Swatch("Resolve tags"))
                        {
                            cr.ResolveTags(m_tagconflicts);
                        }
                        bClean = false;
                    }
                }
                base.ConflictResolver.DoneResolving(conflicts, bClean);

            }
        }

        /// <summary>
        /// Reserves id ranges crosswise, so each database gets room for rows coming from the other
        /// side. Example: with three t13 conflicts, the client's PnPBase/PnPID counter is asked to
        /// allocate 3. Nothing is allocated when either provider is not CDC or a count is zero.
        /// </summary>
        internal void AllocateCounters()
        {
            PnPSyncProviderCDC spvr = m_server as PnPSyncProviderCDC;
            PnPSyncProviderCDC cpvr = m_client as PnPSyncProviderCDC;

            if (spvr == null || cpvr == null)
            {
                return ;
            }
            if (m_server_inserts > 0)
            {
                var pc = cpvr.Database.DBEngine.GetCounter(PnPDatabase.PnPBase, PnPDatabase.PnPID);
                pc.Allocate(m_server_inserts);
            }
            if (m_client_inserts > 0)
            {
                var pc = spvr.Database.DBEngine.GetCounter(PnPDatabase.PnPBase, PnPDatabase.PnPID);
                pc.Allocate(m_client_inserts);
            }
            if (m_rel_server_inserts > 0)
            {
                var pc = cpvr.Database.DBEngine.GetCounter("RelationshipSystem", PnPDatabase.PnPID);
                pc.Allocate(m_rel_server_inserts);
            }
            if (m_rel_client_inserts > 0)
            {
                var pc = spvr.Database.DBEngine.GetCounter("RelationshipSystem", PnPDatabase.PnPID);
                pc.Allocate(m_rel_client_inserts);
            }

        }

        private PnPSyncConflictResolution ConflictResolution { get; set; }
    }
}

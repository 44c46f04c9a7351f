/*
 * Resolves conflicts for a local workspace sync against the database m_db, in a fixed direction
 * with a default resolution passed to the base. Connector relationship additions are deferred in
 * m_connectors during per-conflict Resolve. After the batch resolve, any existing connection of
 * either end is deleted through the server sync provider before the new link is resolved. Nozzle
 * registry tags are extended with their owner's row id, read through the AssetOwnership row
 * reader. That reader is invalidated at the start of resolving and in Cleanup. A guid-to-row-id
 * cache of the base table is built on first use and dropped by Initialize.
 */
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.DbEngine;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.SyncExtension;
using Autodesk.ProcessPower.ProjectManager;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;

namespace Autodesk.ProcessPower.PnIdProjectParts
{
    public class PnIdLocalWorkspaceConflictResolver : PnPSyncDirectFilteredConflictResolver
    {
        private List<PnPSyncConflict> m_connectors;
        /// <summary>
        /// Lazily built map from base-table guid to row id; null means not yet loaded.
        /// </summary>
        private Dictionary<Guid, int> m_guidrowidindex;
        private PnPDatabase m_db = null;
        
        public PnIdLocalWorkspaceConflictResolver(PnPDatabase db, PnPSyncDirection dir, PnPSyncConflictResolution res)
            : base(dir, res)
        {
            m_db = db;
            Initialize();
        }

        /// <summary>
        /// Clears the deferred connectors and drops the guid cache so it is rebuilt from current
        /// data on next use.
        /// </summary>
        private void Initialize()
        {
            m_connectors = new List<PnPSyncConflict>() ;
            // cache off the row guid to row id
            m_guidrowidindex = null;
        }

        /// <summary>
        /// The reader is invalidated before the base starts so nozzle tags built during this pass
        /// see ownership changes already merged. Reports true whatever the base call does.
        /// </summary>
        public override bool StartResolving(PnPSyncConflicts conflicts)
        {
            // refresh the asset ownership reader: since we merge the xref server db 
            // changes (such as nozzles), and merge then one by one, the updated relationships 
            // needs to be reflected in the Nozzle name property reader
            m_db.DBEngine.InvalidateRowReader("AssetOwnership");
            base.StartResolving(conflicts);
            this.Initialize();
            return true;
        }

        public override void DoneResolving(PnPSyncConflicts conflicts, bool bCanceled)
        {
            base.DoneResolving(conflicts, bCanceled);
        }

        /// <summary>
        /// Invalidates the AssetOwnership reader again so nothing cached during resolving survives
        /// the sync.
        /// </summary>
        public override void Cleanup()
        {
            m_db.DBEngine.InvalidateRowReader("AssetOwnership");
        }

        public override void Resolve(PnPSyncConflict conflict)
        {
            if (conflict.ConflictObjectType == PnPSyncObjectType.Table)
            {
                this.ResolveTableConflict(conflict);
                return;
            }
            if (conflict.ConflictObjectType == PnPSyncObjectType.Relationship)
            {
                this.ResolveRelationshipConflict(conflict);
                return;
            }
            base.Resolve(conflict);
        }

        private void ResolveTableConflict(PnPSyncConflict conflict)
        {
            if (conflict.ConflictType == PnPSyncConflictType.ConflictDelete)
            {
                // if LineGroup or SignalLineGroup, throw it away silently (self healing)
                try
                {
                    PnPSyncDbId serverId = (PnPSyncDbId)conflict.ServerSyncId;
                    // A delete conflict on a pipe or signal line group row is marked resolved and
                    // not restored; a missing table or a failing cast is routed to the base error
                    // handler.
                    if (m_db.Tables.Contains(serverId.TableName))
                    {
                        var tbl = m_db.Tables[serverId.TableName];
                        if (tbl.IsKindOf(PnIdProject.PipeLineGroup) ||
                            tbl.IsKindOf(PnIdProject.SignalLineGroup))
                        {
                            conflict.Resolved = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    base.OnError(conflict, ex);
                }
            }

            // Reached for every table conflict, including ones already marked resolved above.
            base.Resolve(conflict);
        }

        private void ResolveRelationshipConflict(PnPSyncConflict conflict)
        {
            // Only AddToClient conflicts on the connectors relationship are deferred; other
            // relationship conflicts are resolved immediately.
            if (conflict.ConflictType == PnPSyncConflictType.AddToClient)
            {
                PnPSyncDbId sid = (PnPSyncDbId)conflict.ClientSyncId;
                var rcomp = PnPDatabase.CompareIdentifiers(sid.TableName, PnIdProject.ConnectorsRelationship);
                if (rcomp == 0)
                {
                    this.m_connectors.Add(conflict);
                    return;
                }
            }

            base.Resolve(conflict);
        }

        public override void Resolve(PnPSyncConflicts conflicts)
        {
            // The base resolves the batch first, routing each conflict through
            // Resolve(PnPSyncConflict), which fills m_connectors before this loop runs.
            base.Resolve(conflicts);
            // main resolve has the sorted conflicts
            foreach (var conflict in m_connectors)
            {
                this.ResolveAddConnector(conflict);
            }
        }

        /// <summary>
        /// Before a client connector link is added, each of its two ends is checked in m_db for an
        /// existing connector link, and any such link is deleted through the server sync provider.
        /// The new link is then passed to the base. Exceptions go to OnError.
        /// </summary>
        private void ResolveAddConnector(PnPSyncConflict conflict)
        {
            if (conflict.ConflictType != PnPSyncConflictType.AddToClient)
                return;
            PnPSyncDbId sid = (PnPSyncDbId)conflict.ClientSyncId;
            if (PnPDatabase.CompareIdentifiers(sid.TableName, PnIdProject.ConnectorsRelationship) != 0)
                return;
            
            try
            {
                var cprd = conflict.ClientItemProvider;
                var sprd = conflict.ServerItemProvider;
                if (cprd != null && sprd != null)
                {
                    var cr = cprd.GetItem(sid, false);
                    var sysp = sprd.SyncProvider as PnPSyncProvider;
                    int firstId = -1;
                    Tuple<int,int> rids = null;
                    // Fetches the client's base-table item for the row named in the Connector1
                    // role of the relationship being added.
                    var item = cprd.GetItem(new PnPSyncDbId("PnPBase", PnPSyncObjectType.Table, Guid.NewGuid(), (int)cr[PnIdProject.Connector1]), false);
                    if (item != null)
                    {
                        // The raw guid is converted through its string form so it can be looked up
                        // in the guid cache.
                        var rowguid = new Guid(item.SyncId.RawGuid.ToString());
                        rids = this.IsConnected(rowguid, out firstId);
                        // Item1 is the existing relationship row's id and Item2 the connected row.
                        // Example: the end maps to row 12, which is linked to row 30 by
                        // relationship row 40, so row 40 is deleted.
                        if (rids != null && rids.Item2 != -1 && sysp != null)
                        {
                            sysp.Delete(new PnPSyncDbId(PnIdProject.ConnectorsRelationship, PnPSyncObjectType.Relationship, Guid.NewGuid(), rids.Item1), false);
                        }
                    }
                    // Repeats the same check and deletion for the Connector2 end.
                    item = cprd.GetItem(new PnPSyncDbId("PnPBase", PnPSyncObjectType.Table, Guid.NewGuid(), (int)cr[PnIdProject.Connector2]), false);
                    if (item != null)
                    {
                        var rowguid = new Guid(item.SyncId.RawGuid.ToString());
                        rids = this.IsConnected(rowguid, out firstId);
                        if (rids != null && rids.Item2 != -1 && sysp != null)
                        {
                            sysp.Delete(new PnPSyncDbId(PnIdProject.ConnectorsRelationship, PnPSyncObjectType.Relationship, Guid.NewGuid(), rids.Item1), false);
                        }
                    }
                }

                // Runs after any old links are deleted, so the added link does not sit beside a
                // previous connection of either end.
                base.Resolve(conflict);
            }
            catch (System.Exception ex)
            {
                this.OnError(conflict, ex);
            }
        }

        /// <summary>
        /// Duplicate-key PnP errors on the line off-page connector relationship are ignored; all
        /// other errors go to the base handler.
        /// </summary>
        public override void OnError(PnPSyncConflict c, Exception ex)
        {
            PnPException pex = ex as PnPException;
            if (pex != null)
            {
                // the current problem is with shared offpages on both sides on
                // merge: if we can't find a full link
                if (pex.ErrorCode == PnPCompletionStatus.ePnPDuplicateEntryKey &&
                    c.ClientSyncId != null &&
                    PnPDatabase.CompareIdentifiers(c.ClientSyncId.TableName, PnIdProject.LineOffPageConnector) == 0)
                {
                    // ignore
                    return;
                }
            }
                base.OnError(c, ex);
        }

        /// <summary>
        /// Only rows in tables derived from the nozzles table get a modified tag; other tags are
        /// returned unchanged.
        /// </summary>
        public override string MakeRegistryTag(int rowId, string tableName, string tag)
        {
            if (m_db.Tables.Contains(tableName) && m_db.Tables[tableName].IsKindOf(PnIdProject.NOZZLESTABLE))
            {
                return this.MakeNozzleTag(rowId, tag);
            }
            return tag;
        }

        /// <summary>
        /// Reads the owner of the row from the AssetOwnership reader and appends it to the tag. For
        /// example, tag "N1" with owner 17 gives "N1_17". With no owner row, or an owner id of zero
        /// or less, the result is "N1?", which IsValidTag rejects.
        /// </summary>
        private string MakeNozzleTag(int rowid, string tag)
        {
            var dbeng = m_db.DBEngine;
            int ownerId = -1;
            using (var reader = dbeng.GetRowReader("AssetOwnership", "Owned", rowid, new StringCollection { "Owner" }))
            {
                if (reader != null && reader.Read())
                {
                    ownerId = reader.GetInt32(0);
                }
            }
            if (ownerId > 0)
            {
                return string.Format("{0}_{1}", tag, ownerId);
            }
            return string.Format("{0}?", tag);
        }

        /// <summary>
        /// A tag is usable only when it is non-empty and contains no '?'.
        /// </summary>
        private static bool IsValidTag(string tag)
        {
            if (string.IsNullOrEmpty(tag)) return false;
            if (tag.Contains("?")) return false;
            return true;
        }

        /// <summary>
        /// The first call reads every PnPId/PnPGuid pair of the base table into the cache, and a
        /// repeated guid keeps its last row id. Rows added later are not found until Initialize
        /// clears the cache. An unknown guid returns -1.
        /// </summary>
        private int FindRowIdByGuid(Guid rowguid)
        {
            if (m_guidrowidindex == null)
            {
                m_guidrowidindex = new Dictionary<Guid, int>();
                var dbeng = m_db.DBEngine;
                StringCollection sc = new StringCollection() { "PnPId", "PnPGuid" };
                var table = dbeng.GetReader("PnPBase", null, null, null, sc, false, null);
                using (IDataReader reader = table)
                {
                    while (reader != null && reader.Read())
                    {
                        int rid = reader.GetInt32(0);
                        Guid guid = reader.GetGuid(1);
                        m_guidrowidindex[guid] = rid;
                    }
                }
            }
            int row = -1;
            if (m_guidrowidindex != null)
            {
                if (!m_guidrowidindex.TryGetValue(rowguid, out row))
                {
                    row = -1;
                }
            }
            return row;
        }

        /// <summary>
        /// Maps the guid to a row id, then looks for a connector link with that row in the
        /// Connector1 role, then in the Connector2 role. The out value is the row id or -1, and
        /// null is returned when the row is unknown or unconnected.
        /// </summary>
        private Tuple<int,int> IsConnected(Guid rowguid, out int firstId)
        {
            firstId = -1;
            firstId = this.FindRowIdByGuid(rowguid);
            if (firstId < 0)
            {
                return null;
            }
            var rows = FindRelatedRows(PnIdProject.ConnectorsRelationship, PnIdProject.Connector1, firstId, PnIdProject.Connector2);
            if (rows == null || rows.Length == 0)
            {
                // the other end
                rows = FindRelatedRows(PnIdProject.ConnectorsRelationship, PnIdProject.Connector2, firstId, PnIdProject.Connector1);
            }
            if (rows == null || rows.Length == 0)
                return null;
            return rows[0];
        }

        /// <summary>
        /// Reads relationship rows whose fromrole column equals rowid and returns pairs of
        /// relationship row id and the torole id; the array is empty when none match.
        /// </summary>
        private Tuple<int,int>[] FindRelatedRows(string rtname, string fromrole, int rowid, string torole)
        {
            var eng = m_db.DBEngine;
            StringCollection sc = new StringCollection() { "PnPId", torole};
            List<Tuple<int,int>> result = new List<Tuple<int,int>>();
            var ids = new LinkedList<int>();
            ids.AddLast(rowid);
            var table = eng.GetReader(rtname, fromrole, ids, null, sc, false, null);
            using (IDataReader reader = table)
            {
                while (reader != null && reader.Read())
                {
                    int fromid = reader.GetInt32(0);
                    int toid = reader.GetInt32(1);
                    result.Add(new Tuple<int,int>(fromid, toid));
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Follows the off-page connector to its line, then to a pipe line group, falling back to a
        /// signal line group; -1 when any step finds nothing.
        /// </summary>
        private int GetLineGroupIdByOpcId(int opcId)
        {
            // find the (violation)LineGroup of a given offpageconnector  

            int lid = GetRelatedRowId(PnIdProject.LineOffPageConnector, PnIdProject.OffPageConnector,
                opcId, PnIdProject.Line);
            if (lid == -1) return -1;
            int lgid = GetRelatedRowId(PnIdProject.PipeLineGroupRelationShip, PnIdProject.PipeLine,
                lid, PnIdProject.PipeLineGroup);
            if (lgid == -1)
            {
                lgid = GetRelatedRowId(PnIdProject.SignalLineGroupRelationShip, PnIdProject.SignalLine,
                    lid, PnIdProject.SignalLineGroup);
            }
            return lgid;
        }

        /// <summary>
        /// Returns the related id of the first matching relationship row in m_db, or -1 when none
        /// exists.
        /// </summary>
        private int GetRelatedRowId(string rtname, string srcrole, int rid, string tgtrole)
        {
            var ary = this.FindRelatedRows(rtname, srcrole, rid, tgtrole);
            if (ary != null && ary.Length > 0)
                return ary[0].Item2;
            return -1;
        }
    }
}

/*
 * Resolves synchronization conflicts when a drawing's data is merged into the project database
 * held by m_prj. Nozzle rows added on the client are inserted on the server with an empty tag, and
 * their real tags are queued in m_nozzleTags. End writes those tags back after the merge. Conflict
 * deletes on pipe or signal line group tables are marked resolved. Connector relationship
 * additions are held in m_connectors during per-conflict Resolve and handled only after the batch
 * Resolve(conflicts) finishes, so Start, the batch resolve, then End is the expected order.
 */
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.ProjectManager;
using System;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnIdProjectParts
{
    public class PnIdDrawingMergeConflictResolver : DrawingBlobMergeConflictResolver
    {
        /// <summary>
        /// Project-specific sync error codes, offset by 1000 from the platform's custom error base
        /// so they cannot overlap lower custom codes.
        /// </summary>
        public static int PNID_SYNC_ERROR_BASE = PnPSyncConflict.SYNC_CUSTOME_ERROR_BASE + 1000;
        public static int PNID_SYNC_OFFPAGE_BROKEN1 = PNID_SYNC_ERROR_BASE + 1;
        public static int PNID_SYNC_OFFPAGE_BROKEN2 = PNID_SYNC_ERROR_BASE + 2;
        public static int PNID_SYNC_NO_MATCHING_OPC = PNID_SYNC_ERROR_BASE + 3;
        public static int PNID_SYNC_PLACEHOLDER_OPC = PNID_SYNC_ERROR_BASE + 4;

        private PnIdProject m_prj = null;
        /// <summary>
        /// Pairs of server row id and the nozzle tag to write into that row in End; filled only by
        /// ResolveTableConflict.
        /// </summary>
        private List<KeyValuePair<int, string>> m_nozzleTags;
        /// <summary>
        /// AddToClient connector relationship conflicts deferred until every other conflict in the
        /// batch has been resolved.
        /// </summary>
        private List<PnPSyncConflict> m_connectors;

        public PnIdDrawingMergeConflictResolver(PnIdProject prj) : base()
        {
            m_prj = prj;
            Initialize();
        }

        /// <summary>
        /// Replaces both queues with empty lists; called from the constructor, Start and End so no
        /// entries leak between merge sessions.
        /// </summary>
        private void Initialize()
        {
            m_nozzleTags = new List<KeyValuePair<int, string>>();
            m_connectors = new List<PnPSyncConflict>();
        }

        public override void Start()
        {
            base.Start();
            // Runs after base.Start so the queues are empty for the new session.
            Initialize();
        }

        /// <summary>
        /// Writes each queued nozzle tag into its server row before the base finishes the session.
        /// A missing row is skipped, and an exception on one row is swallowed so the remaining tags
        /// are still written. With no project, nothing is written but the base still ends and the
        /// queues are cleared.
        /// </summary>
        public override void End()
        {
            if (m_prj != null)
            {
                var db = m_prj.DataLinksManager.GetPnPDatabase();
                foreach (var kvp in m_nozzleTags)
                {
                    try
                    {
                        var row = db.GetRow(kvp.Key);
                        if (row != null)
                        {
                            row.BeginEdit();
                            row[PnIdProject.NOZZLESTAGCOLUMN] = kvp.Value;
                            row.EndEdit();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            base.End();
            Initialize();
        }

        /// <summary>
        /// Routes table and relationship conflicts to the project-specific handlers; every other
        /// object type goes straight to the base resolver.
        /// </summary>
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
            // When the base reports the row as already mapped, nothing more is done for this
            // conflict, not even the base Resolve at the end.
            if (HandledMappedRow(conflict))
                return;

            if (conflict.ConflictType == PnPSyncConflictType.AddToClient)
            {
                PnPSyncDbId sid = (PnPSyncDbId)conflict.ClientSyncId;
                var db = m_prj.DataLinksManager.GetPnPDatabase();
                // Only client rows whose table exists on the server and derives from the nozzles
                // table get the tag handling below.
                if (db.Tables.Contains(sid.TableName) && db.Tables[sid.TableName].IsKindOf(PnIdProject.NOZZLESTABLE))
                {
                    var item = conflict.ClientItemProvider.GetItem(sid, false) as PnPSyncTableItem;
                    if (item != null)
                    {
                        var nozzletag = item.Row[PnIdProject.NOZZLESTAGCOLUMN] as string;
                        Dictionary<string, object> columns = null;
                        // A null, empty or '?'-containing tag leaves the conflict unresolved here,
                        // so the base resolver decides its fate.
                        if (IsValidTag(nozzletag))
                        {
                            columns = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
                            columns[PnIdProject.NOZZLESTAGCOLUMN] = string.Empty;
                            // The column map sets the tag column to an empty string for the server
                            // insert. The real tag is held back in m_nozzleTags and applied in
                            // End.
                            var insertedId = conflict.ServerItemProvider.InsertItem(item, columns, false) as PnPSyncDbId;
                            if (insertedId != null && !string.IsNullOrEmpty(nozzletag))
                            {
                                m_nozzleTags.Add(new KeyValuePair<int, string>(insertedId.RowId, nozzletag));
                            }
                            // Points the conflict at the newly inserted server row, which may be
                            // null if the insert returned no database id.
                            conflict.ServerSyncId = insertedId;
                            conflict.Resolved = true;
                        }
                    }
                }
            }
            else if (conflict.ConflictType == PnPSyncConflictType.ConflictDelete)
            {
                // if LineGroup or SignalLineGroup, throw it away silently (self healing)
                try
                {
                    PnPSyncDbId serverId = (PnPSyncDbId)conflict.ServerSyncId;
                    var db = m_prj.DataLinksManager.GetPnPDatabase();
                    if (db.Tables.Contains(serverId.TableName))
                    {
                        var tbl = db.Tables[serverId.TableName];
                        // A delete conflict on a pipe or signal line group row is simply marked
                        // resolved and not restored.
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

            // Reached for every table conflict except a mapped-row hit, including conflicts
            // already marked resolved above.
            base.Resolve(conflict);
        }

        private void ResolveRelationshipConflict(PnPSyncConflict conflict)
        {
            // Only AddToClient conflicts on the connectors relationship are deferred; any other
            // relationship conflict is resolved by the base at once.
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
            // The base resolves the whole batch first, routing each conflict through
            // Resolve(PnPSyncConflict); that call fills m_connectors, which is then processed
            // here.
            base.Resolve(conflicts);
            // main resolve has the sorted conflicts
            foreach (var conflict in m_connectors)
            {
                this.ResolveAddConnector(conflict);
            }
        }

        /// <summary>
        /// Decides whether a client connector link may be added. It reads the client relationship
        /// row, maps one connector end by guid to the server, and finds what that server row is
        /// already connected to. If both ends belong to different line groups, the existing server
        /// link is removed and the conflict stays unresolved. Otherwise the conflict is marked
        /// resolved. Exceptions go to OnError.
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
                PnPDatabase clientdb = null;
                var csp = conflict.ClientItemProvider.SyncProvider as PnPSyncProvider;
                if (csp != null)
                {
                    clientdb = csp.Database;
                }
                if (clientdb != null)
                {
                    var serverdb = m_prj.DataLinksManager.GetPnPDatabase();
                    var relr = clientdb.RelationshipTypes[sid.TableName].Relationships.Find(sid.RowId);
                    int firstId = -1;
                    int otherid = -1;
                    // After the IsConnected call, firstId holds the server row connected to the
                    // matched row and otherid holds the matched row itself, or -1 when no
                    // connection was found.
                    var r = clientdb.GetRow(relr[PnIdProject.Connector1]) as PnPTableRow;
                    if (r != null)
                    {
                        var rowguid = r.RowGuid;
                        firstId = IsConnected(serverdb, rowguid, out otherid);
                    }
                    // When the Connector1 end has no server connection, the Connector2 end is
                    // tried instead.
                    if (firstId == -1)
                    {
                        // try other end
                        r = clientdb.GetRow(relr[PnIdProject.Connector2]) as PnPTableRow;
                        var rowguid = r.RowGuid;
                        firstId = IsConnected(serverdb, rowguid, out otherid);
                    }
                    if (firstId != -1)
                    {
                        int clientLineGroupId = GetLineGroupIdByOpcId(firstId);
                        int serverLineGroupId = GetLineGroupIdByOpcId(otherid);
                        // Example: the matched row's connected peer lies in line group 3 and the
                        // matched row in line group 7, so both orientations of the server link
                        // between them are unrelated. If either group is -1 or both are equal, the
                        // conflict is marked resolved.
                        if (clientLineGroupId != -1 && serverLineGroupId != -1 &&
                            clientLineGroupId != serverLineGroupId)
                        {
                            // different line group
                            // server win
                            m_prj.DataLinksManager.Unrelate(PnIdProject.ConnectorsRelationship,
                                PnIdProject.Connector1, firstId, PnIdProject.Connector2, otherid);
                            m_prj.DataLinksManager.Unrelate(PnIdProject.ConnectorsRelationship,
                                PnIdProject.Connector1, otherid, PnIdProject.Connector2, firstId);
                        }
                        else
                        {
                            conflict.Resolved = true;
                        }
                    }
                }

                // Called whether or not the conflict was marked resolved above.
                base.Resolve(conflict);
            }
            catch (System.Exception ex)
            {
                this.OnError(conflict, ex);
            }
        }

        /// <summary>
        /// Swallows duplicate-key errors raised for the line off-page connector relationship; every
        /// other error is passed to the base handler.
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
        /// A tag is usable only when it is non-empty and has no '?'; for example "P-101" passes,
        /// while "" and "P-101?" fail.
        /// </summary>
        private static bool IsValidTag(string tag)
        {
            if (string.IsNullOrEmpty(tag)) return false;
            if (tag.Contains("?")) return false;
            return true;
        }

        /// <summary>
        /// Selects from the base table by guid and returns the first matching row, or null when no
        /// row has that guid.
        /// </summary>
        private PnPRow FindRowByGuid(PnPDatabase db, Guid rowguid)
        {
            var tbl = db.Tables[PnPDatabase.PnPBase];
            string filter = string.Format("PnPGuid={0}", PnPDatabase.ToSQLLiteral(rowguid));
            var rows = tbl.Select(filter);
            PnPRow row = null;
            if (rows != null && rows.Length > 0)
                row = rows[0];
            return row;
        }

        /// <summary>
        /// Returns the row id connected to the row with the given guid through the connectors
        /// relationship, trying the Connector1 role first and then Connector2. The out value
        /// receives the guid's own row id. It is -1 when the guid is not found, and the return
        /// value is -1 when there is no connection.
        /// </summary>
        private int IsConnected(PnPDatabase serverdb, Guid rowguid, out int firstId)
        {
            firstId = -1;
            var rt = serverdb.RelationshipTypes[PnIdProject.ConnectorsRelationship];
            var row = this.FindRowByGuid(serverdb, rowguid);
            if (row == null)
            {
                return -1;
            }
            firstId = row.RowId;
            var rows = rt.FindRelatedRows(new KeyValuePair<string, int>(PnIdProject.Connector1, row.RowId), PnIdProject.Connector2);
            if (rows == null || rows.Length == 0)
            {
                // the other end
                rows = rt.FindRelatedRows(new KeyValuePair<string, int>(PnIdProject.Connector2, row.RowId), PnIdProject.Connector1);
            }
            if (rows == null || rows.Length == 0)
                return -1;
            return rows[0];
        }

        /// <summary>
        /// Follows the off-page connector to its line, then to the line's pipe line group, falling
        /// back to a signal line group; -1 at any missing step.
        /// </summary>
        private int GetLineGroupIdByOpcId(int opcId)
        {
            // find the (live)LineGroup of a given offpageconnector  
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
        /// Returns the first related id from the data links manager, or -1 when there are none.
        /// </summary>
        private int GetRelatedRowId(string rtname, string srcrole, int rid, string tgtrole)
        {
            var ary = m_prj.DataLinksManager.GetRelatedRowIds(rtname, srcrole, rid, tgtrole);
            if (ary != null && ary.Count > 0)
                return ary.First.Value;
            return -1;
        }

    }
}

namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    /// <summary>
    /// A sync provider limited to a set of rows (null: all rows); a relationship takes part when
    /// one of its rows does, or (bClosed) when all of them do. Coupled with another filtered
    /// provider, its changes are also what its set holds otherwise than the other's database (as
    /// PnPSyncProviderTable finds them): a row or relationship the other lacks (and has no tombstone
    /// of) is added here, one with a later timestamp here is modified here, one of the other's set
    /// that this database lacks and has a tombstone of is deleted here (a row either side has a
    /// pending edit of goes by that edit).
    /// </summary>
    public class PnPSyncProviderFilter : PnPSyncProvider
    {
        private HashSet<int> m_rowIds;
        private bool m_bClosed;

        public PnPSyncProviderFilter(PnPDatabase db, PnPRowIdArray rowids, IPnPSyncXlateProvider xlate, bool bClosed)
            : base(db, xlate)
        {
            m_rowIds = rowids == null ? null : new HashSet<int>(rowids);
            m_bClosed = bClosed;
        }

        public override PnPSyncData[] SelectChanges(PnPSyncObjectType objectType)
        {
            PnPSyncData[] pending = Pending(objectType);
            PnPSyncProviderFilter other = Couple as PnPSyncProviderFilter;
            if (other == null)
                return pending;
            Dictionary<Guid, PnPSyncData> changes = pending.ToDictionary(c => c.SyncId.RawGuid);
            HashSet<Guid> theirEdits = new HashSet<Guid>(other.Pending(objectType).Select(c => c.SyncId.RawGuid));
            foreach (PnPSyncData held in Held(objectType).Where(h => !changes.ContainsKey(h.SyncId.RawGuid) && !theirEdits.Contains(h.SyncId.RawGuid)))
            {
                IPnPSyncItem twin = other.GetItem(held.SyncId, true);
                if (twin == null ? !other.Database.TombstoneExists(held.SyncId.RawGuid) : held.Timestamp > twin.Timestamp)
                    changes[held.SyncId.RawGuid] = new PnPSyncData(held.SyncId, held.Timestamp, twin == null ? PnPChangeDataOp.Add : PnPChangeDataOp.Modify);
            }
            foreach (PnPSyncData theirs in other.Held(objectType).Where(h => !changes.ContainsKey(h.SyncId.RawGuid)))
            {
                if (GetItem(theirs.SyncId, true) == null && Database.TombstoneExists(theirs.SyncId.RawGuid))
                    changes[theirs.SyncId.RawGuid] = new PnPSyncData(new PnPSyncDbId(theirs.SyncId.TableName, objectType, theirs.SyncId.RawGuid, -1), theirs.Timestamp, PnPChangeDataOp.Delete);
            }
            return changes.Values.OrderBy(c => c.SyncId).ToArray();
        }

        private PnPSyncData[] Pending(PnPSyncObjectType objectType)
        {
            return base.SelectChanges(objectType);
        }

        // The rows (or relationships) of the set with no pending edit, as unchanged sync data.
        private IEnumerable<PnPSyncData> Held(PnPSyncObjectType objectType)
        {
            IEnumerable<KeyValuePair<string, System.Data.DataTable>> tables = objectType == PnPSyncObjectType.Relationship
                ? Database.RelationshipTypes.Select(r => new KeyValuePair<string, System.Data.DataTable>(r.Name, r.DataTable))
                : Database.Tables.Select(t => new KeyValuePair<string, System.Data.DataTable>(t.Name, t.DataTable));
            foreach (KeyValuePair<string, System.Data.DataTable> table in tables.Where(t => t.Value != null))
            {
                foreach (System.Data.DataRow dataRow in table.Value.Rows.Cast<System.Data.DataRow>().Where(r => r.RowState == System.Data.DataRowState.Unchanged))
                {
                    int id = (int)dataRow[PnPDatabase.PnPID];
                    if (IsInScope(id, objectType))
                        yield return new PnPSyncData(new PnPSyncDbId(table.Key, objectType, (Guid)dataRow[PnPTable.GuidColumn], id), new DateTime((long)dataRow[PnPTable.TimestampColumn]), PnPChangeDataOp.Modify);
                }
            }
        }

        protected override bool IsInScope(int id, PnPSyncObjectType objectType)
        {
            if (m_rowIds == null)
                return true;
            if (objectType != PnPSyncObjectType.Relationship)
                return m_rowIds.Contains(id);
            foreach (PnPRelationshipType relationshipType in Database.RelationshipTypes)
            {
                System.Data.DataRow dataRow = relationshipType.DataTable == null ? null : relationshipType.DataTable.Rows.Find(id);
                if (dataRow == null)
                    continue;
                System.Data.DataRowVersion version = dataRow.RowState == System.Data.DataRowState.Deleted ? System.Data.DataRowVersion.Original : System.Data.DataRowVersion.Current;
                IEnumerable<bool> inSet = relationshipType.RoleTypes.Select(role => m_rowIds.Contains((int)dataRow[role.Name, version]));
                return m_bClosed ? inSet.All(b => b) : inSet.Any(b => b);
            }
            return false;
        }
    }
}

/*
 * Keeps one side of a synchronization over a PnPDatabase. SelectChanges reads pending edits from
 * the row states of table and relationship DataTables, and GetItem wraps a row or relationship as
 * a sync item. Insert, Update and Delete write items arriving from the other side. They record in
 * m_rowIdMap where each source row landed, so that relationship roles and translated columns can
 * be rewritten to this side's ids through GetMappedId. A lazily built GUID index is kept in step
 * with those writes and dropped by BeginSession and EndSession, which bracket a session;
 * EndSession accepts the database's changes.
 */
using System.Collections.Specialized;
using System.Data;

namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    /// <summary>
    /// One side of a synchronization over a database. Its changes are the edits not yet accepted
    /// (rows and relationships added, modified or deleted since the database was last accepted);
    /// ending a session accepts them. Rows written from the other side keep their GUID and get an
    /// id of this database; m_rowIdMap maps the other side's row ids to this side's.
    /// </summary>
    public class PnPSyncProvider : IPnPSyncProvider
    {
        /// <summary>
        /// Keys are row ids of the other side and values are this database's ids. Insert and the
        /// table Update fill it, and BeginSession empties it.
        /// </summary>
        protected Dictionary<int, int> m_rowIdMap = new Dictionary<int, int>();
        protected List<PnPSyncDbId> m_itemsInFlux = new List<PnPSyncDbId>();
        /// <summary>GUID to row or relationship id of this database; null until first used.</summary>
        protected Dictionary<Guid, int> m_guidindex;
        private PnPDatabase m_db;
        private IPnPSyncXlateProvider m_xlate;
        private IPnPSyncItemProvider m_itemProvider;

        /// <summary>
        /// xlate may be null; CopyValues then translates no columns.
        /// </summary>
        public PnPSyncProvider(PnPDatabase db, IPnPSyncXlateProvider xlate)
        {
            m_db = db;
            m_xlate = xlate;
        }

        public PnPDatabase Database
        {
            get { return m_db; }
        }

        public IPnPSyncXlateProvider XlateProvider
        {
            get { return m_xlate; }
        }

        public bool IgnoreDrawingTombstones { get; set; }

        /// <summary>
        /// The other side of the session, set by the agent; row ids not mapped yet are looked up
        /// through it by GUID.
        /// </summary>
        public IPnPSyncProvider Couple { get; set; }

        public virtual IPnPSyncItemProvider ItemProvider
        {
            get
            {
                // Created on first read and reused, so every caller shares one item provider bound
                // to this sync provider.
                if (m_itemProvider == null)
                    m_itemProvider = new PnPSyncItemProvider(this);
                return m_itemProvider;
            }
        }

        /// <summary>
        /// Dropping the GUID index makes the next lookup rebuild it from the database as it stands
        /// when the session begins.
        /// </summary>
        public virtual void BeginSession()
        {
            m_rowIdMap.Clear();
            m_itemsInFlux.Clear();
            m_guidindex = null;
        }

        public virtual void EndSession(IPnPSyncProvider couple)
        {
            // AcceptChanges turns Added and Modified rows into Unchanged ones and removes Deleted
            // ones. Without it, the next SelectChanges would report these edits again.
            m_db.AcceptChanges();
            m_guidindex = null;
        }

        /// <summary>
        /// The changes of the given kind, sorted by sync id.
        /// </summary>
        public virtual PnPSyncData[] SelectChanges(PnPSyncObjectType objectType)
        {
            List<PnPSyncData> changes = new List<PnPSyncData>();
            // Only the Relationship and Item kinds are read; any other kind (METADATA, Nozzle)
            // yields an empty array.
            if (objectType == PnPSyncObjectType.Relationship)
            {
                foreach (PnPRelationshipType relationshipType in m_db.RelationshipTypes)
                    AddChanges(relationshipType.Name, relationshipType.DataTable, objectType, changes);
            }
            else if (objectType == PnPSyncObjectType.Item)
            {
                foreach (PnPTable table in m_db.Tables)
                    AddChanges(table.Name, table.DataTable, objectType, changes);
            }
            // OrderBy uses PnPSyncId.CompareTo, so the changes come out in GUID order regardless
            // of table.
            return changes.OrderBy(c => c.SyncId).ToArray();
        }

        private void AddChanges(string name, DataTable dataTable, PnPSyncObjectType objectType, List<PnPSyncData> changes)
        {
            if (dataTable == null)
                return;
            foreach (DataRow dataRow in dataTable.Rows)
            {
                PnPChangeDataOp op;
                // Rows in any other state (Unchanged, Detached) carry no pending edit and are
                // skipped.
                if (dataRow.RowState == DataRowState.Added)
                    op = PnPChangeDataOp.Add;
                else if (dataRow.RowState == DataRowState.Modified)
                    op = PnPChangeDataOp.Modify;
                else if (dataRow.RowState == DataRowState.Deleted)
                    op = PnPChangeDataOp.Delete;
                else
                    continue;
                // A Deleted DataRow throws when its Current version is read, so a deleted row's
                // id, GUID and timestamp come from its Original version.
                DataRowVersion version = op == PnPChangeDataOp.Delete ? DataRowVersion.Original : DataRowVersion.Current;
                int rowId = (int)dataRow[PnPDatabase.PnPID, version];
                if (!IsInScope(rowId, objectType))
                    continue;
                Guid guid = (Guid)dataRow[PnPTable.GuidColumn, version];
                // The timestamp column holds ticks; for example, 0 becomes DateTime.MinValue.
                long ticks = (long)dataRow[PnPTable.TimestampColumn, version];
                changes.Add(new PnPSyncData(new PnPSyncDbId(name, objectType, guid, rowId), new DateTime(ticks), op));
            }
        }

        /// <summary>
        /// Whether a row or relationship takes part in the synchronization; all do here.
        /// </summary>
        protected virtual bool IsInScope(int id, PnPSyncObjectType objectType)
        {
            return true;
        }

        public virtual IPnPSyncItem GetItem(PnPSyncId id, bool bByGuid)
        {
            PnPSyncDbId dbId = id as PnPSyncDbId;
            if (dbId == null)
                return null;
            // With bByGuid the id is treated as coming from elsewhere and is looked up by GUID;
            // otherwise its RowId is taken as this database's. Any id of 0 or below, including -1
            // for a GUID not found, yields null.
            int rowId = bByGuid ? FindIdByGuid(dbId.RawGuid) : dbId.RowId;
            if (rowId <= 0)
                return null;
            if (dbId.ObjectType == PnPSyncObjectType.Relationship)
            {
                PnPRelationshipType relationshipType = m_db.RelationshipTypes[dbId.TableName];
                PnPRelationship relationship = relationshipType == null ? null : relationshipType.Relationships.Find(rowId);
                // The returned item gets a new sync id built from this database's values, so its
                // RowId is always local even when the request came with the other side's id.
                return relationship == null ? null : new PnPSyncRelationshipItem(new PnPSyncDbId(relationshipType.Name, dbId.ObjectType, relationship.RelationshipGuid, rowId), relationship);
            }
            PnPRow row = m_db.GetRow(rowId);
            return row == null ? null : new PnPSyncTableItem(new PnPSyncDbId(row.Table.Name, dbId.ObjectType, row.RowGuid, rowId), row);
        }

        /// <summary>
        /// This database's id for a row id of the other side: mapped in this session, else the row
        /// with the same GUID; -1 when there is none.
        /// </summary>
        public int GetMappedId(int rowId)
        {
            // For example, if the other side's row 42 was inserted here as row 7 this session, the
            // map returns 7. If it was not, row 42 is read from the couple's database and its GUID
            // is looked up here.
            int mapped;
            if (m_rowIdMap.TryGetValue(rowId, out mapped))
                return mapped;
            if (Couple != null && Couple.Database != null)
            {
                PnPRow other = Couple.Database.GetRow(rowId);
                if (other != null)
                {
                    mapped = FindIdByGuid(other.RowGuid);
                    if (mapped > 0)
                        return mapped;
                }
            }
            return -1;
        }

        protected int FindIdByGuid(Guid guid)
        {
            // Built once over every DataTable, skipping deleted rows. Rows and relationships share
            // this one index, and Insert and Delete patch it rather than forcing a rebuild.
            if (m_guidindex == null)
            {
                m_guidindex = new Dictionary<Guid, int>();
                foreach (DataTable dataTable in m_db.AllDataTables())
                {
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        if (dataRow.RowState != DataRowState.Deleted)
                            m_guidindex[(Guid)dataRow[PnPTable.GuidColumn]] = (int)dataRow[PnPDatabase.PnPID];
                    }
                }
            }
            int id;
            return m_guidindex.TryGetValue(guid, out id) ? id : -1;
        }

        public virtual PnPSyncDbId Insert(PnPSyncTableItem src, Dictionary<string, object> overrides, bool bNewGuid)
        {
            // A table absent from this database throws ErrorNoTable before any row is created.
            if (!m_db.Tables.Contains(src.TableName))
                throw new PnPException(PnPCompletionStatus.ErrorNoTable, "Table " + src.TableName + " not found", PnPException.PARAM_TABLENAME, src.TableName);
            PnPTable table = m_db.Tables[src.TableName];
            PnPRow row = table.NewRow();
            CopyValues(src, row, overrides);
            // bNewGuid gives the copy its own identity; otherwise the source's GUID is kept so
            // both sides name the row alike.
            Guid guid = bNewGuid ? Guid.NewGuid() : src.SyncId.RawGuid;
            // Written after CopyValues, so the chosen GUID is the one the row holds.
            row.DataRow[PnPTable.GuidColumn] = guid;
            table.Rows.Add(row);
            // Recording the source id lets later relationships and translated columns that refer
            // to the source row find the new one.
            m_rowIdMap[src.Row.RowId] = row.RowId;
            // If the index is not built yet, it is left alone; when it is built later it will scan
            // this row, which is already in its table.
            if (m_guidindex != null)
                m_guidindex[guid] = row.RowId;
            return new PnPSyncDbId(table.Name, src.SyncId.ObjectType, guid, row.RowId);
        }

        public virtual PnPSyncDbId Insert(PnPSyncRelationshipItem src, Dictionary<string, object> overrides, bool bNewGuid)
        {
            PnPRelationshipType relationshipType = m_db.RelationshipTypes[src.TableName];
            if (relationshipType == null)
                throw new PnPException(PnPCompletionStatus.ErrorNoTable, "Relationship type " + src.TableName + " not found", PnPException.PARAM_TABLENAME, src.TableName);
            PnPRelationship relationship = new PnPRelationship(relationshipType);
            // Each role holds a row id of the other side, and each must map to a row here. The
            // first role without one throws before the relationship is added to the collection.
            foreach (PnPRoleType role in relationshipType.RoleTypes)
            {
                int rowId = GetMappedId(src.Relationship[role.Name]);
                if (rowId <= 0)
                    throw new PnPException(PnPCompletionStatus.ErrorNoRowForRelationship, "No row for role " + role.Name + " of " + src.TableName, PnPException.PARAM_TABLENAME, src.TableName);
                relationship[role.Name] = rowId;
            }
            relationshipType.Relationships.Add(relationship);
            Guid guid = bNewGuid ? Guid.NewGuid() : src.SyncId.RawGuid;
            relationship.DataRow[PnPTable.GuidColumn] = guid;
            if (m_guidindex != null)
                m_guidindex[guid] = relationship.RelationshipId;
            return new PnPSyncDbId(relationshipType.Name, PnPSyncObjectType.Relationship, guid, relationship.RelationshipId);
        }

        public virtual void Update(PnPSyncTableItem src, PnPSyncTableItem dst)
        {
            // Only values change; the destination keeps its own GUID and id, and the mapping from
            // the source row is recorded.
            CopyValues(src, dst.Row, null);
            m_rowIdMap[src.Row.RowId] = dst.Row.RowId;
        }

        /// <summary>
        /// A relationship's rows are fixed once added: it is replaced by one with the source's roles.
        /// </summary>
        public virtual void Update(PnPSyncRelationshipItem src, PnPSyncRelationshipItem dst)
        {
            Update(src, dst.SyncId);
        }

        public virtual void Update(PnPSyncRelationshipItem src, PnPSyncId dstid)
        {
            // The old relationship is deleted by its own local id (not by GUID). If dstid is not a
            // PnPSyncDbId, nothing is deleted and the source is simply inserted.
            PnPSyncDbId dstDbId = dstid as PnPSyncDbId;
            if (dstDbId != null)
                Delete(dstDbId, false);
            Insert(src, null, false);
        }

        /// <summary>
        /// Deletes a row or relationship: by its GUID when the id comes from the other database
        /// (bForeign), else by its id.
        /// </summary>
        public virtual void Delete(PnPSyncDbId id, bool bForeign)
        {
            // An id that does not resolve (0 or below, such as -1 for a GUID not found) is ignored
            // without error.
            int rowId = bForeign ? FindIdByGuid(id.RawGuid) : id.RowId;
            if (rowId <= 0)
                return;
            if (id.ObjectType == PnPSyncObjectType.Relationship)
            {
                PnPRelationshipType relationshipType = m_db.RelationshipTypes[id.TableName];
                PnPRelationship relationship = relationshipType == null ? null : relationshipType.Relationships.Find(rowId);
                if (relationship != null)
                    relationship.Delete();
            }
            else
            {
                PnPRow row = m_db.GetRow(rowId);
                if (row != null)
                    row.Delete();
            }
            // The GUID is removed from the index even when no row or relationship was found to
            // delete.
            if (m_guidindex != null)
                m_guidindex.Remove(id.RawGuid);
        }

        /// <summary>
        /// Copies the source's values into the columns this side's row has (system columns
        /// excepted); an override wins, and row ids in translated columns become this side's ids.
        /// </summary>
        private void CopyValues(PnPSyncTableItem src, PnPRow target, Dictionary<string, object> overrides)
        {
            // Only tables the translate provider declares applicable have columns whose row ids
            // get rewritten.
            StringCollection xlateColumns = m_xlate != null && m_xlate.IsApplicable(target.Table.Name) ? m_xlate.GetColumns(target.Table.Name) : null;
            // A row just made by NewRow is Detached and is not put into edit; an attached row gets
            // its values set within one BeginEdit/EndEdit.
            bool editing = target.RowState != DataRowState.Detached;
            if (editing)
                target.BeginEdit();
            foreach (PnPColumn column in target.Table.AllColumns)
            {
                if (PnPTable.IsSystemColumnName(column.Name))
                    continue;
                object value;
                // An override is used even when the source table lacks the column; otherwise a
                // column missing from the source is left untouched.
                if (overrides == null || !overrides.TryGetValue(column.Name, out value))
                {
                    if (!src.Row.Table.AllColumns.Contains(column.Name))
                        continue;
                    value = src.Row[column.Name];
                }
                // For example, a value of 42 in a translated column becomes 7 when GetMappedId
                // maps 42 to 7. If no mapping is found, 42 is kept unchanged.
                if (xlateColumns != null && xlateColumns.Contains(column.Name) && value is int)
                {
                    int mapped = GetMappedId((int)value);
                    if (mapped > 0)
                        value = mapped;
                }
                target[column.Name] = value;
            }
            if (editing)
                target.EndEdit();
        }
    }
}

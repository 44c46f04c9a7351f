/*
 * Writes synchronized items and relationships straight into the project database through the
 * engine's adapter commands, inside one transaction that BeginSession opens and EndSession commits
 * or rolls back. Item inserts, updates and deletes walk a table's BaseTable chain and run one
 * command per level, all sharing the same PnPId. Row relations, deleted ids and tag changes are
 * queued during the session and written by EndSession, in that order, before the base class
 * finishes and the commit runs. Tags are checked against a lazily loaded registry cache; a
 * duplicate tag gets a trailing "?" and is reported in TagConflicts. BeginSession must run first
 * because it starts the transaction and builds state such as m_commitedTags.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Collections.Specialized;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.DataObjects.DbEngine;

namespace Autodesk.ProcessPower.SyncExtension
{
    public partial class PnPSyncDirectProviderFilter : PnPSyncProviderFilter
    {
        private PnPRowIdArray m_rowids;
        private bool m_bClosed = false;
        
        /// <summary>
        /// Names of tables known to exist physically this session, keyed by logical or physical
        /// name; CreateTable checks it before asking the engine, and it is cleared at the start and
        /// end of every session.
        /// </summary>
        private Dictionary<string, bool> m_tables = new Dictionary<string, bool>();
        /// <summary>
        /// Map from PnPGuid to PnPId over every PnPBase row, built on first use by FindRowIdByGuid;
        /// BeginSession sets it back to null.
        /// </summary>
        private Dictionary<Guid, int> m_guidrowidindex;
        /// <summary>
        /// PnPIds of item rows deleted this session; DeleteRowRelations removes PnPRowRelations
        /// rows whose RowId is in this list.
        /// </summary>
        private List<int> m_deleteRowids = new List<int>();
        /// <summary>
        /// PnPIds of relationships deleted this session; DeleteRowRelations removes PnPRowRelations
        /// rows whose RelId is in this list.
        /// </summary>
        private List<int> m_deleteRelids = new List<int>();
        /// <summary>
        /// One guid-to-PnPId index per relationship type name, each filled on first lookup by
        /// FindRelIdByGuid.
        /// </summary>
        private Dictionary<string, Dictionary<Guid, int>> m_guidrelidindex;
        /// <summary>
        /// Pending (relationship id, row id, relationship type name) triples added by relationship
        /// inserts and written to PnPRowRelations during EndSession.
        /// </summary>
        private List<Tuple<int, int, string>> m_rowrelations = new List<Tuple<int, int, string>>();
        
        /// <summary>
        /// Tag value to (owning row id, registry row id); this and the two maps below stay null
        /// until LoadTagRegistry runs.
        /// </summary>
        protected Dictionary<string, Tuple<int, int>> m_tagbyvalue;
        /// <summary>
        /// Owning row id to (tag value, registry row id).
        /// </summary>
        protected Dictionary<int, Tuple<string, int>> m_tagbyrowid;
        /// <summary>
        /// Registry row id to (tag value, owning row id); DeleteTags uses it to find which cache
        /// entries a deleted registry row held.
        /// </summary>
        protected Dictionary<int, Tuple<string, int>> m_tagbytagrowid;
        /// <summary>
        /// (table name, column name) pairs read from PnPTagEnlistedColumns; IsTagColumn only uses
        /// the table name.
        /// </summary>
        protected List<Tuple<string, string>> m_tagcolumns = new List<Tuple<string, string>>();
        /// <summary>
        /// Tags waiting to be registered as (tag, owning row id, table name); InsertNewTags drains
        /// it at EndSession.
        /// </summary>
        protected List<Tuple<string, int, string>> m_newtags = new List<Tuple<string, int, string>>();
        /// <summary>
        /// Registry row ids (the PnPId of PnPTagRegistry rows, not the owning row ids) waiting to
        /// be deleted by DeleteTags.
        /// </summary>
        protected List<int> m_deletedtags = new List<int>();
        /// <summary>
        /// One TagInfo for each row whose tag was rewritten with a trailing "?" because of a clash.
        /// </summary>
        protected List<TagInfo> m_tagConflicts = new List<TagInfo>();
        /// <summary>
        /// Tags successfully written to the registry this session; it is created only in
        /// BeginSession, so InsertNewTag needs an open session.
        /// </summary>
        protected List<string> m_commitedTags;        

        /// <summary>
        /// Session cache of DataTable schemas by name, so every lookup for a name returns the same
        /// DataTable instance that FindAdapter is given.
        /// </summary>
        private Dictionary<string, DataTable> m_dtables = new Dictionary<string, DataTable>();

        /// <summary>
        /// Passes its arguments to the base filter and starts the tag caches as null so
        /// LoadTagRegistry reads them on first use.
        /// </summary>
        public PnPSyncDirectProviderFilter(PnPDatabase db, PnPRowIdArray rowids, IPnPSyncXlateProvider xlate, bool bClosed)
            : base(db, rowids, xlate, bClosed)
        {
            m_rowids = rowids;
            m_bClosed = bClosed;
            m_tables = new Dictionary<string, bool>();
            m_deleteRowids = new List<int>();
            m_deleteRelids = new List<int>();
            m_guidrelidindex = new Dictionary<string, Dictionary<Guid, int>>();
            m_tagcolumns = new List<Tuple<string, string>>();
            m_tagbyvalue = null;
            m_tagbyrowid = null;
            m_tagbytagrowid = null;
            m_newtags = new List<Tuple<string, int, string>>();
            m_deletedtags = new List<int>();
        }

        /// <summary>
        /// Opens a session: tunes SQLite, starts the transaction, lets the base class begin, then
        /// resets every per-session cache and queue and loads the tag column definitions.
        /// </summary>
        public override void BeginSession()
        {
            PnPDbEngine engine = Database.DBEngine;
            if (engine.GetEngineType() == PnPDbEngine.EngineType.SQLite)
            {
                // Keeps the SQLite journal in memory and turns off synchronous writes for this
                // connection; any failure is swallowed and the session carries on with the
                // existing settings.
                try
                {
                    using (DbCommand cmd = engine.CreateCommand("Pragma journal_mode=Memory"))
                        cmd.ExecuteNonQuery();

                    using (DbCommand cmd = engine.CreateCommand("Pragma synchronous=off"))
                        cmd.ExecuteNonQuery();
                }
                catch
                {
                }
            }

            // Every write in the session runs inside this transaction; EndSession commits it on
            // success or rolls it back on any exception.
            engine.StartTransaction();

            base.BeginSession();

            m_guidindex = null;//null forces populating this dictionary
            m_guidrowidindex = null;//null forces populating this dictionary
            m_tables.Clear();
            m_deleteRowids = new List<int>();
            m_deleteRelids = new List<int>();
            m_rowrelations = new List<Tuple<int, int, string>>();
            m_guidrelidindex = new Dictionary<string, Dictionary<Guid, int>>();
            m_tagcolumns = new List<Tuple<string, string>>();
            m_tagbyvalue = null;
            m_tagbyrowid = null;
            m_tagbytagrowid = null;
            m_tagConflicts = new List<TagInfo>();
            m_newtags = new List<Tuple<string, int, string>>();
            m_deletedtags = new List<int>();
            m_commitedTags = new List<string>();

            m_dtables = new Dictionary<string, DataTable>();

            // Tag column definitions are loaded now because IsTagColumn is consulted during every
            // Insert and Update, while the tag registry itself is loaded only when first needed.
            LoadTagDefinitions();
        }

        /// <summary>
        /// Flushes the queued work in a fixed order: row relations (delete then insert), the
        /// in-flux list, then tags, then the base class, and only then commits. Any exception rolls
        /// back the whole session and is rethrown. The finally block resets the table cache, delete
        /// lists and relationship indexes; the other queues are reset by the next BeginSession.
        /// </summary>
        public override void EndSession(IPnPSyncProvider couple)
        {
            PnPDbEngine engine = Database.DBEngine;
            try
            {
                CompleteRowRelations();
                AdjustInfluxItems();
                CompleteTags();

                base.EndSession(couple);

                engine.CommitTransaction();
            }
            catch (Exception e)
            {
                engine.RollbackTransaction();
                // A bare throw rethrows the original exception with its stack trace after the
                // rollback.
                throw;
            }
            finally
            {
                m_guidindex = null;//null forces populating this dictionary
                m_tables.Clear();
                m_deleteRowids = new List<int>();
                m_deleteRelids = new List<int>();
                m_guidrelidindex = new Dictionary<string, Dictionary<Guid, int>>();
            }
        }

        /// <summary>
        /// Empty virtual hook; this class does nothing here.
        /// </summary>
        public virtual void CompleteBatches()
        {
        }
        
        /// <summary>
        /// The list is replaced by each BeginSession, so a reference taken earlier keeps the
        /// previous session's conflicts.
        /// </summary>
        public List<TagInfo> TagConflicts
        {
            get { return m_tagConflicts; }
        }
        
        /// <summary>
        /// When set, InsertNewTags asks it for the registry value of each new tag; when null the
        /// raw tag is registered.
        /// </summary>
        public PnPSyncDirectFilteredConflictResolver ConflictResolver { get; set; }

        /// <summary>
        /// Copies a source item into every level of its table's inheritance chain under one freshly
        /// allocated PnPId. Each parameter takes the override if one exists, otherwise the source
        /// row's value; a column the row lacks leaves the default. PnPGuid may be replaced, tag
        /// values are queued for the registry, and columns named by the translation provider are
        /// remapped. The old-to-new row id pair is recorded in m_rowIdMap before the new sync id is
        /// returned.
        /// </summary>
        public override PnPSyncDbId Insert(PnPSyncTableItem src, Dictionary<string, object> overrides, bool bNewGuid)
        {
            PnPDbEngine engine = Database.DBEngine;
            PnPTable tab = Database.Tables[src.TableName];
            // Ensures the physical table and, recursively, all its base tables exist before any
            // insert command runs.
            CreateTable(tab);
            
            PnPCounter counter = engine.GetCounter("PnPBase", PnPDatabase.PnPID);
            PnPRow row = src.Row;
            // A single id serves every inheritance level; for example, if the counter yields 501
            // for a source row 17, each level gets PnPId 501 and m_rowIdMap[17] = 501 is recorded
            // at the end.
            int newId = (int)counter.NextValue;
            int oldId = row.RowId;
            IPnPSyncXlateProvider xlateProvider = XlateProvider;
            StringCollection xlateCols = null;
            if (xlateProvider != null && xlateProvider.IsApplicable(src.TableName))
                xlateCols = xlateProvider.GetColumns(src.TableName);
            
            do
            {
                DataTable dt = GetDataTable(tab);
                DbCommand cmd = engine.FindAdapter(dt).InsertCommand;
                foreach (DbParameter param in cmd.Parameters)
                {
                    object val = DBNull.Value;
                    if (String.Compare(param.SourceColumn, PnPDatabase.PnPID, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        val = newId;
                    }
                    else
                    {
                        // When overrides is non-null but lacks the column, the failed TryGetValue
                        // leaves val as null instead of DBNull.Value, so a column missing from
                        // both sources ends up null on that path.
                        if (overrides == null || !overrides.TryGetValue(param.SourceColumn, out val))
                        {
                            try
                            {
                                val = row[param.SourceColumn];
                            }
                            catch
                            {
                            }
                        }
                        
                        if (String.Compare(param.SourceColumn, "PnPGuid", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // A new guid is issued when the caller asks for one, or when the table
                            // tracks tombstones and a tombstone already exists for the source
                            // guid; PnPDrawings rows are exempt from the tombstone test when
                            // IgnoreDrawingTombstones is set.
                            if (bNewGuid || (Database.TrackingTableTombstone(src.TableName) && 
                                    !(IgnoreDrawingTombstones && String.Compare(src.TableName, "PnPDrawings", StringComparison.OrdinalIgnoreCase) == 0) &&
                                    Database.TombstoneExists(src.SyncId.RawGuid)))
                            {
                                val = Guid.NewGuid();
                            }
                        }

                        // Only non-empty tags without "?" are queued, under the new row id; the
                        // registry is written at EndSession.
                        if (IsTagColumn(src.TableName, param.SourceColumn) && IsValidTag(val))
                            AddTag((string)val, newId, src.TableName);

                        //apply the mapping for primary key of tables mapped by PK masks, such as hatchareas
                        if (xlateCols != null && xlateCols.Contains(param.SourceColumn))
                        {
                            // A mapped id of zero or less means no mapping exists, and the source
                            // value is kept.
                            int mappedId = GetMappedId((int)val);
                            if (mappedId > 0)
                                val = mappedId;
                        }
                    }
                    param.Value = val;
                }
                cmd.ExecuteNonQuery();
                // Moves to the base table; the loop ends after the root level, whose BaseTable is
                // null.
                tab = tab.BaseTable;
            } while (tab != null);

            // The returned id carries the source guid even when the PnPGuid column received a new
            // one above.
            var newSyncId = new PnPSyncDbId(src.TableName, PnPSyncObjectType.Item, src.SyncId.RawGuid, newId);
            m_rowIdMap[oldId] = newId;
            // Recorded as in flux only when the translation provider applies to this table.
            AddInFluxItem(newSyncId);

            return newSyncId;
        }

        /// <summary>
        /// Inserts a relationship row under a new id from the RelationshipSystem counter. Each role
        /// column is mapped to a local row id with GetMappedId; if any role has no mapping the
        /// method returns null before executing, so nothing is inserted and no row relations are
        /// queued. On success one row relation per role is queued for EndSession.
        /// </summary>
        public override PnPSyncDbId Insert(PnPSyncRelationshipItem src, Dictionary<string, Object> overrides, bool bNewGuid)
        {
            PnPDbEngine engine = Database.DBEngine;
            PnPRelationshipType reltype = Database.RelationshipTypes[src.TableName];
            DataTable dt = GetDataTable(src.TableName);

            CreateTable(dt);
            PnPCounter counter = engine.GetCounter("RelationshipSystem", "PnPID");
            DbDataAdapter adapter = engine.FindAdapter(dt);
            PnPRelationship rel = src.Relationship;
            int newId = rel.RelationshipId;
            int newId2 = (int)counter.NextValue;
            List<int> rowids = new List<int>();

            DbCommand cmd = adapter.InsertCommand;
            foreach (DbParameter param in cmd.Parameters)
            {
                object val = DBNull.Value;
                if (String.Compare(param.SourceColumn, "PnPId", StringComparison.OrdinalIgnoreCase) == 0)
                    val = newId2;
                else if (String.Compare(param.SourceColumn, "PnPGuid", StringComparison.OrdinalIgnoreCase) == 0)
                    val = rel.RelationshipGuid;
                else if (String.Compare(param.SourceColumn, "PnPTimestamp", StringComparison.OrdinalIgnoreCase) == 0)
                    val = rel.Timestamp;
                else if (reltype.RoleTypes.Contains(param.SourceColumn))
                {
                    int rowid = rel[param.SourceColumn];
                    int updateRowId = GetMappedId(rowid);
                    if (updateRowId > 0)
                    {
                        val = updateRowId;
                    }
                    else
                    {
                        // An unmapped role aborts the whole insert; the caller receives null
                        // instead of a sync id.
                        return null;
                    }
                    rowids.Add(updateRowId);
                }
                else
                    val = rel.PropertyValues[param.SourceColumn];
                param.Value = val;
            }
            cmd.ExecuteNonQuery();

            // One pending PnPRowRelations entry per role, all sharing the new relationship id.
            foreach (int rowid in rowids)
            {
                AddRowRelation(newId2, rowid, src.TableName);
            }
            
            return new PnPSyncDbId(src.TableName, PnPSyncObjectType.Relationship, src.SyncId.RawGuid, newId2);
        }

        /// <summary>
        /// Only queues the triple; InsertRowRelations writes it during EndSession.
        /// </summary>
        private void AddRowRelation(int relid, int rowid, string relname)
        {
            m_rowrelations.Add(new Tuple<int, int, string>(relid, rowid, relname));
        }

        /// <summary>
        /// Ensures the physical table for a logical table exists, creating base tables first so the
        /// derived table can be created against its base. Returns true on every path. Because
        /// logical and physical names are swapped in the schema, the name used is PhysicalName when
        /// set, otherwise Name.
        /// </summary>
        protected bool CreateTable(PnPTable tab)
        {
            PnPDbEngine engine = Database.DBEngine;

            if (m_tables.ContainsKey(tab.Name))
                return true;
            
            //IMPORTANT WORK AROUND
            //IPnPTable.PhysicalName should have the physical table's name, and IPnPTable.Name should
            //refere to the logical name of the table not the physical. Unfortunately it is 
            //the other way around so for the sake of backward compatibility we have to find
            //the right logical name and for the physicname field use IPnPTable.Name value
            //GetDataTable() has to take care of finding the mapping between logical an propname
            //again for backward compatibility with PnP Entity/Data API
            string targetTableName = String.IsNullOrEmpty(tab.PhysicalName) ? tab.Name : tab.PhysicalName;
            // An existing table is only flagged and cached under its logical name; nothing is
            // created.
            if (engine.TableExists(targetTableName))
            {
                tab.PhysicalTableExists = true;
                m_tables[tab.Name] = true;

                return true;
            }
            
            PnPTable bt = tab.BaseTable;
            if (bt != null)
                CreateTable(bt);

            // The DataTable is fetched by the target name so GetDataTable's cache and this method
            // agree on the key.
            DataTable dtFilter = GetDataTable(targetTableName);
            if (bt != null)
            {
                DataTable dtBase = GetDataTable(bt);
                engine.CreateTable(dtFilter, dtBase);
            }
            else
                engine.CreateTable(dtFilter, null);

            // When the engine created the table under a different name than requested, the TABLES
            // information schema row for the logical name is updated to hold the name actually
            // created.
            if (PnPDatabase.CompareIdentifiers(targetTableName, dtFilter.TableName) != 0)
            {
                //this is the complicated scenario, we have to find the correct logical name and replace
                // it with the table name and store the original value in the physical name field
                //there is no easy way to fix this, this is the worst part of the whole deal
                DataRow dr = GetDataTable(PnPInformationSchema.TABLES).Rows.Find(tab.Name);
                if (dr != null)
                    dr[PnPInformationSchema.TABLES_TABLE.PHYSICALNAME] = dtFilter.TableName;
            }

            tab.PhysicalTableExists = true;
            // Cached under the created table's name; if that differs from tab.Name, the next call
            // misses the cache and falls through to the TableExists check, which then succeeds.
            m_tables[dtFilter.TableName] = true;

            return true;
        }

        /// <summary>
        /// Same existence check and creation as the PnPTable overload but without an inheritance
        /// chain; used for relationship tables. Returns true on every path.
        /// </summary>
        protected bool CreateTable(DataTable tab)
        {
            PnPDbEngine engine = Database.DBEngine;

            if (m_tables.ContainsKey(tab.TableName))
                return true;

            if (engine.TableExists(tab.TableName))
            {
                m_tables[tab.TableName] = true;

                return true;
            }

            engine.CreateTable(tab, null);
            m_tables[tab.TableName] = true;

            return true;
        }

        /// <summary>
        /// Overwrites the destination row with the source values at every level of the inheritance
        /// chain. Levels whose update command has at most one parameter are skipped, as they hold
        /// only the key. PnPId is taken from the destination, other columns from the source, with
        /// translated columns remapped. A changed tag drops the destination's registry entry and
        /// queues the new tag if valid. Finally the source row id is mapped to the destination row
        /// id.
        /// </summary>
        public override void Update(PnPSyncTableItem src, PnPSyncTableItem dst)
        {
            PnPDbEngine engine = Database.DBEngine;
            PnPTable tab = Database.Tables[src.TableName];

            PnPSyncDbId dstDbId = dst.SyncId as PnPSyncDbId;
            PnPSyncDbId srcDbId = src.SyncId as PnPSyncDbId;
            StringCollection xlateCols = null;

            var xlateProvider = XlateProvider;
            if (xlateProvider != null && xlateProvider.IsApplicable(src.TableName))
                xlateCols = xlateProvider.GetColumns(src.TableName);

            while (tab != null)
            {
                DataTable dt = GetDataTable(tab);
                DbCommand cmd = engine.FindAdapter(dt).UpdateCommand;
                // A command with one parameter or none has no column to set at this level.
                if (cmd.Parameters.Count <= 1)
                {
                    tab = tab.BaseTable;
                    continue;
                }

                foreach (DbParameter param in cmd.Parameters)
                {
                    object val = DBNull.Value;
                    if (String.Compare(param.SourceColumn, PnPDatabase.PnPID, StringComparison.OrdinalIgnoreCase) == 0)
                        val = dstDbId.RowId;
                    else
                    {
                        try
                        {
                            // A column the source lacks keeps DBNull.Value.
                            val = src[param.SourceColumn];
                        }
                        catch
                        {
                        }
                        
                        if (xlateCols != null && xlateCols.Contains(param.SourceColumn))
                        {
                            int mappedId = GetMappedId((int)val);
                            if (mappedId > 0)
                                val = mappedId;
                        }
                    }

                    if (IsTagColumn(src.TableName, param.SourceColumn))
                    {
                        string newval = val as string;
                        string curval = String.Empty;
                        try
                        {
                            // The current value stays String.Empty if the destination lacks the
                            // column; a DBNull value becomes null through the as cast.
                            curval = dst[param.SourceColumn] as string;
                        }
                        catch
                        {
                        }

                        // Ordinal comparison, and String.Compare orders null before any string, so
                        // null versus empty counts as a change. Example: destination "P-101" and
                        // source "P-102" delete row 501's entry and queue "P-102"; equal tags
                        // queue nothing.
                        if (String.Compare(newval, curval, StringComparison.Ordinal) != 0)
                        {
                            DeleteTag(dstDbId.RowId);
                            if (IsValidTag(newval))
                                AddTag(newval, dstDbId.RowId, src.TableName);
                        }
                    }

                    param.Value = val;
                }

                cmd.ExecuteNonQuery();
                tab = tab.BaseTable;
            }

            // Later relationship inserts that reference the source row id can then be mapped to
            // the existing destination row.
            m_rowIdMap[srcDbId.RowId] = dstDbId.RowId;
            AddInFluxItem(dstDbId);
        }

        /// <summary>
        /// Delegates using the destination's sync id.
        /// </summary>
        public override void Update(PnPSyncRelationshipItem src, PnPSyncRelationshipItem dst)
        {
            Update(src, dst.SyncId);
        }

        /// <summary>
        /// Rewrites one relationship row in its single table: PnPId from the destination id, guid
        /// and timestamp from the source, role columns mapped to local row ids, and other columns
        /// from the property values. If any role has no mapping the method returns without
        /// executing. This path records no row relations and no in-flux item.
        /// </summary>
        public override void Update(PnPSyncRelationshipItem src, PnPSyncId dstid)
        {
            PnPDbEngine engine = Database.DBEngine;
            PnPRelationshipType reltype = Database.RelationshipTypes[src.TableName];
            PnPSyncDbId dstDbId = dstid as PnPSyncDbId;
            PnPRelationship rel = src.Relationship;
            DataTable dt = GetDataTable(reltype.Name);
            DbCommand cmd = engine.FindAdapter(dt).UpdateCommand;
            foreach (DbParameter param in cmd.Parameters)
            {
                object val = DBNull.Value;
                if (String.Compare(param.SourceColumn, PnPDatabase.PnPID, StringComparison.OrdinalIgnoreCase) == 0)
                    val = dstDbId.RowId;
                else if (String.Compare(param.SourceColumn, "PnPGuid", StringComparison.OrdinalIgnoreCase) == 0)
                    val = rel.RelationshipGuid;
                else if (String.Compare(param.SourceColumn, "PnPTimestamp", StringComparison.OrdinalIgnoreCase) == 0)
                    val = rel.Timestamp;
                else if (reltype.RoleTypes.Contains(param.SourceColumn))
                {
                    int rowid = rel[param.SourceColumn];
                    int updateRowId = GetMappedId(rowid);
                    if (updateRowId > 0)
                    {
                        val = updateRowId;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                    val = rel.PropertyValues[param.SourceColumn];
                param.Value = val;
            }
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Dispatches on object type; ids of any other type are ignored. bForeign means the id's
        /// row id is not local, so the row is found by guid instead.
        /// </summary>
        public override void Delete(PnPSyncDbId id, bool bForeign)
        {
            if (id.ObjectType == PnPSyncObjectType.Item)
            {
                DeleteRow(id, bForeign);
                return;
            }
            else if (id.ObjectType == PnPSyncObjectType.Relationship)
                DeleteRelationship(id, bForeign);
        }

        private void DeleteRow(PnPSyncDbId id, bool bForeign)
        {
            if (bForeign)
                DeleteRowByGuid(id);
            else
                DeleteRowByRowId(id);
        }

        /// <summary>
        /// Deletes the row at every level of its inheritance chain by PnPId, writes a tombstone for
        /// its guid, remembers the row id for row-relation cleanup and drops its tag registry entry
        /// if it has one.
        /// </summary>
        private void DeleteRowByRowId(PnPSyncDbId id)
        {
            PnPDbEngine engine = Database.DBEngine;
            PnPTable tab = Database.Tables[id.TableName];
            while (tab != null)
            {
                DataTable dt = GetDataTable(tab);
                DbCommand cmd = engine.FindAdapter(dt).DeleteCommand;
                foreach (DbParameter param in cmd.Parameters)
                {
                    object val = DBNull.Value;
                    if (String.Compare(param.SourceColumn, PnPDatabase.PnPID, StringComparison.OrdinalIgnoreCase) == 0)
                        val = id.RowId;
                    param.Value = val;
                }
                cmd.ExecuteNonQuery();
                tab = tab.BaseTable;
            }

            // The raw guid is converted through its string form into a Guid for the tombstone.
            AddTombstone(new Guid(id.RawGuid.ToString()), id.TableName);
            m_deleteRowids.Add(id.RowId);

            // GetTagInfoByRowId loads the registry first, so the check works even if no tag was
            // touched earlier in the session.
            if (GetTagInfoByRowId(id.RowId) != null)
                DeleteTag(id.RowId);
        }

        /// <summary>
        /// Resolves the local PnPId from the guid; -1 means the row is absent and nothing is
        /// deleted.
        /// </summary>
        private void DeleteRowByGuid(PnPSyncDbId id)
        {
            int id2 = FindRowIdByGuid(new Guid(id.RawGuid.ToString()));
            if (id2 != -1)
                DeleteRowByRowId(new PnPSyncDbId(id.TableName, id.ObjectType, id.RawGuid, id2));

        }

        private void DeleteRelationship(PnPSyncDbId id, bool bForeign)
        {
            if (bForeign)
                DeleteRelationshipByGuid(id);
            else
                DeleteRelationshipByRowId(id);
        }

        /// <summary>
        /// Deletes one relationship row by PnPId and records the id for PnPRowRelations cleanup;
        /// relationships get no tombstone here.
        /// </summary>
        private void DeleteRelationshipByRowId(PnPSyncDbId id)
        {
            PnPDbEngine engine = Database.DBEngine;
            PnPRelationshipType reltype = Database.RelationshipTypes[id.TableName];

            DataTable dt = GetDataTable(reltype.Name);
            DbCommand cmd = engine.FindAdapter(dt).DeleteCommand;
            foreach (DbParameter param in cmd.Parameters)
            {
                object val = DBNull.Value;
                if (String.Compare(param.SourceColumn, "PnPId", StringComparison.OrdinalIgnoreCase) == 0)
                    val = id.RowId;
                param.Value = val;
            }
            cmd.ExecuteNonQuery();
            m_deleteRelids.Add(id.RowId);
        }

        /// <summary>
        /// Resolves the local relationship id through the per-type guid index; -1 means nothing is
        /// deleted.
        /// </summary>
        private void DeleteRelationshipByGuid(PnPSyncDbId id)
        {
            int id2 = FindRelIdByGuid(id.TableName, new Guid(id.RawGuid.ToString()));
            if (id2 != -1)
                DeleteRelationshipByRowId(new PnPSyncDbId(id.TableName, id.ObjectType, id.RawGuid, id2));
        }

        /// <summary>
        /// Appends (TableName, ColumnName) pairs from PnPTagEnlistedColumns. A missing table or a
        /// read error leaves the list empty, and then no column counts as a tag column.
        /// </summary>
        protected void LoadTagDefinitions()
        {
            PnPDbEngine engine = Database.DBEngine;
            StringCollection cols0 = new StringCollection();
            cols0.Add("TableName");
            cols0.Add("ColumnName");

            if (!engine.TableExists("PnPTagEnlistedColumns"))
                return;

            try
            {
                using (IDataReader dr = engine.GetReader("PnPTagEnlistedColumns", null, null, null, cols0, false, null))
                {
                    while (dr.Read())
                        m_tagcolumns.Add(new Tuple<string, string>(dr.GetString(0), dr.GetString(1)));
                }
            }
            catch 
            { 
            }
        }

        /// <summary>
        /// Fills the three tag maps from PnPTagRegistry once per session; a non-null m_tagbyvalue
        /// means it has already run. The maps are created before the table check, so they are empty
        /// rather than null when the registry table is missing.
        /// </summary>
        protected void LoadTagRegistry()
        {
            if (m_tagbyvalue != null)
                return;

            m_tagbyvalue = new Dictionary<string, Tuple<int, int>>();
            m_tagbyrowid = new Dictionary<int, Tuple<string, int>>();
            m_tagbytagrowid = new Dictionary<int, Tuple<string, int>>();

            PnPDbEngine engine = Database.DBEngine;
            StringCollection cols0 = new StringCollection();
            cols0.Add(PnPDatabase.PnPID);
            cols0.Add("RowId");
            cols0.Add("Tag");

            if (!engine.TableExists("PnPTagRegistry"))
                return;

            try
            {
                using (IDataReader dr = engine.GetReader("PnPTagRegistry", null, null, null, cols0, false, null))
                {
                    while (dr != null && dr.Read())
                    {
                        int tagrow = dr.GetInt32(0);
                        int rowid = dr.GetInt32(1);
                        string tag = dr.GetString(2);
                        // A later row with the same key overwrites an earlier one, so each map
                        // keeps the last entry read.
                        m_tagbyvalue[tag] = new Tuple<int, int>(rowid, tagrow);
                        m_tagbyrowid[rowid] = new Tuple<string, int>(tag, tagrow);
                        m_tagbytagrowid[tagrow] = new Tuple<string, int>(tag, rowid);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// True only when the column is named Tag (case-insensitive) and the table is a kind of any
        /// enlisted table; the enlisted column name itself is not compared.
        /// </summary>
        protected bool IsTagColumn(string tabname, string colname)
        {
            if (String.Compare(colname, "Tag", StringComparison.OrdinalIgnoreCase) != 0)
                return false;

            foreach (var col in m_tagcolumns)
            {
                if (Database.Tables[tabname].IsKindOf(col.Item1))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Rejects null, non-string and empty values and any value containing "?", the marker that
        /// InvalidateTag appends; for example "P-101?" is invalid, so a conflicted tag is never
        /// registered again.
        /// </summary>
        public bool IsValidTag(object tag)
        {
            String str = tag as string;
            if (String.IsNullOrEmpty(str))
                return false;
            else
            {
                if (str.Contains("?"))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns null when the row owns no registry entry.
        /// </summary>
        public string GetTagByRowId(int rowid)
        {
            LoadTagRegistry();

            string tag = null;
            Tuple<string, int> item;
            if (m_tagbyrowid.TryGetValue(rowid, out item))
                tag = item.Item1;

            return tag;
        }

        /// <summary>
        /// Returns (tag, registry row id), or null when the row owns no entry.
        /// </summary>
        public Tuple<string, int> GetTagInfoByRowId(int rowid)
        {
            LoadTagRegistry();
            
            Tuple<string, int> item;
            if (m_tagbyrowid.TryGetValue(rowid, out item))
                return item;
            else
                return null;
        }
        
        /// <summary>
        /// Only queues the tag; duplicates are detected later by InsertNewTags.
        /// </summary>
        public void AddTag(string tag, int rowid, string tableName)
        {
            m_newtags.Add(new Tuple<string, int, string>(tag, rowid, tableName));
        }
        
        /// <summary>
        /// Removes the row's entry from the row and value maps at once and queues its registry row
        /// id for DeleteTags; m_tagbytagrowid is cleaned in DeleteTags. An unknown row id does
        /// nothing.
        /// </summary>
        public void DeleteTag(int rowid)
        {
            LoadTagRegistry();

            if (m_tagbyrowid.ContainsKey(rowid))
            {
                var item = m_tagbyrowid[rowid];
                m_tagbyrowid.Remove(rowid);
                m_deletedtags.Add(item.Item2);
                string tag = item.Item1;
                if (m_tagbyvalue.ContainsKey(tag))
                    m_tagbyvalue.Remove(tag);
            }
        }

        /// <summary>
        /// Deletes run before inserts so registry rows being freed are gone before new rows with
        /// the same values are written.
        /// </summary>
        protected virtual void CompleteTags()
        {
            DeleteTags();
            InsertNewTags();
        }

        /// <summary>
        /// Deletes the queued registry rows from PnPTagRegistry and then from PnPBase using an IN
        /// list, for example ids [900, 901] give "where PnPId in (900,901)". The cache entries of
        /// each deleted registry row are then removed by way of m_tagbytagrowid.
        /// </summary>
        protected void DeleteTags()
        {
            PnPDbEngine engine = Database.DBEngine;

            if (m_deletedtags != null && m_deletedtags.Count > 0)
            {
                LoadTagRegistry();
                
                string cmd = String.Format("delete from {0} where PnPId in ({1})",
                    engine.MakeQualifiedTableName("PnPTagRegistry"),
                    MakeRowIdCond(m_deletedtags));

                using (DbCommand cmd1 = engine.CreateCommand(cmd))
                {
                    cmd1.Transaction = engine.Transaction;
                    cmd1.ExecuteNonQuery();
                }

                cmd = String.Format("delete from {0} where PnPId in ({1})",
                    engine.MakeQualifiedTableName("PnPBase"),
                    MakeRowIdCond(m_deletedtags));

                using (DbCommand cmd1 = engine.CreateCommand(cmd))
                {
                    cmd1.Transaction = engine.Transaction;
                    cmd1.ExecuteNonQuery();
                }

                foreach (int rowid in m_deletedtags)
                {
                    Tuple<string, int> rowinfo;
                    if (m_tagbytagrowid.TryGetValue(rowid, out rowinfo))
                    {
                        if (m_tagbyrowid.ContainsKey(rowinfo.Item2))
                            m_tagbyrowid.Remove(rowinfo.Item2);

                        if (m_tagbyvalue.ContainsKey(rowinfo.Item1))
                            m_tagbyvalue.Remove(rowinfo.Item1);
                    }
                }
            }
        }

        /// <summary>
        /// Registers each queued tag. A value already in the registry is given to the new row and
        /// the previous owner's tag is invalidated; otherwise a new registry row is inserted.
        /// Example: "P-101" held by row 300 through registry row 950, queued again for row 501: row
        /// 300's tag becomes "P-101?" and registry row 950 is rewritten to point at row 501.
        /// </summary>
        protected void InsertNewTags()
        {
            if (m_newtags == null || m_newtags.Count == 0)
                return;

            LoadTagRegistry();

            PnPTable tab = Database.Tables["PnPTagRegistry"];
            // Ensures the registry table and its base tables exist before any insert.
            CreateTable(tab);

            foreach (var item in m_newtags)
            {
                string newTag = ConflictResolver == null ? 
                    item.Item1 :
                    ConflictResolver.MakeRegistryTag(item.Item2, item.Item3, item.Item1);
                //check if tag already exists, then assign a different (valid) tagvalue
                //update rowid accordingly
                Tuple<int, int> tagitem = null;
                if (m_tagbyvalue.TryGetValue(newTag, out tagitem))
                    InvalidateTag(newTag, tagitem.Item2, tagitem.Item1, item.Item2);
                else
                    InsertNewTag(newTag, item.Item2);
            }
        }

        /// <summary>
        /// Allocates a PnPBase id and writes the registry row at every level of its inheritance
        /// chain, filling the system columns, Tag and RowId. The caches are updated only after all
        /// levels succeed.
        /// </summary>
        protected void InsertNewTag(string tag, int rowid)
        {
            PnPDbEngine engine = Database.DBEngine;
            PnPTable tab = Database.Tables["PnPTagRegistry"];
            int newid = (int)engine.GetCounter("PnPBase", PnPDatabase.PnPID).NextValue;

            do
            {
                // Uses the database's DataTable directly rather than this class's session cache.
                DataTable dt = Database.GetDataTable(tab.Name);
                DbCommand cmd = engine.FindAdapter(dt).InsertCommand;
                foreach (DbParameter param in cmd.Parameters)
                {
                    object val = DBNull.Value;
                    if (String.Compare(param.SourceColumn, PnPDatabase.PnPID, StringComparison.OrdinalIgnoreCase) == 0)
                        val = newid;
                    else if (String.Compare(param.SourceColumn, "PnPGuid", StringComparison.OrdinalIgnoreCase) == 0)
                        val = Guid.NewGuid();
                    else if (String.Compare(param.SourceColumn, "PnPTimestamp", StringComparison.OrdinalIgnoreCase) == 0)
                        val = DateTime.UtcNow.Millisecond;
                    else if (String.Compare(param.SourceColumn, "PnPStatus", StringComparison.OrdinalIgnoreCase) == 0)
                        val = 0;
                    else if (String.Compare(param.SourceColumn, "PnPClassName", StringComparison.OrdinalIgnoreCase) == 0)
                        val = "PnPTagRegistry";
                    else if (String.Compare(param.SourceColumn, "PnPRevision", StringComparison.OrdinalIgnoreCase) == 0)
                        val = 0;
                    else if (String.Compare(param.SourceColumn, "Tag", StringComparison.OrdinalIgnoreCase) == 0)
                        val = tag;
                    else if (String.Compare(param.SourceColumn, "RowId", StringComparison.OrdinalIgnoreCase) == 0)
                        val = rowid;
                    param.Value = val;
                }

                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch
                {
                    // A failed insert marks the owning row's tag with "?", records a conflict and
                    // stops without updating the caches.
                    InvalidateTag(rowid, tag);
                    return;
                }

                tab = tab.BaseTable;
            } while (tab != null);

            m_commitedTags.Add(tag);
            m_tagbyvalue[tag] = new Tuple<int, int>(rowid, newid);
            m_tagbyrowid[rowid] = new Tuple<string, int>(tag, newid);
            m_tagbytagrowid[newid] = new Tuple<string, int>(tag, rowid);
        }

        /// <summary>
        /// Rewrites an existing registry row's Tag and RowId; every other parameter gets
        /// DBNull.Value, and execution errors are ignored.
        /// </summary>
        protected void UpdateTag(string tag, int tagRowId, int newRowId)
        {
            PnPDbEngine engine = Database.DBEngine;
            PnPTable tab = Database.Tables["PnPTagRegistry"];
            DataTable dt = Database.GetDataTable(tab.Name);
            DbCommand cmd = engine.FindAdapter(dt).UpdateCommand;
            foreach (DbParameter param in cmd.Parameters)
            {
                object val = DBNull.Value;
                if (String.Compare(param.SourceColumn, PnPDatabase.PnPID, StringComparison.OrdinalIgnoreCase) == 0)
                    val = tagRowId;
                else if (String.Compare(param.SourceColumn, "Tag", StringComparison.OrdinalIgnoreCase) == 0)
                    val = tag;
                else if (String.Compare(param.SourceColumn, "RowId", StringComparison.OrdinalIgnoreCase) == 0)
                    val = newRowId;
                param.Value = val;
            }

            try
            {
                cmd.ExecuteNonQuery();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Moves a registry entry from its old owner to a new row: the old owner's tag is
        /// invalidated first, then the row and value maps are repointed and the registry row is
        /// updated; m_tagbytagrowid is left as it was.
        /// </summary>
        protected virtual void InvalidateTag(string tag, int tagRowid, int existRowid, int newRowId)
        {
            InvalidateTag(existRowid, tag);    
            if (m_tagbyrowid.ContainsKey(existRowid))
                m_tagbyrowid.Remove(existRowid);
            m_tagbyrowid[newRowId] = new Tuple<string, int>(tag, tagRowid);
            m_tagbyvalue[tag] = new Tuple<int, int>(newRowId, tagRowid);
            UpdateTag(tag, tagRowid, newRowId);
        }

        /// <summary>
        /// Appends "?" to a row's tag in the first table up its inheritance chain that has a Tag
        /// column, and records a TagInfo. The class name and guid come from the row's PnPBase
        /// entry; if the row is not found, nothing changes.
        /// </summary>
        protected void InvalidateTag(int rowid, string tag)
        {
            PnPDbEngine engine = Database.DBEngine;

            StringCollection cols0 = new StringCollection();
            cols0.Add("PnPClassName");
            cols0.Add("PnPGuid");
            string tabname = null;
            Guid rowguid = Guid.NewGuid();
            using (IDataReader dr = engine.GetRowReader("PnPBase", PnPDatabase.PnPID, rowid, cols0))
            {
                if (dr != null && dr.Read())
                {
                    tabname = dr.GetString(0);
                    rowguid = dr.GetGuid(1);
                }
            }

            if (String.IsNullOrEmpty(tabname))
                return;

            PnPTable tab = Database.Tables[tabname];
            while (tab != null)
            {
                if (tab.Columns.Contains("Tag"))
                    break;
                tab = tab.BaseTable;
            }

            if (tab != null)
            {
                //ouch, this hack "works" because the replacement character is one char for utf8
                string escapedTag = tag == null ? null : tag.Replace("'", "''");
                // Built as literal SQL with single quotes doubled, so a tag A'1 is written as
                // 'A''1?'.
                string cmd = String.Format("update {0} set Tag='{1}?' where PnPId={2}", engine.MakeQualifiedTableName(tab.Name), escapedTag, rowid);
                using (DbCommand cmd1 = engine.CreateCommand(cmd))
                {
                    cmd1.Transaction = engine.Transaction;
                    cmd1.ExecuteNonQuery();
                }

                m_tagConflicts.Add(new TagInfo() { TableName=tab.Name, ColumnName="Tag", TagValue = tag + "?", RowId = rowid, RowGuid = rowguid});
            }
        }

        /// <summary>
        /// Inserts a tombstone (guid, tick timestamp, table name) only for tables that track
        /// tombstones; insert errors are ignored.
        /// </summary>
        protected virtual void AddTombstone(Guid id, string tabname)
        {
            if (!Database.TrackingTableTombstone(tabname))
                return;

            PnPDbEngine engine = Database.DBEngine;
            DataTable dt = Database.GetDataTable("PnPTombstone");
            DbCommand cmd = engine.FindAdapter(dt).InsertCommand;
            foreach (DbParameter param in cmd.Parameters)
            {
                object val = DBNull.Value;
                if (String.Compare(param.SourceColumn, "PnPGuid", StringComparison.OrdinalIgnoreCase) == 0)
                    val = id;
                else if (String.Compare(param.SourceColumn, "PnPTimestamp", StringComparison.OrdinalIgnoreCase) == 0)
                    val = DateTime.UtcNow.Ticks;
                else if (String.Compare(param.SourceColumn, "PnPClassName", StringComparison.OrdinalIgnoreCase) == 0)
                    val = tabname;
                param.Value = val;
            }

            try
            {
                cmd.ExecuteNonQuery();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Looks up a PnPId by guid in an index built once from every PnPBase row; returns -1 when
        /// absent. Rows inserted after the index is built are not added to it.
        /// </summary>
        protected int FindRowIdByGuid(Guid rowguid)
        {
            if (m_guidrowidindex == null)//null forces populating the dictionary
            {
                m_guidrowidindex = new Dictionary<Guid, int>();
                PnPDbEngine engine = Database.DBEngine;
                StringCollection cols0 = new StringCollection();
                cols0.Add(PnPDatabase.PnPID);
                cols0.Add("PnPGuid");

                using (IDataReader dr = engine.GetReader("PnPBase", null, null, null, cols0, false, null))
                {
                    while (dr.Read())
                    {
                        int rowid = dr.GetInt32(0);
                        Guid guid = dr.GetGuid(1);
                        m_guidrowidindex[guid] = rowid;
                    }
                }
            }

            int id = -1;
            if (m_guidrowidindex != null && !m_guidrowidindex.TryGetValue(rowguid, out id))
                id = -1;

            return id;
        }

        /// <summary>
        /// Same lookup per relationship type. The empty index is stored before it is filled, so if
        /// reading fails part way the partial index stays cached for the rest of the session.
        /// </summary>
        protected int FindRelIdByGuid(string relname, Guid rowguid)
        {
            Dictionary<Guid, int> rowindex = null;
            m_guidrelidindex.TryGetValue(relname, out rowindex);
            if (rowindex == null)
            {
                rowindex = new Dictionary<Guid, int>();
                m_guidrelidindex[relname] = rowindex;

                PnPDbEngine engine = Database.DBEngine;
                StringCollection cols0 = new StringCollection();
                cols0.Add(PnPDatabase.PnPID);
                cols0.Add("PnPGuid");

                using (IDataReader dr = engine.GetReader(relname, null, null, null, cols0, false, null))
                {
                    while (dr.Read())
                    {
                        int relid = dr.GetInt32(0);
                        Guid guid = dr.GetGuid(1);
                        rowindex[guid] = relid;
                    }
                }
            }

            int id = -1;
            if (rowindex != null && !rowindex.TryGetValue(rowguid, out id))
                id = -1;

            return id;
        }
        
        /// <summary>
        /// Removes PnPRowRelations rows that reference deleted items by RowId and deleted
        /// relationships by RelId; each statement runs only when its list is non-empty.
        /// </summary>
        protected virtual void DeleteRowRelations()
        {
            PnPDbEngine engine = Database.DBEngine;
            
            if (m_deleteRowids != null && m_deleteRowids.Count > 0)
            {
                string cmd = String.Format("delete from {0} where RowId in ({1})",
                    engine.MakeQualifiedTableName("PnPRowRelations"),
                    MakeRowIdCond(m_deleteRowids));

                using (DbCommand cmd1 = engine.CreateCommand(cmd))
                {
                    cmd1.Transaction = engine.Transaction;
                    cmd1.ExecuteNonQuery();
                }
            }

            if (m_deleteRelids != null && m_deleteRelids.Count > 0)
            {
                string cmd = String.Format("delete from {0} where RelId in ({1})",
                    engine.MakeQualifiedTableName("PnPRowRelations"),
                    MakeRowIdCond(m_deleteRelids));

                using (DbCommand cmd1 = engine.CreateCommand(cmd))
                {
                    cmd1.Transaction = engine.Transaction;
                    cmd1.ExecuteNonQuery();
                }
            }   
        }

        /// <summary>
        /// Writes one PnPRowRelations row; any execution error is swallowed so one bad entry does
        /// not stop the rest.
        /// </summary>
        private void InsertRowRelation(int relid, int rowid, string relname)
        {
            PnPDbEngine engine = Database.DBEngine;
            DataTable dt = GetDataTable("PnPRowRelations");
            DbCommand cmd = engine.FindAdapter(dt).InsertCommand;
            foreach (DbParameter param in cmd.Parameters)
            {
                if (String.Compare(param.SourceColumn, "ROWID", StringComparison.OrdinalIgnoreCase) == 0)
                    param.Value = rowid;
                else if (String.Compare(param.SourceColumn, "RELID", StringComparison.OrdinalIgnoreCase) == 0)
                    param.Value = relid;
                else if (String.Compare(param.SourceColumn, "RelationshipTypeName", StringComparison.OrdinalIgnoreCase) == 0)
                    param.Value = relname;
            }

            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
            }
        }

        protected virtual void InsertRowRelations()
        {
            foreach (var item in m_rowrelations)
                InsertRowRelation(item.Item1, item.Item2, item.Item3);
        }

        /// <summary>
        /// Deletes run before inserts, so stale relation rows are gone before the queued ones are
        /// written.
        /// </summary>
        protected virtual void CompleteRowRelations()
        {
            DeleteRowRelations();
            InsertRowRelations();
        }

        /// <summary>
        /// Joins ids with commas, for example [3, 7, 12] gives "3,7,12"; a null or empty list gives
        /// an empty string, and the callers in this class only call it with a non-empty list.
        /// </summary>
        protected string MakeRowIdCond(List<int> rowids)
        {
            if (rowids != null && rowids.Count > 0)
            {
                StringBuilder rows = new StringBuilder();
                foreach (int rowid in rowids)
                {
                    if (rows.Length > 0)
                        rows.Append(",");
                    rows.Append(rowid);
                }

                return rows.ToString();
            }

            return String.Empty;
        }

        /// <summary>
        /// Only tables the translation provider applies to are tracked.
        /// </summary>
        protected void AddInFluxItem(PnPSyncDbId syncId)
        {
            var xlateProvider = XlateProvider;
            if (xlateProvider != null && xlateProvider.IsApplicable(syncId.TableName))
                m_itemsInFlux.Add(syncId);
        }
        
        /// <summary>
        /// Only empties the in-flux list.
        /// </summary>
        protected void AdjustInfluxItems()
        {
            m_itemsInFlux.Clear();
        }

        /// <summary>
        /// Uses PhysicalName when set, otherwise Name, matching the name CreateTable uses for the
        /// same table.
        /// </summary>
        protected DataTable GetDataTable(PnPTable tab)
        {
            return GetDataTable(String.IsNullOrEmpty(tab.PhysicalName) ? tab.Name : tab.PhysicalName);
        }

        /// <summary>
        /// Session cache over Database.GetDataTable, keyed by the exact name passed in.
        /// </summary>
        protected DataTable GetDataTable(string name)
        {
            DataTable dt = null;
            if (!m_dtables.TryGetValue(name, out dt))
            {
                dt = Database.GetDataTable(name);
                m_dtables[name] = dt;
            }

            return dt;
        }
    }
}

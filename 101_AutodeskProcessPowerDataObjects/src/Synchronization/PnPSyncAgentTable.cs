using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    /// <summary>A table that takes part in a table synchronization.</summary>
    public class PnPSyncTable
    {
        public PnPSyncTable(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>The tables a table synchronization covers.</summary>
    public class PnPSyncConfigurationTable
    {
        public List<PnPSyncTable> Tables { get; } = new List<PnPSyncTable>();

        public bool Covers(string tableName)
        {
            return Tables.Any(t => PnPDatabase.CompareIdentifiers(t.Name, tableName) == 0);
        }
    }

    /// <summary>
    /// The sync provider of one database for a table synchronization: only the rows of the tables its
    /// agent's configuration names take part (no relationships). Coupled with another database's provider,
    /// its changes are what it holds otherwise than the other: a row the other lacks (and has no tombstone
    /// of) is added here, a row with a later timestamp here is modified here, a row the other holds and this
    /// database has a tombstone of is deleted here; its pending edits count as well.
    /// </summary>
    public class PnPSyncProviderTable : PnPSyncProvider
    {
        public PnPSyncProviderTable(PnPDatabase db)
            : this(db, null)
        {
        }

        public PnPSyncProviderTable(PnPDatabase db, IPnPSyncXlateProvider xlate)
            : base(db, xlate)
        {
        }

        public PnPSyncConfigurationTable Configuration { get; set; }

        public override PnPSyncData[] SelectChanges(PnPSyncObjectType objectType)
        {
            if (null == Configuration)
                return base.SelectChanges(objectType);
            if (objectType != PnPSyncObjectType.Item)
                return new PnPSyncData[0];
            Dictionary<Guid, PnPSyncData> changes = base.SelectChanges(objectType).Where(c => Configuration.Covers(c.SyncId.TableName)).ToDictionary(c => c.SyncId.RawGuid);
            PnPSyncProvider other = Couple as PnPSyncProvider;
            if (null != other)
            {
                foreach (PnPSyncTable synced in Configuration.Tables.Where(t => Database.Tables.Contains(t.Name)))
                    AddDifferences(Database.Tables[synced.Name], other.Database, changes);
            }
            return changes.Values.OrderBy(c => c.SyncId).ToArray();
        }

        private void AddDifferences(PnPTable table, PnPDatabase other, Dictionary<Guid, PnPSyncData> changes)
        {
            Dictionary<Guid, PnPRow> theirs = other.Tables.Contains(table.Name)
                ? other.Tables[table.Name].Select().ToDictionary(r => r.RowGuid) : new Dictionary<Guid, PnPRow>();
            HashSet<Guid> ours = new HashSet<Guid>();
            foreach (PnPRow row in table.Select())
            {
                ours.Add(row.RowGuid);
                if (changes.ContainsKey(row.RowGuid))
                    continue;
                PnPRow twin;
                if (!theirs.TryGetValue(row.RowGuid, out twin))
                {
                    if (!other.TombstoneExists(row.RowGuid))
                        changes[row.RowGuid] = Change(table, row.RowGuid, row.RowId, row.Timestamp, PnPChangeDataOp.Add);
                }
                else if (row.Timestamp > twin.Timestamp)
                    changes[row.RowGuid] = Change(table, row.RowGuid, row.RowId, row.Timestamp, PnPChangeDataOp.Modify);
            }
            foreach (PnPRow twin in theirs.Values)
            {
                if (!ours.Contains(twin.RowGuid) && !changes.ContainsKey(twin.RowGuid) && Database.TombstoneExists(twin.RowGuid))
                    changes[twin.RowGuid] = Change(table, twin.RowGuid, -1, twin.Timestamp, PnPChangeDataOp.Delete);
            }
        }

        private static PnPSyncData Change(PnPTable table, Guid guid, int rowId, long ticks, PnPChangeDataOp op)
        {
            return new PnPSyncData(new PnPSyncDbId(table.Name, PnPSyncObjectType.Item, guid, rowId), new DateTime(ticks), op);
        }
    }

    /// <summary>
    /// Synchronizes the tables its configuration names between two databases. A metadata sync (SynchronizeMetadata)
    /// carries the settings of the side named ClientProvider into the other, as its callers name the providers
    /// (ServerToClient writes the client's rows into the server's tables): the two sides change places for it, and
    /// the classes and properties (with their attributes) the source holds and the target lacks are added first.
    /// </summary>
    public class PnPSyncAgentTable : PnPSyncAgent
    {
        public PnPSyncAgentTable(PnPSyncDirection dir)
            : this(dir, PnPSyncConflictResolution.ServerWins)
        {
        }

        public PnPSyncAgentTable(PnPSyncDirection dir, PnPSyncConflictResolution res)
            : base(dir, res)
        {
        }

        public PnPSyncConfigurationTable Configuration { get; set; }

        public bool SynchronizeMetadata { get; set; }

        public override void Synchronize()
        {
            foreach (PnPSyncProviderTable provider in new[] { m_server, m_client }.OfType<PnPSyncProviderTable>())
                provider.Configuration = Configuration;
            if (!SynchronizeMetadata)
            {
                base.Synchronize();
                return;
            }
            IPnPSyncProvider server = m_server;
            m_server = m_client;
            m_client = server;
            try
            {
                if (m_server is PnPSyncProvider && m_client is PnPSyncProvider)
                    CopyMetadata(((PnPSyncProvider)m_server).Database, ((PnPSyncProvider)m_client).Database);
                base.Synchronize();
            }
            finally
            {
                m_client = m_server;
                m_server = server;
            }
        }

        /// <summary>
        /// The conflicts between the tables the configuration names (as Synchronize finds them). A row both databases
        /// hold and one side changed carries the other side's row too, as the vault's download reads an update.
        /// </summary>
        public override void CollectConflicts()
        {
            foreach (PnPSyncProviderTable provider in new[] { m_server, m_client }.OfType<PnPSyncProviderTable>())
                provider.Configuration = Configuration;
            base.CollectConflicts();
            foreach (PnPSyncConflict conflict in Conflicts)
            {
                if (conflict.ConflictType == PnPSyncConflictType.t13 && conflict.ClientSyncId == null)
                    conflict.ClientSyncId = Twin(conflict.ServerSyncId, m_client);
                else if (conflict.ConflictType == PnPSyncConflictType.t12 && conflict.ServerSyncId == null)
                    conflict.ServerSyncId = Twin(conflict.ClientSyncId, m_server);
            }
        }

        // The id of the row with the same guid in the other side's database; null when it holds none.
        private static PnPSyncId Twin(PnPSyncId id, IPnPSyncProvider side)
        {
            PnPDatabase db = side is PnPSyncProvider ? ((PnPSyncProvider)side).Database : null;
            PnPRow row = null == id || null == db || !db.Tables.Contains(id.TableName) ? null
                : db.Tables[id.TableName].Select().FirstOrDefault(r => r.RowGuid == id.RawGuid);
            return null == row ? null : new PnPSyncDbId(id.TableName, id.ObjectType, id.RawGuid, row.RowId);
        }

        // Adds the tables (base tables first) and the columns of from that to lacks, with their attributes.
        private static void CopyMetadata(PnPDatabase from, PnPDatabase to)
        {
            foreach (PnPTable table in from.Tables)
                CopyTable(table, to);
        }

        private static PnPTable CopyTable(PnPTable table, PnPDatabase to)
        {
            PnPTable target = to.Tables[table.Name];
            bool isNew = null == target;
            if (isNew)
            {
                target = null == table.BaseTable ? new PnPTable(table.Name) : new PnPTable(table.Name, CopyTable(table.BaseTable, to), table.IsAbstract);
                target.PhysicalName = table.PhysicalName;
                foreach (KeyValuePair<string, KeyValuePair<string, string>> attribute in table.LocalTableAttributes)
                    target.SetTableAttribute(attribute.Key, attribute.Value.Key, attribute.Value.Value);
                to.Tables.Add(target);
            }
            HashSet<string> added = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (PnPColumn column in table.Columns.Where(c => !c.IsSystem && !target.AllColumns.Contains(c.Name)))
            {
                target.Columns.Add(column.Clone());
                added.Add(column.Name);
            }
            foreach (KeyValuePair<string, Dictionary<string, string>> column in table.LocalColumnAttributes)
            {
                foreach (KeyValuePair<string, string> attribute in column.Value)
                {
                    if (isNew || added.Contains(column.Key))
                        target.SetColumnAttribute(column.Key, attribute.Key, attribute.Value);
                }
            }
            return target;
        }
    }
}

using System.Data;
using System.Xml.Linq;
using Autodesk.ProcessPower.DataObjects.DbEngine;
using S = Autodesk.ProcessPower.DataObjects.PnPInformationSchema;

namespace Autodesk.ProcessPower.DataObjects
{
    // What a document server (the vault, 059) asks of a project database beside its rows: opening a master database
    // through its link, reconnecting, tombstone tracking, and keeping the schema (metadata) in step with the store.
    public partial class PnPDatabase
    {
        /// <summary>
        /// Opens the database a link names. The local cache flags concern a server database kept in a local copy:
        /// the database is read directly here, so they change nothing; bReadOnly opens it read-only.
        /// </summary>
        public static PnPDatabase Open(PnPDatabaseLink link, bool bUseLocalCache, bool bReadOnly, bool bForceDropCache)
        {
            PnPDatabase database = Open(link);
            if (bReadOnly)
                database.Mode = PnPDatabaseMode.ReadOnly;
            return database;
        }

        public static PnPDatabase Open(PnPDatabaseLink link, bool bUseLocalCache, bool bReadOnly, bool bForceDropCache, bool bBuildCache)
        {
            return Open(link, bUseLocalCache, bReadOnly, bForceDropCache);
        }

        /// <summary>Whether deletions of rows of the tracked tables leave tombstones (set once tracking is enlisted).</summary>
        public bool CreatingTombstones { get; set; }

        public void Connect()
        {
            m_engine.Connect();
            m_isOpen = true;
        }

        public void Disconnect()
        {
            m_engine.Disconnect();
            m_isOpen = false;
        }

        /// <summary>Drops the tables and columns added since they were last written to the store.</summary>
        public void RejectMetadataChanges()
        {
            Dictionary<string, HashSet<string>> stored = PnPDatabaseSql.StoredSchema(this);
            foreach (PnPTable table in Tables.ToList())
            {
                HashSet<string> columns;
                if (!stored.TryGetValue(table.Name, out columns))
                {
                    Tables.Remove(table);
                    continue;
                }
                foreach (PnPColumn column in table.Columns.ToList())
                {
                    if (!column.IsSystem && !columns.Contains(column.Name))
                        table.Columns.Remove(column.Name);
                }
            }
        }

        /// <summary>Takes in the tables and columns others have written to the store since the database was read.</summary>
        public void SynchronizeMetadata()
        {
            foreach (KeyValuePair<string, HashSet<string>> stored in PnPDatabaseSql.StoredSchema(this))
            {
                if (!Tables.Contains(stored.Key))
                    continue;
                PnPTable table = Tables[stored.Key];
                foreach (PnPColumn column in PnPDatabaseSql.StoredColumns(this, stored.Key))
                {
                    if (!table.AllColumns.Contains(column.Name))
                        table.Columns.Add(column);
                }
            }
        }
    }

    internal static partial class PnPDatabaseSql
    {
        /// <summary>The columns of each table as the store holds them.</summary>
        internal static Dictionary<string, HashSet<string>> StoredSchema(PnPDatabase database)
        {
            PnPDbEngine engine = database.DBEngine;
            Dictionary<string, HashSet<string>> schema = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
            foreach (object[] values in ReadAll(engine, "SELECT " + C(engine, "TableName") + " FROM " + T(engine, S.TABLES)))
                schema[(string)values[0]] = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (object[] values in ReadAll(engine, "SELECT " + C(engine, "TableName", "PropertyName") + " FROM " + T(engine, S.COLUMNS)))
            {
                if (schema.ContainsKey((string)values[0]))
                    schema[(string)values[0]].Add((string)values[1]);
            }
            return schema;
        }

        internal static List<PnPColumn> StoredColumns(PnPDatabase database, string tableName)
        {
            PnPDbEngine engine = database.DBEngine;
            return ReadAll(engine, "SELECT " + C(engine, "TableName", "PropertyName", "PropertyType", "Size") + " FROM " + T(engine, S.COLUMNS) + " ORDER BY " + C(engine, "Ordinal"))
                .Where(c => PnPDatabase.CompareIdentifiers((string)c[0], tableName) == 0)
                .Select(c => new PnPColumn((string)c[1], Type.GetType((string)c[2]), Convert.ToInt32(c[3])))
                .ToList();
        }
    }

    public partial class PnPTable
    {
        /// <summary>The ids of the table's rows deleted and not yet accepted.</summary>
        public PnPRowIdArray SelectDeletedRowIds()
        {
            PnPRowIdArray ids = new PnPRowIdArray();
            foreach (DataRow row in DataTable.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    ids.AddLast((int)row[PnPDatabase.PnPID, DataRowVersion.Original]);
            }
            return ids;
        }
    }

    public abstract partial class PnPRow
    {
        /// <summary>Sets a column, system columns (e.g. PnPGuid) too, without touching the timestamp.</summary>
        public void SetPropertyValue(string name, object value)
        {
            m_dataRow[ColumnIndex(name)] = value ?? DBNull.Value;
        }

        /// <summary>Sets the row's timestamp (e.g. to the one its server copy carries).</summary>
        public void SetTimestamp(long timestamp)
        {
            m_dataRow[PnPTable.TimestampColumn] = timestamp;
        }
    }

    public partial class PnPDatabaseLink
    {
        /// <summary>Writes the link as XML with its password protected (EncryptedPassword in place of Password).</summary>
        public void ToEncryptedXmlStream(Stream stream)
        {
            XElement root = new XElement(RootElement);
            if (m_name != null)
                root.Add(new XAttribute("name", m_name));
            foreach (PnPDatabaseLinkParameter parameter in m_parameters)
            {
                bool password = string.Compare(parameter.Name, PasswordParam, StringComparison.OrdinalIgnoreCase) == 0 && parameter.Value != null;
                object value = password ? Encrypt(Convert.ToString(parameter.Value)) : parameter.Value;
                root.Add(new XElement("Parameter",
                    new XAttribute("name", password ? EncryptedPassword : parameter.Name),
                    new XAttribute("type", value == null ? "null" : value.GetType().FullName),
                    Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)));
            }
            new XDocument(root).Save(stream);
        }
    }
}

namespace Autodesk.ProcessPower.DataObjects.DbEngine
{
    /// <summary>How an engine reaches its database: in process (a file) or through a server.</summary>
    public enum PnPConnectionMode
    {
        Embedded,
        Server,
    }

    public abstract partial class PnPDbEngine
    {
        /// <summary>An engine of the type, not yet pointed at a database (Connect names it).</summary>
        public static PnPDbEngine Create(Type engineType, string engine)
        {
            PnPDatabaseLink link = new PnPDatabaseLink();
            link.DatabaseEngine = engine;
            return (PnPDbEngine)Activator.CreateInstance(engineType, link);
        }

        /// <summary>Points the engine at the database the parameters name and connects to it.</summary>
        public void Connect(IDictionary<string, object> parameters, PnPConnectionMode mode)
        {
            foreach (KeyValuePair<string, object> parameter in parameters)
            {
                m_link.Remove(parameter.Key);
                m_link.Add(parameter.Key, parameter.Value);
            }
            Connect();
        }
    }
}

using System.Data;
using System.Globalization;
using Autodesk.ProcessPower.DataObjects.DbEngine;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// A database of tables and relationship types, opened, created or copied through a link. Its
    /// tables are SQL tables of the link's engine (see PnPDatabaseSql), their rows read into
    /// memory on open; edits stay pending until AcceptChanges, which writes them through the
    /// engine, or RejectChanges, which rolls them back.
    /// </summary>
    public partial class PnPDatabase : IDisposable
    {
        public const string PnPID = "PnPID";
        public const string PnPBase = "PnPBase";
        public const string DisplayNameAttribute = "DisplayName";
        public const int DefaultStringValueLength = 255;
        public const string SQLiteEngineClass = "Autodesk.ProcessPower.DataObjects.DbEngine.PnPSQLiteDbEngine";
        public const string MsSQLEngineClass = "Autodesk.ProcessPower.DataObjects.DbEngine.PnPMsSQLDbEngine";

        private PnPDbEngine m_engine;
        private PnPTables m_tables;
        private PnPRelationshipTypes m_relationshipTypes;
        private Dictionary<int, PnPRow> m_rows = new Dictionary<int, PnPRow>();
        private int m_lastRowId;
        // The stored counter stands at this id: ids up to it are this database's to give out.
        private int m_reservedRowId;
        private const int RowIdBlock = 100;
        private bool m_isOpen;

        private PnPDatabase(PnPDbEngine engine)
        {
            m_engine = engine;
            engine.Database = this;
            m_tables = new PnPTables(this);
            m_relationshipTypes = new PnPRelationshipTypes(this);
            m_isOpen = true;
        }

        /// <summary>
        /// Makes a new database where the link points, holding the PnPBase table.
        /// </summary>
        public static PnPDatabase Create(PnPDatabaseLink link)
        {
            PnPDbEngine engine = PnPDbEngine.Create(link);
            if (engine.Exists())
                throw new PnPException(PnPCompletionStatus.PNPC_E_DB_ALREADY_EXISTS, "Database " + NameOf(engine) + " already exists.");
            engine.CreateDatabase();
            PnPDatabase database = new PnPDatabase(engine);
            database.Tables.Add(new PnPTable(PnPBase));
            database.Save(new List<DataRow>());
            return database;
        }

        public static PnPDatabase Open(PnPDatabaseLink link)
        {
            PnPDbEngine engine = PnPDbEngine.Create(link);
            if (!engine.Exists())
                throw new PnPException(PnPCompletionStatus.PNPC_E_CANT_OPEN_DB, "Database " + NameOf(engine) + " not found.");
            PnPDatabase database = new PnPDatabase(engine);
            try
            {
                if (!IsDatabase(engine))
                    throw new PnPException(PnPCompletionStatus.InvalidDatabase, NameOf(engine) + " is not a database.");
                PnPDatabaseSql.Load(database);
            }
            catch (PnPException)
            {
                engine.Disconnect();
                throw;
            }
            catch (Exception ex) when (!(ex is PnPException))
            {
                engine.Disconnect();
                throw new PnPException(PnPCompletionStatus.PNPC_E_CANT_OPEN_DB, ex.Message, ex);
            }
            return database;
        }

        public static PnPDatabase Open(string fileName)
        {
            return Open(fileName, null, null);
        }

        /// <summary>
        /// Opens a database file, or the database a link file points to; the user name and
        /// password, when given, log in to a server that the link names.
        /// </summary>
        public static PnPDatabase Open(string fileName, string userName, string password)
        {
            if (!File.Exists(fileName))
                throw new PnPException(PnPCompletionStatus.PNPC_E_CANT_OPEN_DB, fileName + " not found.");
            PnPDatabaseLink link;
            if (PnPDatabaseLink.IsLinkFile(fileName))
            {
                link = PnPDatabaseLink.FromXmlFile(fileName);
                if (!string.IsNullOrEmpty(userName))
                {
                    link.Remove(PnPDatabaseLink.UserIDParam);
                    link.Add(PnPDatabaseLink.UserIDParam, userName);
                    link.Remove(PnPDatabaseLink.PasswordParam);
                    link.Add(PnPDatabaseLink.PasswordParam, password);
                }
            }
            else
            {
                link = new PnPDatabaseLink();
                link.DatabaseEngine = SQLiteEngineClass;
                link.Add(PnPDatabaseLink.DataSourceParam, fileName);
            }
            return Open(link);
        }

        /// <summary>
        /// Makes a new database where the link points holding the accepted content of source (its
        /// tables, rows with their ids and GUIDs, and relationships), and opens it.
        /// </summary>
        public static PnPDatabase CreateCopy(PnPDatabaseLink link, PnPDatabase source)
        {
            PnPDbEngine engine = PnPDbEngine.Create(link);
            if (engine.Exists())
                throw new PnPException(PnPCompletionStatus.PNPC_E_DB_ALREADY_EXISTS, "Database " + NameOf(engine) + " already exists.");
            engine.CreateDatabase();
            try
            {
                PnPDatabaseSql.Copy(engine, source);
            }
            finally
            {
                engine.Disconnect();
            }
            return Open(link);
        }

        public static PnPDatabase CreateCopy(PnPDatabaseLink link, PnPDatabaseLink sourceLink)
        {
            using (PnPDatabase source = Open(sourceLink))
                return CreateCopy(link, source);
        }

        /// <summary>
        /// The engine type a link's DatabaseEngine names.
        /// </summary>
        public static Type ResolveEngineType(string engine)
        {
            Type type = typeof(PnPDatabase).Assembly.GetType(engine) ?? Type.GetType(engine);
            if (type == null || !typeof(PnPDbEngine).IsAssignableFrom(type))
                throw new PnPException(PnPCompletionStatus.PnPES_FAIL, "Unknown database engine " + engine);
            return type;
        }

        /// <summary>
        /// A value written as a literal for a filter expression: strings and GUIDs quoted (quotes
        /// doubled), numbers in invariant form, booleans as true/false, dates as #date#, null as NULL.
        /// </summary>
        public static string ToSQLLiteral(object value)
        {
            if (value == null || value == DBNull.Value)
                return "NULL";
            if (value is bool)
                return (bool)value ? "true" : "false";
            if (value is DateTime)
                return "#" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "#";
            if (value is double)
                return ((double)value).ToString("R", CultureInfo.InvariantCulture);
            if (value is float)
                return ((float)value).ToString("R", CultureInfo.InvariantCulture);
            if (value is string || value is Guid || value is char)
                return "'" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A column or table name in brackets, for a filter expression.
        /// </summary>
        public static string ToSQLIdentifier(string name)
        {
            return "[" + name.Replace("\\", "\\\\").Replace("]", "\\]") + "]";
        }

        /// <summary>
        /// Compares two table, column or role names as the database does: without case.
        /// </summary>
        public static int CompareIdentifiers(string identifier1, string identifier2)
        {
            return string.Compare(identifier1, identifier2, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The link's name, else the database file's name without its extension, else the catalog.
        /// </summary>
        public string Name
        {
            get { return NameOf(m_engine); }
        }

        /// <summary>
        /// Whether the engine holds a database's schema tables; a file that is no SQLite database
        /// holds none.
        /// </summary>
        private static bool IsDatabase(PnPDbEngine engine)
        {
            try
            {
                return PnPDatabaseSql.IsDatabase(engine);
            }
            catch (System.Data.Common.DbException)
            {
                return false;
            }
        }

        private static string NameOf(PnPDbEngine engine)
        {
            PnPDatabaseLink link = engine.Link;
            if (!string.IsNullOrEmpty(link.Name))
                return link.Name;
            string fileName = link.GetParameter(PnPDatabaseLink.DataSourceParam) as string;
            if (engine is PnPSQLiteDbEngine && !string.IsNullOrEmpty(fileName))
                return Path.GetFileNameWithoutExtension(fileName);
            return link.GetParameter("Initial Catalog") as string;
        }

        public PnPTables Tables
        {
            get { return m_tables; }
        }

        public PnPRelationshipTypes RelationshipTypes
        {
            get { return m_relationshipTypes; }
        }

        public PnPDbEngine DBEngine
        {
            get { return m_engine; }
        }

        public bool IsOpen
        {
            get { return m_isOpen; }
        }

        /// <summary>
        /// The row with that id, or null when there is none or it is deleted.
        /// </summary>
        public PnPRow GetRow(int rowId)
        {
            PnPRow row;
            if (!m_rows.TryGetValue(rowId, out row))
                return null;
            return row.RowState == DataRowState.Deleted || row.RowState == DataRowState.Detached ? null : row;
        }

        public bool IsRowDeleted(int rowId)
        {
            return GetRow(rowId) == null;
        }

        public bool HasChanges()
        {
            return AllDataTables().Any(t => t.GetChanges() != null);
        }

        /// <summary>
        /// Accepts every pending edit and writes the database.
        /// </summary>
        public void AcceptChanges()
        {
            CheckOpenForAccept();
            Save(AllDataTables().Concat(RemovedTables.Select(t => t.DataTable)).SelectMany(t => t.Rows.Cast<DataRow>()).Where(r => r.RowState != DataRowState.Unchanged).ToList());
            RemovedTables.Clear();
            foreach (DataTable table in AllDataTables())
                table.AcceptChanges();
            ForgetRemovedRows();
        }

        /// <summary>
        /// Accepts the pending edits of the given rows (or relationships) only and writes the
        /// database; other edits stay pending and are not written.
        /// </summary>
        public void AcceptChanges(PnPRowIdArray rowIds)
        {
            CheckOpenForAccept();
            List<DataRow> dataRows = FindDataRows(rowIds).Where(r => r.RowState != DataRowState.Unchanged).ToList();
            Save(dataRows);
            foreach (DataRow dataRow in dataRows)
                dataRow.AcceptChanges();
            ForgetRemovedRows();
        }

        /// <summary>
        /// Brings the database's file to the current format: writes its schema tables anew.
        /// </summary>
        public void Upgrade()
        {
            CheckOpenForAccept();
            WrittenSchema = null;
            Save(new List<DataRow>());
        }

        public void RejectChanges()
        {
            foreach (DataTable table in AllDataTables())
                table.RejectChanges();
            ForgetRemovedRows();
        }

        public void RejectChanges(PnPRowIdArray rowIds)
        {
            foreach (DataRow dataRow in FindDataRows(rowIds))
                dataRow.RejectChanges();
            ForgetRemovedRows();
        }

        /// <summary>
        /// Lets go of the database's file or server; pending edits are not written. Closing twice
        /// does nothing more.
        /// </summary>
        public void Close()
        {
            if (!m_isOpen)
                return;
            m_isOpen = false;
            m_engine.Disconnect();
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Removes the database from its file or server, and closes it.
        /// </summary>
        public void Drop()
        {
            try
            {
                m_engine.Drop();
            }
            catch (Exception ex) when (!(ex is PnPException))
            {
                throw new PnPException(PnPCompletionStatus.DropFailed, ex.Message, ex);
            }
            Close();
        }

        internal int LastRowId
        {
            get { return m_lastRowId; }
            set { m_lastRowId = m_reservedRowId = value; }
        }

        /// <summary>
        /// The id of a new row or relationship, from a block of ids reserved in the stored
        /// counter, so that another opener of the database does not give out the same ids.
        /// </summary>
        internal int NextRowId()
        {
            if (m_lastRowId >= m_reservedRowId)
                ReserveRowIds(RowIdBlock);
            return ++m_lastRowId;
        }

        internal void AddRow(PnPRow row)
        {
            DataRow dataRow = row.DataRow;
            row.RowId = NextRowId();
            dataRow[PnPID] = row.RowId;
            dataRow[PnPTable.ClassNameColumn] = row.Table.Name;
            if (dataRow.IsNull(PnPTable.GuidColumn))
                dataRow[PnPTable.GuidColumn] = Guid.NewGuid();
            dataRow[PnPTable.TimestampColumn] = DateTime.UtcNow.Ticks;
            row.Table.DataTable.Rows.Add(dataRow);
            m_rows.Add(row.RowId, row);
        }

        /// <summary>
        /// Keeps a row read from the file, with its id.
        /// </summary>
        internal void AddLoadedRow(PnPTable table, DataRow dataRow)
        {
            PnPRow row = new PnPTableRow(table, dataRow);
            row.RowId = (int)dataRow[PnPID];
            m_rows.Add(row.RowId, row);
        }

        internal void OnRowDeleting(PnPRow row)
        {
            foreach (PnPRelationshipType relationshipType in m_relationshipTypes)
            {
                foreach (PnPRelationship relationship in relationshipType.SelectHasRowId(row.RowId))
                    relationship.Delete();
            }
        }

        /// <summary>
        /// Writes the schema and the pending edits of the given rows through the engine.
        /// </summary>
        internal void Save(IList<DataRow> dataRows)
        {
            PnPDatabaseSql.Save(this, dataRows);
        }

        /// <summary>
        /// The schema as last written by this database, so that an unchanged one is not rewritten.
        /// </summary>
        internal string WrittenSchema { get; set; }

        /// <summary>
        /// Tables taken out since the last AcceptChanges, whose rows are deleted when it writes.
        /// </summary>
        internal List<PnPTable> RemovedTables { get; } = new List<PnPTable>();

        /// <summary>
        /// Reads the rows anew from the engine's tables (after SQL run on its connection), with
        /// the stored id counter.
        /// </summary>
        internal void Reload()
        {
            foreach (DataTable table in AllDataTables())
                table.Clear();
            m_rows.Clear();
            PnPDatabaseSql.LoadRows(this);
            LastRowId = Math.Max(m_lastRowId, PnPDatabaseSql.StoredLastRowId(m_engine));
        }

        /// <summary>
        /// Moves the stored id counter past the ids given out here and count more, on the
        /// engine's connection; the next new rows take the reserved ids. Returns the first.
        /// </summary>
        internal int ReserveRowIds(int count)
        {
            int last = 0;
            m_engine.RunInTransaction(delegate { last = PnPDatabaseSql.AdvanceLastRowId(m_engine, m_lastRowId, count); });
            m_lastRowId = last - count;
            m_reservedRowId = last;
            return last - count + 1;
        }

        internal IEnumerable<DataTable> AllDataTables()
        {
            return m_tables.Select(t => t.DataTable).Concat(m_relationshipTypes.Select(r => r.DataTable));
        }

        private IEnumerable<DataRow> FindDataRows(PnPRowIdArray rowIds)
        {
            List<DataRow> found = new List<DataRow>();
            foreach (int rowId in rowIds)
            {
                foreach (DataTable table in AllDataTables())
                {
                    DataRow dataRow = table.Rows.Find(rowId);
                    if (dataRow == null)
                        dataRow = table.Rows.Cast<DataRow>().FirstOrDefault(r => r.RowState == DataRowState.Deleted && (int)r[PnPID, DataRowVersion.Original] == rowId);
                    if (dataRow != null)
                        found.Add(dataRow);
                }
            }
            return found;
        }

        private void ForgetRemovedRows()
        {
            foreach (int rowId in m_rows.Where(p => p.Value.RowState == DataRowState.Detached).Select(p => p.Key).ToList())
                m_rows.Remove(rowId);
        }

        private void CheckOpenForAccept()
        {
            if (!m_isOpen)
                throw new PnPException(PnPCompletionStatus.PNPC_E_CANT_ACCEPT_CHANGED, "The database is closed.");
        }
    }
}

using System.Data;
using System.Data.Common;

namespace Autodesk.ProcessPower.DataObjects.DbEngine
{
    /// <summary>
    /// Keeps a database where its link points, as SQL tables reached through the engine's own
    /// connection: each table of the database is an SQL table holding PnPID and the columns the
    /// table declares (the root level also holds the class name, GUID and timestamp), each
    /// relationship type one table of its own, beside the schema tables of PnPInformationSchema.
    /// The SQL dialect (quoting, column types, values) is the engine's.
    /// </summary>
    public abstract partial class PnPDbEngine
    {
        public enum EngineType
        {
            SQLite,
            MsSQL
        }

        private PnPDatabaseLink m_link;

        protected PnPDbEngine(PnPDatabaseLink link)
        {
            m_link = link;
        }

        public PnPDatabaseLink Link
        {
            get { return m_link; }
        }

        public abstract EngineType GetEngineType();

        /// <summary>
        /// True when the database the link names is there.
        /// </summary>
        public abstract bool Exists();

        /// <summary>
        /// Makes the empty database (file or catalog) where the link points.
        /// </summary>
        public abstract void CreateDatabase();

        /// <summary>
        /// Removes the database from where it lives.
        /// </summary>
        public abstract void Drop();

        /// <summary>
        /// Opens the engine's connection unless it is open.
        /// </summary>
        public virtual void Connect()
        {
            if (Connection.State != ConnectionState.Open)
                Connection.Open();
        }

        public virtual void Disconnect()
        {
        }

        /// <summary>
        /// A name in the engine's quotes, for SQL text.
        /// </summary>
        public abstract string QuoteIdentifier(string name);

        /// <summary>
        /// A table's name as the engine's SQL names it (with its schema where the engine has one).
        /// </summary>
        public virtual string MakeQualifiedTableName(string tableName)
        {
            return QuoteIdentifier(tableName);
        }

        public abstract bool TableExists(string tableName);

        /// <summary>
        /// The engine's column type for a value type and size (characters for strings).
        /// </summary>
        public abstract string GetSqlType(Type type, int size);

        /// <summary>
        /// A value as the engine stores it.
        /// </summary>
        public virtual object ToDbValue(object value)
        {
            return value ?? DBNull.Value;
        }

        /// <summary>
        /// The statement that makes the table of a DataTable: its columns and primary key.
        /// </summary>
        public virtual string MakeCreateTableSql(DataTable table)
        {
            List<string> columns = new List<string>();
            foreach (DataColumn column in table.Columns)
                columns.Add(QuoteIdentifier(column.ColumnName) + " " + GetSqlType(column.DataType, SizeOf(column)) + (table.PrimaryKey.Contains(column) ? " NOT NULL" : string.Empty));
            if (table.PrimaryKey.Length > 0)
                columns.Add("PRIMARY KEY (" + string.Join(", ", table.PrimaryKey.Select(c => QuoteIdentifier(c.ColumnName))) + ")");
            return "CREATE TABLE " + MakeQualifiedTableName(table.TableName) + " (" + string.Join(", ", columns) + ")";
        }

        public virtual string MakeAddColumnSql(string tableName, DataColumn column)
        {
            return "ALTER TABLE " + MakeQualifiedTableName(tableName) + " ADD " + QuoteIdentifier(column.ColumnName) + " " + GetSqlType(column.DataType, SizeOf(column));
        }

        private static int SizeOf(DataColumn column)
        {
            return column.ExtendedProperties["Size"] as int? ?? column.MaxLength;
        }

        /// <summary>
        /// Makes the table of a DataTable unless it is there; a derived level (baseTable given)
        /// holds its own columns and PnPID only.
        /// </summary>
        public void CreateTable(DataTable table, DataTable baseTable)
        {
            if (TableExists(table.TableName))
                return;
            if (baseTable != null)
            {
                DataTable own = table.Clone();
                foreach (DataColumn column in baseTable.Columns)
                {
                    if (PnPDatabase.CompareIdentifiers(column.ColumnName, PnPDatabase.PnPID) != 0 && own.Columns.Contains(column.ColumnName))
                        own.Columns.Remove(column.ColumnName);
                }
                table = own;
            }
            ExecuteNonQuery(MakeCreateTableSql(table));
            OnTableCreated(table);
        }

        /// <summary>
        /// Called when the engine made a table; the SQL Server engine enables its change capture.
        /// </summary>
        protected virtual void OnTableCreated(DataTable table)
        {
        }

        internal static PnPDbEngine Create(PnPDatabaseLink link)
        {
            string engine = string.IsNullOrEmpty(link.DatabaseEngine) ? PnPDatabase.SQLiteEngineClass : link.DatabaseEngine;
            return (PnPDbEngine)Activator.CreateInstance(PnPDatabase.ResolveEngineType(engine), link);
        }
    }
}

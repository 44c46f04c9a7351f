using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace Autodesk.ProcessPower.DataObjects.DbEngine
{
    /// <summary>
    /// The local engine: the database is an SQLite file named by the link's "Data Source". The
    /// engine keeps a connection to the file while the database is open; the file may be opened
    /// again meanwhile (SQLite shares it between connections).
    /// </summary>
    public class PnPSQLiteDbEngine : PnPDbEngine
    {
        private SqliteConnection m_connection;

        public PnPSQLiteDbEngine(PnPDatabaseLink link)
            : base(link)
        {
        }

        public string FileName
        {
            get { return Link.GetParameter(PnPDatabaseLink.DataSourceParam) as string; }
        }

        public override EngineType GetEngineType()
        {
            return EngineType.SQLite;
        }

        public override bool Exists()
        {
            return !string.IsNullOrEmpty(FileName) && File.Exists(FileName);
        }

        /// <summary>
        /// Opening a connection to a missing file makes it.
        /// </summary>
        public override void CreateDatabase()
        {
            Connect();
        }

        public override DbConnection Connection
        {
            get
            {
                if (m_connection == null)
                {
                    SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = FileName, Pooling = false }.ToString());
                    try
                    {
                        connection.Open();
                    }
                    catch (SqliteException ex)
                    {
                        connection.Dispose();
                        throw new PnPException(PnPCompletionStatus.PNPC_E_CANT_OPEN_DB, ex.Message, ex);
                    }
                    m_connection = connection;
                }
                return m_connection;
            }
        }

        public override void Disconnect()
        {
            if (m_connection != null)
            {
                m_connection.Dispose();
                m_connection = null;
            }
        }

        public override void Drop()
        {
            Disconnect();
            File.Delete(FileName);
        }

        public override string QuoteIdentifier(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        public override bool TableExists(string tableName)
        {
            return Convert.ToInt64(ExecuteScalar("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = @p0 COLLATE NOCASE", tableName)) > 0;
        }

        public override string GetSqlType(Type type, int size)
        {
            if (type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(bool) || type == typeof(byte))
                return "INTEGER";
            if (type == typeof(double) || type == typeof(float) || type == typeof(decimal))
                return "REAL";
            if (type == typeof(byte[]))
                return "BLOB";
            return "TEXT";
        }

        protected override DbParameter CreateParameter(DbCommand command)
        {
            return new PnPSqliteParameter();
        }

        /// <summary>
        /// A parameter that takes null as SQL NULL, as the engine's callers set it.
        /// </summary>
        private class PnPSqliteParameter : SqliteParameter
        {
            public override object Value
            {
                get { return base.Value; }
                set { base.Value = value ?? DBNull.Value; }
            }
        }
    }
}

/*
 * Connects the engine to SQL Server and supplies the dialect pieces the base engine builds its SQL
 * from: bracket quoting, dbo-qualified table names and column types. Work on the catalog as a
 * whole (checking, creating, dropping it) goes through short-lived connections to master, since
 * the catalog may be missing or about to go, while table checks run on the engine's kept catalog
 * connection. Every connection comes from OpenConnection, which reads server and login from the
 * link on each call and turns any failure into a PnPException.
 */
using Microsoft.Data.SqlClient;

namespace Autodesk.ProcessPower.DataObjects.DbEngine
{
    /// <summary>
    /// The SQL Server engine: the link's "Data Source" names the server and "Initial Catalog" the
    /// database, logging in with Windows security or with "User ID"/"Password". The tables are
    /// kept in the catalog's dbo schema, with change data capture enabled for the catalog and its
    /// row tables. A server that cannot be reached fails with PNPC_E_CANT_CONNECT_SERVER.
    /// </summary>
    public partial class PnPMsSQLDbEngine : PnPDbEngine
    {
        public PnPMsSQLDbEngine(PnPDatabaseLink link)
            : base(link)
        {
        }

        /// <summary>
        /// Read from the link on every access, so it follows the link's current parameter.
        /// </summary>
        public string Catalog
        {
            get { return Link.GetParameter("Initial Catalog") as string; }
        }

        public override EngineType GetEngineType()
        {
            return EngineType.MsSQL;
        }

        public override bool Exists()
        {
            // Asks master rather than the catalog, because connecting to a catalog that is not
            // there would fail; SQL Server's COUNT(*) yields an int, which the cast expects.
            using (SqlConnection connection = OpenConnection("master"))
            using (SqlCommand command = new SqlCommand("SELECT COUNT(*) FROM sys.databases WHERE name = @name", connection))
            {
                command.Parameters.AddWithValue("@name", Catalog);
                return (int)command.ExecuteScalar() > 0;
            }
        }

        public override void CreateDatabase()
        {
            using (SqlConnection connection = OpenConnection("master"))
            using (SqlCommand command = new SqlCommand("CREATE DATABASE " + QuoteIdentifier(Catalog), connection))
                command.ExecuteNonQuery();
            // Must follow the CREATE: it goes through the engine's own connection, opened on the
            // new catalog, and the table capture that OnCommitted enables later depends on capture
            // being enabled for the catalog.
            ExecuteNonQuery("EXEC sys.sp_cdc_enable_db");
        }

        public override void Drop()
        {
            // Closes the engine's kept connection first so it does not hold the catalog open;
            // SINGLE_USER WITH ROLLBACK IMMEDIATE then rolls back and ends other sessions so DROP
            // DATABASE can run.
            Disconnect();
            using (SqlConnection connection = OpenConnection("master"))
            using (SqlCommand command = new SqlCommand(
                "ALTER DATABASE " + QuoteIdentifier(Catalog) + " SET SINGLE_USER WITH ROLLBACK IMMEDIATE; DROP DATABASE " + QuoteIdentifier(Catalog), connection))
                command.ExecuteNonQuery();
        }

        public override string QuoteIdentifier(string name)
        {
            // A closing bracket inside the name is doubled: a]b becomes [a]]b].
            return "[" + name.Replace("]", "]]") + "]";
        }

        public override string MakeQualifiedTableName(string tableName)
        {
            return "[dbo]." + QuoteIdentifier(tableName);
        }

        public override bool TableExists(string tableName)
        {
            // Counts tables in the dbo schema only, where MakeQualifiedTableName puts them.
            return Convert.ToInt32(ExecuteScalar("SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = @p0", tableName)) > 0;
        }

        public override string GetSqlType(Type type, int size)
        {
            if (type == typeof(int))
                return "int";
            if (type == typeof(long))
                return "bigint";
            if (type == typeof(short))
                return "smallint";
            if (type == typeof(byte))
                return "tinyint";
            if (type == typeof(bool))
                return "bit";
            if (type == typeof(double))
                return "float";
            if (type == typeof(float))
                return "real";
            if (type == typeof(decimal))
                return "decimal(28, 10)";
            if (type == typeof(Guid))
                return "uniqueidentifier";
            if (type == typeof(DateTime))
                return "datetime2";
            if (type == typeof(byte[]))
                return "varbinary(max)";
            // Any other type, strings included, becomes nvarchar: a size of 1 to 4000 is kept, so
            // 255 gives nvarchar(255), while 0, a negative size (a DataColumn's default MaxLength
            // is -1) or 5000 give nvarchar(max).
            return size > 0 && size <= 4000 ? "nvarchar(" + size + ")" : "nvarchar(max)";
        }

        private SqlConnection OpenConnection(string catalog)
        {
            string server = Link.GetParameter(PnPDatabaseLink.DataSourceParam) as string;
            SqlConnection connection = null;
            try
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                builder.DataSource = server;
                builder.InitialCatalog = catalog;
                // Without an "Integrated Security" parameter the login uses Windows security; user
                // and password are read only when it is false, and are empty when missing.
                builder.IntegratedSecurity = Convert.ToBoolean(Link.GetParameter("Integrated Security") ?? true);
                if (!builder.IntegratedSecurity)
                {
                    builder.UserID = Link.GetParameter(PnPDatabaseLink.UserIDParam) as string ?? string.Empty;
                    builder.Password = Link.GetParameter(PnPDatabaseLink.PasswordParam) as string ?? string.Empty;
                }
                // The timeout is in seconds, so an unreachable server fails after ten.
                builder.ConnectTimeout = 10;
                connection = new SqlConnection(builder.ConnectionString);
                connection.Open();
            }
            catch (Exception ex)
            {
                // A connection made but not opened is disposed before the failure is rethrown as
                // PNPC_E_CANT_CONNECT_SERVER, with the first exception kept as inner.
                if (connection != null)
                    connection.Dispose();
                throw new PnPException(PnPCompletionStatus.PNPC_E_CANT_CONNECT_SERVER, "Cannot connect to SQL Server " + server, ex);
            }
            return connection;
        }
    }
}

using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// An outside database an XDb reference reads from, reached through its OLE DB connection string
    /// (as the data link dialog writes it): SQL Server's OLE DB providers through SqlClient, the OLE DB provider
    /// for ODBC drivers (MSDASQL) through Odbc, others through OLE DB.
    /// </summary>
    [XmlType("XDbDatasource")]
    public class PnPXDbDatasource
    {
        public PnPXDbDatasource()
        {
        }

        public PnPXDbDatasource(string name)
        {
            Name = name;
        }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string ConnectionString { get; set; }

        /// <summary>Opens and closes a connection to the data source; fails with the provider's error.</summary>
        public void Connect(string userName, string password)
        {
            using (DbConnection connection = OpenConnection(userName, password))
            {
            }
        }

        /// <summary>A schema collection of the data source ("Tables": TABLE_SCHEMA, TABLE_NAME ...).</summary>
        public DataTable GetSchema(string collectionName)
        {
            using (DbConnection connection = OpenConnection(string.Empty, string.Empty))
            {
                DataTable schema = connection.GetSchema(collectionName);
                // SqlClient calls a table "BASE TABLE" where OLE DB says "TABLE"
                if (connection is SqlConnection && schema.Columns.Contains("TABLE_TYPE"))
                    foreach (DataRow row in schema.Rows)
                        if (string.Equals(row["TABLE_TYPE"] as string, "BASE TABLE", StringComparison.OrdinalIgnoreCase))
                            row["TABLE_TYPE"] = "TABLE";
                return schema;
            }
        }

        /// <summary>
        /// The columns of a table ("schema.table" or "table") of the data source; all of them when
        /// columnNames is null, else those named.
        /// </summary>
        public List<PnPXDbColumnDescriptor> GetTableSchema(string tableName, StringCollection columnNames)
        {
            List<PnPXDbColumnDescriptor> columns = new List<PnPXDbColumnDescriptor>();
            using (DbConnection connection = OpenConnection(string.Empty, string.Empty))
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT * FROM " + QuoteTableName(tableName);
                using (DbDataReader reader = command.ExecuteReader(CommandBehavior.SchemaOnly))
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        string name = reader.GetName(i);
                        if (columnNames == null || columnNames.Contains(name))
                            columns.Add(new PnPXDbColumnDescriptor(name, reader.GetFieldType(i)));
                    }
                }
            }
            return columns;
        }

        /// <summary>The rows of a table ("schema.table" or "table") of the data source.</summary>
        internal DataTable ReadTable(string tableName)
        {
            using (DbConnection connection = OpenConnection(string.Empty, string.Empty))
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT * FROM " + QuoteTableName(tableName);
                DataTable table = new DataTable(tableName);
                using (DbDataReader reader = command.ExecuteReader())
                    table.Load(reader);
                return table;
            }
        }

        private DbConnection OpenConnection(string userName, string password)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = ConnectionString ?? string.Empty;
            object provider;
            builder.TryGetValue("Provider", out provider);
            DbConnection connection;
            if (IsSqlServerProvider(provider as string))
            {
                SqlConnectionStringBuilder sql = new SqlConnectionStringBuilder();
                foreach (string key in builder.Keys)
                    if (!string.Equals(key, "Provider", StringComparison.OrdinalIgnoreCase))
                        sql[key] = builder[key];
                if (!string.IsNullOrEmpty(userName))
                    sql.UserID = userName;
                if (!string.IsNullOrEmpty(password))
                    sql.Password = password;
                connection = new SqlConnection(sql.ConnectionString);
            }
            else if (provider is string name && name.StartsWith("MSDASQL", StringComparison.OrdinalIgnoreCase))
            {
                // the ODBC connection string the provider wraps: its Extended Properties, else the other keys
                object odbcString;
                builder.Remove("Provider");
                OdbcConnectionStringBuilder odbc = new OdbcConnectionStringBuilder(
                    builder.TryGetValue("Extended Properties", out odbcString) ? (string)odbcString : builder.ConnectionString);
                if (!string.IsNullOrEmpty(userName))
                    odbc["UID"] = userName;
                if (!string.IsNullOrEmpty(password))
                    odbc["PWD"] = password;
                connection = new OdbcConnection(odbc.ConnectionString);
            }
            else
            {
                if (!string.IsNullOrEmpty(userName))
                    builder["User ID"] = userName;
                if (!string.IsNullOrEmpty(password))
                    builder["Password"] = password;
                connection = new OleDbConnection(builder.ConnectionString);
            }
            try
            {
                connection.Open();
            }
            catch
            {
                connection.Dispose();
                throw;
            }
            return connection;
        }

        private static bool IsSqlServerProvider(string provider)
        {
            return provider != null && (provider.StartsWith("SQLOLEDB", StringComparison.OrdinalIgnoreCase) ||
                provider.StartsWith("SQLNCLI", StringComparison.OrdinalIgnoreCase) ||
                provider.StartsWith("MSOLEDBSQL", StringComparison.OrdinalIgnoreCase));
        }

        private static string QuoteTableName(string tableName)
        {
            return string.Join(".", tableName.Split('.').Select(part => "[" + part.Replace("]", "]]") + "]"));
        }
    }
}

using System.Data.SqlClient;
using System.Xml.Linq;

namespace Autodesk.ProcessPower.DataObjects.DbEngine
{
    /// <summary>
    /// The SQL Server engine: the link's "Data Source" names the server and "Initial Catalog" the
    /// database, logging in with Windows security or with "User ID"/"Password". The content is kept
    /// in the catalog's PnPDatabaseDocument table. A server that cannot be reached fails with
    /// PNPC_E_CANT_CONNECT_SERVER.
    /// </summary>
    public partial class PnPMsSQLDbEngine : PnPDbEngine
    {
        private const string ContentTable = "PnPDatabaseDocument";

        public PnPMsSQLDbEngine(PnPDatabaseLink link)
            : base(link)
        {
        }

        public string Catalog
        {
            get { return Link.GetParameter("Initial Catalog") as string; }
        }

        public override bool Exists()
        {
            using (SqlConnection connection = OpenConnection("master"))
            using (SqlCommand command = new SqlCommand("SELECT COUNT(*) FROM sys.databases WHERE name = @name", connection))
            {
                command.Parameters.AddWithValue("@name", Catalog);
                return (int)command.ExecuteScalar() > 0;
            }
        }

        public override void Connect()
        {
            OpenConnection("master").Dispose();
        }

        public override XDocument Read()
        {
            using (SqlConnection connection = OpenConnection(Catalog))
            using (SqlCommand command = new SqlCommand("SELECT Content FROM " + ContentTable, connection))
            {
                string content = command.ExecuteScalar() as string;
                if (content == null)
                    throw new PnPException(PnPCompletionStatus.PNPC_E_CANT_OPEN_DB, Catalog + " holds no database.");
                return XDocument.Parse(content);
            }
        }

        public override void Write(XDocument content)
        {
            if (!Exists())
            {
                using (SqlConnection connection = OpenConnection("master"))
                using (SqlCommand command = new SqlCommand("CREATE DATABASE " + QuotedCatalog, connection))
                    command.ExecuteNonQuery();
            }
            using (SqlConnection connection = OpenConnection(Catalog))
            using (SqlCommand command = new SqlCommand(
                "IF OBJECT_ID(N'" + ContentTable + "') IS NULL CREATE TABLE " + ContentTable + " (Content nvarchar(max) NOT NULL); " +
                "DELETE FROM " + ContentTable + "; INSERT INTO " + ContentTable + " (Content) VALUES (@content)", connection))
            {
                command.Parameters.AddWithValue("@content", content.ToString(SaveOptions.DisableFormatting));
                command.ExecuteNonQuery();
            }
        }

        public override void Drop()
        {
            using (SqlConnection connection = OpenConnection("master"))
            using (SqlCommand command = new SqlCommand(
                "ALTER DATABASE " + QuotedCatalog + " SET SINGLE_USER WITH ROLLBACK IMMEDIATE; DROP DATABASE " + QuotedCatalog, connection))
                command.ExecuteNonQuery();
        }

        private string QuotedCatalog
        {
            get { return "[" + Catalog.Replace("]", "]]") + "]"; }
        }

        private SqlConnection OpenConnection(string catalog)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = Link.GetParameter(PnPDatabaseLink.DataSourceParam) as string;
            builder.InitialCatalog = catalog;
            builder.IntegratedSecurity = Convert.ToBoolean(Link.GetParameter("Integrated Security") ?? true);
            if (!builder.IntegratedSecurity)
            {
                builder.UserID = Link.GetParameter(PnPDatabaseLink.UserIDParam) as string ?? string.Empty;
                builder.Password = Link.GetParameter(PnPDatabaseLink.PasswordParam) as string ?? string.Empty;
            }
            builder.ConnectTimeout = 10;
            SqlConnection connection = new SqlConnection(builder.ConnectionString);
            try
            {
                connection.Open();
            }
            catch (Exception ex)
            {
                connection.Dispose();
                throw new PnPException(PnPCompletionStatus.PNPC_E_CANT_CONNECT_SERVER, "Cannot connect to SQL Server " + builder.DataSource, ex);
            }
            return connection;
        }
    }
}

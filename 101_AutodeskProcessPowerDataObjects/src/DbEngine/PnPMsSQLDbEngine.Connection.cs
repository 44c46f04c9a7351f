using System.Data;
using System.Data.Common;
using Microsoft.Data.SqlClient;

namespace Autodesk.ProcessPower.DataObjects.DbEngine
{
    public partial class PnPMsSQLDbEngine
    {
        private SqlConnection m_connection;
        private List<DataTable> m_captureTables = new List<DataTable>();

        /// <summary>
        /// A connection to the link's catalog, opened on first use and kept until Disconnect.
        /// </summary>
        public override DbConnection Connection
        {
            get
            {
                if (m_connection == null)
                    m_connection = OpenConnection(Catalog);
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

        /// <summary>
        /// The tables the engine makes have their changes captured, as replication reads them
        /// (cdc.fn_cdc_get_net_changes_dbo_&lt;table&gt; for a keyed table, all changes for the
        /// others); capture is enabled once the transaction that made the table commits.
        /// </summary>
        protected override void OnTableCreated(DataTable table)
        {
            m_captureTables.Add(table);
        }

        protected override void OnCommitted()
        {
            List<DataTable> tables = m_captureTables;
            m_captureTables = new List<DataTable>();
            foreach (DataTable table in tables)
                ExecuteNonQuery("EXEC sys.sp_cdc_enable_table @source_schema = N'dbo', @source_name = @p0, @role_name = NULL, @supports_net_changes = @p1", table.TableName, table.PrimaryKey.Length > 0);
        }
    }
}

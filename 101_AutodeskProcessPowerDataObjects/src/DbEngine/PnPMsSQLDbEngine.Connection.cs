using System.Data;
using System.Data.SqlClient;

namespace Autodesk.ProcessPower.DataObjects.DbEngine
{
    public partial class PnPMsSQLDbEngine
    {
        private SqlConnection m_connection;

        /// <summary>
        /// A connection to the link's catalog, opened on first use and kept until Disconnect.
        /// </summary>
        public override IDbConnection Connection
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
    }
}

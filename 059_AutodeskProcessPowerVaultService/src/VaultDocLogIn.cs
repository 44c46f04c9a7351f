/*
 * Holds one Vault client connection behind the DocLogIn interface and answers identity and
 * permission queries from it. Open logs in through the Vault forms library, Close logs out, and
 * CloseAll shuts every library connection and saves application preferences. LoggedIn needs a
 * non-null, connected Connection and gates ConnectionString, HasPermission and ServiceManager,
 * while Server, Vault, UserId and the user id properties only test for null. The A360 members
 * return empty results or true without contacting any service.
 */
using System;
using System.Collections.Generic;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.DataManagement.Client.Framework.Vault.Forms;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings;
using Autodesk.DataManagement.Client.Framework.Vault.Settings;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;

namespace Autodesk.ProcessPower.VaultService
{
    /// <summary>
    /// Provides interactive connection to Vault
    /// </summary>
    internal class VaultDocLogIn : DocLogIn
    {
        /// <summary>
        /// Null until Open succeeds, and again after CloseAll.
        /// </summary>
        Connection m_conn;

        internal VaultDocLogIn()
        {
            m_conn = null;
        }

        internal void Open()
        {
            // A second Open while connected is rejected rather than replacing the live connection.
            if (LoggedIn)
                throw new DocumentServiceException(ErrorCode.ALREADY_LOGGED_INTO_VAULT, null);

            LoginSettings settings = new LoginSettings();
            settings.AutoLoginMode = LoginSettings.AutoLoginModeValues.RestoreAndExecute;
            // LoggedIn later treats a null or unconnected result as not logged in.
            m_conn = Library.Login(settings);
        }

        /// <summary>
        /// Closes an existing connection to Vault
        /// </summary>
        public void Close()
        {
            // Logout is skipped when not connected; m_conn takes whatever Logout returns, and
            // LoggedIn reads that value afterwards.
            if (LoggedIn)
                m_conn = Library.Logout(m_conn, (LogoutSettings)null, (LoginSettings)null);
        }

        public void CloseAll()
        {
            try
            {
                // Closes every connection the library tracks, not only m_conn; failures here and
                // while saving preferences are ignored.
                Autodesk.DataManagement.Client.Framework.Vault.Library.ConnectionManager.CloseAllConnections();
                Autodesk.DataManagement.Client.Framework.Forms.Library.ApplicationPreferences.Save();
            }
            catch { }
            // Cleared even when closing failed, so this instance reports not logged in afterwards.
            m_conn = null;
        }


        /// <summary>
        /// Whether or not this instance is connected to Vault
        /// </summary>
        /// <value>Returns true if the instance is connected to Vault</value>
        public bool LoggedIn
        {
            get { return m_conn != null && m_conn.IsConnected; }
        }

        /// <summary>
        /// The connection string to vault
        /// </summary>
        /// <value>The connectionstring is specific to vault</value>
        public string ConnectionString
        {
            get
            {
                if (!LoggedIn)
                    return string.Empty;
                // Example: server srv1, vault Vault1 and user admin give
                // Server=srv1;Vault=Vault1;UserId=admin.
                return string.Format("Server={0};Vault={1};UserId={2}", m_conn.Server, m_conn.Vault, m_conn.UserName);
            }
        }

        /// <summary>
        /// Checks if the user has the specific permission
        /// </summary>
        /// <param name="perm">The permission is VISIBLE through the document service</param>
        /// <returns>Returns true if the user has the permission</returns>
        public bool HasPermission(AccessPermission perm)
        {
            if (!LoggedIn)
                return false;

            // Permissions are fetched through the web services on each call; nothing is cached
            // here.
            Dictionary<VaultPermissions, bool> permissions = VaultDocumentServer.GetUserPermissions(m_conn.WebServiceManager, m_conn.UserID);

            VaultPermissions? vaultPermission;
            // HasPermissionTo maps the document-service permission to a Vault permission; the
            // mapped value from its out parameter is not used here.
            return VaultDocumentServer.HasPermissionTo(permissions, perm, out vaultPermission);
        }
        /// <summary>
        /// The A360 queries have no Vault meaning here: they return empty lists, and
        /// ValidateA360ProjectRootFolder accepts any folder.
        /// </summary>
        public List<DocA360Project> SelectA360ProjectsFromHub(DocA360Hub hub, System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            return new List<DocA360Project>();
        }
        public bool ValidateA360ProjectRootFolder(DocA360Project a360Project, System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            return true;
        }
        public List<DocA360Project> SelectA360ProjectSubFolders(DocA360Project docPrj, System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            return new List<DocA360Project>();
        }

        public List<DocA360Hub> SelectA360Hubs(string whatever, System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            return new List<DocA360Hub>();
        }

        public DocProject[] SelectDocProjects(DocA360Project a360Project, System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            return new List<DocProject>().ToArray();
        }
        public List<string> SelectPlantProjectFolders(DocA360Project a360Project, System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            return new List<string>();
        }



        /// <summary>
        /// The server to which we are connected
        /// </summary>
        /// <value>The server name</value>
        internal string Server
        {
            get
            {
                // Server, Vault and UserId only test for null, so they can still report values
                // from a connection that has dropped.
                if (m_conn != null)
                    return m_conn.Server;
                return string.Empty;
            }
        }

        /// <summary>
        /// The Vault
        /// </summary>
        /// <value>Returns the name of the vault</value>
        internal string Vault
        {
            get
            {
                if (m_conn != null)
                    return m_conn.Vault;
                return string.Empty;
            }
        }

        /// <summary>
        /// Database connection user id
        /// </summary>
        /// <value>Returns the user id used by this process</value>
        public string UserId
        {
            get
            {
                if (m_conn != null)
                    return m_conn.UserName;
                return string.Empty;
            }
        }

        internal Int64 SystemUserId
        {
            get
            {
                if (m_conn != null)
                    return m_conn.UserID;
                // -1 stands for no connection.
                return -1;
            }
        }

        public string ServerUserId
        {
            get
            {
                // String form of SystemUserId, or empty with no connection rather than "-1".
                if (m_conn != null)
                    return SystemUserId.ToString();
                return string.Empty;
            }
        }

        public Int32 Latency
        {
            // No latency is measured; the value is fixed at -1.
            get { return -1; }
        }

        internal Boolean IsWindowAuthentication
        {
            get
            {
                return ((m_conn != null) && m_conn.IsWindowsAuthenticatedConnection);
            }
        }

        internal Connection Connection
        {
            get
            {
                // Returned even when disconnected, unlike ServiceManager, which yields null unless
                // LoggedIn.
                return m_conn;
            }
        }

        internal WebServiceManager ServiceManager
        {
            get
            {
                if (LoggedIn)
                    return m_conn.WebServiceManager;
                return null;
            }
        }
    }
}

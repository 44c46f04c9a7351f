/*
 * Holds the connection choices for a project's databases as plain get/set properties with no
 * validation, and SqlDatabaseHelpers.MakeCachePartCreationParameters reads them to build a
 * PnPDatabaseLink. Which properties matter depends on DatabaseType: the SQLite path reads none of
 * the others, while the SQL Express path uses the server instance, prefix, authentication mode and
 * public-role flag, plus UserName and Pwd only when Windows authentication is off.
 */
using System.Windows.Forms;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnPProjectSetup;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnP3dPartsRepository;
using Autodesk.ProcessPower.P3dProjectParts;

namespace Autodesk.ProcessPower.ProjectManagerUI
    {
    public class DblinkParameters
    {
        /// <summary>
        /// Defaults describe a SQLite project: strings start empty rather than null,
        /// WindowsAuthentication keeps the bool default of false, and GrantPublicRole starts true.
        /// </summary>
        public DblinkParameters()
        {
            m_DatabaseType = DatabaseType.eSqlite;
            m_sServerInstance = string.Empty;
            m_sDatabasePrefix = string.Empty;
            m_sUserName = string.Empty;
            m_sPwd = string.Empty;
            m_grantPublic = true;
        }
        public DatabaseType DatabaseType
        {
            get { return m_DatabaseType; }
            set { m_DatabaseType = value; }
        }
        public bool WindowsAuthentication
        {
            get { return m_bWindowsAuthentication; }
            set { m_bWindowsAuthentication = value; }
        }
        public string DatabasePrefix
        {
            get { return m_sDatabasePrefix; }
            set { m_sDatabasePrefix = value; }
        }
        public string ServerInstance
        {
            get { return m_sServerInstance; }
            set { m_sServerInstance = value; }
        }
        public string UserName
        {
            get { return m_sUserName; }
            set { m_sUserName = value; }
        }
        public string Pwd
        {
            get { return m_sPwd; }
            set { m_sPwd = value; }
        }
        public bool GrantPublicRole
        {
            get { return m_grantPublic; }
            set { m_grantPublic = value; }
        }
        private DatabaseType m_DatabaseType;
        private bool m_bWindowsAuthentication;
        private string m_sDatabasePrefix;
        private string m_sServerInstance;
        private string m_sUserName;
        private string m_sPwd;
        private bool m_grantPublic;
    }
}

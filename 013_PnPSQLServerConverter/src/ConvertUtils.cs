/*
 * Converts plant project data caches to SQL Server databases, and copies or moves them between
 * servers. ParseProject reads the project XML into ProjectPart objects. Setting each part's file
 * path calls ParseDataCachePath, so every part knows its data cache file. The convert, copy and
 * move methods build a SQL Server link with CreateSQLLink, create the target database, and write
 * that link as XML to the data cache file path. RevertChanges drops target databases and, for
 * conversions, restores the ".bak" copy of the original file. Errors reach the user as strings
 * built by MakeDisplayMessage, either returned through msgRet or shown by ShowMessage.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Common;
using Microsoft.Data.SqlClient;
using System.Collections.Specialized;
using PnPSQLServerConverter.Properties;

namespace PnPSQLServerConverter
{
    /// <summary>
    /// Static methods to support converting Access database to SQL Server
    /// </summary>
    static class ConvertUtils
    {
        /// <summary>
        /// Operation codes passed to RevertChanges as optype: CONVERT also restores the backed-up
        /// data cache file, COPY only drops the target databases, and MOVE makes RevertChanges do
        /// nothing.
        /// </summary>
        public const int CONVERT = 1;
        public const int COPY = 2;
        public const int MOVE = 3;

        /// <summary>
        /// Tries three attributes in order and takes the first path that exists: relativeFileName
        /// joined to dirPath, then the absolute fileName, then uncFileName. For example, dirPath
        /// "C:\P" with relativeFileName "Parts\a.xml" is tried first as "C:\P\Parts\a.xml". Each
        /// attribute reached must be present, because its Value is read without a null check. On
        /// failure it returns false and filePath holds the raw relative name, which callers put
        /// into their error text.
        /// </summary>
        public static bool ResolveFilePath(string dirPath, XmlNode fileNode, out string filePath)
        {
            string relativePath = fileNode.Attributes.GetNamedItem("relativeFileName").Value;
            filePath = Path.Combine(dirPath, relativePath);
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                return true;
            filePath = fileNode.Attributes.GetNamedItem("fileName").Value;
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                return true;
            filePath = fileNode.Attributes.GetNamedItem("uncFileName").Value;
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                return true;
            filePath = relativePath;
            return false;
        }

        /// <summary>
        /// Returns false only when the file does not load as XML, or when ProjectName or a
        /// non-empty ProjectParts node is missing. A part whose file cannot be found is reported
        /// and left out of prjParts, but parsing still goes on and returns true. Each child of
        /// ProjectParts must have a name attribute.
        /// </summary>
        public static bool ParseProject(string prjFilePath, ref string prjName, List<ProjectPart> prjParts)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(prjFilePath);
            }
            catch (Exception)
            {
                ShowMessage(Properties.Resources.IDS_XML_INVALID_PROJECTFILE, Properties.Resources.IDS_ERROR_DLG_TITLE);
                return false;
            }
            XmlNode prjNameNode = doc.SelectSingleNode("/Project/ProjectName");
            if (prjNameNode == null)
            {
                ShowMessage(Properties.Resources.IDS_XML_INVALID_PROJECTFILE, Properties.Resources.IDS_ERROR_DLG_TITLE);
                return false;
            }
            prjName = prjNameNode.InnerText;
            XmlNode prjPartsNode = doc.SelectSingleNode("/Project/ProjectParts");
            if (prjPartsNode == null || !prjPartsNode.HasChildNodes)
            {
                ShowMessage(Properties.Resources.IDS_XML_INVALID_PROJECTFILE, Properties.Resources.IDS_ERROR_DLG_TITLE);
                return false;
            }
            if (prjParts == null)
                prjParts = new List<ProjectPart>();
            string prjDir = Path.GetDirectoryName(prjFilePath);
            foreach (XmlNode prjPartNode in prjPartsNode.ChildNodes)
            {
                ProjectPart part = new ProjectPart(prjPartNode.Attributes.GetNamedItem("name").Value);
                string filePath = string.Empty;
                // On failure filePath is the unresolved relative name, so the message shows what
                // the project file declared.
                if (!ResolveFilePath(prjDir, prjPartNode, out filePath))
                    ShowMessage(string.Format(Properties.Resources.IDS_PROJECTFILE_NOTEXIST, filePath), Properties.Resources.IDS_ERROR_DLG_TITLE);
                else
                {
                    // This setter also loads the part file to find its data cache path, so an
                    // unreadable part file throws out of ParseProject from here.
                    part.ProjectPartFilePath = filePath;
                    prjParts.Add(part);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns an empty string only when the DataCacheFile node is missing. If no candidate
        /// file exists, the user is told, but the relative fallback path from ResolveFilePath is
        /// still returned, so a non-empty result may not exist on disk. A part file that fails to
        /// load throws, because Load is not wrapped.
        /// </summary>
        public static string ParseDataCachePath(string prjPartFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(prjPartFile);
            string prjDir = Path.GetDirectoryName(prjPartFile);
            XmlNode dcfNode = doc.SelectSingleNode("/Project/ProjectFiles/DataCacheFile");
            if (dcfNode == null)
            {
                ShowMessage(string.Format(Properties.Resources.IDS_XML_LACKOF_NODE, "DataCacheFile"), Properties.Resources.IDS_ERROR_DLG_TITLE);
                return string.Empty;
            }
            string dcfPath = string.Empty;
            if (!ResolveFilePath(prjDir, dcfNode, out dcfPath))
                ShowMessage(string.Format(Properties.Resources.IDS_DATACACHEFILE_NOTEXIST, dcfPath), Properties.Resources.IDS_ERROR_DLG_TITLE);
            return dcfPath;
        }

        public static bool ConvertToSQLServerDatabase(DatabaseParams dbparams, string srcDbFile, ref string msgRet)
        {
            PnPDatabase prjSrcDb = null;
            PnPDatabase dbDest = null;
            try
            {
                // Lock source database file
                FileLock fileLock = new FileLock(srcDbFile, LockType.Exclusive);
                // The lock only probes that no other process has the file open; it is released at
                // once so that Open below can use the file.
                if (fileLock.Locked && fileLock.LockType == LockType.Exclusive)
                    fileLock.Dispose();
                else
                {
                    msgRet = string.Format(Properties.Resources.IDS_LOCKFILE_FAIL, Path.GetFileName(srcDbFile));
                    return false;
                }
                prjSrcDb = PnPDatabase.Open(srcDbFile);
                PnPDatabaseLink linkDest = CreateSQLLink(dbparams);
                // Copy
                dbDest = PnPDatabase.CreateCopy(linkDest, prjSrcDb);
                // Close source and destination database
                prjSrcDb.Close();
                dbDest.Close();
                // Both databases must be closed before this so the file handle is released.
                // File.Move throws if a ".bak" file already exists. RestoreDataCacheFileFromBackup
                // looks for exactly this name.
                File.Move(srcDbFile, srcDbFile + ".bak");
                // With SQL authentication, the user ID and password are removed from the link
                // before it is saved, so the written file holds no credentials. With integrated
                // security, CreateSQLLink never added them.
                if (!dbparams.Security)
                {
                    linkDest.Remove(PnPDatabaseLink.UserIDParam);
                    linkDest.Remove(PnPDatabaseLink.PasswordParam);
                }
                linkDest.ToXmlFile(srcDbFile);
            }
            catch (Exception ex)
            {
                msgRet = ConvertUtils.MakeDisplayMessage(ex);
                return false;
            }
            finally
            {
                // Runs on every exit, so a database opened before an exception is still closed and
                // disposed.
                if (prjSrcDb != null)
                {
                    prjSrcDb.Close();
                    prjSrcDb.Dispose();
                }
                if (dbDest != null)
                {
                    dbDest.Close();
                    dbDest.Dispose();
                }
            }
            return true;
        }

        /// <summary>
        /// Copies server to server straight from the source link, without opening the source here.
        /// The source database stays in place, and dcfFile is overwritten with the destination
        /// link.
        /// </summary>
        public static bool CopySQLServerDatabase(DatabaseParams sourceParams, DatabaseParams destParams, string dcfFile, ref string msgRet)
        {
            // Create database links
            PnPDatabaseLink sourceDbLink = CreateSQLLink(sourceParams);
            PnPDatabaseLink destDbLink = CreateSQLLink(destParams);

            try
            {
                using (PnPDatabase dbDest = PnPDatabase.CreateCopy(destDbLink, sourceDbLink))
                {
                    if (!destParams.Security)
                    {
                        destDbLink.Remove(PnPDatabaseLink.UserIDParam);
                        destDbLink.Remove(PnPDatabaseLink.PasswordParam);
                    }
                    destDbLink.ToXmlFile(dcfFile);
                }
            }
            catch (Exception ex)
            {
                msgRet = ConvertUtils.MakeDisplayMessage(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Like CopySQLServerDatabase, but the source is opened and dropped after the copy. The
        /// drop comes only after the new link file is written, so a failure during the copy leaves
        /// the source database intact.
        /// </summary>
        public static bool MoveSQLServerDatabase(DatabaseParams sourceParams, DatabaseParams destParams, string dcfFile, ref string msgRet)
        {
            PnPDatabaseLink sourceDbLink = CreateSQLLink(sourceParams);
            PnPDatabaseLink destDbLink = CreateSQLLink(destParams);
            try
            {
                PnPDatabase prjSrcDb = PnPDatabase.Open(sourceDbLink);
                using (PnPDatabase dbDest = PnPDatabase.CreateCopy(destDbLink, prjSrcDb))
                {
                    if (!destParams.Security)
                    {
                        destDbLink.Remove(PnPDatabaseLink.UserIDParam);
                        destDbLink.Remove(PnPDatabaseLink.PasswordParam);
                    }
                    destDbLink.ToXmlFile(dcfFile);
                }
                if (prjSrcDb != null)
                {
                    prjSrcDb.Drop();
                    prjSrcDb.Close();
                }
            }
            catch (Exception ex)
            {
                msgRet = ConvertUtils.MakeDisplayMessage(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates Microsoft SQL Server database link
        /// </summary>
        /// <param name="dbparams">SQL Server connection parameters</param>
        public static PnPDatabaseLink CreateSQLLink(DatabaseParams dbparams)
        {
            // The link always carries the engine name, server, catalog and the Integrated Security
            // flag; credentials are added only for SQL authentication. Callers that save the link
            // strip those credentials before writing it to disk.
            PnPDatabaseLink link = new PnPDatabaseLink();
            link.DatabaseEngine = "Autodesk.ProcessPower.DataObjects.DbEngine.PnPMsSQLDbEngine";
            link.Add("Data Source", dbparams.Server);
            link.Add("Initial Catalog", dbparams.Database);
            link.Add("Integrated Security", dbparams.Security);
            if (!dbparams.Security)
            {
                link.Add(PnPDatabaseLink.UserIDParam, dbparams.UserID);
                link.Add(PnPDatabaseLink.PasswordParam, dbparams.Password);
            }
            link.Name = dbparams.Database;
            return link;
        }

        /// <summary>
        /// Tests connection to specified Microsoft SQL Server
        /// </summary>
        /// <param name="instantName">SQL Server instance</param>
        /// <param name="sUserName">User name</param>
        /// <param name="sPwd">Password</param>
        /// <param name="msgRet">Returns the error message when the connection test failed</param>
        /// <returns>true Return true if connection to specified Microsoft SQL Server succeeded, otherwise return false</returns>
        public static bool TestSQLConnection(string instantName, string sUserName, string sPwd, ref string msgRet)
        {
            // Integrated security is the default. SQL authentication is used only when both user
            // name and password are non-empty, so a user name with an empty password still tests
            // integrated security. Any failure gives one generic message and drops the exception
            // detail.
            bool success = true;
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = instantName;
            builder.IntegratedSecurity = true;
            builder.ConnectTimeout = 10;
            builder.Encrypt = false;
            if (!string.IsNullOrEmpty(sUserName) && !string.IsNullOrEmpty(sPwd))
            {
                builder.IntegratedSecurity = false;
                builder.UserID = sUserName;
                builder.Password = sPwd;
            }
            SqlConnection conn = new SqlConnection(builder.ConnectionString);
            try
            {
                conn.Open();
            }
            catch (Exception)
            {
                msgRet = Properties.Resources.IDS_TEST_CONNECTION_FAILED;
                success = false;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
            return success;
        }

        /// <summary>
        /// Checks if the database is already existed on specified Microsoft SQL Server
        /// </summary>
        /// <param name="instantName">The SQL Server instance</param>
        /// <param name="sUserName">User name</param>
        /// <param name="sPwd">Password</param>
        /// <param name="dbnames">The database names to check</param>
        /// <param name="bConnectionFailed">Value will be set to true when connection failed</param>
        /// <param name="sMsgReturn">Error message</param>
        /// <returns>Returns true if none of the databases exists</returns>
        public static bool TestSQLServerDatabaseNames(string instantName, string sUserName, string sPwd, string[] dbnames, out bool bConnectionFailed, ref string sMsgReturn)
        {
            // bConnectionFailed is set to true just before Open and cleared just after it. If Open
            // throws, the catch leaves it true, so callers can tell a connection failure apart
            // from a failed query.
            bool success = false;
            bConnectionFailed = false; // Default value

            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = instantName;
            builder.IntegratedSecurity = true;
            builder.ConnectTimeout = 10;
            builder.Encrypt = false;

            if (!string.IsNullOrEmpty(sUserName) && !string.IsNullOrEmpty(sPwd))
            {
                builder.IntegratedSecurity = false;
                builder.UserID = sUserName;
                builder.Password = sPwd;
                builder.ConnectTimeout = 10;
            }

            try
            {
                using (SqlConnection conn = new SqlConnection(builder.ConnectionString))
                {
                    // Open SQL Server
                    bConnectionFailed = true;
                    conn.Open();
                    bConnectionFailed = false;

                    // Create query
                    StringBuilder sbQuery = new StringBuilder();
                    sbQuery.Append("SELECT Count (*) FROM master.dbo.sysdatabases where [name] in (");
                    // Builds one parameter per name, so for two names the query ends "in
                    // (@name0,@name1)"; the names are passed as values, not spliced into the text.
                    // An empty array gives "in ()", which the server rejects, so the method
                    // returns false with the message set.
                    for (int i = 0; i < dbnames.Length; ++i)
                    {
                        if (i > 0)
                            sbQuery.Append(",");
                        sbQuery.Append(string.Format("@name{0}", i));
                    }
                    sbQuery.Append(")");
                    using (SqlCommand query = new SqlCommand(sbQuery.ToString(), conn))
                    {
                        for (int i = 0; i < dbnames.Length; ++i)
                            query.Parameters.AddWithValue(string.Format("@name{0}", i), dbnames[i] ?? string.Empty);
                        // True only when none of the names matches an existing database; null
                        // names are matched as empty strings.
                        success = ((int)query.ExecuteScalar()) == 0;
                    }
                }
            }
            catch (Exception)
            {
                sMsgReturn = Properties.Resources.IDS_TEST_CONNECTION_FAILED;
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Returns an empty collection when the provider cannot enumerate data sources. Otherwise
        /// each reported row becomes "server\instance", or just the server name for an unnamed
        /// instance; for example "PC1" and "SQLEXPRESS" give "PC1\SQLEXPRESS".
        /// </summary>
        public static StringCollection GetAllLocalSQLInstances()
        {
            StringCollection instanceNames = new StringCollection();
            if (SqlClientFactory.Instance.CanCreateDataSourceEnumerator)
            {
                foreach (System.Data.DataRow row in SqlClientFactory.Instance.CreateDataSourceEnumerator().GetDataSources().Rows)
                {
                    string sname = row["ServerName"].ToString();
                    string iname = row["InstanceName"].ToString();
                    if(string.IsNullOrEmpty(iname))
                        instanceNames.Add(sname);
                    else
                        instanceNames.Add(sname + "\\" + iname);
                }
            }
            return instanceNames;
        }

        /// <summary>
        /// Returns true only when a ".bak" file existed and was moved back. The current file, which
        /// is the link XML written by the conversion, is deleted first. No backup gives false
        /// without a message; an I/O error is shown and also gives false.
        /// </summary>
        public static bool RestoreDataCacheFileFromBackup(ProjectPart part)
        {
            try
            {
                string bakFile = part.DataCacheFilePath + ".bak";
                if (File.Exists(bakFile))
                {
                    if (File.Exists(part.DataCacheFilePath))
                        File.Delete(part.DataCacheFilePath);
                    File.Move(bakFile, part.DataCacheFilePath);
                    return true;
                }
            }
            catch (Exception ex)
            {
                ConvertUtils.ShowMessage(ConvertUtils.MakeDisplayMessage(ex), Properties.Resources.IDS_ERROR_DLG_TITLE);
                return false;
            }
            return false;
        }

        /// <summary>
        /// For each part that has TargetDatabase set, this opens and drops that database. For
        /// CONVERT it then restores the backup, whether or not the drop worked. Parts without a
        /// target are skipped entirely, including the restore.
        /// </summary>
        public static void RevertChanges(List<ProjectPart> prjParts, int optype)
        {
            if (optype == MOVE)
                return;

            foreach (ProjectPart part in prjParts)
            {
                DatabaseParams dbparams = part.TargetDatabase;
                if (dbparams != null)
                {
                    try
                    {
                        PnPDatabaseLink link = CreateSQLLink(dbparams);
                        PnPDatabase dbDest = PnPDatabase.Open(link);
                        dbDest.Drop();
                    }
                    catch (PnPException pnp)
                    {
                        // A database that cannot be opened is treated as having nothing to drop,
                        // so that error is not shown; every other PnP error is shown and the loop
                        // goes on.
                        if (pnp.ErrorCode != PnPCompletionStatus.PNPC_E_CANT_OPEN_DB)
                        {
                            string message = MakeDisplayMessage(pnp);
                            string caption = Properties.Resources.IDS_CONVERT_FAIL_DLG_TITLE;
                            ShowMessage(message, caption);
                        }
                    }
                    catch (Exception ex)
                    {
                        string message = MakeDisplayMessage(ex);
                        string caption = Properties.Resources.IDS_CONVERT_FAIL_DLG_TITLE;
                        ShowMessage(message, caption);
                    }
                    if (optype == CONVERT) // Restore
                        RestoreDataCacheFileFromBackup(part);
                }
            }
        }

        /// <summary>
        /// Shows a modal box with no owner window; the call blocks until the user closes it.
        /// </summary>
        public static void ShowMessage(string body, string title)
        {
            MessageBox.Show(null, body, title);
        }

        /// <summary>
        /// A PnPException is turned into localized text chosen by its error code. An unlisted code
        /// is formatted into IDS_Failed. Any other exception type returns only its own Message.
        /// </summary>
        public static string MakeDisplayMessage(Exception ex)
        {
            if (ex is PnPException)
            {
                PnPException pnpEx = ex as PnPException;
                StringBuilder sb = new StringBuilder(1024);
                switch (pnpEx.ErrorCode)
                {
                    case PnPCompletionStatus.ERR_DUP_NAME: // 2
                    case PnPCompletionStatus.PNPC_E_DB_ALREADY_EXISTS: // 57
                        sb.Append(Properties.Resources.IDS_FailedToCreateDatabase);
                        break;
                    case PnPCompletionStatus.PNPC_E_CANT_CONNECT_SERVER: // 75
                        sb.Append(Properties.Resources.IDS_FailedToConnect);
                        break;
                    case PnPCompletionStatus.PNPC_E_CANT_OPEN_DB: // 20
                        sb.Append(Properties.Resources.IDS_FailedToOpenDatabase);
                        break;
                    case PnPCompletionStatus.PNPC_E_CANT_ACCEPT_CHANGED: // 17
                        sb.Append(Properties.Resources.IDS_FailedToAcceptChanged);
                        break;
                    default:
                        sb.Append(string.Format(Properties.Resources.IDS_Failed, pnpEx.ErrorCode));
                        break;
                }
                // The walk starts at the inner exception, so the PnPException's own Message is
                // left out. Each deeper message is added on its own line, for example the connect
                // text followed by a line with the inner timeout message.
                Exception e = pnpEx.InnerException;
                for (; e != null; e = e.InnerException)
                {
                    sb.Append(Environment.NewLine);
                    sb.Append(e.Message);
                }
                return sb.ToString();
            }
            return ex.Message;
        }
    }
}

/*
 * Builds PnPDatabaseLink connection descriptions for a project's databases and converts a
 * project's databases to SQLite. MakeCachePartCreationParameters turns DblinkParameters into one
 * base link, MakeCachePartsCreationParameters clones and adjusts it for each project part through
 * AdjustCachePartsCreationParameters, and InheritCachePartCreationParameters reads a link from an
 * existing .dcf file instead. SQLite links point at .dcf files in the project folder, while SQL
 * Server links name a catalog built from the prefix and the part name.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataObjects;
using System.Threading;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    class SqlDatabaseHelpers
    {
        private const string DataSource = "Data Source";
        private const string InitialCatalog = "Initial Catalog";
        private const string IntegratedSecurity = "Integrated Security";
        private const string GrantPublicRole = "GrantPublicRole";
        private const string ProcessPowerFileName = "ProcessPower";
        private const string ProcessPowerFileExt = ".dcf";
        /// <summary>
        /// Only eSqlite and eSqlExpress produce a link, and any other DatabaseType returns null.
        /// For SQL Express the user name and password are added only without Windows
        /// authentication, and the prefix becomes Initial Catalog, which
        /// AdjustCachePartsCreationParameters later combines with each part name.
        /// </summary>
        public static PnPDatabaseLink MakeCachePartCreationParameters(string sProjDir, DblinkParameters dblinkParam)
        {
            string masterdbName = string.Empty;// "Project/collection name master db";
            string projdbName = Path.Combine(sProjDir, ProcessPowerFileName); // "Project SDF name";
            PnPDatabaseLink dblink = null;
            if (dblinkParam.DatabaseType == DatabaseType.eSqlite)
            {
                dblink = CreateSQLiteDatabaseLink(sProjDir);
            }
            else if (dblinkParam.DatabaseType == DatabaseType.eSqlExpress)
            {
                masterdbName = dblinkParam.ServerInstance;
                dblink = new PnPDatabaseLink();
                dblink.DatabaseEngine = PnPDatabase.MsSQLEngineClass;
                dblink.Add(DataSource, masterdbName);
                dblink.Add(IntegratedSecurity, dblinkParam.WindowsAuthentication);
                if (dblinkParam.WindowsAuthentication == false)
                {
                    dblink.Add(PnPDatabaseLink.UserIDParam, dblinkParam.UserName);
                    dblink.Add(PnPDatabaseLink.PasswordParam, dblinkParam.Pwd);
                }
                dblink.Add(InitialCatalog, dblinkParam.DatabasePrefix);
                dblink.Add(GrantPublicRole, dblinkParam.GrantPublicRole);
            }
            return dblink;
        }
        public static Dictionary<string, PnPDatabaseLink> MakeCachePartsCreationParameters(PlantProject oPlantProject, string sProjDir, DblinkParameters dblinkParam)
        {
            PnPDatabaseLink dblink = MakeCachePartCreationParameters(sProjDir, dblinkParam);
            // Part names are keys compared without regard to case, and a part whose adjusted link
            // is null is left out, so a null base link yields an empty dictionary.
            Dictionary<string, PnPDatabaseLink> dbparams = new Dictionary<string, PnPDatabaseLink>(StringComparer.InvariantCultureIgnoreCase);
            foreach (Project prt in oPlantProject.ProjectParts)
            {
                string sPartName = oPlantProject.ProjectPartName(prt);
                PnPDatabaseLink dbp = AdjustCachePartsCreationParameters(dblink, sProjDir, sPartName);
                if (dbp != null)
                {
                    dbparams[sPartName] = dbp;
                }
            }
            return dbparams;
        }
		/// <summary>
		/// Works on a clone so the shared base link is never changed. For the SQL Server engine the
		/// catalog must be a string or null is returned; any other engine is treated as file based.
		/// Example: project folder Proj and part Piping give Proj\Piping.dcf, while PnId in any
		/// case gives Proj\ProcessPower.dcf, the same file CreateSQLiteDatabaseLink names.
		/// </summary>
		public static PnPDatabaseLink AdjustCachePartsCreationParameters(PnPDatabaseLink dblink, string sProjDir, string sPartName)
		{
            PnPDatabaseLink dbp = dblink?.Clone() as PnPDatabaseLink;
            if (dbp == null)
            {
                return null;
            }
            // The engine name must match MsSQLEngineClass exactly, case included.
            if (string.Compare(dbp.DatabaseEngine, PnPDatabase.MsSQLEngineClass, StringComparison.Ordinal) == 0)
            {
                string sMasterName = dbp.GetParameter(InitialCatalog) as string;
                if (sMasterName == null)
                {
                    return null;
                }
                sMasterName = PlantProject.MakeSQLServerDatabaseName(sMasterName, sPartName);
                dbp.Add(InitialCatalog, sMasterName);
            }
            else
            {
                string pdbName = null;
                string sFileName = null;
                if (string.Compare(sPartName, "PnId", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    sFileName = ProcessPowerFileName;
                }
                else
                {
                    sFileName = sPartName;
                }
                pdbName = string.Format("{0}\\{1}{2}", sProjDir, sFileName, ProcessPowerFileExt);
                dbp.Add(DataSource, pdbName);
            }
            return dbp;
        }

        /// <summary>
        /// A missing or unreadable file, or one that yields null, falls back to the default SQLite
        /// link in sProjDir.
        /// </summary>
        public static PnPDatabaseLink InheritCachePartCreationParameters(string sDcf, string sProjDir)
        {
            PnPDatabaseLink dblink = null;
            try
            {
                dblink = PnPDatabaseLink.FromXmlFile(sDcf);
            }
            catch (Exception)
            {
            }
            if (dblink == null)
            {
                dblink = CreateSQLiteDatabaseLink(sProjDir);
            }
            return dblink;
        }
        private static PnPDatabaseLink CreateSQLiteDatabaseLink(string sProjDir)
        {
            string sdbName = Path.Combine(sProjDir, ProcessPowerFileName);
            PnPDatabaseLink dblink = new PnPDatabaseLink();
            dblink.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
            dblink.Add(DataSource, string.Format("{0}{1}", sdbName, ProcessPowerFileExt));
            return dblink;
        }
        /// <summary>
        /// For each of the five fixed part files in projPath that exists, opens it with the given
        /// credentials, copies it into a new SQLite database at the same name plus .new, then
        /// replaces the original with the copy; missing files are skipped. Cancellation is checked
        /// before each part and, like any other exception, ends the loop with false, while parts
        /// replaced before that stay converted.
        /// </summary>
        public static bool ConvertSQLServerProjectToSQLiteProject(string projPath, string userName, string pwd, CancellationToken ct = default(CancellationToken))
        {
            // ProjectParts
            string[] ProjectParts = new string[]
                {
                    "ProcessPower" + ProcessPowerFileExt,
                    "Piping" + ProcessPowerFileExt,
                    "Ortho" + ProcessPowerFileExt,
                    "Iso" + ProcessPowerFileExt,
                    "Misc" + ProcessPowerFileExt
                };

            try
            {
                // convert s.c. to sqlite. Copy to a temp DCF file, backup current DCF file, and copy temp back to current
                foreach (string sPrt in ProjectParts)
                {
                    if( ct.IsCancellationRequested)
                    {
                        throw new OperationCanceledException("UserCancelled");
                    }

                    string sdbName = Path.Combine(projPath, sPrt);
                    string sTempPath = $"{sdbName}.new";
                    if (File.Exists(sdbName))
                    {
                        // The source database is disposed at the end of this block, before the
                        // original file is deleted below.
                        using (PnPDatabase pdb = PnPDatabase.Open(sdbName, userName, pwd))
                        {

                            PnPDatabaseLink newlink = new PnPDatabaseLink();
                            newlink.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
                            newlink.Add(DataSource, sTempPath);

                            PnPDatabase newpdb = PnPDatabase.CreateCopy(newlink, pdb);
                            newpdb.Close();
                        }
                        // The original is deleted only when the copy exists, and the copy then
                        // takes its name.
                        if (File.Exists(sTempPath))
                        {
                            File.Delete(sdbName);
                            File.Move(sTempPath, sdbName);
                        }
                    }
                }
            }
            catch(Exception)
            {
                return false;
            }

            return true;
        }
    }
}

/*
 * Static helpers that find the current Plant project, choose between the legacy mapping files and
 * the project's XDB.edf file, load runtime table extensions, and build mapping file paths.
 * ReloadMapping is the entry point: HasNewMappingFile parses XDB.edf only to test that it loads,
 * and on success LoadNewExtensions reads it again into each part's database manager; otherwise
 * LoadOldExtensions goes through the shared persist manager. Most failures end quietly, by
 * returning early on a null project, missing folder or missing file, or by catching exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using PlantInstance = Autodesk.ProcessPower.PlantInstance;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.Common;

namespace XDbReferenceUI
{
    /// <summary>
    /// common util functions for XDb
    /// </summary>
    public static class XDbUtils
    {
        /// <summary>
        /// check if current project maintains a mapping file set
        /// </summary>
        public static bool HasNewMappingFile()
        {
            // Returns false at the first missing piece: no current project, no project folder, no
            // XDB.edf, or a file that FromXmlFile does not turn into a manager. The parsed manager
            // is not kept.
            PlantProject plantPrj = PlantInstance.PlantApplication.CurrentProject;
            if (plantPrj == null) return false;
            string sPrjFolder = plantPrj.ProjectFolderPath;
            if (!Directory.Exists(sPrjFolder)) return false;
            string defPath = Path.Combine(sPrjFolder, "XDB.edf");
            if (!File.Exists(defPath)) return false;
            PnPXDbReferenceManager xdbRefMgr = PnPXDbReferenceManager.FromXmlFile(defPath);
            if (xdbRefMgr == null) return false;
            return true;
        }

        /// <summary>
        /// load mapping files of the legacy format
        /// </summary>
        public static void LoadOldExtensions()
        {
            XDbReferencePersistManager pm = XDbReferencePersistManager.PersistManager;
            if (pm == null) return;

            try
            {
                // Each step runs only if the one before it succeeded, so if the config files fail
                // to load, the use status files and InitPnPTablesExtension are skipped. An
                // exception from any step is swallowed.
                if (!pm.LoadXDbRefConfigFiles()) return;
                if (!pm.LoadXDbUseStatusFiles()) return;

                pm.InitPnPTablesExtension();
            }
            catch
            {
            }
        }

        /// <summary>
        /// load mapping extensions from the project's XDB.edf file
        /// </summary>
        public static void LoadNewExtensions()
        {
            PlantProject plantPrj = PlantInstance.PlantApplication.CurrentProject;
            if (plantPrj == null) return;
            string sPrjFolder = plantPrj.ProjectFolderPath;
            if (!Directory.Exists(sPrjFolder)) return;

            // The persist manager's extensions are cleared before the new format is loaded, even
            // if XDB.edf turns out to be absent below.
            XDbReferencePersistManager pm = XDbReferencePersistManager.PersistManager;
            if (pm != null)
                pm.ClearExtensions();

            string defFilePath = Path.Combine(sPrjFolder, "XDB.edf");

            // Only the PnId and Piping parts are processed. A return inside the lambda skips just
            // that part, for example when it is not in the collection or has no database.
            List<string> projParts = new List<string>();
            projParts.Add(ConstStrings.PRJPART_PNID);
            projParts.Add(ConstStrings.PRJPART_PIPING);
            projParts.ForEach
            (
                pp =>
                {
                    Project prj = plantPrj.ProjectParts[pp];
                    if (prj == null) return;

                    PnPDatabase db = (prj.DataLinksManager == null) ? null : prj.DataLinksManager.GetPnPDatabase();
                    if (db == null) return;

                    // A manager is created only when the database has none. XDB.edf is read only
                    // if it exists, but the manager is still flagged as new and bound to this part
                    // and database either way.
                    if (db.XDbReferenceManager == null)
                        db.XDbReferenceManager = new PnPXDbReferenceManager();
                    if (File.Exists(defFilePath))
                        db.XDbReferenceManager.LoadXmlFile(defFilePath);
                    db.XDbReferenceManager.IsNewXDb = true;
                    db.XDbReferenceManager.ProjectPart = pp;
                    db.XDbReferenceManager.Database = db;

                    PnPXDbReferenceManager xdbRefmgr = db.XDbReferenceManager;
                    if (xdbRefmgr == null) return;
                    PnPXDbProjectReference projRef = xdbRefmgr.ProjectReference;
                    if (projRef == null) return;
                    PnPXDbReferenceCollection refs = projRef.References;
                    if (refs == null) return;

                    // Only references marked as extensions whose referencing table exists in this
                    // database get a runtime extension named after the reference. An exception
                    // while adding one is swallowed so the remaining references are still
                    // processed.
                    List<PnPXDbReference> refList = refs.ToList();
                    refList?.ForEach
                    (
                        r =>
                        {
                            if (!r.IsExtension) return;

                            string tblName = r.Referencing.TableName;
                            if (!db.Tables.Contains(tblName)) return;
                            PnPTable tbl = (db.Tables.Contains(tblName)) ? db.Tables[tblName] : null;
                            if (tbl == null) return;

                            try
                            {
                                tbl.AddRuntimeExtension(r.Name);
                            }
                            catch
                            {
                            }
                        }
                    );
                }
            );
        }

        public static void ReloadMapping()
        {
            // The format is chosen on every call: an XDB.edf that loads wins, otherwise the legacy
            // files are used.
            if (HasNewMappingFile())
                LoadNewExtensions();
            else
                LoadOldExtensions();
        }

        public static ProjectPartCollection GetAllCurrentPrjParts()
        {
            PlantProject plantPrj = PlantInstance.PlantApplication.CurrentProject;
            // Null when no project is open.
            return (plantPrj == null) ? null : plantPrj.ProjectParts;
        }

        /// <summary>
        /// get project part name of a given project object
        /// </summary>
        public static string GetPrjPartName(Project prj)
        {
            // Returns an empty string when the project or its owning plant project is null.
            if (prj == null) return string.Empty;
            PlantProject plantPrj = prj.OwnerPlantProject;
            if (plantPrj == null) return string.Empty;
            return plantPrj.ProjectParts.ProjectPartName(prj);
        }

        public static Project GetProjectPartByName(string sPartName)
        {
            PlantProject plantPrj = PlantInstance.PlantApplication.CurrentProject;
            if (plantPrj == null) return null;
            // Unknown names give null instead of indexing the collection.
            if (!plantPrj.ProjectParts.Contains(sPartName)) return null;
            return plantPrj.ProjectParts[sPartName];
        }

        public static string GetPrjPartDisplayName(Project prj)
        {
            // Returns the same value as GetPrjPartName.
            return GetPrjPartName(prj);
        }

        #region Mapping Help Functions
        public static string GetXDbRefDefFilePath(Project prj)
        {
            if (prj == null) return string.Empty;
            // Example: a part named "PnId" in project directory D gives D\PnId.edf, because
            // ChangeExtension appends the extension to a name that has none.
            return Path.Combine(prj.ProjectDirectory, Path.ChangeExtension(GetPrjPartName(prj), ".edf"));
        }

        public static string GetXDbUseStatusFilePath(Project prj)
        {
            if (prj == null) return string.Empty;
            if (HostApplicationServices.Current == null) return string.Empty;
            // The file goes under the roamable root in Support\PnPProjects\<project name>, and
            // that folder is created if missing. Example: part "Piping" gives
            // XDbMappingUseStatusPiping.xml. An empty string comes back if host services are
            // missing or folder creation throws.
            string projName = prj.OwnerPlantProject.Name;

            string prjPartName = GetPrjPartName(prj);
            string projConfigFilePath = Path.Combine(HostApplicationServices.Current.RoamableRootFolder, @"Support\PnPProjects");
            projConfigFilePath = Path.Combine(projConfigFilePath, projName);
            if (!Directory.Exists(projConfigFilePath))
            {
                try
                {
                    Directory.CreateDirectory(projConfigFilePath);
                }
                catch (System.Exception)
                {
                    return string.Empty;
                }
            }
            return Path.Combine(projConfigFilePath, string.Format("XDbMappingUseStatus{0}.xml", prjPartName));
        }
        #endregion
    }
}

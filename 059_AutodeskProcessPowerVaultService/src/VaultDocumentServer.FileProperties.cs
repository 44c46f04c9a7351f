/*
 * Builds Vault folder paths from a project's folder tree and counts folder depth. It writes
 * Plant-specific properties onto Vault files, the project anchor and the default file category,
 * and checks the anchor in or undoes its checkout. It also reconciles project counters and
 * drawing-related tables between two projects and looks up folders and files, trying the built
 * file cache before the document service. Property writes run inside a checkout/check-in pair:
 * check out, call UpdateFileProperties, check in, then rebuild the document object from the
 * returned version. Shared state is the cached property definitions (m_plantPartDef,
 * m_plantFileGuid, m_plantSyncGuid, m_anchorTagDef, m_projectDescDef), the lazily resolved
 * m_fileCatId and m_fileCache.
 */
using Autodesk.Connectivity.WebServices;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.ProjectManager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Util;
using System.Linq;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings;
using System.ComponentModel;
using Autodesk.DataManagement.Client.Framework.Vault;
using System.Runtime.InteropServices;
using Autodesk.Connectivity.WebServicesTools;
using File = Autodesk.Connectivity.WebServices.File;

namespace Autodesk.ProcessPower.VaultService
{
    public partial class VaultDocumentServer : DocumentServer, IDisposable
    {
        /// <summary>
        /// Produces ProjectFolderPath, one "/", itemsroot with backslashes turned into slashes,
        /// then "/Name" for each folder from the outermost parent down. Example: ProjectFolderPath
        /// "$/P1", itemsroot "Items\Sub" and folder "B" inside root folder "A" give
        /// "$/P1/Items/Sub/A/B".
        /// </summary>
        internal string MakeFolderPath(PnPProjectFolder folder, string itemsroot)
        {
            Project prj = folder.OwnerProject;
            this.GetProjectFolder(); // ensures the project folder property is set
            StringBuilder sb = new StringBuilder(512);
            sb.Append(this.ProjectFolderPath);
            // The separator is added only when missing, so a ProjectFolderPath ending in "/" does
            // not produce "//".
            if (!this.ProjectFolderPath.EndsWith("/", StringComparison.Ordinal))
            {
                sb.Append("/");
            }
            // No trailing separator is added here because AppendFolderName prefixes every segment
            // it writes with "/".
            sb.Append(itemsroot.Replace("\\", "/"));
            AppendFolderName(prj, folder, sb);

            return sb.ToString();
        }

        /// <summary>
        /// Recurses to the parent before appending this folder's name, so names come out root
        /// first. A null folder ends the recursion. A folder with an empty parent id is treated as
        /// a root and passes null to the next call.
        /// </summary>
        private void AppendFolderName(Project prj, PnPProjectFolder fld, StringBuilder txt)
        {
            if (fld == null)
                return;

            PnPProjectFolder folder = null; // recursive step, folder is the root folder in the project items layout
            string id = fld.Folder;
            if (!string.IsNullOrEmpty(id))
            {
                // Outside debug builds, a parent id that does not resolve to a PnPProjectFolder
                // yields null, and the path then starts at this folder.
                folder = prj.FindProjectItem(id) as PnPProjectFolder;
                System.Diagnostics.Debug.Assert(folder != null);
            }
            else
                folder = null;

            AppendFolderName(prj, folder, txt);
            txt.Append($"/{fld.Name}");
        }

        /// <summary>
        /// Counts parent hops until a folder with an empty parent id is reached. A root folder
        /// gives 0 and a folder inside one root gives 1. If a parent id does not resolve to a
        /// PnPProjectFolder, the loop stops and that hop is still counted.
        /// </summary>
        internal int GetFolderLevel(PnPProjectFolder folder)
        {
            Project prj = folder.OwnerProject;
            int level = 0;
            while (!string.IsNullOrEmpty(folder.Folder))
            {
                level++;
                //Default layout: items have specific parents
                folder = prj.GetProjectItem(folder.Folder) as PnPProjectFolder;
                if (folder == null)
                    break;
            }

            return level;
        }

        /// <summary>
        /// A null folder is ignored. Otherwise the whole folder hierarchy with the VaultDocFolder's
        /// Vault id is deleted on the server without further conditions.
        /// </summary>
        internal void RemoveFolder(DocFolder folder)
        {
            if (folder != null)
            {
                VaultDocFolder vfolder = folder as VaultDocFolder;
                ServiceManager.DocumentService.DeleteFolderHierarchyUnconditional(vfolder.Folder.Id);
            }
        }
        
        /// <summary>
        /// Fetches every FILE property definition from the server on each call, with the call
        /// timed, and returns the first whose display name matches with ordinal, case-insensitive
        /// comparison. Returns null if none match.
        /// </summary>
        private PropDef GetPropertyDefinition(string propname)
        {
            using (Timer t = new Timer($"GetPropertyDefinition ({propname})"))
            {
                PropDefInfo[] propdefs = GetPropertyDefinitionInfo();
                foreach (PropDefInfo pdef in propdefs)
                {
                    if (string.Compare(pdef.PropDef.DispName, propname, StringComparison.OrdinalIgnoreCase) == 0)
                        return pdef.PropDef;
                }
            }
            return null;
        }

        private PropDefInfo[] GetPropertyDefinitionInfo()
        {
            return this.ServiceManager.PropertyService.GetPropertyDefinitionInfosByEntityClassId("FILE", null);
        }
        /// <summary>
        /// Same match as the single-argument overload, but over an array the caller already has, so
        /// several names can be resolved with one server request.
        /// </summary>
        private PropDef GetPropertyDefinition(string propname, PropDefInfo[] propdefs)
        {
            foreach (PropDefInfo pdef in propdefs)
            {
                if (string.Compare(pdef.PropDef.DispName, propname, StringComparison.OrdinalIgnoreCase) == 0)
                    return pdef.PropDef;
            }
            return null;
        }

        private long GetDefaultFileCategory()
        {
            return GetDefaultFileCategory(false);
        }
        /// <summary>
        /// Looks up the FILE category whose display name or system name matches the plant category,
        /// ignoring case culture-invariantly. With bCheckOnly false, a missing category is created
        /// and given a revision scheme. Returns -1 when nothing is found in check-only mode, or
        /// when any step throws; the exception is passed to HandleError first.
        /// </summary>
        private long GetDefaultFileCategory(bool bCheckOnly)
        {
            long ret = -1;
            try
            {
                Cat ourcat = null;
                Cat[] allcats = this.ServiceManager.CategoryService.GetCategoriesByEntityClassId("FILE", true);
                if (allcats != null)
                {
                    foreach (Cat cat in allcats)
                    {
                        if (string.Compare(cat.Name, PlantProjectFileCatName, StringComparison.InvariantCultureIgnoreCase) == 0
                            || string.Compare(cat.SysName, PlantProjectFileCatSysName, StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            ourcat = cat;
                            break;
                        }
                    }
                }
                //If not found, create the category
                if (ourcat == null && !bCheckOnly)
                {
                    int htmlcol = -13265032;
                    ourcat = this.ServiceManager.CategoryService.AddCategory("FILE", PlantProjectFileCatSysName, PlantProjectFileCatName,
                        htmlcol, "Plant Project File", BehaviorAssignmentType.Optional);
                    //also find and associate Std alpha revision schem with the new category
                    RevDefInfo revdefinfo = this.ServiceManager.RevisionService.GetAllRevisionDefinitionInfo();
                    RevDef revdef = null;
                    // The first revision definition is the fallback when none has the system name
                    // "Standard Alphabetic Format". With no definitions at all, revdef stays null
                    // and no scheme is assigned.
                    if (revdefinfo.RevDefArray.Length > 0)
                        revdef = revdefinfo.RevDefArray[0];
                    foreach (RevDef rdef in revdefinfo.RevDefArray)
                    {
                        if (string.Compare(rdef.SysName, "Standard Alphabetic Format", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            revdef = rdef;
                            break;
                        }
                    }
                    if (revdef != null)
                    {
                        // Sets the chosen scheme as the category's Default revision-scheme
                        // behavior and passes AllowNoBehavior.True.
                        this.ServiceManager.CategoryService.UpdateCategoryBehaviorAssignmentTypes(ourcat.Id, "RevisionScheme",
                            AllowNoBehavior.True, new long[] { revdef.Id }, new BehaviorAssignmentType[] { BehaviorAssignmentType.Default }, false);
                    }
                }
                if (ourcat != null)
                    ret = ourcat.Id;
            }
            catch (Exception e)
            {
                HandleError(e);
            }
            return ret;
        }

        /// <summary>
        /// Does nothing and returns docfile unchanged unless a part-name or file-GUID property
        /// definition is present. Otherwise it checks the file out to its resolved local path,
        /// writes the sync id, part name and project-file GUID, and checks it back in. Callers must
        /// use the returned object, which wraps the newly checked-in version.
        /// </summary>
        private VaultDocFile SetPlantFileProperties(PnPProjectFile file, VaultDocFolder folder, VaultDocFile docfile, string syncid, string comments)
        {
            if (m_plantFileGuid != null || m_plantPartDef != null)
            {
                string partName = GetProjectItemPartName(file);

                //Check out
                ByteArray cont = null;
                string localpath = LocalResolvedFilePath(file);
                string dir = Path.GetDirectoryName(localpath);
                CheckoutFile(docfile.File.Id, CheckoutFileOptions.None, System.Environment.MachineName, localpath, comments, false, out cont, LocalResolvedFilePath(file));

                // The sync id is written inside the same checkout and is skipped when no sync-id
                // definition exists.
                SetPlantFileSyncId(docfile.File.MasterId, syncid);

                //set plantfile part name & guids
                List<long> masterids = new List<long>();    // we only have one master id to update property for, hence just one element
                List<PropInstParamArray> propsArray = new List<PropInstParamArray>();
                if (m_plantPartDef != null)
                {
                    masterids.Add(docfile.File.MasterId);
                    PropInstParam plantpartp = new PropInstParam();
                    plantpartp.PropDefId = m_plantPartDef.Id;
                    plantpartp.Val = partName;
                    List<PropInstParam> lpar = new List<PropInstParam>();
                    lpar.Add(plantpartp);
                    PropInstParamArray parray = new PropInstParamArray();
                    parray.Items = lpar.ToArray();
                    propsArray.Add(parray);
                }
                if (m_plantFileGuid != null)
                {
                    masterids.Add(docfile.File.MasterId);
                    PropInstParam plantpartp = new PropInstParam();
                    plantpartp.PropDefId = m_plantFileGuid.Id;
                    plantpartp.Val = file.Guid;
                    List<PropInstParam> lpar = new List<PropInstParam>();
                    lpar.Add(plantpartp);
                    PropInstParamArray parray = new PropInstParamArray();
                    parray.Items = lpar.ToArray();
                    propsArray.Add(parray);
                }
                // UpdateFileProperties pairs each master id with the property array at the same
                // index, so the two arrays must have equal length.
                this.ServiceManager.DocumentService.UpdateFileProperties(masterids.ToArray(), propsArray.ToArray());

                //Check in
                File vfile = CheckinFile(docfile.File.MasterId, comments, false, docfile.File.ModDate,
                    null, null, false, docfile.File.Name, FileClassification.None, false, null, LocalResolvedFilePath(file));
                // The checked-in File is a new version, so it is wrapped again instead of reusing
                // the checked-out docfile.
                docfile = MakeVaultDocFile(vfile);
            }
            return docfile;
        }

        /// <summary>
        /// No-op when there is no sync-id property definition. Otherwise one UpdateFileProperties
        /// call sets that property to syncid on the given master id.
        /// </summary>
        private void SetPlantFileSyncId(long mid, string syncid)
        {
            if (m_plantSyncGuid != null)
            {
                List<long> masterids = new List<long>();    // we only have one master id to update property for, hence just one element
                List<PropInstParamArray> propsArray = new List<PropInstParamArray>();
                masterids.Add(mid);
                PropInstParam plantpartp = new PropInstParam();
                plantpartp.PropDefId = m_plantSyncGuid.Id;
                plantpartp.Val = syncid;
                List<PropInstParam> lpar = new List<PropInstParam>();
                lpar.Add(plantpartp);
                PropInstParamArray parray = new PropInstParamArray();
                parray.Items = lpar.ToArray();
                propsArray.Add(parray);
                this.ServiceManager.DocumentService.UpdateFileProperties(masterids.ToArray(), propsArray.ToArray());
            }
        }

        private void SetPlantFileSyncId(VaultDocFile docfile, string syncid)
        {
            SetPlantFileSyncId(docfile.File.MasterId, syncid);
        }

        /// <summary>
        /// Returns anchordoc unchanged when neither the anchor tag nor the project description
        /// definition exists. Otherwise it checks the anchor out to localpath, sets the description
        /// and the "PlantProject" tag, checks it in, and returns a wrapper for the new version.
        /// </summary>
        private DocFile SetAnchorProperties(DocFolder folder, DocFile anchordoc, string localpath, string desc)
        {
            if (m_anchorTagDef == null && m_projectDescDef == null)
                return anchordoc;

            VaultDocFile doc = anchordoc as VaultDocFile;
            ByteArray cont = new ByteArray();
            CheckoutFile(doc.File.Id, CheckoutFileOptions.None, System.Environment.MachineName, localpath,
                string.Empty, false, out cont, null);

            UpdateAnchorProperties(doc.File.MasterId, desc, true);

            //Check in
            File vfile = CheckinFile(doc.File.MasterId, string.Empty, false, doc.File.ModDate,
                null, null, false, doc.File.Name, FileClassification.None, true, null, null);

            return MakeVaultDocFile(vfile);
        }

        /// <summary>
        /// Builds parallel master-id and property arrays, as in SetPlantFileProperties. A null desc
        /// skips the description, and bSetTag false skips the tag; CheckInProjectAnchor uses this
        /// to refresh only the description. If both are skipped, the update is sent with empty
        /// arrays.
        /// </summary>
        private void UpdateAnchorProperties(long masterId, string desc, bool bSetTag)
        {
            List<long> masterids = new List<long>();    // we only have one master id for which we change properties, hence just one element
            List<PropInstParamArray> propsArray = new List<PropInstParamArray>();
            if (desc != null && this.m_projectDescDef != null)
            {
                masterids.Add(masterId);
                PropInstParam propertyadder2 = new PropInstParam();
                propertyadder2.PropDefId = this.m_projectDescDef.Id;
                propertyadder2.Val = desc;
                List<PropInstParam> linst = new List<PropInstParam>();
                linst.Add(propertyadder2);
                PropInstParamArray parray = new PropInstParamArray();
                parray.Items = linst.ToArray();
                propsArray.Add(parray);
            }
            if (bSetTag && this.m_anchorTagDef != null)
            {
                masterids.Add(masterId);
                PropInstParam propertyadder = new PropInstParam();
                propertyadder.PropDefId = this.m_anchorTagDef.Id;
                propertyadder.Val = "PlantProject";
                List<PropInstParam> lpar = new List<PropInstParam>();
                lpar.Add(propertyadder);
                PropInstParamArray parray = new PropInstParamArray();
                parray.Items = lpar.ToArray();
                propsArray.Add(parray);
            }
            this.ServiceManager.DocumentService.UpdateFileProperties(masterids.ToArray(), propsArray.ToArray());
        }

        /// <summary>
        /// A value of -1 in m_fileCatId means the category has not been resolved yet. It is looked
        /// up or created once and cached. A failed lookup also returns -1, so the next call tries
        /// again. Only a positive id is applied. The original vfile is returned when the server
        /// gives back no files.
        /// </summary>
        private File UpdateDefaultFileCategory(File vfile, string comments)
        {
            if (this.m_fileCatId == -1)
                this.m_fileCatId = GetDefaultFileCategory();

            if (this.m_fileCatId > 0)
            {
                File[] vfiles = this.ServiceManager.DocumentServiceExtensions.UpdateFileCategories(new long[] { vfile.MasterId },
                                            new long[] { this.m_fileCatId }, comments);
                if (vfiles != null && vfiles.Length > 0)
                    vfile = vfiles[0];
            }

            return vfile;
        }

        /// <summary>
        /// Throws ANCHORNOTCHECKEDIN when the anchor has no Vault file. Otherwise it writes the
        /// current time into the local anchor, uploads those bytes with the refreshed description,
        /// and records the id of the checked-in version on the plant project.
        /// </summary>
        private void CheckInProjectAnchor(PlantProject prj, bool bKeepCheckedOut, string comments)
        {
            string localpath = System.IO.Path.Combine(prj.ProjectFolderPath, MetadataAnchor);
            WebServiceManager wsmgr = this.ServiceManager;
            VaultDocFile doc = GetDocFile(MetadataAnchor) as VaultDocFile;
            if (doc == null)
                throw new DocumentServiceException(ErrorCode.ANCHORNOTCHECKEDIN, null);
            using (new ExpireCache(this))
            {
                //write time stamp down to file
                System.IO.File.WriteAllText(localpath, DateTime.Now.ToString());
                // The date is read back from the file system after the write, so the check-in date
                // matches the local file's actual timestamp.
                var dt = System.IO.File.GetLastWriteTime(localpath);

                ByteArray cont = new ByteArray();
                cont.Bytes = ReadAllBytes(localpath);

                UpdateAnchorProperties(doc.File.MasterId, prj.Description, false);
                //checkin                
                File vfile = CheckinFile(doc.File.MasterId, comments, bKeepCheckedOut,
                    dt, null, null, false, null, FileClassification.None, true, cont, null);

                //If check out remains we get the oldversion, else we have the oldest version number
                long vfileid = -1;
                // When the file stays checked out, VerNum differs from MaxCkInVerNum, so the last
                // checked-in version is fetched by number. If that lookup returns null, -1 is
                // passed to SetAnchorVariableForPlantProject.
                if (vfile.MaxCkInVerNum != vfile.VerNum)
                {
                    File oldvfile = this.ServiceManager.DocumentService.GetFileByVersion(vfile.MasterId, vfile.MaxCkInVerNum);
                    if (oldvfile != null)
                        vfileid = oldvfile.Id;
                }
                else
                    vfileid = vfile.Id;
                SetAnchorVariableForPlantProject(prj, vfileid);
            }
        }

        /// <summary>
        /// Throws ANCHORNOTCHECKEDIN when the anchor is not in Vault. Otherwise it undoes the
        /// checkout and overwrites the local anchor with the content returned by the server.
        /// </summary>
        private void UndoCheckOutProjectAnchor(PlantProject prj)
        {
            string localpath = System.IO.Path.Combine(prj.ProjectFolderPath, MetadataAnchor);
            WebServiceManager wsmgr = this.ServiceManager;
            VaultDocFile doc = GetDocFile(MetadataAnchor) as VaultDocFile;
            if (doc == null)
                throw new DocumentServiceException(ErrorCode.ANCHORNOTCHECKEDIN, null);
            ByteArray cont;
            File vfile = UndoCheckoutFile(doc.File.MasterId, true, out cont, null);

            WriteBytesToFile(localpath, cont);
            // Forces the local write time to the server version's ModDate, so the local timestamp
            // matches the restored content instead of the time of this write.
            SetLastWriteTimeForced(localpath, vfile.ModDate);
        }

        /// <summary>
        /// A folder counts as a project folder when its category name is "PlantProject", or when
        /// the category fetched by id has that name or the plant project-folder system name.
        /// Comparisons ignore case. The local name is checked first, so the server call is made
        /// only when it does not match. A category that is not a FolderCat gives false.
        /// </summary>
        private bool IsProjectFolder(Folder folder)
        {
            FolderCat fcat = folder.Cat as FolderCat;
            if (fcat == null)
                return false;
            if (string.Compare(fcat.CatName, "PlantProject", StringComparison.OrdinalIgnoreCase) == 0)
                return true;
            Cat cat = ServiceManager.CategoryService.GetCategoryById(fcat.CatId);
            if (cat != null)
            {
                if (string.Compare(cat.Name, "PlantProject", StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
                if(string.Compare(cat.SysName,PlantProjectFolderCatSysName, StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// With a null dictionary the name is returned as is. Otherwise the counter is appended to
        /// the current name, not the base, so suffixes accumulate. Example: with "a" and "a1"
        /// taken, "a" becomes "a1", then "a12", which is returned if free. The result is not added
        /// to fnames.
        /// </summary>
        private string EnsureUnique(string newfilename, Dictionary<string, int> fnames)
        {
            if (fnames == null)
                return newfilename;
            int count = 1;
            while (fnames.ContainsKey(newfilename))
            {
                newfilename = string.Format("{0}{1}", newfilename, count++);
            }
            return newfilename;
        }

        /// <summary>
        /// Takes the plant project and part name from the source project, or from the target when
        /// the source has no owning plant project. It then reconciles counters and drawing-table
        /// data in that order.
        /// </summary>
        private void SyncFileRelatedData(Project src, Project tgt)
        {
            PlantProject prj = src.OwnerPlantProject;
            string partName = null;
            if (prj != null)
                partName = prj.ProjectPartName(src);
            else
            {
                prj = tgt.OwnerPlantProject;
                if (prj != null)
                    partName = prj.ProjectPartName(tgt);
            }

            NotifyDocOperationProgessCustom(LocalResources.IDS_PROGRESS_UPDATING_PROJECT_COUNTERS);
            SyncProjectCounters(prj, partName);
            SyncProjectDrawingTableRelatedData(src, tgt);
        }

        /// <summary>
        /// Runs only when the source lists tables to sync and a part name is found, taken from the
        /// target first and then the source; the part name serves only as this gate. Tables present
        /// in both databases are synchronized with the target database as server provider and the
        /// source as client. Any exception is swallowed.
        /// </summary>
        private void SyncProjectDrawingTableRelatedData(Project from, Project to)
        {
            if (from.TablesForSyncFile == null || from.TablesForSyncFile.Length == 0)
                return;
            string partname = null;
            if (to.OwnerPlantProject != null)
                partname = to.PartName;
            if (string.IsNullOrEmpty(partname) && from.OwnerPlantProject != null)
                partname = from.PartName;
            if (string.IsNullOrEmpty(partname))
                return;
            try
            {
                //Let us merge the tables related to the job file
                PnPDatabase db1 = to.DataLinksManager.GetPnPDatabase();
                PnPDatabase db2 = from.DataLinksManager.GetPnPDatabase();

                PnPSyncProviderTable tableprovider1 = new PnPSyncProviderTable(db1, null);
                PnPSyncProviderTable tableprovider2 = new PnPSyncProviderTable(db2, null);
                PnPSyncConfigurationTable cfgtable = new PnPSyncConfigurationTable();
                foreach (string tblname in from.TablesForSyncFile)
                {
                    if (db1.Tables.Contains(tblname) && db2.Tables.Contains(tblname))
                    {
                        cfgtable.Tables.Add(new PnPSyncTable(tblname));
                    }
                }
                // Direction and conflict mode passed to the agent must match those given to the
                // conflict resolver, which is built with the same two values.
                PnPSyncAgentTable sync = new PnPSyncAgentTable(PnPSyncDirection.FROM_SERVER, PnPSyncConflictResolution.RESOLVED_WITHIN_CONTENT_ORDER);
                sync.ClientProvider = tableprovider2;
                sync.ServerProvider = tableprovider1;
                sync.Configuration = cfgtable;
                sync.ConflictResolver = new RelatedDrawingDataConflictResolver(PnPSyncDirection.FROM_SERVER, PnPSyncConflictResolution.RESOLVED_WITHIN_CONTENT_ORDER);
                sync.Synchronize();
                var conflicts = sync.Conflicts;
                PnPRowIdArray ucr = new PnPRowIdArray();
                // Rows here are taken from the target's own table list, which can differ from the
                // source list used for the configuration. Row ids of live and deleted rows are
                // gathered only to decide whether there is anything to accept.
                foreach (string tblname in to.TablesForSyncFile)
                {
                    if (db1.Tables.Contains(tblname))
                    {
                        PnPTable newtbl = db1.Tables[tblname];
                        foreach (PnPRow row in newtbl.Rows)
                        {
                            ucr.AddLast(row.RowId);
                        }
                        foreach (int rid in newtbl.SelectDeletedRowIds())
                            ucr.AddLast(rid);
                    }
                }
                // Changes are accepted on the target database only, and only when the listed
                // tables have any live or deleted rows.
                if (ucr.Count > 0)
                    db1.AcceptChanges();
            }
            catch (Exception)
            {
                //Just to be sure; if we fail we fail -that's it.
            }
        }

        //This method copes with counter updates when a file is being uploaded
        // -if current counters are smaller than those in the file, the file counters are updated and file checked back in with new content.
        // -if current counters are larger than the file counters, the in-memory counters are updated and dirty flag set to true.
        private void SyncProjectCounters(PlantProject plantprj, string name)
        {
            // Example: file number_log 162 against in-memory 170 puts number_log=170 into
            // fileupdates. File number_error 207 against in-memory 200 puts number_error=207 into
            // serverupdates, which is applied to prj and saved. Keys present on only one side are
            // ignored. Any exception, including a null plant project, ends the method silently.
            try
            {
                Project prj = plantprj.ProjectParts[name];
                string fpath = prj.ProjectXmlFile;
                string fname = System.IO.Path.GetFileName(fpath);
                
                //If no changes have been made, let's return quickly
                VaultDocFile doc = GetDocFile(fname) as VaultDocFile;
                // When the local project XML already matches the Vault file, there is nothing to
                // reconcile and no download is made.
                if (IsLocalFileTheSame(doc, fpath))
                    return;

                //Download file content.
                ByteArray ba = new ByteArray();
                DownloadFile(doc.File, out ba, fpath);
                XmlDocument xdoc = new XmlDocument();
                using (MemoryStream ms = new MemoryStream(ba.Bytes))
                {
                    xdoc.Load(ms);
                }
                
                Dictionary<string, int> filevals = GetProjectAutogenProperties(xdoc);
                Dictionary<string, int> counterVals = GetProjectAutogenProperties(prj);
                // Both update maps ignore key case, matching the dictionaries returned by
                // GetProjectAutogenProperties.
                Dictionary<string, int> fileupdates = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                Dictionary<string, int> serverupdates = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

                foreach (var pv in filevals)
                {
                    if (counterVals.ContainsKey(pv.Key))
                    {
                        int value = counterVals[pv.Key];
                        if (pv.Value > value)
                            serverupdates[pv.Key] = pv.Value;
                        else if (pv.Value < value)
                            fileupdates[pv.Key] = value;
                    }
                }

                if (serverupdates.Count > 0)
                {
                    SetProjectAutogenProperties(prj, serverupdates);
                    prj.Save();
                }

                if (fileupdates.Count > 0)
                {
                    // Only the larger in-memory values are written into the downloaded XML. The
                    // updated bytes are then uploaded through a checkout/check-in pair.
                    SetProjectAutogenProperties(xdoc, fileupdates);
                    //Open a memory stream, save the doc to it
                    using (MemoryStream mstream = new MemoryStream(32000))
                    {
                        xdoc.Save(mstream);
                        mstream.Position = 0;
                        // MemoryStream.ToArray still returns the buffer after Close, so closing
                        // before copying the bytes does not lose them.
                        mstream.Close();
                        byte[] bytes = mstream.ToArray();
                        ByteArray bytearr = new ByteArray();
                        this.GetProjectFolder();
                        // The checkout only reserves the file. The content it returns is
                        // discarded, because bytearr is replaced by the edited XML before
                        // check-in.
                        CheckoutFile(doc.File.Id, CheckoutFileOptions.None, Environment.MachineName, fpath, "Updating project counters", false, out bytearr, null);

                        //check it back in
                        bytearr = new ByteArray();
                        bytearr.Bytes = bytes;
                        // The check-in date is taken from the local file's write time, while the
                        // uploaded content is the edited in-memory XML.
                        CheckinFile(doc.File.MasterId, "Updating project counters", false, System.IO.File.GetLastWriteTime(fpath), null, null, false, doc.File.Name, FileClassification.None, false, bytearr, fpath);
                    }
                }
            }
            catch (Exception)
            {
                //Silently we fail.
            }

        }

        //ProjectAutogen -element
        //<ProjectAutogen>
        //    <AutogenItem key = "number_error" lastUsedValue="207"/>
        //    <AutogenItem key = "number_log" lastUsedValue="162" />
        //    <AutogenItem key = "number_report" lastUsedValue="56" />
        //  </ProjectAutogen>

        private static Dictionary<string, int> GetProjectAutogenProperties(XmlDocument doc)
        {
            // Reads the first ProjectAutogen element anywhere in the document into a
            // case-insensitive key to lastUsedValue map, for example number_error to 207. An
            // unparsable value becomes 0, and a repeated key keeps its last value. If anything
            // throws, the entries read so far are returned.
            Dictionary<string, int> vals = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

            try
            {
                XmlNode nd = doc.DocumentElement.SelectSingleNode("//ProjectAutogen");
                if (nd != null)
                {
                    XmlNodeList lst = nd.SelectNodes("AutogenItem");
                    foreach (XmlNode xnode in lst)
                    {
                        string key = PnPProjectUtils.GetXmlAttributeValue(xnode, "key");
                        int value = 0;
                        int.TryParse(PnPProjectUtils.GetXmlAttributeValue(xnode, "lastUsedValue"), out value);
                        vals[key] = value;
                    }
                }
            }
            catch (Exception)
            {
                //Silent
            }

            return vals;
        }

        private static void SetProjectAutogenProperties(XmlDocument doc, Dictionary<string, int> vals)
        {
            // Only AutogenItem elements that already exist are updated; keys with no matching
            // element are skipped and no elements are created. The XPath key match is
            // case-sensitive. In SyncProjectCounters the keys come from the file itself, so they
            // match the stored spelling.
            XmlElement nd = (XmlElement)doc.DocumentElement.SelectSingleNode("//ProjectAutogen");
            if (nd == null)
                return;
            foreach (var kvp in vals)
            {
                string expr = $"AutogenItem[@key=\"{kvp.Key}\"]";
                XmlElement lnd = (XmlElement)nd.SelectSingleNode(expr);
                if (lnd != null)
                {
                    PnPProjectUtils.SetXmlAttributeValue(doc, lnd, "lastUsedValue", kvp.Value.ToString());
                }
            }
        }

        /// <summary>
        /// Id -1 returns a dummy folder without any lookup. The cache is consulted only once it is
        /// built, and the server is queried only on a cache miss. Server errors are swallowed and
        /// give null.
        /// </summary>
        private Folder GetFolderById(long fid)
        {
            //Dummy item?
            if (fid == -1)
                return MakeDummyFolder();
            using (Timer t = new Timer($"GetFolderById ({fid})"))
            {
                Folder folder = null;
                if(m_fileCache != null && m_fileCache.Built)
                {
                    folder = m_fileCache.GetFolderById(fid);
                }

                if(folder == null)
                {
                    try
                    {
                        folder = this.ServiceManager.DocumentService.GetFolderById(fid);
                    }
                    catch { }
                }
                return folder;
            }
        }

        /// <summary>
        /// Same cache-then-server order as GetFolderById. A path that is not found, or any server
        /// error, gives null.
        /// </summary>
        private Folder GetFolderByPath(string fpath)
        {
            using (Timer t = new Timer($"GetFolderByPath ({fpath})"))
            {
                Folder folder = null;
                if (m_fileCache != null && m_fileCache.Built)
                {
                    folder = m_fileCache.GetFolderByPath(fpath);
                }

                if (folder == null)
                {
                    try
                    {
                        folder = this.ServiceManager.DocumentService.GetFolderByPath(fpath);
                    }
                    catch { }
                }
                return folder;
            }
        }

        /// <summary>
        /// Unlike the folder lookups, errors from the server call are not caught here and reach the
        /// caller.
        /// </summary>
        private File GetFileById(long fid)
        {
            using (Timer t = new Timer($"GetFileById({fid})"))
            {
                File file = null;
                if (m_fileCache != null && m_fileCache.Built)
                {
                    file = m_fileCache.GetFileById(fid);
                }

                if (file == null)
                {
                    file = this.ServiceManager.DocumentService.GetFileById(fid);
                }
                return file;
            }
        }

        /// <summary>
        /// Wraps GetFileById so that any exception from the cache or the server becomes a null
        /// result.
        /// </summary>
        private File TryGetFileById(long fid)
        {
            try
            {
                return GetFileById(fid);
            }
            catch
            {
            }

            return null;
        }
    }

}

/*
 * Browses Vault folders and adds files and plant project items to Vault for this document server.
 * The browse methods check the login and browse permission, then wrap Vault Folder and File
 * objects in VaultDocFolder and VaultDocFile. The project-folder lookup reads a Vault id cached in
 * the item's Data Links row and rewrites the row when the cloak state or the resolved folder
 * changes. The AddFile overloads lead into one method that reads local bytes, uploads them,
 * applies the default category and copies the server dates back onto the local file.
 * AddProjectItem dispatches by item type. For drawings it merges into the master project, checks
 * in a saved temporary copy, adds a hidden relation file and writes ids into the master and local
 * rows, undoing the upload and master changes on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Web;
using System.Xml.Serialization;
using System.Threading;

using Autodesk.Connectivity.WebServicesTools;
using Autodesk.Connectivity.WebServices;
using Autodesk.ProcessPower.PnPActiveDataBase;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Models;
using Autodesk.ProcessPower.PnPObjects;
using Autodesk.ProcessPower.Engine;
using Autodesk.ProcessPower.PnPLogger;
using Autodesk.ProcessPower.PnPLogger.Code;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.ProjectS3D;

using Autodesk.AutoCAD;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.FileTransfer;
using V = global::Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using File = Autodesk.Connectivity.WebServices.File;
using Exception = System.Exception;

namespace Autodesk.ProcessPower.VaultService
{
    public partial class VaultDocumentServer : Autodesk.ProcessPower.ProjectManager.DocumentServer, IDisposable
    {
        /// <summary>
        /// Returns null when folder is null or its row holds no positive Vault id (the default read
        /// is -1). Errors inside the try go to HandleError, and null is returned if that call
        /// returns.
        /// </summary>
        public override DocFolder GetDocFolder(PnPProjectFolder folder)
        {
            // The connection is checked before permissions, so a disconnected server reports
            // not-connected rather than a permission error.
            if (m_login == null)
            {
                throw new DocumentServiceException(ErrorCode.DocSvcNotConnected, null);
            }

            ThrowIfNoPermissions(PermissionsToBrowse);

            DocFolder folderReturn = null;

            try
            {
                if (folder != null)
                {
                    using (new Timer(string.Format("GetDocFolder ({0})", folder.Name)))
                    {
                        // The Vault file Id is cached at row the Data Links master data base.
                        PnPRow row = this.GetProjectItemRow(folder, this.GetProjectItemPartName(folder), false);
                        // -1 means no id is cached; only values greater than 0 trigger a Vault
                        // lookup.
                        long fileId = this.GetLongPropertyFromRow(row, VaultFileId, -1);
                        bool cloaked = this.GetBoolPropertyFromRow(row, VaultCloaked, false);
                        bool folderCloakChanged = false;

                        if (fileId > 0)
                        {
                            Folder cachedVaultFolder = null;

                            // Check if the file id  cached is valid. If not then the folder might have been "moved". Try get it by path.
                            try
                            {
                                // If the lookup by id throws, the code falls back to a path lookup
                                // using the item's RelativeFolderPath under the project folder.
                                cachedVaultFolder = this.GetFolderById(fileId);
                            }
                            catch
                            {
                                VaultDocFolder parentFolder = this.GetDocFolder(folder.RelativeFolderPath) as VaultDocFolder;

                                if (parentFolder != null)
                                {
                                    cachedVaultFolder = parentFolder.Folder;
                                    // Forces the row rewrite below, so the id found by path
                                    // replaces the stale cached id even when the cloak flag is
                                    // unchanged.
                                    folderCloakChanged = true;
                                }
                            }

                            if (cachedVaultFolder != null)
                            {
                                folderReturn = this.MakeVaultDocFolder(cachedVaultFolder);

                                // The row is rewritten with the Vault folder's current Id and
                                // Cloaked flag, keeping the row's own Timestamp. This happens when
                                // the cached cloak flag differs or the folder had to be found by
                                // path.
                                if (cloaked != cachedVaultFolder.Cloaked || folderCloakChanged)
                                {
                                    this.SetFileIdsForProjectItemRow(row, null, cachedVaultFolder.Id, null, CheckOutState.Undefined, cachedVaultFolder.Cloaked, row.Timestamp, true);
                                }
                            }
                            else
                            { 
                                // Reached when an id was cached but neither the id nor the path
                                // lookup found a folder. It is thrown inside the try, so it passes
                                // through HandleError.
                                throw new DocumentServiceException(ErrorCode.DocSvcFolderNotFound, new Exception(folder.Name));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }

            return folderReturn;
        }

        /// <summary>
        /// Joins the project folder's FullName and the relative path with backslashes turned into
        /// slashes. For example, home "$/Proj" and "Sub\\Dwg" give "$/Proj/Sub/Dwg".
        /// </summary>
        public override DocFolder GetDocFolder(string folderpath)
        {
            if (m_login == null)
            {
                throw new DocumentServiceException(ErrorCode.DocSvcNotConnected, null);
            }

            if (folderpath == null)
            {
                throw new ArgumentNullException("folder path");
            }

            ThrowIfNoPermissions(PermissionsToBrowse);

            // Without a Vault project folder there is no base path, so null is returned instead of
            // throwing.
            VaultDocFolder home = GetProjectFolder() as VaultDocFolder;
            if (home == null)
                return null;
            string homePath = home.Folder.FullName;

            string path = string.Format("{0}/{1}", homePath, folderpath.Replace('\\', '/'));
            Folder folder = null;
            // Lookup exceptions are swallowed, so a path that does not exist yields null rather
            // than an error.
            try
            {
                folder = GetFolderByPath(path);
            }
            catch { }

            if (folder != null)
                return this.MakeVaultDocFolder(folder);
            else
                return null;
        }

        /// <summary>
        /// Climbs one level using the Vault folder's ParId. A non-positive parent id (the root) or
        /// a failed lookup returns null.
        /// </summary>
        public override DocFolder GetParentDocFolder(DocFolder folder)
        {
            if (folder == null)
                throw new ArgumentNullException("folder");

            if (m_login == null)
            {
                throw new DocumentServiceException(ErrorCode.DocSvcNotConnected, null);
            }

            VaultDocFolder folderv = folder as VaultDocFolder;
            // Folders not backed by Vault have no parent id to follow, so null is returned.
            if (folderv == null)
            {
                return null;
            }

            long parentId = folderv.Folder.ParId;

            if (parentId <= 0)
                return null;

            Folder treeFolder = null;
            try
            {
                treeFolder = GetFolderById(parentId);
            }
            catch { }

            if (treeFolder == null)
                return null;

            return this.MakeVaultDocFolder(treeFolder);
        }

        /// <summary>
        /// Loads the Vault folder named by the file's FolderId. Any failure, including a file that
        /// is not a VaultDocFile, goes to HandleError, and null is returned if that call returns.
        /// </summary>
        public override DocFolder GetFileDocFolder(DocFile file)
        {
            if (m_login == null)
            {
                throw new DocumentServiceException(ErrorCode.DocSvcNotConnected, null);
            }

            VaultDocFolder folder = null;

            try
            {
                VaultDocFile vaultFile = file as VaultDocFile;
                folder = this.MakeVaultDocFolder(GetFolderById(vaultFile.File.FolderId));
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }

            return folder;
        }

        /// <summary>
        /// Lists only files (the latest version of each) directly in the folder; subfolders come
        /// from GetDocFolders. A null reply becomes an empty array.
        /// </summary>
        public override DocItem[] GetDocItems(DocFolder parent)
        {
            if (m_login == null)
            {
                throw new DocumentServiceException(ErrorCode.DocSvcNotConnected, null);
            }

            ThrowIfNoPermissions(PermissionsToBrowse);

            VaultDocFolder f = parent as VaultDocFolder;
            if (f == null)
            {
                throw new DocumentServiceException(ErrorCode.DocSvcInvalidFolder, null);
            }

            // One call fetches every file; each is wrapped in order, so items[i] matches files[i].
            File[] files = this.m_serviceManager.DocumentService.GetLatestFilesByFolderId(f.Folder.Id, false);

            if (files != null)
            {
                DocItem[] items = new DocItem[files.Length];

                for (int i = 0; i < files.Length; i++)
                {
                    File file = files[i];
                    items[i] = this.MakeVaultDocFile(file);
                }

                return items;
            }

            return new DocItem[0];
        }

        /// <summary>
        /// Returns the direct child folders of parent. A null Vault entry leaves a null at the same
        /// index, and a null reply becomes an empty array.
        /// </summary>
        public override DocFolder[] GetDocFolders(DocFolder parent)
        {
            if (m_login == null)
            {
                throw new DocumentServiceException(ErrorCode.DocSvcNotConnected, null);
            }

            ThrowIfNoPermissions(PermissionsToBrowse);

            VaultDocFolder f = parent as VaultDocFolder;
            if (f == null)
            {
                throw new DocumentServiceException(ErrorCode.DocSvcInvalidFolder, null);
            }

            Folder[] folders = m_serviceManager.DocumentService.GetFoldersByParentId(f.Folder.Id, false);

            if (folders != null)
            {
                DocFolder[] newFolders = new DocFolder[folders.Length];

                for (int i = 0; i < folders.Length; i++)
                {
                    Folder folder = folders[i];

                    if (folder != null)
                    {
                        newFolders[i] = this.MakeVaultDocFolder(folder);
                    }
                }

                return newFolders;
            }

            return new DocFolder[0];
        }

        /// <summary>
        /// Only this public entry checks the check-in/add permission. It then delegates with no
        /// associations, no classification and a visible file.
        /// </summary>
        public override DocFile AddFile(DocFolder folder, string docname, string docpath, string comments)
        {
            ThrowIfNoPermissions(PermissionsToCheckOutCheckInAddFileFolder);

            return AddFile(folder, docname, docpath, null, comments, false);
        }

        /// <summary>
        /// The server path is the folder's Path plus the local file name. For example, folder
        /// "$/Proj/Docs" and "C:\\tmp\\a.pdf" give "$/Proj/Docs/a.pdf". An existing file at that
        /// path gets a new version through UpdateFile; otherwise the file is added.
        /// </summary>
        public override void AddNonProjectFile(DocFolder folder, string filename, string comments)
        {
            // Add the new file
            string docname = System.IO.Path.GetFileName(filename);
            string docpath = string.Format("{0}/{1}", folder.Path, docname);
            DocFile existingFile = this.GetDocFileByServerPath(docpath);
            
            if (existingFile == null)
            {
                AddFile(folder, docname, filename, comments);
            }
            else
            {
                UpdateFile(folder, existingFile, filename, comments, FileClassification.None, false, true);
            }
        }

        /// <summary>
        /// Internal overloads fill defaults step by step (no associations, FileClassification.None,
        /// no modification date) and skip the permission check done by the public AddFile.
        /// </summary>
        internal DocFile AddFile(DocFolder folder, string docname, string docpath, string comments, bool bHidden)
        {
            return AddFile(folder, docname, docpath, null, comments, bHidden);
        }

        internal DocFile AddFile(DocFolder folder, string docname, string docpath, FileAssocParam[] assocs, string comments, bool bHidden)
        {
            return AddFile(folder, docname, docpath, assocs, comments, bHidden, FileClassification.None);
        }

        internal DocFile AddFile(DocFolder folder, string docname, string docpath, FileAssocParam[] assocs, string comments, bool bHidden, FileClassification fclass)
        {
            return AddFile(folder, docname, docpath, assocs, comments, bHidden, fclass, null);
        }

        /// <summary>
        /// Uploads one file into a Vault folder and returns it wrapped. A null folder or name
        /// throws NullReferenceException; a non-Vault folder throws DocSvcInvalidFolder.
        /// </summary>
        internal DocFile AddFile(DocFolder folder, string docname, string docpath, FileAssocParam[] assocs, string comments, bool bHidden, FileClassification fclass, DateTime? moddate)
        {
            if (folder == null || docname == null)
            {
                throw new NullReferenceException("VaultDocumentServer::AddFile");
            }

            VaultDocFolder f = folder as VaultDocFolder;
            if (f == null)
            {
                throw new DocumentServiceException(ErrorCode.DocSvcInvalidFolder, null);
            }

            ByteArray fileData = new ByteArray();
            // Local current time, used as the upload date when no local path is given.
            DateTime dtLastWrite = System.DateTime.Now;

            if (!string.IsNullOrEmpty(docpath))
            {
                try
                {
                    // Any read failure is wrapped as DocSvcInvalidFile and thrown directly,
                    // outside the HandleError block below.
                    fileData.Bytes = ReadAllBytes(docpath);

                    // A supplied moddate overrides the file's own last write time;
                    // AddProjectDrawing passes one for read-only drawings.
                    if (!moddate.HasValue)
                    {
                        dtLastWrite = System.IO.File.GetLastWriteTime(docpath);
                    }
                    else
                    {
                        dtLastWrite = moddate.Value;
                    }
                }
                catch (Exception ex)
                {
                    DocumentServiceException de = new DocumentServiceException(ErrorCode.DocSvcInvalidFile, ex);

                    throw de;
                }
            }
            else
            {
                // With no local path, an empty file is uploaded, dated with dtLastWrite from
                // above.
                fileData.Bytes = new byte[0];
                moddate = DateTime.UtcNow;
            }

            try
            {
                // The upload itself: folder id, name, comment, date, associations, classification,
                // hidden flag and bytes.
                File vaultFile = AddFile(f.Folder.Id, docname, comments, dtLastWrite, assocs, null, fclass, bHidden, fileData, docpath);

                // The file is added but the category is None. Need to really update the file
                vaultFile = this.UpdateDefaultFileCategory(vaultFile, comments);

                // Writable local files get the server's ModDate and CreateDate as their write and
                // creation times; read-only files keep their dates.
                if (!IsFileReadOnly(docpath))
                {
                    SetLastWriteTimeForced(docpath, vaultFile.ModDate);
                    SetFileCreationTimeForced(docpath, vaultFile.CreateDate);
                }

                NotifyDocOperationProgessAdded(docname);

                return this.MakeVaultDocFile(vaultFile);
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }

            // Reached only when HandleError returns instead of throwing.
            return null;
        }

        /// <summary>
        /// Holds a transaction lock on the owner plant project for this project part during the
        /// whole add. It uses the path that syncs the master database and checks folders.
        /// </summary>
        public override DocItem AddProjectItem(
            PnPProjectItem projectItem, 
            string comments, 
            bool bKeepCheckedOut, 
            SyncHandler syncHandler, 
            List<ProjectFileAssociation> assoc, 
            out PnPSyncConflicts conflicts)
        {
            using (new TransactionLock(projectItem.OwnerProject?.OwnerPlantProject, this, projectItem.OwnerProject.PartName, "AddProjectItem"))
            {
                DocItem item = this.AddProjectItem(projectItem, comments, bKeepCheckedOut, true, true, syncHandler, out conflicts);

                return item;
            }
        }

        /// <summary>
        /// Same add without the transaction lock, letting the caller choose master sync; folder
        /// checking is off.
        /// </summary>
        public override DocItem AddProjectItem(
            PnPProjectItem projectItem,
            string comments,
            bool bKeepCheckedOut,
            bool bSyncMasterDb,
            SyncHandler syncHandler,
            List<ProjectFileAssociation> assoc,
            out PnPSyncConflicts conflicts)
        {
            return AddProjectItem(projectItem, comments, bKeepCheckedOut, bSyncMasterDb, false, syncHandler, out conflicts);
        }

        /// <summary>
        /// Finds the item's Vault folder, creating it when missing, then dispatches on the item's
        /// runtime type. The work runs inside an ExpireCache scope. An unrecognised type reports
        /// progress and throws DocSvcInvalidFolder.
        /// </summary>
        private DocItem AddProjectItem(
            PnPProjectItem projectItem,
            string comments,
            bool bKeepCheckedOut,
            bool bSyncMasterDb,
            bool bCheckFolder,
            SyncHandler syncHandler,
            out PnPSyncConflicts conflicts)
        {
            // Set first so the out value is defined on every branch, including the throwing ones.
            conflicts = null;

            ThrowIfNoPermissions(PermissionsToCheckOutCheckInAddFileFolder);
            DocFolder folder = this.GetProjectItemDocFolder(projectItem);

            using (new ExpireCache(this))
            {
                if (folder == null)
                {
                    folder = this.CreateDocumentFolder(projectItem, null, bSyncMasterDb);
                }

                if (projectItem is PnPProjectDrawing)
                {
                    return this.AddProjectDrawing(projectItem as PnPProjectDrawing, comments, folder, bKeepCheckedOut, bSyncMasterDb, syncHandler, out conflicts);
                }

                if (projectItem is PnPProjectMiscItem)
                {
                    return this.AddProjectMisc(projectItem as PnPProjectMiscItem, comments, folder, bSyncMasterDb);
                }

                if (projectItem is PnPProjectSpecItem)
                {
                    return this.AddProjectSpec(projectItem as PnPProjectSpecItem, comments, folder, bSyncMasterDb);
                }

                if (projectItem is PnPProjectFolder)
                {
                    ThrowIfNoPermissions(PermissionsToCheckOutCheckInAddFileFolder);
                    return this.AddProjectFolder(projectItem as PnPProjectFolder, folder, bSyncMasterDb, bCheckFolder);
                }

                // Unknown project type.
                NotifyDocOperationProgessAdded(projectItem.Name);
                throw new DocumentServiceException(ErrorCode.DocSvcInvalidFolder, null);
            }
        }

        /// <summary>
        /// Checks in a drawing. With master sync, the workspace data is merged into the master
        /// project and a temporary copy saved through the master DataLinksManager is uploaded. A
        /// hidden relation file follows, then the master and local rows receive the new Vault ids.
        /// Any failure rejects pending master changes, deletes the uploaded files and rethrows.
        /// </summary>
        private DocItem AddProjectDrawing(
            PnPProjectDrawing dwg,
            string comments,
            DocFolder docfolderparent,
            bool bKeepCheckedOut,
            bool bSyncMasterDb,
            SyncHandler syncHandler,
            out PnPSyncConflicts conflicts)
        {
            long fileId = -1;
            long fileMasterId = -1;
            DocItem docFile = null;
            Project masterProject = null;
            PnPProjectItem masterItem = null;
            Project projectItemProject = dwg.OwnerProject;
            // Fresh guid by default; replaced by the one read from the saved master drawing when a
            // re-save happens.
            Guid? drawingFileTimestampGuid = Guid.NewGuid();
            Database masterDwg = null;

            //Temp path holder for file to be committed to master
            string tempMasterPathForCheckIn = string.Empty;

            string partMasterId = this.GetProjectItemPartName(dwg);
            PnPRowIdArray masterChanges = null;
            // Read-only state is captured before anything changes. It decides whether the local
            // drawing is overwritten, re-dated and refreshed later.
            bool fileIsReadOnly = IsFileReadOnly(this.LocalResolvedFilePath(dwg));

            VaultDocFolder folder = docfolderparent as VaultDocFolder;

            File drawingFile = null;
            File relationFile = null;
            conflicts = null;
            bool mustModifyLocalData = true;

            try
            {
                string localFilePath = this.LocalResolvedFilePath(dwg);

                // A missing local drawing leaves localFilePath null, so AddFile uploads an empty
                // file.
                if (!System.IO.File.Exists(localFilePath))
                {
                    localFilePath = null;
                }

                try
                {
                    // A master project failure matters only when syncing; otherwise it is
                    // tolerated and masterProject stays null, so no master row is written.
                    masterProject = GetMasterProjectPart(partMasterId, true);
                }
                catch
                {
                    if (bSyncMasterDb)
                        throw;
                }

                // Merges the workspace drawing's data into the master database for a CheckIn. It
                // collects the master row changes to commit later, plus any conflicts.
                if (localFilePath != null && bSyncMasterDb)
                {
                    NotifyDocOperationProgessCustom(LocalResources.IDS_PROGRESS_UPDATING_DRAWING);
                    
                    // For example, "C:\\Work\\P1.dwg" becomes "C:\\Work\\P1.dwg.tmp".
                    tempMasterPathForCheckIn = string.Format("{0}.tmp", LocalResolvedFilePath(dwg));

                    conflicts = new PnPSyncConflicts();

                    using (new Timer("Update Master Drawing"))
                    {
                        masterChanges = UpdateMasterDrawing(
                            masterProject.DataLinksManager,
                            projectItemProject.DataLinksManager,
                            -1,
                            dwg.Id,
                            Autodesk.ProcessPower.ProjectManager.SyncType.CheckIn,
                            syncHandler,
                            ref conflicts);
                    }

                    // The conflicts decide whether the drawing is re-saved with master data; if
                    // not, the local file is uploaded unchanged.
                    mustModifyLocalData = MustUpdataLocalData(conflicts);

                    if (mustModifyLocalData)
                    {
                        using (new Timer("Save master drawing"))
                        {
                            try
                            {
                                NotifyDocOperationProgessCustom(LocalResources.IDS_PROGRESS_READING_MASTER_DRAWING);

                                // The local drawing is opened into a side database, enlisted with
                                // the master DataLinksManager and saved to the temp path between
                                // BeginSaveDwg and EndSaveDwg. From then on the temp copy is what
                                // gets uploaded.
                                masterDwg = new Database(false, true);
                                masterDwg.ReadDwgFile(LocalResolvedFilePath(dwg), FileShare.ReadWrite, false, null);
                                masterProject.DataLinksManager.EnlistDrawing(masterDwg, dwg.Name, true);

                                masterProject.DataLinksManager.BeginSaveDwg(masterDwg);
                                masterDwg.SaveAs(tempMasterPathForCheckIn, DwgVersion.Current);
                                // The master item is found by the saved drawing's FingerprintGuid;
                                // the no-re-save branches use dwg.Guid instead.
                                masterItem = masterProject.GetDwgFile(masterDwg.FingerprintGuid);

                                drawingFileTimestampGuid = DataLinksManager.GetDwgSaveTimestampGuidFromDrawing(masterDwg);

                                localFilePath = tempMasterPathForCheckIn;

                            }
                            finally
                            {
                                NotifyDocOperationProgessCustom(LocalResources.IDS_PROGRESS_FINALIZING_MASTER_DRAWING);

                                // EndSaveDwg runs even if reading or saving failed, closing the
                                // BeginSaveDwg above.
                                masterProject.DataLinksManager.EndSaveDwg(masterDwg, false);
                            }
                        }
                    }
                    else
                    {
                        masterItem = masterProject.GetDwgFile(dwg.Guid);
                    }
                }
                else if (masterProject != null)
                {
                    masterItem = masterProject.GetDwgFile(dwg.Guid);
                }

                if (masterItem != null)
                {
                    // Places the master item under the drawing's folder in the master database.
                    masterProject.DataLinksManager.SetItemParent(masterItem.Id, dwg.Folder);
                }

                // Check in the file
                DateTime? fileModifyDate = null;

                // A read-only local file passes its own last write time as the Vault modification
                // date.
                if (fileIsReadOnly && localFilePath != null)
                {
                    fileModifyDate = System.IO.File.GetLastWriteTime(localFilePath);
                }

                NotifyDocOperationProgessCustom(LocalResources.IDS_PROGRESS_CHECKING_IN);
                // Uploads the temp master copy when one was saved, else the local file, or an
                // empty file when neither exists.
                VaultDocFile vFile = this.AddFile(folder, dwg.Name, localFilePath, null, comments, false, FileClassification.None, fileModifyDate) as VaultDocFile;
                
                drawingFile = vFile.File;

                // One new guid is written to both the master row and the local row.
                string masterguid = System.Guid.NewGuid().ToString();

                vFile = this.SetPlantFileProperties(dwg, folder, vFile, masterguid, comments);

                // The merged copy replaces the local drawing only if it was actually saved and the
                // file is writable. The original is first copied to "<path>.bak", then the
                // timestamp guid read from the master save is stored.
                if (localFilePath != null && bSyncMasterDb && !fileIsReadOnly && mustModifyLocalData)
                {
                    OverwriteFileForced(this.LocalResolvedFilePath(dwg), this.LocalResolvedFilePath(dwg) + ".bak");

                    // Copy back the tempmaster to the dynamic file
                    OverwriteFileForced(tempMasterPathForCheckIn, this.LocalResolvedFilePath(dwg));

                    SetDrawingTimestampGuid(dwg, drawingFileTimestampGuid);
                }

                if (!fileIsReadOnly)
                {
                    SetLastWriteTimeForced(this.LocalResolvedFilePath(dwg), vFile.File.ModDate);
                    SetFileCreationTimeForced(this.LocalResolvedFilePath(dwg), vFile.File.CreateDate);
                }

                // Create relation file
                FileAssocParam[] assocs = new FileAssocParam[1];

                assocs[0] = new FileAssocParam();
                assocs[0].CldFileId = vFile.File.Id;
                assocs[0].ExpectedVaultPath = string.Format("{0}/{1}", folder.Folder.FullName, vFile.File.Name);
                assocs[0].RefId = null;
                assocs[0].Source = null;
                assocs[0].Typ = AssociationType.Attachment;

                ProjectItemDependencies dependencies = new ProjectItemDependencies();
                ByteArray fileData = new ByteArray();

                using (MemoryStream ms = new MemoryStream())
                {
                    dependencies.ToXmlStream(ms);
                    ms.Position = 0;
                    ms.Close();

                    // MemoryStream.ToArray still returns the buffer after Close, so closing first
                    // does not lose the XML.
                    fileData.Bytes = ms.ToArray();
                }

                string relFileName = string.Format("{0}.rel", dwg.Name);

                relationFile = AddFile(folder.Folder.Id, relFileName, string.Format("Relations for {0}", LocalResolvedFilePath(dwg)),
                    DateTime.UtcNow, assocs, null, 
                    FileClassification.None, true, fileData, null);

                bool? cloaked = null;

                // Ids and the cloak flag come from the uploaded drawing and feed both row updates
                // below.
                if (vFile != null)
                {
                    docFile = vFile;
                    fileId = vFile.File.Id;
                    fileMasterId = vFile.File.MasterId;
                    cloaked = vFile.IsCloaked;
                }            

                // The master row gets the new ids as CheckedIn. Pending master row changes are
                // accepted only after both uploads succeeded, so a failure earlier lets the catch
                // reject them.
                if (masterItem != null)
                {
                    using (new Timer("Commit to master db"))
                    {
                        this.SetFileIdsForProjectItem(masterItem, partMasterId, fileMasterId, fileId, masterguid, CheckOutState.CheckedIn, null, true, dwg == null);
                        if (masterChanges != null && masterChanges.Count > 0) 
                        {
                            NotifyDocOperationProgessCustom(LocalResources.IDS_PROGRESS_COMMITTING);
                            masterProject.DataLinksManager.GetPnPDatabase().AcceptChanges(masterChanges);
                        }
                    }
                }

                // The workspace is refreshed from master only when the local drawing was replaced
                // by the merged copy.
                if (bSyncMasterDb && !fileIsReadOnly && mustModifyLocalData && masterItem != null)
                {
                    // Now update any local data to see if it needs referential updating
                    NotifyDocOperationProgessCustom(LocalResources.IDS_PROGRESS_REFRESHING_WORKSPACE);
                    
                    using (new Timer("Update local drawing "))
                    {
                        UpdateLocalDrawingData(masterProject.DataLinksManager, projectItemProject.DataLinksManager, masterItem.Id, dwg.Id);
                    }
                }

                long? ts = null;

                // A timestamp is read only when syncing; otherwise null is passed.
                if (bSyncMasterDb)
                {
                    ts = GetProjectItemTimestamp(dwg, true);
                }

                // Marks the local row CheckedIn and makes the local file read-only, matching a
                // checked-in state.
                this.SetFileIdsForProjectItem(dwg, partMasterId, fileMasterId, fileId, masterguid, CheckOutState.CheckedIn, cloaked, ts, false, true);
                SetFileReadOnly(LocalResolvedFilePath(dwg), true);

                // Past this point the check-in is complete, so clearing these stops the catch
                // block from deleting the uploaded files.
                drawingFile = null;
                relationFile = null;

                // An optional check-out right after the check-in. Failures are swallowed, leaving
                // the item checked in and read-only.
                if (bKeepCheckedOut)
                {
                    try
                    {
                        string localFolderPath = LocalResolvedFilePath(dwg);

                        CheckoutFile(vFile.File.Id, CheckoutFileOptions.None, Environment.MachineName, localFolderPath, comments, false, out fileData, LocalResolvedFilePath(dwg));

                        string projectPartId = dwg.OwnerProject.PartName;
                        this.SetFileIdsForProjectItem(dwg, projectPartId, vFile.File.MasterId, vFile.File.Id, masterguid, CheckOutState.CheckedOut, vFile.IsCloaked, false, true);
                        SetFileReadOnly(LocalResolvedFilePath(dwg), false);
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
                // If we got a master row update, then accept/reject changes based on operation status
                if (masterItem != null && masterChanges != null && masterChanges.Count > 0) 
                {
                    try
                    {
                        masterProject.DataLinksManager.GetPnPDatabase().RejectChanges(masterChanges);
                    }
                    catch
                    {
                    }
                }

                try
                {
                    if (relationFile != null)
                    {
                        m_serviceManager.DocumentService.DeleteFileFromFolder(relationFile.MasterId, folder.Folder.Id);
                    }

                    if (drawingFile != null)
                    {
                        m_serviceManager.DocumentService.DeleteFileFromFolder(drawingFile.MasterId, folder.Folder.Id);
                    }
                }
                catch { }

                HandleError(e);
                throw;
            }
            finally
            {
                // Always unenlists and disposes the side database and deletes the temp copy, on
                // success and failure alike.
                if (masterDwg != null)
                {
                    try
                    {
                        masterProject.DataLinksManager.UnenlistDrawing(masterDwg);
                    }
                    catch
                    {
                    }

                    masterDwg.Dispose();
                }

                if (!string.IsNullOrEmpty(tempMasterPathForCheckIn) && System.IO.File.Exists(tempMasterPathForCheckIn))
                {
                    DeleteFileForced(tempMasterPathForCheckIn);
                }
            }

            return docFile;
        }

        /// <summary>
        /// Uploads a visualization as "&lt;item name&gt;.dwf" in the item's folder, adding it
        /// hidden or updating the existing one with DesignVisualization classification. It then
        /// attaches it to the item's Vault file. A missing or empty visualization path returns
        /// silently before any permission check.
        /// </summary>
        public override void AttachVisualization(PnPProjectFile pfile, string visualizationFile)
        {
            if (string.IsNullOrEmpty(visualizationFile) || !System.IO.File.Exists(visualizationFile))
            {
                return;
            }

            ThrowIfNoPermissions(PermissionsToCheckOutCheckInFile);

            try
            {
                VaultDocFolder folder = this.GetProjectItemDocFolder(pfile) as VaultDocFolder;
                VaultDocFile file = this.GetDocFile(pfile) as VaultDocFile;

                if (folder == null || file == null)
                {
                    throw new DocumentServiceException(ErrorCode.DocSvcFileNotFound, null);
                }

                File fileToAttachTo = file.File;

                // A checked-out file is replaced by its last checked-in version (MaxCkInVerNum),
                // so the attachment goes onto a version stored in Vault.
                if (fileToAttachTo.CheckedOut)
                {
                    fileToAttachTo = m_serviceManager.DocumentService.GetFileByVersion(fileToAttachTo.MasterId, fileToAttachTo.MaxCkInVerNum);
                }

                if (fileToAttachTo == null)
                {
                    throw new DocumentServiceException(ErrorCode.DocSvcFileNotFound, null);
                }

                File vaultVisualizationFile;
                string name = string.Format("{0}.dwf", ((PnPProjectFile)pfile).Name);
                string docpath = string.Format("{0}/{1}", folder.Folder.FullName, name);
                VaultDocFile vaultDocFile = this.GetDocFileByServerPath(docpath) as VaultDocFile;

                if (vaultDocFile != null)
                {
                    // An existing .dwf at the expected server path gets a new version instead of a
                    // duplicate.
                    vaultVisualizationFile = this.UpdateFile(folder, vaultDocFile, visualizationFile, string.Empty, FileClassification.DesignVisualization, true, true);
                }
                else
                {
                    vaultDocFile = this.AddFile(folder, name, visualizationFile, null, string.Empty, true, FileClassification.DesignVisualization) as VaultDocFile;

                    vaultVisualizationFile = vaultDocFile != null ? vaultDocFile.File : null;
                }
                              
                // Either branch can end with no file (for example when AddFile's HandleError
                // returns), which is reported as DocSvcNoVisualization.
                if (vaultVisualizationFile == null)
                {
                    throw new DocumentServiceException(ErrorCode.DocSvcNoVisualization, null);
                }

                FileAssocParam assocParam = new FileAssocParam();
                assocParam.CldFileId = vaultVisualizationFile.Id;
                assocParam.ExpectedVaultPath = string.Format("{0}/{1}", folder.Folder.FullName, vaultVisualizationFile.Name);
                assocParam.Typ = Autodesk.Connectivity.WebServices.AssociationType.Attachment;
                assocParam.RefId = null;
                assocParam.Source = null;

                // Links the visualization to the chosen version's Id with an attachment
                // association.
                this.m_serviceManager.DocumentService.AddDesignVisualizationFileAttachment(fileToAttachTo.Id, assocParam);
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }
        }
    }
}

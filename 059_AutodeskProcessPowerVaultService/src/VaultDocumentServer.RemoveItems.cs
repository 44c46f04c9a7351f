/*
 * Uploads plant project items (drawings, misc files, spec files with their .pspc companion, and
 * folders) to the vault and, when asked, mirrors each item's datalinks row into the master project
 * part; it also removes such items again. An add uploads the file or creates the folder, captures
 * the vault id, master id and cloak flag, and creates a master row of the matching class. It
 * copies the plain data columns onto that row, stamps the vault ids, and commits it, or rolls it
 * back on error. It then records the ids on the local item through SetFileIdsForProjectItem. A
 * removal checks login, permissions and whether the item was ever added, then holds an ExpireCache
 * scope and a TransactionLock while it dispatches by item type. Each type-specific remover finds
 * the master copy by Guid and passes it to a RemoveMaster* method, which checks in a renamed,
 * hidden version or delegates to RenameMasterProjectFile, and then drops the item from the master
 * project.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Autodesk.ProcessPower.VaultService
{
    using ProjectManager;
    using DataObjects.Synchronization;
    using DataObjects;
    using DataLinks;
    using Common;

    public partial class VaultDocumentServer : DocumentServer, IDisposable
    {
        #region Implementation

        #region Project Items

        public override DocItem AddProjectFileToFolder(PnPProjectDrawing dwg,
                                                     string comments,
                                                     DocFolder docfolderparent,
                                                     bool bSyncMasterDb,
                                                     SyncHandler syncHandler,
                                                     out PnPSyncConflicts conflicts)
        {
            // The permission check comes before any upload or row creation, so a refused call
            // changes nothing in the vault or the master database.
            ThrowIfNoPermissions(PermissionsToCheckOutCheckInAddFileFolder);
            conflicts = null;
            // The -1 values stay in place when AddFile does not return a VaultDocFile, and in that
            // case they are what gets written into the master row's vault id columns.
            long fileId = -1;
            long masterid = -1;
            bool? isCloaked = null;
            DocItem newadded = null;

            String projectPartName = GetProjectItemPartName(dwg);

            // The cache scope covers both the upload and the row sync; since the return sits
            // inside the using, the scope is disposed after newadded has been evaluated.
            using (new ExpireCache(this))
            {
                try
                {
                    String fpath = this.LocalResolvedFilePath(dwg);
                    // A missing local file is passed to AddFile as a null path rather than as a
                    // path that does not exist.
                    if (!File.Exists(fpath))
                        fpath = null;
                    // The as-cast yields null when AddFile returns some other DocItem, which
                    // leaves newadded null and the ids at -1.
                    VaultDocFile vaultDocFile = AddFile(docfolderparent, dwg.Name, fpath, comments) as VaultDocFile;

                    if (vaultDocFile != null)
                    {
                        newadded = vaultDocFile;
                        fileId = vaultDocFile.File.Id;
                        masterid = vaultDocFile.File.MasterId;
                        isCloaked = vaultDocFile.IsCloaked;
                    }

                    if (bSyncMasterDb)
                    {
                        // Sync pnp datalinks table
                        DataLinksManager datalinksManager = GetMasterProjectPart(projectPartName, true).DataLinksManager;
                        PnPDatabase db = datalinksManager.GetPnPDatabase();
                        // A fresh master row of class "PnPType" with an empty name is created
                        // first; its index is what GetRow, CommitRow and RollbackRow work with
                        // afterwards.
                        int rowIndex = datalinksManager.CreateItem("PnPType", String.Empty);

                        try
                        {
                            PnPRow tgtrow = db.GetRow(rowIndex);
                            // The source row comes from the drawing's own project database and is
                            // looked up by the drawing's Id there.
                            PnPRow srcrow = dwg.OwnerProject.DataLinksManager.GetPnPDatabase().GetRow(dwg.Id);

                            // If either row cannot be found, the new row is neither filled in nor
                            // committed here.
                            if (tgtrow != null && srcrow != null)
                            {
                                tgtrow.BeginEdit();

                                foreach (var col in srcrow.Table.AllColumns)
                                {
                                    // Only plain data columns are copied; system, expression and
                                    // extension columns are skipped, so the target keeps its own
                                    // computed and managed values.
                                    if (col.IsSystem || col.IsExpression || col.IsExtensionColumn)
                                        continue;

                                    try
                                    {
                                        // The target column is addressed by name and the source by
                                        // column object; a column that fails to copy is silently
                                        // dropped, so one bad column does not abort the rest.
                                        tgtrow[col.Name] = srcrow[col];
                                    }
                                    catch { }
                                }

                                // The vault ids are written after the copy loop, so they overwrite
                                // any values the copy may have placed in those columns.
                                tgtrow[VaultFileId] = fileId;
                                tgtrow[VaultFileMasterId] = masterid;

                                tgtrow.EndEdit();

                                CommitRow(db, rowIndex);
                            }
                        }
                        catch
                        {
                            RollbackRow(db, rowIndex);
                        }
                    }

                    // This runs whether or not the master database was synced, and it marks the
                    // local item as checked in with the ids captured above.
                    SetFileIdsForProjectItem(dwg, projectPartName,
                        masterid, fileId, null, CheckOutState.CheckedIn, isCloaked);                    
                }
                catch (Exception ex)
                {
                    HandleError(ex);
                }

                // newadded can be null here, either because AddFile returned no vault file or
                // because HandleError returned after an exception.
                return newadded;
            }
        }

        /// <summary>
        /// Works like AddProjectFileToFolder, except that a failed row sync is rethrown, which
        /// makes the catch remove the file that was just uploaded, and the local file is made
        /// read-only at the end.
        /// </summary>
        public override DocItem AddProjectMisc(PnPProjectMiscItem misc,
                                             String comments,
                                             DocFolder docfolderparent,
                                             bool bSyncMasterDb)
        {
            ThrowIfNoPermissions(PermissionsToCheckOutCheckInAddFileFolder);
            long fileId = -1;
            long masterid = -1;
            bool? isCloaked = null;
            DocItem newadded = null;
            String projectPartName = GetProjectItemPartName(misc);

            VaultDocFile vaultDocFile = null;

            try
            {
                Project masterproject = null;

                // The master part is fetched before the upload, so a failure at this point aborts
                // the add before anything exists in the vault.
                if (bSyncMasterDb)
                    masterproject = GetMasterProjectPart(projectPartName, true);

                String fpath = this.LocalResolvedFilePath(misc);
                if (!FileExistsChecker.FileExists(fpath, 3000))
                    fpath = null;
                vaultDocFile = AddFile(docfolderparent, misc.Name, fpath, comments) as VaultDocFile;

                if (vaultDocFile != null)
                {
                    newadded = vaultDocFile;
                    fileId = vaultDocFile.File.Id;
                    masterid = vaultDocFile.File.MasterId;
                    isCloaked = vaultDocFile.IsCloaked;
                }

                if (bSyncMasterDb)
                {
                    // Sync pnp datalinks table
                    DataLinksManager datalinksManager = masterproject.DataLinksManager;
                    PnPDatabase db = datalinksManager.GetPnPDatabase();
                    // The system guid is read before the row is created and is only written to
                    // PnPGuid when one exists.
                    Guid? systemguid = GetSystemGuidForProjectItem(misc);
                    // The row is created with class "MISC" and the item's own name, whereas the
                    // drawing path uses an empty name.
                    int rowIndex = datalinksManager.CreateItem("MISC", misc.Name);

                    try
                    {
                        PnPRow tgtrow = db.GetRow(rowIndex);
                        PnPRow srcrow = misc.OwnerProject.DataLinksManager.GetPnPDatabase().GetRow(misc.Id);

                        if (tgtrow != null && srcrow != null)
                        {
                            tgtrow.BeginEdit();

                            foreach (var col in srcrow.Table.AllColumns)
                            {
                                if (col.IsSystem || col.IsExpression || col.IsExtensionColumn)
                                    continue;

                                try
                                {
                                    tgtrow[col.Name] = srcrow[col];
                                }
                                catch { }
                            }

                            tgtrow[VaultFileId] = fileId;
                            tgtrow[VaultFileMasterId] = masterid;
                            if (systemguid != null)
                                tgtrow.SetPropertyValue("PnPGuid", systemguid.Value);

                            tgtrow.EndEdit();

                            CommitRow(db, rowIndex);
                        }
                    }
                    catch
                    {
                        RollbackRow(db, rowIndex);
                        throw;
                    }
                }

                // A timestamp is recorded only when the master database was synced; otherwise null
                // is passed through.
                long? timeStamp = null;
                if (bSyncMasterDb)
                    timeStamp = GetProjectItemTimestamp(misc, true);

                SetFileIdsForProjectItem(misc, projectPartName,
                    masterid, fileId, null, CheckOutState.CheckedIn, isCloaked, timeStamp);

                // The local copy is marked read-only after the ids are recorded, matching the
                // checked-in state.
                SetFileReadOnly(LocalResolvedFilePath(misc), true);
            }
            catch (Exception ex)
            {
                // vaultDocFile is non-null only once AddFile has succeeded, so this compensation
                // runs only when there is an uploaded file to remove.
                if (vaultDocFile != null)
                {
                    RemoveFile(docfolderparent, vaultDocFile);
                }
                HandleError(ex);
            }

            return newadded;
        }

        /// <summary>
        /// Uploads the spec in two steps: first the .pspc companion, then the spec itself, carrying
        /// a dependency association on that companion. The master row sync, rollback, rethrow and
        /// compensation follow AddProjectMisc.
        /// </summary>
        public override DocItem AddProjectSpec(PnPProjectSpecItem spec,
                                             String comments,
                                             DocFolder docfolderparent,
                                             bool bSyncMasterDb)
        {
            ThrowIfNoPermissions(PermissionsToCheckOutCheckInAddFileFolder);
            long fileId = -1;
            long masterid = -1;
            bool? isCloaked = null;
            DocItem newadded = null;
            String projectPartName = GetProjectItemPartName(spec);
            VaultDocFile vaultDocFile = null;

            try
            {
                Project masterproject = null;

                if (bSyncMasterDb)
                    masterproject = GetMasterProjectPart(projectPartName, true);

                String fpath = this.LocalResolvedFilePath(spec);
                if (!FileExistsChecker.FileExists(fpath, 3000))
                    fpath = null;
                // The parent folder has to be a VaultDocFolder, because its full vault path is
                // used to build the association's expected path.
                VaultDocFolder specfolder = docfolderparent as VaultDocFolder;
                // The companion shares the spec's path and differs only in extension, for example
                // C:\Proj\Piping.pspx becomes C:\Proj\Piping.pspc, and only the name Piping.pspc
                // is used as its vault name.
                String pspcpath = Path.ChangeExtension(fpath, ".pspc");
                String pspcrelpath = Path.GetFileName(pspcpath);

                // The .pspc is uploaded first because the spec's association needs its file id.
                var vaultDocFileSpx = AddFile(docfolderparent, pspcrelpath, pspcpath, comments) as VaultDocFile;

                Connectivity.WebServices.FileAssocParam[] associations = new Connectivity.WebServices.FileAssocParam[1];
                associations[0] = new Connectivity.WebServices.FileAssocParam();
                associations[0].Typ = Connectivity.WebServices.AssociationType.Dependency;
                // The child id is the last checked-in version of the .pspc, so the dependency
                // points at the stored version rather than at a pending one.
                associations[0].CldFileId = GetLastCheckInFileId(vaultDocFileSpx.File);
                // The expected path joins the vault folder path and the file name with a forward
                // slash, for example a folder path ending in Specs gives .../Specs/Piping.pspc.
                associations[0].ExpectedVaultPath = String.Format("{0}/{1}", specfolder.Folder.FullName, vaultDocFileSpx.File.Name);
                associations[0].RefId = null;
                associations[0].Source = null;

                // This AddFile overload takes the association array, so the spec is stored already
                // linked to its .pspc.
                vaultDocFile = AddFile(docfolderparent, spec.Name, fpath, associations, comments, false) as VaultDocFile;
                
                if (vaultDocFile != null)
                {
                    newadded = vaultDocFile;
                    fileId = vaultDocFile.File.Id;
                    masterid = vaultDocFile.File.MasterId;
                    isCloaked = vaultDocFile.IsCloaked;
                }

                if (bSyncMasterDb)
                {
                    // Sync pnp datalinks table
                    DataLinksManager datalinksManager = masterproject.DataLinksManager;
                    PnPDatabase db = datalinksManager.GetPnPDatabase();
                    Guid? systemguid = GetSystemGuidForProjectItem(spec);
                    // Spec rows use class "SPEC" and the spec's name.
                    int rowIndex = datalinksManager.CreateItem("SPEC", spec.Name);

                    try
                    {
                        PnPRow tgtrow = db.GetRow(rowIndex);
                        PnPRow srcrow = spec.OwnerProject.DataLinksManager.GetPnPDatabase().GetRow(spec.Id);

                        if (tgtrow != null && srcrow != null)
                        {
                            tgtrow.BeginEdit();

                            foreach (var col in srcrow.Table.AllColumns)
                            {
                                if (col.IsSystem || col.IsExpression || col.IsExtensionColumn)
                                    continue;

                                try
                                {
                                    tgtrow[col.Name] = srcrow[col];
                                }
                                catch { }
                            }

                            tgtrow[VaultFileId] = fileId;
                            tgtrow[VaultFileMasterId] = masterid;
                            if (systemguid != null)
                                tgtrow.SetPropertyValue("PnPGuid", systemguid.Value);

                            tgtrow.EndEdit();

                            CommitRow(db, rowIndex);
                        }
                    }
                    catch
                    {
                        RollbackRow(db, rowIndex);
                        throw;
                    }
                }

                long? timeStamp = null;
                if (bSyncMasterDb)
                    timeStamp = GetProjectItemTimestamp(spec, true);
                
                SetFileIdsForProjectItem(spec, projectPartName,
                    masterid, fileId, null, CheckOutState.CheckedIn, isCloaked, timeStamp);

                SetFileReadOnly(LocalResolvedFilePath(spec), true);
            }
            catch (Exception ex)
            {
                if (vaultDocFile != null)
                {
                    RemoveFile(docfolderparent, vaultDocFile);
                }
                HandleError(ex);
            }

            return newadded;
        }

        /// <summary>
        /// Finds or creates the vault folder for a project folder and, when syncing, creates the
        /// matching folder row in the master project under the same parent folder.
        /// </summary>
        DocItem AddProjectFolder(PnPProjectFolder fld,
                                 DocFolder docfolderparent,
                                 bool bSyncMasterDb, bool bCheckFolder)
        {
            long folderId = -1;
            long masterid = -1;
            bool? isCloaked = null;
            DocItem newadded = null;
            String projectPartName = GetProjectItemPartName(fld);

            try
            {
                VaultDocFolder vaultDocFolder = null;
                DocFolder[] finded = null;

                // When bCheckFolder is false, an existing folder with this name is looked up and
                // the first match is reused; when it is true, a new folder is created
                // unconditionally.
                if (!bCheckFolder)
                    finded = FindFolders(docfolderparent, fld.Name, true);

                if (finded != null && finded.Length > 0)
                    vaultDocFolder = finded[0] as VaultDocFolder;
                else
                    vaultDocFolder = CreateFolder(docfolderparent, fld.Name) as VaultDocFolder;

                if (vaultDocFolder != null)
                {
                    newadded = vaultDocFolder;
                    // Only the folder id is captured; the master id stays at -1 and isCloaked
                    // stays null, and both are written that way into the row and the local item.
                    folderId = vaultDocFolder.Folder.Id;
                }

                if (bSyncMasterDb)
                {
                    Guid? systemguid = GetSystemGuidForProjectItem(fld);

                    Project masterproject = GetMasterProjectPart(projectPartName, true);

                    DataLinksManager datalinksManager = masterproject.DataLinksManager;
                    PnPDatabase db = datalinksManager.GetPnPDatabase();

                    // A folder with the same name under the same parent in the master project is
                    // rejected before any row is created, and the resulting error reaches
                    // HandleError through the outer catch.
                    if (masterproject.GetChildFolder(fld.Folder, fld.Name) != null)
                        throw new DocumentServiceException(ErrorCode.DuplicateFolder);

                    // CreateFolder places the new row under fld.Folder in the master project's
                    // hierarchy.
                    int rowIndex = datalinksManager.CreateFolder(fld.Folder, fld.Name);

                    try
                    {
                        PnPRow tgtrow = db.GetRow(rowIndex);
                        PnPRow srcrow = fld.OwnerProject.DataLinksManager.GetPnPDatabase().GetRow(fld.Id);

                        if (tgtrow != null && srcrow != null)
                        {
                            tgtrow.BeginEdit();

                            foreach (var col in srcrow.Table.AllColumns)
                            {
                                if (col.IsSystem || col.IsExpression || col.IsExtensionColumn)
                                    continue;

                                try
                                {
                                    tgtrow[col.Name] = srcrow[col];
                                }
                                catch { }
                            }

                            // The vault folder id goes into the VaultFileId column, since folders
                            // share the same id columns as files.
                            tgtrow[VaultFileId] = folderId;
                            tgtrow[VaultFileMasterId] = masterid;
                            if (systemguid != null)
                                tgtrow.SetPropertyValue("PnPGuid", systemguid.Value);

                            tgtrow.EndEdit();

                            CommitRow(db, rowIndex);
                        }
                    }
                    catch
                    {
                        // As in the drawing path, the rollback is not rethrown, so the vault
                        // folder is kept and the local ids are still set.
                        RollbackRow(db, rowIndex);
                    }
                }

                SetFileIdsForProjectItem(fld, projectPartName,
                    masterid, folderId, null, CheckOutState.CheckedIn, isCloaked);
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }

            return newadded;
        }
        #endregion

        #region API

        /// <summary>
        /// Replaces a vault file's content with the bytes of the local file at fpath; if the file
        /// is not checked out yet, it is checked out first, and then the content is checked in.
        /// </summary>
        internal Connectivity.WebServices.File UpdateFile(DocFolder folder, DocFile file, string fpath, string comments,
            Connectivity.WebServices.FileClassification classification = Connectivity.WebServices.FileClassification.None,
                                                          bool hidden = false, bool checkIn = false)
        {
            VaultDocFile vaultDocFile = file as VaultDocFile;

            // Going by the code rather than the name, this value stays true only when the file was
            // already checked out on entry and checkIn is false; it is passed as the third
            // argument of CheckinFile.
            Boolean isNotCheckedOut = true;
            Connectivity.WebServices.ByteArray ba = new Connectivity.WebServices.ByteArray();
            if (!file.CheckedOut)
            {
                // The checkout downloads to fpath and hands back a ByteArray, whose contents are
                // replaced below in any case.
                CheckoutFile(vaultDocFile.File.Id,
                             Connectivity.WebServices.CheckoutFileOptions.None,
                             Environment.MachineName,
                             fpath,
                             comments, false, out ba, fpath);
                isNotCheckedOut = false;
            }

            // The checkout may leave ba null, so a fresh holder is made before the local file's
            // bytes are loaded into it.
            if (ba == null)
                ba = new Connectivity.WebServices.ByteArray();
            ba.Bytes = ReadAllBytes(fpath);

            if (checkIn)
                isNotCheckedOut = false;

            // The check-in goes by master id and uses the local file's last write time for the new
            // version.
            Connectivity.WebServices.File newfile = CheckinFile(vaultDocFile.File.MasterId, comments, isNotCheckedOut,
                                     File.GetLastWriteTime(fpath),
                                     null, null, false, null, classification,
                                     hidden, ba, fpath);

            return newfile;
        }

        /// <summary>
        /// Deletes a vault file from a vault folder. If the file is checked out, it is first
        /// checked in without new content, so that the delete acts on a checked-in master.
        /// </summary>
        public override void RemoveFile(DocFolder folder, DocFile file)
        {
            // A missing login fails with a Connect error before any permission or vault call is
            // made.
            if (m_login == null)
                throw new DocumentServiceException(ErrorCode.Connect);
            ThrowIfNoPermissions(PermissionsToManageProjectStructure);

            VaultDocFile vaultDocFile = file as VaultDocFile;
            VaultDocFolder vaultDocFolder = folder as VaultDocFolder;

            // Both arguments must be the vault implementations, because their ids are read here,
            // before the try block.
            long masterid = vaultDocFile.File.MasterId;
            long fileId = vaultDocFile.File.Id;
            long folderId = vaultDocFolder.Folder.Id;

            try
            {
                Exception lastErr = null;

                // Despite its name, this flag turns true once the check-in step has either
                // succeeded or was not needed, and it stays false only when that check-in threw.
                Boolean isCheckedOut = false;
                try
                {
                    if (vaultDocFile.CheckedOut)
                    {
                        // The check-in keeps the file's own name, class and hidden flag, passes
                        // null content and an empty comment, and sends the checkout spec stored on
                        // the file.
                        CheckinFile(masterid, String.Empty, false, DateTime.Now, null, null, false,
                                    vaultDocFile.Name, vaultDocFile.File.FileClass, vaultDocFile.File.Hidden, null, vaultDocFile.File.CkOutSpec);
                    }
                    isCheckedOut = true;
                }
                catch (Exception ex)
                {
                    lastErr = ex;
                }

				if (!isCheckedOut)
	                throw new DocumentServiceException(ErrorCode.CheckOut, lastErr);

                // The delete removes the file's master id from this folder only.
                ServiceManager.DocumentService.DeleteFileFromFolder(masterid, folderId);
            }
            catch (DocumentServiceException)
            {
                // Service exceptions such as the CheckOut error above pass through unchanged,
                // while other errors go to HandleError.
                throw;
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }
        }

        /// <summary>
        /// Removes one project item from the vault and the master project, holding a transaction
        /// lock on the item's project part for the duration of the removal.
        /// </summary>
        public override void RemoveProjectItem(PnPProjectItem projectItem)
        {
            if (m_login == null)
                throw new DocumentServiceException(ErrorCode.Connect);

            ThrowIfNoPermissions(PermissionsToManageProjectStructure);

            // An item that never reached the server is skipped silently, since there is nothing to
            // remove.
            if (!WasAddedToServer(projectItem))
                return;

            try
            {
                PlantProject plantProject = null;

                if (projectItem.OwnerProject != null)
                    plantProject = projectItem.OwnerProject.OwnerPlantProject;
                
                // Cache expiry wraps the lock, so cached vault state is discarded after the lock
                // has been released.
                using (new ExpireCache(this))
                {
                    // The lock is scoped to the owning project's part name and labelled with the
                    // operation, so other changes to that part are held off until the removal
                    // ends.
                    using (new TransactionLock(plantProject, this, projectItem.OwnerProject.PartName, "RemoveProjectItem"))
                    {
                        // Remove from plant data server
                        if (projectItem is PnPProjectDrawing)
                            RemoveProjectDrawing(projectItem as PnPProjectDrawing);
                        else if (projectItem is PnPProjectMiscItem)
                            RemoveProjectMisc(projectItem as PnPProjectMiscItem);
                        else if (projectItem is PnPProjectSpecItem)
                            RemoveProjectSpec(projectItem as PnPProjectSpecItem);
                        else if (projectItem is PnPProjectFolder)
                            RemoveProjectFolder(projectItem as PnPProjectFolder);
                        else
                            throw new DocumentServiceException(ErrorCode.InvalidArgument);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }
        }

        public override void RemoveProjectItem(PnPProjectItem projectItem, bool isRecycle)
        {
            RemoveProjectItem(projectItem);
        }

        /// <summary>
        /// Each item is removed through a separate call with its own lock; a failure in one item
        /// goes to HandleError inside that call, and the loop continues only if HandleError
        /// returns.
        /// </summary>
        public override void RemoveProjectItems(PnPProjectItem[] projectItems, bool isRecycle)
        {
            foreach (PnPProjectItem pi in projectItems)
                RemoveProjectItem(pi);
        }
        #endregion

        #region Remove Project Items
        /// <summary>
        /// Resolves the master copy of a local drawing and removes it through the master-side
        /// overloads, passing the local file path and the drawing folder.
        /// </summary>
        internal void RemoveProjectDrawing(PnPProjectDrawing dwg)
        {
            Project proj = dwg.OwnerProject;
            String projectPartName = GetProjectItemPartName(dwg);
            Project master_proj = GetMasterProjectPart(projectPartName, true);

            // A missing master part raises the Exist error code.
            if (master_proj == null)
                throw new DocumentServiceException(ErrorCode.Exist);

            // The master drawing is matched by Guid, and its own Id in the master database is then
            // used to look up the vault ids.
            PnPProjectDrawing master_dwg = master_proj.GetDwgFile(dwg.Guid);

            if (master_dwg == null)
                throw new DocumentServiceException(ErrorCode.InvalidData);

            RemoveMasterProjectDrawing(master_dwg, this.LocalResolvedFilePath(dwg), proj.ProjectDwgDirectoryRelative);
        }

        internal void RemoveMasterProjectDrawing(PnPProjectDrawing pfile,
                                                 String localitempath,
                                                 String dwgrelfolder)
        {
            Project project = pfile.OwnerProject;
            long fileId = -1;
            long masterid = -1;

            // The vault ids come from the master project's datalinks; if they are absent, the
            // drawing is treated as invalid data.
            if (!GetVaultFileIds(project, pfile.Id, out masterid, out fileId))
                throw new DocumentServiceException(ErrorCode.InvalidData);

            RemoveMasterProjectDrawing(pfile, masterid, fileId, localitempath, dwgrelfolder, true);
        }

        internal void RemoveMasterProjectDrawing(PnPProjectDrawing pfile,
                                                 long masterid,
                                                 long fileid,
                                                 String localitempath,
                                                 String dwgrelfolder,
                                                 bool bRemoveItem)
        {
            // Removal goes through RenameMasterProjectFile with String.Empty as the new name, and
            // bRemoveItem is forwarded to it.
            RenameMasterProjectFile(pfile, masterid, fileid, localitempath, dwgrelfolder, String.Empty, true, bRemoveItem);
        }

		/// <summary>
		/// Resolves the master copy of a misc item by Guid; a missing part raises Exist, and a
		/// missing item or one of another type raises InvalidData.
		/// </summary>
		internal void RemoveProjectMisc(PnPProjectMiscItem misc)
        {
            Project proj = misc.OwnerProject;
            String projectPartName = GetProjectItemPartName(misc);
            Project master_proj = GetMasterProjectPart(projectPartName, true);

            if (master_proj == null)
                throw new DocumentServiceException(ErrorCode.Exist);

            PnPProjectMiscItem master_p = master_proj.GetProjectItem(misc.Guid) as PnPProjectMiscItem;

            if (master_p == null)
                throw new DocumentServiceException(ErrorCode.InvalidData);

            String fpath = this.LocalResolvedFilePath(misc);
            RemoveMasterProjectMisc(master_p, fpath, proj.ProjectDwgDirectoryRelative);
        }

        /// <summary>
        /// Same resolution as RemoveProjectMisc, applied to spec items.
        /// </summary>
        internal void RemoveProjectSpec(PnPProjectSpecItem spec)
        {
            Project proj = spec.OwnerProject;
            String projectPartName = GetProjectItemPartName(spec);
            Project master_proj = GetMasterProjectPart(projectPartName, true);

            if (master_proj == null)
                throw new DocumentServiceException(ErrorCode.Exist);

            PnPProjectSpecItem master_p = master_proj.GetProjectItem(spec.Guid) as PnPProjectSpecItem;

            if (master_p == null)
                throw new DocumentServiceException(ErrorCode.InvalidData);

            String fpath = this.LocalResolvedFilePath(spec);
            RemoveMasterProjectSpec(master_p, fpath, proj.ProjectDwgDirectoryRelative);
        }

        /// <summary>
        /// Deletes a misc file by making it checked out, then checking it back in under a unique
        /// ".del" name, hidden and with the comment "Deleted", and finally removing the item from
        /// the master project.
        /// </summary>
        internal void RemoveMasterProjectMisc(PnPProjectMiscItem pfile,
                                            String localitempath, String dwgrelfolder)
        {
            Project project = pfile.OwnerProject;

            long fileId = -1;
            long masterid = -1;
            try
            {
                if (!GetVaultFileIds(project, pfile.Id, out masterid, out fileId))
                    throw new DocumentServiceException(ErrorCode.InvalidData);

                // The file is fetched by the current file id; the master id is taken from this
                // object later on.
                Connectivity.WebServices.File file = GetFileById(fileId);
                Exception lastErr = null;

                String path_only = Path.GetDirectoryName(localitempath);

                Boolean isCheckedOut = false;
                Connectivity.WebServices.ByteArray newcontent = null;
                long folderid = -1;

                // The vault folder is resolved from the item and the drawing folder; its latest
                // file list is needed below to pick an unused name.
                Connectivity.WebServices.Folder folder = GetFileVaultFolder(pfile, dwgrelfolder);
                if (folder == null)
                    throw new DocumentServiceException(ErrorCode.FolderNotFound);
                folderid = folder.Id;

                try
                {
                    // A checkout already held at this local path counts as checked out, so it is
                    // not requested a second time.
                    if (CheckedOutInLocation(file, localitempath))
                    {
                        isCheckedOut = true;
                    }

                    if (!isCheckedOut)
                    {
                        // The checkout carries the comment "Plant Project" and targets the local
                        // item path.
                        CheckoutFile(file.Id,
                             Connectivity.WebServices.CheckoutFileOptions.None,
                             Environment.MachineName,
                             localitempath,
                             "Plant Project", false, out newcontent, LocalResolvedFilePath(pfile));

                        isCheckedOut = true;
                    }
                }
                catch (Exception ex)
                {
                    lastErr = ex;
                }

                // A failed checkout is wrapped in a CheckOut error that keeps the original
                // exception as its cause.
                if (!isCheckedOut)
                    throw new DocumentServiceException(ErrorCode.CheckOut, lastErr);

                if (file != null)
                {
                    // All latest file names in the folder go into a case-insensitive set, so that
                    // the deleted name cannot collide with an existing file even when the letter
                    // case differs.
                    Connectivity.WebServices.File[] files = m_serviceManager.DocumentService.GetLatestFilesByFolderId(folderid, true);

                    Dictionary<String, Int32> all_files = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

                    foreach (Connectivity.WebServices.File f in files)
                        all_files[f.Name] = 0;

                    Connectivity.WebServices.ByteArray ba = new Connectivity.WebServices.ByteArray();
                    // The checked-in content is the local file if it exists, otherwise an empty
                    // byte array.
                    if (File.Exists(LocalResolvedFilePath(pfile)))
                        ba.Bytes = ReadAllBytes(LocalResolvedFilePath(pfile));
                    else
                        ba.Bytes = new Byte[0];

                    // For example, Pump.dwg becomes Pump.dwg.del; EnsureUnique then adjusts that
                    // name if the folder already holds it.
                    String basename = String.Format("{0}.del", file.Name);
                    basename = EnsureUnique(basename, all_files);

                    // The check-in renames the file and sets it hidden, so the file leaves normal
                    // view while its versions stay in the vault.
                    CheckinFile(file.MasterId, "Deleted", false,
                        DateTime.Now,
                        null, null, false, basename, Connectivity.WebServices.FileClassification.None,
                        true, ba, null);
                }

                // The master item is removed only after the vault step has succeeded, so a failed
                // check-in leaves the master project unchanged.
                project.RemoveProjectItem(pfile.Guid);
            }
            catch (DocumentServiceException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Unlike the add methods, the error is rethrown after HandleError, so callers
                // always see the failure.
                HandleError(ex);
                throw;
            }
        }

        /// <summary>
        /// Removes a spec and its .pspc companion from the vault through DeleteByRename, the
        /// companion first, and then drops the spec from the master project.
        /// </summary>
        internal void RemoveMasterProjectSpec(PnPProjectSpecItem pfile,
                                            String localitempath, String dwgrelfolder)
        {
            Project project = pfile.OwnerProject;

            long fileId = -1;
            long masterid = -1;
            try
            {
                if (!GetVaultFileIds(project, pfile.Id, out masterid, out fileId))
                    throw new DocumentServiceException(ErrorCode.InvalidData);

                Connectivity.WebServices.File specfile = GetFileById(fileId);

                Connectivity.WebServices.Folder folderTarget = GetFileVaultFolder(pfile, dwgrelfolder);
                if (folderTarget == null)
                    throw new DocumentServiceException(ErrorCode.FolderNotFound);

                if (specfile != null)
                { // remove pspc
                    // The companion is expected beside the local spec under the .pspc extension,
                    // for example Piping.pspx gives Piping.pspc.
                    String expFilename = Path.ChangeExtension(localitempath, ".pspc");
                    Connectivity.WebServices.File pspcfile = GetPspcFileByPspx(specfile, expFilename);
                    // The companion is handled first, with the checked-out flag false; the spec
                    // then gets a flag that tells whether it is already checked out at its local
                    // path.
                    DeleteByRename(folderTarget, pspcfile, expFilename, false);

                    DeleteByRename(folderTarget, specfile, localitempath,
                        CheckedOutInLocation(specfile, localitempath));
                }

                // As with misc items, the master project entry is removed only after both vault
                // deletions have returned.
                project.RemoveProjectItem(pfile.Guid);
            }
            catch (DocumentServiceException)
            {
                throw;
            }
            catch (Exception ex)
            {
                HandleError(ex);
                throw;
            }
        }
        #endregion

        #endregion
    }
}

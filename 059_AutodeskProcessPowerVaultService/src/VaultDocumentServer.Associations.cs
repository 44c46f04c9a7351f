/*
 * Keeps a plant project's files in step with the Vault server. It renames a file, or retires it
 * under a unique ".del" name, by checking in its content, relations (.rel) and visualization files
 * together. It also pushes drawing data between the master and local DataLinksManagers, checks a
 * local drawing against the project record, reads sync ids and workgroups, finds and downloads
 * xref attachments, and resolves the Vault folder for a project file. RenameMasterProjectFile is
 * the main path: it resolves the folder with GetFileVaultFolder, tests checkouts with
 * CheckedOutInLocation, and finds related files through GetLatestRelationsFile and
 * GetLatestVisualizationFile, which rely on AssocToRelFile and AssocToVizFile. It then records the
 * new ids with UpdateClientFileId and UpdateServerFileId. The members share the ServiceManager
 * connection, m_plantSyncGuid, m_login and the static s_bFrameworkInitialized flag.
 */
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Common;


using System;
using System.Collections.Generic;
using System.IO;

using Autodesk.AutoCAD.DatabaseServices;

using File = Autodesk.Connectivity.WebServices.File;


namespace Autodesk.ProcessPower.VaultService
{
    public partial class VaultDocumentServer : Autodesk.ProcessPower.ProjectManager.DocumentServer, IDisposable
    {

        #region Vault File Functions

        /// <summary>
        /// Renames a project file in the Vault, or retires it when bDeleting is set. It first
        /// checks out the content file and its .rel file; if that fails it throws before anything
        /// changes. It then updates the master project database when asked, and checks in the
        /// content file under newname or a unique "&lt;name&gt;.del". When deleting, it does the
        /// same for the visualization file. It checks in the .rel file under the matching name,
        /// checks the new content version out again if it was checked out at localitempath before,
        /// and finally writes the new ids into pLocalFile.
        /// </summary>
        internal void RenameMasterProjectFile(PnPProjectFile pfile,
            long masterid, long fileid,
            string localitempath, string dwgrelfolder, string newname,
            bool bDeleting, bool bUpdateMasterDatabase,
            PnPProjectFile pLocalFile = null
        )
        {
            // The owner project is the database that gets the removal or rename when
            // bUpdateMasterDatabase is set.
            Project prj = pfile.OwnerProject;
            // Stays null when deleting. When renaming it becomes the new local path (localdir +
            // newname), which is passed to CheckinFile and reused as the target of the later
            // re-checkout.
            string relationsFilename = null;
            try
            {
                File cfile = null;
                // Deleting tolerates a content file that is no longer found. When cfile is null,
                // rfile and vfile are never looked up, so only the project database step can run.
                if (bDeleting)
                {
                    cfile = TryGetFileById(fileid);
                }
                else
                {
                    cfile = GetFileById(fileid);
                }
                File rfile = null;
                if (cfile != null)
                {
                    // The relations file is found from the masterid argument, not from
                    // cfile.MasterId.
                    rfile = GetLatestRelationsFile(masterid);
                }

                // Keeps the content checkout error so it can become the inner exception of
                // VaultDownloadAssocsFailed below.
                Exception coex = null;
                bool bDoUpdate = false;
                // True only when this call made the content checkout, so a failed relations
                // checkout undoes only that checkout and never one the user already held.
                bool cofile_havecheckedoutversion = false;
                string localdir = Path.GetDirectoryName(localitempath);
                ByteArray cfile_newbits = null;
                long destContentFolderId = -1;
                // The folder comes from the project folder's stored Vault id, from the file's
                // relative path, or from dwgrelfolder, in that order. A null result stops the
                // operation before any checkout is made.
                Autodesk.Connectivity.WebServices.Folder contFolder = GetFileVaultFolder(pfile, dwgrelfolder);
                if (contFolder == null)
                {
                    // this should only happen for the first dwg in the plantproj
                    throw new DocumentServiceException(ErrorCode.VaultProjectFolderMissing, null);
                }
                // Used only when deleting, to list the names already in the target folder so the
                // ".del" names do not collide.
                destContentFolderId = contFolder.Id;
                bool cofile_unedit = false;
                try
                {
                    // Three cases. A missing content file needs no checkout. A file already
                    // checked out on this machine at localitempath reuses that checkout; when
                    // renaming, it is marked for re-checkout after the check-in. Any other file is
                    // checked out here. For example, a file checked out by another machine is
                    // checked out again here, and if that checkout throws, bDoUpdate stays false.
                    if (cfile == null)
                    {
                        // new content file, don't need to checkout yet
                        bDoUpdate = true;
                    }
                    else if (CheckedOutInLocation(cfile, localitempath))
                    {
                        // if renaming (non-deleting) then the result (after the checkin) will still be checked out, so we need to re-checkout later
                        if (!bDeleting)
                        {
                            cofile_unedit = true;
                        }
                        bDoUpdate = true;
                    }
                    if (!bDoUpdate)
                    {
                        // Checks out to localitempath. If this throws, the catch below leaves
                        // bDoUpdate false, and the method then throws VaultDownloadAssocsFailed.
                        CheckoutFile(cfile.Id, CheckoutFileOptions.None,
                            Environment.MachineName, localitempath, "Plant Project",
                            false, out cfile_newbits, localitempath);
                        bDoUpdate = true;
                        cofile_havecheckedoutversion = true;
                    }
                }
                catch (Exception e)
                {
                    coex = e;
                }
                // The .rel file must also be checked out before any check-in, so a half-finished
                // rename is not left behind. The out buffer is shared; only the value from the
                // later visualization checkout is read afterwards.
                if (bDoUpdate && rfile != null)
                {
                    try
                    {
                        CheckoutFile(rfile.Id, CheckoutFileOptions.None,
                            Environment.MachineName, localitempath, bDeleting ? "Removing project file from plant project" : "Renaming project file",
                            false, out cfile_newbits, null);
                    }
                    catch (Exception e)
                    {
                        // Clearing bDoUpdate makes the method throw VaultDownloadAssocsFailed
                        // after HandleError runs. That exception wraps only an earlier content
                        // checkout error, and is null when there was none.
                        bDoUpdate = false;
                        if (cofile_havecheckedoutversion)
                        {
                            UndoCheckoutFile(cfile.MasterId, false, out cfile_newbits, LocalResolvedFilePath(pfile));
                        }
                        HandleError(e);
                    }
                }
                if (!bDoUpdate)
                {
                    throw new DocumentServiceException(ErrorCode.VaultDownloadAssocsFailed, coex);
                }
                // The project database is changed only after both checkouts succeed and before any
                // check-in. A later check-in failure therefore leaves the database already renamed
                // or the item already removed.
                if (bUpdateMasterDatabase)
                {
                    if (bDeleting)
                    {
                        prj.RemoveProjectItem(pfile.Guid);
                    }
                    else
                    {
                        // The directory parts of the absolute and relative names are kept and only
                        // the file name is replaced. For example, C:\P\dwgs\A.dwg with newname
                        // B.dwg becomes C:\P\dwgs\B.dwg. UniversalFileName is cleared.
                        var pLocalFileUpdate = prj.GetProjectItem(pfile.Guid) as PnPProjectFile;
                        pLocalFileUpdate.Name = newname;
                        pLocalFileUpdate.AbsoluteFileName = Path.Combine(Path.GetDirectoryName(pLocalFileUpdate.AbsoluteFileName), newname);
                        pLocalFileUpdate.RelativeFileName = Path.Combine(Path.GetDirectoryName(pLocalFileUpdate.RelativeFileName), newname);
                        pLocalFileUpdate.UniversalFileName = String.Empty;
                        prj.UpdateProjectItem(pLocalFileUpdate, true);
                    }
                }
                File newvisrelfile = null;
                // A case-insensitive set of names, filled only when deleting, from the latest
                // files in the content folder. The same set is passed to EnsureUnique for the
                // content, visualization and relations ".del" names.
                Dictionary<string, int> somednames = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                File vfile = null;
                if (cfile != null)
                {
                    string newcfilename = cfile.Name;
                    ByteArray cfile_curbits;
                    if (bDeleting)
                    {
                        Autodesk.Connectivity.WebServices.File[] existingFiles =
                            m_serviceManager.DocumentService.GetLatestFilesByFolderId(destContentFolderId, true);
                        somednames = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                        foreach (Autodesk.Connectivity.WebServices.File eFile in existingFiles)
                        {
                            somednames[eFile.Name] = 0;
                        }
                        // For example, "A.dwg" becomes "A.dwg.del", which EnsureUnique then checks
                        // against the folder's existing names.
                        newcfilename = string.Format("{0}.del", cfile.Name);
                        newcfilename = EnsureUnique(newcfilename, somednames);
                        // The visualization file is looked up only here, so it is processed only
                        // when deleting.
                        vfile = GetLatestVisualizationFile(cfile.MasterId);
                    }
                    else
                    {
                        newcfilename = newname;
                        relationsFilename = Path.Combine(localdir, newcfilename);
                    }
                    bool rewritepreservetime = false;
                    cfile_curbits = new ByteArray();
                    // The bits to check in come from the local copy when it exists; otherwise the
                    // current Vault content is downloaded and checked in under the new name.
                    if (System.IO.File.Exists(localitempath))
                    {
                        cfile_curbits.Bytes = ReadAllBytes(localitempath);
                        // When renaming a local copy whose write time still equals the Vault
                        // ModDate, the time is restored after check-in to the new version's
                        // ModDate, so the copy still matches the server.
                        if (!bDeleting && System.IO.File.GetLastWriteTime(localitempath) == cfile.ModDate)
                        {
                            rewritepreservetime = true;
                        }
                    }
                    else
                    {
                        DownloadFile(cfile, out cfile_curbits, null);
                    }
                    // The returned new version (newvisrelfile) is used later for the .rel
                    // dependency, the re-checkout and the id sync. It stays null when there was no
                    // content file.
                    newvisrelfile = CheckinFile(cfile.MasterId, bDeleting ? "Deleted" : "Updated",
                        false, DateTime.Now, null, null, false,
                        newcfilename, FileClassification.None, bDeleting ? true : false, cfile_curbits,
                        relationsFilename
                    );
                    if (rewritepreservetime)
                    {
                        // reset the withdrawn local copy's modtime, that will have been changed when vault wrote the "final" version
                        SetLastWriteTimeForced(localitempath, newvisrelfile.ModDate);
                    }
                }
                if (vfile != null)
                {
                    if (bDeleting)
                    {
                        // this is needed for versions prior to 2011 version of plant
                        // we have to checkout and checkin the vizfiles
                        // so that if a user purges the deleted proj it will
                        // also purge the visfiles or vault purge-undelete will flake out
                        string newvfilename = string.Empty;
                        // The visualization file gets a ".del" name that is unique against the
                        // same folder name set as the content file.
                        newvfilename = string.Format("{0}.del", vfile.Name);
                        newvfilename = EnsureUnique(newvfilename, somednames);
                        // we must "disconnect" the vizfile for deletion
                        CheckoutFile(vfile.Id, CheckoutFileOptions.None,
                            Environment.MachineName, localitempath, "Plant Project",
                            true, out cfile_newbits, null);
                        // Checks in the visualization file with the bits from its own checkout
                        // just above, under the DesignVisualization classification.
                        CheckinFile(vfile.MasterId, "Deleted",
                            false, DateTime.Now, null, null, false,
                            newvfilename, FileClassification.DesignVisualization, true, cfile_newbits,
                            null
                        );
                    }
                }

                // Runs only when a relations file was found, which requires a content file to
                // exist.
                if (rfile != null)
                {
                    // update the .rel file
                    string relfilename = rfile.Name;
                    FileAssocParam[] relassocparams = null;
                    if (bDeleting)
                    {
                        relfilename = string.Format("{0}.del", rfile.Name);
                        relfilename = EnsureUnique(relfilename, somednames);
                    }
                    else
                    {
                        // When renaming, the .rel file follows the new content name. For example,
                        // B.dwg gives B.dwg.rel, with a single dependency on the new content
                        // version.
                        relfilename = string.Format("{0}.rel", newname);

                        relassocparams = new FileAssocParam[1];

                        relassocparams[0] = new FileAssocParam();
                        relassocparams[0].CldFileId = newvisrelfile.Id;
                        // The expected path is the content folder's full Vault path plus the new
                        // version's name, for example "$/Proj/dwgs/B.dwg".
                        relassocparams[0].ExpectedVaultPath = string.Format("{0}/{1}", contFolder.FullName, newvisrelfile.Name);
                        relassocparams[0].RefId = null;
                        relassocparams[0].Source = null;
                        relassocparams[0].Typ = AssociationType.Dependency;
                    }
                    // The .rel content is downloaded fresh and checked in as it is. Only its name
                    // and, when renaming, its association change.
                    ByteArray rel_curbits = null;
                    DownloadFile(rfile, out rel_curbits, null);
                    CheckinFile(rfile.MasterId, bDeleting ? "Deleted" : "Updated",
                        false, DateTime.Now, relassocparams, null, false,
                        relfilename, FileClassification.None, true, rel_curbits,
                        null
                    );
                }
                // Restores the checkout the user held before the rename, now at the new local path
                // relationsFilename.
                if (cofile_unedit)
                {
                    // check out the new version
                    CheckoutFile(newvisrelfile.Id, CheckoutFileOptions.None,
                        Environment.MachineName, relationsFilename, "Plant Project",
                        false, out cfile_newbits, relationsFilename
                    );
                    // update the .rel so that client will recognize the file is checked out
                    newvisrelfile.CheckedOut = true;
                }
                // Ids are synced only when the caller passed a local item and a content check-in
                // produced a new version.
                if (newvisrelfile != null && pLocalFile != null)
                {
                    // sync remaining ids regardless of client & server values
                    var lP_Ts = this.GetProjectItemTimestamp(pLocalFile, true);

                    // Client and server records get the same ids and the same timestamp taken just
                    // above.
                    this.UpdateClientFileId(pLocalFile, newvisrelfile, lP_Ts);
                    this.UpdateServerFileId(pLocalFile, newvisrelfile, lP_Ts);
                }

            }
            catch (Exception e)
            {
                // HandleError runs first; the bare throw then passes the original exception on
                // with its stack.
                HandleError(e);
                throw;
            }
        }


        /// <summary>
        /// Merges one drawing's data from localdlm into masterdlm and returns the merged row ids.
        /// It returns null when both ids are zero or less; a single non-positive id just leaves
        /// that side's id array empty. Conflicts are reported through the ref argument. If the
        /// merge throws while the SyncHandlerHelper reports the sync as canceled, the error becomes
        /// SyncCanceled; otherwise it is rethrown as it is.
        /// </summary>
        private PnPRowIdArray UpdateMasterDrawing(
            DataLinksManager masterdlm,
            DataLinksManager localdlm,
            int masterid,
            int localid,
            SyncType syncType,
            SyncHandler syncHandler,
            ref PnPSyncConflicts conflicts)
        {
            PnPRowIdArray localDwgIds = new PnPRowIdArray();
            PnPRowIdArray masterDwgIds = new PnPRowIdArray();
            if (masterid <= 0 && localid <= 0)
            {
                return null;
            }
            if (masterid > 0)
            {
                masterDwgIds.AddLast(masterid);
            }
            if (localid > 0)
            {
                localDwgIds.AddLast(localid);
            }
            PnPRowIdArray mergeprr = null;

            using (SyncHandlerHelper singlestartupdate =
                    new SyncHandlerHelper(masterdlm, localdlm, syncType, syncHandler))
            {
                try
                {
                    // The tag update helper wraps the merge, and its settings come from
                    // UseLocalMasterCache.
                    using (TagUpdateHelper ruphelp = new TagUpdateHelper(this.UseLocalMasterCache, false, masterdlm))
                    {
                        mergeprr = masterdlm.UpdateDrawings(masterDwgIds, localdlm, localDwgIds, ref conflicts);
                    }
                }
                catch (System.Exception)
                {
                    if (singlestartupdate.Canceled)
                    {
                        throw new DocumentServiceException(ErrorCode.SyncCanceled, null);
                    }
                    throw;
                }
            }
            return mergeprr;
        }

        /// <summary>
        /// Runs in the opposite direction to UpdateMasterDrawing: master rows for the drawing are
        /// merged into the local database, with SyncType.DbToDb and no sync handler. The returned
        /// rows are then accepted in the local PnPDatabase. Any conflicts are discarded, and empty
        /// id arrays are not rejected.
        /// </summary>
        private void UpdateLocalDrawingData(
            DataLinksManager masterdlm,
            DataLinksManager localdlm,
            int masterid,
            int localid)
        {
            PnPRowIdArray localDwgIds = new PnPRowIdArray();
            PnPRowIdArray masterDwgIds = new PnPRowIdArray();
            PnPSyncConflicts conflicts = null;
            if (masterid > 0)
            {
                masterDwgIds.AddLast(masterid);
            }
            if (localid > 0)
            {
                localDwgIds.AddLast(localid);
            }
            using (SyncHandlerHelper singlestartupdate =
                    new SyncHandlerHelper(localdlm, masterdlm, SyncType.DbToDb, null))
            {
                PnPRowIdArray mergeprr = localdlm.UpdateDrawings(localDwgIds, masterdlm, masterDwgIds, ref conflicts);
                PnPDatabase pnpdb = localdlm.GetPnPDatabase();
                pnpdb.AcceptChanges(mergeprr);
            }
        }

        /// <summary>
        /// Writes the Vault file's master id, version id, checkout state and cloaked flag onto the
        /// master project part's copy of the item, found by the item's Guid. The first of the two
        /// trailing flags is true here and false in UpdateClientFileId.
        /// </summary>
        internal void UpdateServerFileId(
            PnPProjectItem item,
            File mfile,
            long? ts)
        {
            CheckOutState cstate = mfile.CheckedOut ? CheckOutState.CheckedOut : CheckOutState.NotCheckedOut;
            string basename = GetProjectItemPartName(item);
            PnPProjectItem mitem = GetMasterProjectPart(basename, true).GetProjectItem(item.Guid);
            this.SetFileIdsForProjectItem(mitem, basename, (long?)mfile.MasterId, (long?)mfile.Id, null, cstate, mfile.Cloaked, ts, true, true);
        }

        /// <summary>
        /// Writes the same ids and state onto the caller's local item, with the first trailing flag
        /// false to mark the client side.
        /// </summary>
        private void UpdateClientFileId(
            PnPProjectItem item,
            File mfile,
            long? ts)
        {
            string basename = GetProjectItemPartName(item);
            CheckOutState cstate = mfile.CheckedOut ? CheckOutState.CheckedOut : CheckOutState.NotCheckedOut;
            this.SetFileIdsForProjectItem(item, basename, (long?)mfile.MasterId, (long?)mfile.Id, null, cstate, mfile.Cloaked, ts, false, true);
        }


        /// <summary>
        /// Checks that the local drawing file belongs to this project item and is not stale. It
        /// returns quietly for a null item or a missing local file. It throws
        /// VaultCheckoutNotNeeded when the fingerprint Guid differs or either save timestamp is
        /// missing, and VaultCheckoutClientDrawingStale when the cached and in-drawing timestamps
        /// differ. It returns normally only when all of these match.
        /// </summary>
        private void VerifyProjectDrawing(PnPProjectDrawing dwg)
        {

            if (dwg == null)
            {
                return;
            }
            
            string localpath = LocalResolvedFilePath(dwg);
            if (!System.IO.File.Exists(localpath))
            {
                return;
            }
            Autodesk.ProcessPower.ProjectManager.Project prj = dwg.OwnerProject;
            // Files not yet under document control need the check-out, check-in and add
            // permissions before they are checked.
            if (!IsUnderDocumentControl(dwg))
            {
                this.ThrowIfNoPermissions(PermissionsToCheckOutCheckInAddFileFolder);
            }

            List<Tuple<string, string>> pnpProperties = new List<Tuple<string, string>>();
            pnpProperties.Add(new Tuple<string, string>("DRAWING_NAME", localpath));
            bool isdocopen = false;
            // isdocopen reports whether the database came from a drawing already open in the
            // editor. This decides whether the finally block disposes it.
            Database acdb = PnPProjectUtils.GetDatabase(localpath, FileShare.ReadWrite, ref isdocopen);
            if (acdb == null)
            {
                // this happens when you move the drawing on top of itself
                throw new DocumentServiceException(ErrorCode.VaultDownloadDrawingFailed, pnpProperties, null);
            }
            try
            {
                if (string.Compare(dwg.Guid, acdb.FingerprintGuid, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    throw new DocumentServiceException(ErrorCode.VaultCheckoutNotNeeded, pnpProperties, null);
                }
                // Compares the save timestamp cached in the project's DataLinksManager with the
                // one stored inside the drawing itself.
                Guid? pnpTS = prj.DataLinksManager.GetDwgSaveTimestampGuidFromCache(dwg.Id);
                if (pnpTS == null)
                {
                    throw new DocumentServiceException(ErrorCode.VaultCheckoutNotNeeded, pnpProperties, null);
                }
                Guid? almTS = DataLinksManager.GetDwgSaveTimestampGuidFromDrawing(acdb);
                if (almTS == null)
                {
                    throw new DocumentServiceException(ErrorCode.VaultCheckoutNotNeeded, pnpProperties, null);
                }
                if (pnpTS.Value.CompareTo(almTS.Value) != 0)
                {
                    throw new DocumentServiceException(ErrorCode.VaultCheckoutClientDrawingStale, pnpProperties, null);
                }
            }
            finally
            {
                // Only a database opened just for this check is disposed; one belonging to an open
                // document is left alone.
                if (acdb != null && isdocopen == false)
                {
                    acdb.Dispose();
                }
            }
        }

        #endregion


        #region Vault Metadata Functions

        /// <summary>
        /// Builds the Vault path of the metadata anchor under the project folder, with backslashes
        /// turned into slashes. For example, folder "$/Proj" with anchor "a\b.xml" gives
        /// "$/Proj/a/b.xml". Returns null when no file with a positive id is found.
        /// </summary>
        private File GetMetadataAnchorFile(PlantProject prj)
        {
            string prjankpath = Path.Combine(prj.ProjectFolderPath, MetadataAnchor);

            VaultDocFolder prjfolder = GetProjectFolder() as VaultDocFolder;
            File curprjanchor = null;
            string[] ankpath = new string[] { string.Format("{0}/{1}", prjfolder.Folder.FullName, MetadataAnchor.Replace('\\', '/')) };
            Autodesk.Connectivity.WebServices.File[] resultprjankfiles = ServiceManager.DocumentService.FindLatestFilesByPaths(ankpath);
            if (resultprjankfiles != null && resultprjankfiles[0] != null && resultprjankfiles[0].Id > 0)
            {
                curprjanchor = resultprjankfiles[0];
            }
            return curprjanchor;
        }

        /// <summary>
        /// Returns true only when there are several workgroups, the file's sync property differs
        /// from syncid, and the last two version entries have the same lifecycle state name. A
        /// single version is compared with an empty string. A workgroup query that fails or returns
        /// null, or exactly one workgroup, gives false.
        /// </summary>
        private bool IsFileProjectDataPossiblyNotOnSite(File file, string syncid)
        {         
            try
            {
                Wkgrp[] res = ServiceManager.ReplicationService.GetAllWorkgroups();
                if (res == null || res.Length == 1)
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            if (SyncIdsEqual(syncid, file.Id))
            {
                return false;
            }
            Autodesk.Connectivity.WebServices.File[] allver = ServiceManager.DocumentService.GetFilesByMasterId(file.MasterId);
            // The last element returned by GetFilesByMasterId is taken as the newest version and
            // the one before it as the previous version.
            string newstate = allver[allver.Length - 1].FileLfCyc.LfCycStateName;
            string prevstate = allver.Length > 1 ? allver[allver.Length - 2].FileLfCyc.LfCycStateName : String.Empty;
            return String.Compare(newstate, prevstate, StringComparison.Ordinal) == 0;
        }

        /// <summary>
        /// Reads the m_plantSyncGuid property of the file version and compares it with syncid,
        /// ignoring case. It gives false when syncid is empty, the property definition is null, or
        /// the property has no string value.
        /// </summary>
        private bool SyncIdsEqual(string syncid, long fid)
        {
            bool retval = false;
            if (!string.IsNullOrEmpty(syncid) && m_plantSyncGuid != null)
            {
                Autodesk.Connectivity.WebServices.PropInst[] propinsts = ServiceManager.PropertyService.GetProperties(
                        "FILE",
                        new long[] { fid },
                        new long[] { m_plantSyncGuid.Id }
                        );
                string vsyncid = null;
                if (propinsts != null && propinsts.Length != 0)
                {
                    vsyncid = propinsts[0].Val as string;
                }
                if (!string.IsNullOrEmpty(vsyncid))
                {
                    retval = string.Compare(syncid, vsyncid, StringComparison.OrdinalIgnoreCase) == 0;
                }
            }
            return retval;
        }

        #endregion


        #region Static

        /// <summary>
        /// The static flag makes repeat calls return at once. The application name is set only when
        /// the library has none after Initialize.
        /// </summary>
        internal static void InitializeVaultClientFramework()
        {

            if (s_bFrameworkInitialized)
            {
                return;
            }
            Autodesk.DataManagement.Client.Framework.Library.Initialize(true);
            if (string.IsNullOrEmpty(Autodesk.DataManagement.Client.Framework.Library.ApplicationName))
            {
                Autodesk.DataManagement.Client.Framework.Library.ApplicationName = "AutoCAD Plant 3D";
            }
            s_bFrameworkInitialized = true;
            return;
        }

        #endregion

        #region Xrefs

        /// <summary>
        /// Returns this file's child attachment associations that have the source "AutoCAD Plant",
        /// each as an "XREF" ProjectFileAssociation that uses partname for both parent and child
        /// part. When fileId is zero or less, the latest version by master id is used; otherwise
        /// the exact version. An empty result gives an empty list.
        /// </summary>
        private List<ProjectFileAssociation> GetXrefAssociations(
            DocFile doc,
            string partname,
            string pitemguid,
            DocVersion ver,
            long materId,
            long fileId)
        {
            List<ProjectFileAssociation> retval = new List<ProjectFileAssociation>();
            Autodesk.Connectivity.WebServices.FileAssocArray[] fassocarrarr = null;
            if (fileId <= 0)
            {
                long[] tmid = new long[] { materId };
                fassocarrarr = ServiceManager.DocumentService.GetLatestFileAssociationsByMasterIds(
                    tmid,
                    FileAssociationTypeEnum.None, false, // parent
                    FileAssociationTypeEnum.Attachment, false,  // child
                    false, true, false
                );
            }
            else
            {
                long[] tfid = new long[] { fileId };
                fassocarrarr = ServiceManager.DocumentService.GetFileAssociationsByIds(
                    tfid,
                    FileAssociationTypeEnum.None, false,
                    FileAssociationTypeEnum.Attachment, false,
                    false, true
                );
            }
            if (fassocarrarr == null || fassocarrarr.Length == 0)
            {
                return retval;
            }
            // Only one id is queried, so only the first association array is read.
            Autodesk.Connectivity.WebServices.FileAssocArray fassocarr = fassocarrarr[0];
            if (fassocarr != null)
            {
                if (fassocarr.FileAssocs != null)
                {
                    foreach (Autodesk.Connectivity.WebServices.FileAssoc fassoc in fassocarr.FileAssocs)
                    {
                        Autodesk.Connectivity.WebServices.File cfile = fassoc.CldFile;
                        VaultDocFile vcfile = MakeVaultDocFile(cfile);
                        VaultDocVersion vcver = MakeVaultDocVersion(cfile);
                        if (string.Compare(fassoc.Source, "AutoCAD Plant", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            retval.Add(new ProjectFileAssociation(
                                                            partname,
                                                            pitemguid,
                                                            doc,
                                                            ver,
                                                            partname,
                                                            fassoc.RefId,
                                                            vcfile,
                                                            vcver,
                                                            "XREF")
                                );
                        }

                    }
                }
            }
            return retval;
        }

        #endregion

        #region Rels

        /// <summary>
        /// The .rel file is a parent of the content file through a Dependency association, the same
        /// link RenameMasterProjectFile writes. Parents of the latest version are searched, and a
        /// null result gives null.
        /// </summary>
        private Autodesk.Connectivity.WebServices.File GetLatestRelationsFile(long masterid)
        {
            long[] tmids = new long[] { masterid };
            Autodesk.Connectivity.WebServices.FileAssocArray[] fas = ServiceManager.DocumentService.GetLatestFileAssociationsByMasterIds
                (tmids,
                 FileAssociationTypeEnum.Dependency, false,
                 FileAssociationTypeEnum.None, false,
                 false, true, false
                );
            if (fas == null)
            {
                return null;
            }
            return AssocToRelFile(fas[0].FileAssocs);
        }


        /// <summary>
        /// Searches the child Dependency associations of the latest version for a
        /// DesignVisualization file.
        /// </summary>
        private Autodesk.Connectivity.WebServices.File GetLatestVisualizationFile(long masterid)
        {
            long[] tmids = new long[] { masterid };
            Autodesk.Connectivity.WebServices.FileAssocArray[] fas = ServiceManager.DocumentService.GetLatestFileAssociationsByMasterIds
                (tmids,
                 FileAssociationTypeEnum.None, false,
                 FileAssociationTypeEnum.Dependency, false,
                 false, true, false
                );
            if (fas == null)
            {
                return null;
            }
            return AssocToVizFile(fas[0].FileAssocs);

        }


        /// <summary>
        /// Same parent Dependency search as GetLatestRelationsFile, but for one specific file
        /// version.
        /// </summary>
        private Autodesk.Connectivity.WebServices.File GetRelationsFile(long fileid)
        {
            long[] fids = new long[] { fileid };
            Autodesk.Connectivity.WebServices.FileAssocArray[] fas = ServiceManager.DocumentService.GetFileAssociationsByIds
                (fids,
                 FileAssociationTypeEnum.Dependency, false,
                 FileAssociationTypeEnum.None, false,
                 false, true
                );
            return AssocToRelFile(fas[0].FileAssocs);
        }


        /// <summary>
        /// Returns the first parent whose extension is ".rel", ignoring case, or null when there is
        /// none.
        /// </summary>
        private Autodesk.Connectivity.WebServices.File AssocToRelFile(Autodesk.Connectivity.WebServices.FileAssoc[] fassocs)
        {
            Autodesk.Connectivity.WebServices.File retval = null;
            if (fassocs != null)
            {
                foreach (Autodesk.Connectivity.WebServices.FileAssoc fa in fassocs)
                {
                    Autodesk.Connectivity.WebServices.File tfile = fa.ParFile;
                    if (String.Compare(Path.GetExtension(tfile.Name), ".rel", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        retval = tfile;
                        break;
                    }
                }
            }
            return retval;
        }


        /// <summary>
        /// Turns Vault paths into local-style paths under the temp folder, so that Uri can work out
        /// the relative path. For example, with temp C:\Temp\, project "$/Proj" and assoc
        /// "Proj/dwgs/X.dwg", the two paths become C:\Temp\Proj and C:\Temp\Proj\dwgs\X.dwg, and
        /// the result is "Proj/dwgs/X.dwg".
        /// </summary>
        internal string GetRelativePathToProject(string assocFileDocPath)
        {
            // Create the folder path using relative path
            //    - take path of project folder, strip off domain, then append relative path in xref resource
            VaultDocFolder masterFolder = this.GetProjectFolder() as VaultDocFolder;

            string projectFolderPath = masterFolder.Folder.FullName;
            // Drops the first two characters of the Vault path, for example "$/Proj" becomes
            // "Proj".
            projectFolderPath = projectFolderPath.Substring(2);
            projectFolderPath = projectFolderPath.Replace("/", "\\");
            assocFileDocPath = assocFileDocPath.Replace("/", "\\");

            string tmp = Path.GetTempPath();
            if (!string.IsNullOrEmpty(tmp))
            {
                string userrootdir = Path.GetDirectoryName(tmp);
                projectFolderPath = Path.Combine(userrootdir, projectFolderPath);
                assocFileDocPath = Path.Combine(userrootdir, assocFileDocPath);
            }

            // The project path has no trailing separator, so Uri treats its last segment as a
            // file, and the relative result keeps the project folder name. UnescapeDataString
            // turns sequences such as %20 back into spaces.
            Uri uriprofold = new Uri(projectFolderPath);
            Uri uriassfile = new Uri(assocFileDocPath);
            return Uri.UnescapeDataString(uriprofold.MakeRelativeUri(uriassfile).OriginalString);
        }


        /// <summary>
        /// Downloads any xrefs or aux attachments that are not project known.
        /// </summary>
        /// <param name="prj">project</param>
        /// <param name="item">item (assumed to be a drawing)</param>
        public void DownloadNonProjectAssociatedFiles(Autodesk.ProcessPower.ProjectManager.Project prj, Autodesk.ProcessPower.ProjectManager.PnPProjectFile item)
        {
            // A null item is rejected with an explicit NullReferenceException. The checks below
            // return quietly when the local file is not found or the item was never added to the
            // server.
            if (item == null)
            {
                throw new System.NullReferenceException();
            }
            if (m_login == null)
            {
                throw new DocumentServiceException(ErrorCode.VaultNotLoggedIn, null);
            }
            ThrowIfNoPermissions(PermissionsToBrowse);
            if (!FileExistsChecker.FileExists(LocalResolvedFilePath(item), 3000))
            {
                return;
            }
            if (!WasAddedToServer(item))
            {
                return;
            }

            // Any exception inside this block is swallowed, including the
            // DocumentServiceExceptions thrown within it, so those only end the download early.
            try
            {
                DocFile doc = GetDocFile(item);
                if (doc == null)
                {
                    throw new DocumentServiceException(ErrorCode.VaultProjectNotFoundInMaster, null);
                }
                NotifyDocOperationProgessCustom(string.Format(LocalResources.IDS_PROGRESS_GETTING_RELATED_ITEMS, item.Name));
                // for each xref of the head revision currently on the server
                VaultDocFile dwgVaultFile = doc as VaultDocFile;
                VaultDocVersion dwgVaultVersion = doc.Version as VaultDocVersion;
                // Stays -1 unless a real, non-dummy version supplies its revision's MaxFileId.
                long rmaxfileid = -1;
                bool isnewvault = false;
                if (dwgVaultVersion != null)
                {
                    if (dwgVaultVersion.File.MasterId != dwgVaultFile.File.MasterId)
                    {
                        throw new DocumentServiceException(ErrorCode.VaultSearchProjectsFailed, null);
                    }
                    // A dummy version leaves fassocarrarr null, so the method returns without
                    // downloading.
                    isnewvault = IsDummyFile(dwgVaultVersion.File);
                    if (!isnewvault)
                    {
                        rmaxfileid = dwgVaultVersion.File.FileRev.MaxFileId;
                    }
                }
                Autodesk.Connectivity.WebServices.FileAssocArray[] fassocarrarr = null;
                if (!isnewvault)
                {
                    // Uses the latest associations when there is no revision max id or the local
                    // copy already has head revision data; otherwise it reads the associations of
                    // the revision's max file version. Both calls request all child attachments.
                    if (rmaxfileid <= 0 || HaveHeadRevisionData(item))
                    {
                        long[] tmid = new long[] { dwgVaultVersion.File.MasterId };
                        fassocarrarr = ServiceManager.DocumentService.GetLatestFileAssociationsByMasterIds(
                            tmid,
                            FileAssociationTypeEnum.None, false, // allparents
                            FileAssociationTypeEnum.Attachment, true,  // allchildren
                            false, false, false
                        );
                    }
                    else
                    {
                        long[] tfid = new long[] { rmaxfileid };
                        fassocarrarr = ServiceManager.DocumentService.GetFileAssociationsByIds(
                            tfid,
                            FileAssociationTypeEnum.None, false,
                            FileAssociationTypeEnum.Attachment, true,
                            false, true
                        );
                    }
                }
                if (fassocarrarr == null || fassocarrarr.Length == 0)
                {
                    return;
                }
                Autodesk.Connectivity.WebServices.FileAssocArray fassocarr = fassocarrarr[0];
                if (fassocarr != null)
                {
                    if (fassocarr.FileAssocs != null)
                    {
                        foreach (Autodesk.Connectivity.WebServices.FileAssoc fassoc in fassocarr.FileAssocs)
                        {
                            Autodesk.Connectivity.WebServices.File cfile = fassoc.CldFile;
                            // Only Plant-sourced attachments are downloaded: those with no RefId,
                            // and those whose RefId names no item in this project.
                            if (string.Compare(fassoc.Source, "AutoCAD Plant", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                if (string.IsNullOrEmpty(fassoc.RefId))
                                {
                                    if (cfile != null)
                                    {
                                        DownloadExternalReferenceFile(cfile, prj.OwnerPlantProject); // refid was null -- don't update relations
                                    }
                                }
                                else if (prj.GetProjectItem(fassoc.RefId) == null && cfile != null)
                                {
                                    DownloadExternalReferenceFile(cfile, prj.OwnerPlantProject);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // not fatal
            }
        }

        #endregion

        #region Visualization

        /// <summary>
        /// Returns the DesignVisualization child file. The loop does not stop, so when several
        /// match the last one wins, whereas AssocToRelFile keeps the first match. Returns null when
        /// there is none.
        /// </summary>
        private Autodesk.Connectivity.WebServices.File AssocToVizFile(Autodesk.Connectivity.WebServices.FileAssoc[] fassocs)
        {
            Autodesk.Connectivity.WebServices.File retval = null;
            if (fassocs != null)
            {
                foreach (Autodesk.Connectivity.WebServices.FileAssoc fassoc in fassocs)
                {
                    Autodesk.Connectivity.WebServices.File cfile = fassoc.CldFile;
                    // if we don't have a "dependency association" for some reason, there's probably
                    // a different mechanism to determine the correct viz file.
                    if (cfile.FileClass == Autodesk.Connectivity.WebServices.FileClassification.DesignVisualization)
                    {
                        retval = cfile;
                    }
                }
            }
            return retval;
        }

        #endregion

         #region Folders

        /// <summary>
        /// Uses the project's relative drawing directory as the fallback root folder.
        /// </summary>
        internal Autodesk.Connectivity.WebServices.Folder GetFileVaultFolder(PnPProjectFile projectFile)
        {
            Project prj = projectFile.OwnerProject;
            return this.GetFileVaultFolder(projectFile, prj.ProjectDwgDirectoryRelative);
        }

        /// <summary>
        /// Resolves the folder in a fixed order. If the item has a Folder set, it uses that
        /// folder's stored Vault id; an id of zero or less gives null and no path is tried. Next it
        /// uses the directory of RelativeFileName under the project's Vault folder. Last it uses
        /// rootfilefolder. For example, "$/Proj" with "dwgs\A.dwg" gives "$/Proj/dwgs".
        /// </summary>
        internal Autodesk.Connectivity.WebServices.Folder GetFileVaultFolder(PnPProjectFile projectFile, string rootfilefolder)
        {
            // 1. a very old version of our product has files with an empty folder, and the files are located under \\dwgs
            // 2. old version has files with an empty folder, and the files are located (possibly unknown in some cases) under .\files or .\relatedfiles
            // 3. current version creates files with an empty folder, and the files are located under \\dwgs
            // 4. current version has files and each files xml dc vaultid is specified.  we'll only see these in our new 2011+ version of plant
            Project prj = projectFile.OwnerProject;
            string frp_folder = projectFile.Folder;
            Autodesk.Connectivity.WebServices.Folder contFolder = null;
            string relpath = string.Empty;
            string relfile = projectFile.RelativeFileName;
            if (!string.IsNullOrEmpty(relfile))
            {
                relpath = Path.GetDirectoryName(relfile);
            }
            if (!string.IsNullOrEmpty(frp_folder))
            {
                PnPProjectFolder projectPnpFolder = prj.GetFolder(frp_folder);
                long vaultDwgFolderId = this.GetLongProjectItemProperty(projectPnpFolder, this.GetProjectItemPartName(projectPnpFolder), false, VaultDocumentServer.VaultFileId, -1);
                if (vaultDwgFolderId > 0)
                {
                    contFolder = GetFolderById(vaultDwgFolderId);
                }
            }
            else if (!String.IsNullOrEmpty(relpath))
            {
                string srcfilecontpath = Path.Combine(((GetProjectFolder() as VaultDocFolder).Folder).FullName, relpath);
                srcfilecontpath = srcfilecontpath.Replace("\\", "/");
                contFolder = GetFolderByPath(srcfilecontpath);
            }
            else
            {
                string srcfilecontpath = Path.Combine(((GetProjectFolder() as VaultDocFolder).Folder).FullName, rootfilefolder);
                srcfilecontpath = srcfilecontpath.Replace("\\", "/");
                contFolder = GetFolderByPath(srcfilecontpath);
            }
            return contFolder;
        }


        /// <summary>
        /// True only when the file is checked out, on this machine, and to exactly fspec; machine
        /// and path are compared ignoring case.
        /// </summary>
        internal bool CheckedOutInLocation(Autodesk.Connectivity.WebServices.File mfile, string fspec)
        {
            if (mfile.CheckedOut &&
                    string.Compare(Environment.MachineName, mfile.CkOutMach, StringComparison.OrdinalIgnoreCase) == 0 &&
                    string.Compare(mfile.CkOutSpec, fspec, StringComparison.OrdinalIgnoreCase) == 0
               )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null when the search result is null or empty, or when its first folder has the
        /// id -1.
        /// </summary>
        internal Autodesk.Connectivity.WebServices.Folder FindFolderByPath(string fpath)
        {
            Autodesk.Connectivity.WebServices.Folder[] contFolders = ServiceManager.DocumentService.FindFoldersByPaths(new string[] { fpath });
            if (contFolders == null || contFolders.Length == 0 || contFolders[0].Id == -1)
            {
                return null;
            }
            return contFolders[0];
        }

        #endregion
 
    }

}

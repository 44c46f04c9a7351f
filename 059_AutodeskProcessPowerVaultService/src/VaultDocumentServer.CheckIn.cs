/*
 * Checks project files into the vault and keeps each file's vault ids, sync id and checkout state
 * recorded on its project rows. CheckIn groups the requested files by the data cache file of their
 * owning project and passes each group to SubmitProjectItems. CheckInDrawing can first merge the
 * drawing's data into the master project, save a merged copy to a temporary file, upload it and
 * then write the results back to both the master and local rows. Misc items are uploaded as they
 * are, and spec items first check in a companion .pspc file and attach it as a dependency. The
 * remaining methods cancel checkouts, relink a row to a file the current user has checked out, or
 * read stored ids to report a file's vault state.
 */
using System;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Connectivity.WebServices;
using System.Collections.Generic;
using System.IO;
using File = System.IO.File;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.Common;

namespace Autodesk.ProcessPower.VaultService
{
  public partial class VaultDocumentServer: DocumentServer, IDisposable
  {
    #region Internal Methods
    /// <summary>
    /// Works in a fixed order: checks that the file exists, optionally verifies it, finds the
    /// master project item, builds a temporary copy, uploads it, replaces the local file, and then
    /// writes ids and timestamps to the master row and the local row. The out conflicts are set
    /// only if the inner block completes.
    /// </summary>
    internal new void CheckInDrawing(PnPProjectDrawing dwg, string comment, bool bKeepCheckedOut, bool bUpdate, bool bVerify,
      SyncHandler syncHandler, out PnPSyncConflicts resconflicts)
    {
      string            sTmpFile            = string.Empty;
      Project           masterProject       = null;
      PnPProjectItem    masterProjectItem   = null;
      PnPSyncConflicts  conflicts           = null;

      // Read-only state is sampled before anything is written. It later decides whether the local
      // file is replaced, whether the guid and dates are restamped, and it forces the drawing to
      // stay checked out.
      bool bDrawingLocked = IsFileReadOnly(LocalResolvedFilePath(dwg));
      string sSyncId = null;

      resconflicts = null;
      // Thrown before the try block, so this error skips the catch blocks and HandleError.
      if (!FileExistsChecker.FileExists(LocalResolvedFilePath(dwg), 3000))
        throw new DocumentServiceException(ErrorCode.IDS_ERROR_FILENOTFOUND);
      try
      {
        if (bVerify)
          VerifyProjectDrawing(dwg);

        Project       localProject      = dwg.OwnerProject;
        string        partName          = GetProjectItemPartName(dwg);
        PnPRowIdArray undoIds           = null;
        long          masterId          = -1L;
        long          vaultFileId       = -1L;
        bool?         bCloaked          = null;
        long?         updatedTimestamp  = null;
        Guid?         pnpTimestampGuid  = null;

        // This default write time is sent with the check-in when no merged copy is saved.
        DateTime dtmLocalWrite  = File.GetLastWriteTime(LocalResolvedFilePath(dwg));
        masterProject       = GetMasterProjectPart(partName, false);
        masterProjectItem   = masterProject.GetDwgFile(dwg.Guid);
        // Everything uploaded comes from this path, the local path with ".tmp" added ("C:\P\A.dwg"
        // gives "C:\P\A.dwg.tmp"). The outer finally deletes it on every exit.
        sTmpFile            = string.Format("{0}.tmp", LocalResolvedFilePath(dwg));

        // Returns -1 when the local row has no vault master id stored.
        long   vaultMasterId    = GetLongProjectItemProperty(dwg,
                                    GetProjectItemPartName(dwg),
                                    false,
                                    VaultFileMasterId,
                                    -1L);
        // Only matters when bUpdate is set; in that case it is reassigned from the conflicts
        // before it is read.
        bool   unlockMasterDrawing= true;
        Database dwgDB= null;

        try
        {
          if (bUpdate)
          {
            NotifyDocOperationProgessCustom(LocalResources.IDS_PROGRESS_UPDATING_DRAWING);
            using (new Timer("Update Master Db"))
            {
              // Merges from the master data. The returned row ids are committed with AcceptChanges
              // only after the upload succeeds, and conflicts are filled through the ref argument.
              undoIds = UpdateMasterDrawing(masterProject.DataLinksManager, localProject.DataLinksManager,
                                            masterProjectItem.Id, dwg.Id, SyncType.SyncFromMasterData,
                                            syncHandler, ref conflicts);
            }
            // True only when at least one conflict has a status other than SYNC_NOERROR. With no
            // conflicts or all clear, no merged copy is saved and the local file is copied to the
            // temporary path unchanged.
            unlockMasterDrawing = MustUpdataLocalData(conflicts);
            if (unlockMasterDrawing)
            {
              using (new Timer("Save Master Drawing"))
              {
                NotifyDocOperationProgessCustom(LocalResources.IDS_PROGRESS_READING_MASTER_DRAWING);
                // Opens the local drawing in a side database and enlists it with the master
                // DataLinksManager, so the save below goes through the master's links.
                dwgDB = new Database(false, true);
                dwgDB.ReadDwgFile(LocalResolvedFilePath(dwg), FileShare.ReadWrite,false,null);
                masterProject.DataLinksManager.EnlistDrawing(dwgDB, dwg.Name,true);

                // Read again because the enlist step comes before it and the save that follows
                // writes only to the temporary file.
                dtmLocalWrite = File.GetLastWriteTime(LocalResolvedFilePath(dwg));
                try
                {
                  NotifyDocOperationProgessCustom(LocalResources.IDS_PROGRESS_SAVING_MASTER_DRAWING);
                  // BeginSaveDwg and the EndSaveDwg in the finally block bracket SaveAs, so the
                  // bracket is closed even when SaveAs throws.
                  masterProject.DataLinksManager.BeginSaveDwg(dwgDB);
                  // Written to the temporary file, so the local drawing stays untouched until the
                  // check-in has succeeded.
                  dwgDB.SaveAs(sTmpFile, DwgVersion.AC1032);
                  // When the drawing is writable, the temporary file later replaces the local one,
                  // so its write time is the one reported.
                  if (!bDrawingLocked)
                  {
                    dtmLocalWrite = File.GetLastWriteTime(sTmpFile);
                  }
                }
                finally
                {
                  NotifyDocOperationProgessCustom(LocalResources.IDS_PROGRESS_FINALIZING_MASTER_DRAWING);
                  masterProject.DataLinksManager.EndSaveDwg(dwgDB, false);
                  // Read after EndSaveDwg. It is used to stamp the local drawing only if the local
                  // file is replaced.
                  pnpTimestampGuid =
                    DataLinksManager.GetDwgSaveTimestampGuidFromDrawing(dwgDB);
                }
              }
            }
            else
            {
              // Copies the local file to the temporary path, so the upload and the later
              // replacement step work the same way as after a merge.
              OverwriteFileForced(LocalResolvedFilePath(dwg), sTmpFile);
            }
          }
          else
          {
            // Without bUpdate no merge happens, and the local file is checked in through the same
            // temporary copy.
            OverwriteFileForced(LocalResolvedFilePath(dwg), sTmpFile);
          }

          ByteArray fileContent = null;
          // A null content is passed when no merged copy was saved and the local file matches, so
          // only the metadata is checked in and no bytes are uploaded.
          if ((bUpdate && unlockMasterDrawing) || !IsLocalFileTheSame(dwg))
          {
            fileContent = new ByteArray();
            // The bytes come from the temporary file, which holds either the merged save or a
            // plain copy.
            fileContent.Bytes = ReadAllBytes(sTmpFile);
          }
          // No Overwrite Read-Only File 
          if (bDrawingLocked)
          {
            // Forcing this on also means the SetFileReadOnly call after the check-in is passed
            // false.
            bKeepCheckedOut = true;
          }
          NotifyDocOperationProgessCustom(LocalResources.IDS_PROGRESS_CHECKING_IN);
          // Unique id for cancel 
          sSyncId = System.Guid.NewGuid().ToString();
          // The same sync id is stored against the vault master id before the upload and is
          // written later to the master and local rows.
          SetPlantFileSyncId(vaultMasterId, sSyncId);
          // A null fileContent here sends no bytes. The local path and write time go with the call
          // either way.
          var vaultFile = CheckinFile(vaultMasterId,                    // masterId
                                      comment,                          // comment
                                      bKeepCheckedOut,                  // keep checkout
                                      dtmLocalWrite,                    // last write time
                                      null,                              // new name
                                      null,                             // custom entity
                                      false,                            // no copy back flag
                                      dwg.Name,                         // drawing name
                                      FileClassification.None,          // drawing classification
                                      false,                            // no hidden  flag
                                      fileContent,                      // file content
                                      LocalResolvedFilePath(dwg));  

          // cleanup temp files
          if (!bDrawingLocked)
          {
            // For a writable drawing, the local file is first copied to "A.dwg.bak" and then
            // replaced by the temporary copy. Its creation and write times are then set to the
            // vault file's CreateDate and ModDate.
            OverwriteFileForced(LocalResolvedFilePath(dwg),
                                   string.Format("{0}.bak",
                                                 LocalResolvedFilePath(dwg))
                                );
            OverwriteFileForced(sTmpFile, LocalResolvedFilePath(dwg));
            SetFileCreationTimeForced(LocalResolvedFilePath(dwg), vaultFile.CreateDate);
            SetLastWriteTimeForced(LocalResolvedFilePath(dwg), vaultFile.ModDate);
            // Set only when a merged copy was saved, because only that path reads a timestamp
            // guid.
            if (pnpTimestampGuid != null)
            {
              SetDrawingTimestampGuid(dwg, pnpTimestampGuid);
            }
          }
          // Read-only when the file is checked in, writable when it stays checked out.
          SetFileReadOnly(LocalResolvedFilePath(dwg), !bKeepCheckedOut);

          // update project files
          masterId        = vaultFile.MasterId;
          vaultFileId     = vaultFile.Id;
          bCloaked        = vaultFile.Cloaked;
          if (masterProjectItem != null)
          {
            Autodesk.Connectivity.WebServices.File latestVersion = vaultFile;
            // When the file stays checked out, the returned file may not be a checked-in version.
            // Fetching version MaxCkInVerNum gives the master row the ids of the last checked-in
            // version.
            if (bKeepCheckedOut)
              latestVersion = this.ServiceManager.DocumentService.GetFileByVersion(vaultFile.MasterId, vaultFile.MaxCkInVerNum);
            SetFileIdsForProjectItem(masterProjectItem,
                                     partName,
                                     latestVersion.MasterId,
                                     latestVersion.Id,
                                     sSyncId,
                                     CheckOutState.CheckedIn,
                                     vaultFile.Cloaked,
                                     updatedTimestamp,
                                     true,
                                     !bUpdate);
            // Sync row changes are committed only after CheckinFile has returned, so a failed
            // upload leaves them uncommitted.
            if ((undoIds != null) && (undoIds.Count > 0))
            {
              using (new Timer("Commit to master db"))
              {
                NotifyDocOperationProgessCustom(LocalResources.IDS_PROGRESS_COMMITTING);
                masterProject.DataLinksManager.GetPnPDatabase().AcceptChanges(undoIds);
              }
            }
            // The local row gets the timestamp read after the master commit, without vault ids and
            // with the CheckedIn state. The final update below overwrites these fields.
            updatedTimestamp = GetProjectItemTimestamp(dwg, true);
            SetFileIdsForProjectItem(dwg,
                                     partName,
                                     null,
                                     null,
                                     sSyncId,
                                     CheckOutState.CheckedIn,
                                     vaultFile.Cloaked,
                                     updatedTimestamp,
                                     false,
                                     true);
          }
          // This value is the one used by the final SetFileIdsForProjectItem, including when
          // masterProjectItem is null.
          updatedTimestamp = GetProjectItemTimestamp(dwg, false);
        }
        finally
        {
          // Unenlist errors are swallowed so that Dispose still runs and any exception already in
          // flight is the one that propagates.
          if (dwgDB != null)
          {
            try
            {
              masterProject.DataLinksManager.UnenlistDrawing(dwgDB);
            }
            catch { }
            dwgDB.Dispose();
          }
        }
        resconflicts = conflicts;
        // update local drawing
        if (bUpdate & unlockMasterDrawing)
        {
          NotifyDocOperationProgessCustom(LocalResources.IDS_PROGRESS_REFRESHING_WORKSPACE);
          // Read before the refresh. For a read-only drawing, whose file was not replaced, this
          // earlier guid is written back afterwards.
          Guid? oldTimestampGuid =
            GetProjectItemProperty(dwg,
             partName,
             false,
             "PnPTimestampGuid") as Guid?;

          UpdateLocalDrawingData(masterProject.DataLinksManager,
                                 localProject.DataLinksManager,
                                 masterProjectItem.Id, dwg.Id);
          if (bDrawingLocked)
          {
            SetDrawingTimestampGuid(dwg, oldTimestampGuid);
          }
        }
        // The final state is CheckedOut when the file was kept checked out (a read-only drawing
        // always is) and CheckedIn otherwise. It uses the vault file's ids and the timestamp from
        // the last read.
        SetFileIdsForProjectItem(dwg,
                                 partName,
                                 masterId,
                                 vaultFileId,
                                 sSyncId,
                                 bKeepCheckedOut ? CheckOutState.CheckedOut : CheckOutState.CheckedIn,
                                 bCloaked,
                                 updatedTimestamp,
                                 false,
                                 true);
      }
      catch (DocumentServiceException)
      {
        // Service errors pass through unchanged; every other exception goes to HandleError.
        throw;
      }
      catch (System.Exception e)
      {
        HandleError(e);
      }
      finally
      {
        // Runs on success and failure alike, so no temporary file is left next to the drawing.
        if (!string.IsNullOrEmpty(sTmpFile) && File.Exists(sTmpFile))
          DeleteFileForced(sTmpFile);
      }
    }

    /// <summary>
    /// Returns true at the first conflict whose status is not SYNC_NOERROR, and false for null,
    /// empty or all-clear lists. For example, statuses [SYNC_NOERROR, other] return true at index
    /// 1.
    /// </summary>
    internal bool MustUpdataLocalData(PnPSyncConflicts conflicts)
    {
      if (conflicts == null)
      {
        return false;
      }
      for (int i = 0; i < conflicts.Count; i++)
      {
        if (conflicts[i].Status != PnPSyncConflict.SYNC_NOERROR)
        {
          return true;
        }
      }
      return false;
    }
    #region Conflact resovle

    void ConflictResolver_StartConflictMerging(object sender, MergeConflictsEventArgs e)
    {

    }
    #endregion

    /// <summary>
    /// Always uploads the whole file, with no merge or temporary copy, and checks only once that
    /// the file exists. The master row is updated first, then its PnPTimestamp is copied to the
    /// local row along with the vault ids and a null sync id.
    /// </summary>
    internal void CheckInMiscItem(PnPProjectMiscItem misc, string comments, bool bKeepCheckedOut = false)
    {
      if (!File.Exists(LocalResolvedFilePath(misc)))
      {
        throw new DocumentServiceException(ErrorCode.IDS_ERROR_FILENOTFOUND);
      }
      try
      {
        PnPProjectItem masterProjectItem = null;
        Project localProject = misc.OwnerProject;
        string partName = GetProjectItemPartName(misc);
        long masterId = -1L;
        long vaultFileId = -1L;
        bool? bCloaked = null;
        long? updatedTimestamp = null;

        // Unlike the drawing path, this passes true when fetching the master project part.
        masterProjectItem = GetMasterProjectPart(partName, true).GetProjectItem(misc.Guid);

        long vaultMasterId = GetLongProjectItemProperty(misc,
                                                        GetProjectItemPartName(misc),
                                                        false,
                                                        VaultFileMasterId,
                                                        -1L);

        ByteArray fileContent = new ByteArray();
        fileContent.Bytes = ReadAllBytes(LocalResolvedFilePath(misc));

        // check it in under the same name and path
        var vaultFile = CheckinFile(vaultMasterId,           // masterId
                                    comments,                // comment
                                    bKeepCheckedOut,         // keep checkout
                                    File.GetLastWriteTime(LocalResolvedFilePath(misc)), // last write time
                                    null,                    // new name
                                    null,                    // custom entity
                                    false,                   // no copy back flag
                                    misc.Name,               // drawing name
                                    FileClassification.None, // drawing classification
                                    false,                   // not hidden  flag
                                    fileContent,             // file content
                                    LocalResolvedFilePath(misc));
        masterId = vaultFile.MasterId;
        vaultFileId = vaultFile.Id;
        bCloaked = vaultFile.Cloaked;
        string sSync = null;
        // Stays null when there is no master item, so the local row then gets a null timestamp.
        updatedTimestamp = null;
        if (masterProjectItem != null)
        {
          SetFileIdsForProjectItem(masterProjectItem,
                                   partName,
                                   vaultFile.MasterId,
                                   vaultFile.Id,
                                   sSync,
                                   CheckOutState.CheckedIn,
                                   bCloaked,
                                   true, true);
          // Convert.ToInt64 turns a null property into 0.
          updatedTimestamp = Convert.ToInt64(GetProjectItemProperty(masterProjectItem, partName, true, "PnPTimestamp"));
        }
        // CheckedOut only when bKeepCheckedOut is set. The read-only flag at the end follows the
        // same choice.
        CheckOutState checkedOut = CheckOutState.CheckedIn;
        if (bKeepCheckedOut)
        {
          checkedOut = CheckOutState.CheckedOut;
        }
        SetFileIdsForProjectItem(misc,
                                 partName,
                                 masterId,
                                 vaultFileId,
                                 sSync,
                                 checkedOut,
                                 bCloaked,
                                 updatedTimestamp,
                                 false,
                                 true);

        SetFileReadOnly(LocalResolvedFilePath(misc), !bKeepCheckedOut);
      }
      catch (System.Exception e)
      {
        HandleError(e);
      }
    }

    /// <summary>
    /// Makes two uploads. The .pspc file beside the spec is checked in first, and the spec is then
    /// checked in with a dependency on the .pspc's last checked-in file id. Both rows are then
    /// updated as for misc items.
    /// </summary>
    internal void CheckInSpecItem(PnPProjectSpecItem spec, string comments, bool bKeepCheckedOut = false)
    {
      if (!File.Exists(LocalResolvedFilePath(spec)))
      {
        throw new DocumentServiceException(ErrorCode.IDS_ERROR_FILENOTFOUND);
      }
      try
      {
        PnPProjectItem masterProjectItem = null;
        Project localProject = spec.OwnerProject;
        string partName = GetProjectItemPartName(spec);
        long masterId = -1L;
        long vaultFileId = -1L;
        bool? bCloaked = null;
        long? updatedTimestamp = null;

        masterProjectItem = GetMasterProjectPart(partName, true).GetProjectItem(spec.Guid);

        long vaultMasterId = GetLongProjectItemProperty(spec,
                                                        GetProjectItemPartName(spec),
                                                        false,
                                                        VaultFileMasterId,
                                                        -1L);

        string srcPspcFileName = LocalResolvedFilePath(spec);
        // Only the extension changes, so "C:\P\Spec1.abc" gives "C:\P\Spec1.pspc".
        string dstPspcFileName = Path.ChangeExtension(srcPspcFileName, ".pspc");

        // Check in Pspc before dwg
        Autodesk.Connectivity.WebServices.File vaultPspcFile = null;

        ByteArray pspcFileContent = new ByteArray();
        pspcFileContent.Bytes = ReadAllBytes(dstPspcFileName);

        string vaultPspcFullName = Path.ChangeExtension(spec.RelativeFileName, ".pspc");
        // Looked up by the spec's relative vault path with the .pspc extension. An existing
        // checkout is reused; otherwise the file is checked out with download set to false,
        // because the local copy is what gets uploaded.
        VaultDocFile docFile = this.GetDocFile(vaultPspcFullName) as VaultDocFile;
        if (docFile.CheckedOut == true)
        {
          vaultPspcFile = docFile.File;
        }
        else
        {
          ByteArray fileContent1;
          vaultPspcFile = this.CheckoutFile(docFile.File.Id,
                                        CheckoutFileOptions.None,
                                        Environment.MachineName,
                                        vaultPspcFullName,
                                        String.Empty,  // comment
                                        false,         // not download
                                        out fileContent1,
                                        null);
        }

        // The .pspc is always checked in with keep-checkout false, whatever bKeepCheckedOut says.
        vaultPspcFile = CheckinFile(vaultPspcFile.MasterId,   // masterId
                                    comments,                  // comment
                                    false,                     // keep checkout
                                    File.GetLastWriteTime(dstPspcFileName), // last write time
                                    null,                      // new name
                                    null,                      // custom entity
                                    false,                     // no copy back flag
                                    vaultPspcFile.Name,        // drawing name
                                    FileClassification.None,   // drawing classification
                                    false,                     // no hidden  flag
                                    pspcFileContent,           // file content
                                    dstPspcFileName); // file path

        // create a file association
        Autodesk.Connectivity.WebServices.Folder dwgFolder = GetFileVaultFolder(spec);
        if (dwgFolder == null)
        {
          throw new DocumentServiceException(ErrorCode.IDS_GENERAL_ERROR);
        }
        // The expected path joins the folder's full name, "/" and the .pspc name, for example
        // "$/Proj/Specs" + "/" + "Spec1.pspc".
        FileAssocParam[] fileAssoc = new FileAssocParam[] { 
            new FileAssocParam() {  Typ = AssociationType.Dependency, 
                                    CldFileId = GetLastCheckInFileId(vaultPspcFile), 
                                    ExpectedVaultPath = dwgFolder.FullName + @"/" + vaultPspcFile.Name,
                                    RefId  = null,
                                    Source = null, }
            };

        ByteArray dwgfileContent = new ByteArray();
        dwgfileContent.Bytes = ReadAllBytes(LocalResolvedFilePath(spec));

        // srcPspcFileName is the spec file's own path, so its write time and path go with the spec
        // upload.
        Autodesk.Connectivity.WebServices.File vaultSpecFile = CheckinFile(
                                    vaultMasterId,       // masterId
                                    comments,            // comment
                                    bKeepCheckedOut,     // keep checkout
                                    File.GetLastWriteTime(srcPspcFileName), // last write time
                                    fileAssoc,           // Association
                                    null,                //custom entity
                                    false,               // no copy back flag
                                    spec.Name,           // drawing name
                                    FileClassification.None, // drawing classification
                                    false,                   // no hidden  flag
                                    dwgfileContent,      // file content
                                    srcPspcFileName);    // src file name

        // update project files
        masterId = vaultSpecFile.MasterId;
        vaultFileId = vaultSpecFile.Id;
        bCloaked = vaultSpecFile.Cloaked;
        string sSync = null;
        updatedTimestamp = null;
        // As with misc items, the master row is updated first and its PnPTimestamp is then copied
        // to the local row.
        if (masterProjectItem != null)
        {
          SetFileIdsForProjectItem(masterProjectItem,
                                   partName,
                                   vaultSpecFile.MasterId,
                                   vaultSpecFile.Id,
                                   sSync,
                                   CheckOutState.CheckedIn,
                                   bCloaked,
                                   true, true);
          updatedTimestamp = Convert.ToInt64(GetProjectItemProperty(masterProjectItem, partName, true, "PnPTimestamp"));
        }
        CheckOutState checkedOut = CheckOutState.CheckedIn;
        if (bKeepCheckedOut)
        {
          checkedOut = CheckOutState.CheckedOut;
        }
        SetFileIdsForProjectItem(spec,
                                 partName,
                                 masterId,
                                 vaultFileId,
                                 sSync,
                                 checkedOut,
                                 bCloaked,
                                 updatedTimestamp,
                                 false,
                                 true);
        SetFileReadOnly(LocalResolvedFilePath(spec), !bKeepCheckedOut);
      }
      catch (System.Exception ex)
      {
        HandleError(ex);
      }
    }
    #endregion

    #region IDocumentServer Members

    /// <summary>
    /// Checks permissions before any work. There is one dictionary entry per distinct
    /// DataCacheFile, holding the first Project seen and the row guids in input order. Three files
    /// with caches "a", "a" and "b" produce two SubmitProjectItems calls.
    /// </summary>
    public void CheckIn(PnPProjectFile[] projectItems, string comments, bool bKeepCheckedOut,
      SyncHandler syncHandler, Dictionary<PnPProjectFile, List<ProjectFileAssociation>> assoc, out PnPSyncConflicts conflicts)
    {
      conflicts = null;
      ThrowIfNoPermissions(PermissionsToCheckOutCheckInFile);
      try
      {
        Dictionary<string, KeyValuePair<Project, List<Guid>>> uniqueProjects = new Dictionary<string, KeyValuePair<Project, List<Guid>>>();
        foreach (PnPProjectFile projectFile in projectItems)
        {
          KeyValuePair<Project, List<Guid>> value;
          if (!uniqueProjects.TryGetValue(projectFile.OwnerProject.DataCacheFile, out value))
          {
            value = new KeyValuePair<Project, List<Guid>>(projectFile.OwnerProject, new List<Guid>());
            uniqueProjects[projectFile.OwnerProject.DataCacheFile] = value;
          }
          value.Value.Add(projectFile.RowGuid);
        }
        using (new ExpireCache(this))
        {
          foreach (KeyValuePair<Project, List<Guid>> kp in uniqueProjects.Values)
          {
            // Each call overwrites conflicts, so the caller receives the conflicts from the last
            // group submitted.
            this.SubmitProjectItems(kp.Key, kp.Value, comments, bKeepCheckedOut, syncHandler, out conflicts);
          }
        }
      }
      catch (System.Exception e)
      {
        HandleError(e);
      }
    }

    /// <summary>
    /// Requires a login and permissions, and a stored vault master id of 0 or more. Head content is
    /// downloaded only when the local copy is not the head revision, and the local item is restored
    /// by its type. The vault checkout is then cancelled and the returned file's ids are written to
    /// the rows.
    /// </summary>
    public override void UndoCheckOut(PnPProjectFile projectFile, SyncHandler syncHandler, out PnPSyncConflicts conflicts, bool bForce)
    {
      conflicts = null;
      if (this.m_login == null)
      {
        throw new DocumentServiceException(ErrorCode.IDS_ERROR_NOT_CONNECTED);
      }
      ThrowIfNoPermissions(PermissionsToCheckOutCheckInFile);
      using (new ExpireCache(this))
      {
        try
        {
          Project localProject = projectFile.OwnerProject;
          if (projectFile != null)
          {
            ByteArray fileContent = null;
            long vaultMasterId = GetLongProjectItemProperty(projectFile,
                                                            GetProjectItemPartName(projectFile),
                                                            false,
                                                            VaultFileMasterId,
                                                            -1L);
            long vaultFileId = GetLongProjectItemProperty(projectFile,
                                                          GetProjectItemPartName(projectFile),
                                                          false,
                                                          VaultFileId,
                                                          -1L);
            // -1 is the default, meaning no master id is stored, so the file was never put under
            // vault control.
            if (vaultMasterId < 0)
            {
              throw new DocumentServiceException(ErrorCode.IDS_ERROR_NOT_UNDER_VAULT_CONTROL);
            }
            bool bNeedDownload = !HaveHeadRevision(projectFile);
            var head = (GetDocFile(projectFile) as VaultDocFile).File;
            // When the head revision is already local, fileContent stays null and is passed on as
            // null.
            if (bNeedDownload)
            {
              var latestVersion = DownloadFile(head, out fileContent, LocalResolvedFilePath(projectFile));
            }

            if (projectFile is PnPProjectDrawing)
            {
              var latestVersion = ServiceManager.DocumentService.GetFileByVersion(vaultMasterId, head.MaxCkInVerNum);
              DownloadAndSyncDrawing(
                                     projectFile as PnPProjectDrawing,
                                     fileContent,
                                     head,
                                     syncHandler,
                                     out conflicts,
                                     CheckOutState.CheckedIn,
                                     // Cancel Check From Master and resulve to master
                                     true,
                                     false,
                                     true,
                                     true);
            }
            else if (projectFile is PnPProjectMiscItem)
            {
              DownloadFile(projectFile as PnPProjectMiscItem,
                           fileContent,
                           head,
                           CheckOutState.CheckedIn,
                           true);
            }
            else if (projectFile is PnPProjectSpecItem)
            {
              DownloadSpecFile(projectFile as PnPProjectSpecItem,
                           fileContent,
                           head,
                           CheckOutState.CheckedIn,
                           true);
            }
            // The vault checkout is cancelled only after the local content has been restored, and
            // the returned file supplies the ids written below.
            var canceledFile = UndoCheckoutFile(vaultMasterId, false, out fileContent, LocalResolvedFilePath(projectFile));
            long? clientTimestamp = GetProjectItemTimestamp(projectFile, true);

            // update ids to include cancelled item
            UpdateClientFileId(projectFile, canceledFile, clientTimestamp);
            UpdateServerFileId(projectFile, canceledFile, clientTimestamp);

          }
        }
        catch (System.Exception e)
        {
          HandleError(e);
        }
      }
    }

    /// <summary>
    /// Names are compared ignoring case, so "A.dwg" matches "a.DWG". The file must be checked out
    /// and its CkOutUserId must equal this.Uid. The row is then set to CheckedOut with the vault
    /// file's master and file ids and a null sync id.
    /// </summary>
    public void Reconcile(PnPProjectFile projectFile, DocFile docfile)
    {
      if (this.m_login == null)
      {
        throw new DocumentServiceException(ErrorCode.IDS_ERROR_NOT_CONNECTED);
      }

      VaultDocFile vaultDocFile = docfile as VaultDocFile;
      if (vaultDocFile == null)
      {
        throw new DocumentServiceException(ErrorCode.IDS_INVALID_VAULT_FILE_TYPE);
      }
      if (string.Compare(docfile.Name, projectFile.Name, StringComparison.OrdinalIgnoreCase) != 0)
      {
        throw new DocumentServiceException(ErrorCode.IDS_INVALID_VAULT_FILE_TYPE);
      }
      // Ownership is judged by the vault file's checkout user, and the file must currently be
      // checked out.
      if (!(vaultDocFile.CheckedOut) || (vaultDocFile.File.CkOutUserId != this.Uid))
      {
        throw new DocumentServiceException(ErrorCode.IDS_ERROR_NOT_FILE_OWNER);
      }
      ThrowIfNoPermissions(PermissionsToCheckOutCheckInFile);
      using (new ExpireCache(this))
      {
        try
        {
          Project project = projectFile.OwnerProject;
          if (projectFile != null)
          {
            Autodesk.Connectivity.WebServices.File file = vaultDocFile.File;
            SetFileIdsForProjectItem(projectFile,
                                     projectFile.OwnerProject.PartName,
                                     file.MasterId,
                                     file.Id,
                                     null,
                                     CheckOutState.CheckedOut,
                                     null,
                                     false,
                                     true);
          }
        }
        catch (System.Exception e)
        {
          HandleError(e);
        }
      }
    }

    /// <summary>
    /// Reads VaultCheckedOut with an empty part name. -1 means no user is recorded, so the result
    /// is false; otherwise it compares the value to this.Uid.
    /// </summary>
    public override bool CheckedOutByMe(PnPProjectFile pfile)
    {
      if (pfile == null)
      {
        throw new NullReferenceException();
      }
      long CheckedOutByVaultId = GetLongProjectItemProperty(pfile, string.Empty, false, VaultCheckedOut, -1L);
      if (CheckedOutByVaultId == -1L)
      {
        return false;
      }
      return (CheckedOutByVaultId == this.Uid);
    }

    /// <summary>
    /// Needs all of: checked out, a VaultDocFile, the same user id, and CheckOutMachine equal to
    /// this computer's name. A checkout by the same user on another machine returns false.
    /// </summary>
    public override bool CheckedOutByMe(DocFile docfile)
    {
      if ((docfile == null) || !(docfile.CheckedOut))
      {
        return false;
      }
      VaultDocFile vaultDocFile = docfile as VaultDocFile;
      if (vaultDocFile == null)
      {
        return false;
      }
      if (vaultDocFile.File.CkOutUserId != this.Uid)
      {
        return false;
      }
      if (vaultDocFile.CheckOutMachine != ShareCollection.GetComputerName())
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Sets VaultCheckedOut to -1 and then puts back the row's earlier timestamp, so the edit does
    /// not change it. Only this row's changes are accepted. It does nothing when the project or row
    /// is null, and any exception is swallowed.
    /// </summary>
    public void ClearLocalCheckOutStatus(PnPProjectFile file)
    {
      try
      {
        Project project = file.OwnerProject;
        if (project != null)
        {
          PnPDatabase h = project.DataLinksManager.GetPnPDatabase();
          Autodesk.ProcessPower.DataObjects.PnPTableRow row = h.GetRow(file.Id) as Autodesk.ProcessPower.DataObjects.PnPTableRow;
          if (row != null)
          {
            // Saved before BeginEdit, because the edit is followed by SetTimestamp with this
            // value.
            long timestamp = row.Timestamp;
            row.BeginEdit();
            row[VaultCheckedOut] = -1;
            row.EndEdit();
            row.SetTimestamp(timestamp);
            PnPRowIdArray ids = new PnPRowIdArray();
            ids.AddLast(file.Id);
            h.AcceptChanges(ids);
          }
        }
      }
      catch { }

    }

    /// <summary>
    /// A master id of 0 or more counts as under control; the -1 default means no id is stored.
    /// </summary>
    public override bool IsUnderDocumentControl(PnPProjectFile pfile)
    {
      if (pfile == null)
      {
        throw new NullReferenceException();
      }
      return  (GetLongProjectItemProperty(pfile,
                                        GetProjectItemPartName(pfile),
                                        false,
                                        VaultFileMasterId,
                                        -1L)
              >= 0L);

     }

    /// <summary>
    /// True once a vault file id other than the -1 default is stored, read with an empty part name.
    /// </summary>
    public override bool WasAddedToServer(PnPProjectItem pitem)
    {
      if (pitem == null)
      {
        throw new NullReferenceException();
      }
      if (GetLongProjectItemProperty(pitem, string.Empty, false, VaultFileId, -1L) == -1L)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// False when the file already has a vault file id, or when its vault folder cannot be found.
    /// Otherwise true if the vault has a file with Id above 0 at folder + "/" + name, or if the
    /// master drawings table has a row with the same relative path.
    /// </summary>
    public override bool IsNewDuplicate(PnPProjectFile pfile)
    {
      if (pfile == null)
      {
        throw new NullReferenceException();
      }
      if (GetLongProjectItemProperty(pfile, string.Empty, false, VaultFileId, -1L) != -1L)
      {
        return false;
      }

      VaultDocFolder vaultFolder = null;
      try 
      {
        vaultFolder = GetProjectItemDocFolder(pfile) as VaultDocFolder;  
        if ( vaultFolder == null )  
          return false;
      }
      catch (System.Exception)
      {
        return false;
      }

      string fullName = vaultFolder.Folder.FullName + @"/" + pfile.Name;
      string[] paths = new string[] {fullName};

      Autodesk.Connectivity.WebServices.File[] latestFiles = null;
        latestFiles = this.ServiceManager.DocumentService.FindLatestFilesByPaths(paths);
      if (latestFiles != null && latestFiles[0] != null && latestFiles[0].Id > 0)
      {
        return true;
      }
      // The filter compares PnPRelativePath with the relative file name passed through
      // PnPDatabase.ToSQLLiteral.
      PnPRow[] foundFiles = this.GetMasterProjectPartDatabase(pfile.OwnerProject.PartName,false,false).Tables[PnPDrawings].Select(string.Format("{0}={1}", "PnPRelativePath", PnPDatabase.ToSQLLiteral(pfile.RelativeFileName)));
      if ((foundFiles != null) && (foundFiles.Length > 0))
      {
        return true;
      }
      return false;      
    }

    /// <summary>
    /// False when not signed in. Otherwise fetches the latest vault file for the stored master id
    /// and compares its Id with the VaultFileId read with the true flag. Errors go to HandleError,
    /// and the method returns false if that call returns.
    /// </summary>
    public bool IsOnSite(PnPProjectFile pfile)
    {
      if (pfile == null)
      {
        throw new NullReferenceException();
      }
      if (!SignedIn)
      {
        return false;
      }
      try
      {
        long latestId = GetLongProjectItemProperty(pfile,
                                                  GetProjectItemPartName(pfile),
                                                  false,
                                                  VaultFileMasterId,
                                                  -1L);
        var latestVersion = ServiceManager.DocumentService.GetLatestFileByMasterId(latestId);
        long idOnLocal = GetLongProjectItemProperty(pfile,
                                      GetProjectItemPartName(pfile),
                                      true,
                                      VaultFileId,
                                      -1L);
        return latestVersion.Id == idOnLocal;

      }
      catch (System.Exception e)
      {
        HandleError(e);
      }
      return false;
    }
    #endregion
  }
}

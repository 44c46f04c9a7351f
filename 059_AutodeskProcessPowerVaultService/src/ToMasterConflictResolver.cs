/*
 * Pushes local project changes to the master project through the Vault document server by
 * resolving the sync conflicts between them. Resolve first uses PreprocessConflicts to sort
 * unresolved PnPDrawings conflicts into add, update and remove lists for files and folders. It
 * then makes one UpdateDrawings call on the master data links with the drawing rows to drop and to
 * copy. After that it handles each list in turn: it removes files, removes folders, updates
 * folders shallowest first, adds folders in passes until their parents exist, adds files, and
 * checks in updated files. Master row ids touched along the way collect in m_rowids. Comments and
 * KeepCheckedOut should be set before Resolve, because every add and check-in call reads them.
 */
using System.Collections.Generic;
using System.IO;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;

namespace Autodesk.ProcessPower.VaultService
{
    /// <summary>
    /// Orders folder conflicts by the folder level of their Data, so shallower folders sort first;
    /// it uses the same rule as CompareFoldersByLevel, but in IComparer form. Both arguments must
    /// be PnPSyncConflict or the casts throw.
    /// </summary>
    internal class UpdateFolderComparer : System.Collections.IComparer
    {
        /// <summary>
        /// Source of folder levels; it is set once by the constructor.
        /// </summary>
        VaultDocumentServer m_ds;
        public UpdateFolderComparer(VaultDocumentServer ds)
        {
            m_ds = ds;
        }

        #region IComparer Members

        public int Compare(object x, object y)
        {
            PnPSyncConflict c1 = (PnPSyncConflict)x;
            PnPSyncConflict c2 = (PnPSyncConflict)y;
            PnPProjectFolder fd1 = c1.Data as PnPProjectFolder;
            PnPProjectFolder fd2 = c2.Data as PnPProjectFolder;
            // A negative result puts x first; for example, levels 1 and 3 give -2, so the level-1
            // folder comes before the level-3 one.
            return m_ds.GetFolderLevel(fd1) - m_ds.GetFolderLevel(fd2);
        }

        #endregion
    };

    internal class ToMasterConflictResolver: ConflictResolver
    {
        /// <summary>
        /// Passed to AddProjectItem for files and to every check-in call; it is false until set.
        /// </summary>
        bool m_bKeepCheckedOut;
        /// <summary>
        /// The comment text passed with every add and check-in; it is null until set.
        /// </summary>
        string m_comments;
        /// <summary>
        /// Local row ids of drawings sent in the UpdateDrawings batch, as new files or
        /// replacements; Resolve appends to this list and never clears it.
        /// </summary>
        PnPRowIdArray m_localitemids;

        public ToMasterConflictResolver(PnPSyncDirection dir, PnPSyncConflictResolution res, Project localPrj, Project masterPrj, VaultDocumentServer docserver, System.Collections.Generic.List<System.Guid> itemguids)
            : base(dir, res, localPrj, masterPrj, docserver, itemguids)
        {
            m_bKeepCheckedOut = false;
            m_localitemids = new PnPRowIdArray();
        }

        public bool KeepCheckedOut
        {
            get
            {
                return m_bKeepCheckedOut;
            }
            set
            {
                m_bKeepCheckedOut = value;
            }
        }

        public string Comments
        {
            get
            {
                return m_comments;
            }
            set
            {
                m_comments = value;
            }
        }

        public PnPRowIdArray AffectedLocalFileIds
        {
            get
            {
                return m_localitemids;
            }
        }

        /// <summary>
        /// Used as the Comparison for sorting folder updates, so a parent folder's path is updated
        /// before its children's.
        /// </summary>
        public int CompareFoldersByLevel(PnPSyncConflict o1, PnPSyncConflict o2)
        {
            PnPProjectFolder fd1 = o1.Data as PnPProjectFolder;
            PnPProjectFolder fd2 = o2.Data as PnPProjectFolder;
            return m_docserver.GetFolderLevel(fd1) - m_docserver.GetFolderLevel(fd2);
        }

        public override bool StartResolving(PnPSyncConflicts conflicts)
        {
            return base.StartResolving(conflicts);
        }

        public override void DoneResolving(PnPSyncConflicts conflicts, bool bCanceled)
        {
            base.DoneResolving(conflicts, bCanceled);
        }

        public override void Resolve(PnPSyncConflict conflict)
        {
            // A conflict that is already resolved is left untouched rather than resolved a second
            // time.
            if (conflict.Resolved)
            {
                return;
            }
            base.Resolve(conflict);
        }

        public override void Resolve(PnPSyncConflicts conflicts)
        {
            List<PnPSyncConflict> fileConflicts = new List<PnPSyncConflict>();
            List<PnPSyncConflict> fileOccupied = new List<PnPSyncConflict>();
            List<PnPSyncConflict> fileToAddConflicts = new List<PnPSyncConflict>();
            List<PnPSyncConflict> fileToUpdateConflicts = new List<PnPSyncConflict>();
            List<PnPSyncConflict> folderToRemoveConflicts = new List<PnPSyncConflict>();
            List<PnPSyncConflict> folderToAddConflicts = new List<PnPSyncConflict>();
            List<PnPSyncConflict> folderToUpdateConflicts = new List<PnPSyncConflict>();
            List<PnPSyncConflict> otherConflicts = new List<PnPSyncConflict>();

            // Each list gets the conflicts of one kind; fileOccupied is filled later, by the
            // duplicate check on files to add.
            PreprocessConflicts(conflicts, m_localPrj, m_masterPrj, fileConflicts, fileToAddConflicts, fileToUpdateConflicts, folderToRemoveConflicts, folderToAddConflicts, folderToUpdateConflicts, otherConflicts);

            DataLinksManager destdlmgr = m_masterPrj.DataLinksManager;
            DataLinksManager srcdlmgr = m_localPrj.DataLinksManager;
            PnPRowIdArray removeIdsToMaster = new PnPRowIdArray();
            PnPRowIdArray addIdsToMaster = new PnPRowIdArray();
            // Maps a master row id to its Vault file id and master id. The ids are read before
            // UpdateDrawings changes the master rows, and they are used afterwards for the
            // Vault-side removal.
            Dictionary<int, long[]> idsToRemoveMaster = new Dictionary<int, long[]>();

            // Runs the data links sync in the to-master direction; its Canceled flag decides how
            // an UpdateDrawings failure is reported.
            SyncHandlerHelper synchandlerhelper = new SyncHandlerHelper(destdlmgr, srcdlmgr, Autodesk.ProcessPower.ProjectManager.SyncType.SYNC_TO_MASTER, SyncHandler);
            TagUpdateHelper tagupdatehelper = null;

            //remove drawings. updatedrawings will take care of the rest
            foreach (PnPSyncConflict c in fileConflicts)
            {
                // For remove conflicts, PreprocessConflicts looked the item up in the master
                // project, so i.Id here is a master row id.
                PnPProjectItem i = c.Data as PnPProjectItem;
                if (i is PnPProjectDrawing)
                {
                    removeIdsToMaster.AddLast(i.Id);
                    long vaultFileId = -1;
                    long vaultFileMasterId = -1;
                    // Only drawings with Vault ids get an entry; the rest are still removed from
                    // the master rows, but skip the Vault removal later.
                    if (m_docserver.GetVaultFileIds(m_masterPrj, i.Id, out vaultFileId, out vaultFileMasterId))
                    {
                        idsToRemoveMaster[i.Id] = new long[] { vaultFileId, vaultFileMasterId };
                    }
                    PnPProjectDrawing drawing = i as PnPProjectDrawing;
                    m_docserver.NotifyDocOperationProgessRemoved(m_docserver.LocalResolvedFilePath(drawing));
                }
            }

            foreach(PnPSyncConflict cc in fileToAddConflicts)
            {
                PnPProjectFile file = cc.Data as PnPProjectFile;
                // A duplicate is not added. Its Data becomes a path string, so the later add loop
                // sees a null item and skips it.
                if (m_docserver.IsNewDuplicate(file))
                {
                    fileOccupied.Add(cc);
                    cc.Status = SyncConflictsResolution.DOCUMENT_SYNC_SERVER_FILE_EXITS;
                    cc.Data = m_docserver.LocalResolvedFilePath(file);
                }
                else if (file is PnPProjectDrawing)
                {
                    // The local row id of a new drawing is added to the batch; the later add loop
                    // handles the project item and its Vault ids.
                    addIdsToMaster.AddLast(((PnPProjectItem)file).Id);
                    m_localitemids.AddLast(((PnPProjectItem)file).Id);
                }
                // Raised for every add conflict, including duplicates.
                m_docserver.NotifyDocOperationProgessAdded(m_docserver.LocalResolvedFilePath(file)); // the file will be added to master project, might be local occupied!
            }
            // remove all conflicting drawings and its dwg references for addition later
            foreach (PnPSyncConflict c in fileToUpdateConflicts)
            {
                // Update conflicts hold the local item. The Guid lookup below finds the master
                // copy, because row ids differ between the two projects.
                PnPProjectItem i = c.Data as PnPProjectItem;
                if (i != null && i is PnPProjectDrawing)
                {
                    PnPProjectFile mf = i as PnPProjectFile;
                    PnPProjectItem ii = m_masterPrj.GetProjectItem(i.Guid);
                    // Only drawings checked out by this user that already exist in master are
                    // replaced, by dropping the master row and copying the local one; others only
                    // raise the progress notice.
                    if (mf != null && ii != null && m_docserver.CheckedOutByMe(mf))
                    {
                        addIdsToMaster.AddLast(((PnPProjectItem)mf).Id);
                        removeIdsToMaster.AddLast(ii.Id);
                        m_localitemids.AddLast(i.Id);
                    }
                    PnPProjectDrawing drawing = i as PnPProjectDrawing;
                    m_docserver.NotifyDocOperationProgessUpdated(m_docserver.LocalResolvedFilePath(drawing));
                }
            }

            using (synchandlerhelper)
            {
                try
                {
                    // The tag update helper lives only for the batch update and is disposed right
                    // after it.
                    using (tagupdatehelper = new TagUpdateHelper(m_docserver.UseLocalMasterCache,false, destdlmgr))
                    {
                        PnPSyncConflicts addtomasterConflicts = new PnPSyncConflicts();
                        // The returned row ids replace m_rowids, and later steps append to it.
                        // Conflicts raised by the update are appended to the caller's collection
                        // but are not sorted or handled in this call.
                        m_rowids = destdlmgr.UpdateDrawings(removeIdsToMaster, srcdlmgr, addIdsToMaster, ref addtomasterConflicts);
                        for (int ii = 0; ii < addtomasterConflicts.Count; ii++)
                            conflicts.Add(addtomasterConflicts[ii]);
                    }
                }
                catch (System.Exception)
                {
                    // A failure during a user cancel is reported as OPERATION_CANCELED; any other
                    // failure is rethrown unchanged.
                    if (synchandlerhelper.Canceled)
                        throw new DocumentServiceException(Autodesk.ProcessPower.ProjectManager.ErrorCode.OPERATION_CANCELED);
                    else throw;
                }
            }

            // Second pass over file removals, now on the Vault side. Each branch has its own
            // catch, so one bad item doesn't stop the notice or the loop.
            foreach (PnPSyncConflict c in fileConflicts)
            {
                try
                {
                    PnPProjectItem i = c.Data as PnPProjectItem;
                    if (i is PnPProjectDrawing)
                    {
                        PnPProjectDrawing mf = i as PnPProjectDrawing;
                        try
                        {
                            // The path is built from the project xml file's folder plus the
                            // relative name; for example, project file P\Proj.xml and name
                            // Dwg\A.dwg give P\Dwg\A.dwg.
                            string localFullPath = Path.Combine(Path.GetDirectoryName(m_localPrj.ProjectXmlFile), mf.RelativeFileName);
                            long[] mfileids;
                            if (idsToRemoveMaster.TryGetValue(i.Id, out mfileids))
                            {
                                // Index 0 is the Vault file id and index 1 the master id, as
                                // stored in the first loop.
                                m_docserver.RemoveMasterProjectDrawing(mf, mfileids[0], mfileids[1], localFullPath, m_localPrj.ProjectDwgDirectoryRelative, false);
                            }
                            // Marked resolved even when no Vault ids were found, since the master
                            // row was already dropped by UpdateDrawings.
                            c.Resolved = true;
                        }
                        catch (System.Exception ex)
                        {
                            OnError(c, ex);
                        }
                    }
                    else if (i is PnPProjectMiscItem)
                    {
                        try
                        {
                            PnPProjectMiscItem mi = i as PnPProjectMiscItem;
                            string localFullPath = Path.Combine(Path.GetDirectoryName(m_localPrj.ProjectXmlFile), mi.RelativeFileName);
                            m_docserver.RemoveMasterProjectMisc(i as PnPProjectMiscItem, localFullPath, m_localPrj.ProjectDwgDirectoryRelative);
                            c.Resolved = true;
                            m_rowids.AddLast(i.Id);
                        }
                        catch (System.Exception ex)
                        {
                            OnError(c, ex);
                        }
                    }
                    else if (i is PnPProjectSpecItem)
                    {
                        try
                        {
                            PnPProjectSpecItem mi = i as PnPProjectSpecItem;

                            string localFullPath = Path.Combine(Path.GetDirectoryName(m_localPrj.ProjectXmlFile), mi.RelativeFileName);
                            m_docserver.RemoveMasterProjectSpec(i as PnPProjectSpecItem, localFullPath, m_localPrj.ProjectDwgDirectoryRelative);
                            c.Resolved = true;
                            m_rowids.AddLast(i.Id);
                        }
                        catch (System.Exception ex)
                        {
                            OnError(c, ex);
                        }
                    }
                    PnPProjectFile f = i as PnPProjectFile;
                    // Raised once per remove conflict; items that are not files report an empty
                    // path.
                    m_docserver.NotifyDocOperationProgessConflicted(f != null ? m_docserver.LocalResolvedFilePath(f) : string.Empty);
                }
                catch (System.Exception ex)
                {
                    OnError(c, ex);
                }
            }

            // Folder removals run after file removals; a failure is passed to OnError and the loop
            // goes on.
            foreach (PnPSyncConflict c in folderToRemoveConflicts)
            {
                try
                {
                    PnPProjectFolder fd = c.Data as PnPProjectFolder;
                    if (fd != null)
                    {
                        m_docserver.RemoveMasterProjectFolder(fd, m_localPrj.ProjectDwgDirectoryRelative);
                        c.Resolved = true;
                        m_rowids.AddLast(fd.Id);
                    }
                }
                catch (System.Exception ex)
                {
                    OnError(c, ex);
                }
            }

            //update folders
            folderToUpdateConflicts.Sort(CompareFoldersByLevel);
            foreach (PnPSyncConflict c in folderToUpdateConflicts)
            {
                PnPProjectFolder fd = c.Data as PnPProjectFolder;
                if (fd != null)
                {
                    string folder = m_localPrj.ProjectDwgDirectoryRelative;
                    m_docserver.UpdateFolderPath(fd, folder, true);
                    PnPSyncDbId detail = c.ServerSyncId as PnPSyncDbId;
                    // The base class resolves the row itself after the folder path on the Vault
                    // side is updated; the server row id is then recorded.
                    base.Resolve(c);
                    m_rowids.AddLast(detail.RowId);
                }
            }


            // Repeats passes until a pass adds nothing. For example, with the list C, B, A where
            // A/B/C is nested: pass 1 adds A, pass 2 adds B, pass 3 adds C, and pass 4 adds
            // nothing, so the loop stops. A folder whose parent never appears stays unresolved.
            int add = 0, oldAdd = -1; ;
            while (oldAdd != add)
            {
                oldAdd = add;
                foreach (PnPSyncConflict c in folderToAddConflicts)
                {
                    PnPProjectFolder fd = c.Data as PnPProjectFolder;
                    if (fd != null)
                    {
                        // Folder holds the parent path, and an empty value means a top-level
                        // folder; a parent counts as ready only once master has it.
                        string printFolder = fd.Folder;
                        bool readyToAdd = true;
                        if (!string.IsNullOrEmpty(printFolder))//have parent
                        {
                            readyToAdd = null != m_masterPrj.GetFolder(printFolder);
                        }
                        if (readyToAdd)
                        {
                            try
                            {
                                PnPSyncConflicts newconflicts = null;//resolved by something else 
                                // The counter goes up before the call, so a failed add also counts
                                // as progress for the loop test.
                                add++;
                                m_docserver.AddProjectItem(fd, Comments, false, true, null, null, out newconflicts);
                                PnPProjectItem newitem = m_masterPrj.GetProjectItem(fd.Guid);
                                if (newitem != null)
                                {
                                    m_rowids.AddLast(newitem.Id);
                                }
                                // Data is cleared on success and on failure, so later passes skip
                                // this conflict.
                                c.Data = null;
                                c.Resolved = true;
                            }
                            catch (System.Exception e)
                            {
                                c.Data = null;
                                OnError(c, e);
                            }
                        }
                    }
                }
            }

            List<PnPProjectFile> filesUpdatedMasterRowIds = new List<PnPProjectFile>();
            foreach (PnPSyncConflict c in fileToAddConflicts)
            {
                PnPProjectItem i = c.Data as PnPProjectItem;
                // Duplicates were tagged in fileOccupied and their Data replaced, so they are
                // never added here.
                if (i != null && !fileOccupied.Contains(c))
                {
                    PnPProjectItem newItem = null;
                    try
                    {
                        PnPSyncConflicts addConflicts = null;
                        // Misc and spec items are only copied; drawings also get their Vault file
                        // ids recorded on the new master item.
                        bool bCopyFileOnly = i is PnPProjectMiscItem || i is PnPProjectSpecItem;
                        m_docserver.AddProjectItem(i, Comments, KeepCheckedOut, bCopyFileOnly, null, null, out addConflicts);
                        c.Resolved = true;
                        newItem = m_masterPrj.GetProjectItem(i.Guid);
                        if (!bCopyFileOnly)
                        {
                            long vaultFileId = -1;
                            long vaultFileMasterId = -1;
                            string refAlias = i.OwnerProject.PartName;
                            // The ids come from the local row; the return value is ignored, so -1
                            // stays in place when no ids are found.
                            m_docserver.GetVaultFileIds(m_localPrj, i.Id, out vaultFileId, out vaultFileMasterId);
                            
                            long? tempOut = null;

                            m_docserver.SetFileIdsForProjectItem(newItem, refAlias, vaultFileId, vaultFileMasterId, null, CheckOutState.CheckedIn, null, tempOut, true, false);                       
                        }
                        if (newItem != null)
                        {
                            m_rowids.AddLast(newItem.Id);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Rolls back a master drawing row that was created before the failure.
                        if (newItem != null)
                            destdlmgr.RemoveDrawing(newItem.Id);
                        OnError(c, ex);
                    }
                }
                PnPProjectFile file = i as PnPProjectFile;
                m_docserver.NotifyDocOperationProgessConflicted(file != null ? m_docserver.LocalResolvedFilePath(file) : string.Empty);

            }

            // Checks in each updated file with the kind-specific call; items of other kinds make
            // no call.
            foreach (PnPSyncConflict c in fileToUpdateConflicts)
            {
                PnPProjectItem i = c.Data as PnPProjectItem;
                if (i != null)
                {
                    try
                    {
                        PnPProjectFile mf = i as PnPProjectFile;
                        try
                        {
                            if (mf is PnPProjectDrawing)
                            {
                                PnPSyncConflicts addConflicts = null;
                                m_docserver.CheckInDrawing(mf as PnPProjectDrawing, Comments, KeepCheckedOut, false, false, null, out addConflicts);
                            }
                            else if (mf is PnPProjectMiscItem)
                            {
                                m_docserver.CheckInMiscItem(mf as PnPProjectMiscItem, Comments, KeepCheckedOut);
                            }
                            else if (mf is PnPProjectSpecItem)
                            {
                                m_docserver.CheckInSpecItem(mf as PnPProjectSpecItem, Comments, KeepCheckedOut);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // A check-in error is reported here, but the conflict is still
                            // recorded and marked Resolved below.
                            OnError(c, ex);
                        }
                        filesUpdatedMasterRowIds.Add(mf);
                        c.Resolved = true;
                    }
                    catch (System.Exception ex)
                    {
                        OnError(c, ex);
                    }

                }
                PnPProjectFile f = i as PnPProjectFile;
                m_docserver.NotifyDocOperationProgessConflicted(f != null ? m_docserver.LocalResolvedFilePath(f) : string.Empty);
            }
        }

        /// <summary>
        /// Sorts unresolved conflicts into lists by type. Conflicts on tables other than
        /// PnPDrawings go to other. Added items are looked up in the source project by client row
        /// id, removed items in the destination project by server row id, and changed items in the
        /// source project. LOCAL_CHANGED_MASTER_REMOVED conflicts, and those that fail IsValidItem
        /// or lack the needed sync id, go into no list.
        /// </summary>
        protected override void PreprocessConflicts(PnPSyncConflicts conflicts, Project from, Project to, List<PnPSyncConflict> removeFiles, List<PnPSyncConflict> addFiles, List<PnPSyncConflict> updateFiles, List<PnPSyncConflict> removeFolder, List<PnPSyncConflict> addFolder, List<PnPSyncConflict> updateFolders, List<PnPSyncConflict> other)
        {
            for (int ic = 0; ic < conflicts.Count; ic++)
            {
                PnPSyncConflict c = conflicts[ic];
                if (c.Resolved) continue;

                // The table name comes from the server id, or else the client id, or else an empty
                // string; CompareIdentifiers returns 0 when the names match.
                if (PnPDatabase.CompareIdentifiers(c.ServerSyncId != null ? c.ServerSyncId.TableName : (c.ClientSyncId != null ? c.ClientSyncId.TableName : string.Empty), "PnPDrawings") != 0)
                {
                    other.Add(c);
                    continue;
                }

                if (c.ConflictType == PnPSyncConflictType.LOCAL_CREATED_MASTER_CHANGED_PARENT)
                {
                    PnPSyncDbId detail = c.ClientSyncId as PnPSyncDbId;
                    if (detail != null)
                    {
                        int rowid = detail.RowId;
                        if (IsValidItem(detail.RawGuid))
                        {
                            PnPProjectItem i = from.FindProjectItem(rowid);
                            // If no item is found, i is null and the conflict falls through to
                            // other.
                            if (i != null) c.Data = i;
                            if (i is PnPProjectFile) addFiles.Add(c);
                            else if (i is PnPProjectFolder) addFolder.Add(c);
                            else other.Add(c);
                        }
                    }
                }
                else if (c.ConflictType == PnPSyncConflictType.LOCAL_REMOVED_MASTER_CHANGED_CONTENT)
                {
                    PnPSyncDbId detail = c.ServerSyncId as PnPSyncDbId;
                    if (detail != null && IsValidItem(detail.RawGuid))
                    {
                        int rowid = detail.RowId;
                        PnPProjectItem i = to.FindProjectItem(rowid);
                        if (i != null) c.Data = i;
                        if (i is PnPProjectFile) removeFiles.Add(c);
                        else if (i is PnPProjectFolder) removeFolder.Add(c);
                        else other.Add(c);
                    }
                }
                else if (c.ConflictType == PnPSyncConflictType.LOCAL_CHANGED_MASTER_REMOVED)
                {
                }
                else if (c.ConflictType == PnPSyncConflictType.LOCAL_CHANGED_MASTER_CHANGED_PROPERTY)
                {
                    PnPSyncDbId detail = c.ClientSyncId as PnPSyncDbId;
                    if (detail != null)
                    {
                        int rowid = detail.RowId;
                        if (IsValidItem(detail.RawGuid))
                        {
                            PnPProjectItem i = from.FindProjectItem(rowid);
                            if (i != null) c.Data = i;
                            if (i is PnPProjectFile)
                            {
                                // Changed files not checked out by this user are left out of every
                                // list, so they are not checked in.
                                if (m_docserver.CheckedOutByMe(i as PnPProjectFile))
                                {
                                    updateFiles.Add(c);
                                }
                            }
                            else if (i is PnPProjectFolder) updateFolders.Add(c);
                            else other.Add(c);
                        }
                    }
                }
            }
        }
    }
}

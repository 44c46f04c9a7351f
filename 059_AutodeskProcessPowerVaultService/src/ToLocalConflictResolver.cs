/*
 * Resolves synchronization conflicts in the direction that brings the master project down into the
 * local project. It also moves the matching documents from the document server to local disk.
 * PreprocessConflicts sorts the unresolved drawing-table conflicts into lists of added, removed
 * and updated files and folders; anything else goes into a catch-all list.
 * Resolve(PnPSyncConflicts) works through those lists in a fixed order: data links for files, then
 * folder deletes and updates, then folder inserts, then file inserts, downloads and cleanup. Row
 * ids it touches collect in the inherited m_rowids. Locally renamed files and folders are exposed
 * through RenamedFiles and RenamedFolders so callers can act on them after resolution.
 */
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.DataManagement.Client.Framework.Vault;
using Autodesk.DataManagement.Client.Framework.Vault.Settings;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Currency.Connections;
using Autodesk.DataManagement.Client.Framework;
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Settings;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties.Forms;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Forms;
using Autodesk.DataManagement.Client.Framework.ServiceProvider;
using Autodesk.Connectivity.WebServices;

using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPLogger;
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using System.IO;
using Autodesk.ProcessPower.Common;

namespace Autodesk.ProcessPower.VaultService
{
    /// <summary>
    /// Conflict resolver for the local side of a sync. The FoldersOnly, CreateFiles and
    /// MasterTagsWins switches shape what Resolve does, so set them before calling it.
    /// </summary>
    internal class ToLocalConflictResolver : ConflictResolver
    {
        private bool m_bFoldersOnly;
        private bool m_bCreateFiles;        
        /// <summary>
        /// Local resolved paths of drawings whose relative file name differs between the local and
        /// master project. Entries are only added during Resolve and never cleared, so one instance
        /// accumulates across calls.
        /// </summary>
        private StringCollection m_renamedFiles = new StringCollection();
        /// <summary>
        /// Defaults to true, so a duplicated tag reported by the data links update is resolved in
        /// favour of the master copy unless a caller turns it off.
        /// </summary>
        private bool m_bMasterWins = true;
        /// <summary>
        /// Row ids of local folders whose relative path differs from the master folder with the
        /// same guid, compared case-insensitively; the directories on disk are not renamed here.
        /// </summary>
        public System.Collections.Generic.List<int> RenamedFolders { get; set; } = new System.Collections.Generic.List<int>();
        /// <summary>
        /// Passes everything to the base resolver and starts with both file switches off. Unless
        /// changed, file conflicts are processed but no file missing locally is downloaded.
        /// </summary>
        public ToLocalConflictResolver( PnPSyncDirection dir, 
                                        PnPSyncConflictResolution res, 
                                        Project localPrj, 
                                        Project masterPrj,
                                        VaultDocumentServer docserver,
                                        List<Guid> itemguids ) : base( dir, 
                                                                       res, 
                                                                       localPrj, 
                                                                       masterPrj, 
                                                                       docserver,
                                                                       itemguids)
        {
            m_bFoldersOnly = false;
            m_bCreateFiles = false;
        }

        /// <summary>
        /// Read-only view of the renamed-drawing paths; the collection itself is returned, so
        /// callers see later additions.
        /// </summary>
        public StringCollection RenamedFiles
        {
            get { return m_renamedFiles; }
        }

        /// <summary>
        /// Skips conflicts that are already marked resolved, so a conflict settled by the batch
        /// Resolve is not resolved a second time by the base class.
        /// </summary>
        public override void Resolve(PnPSyncConflict conflict)
        {
            if (conflict.Resolved)
                return;

            base.Resolve(conflict);
        }
        /// <summary>
        /// When true, Resolve handles only folder conflicts and skips the data links update, file
        /// inserts, file downloads and cloaked-file cleanup.
        /// </summary>
        public bool FoldersOnly
        {
            get
            {
                return m_bFoldersOnly;
            }
            set
            {
                m_bFoldersOnly = value;
            }
        }

        /// <summary>
        /// When true, local files are downloaded even if they are absent on disk. When false,
        /// updated and missing files are downloaded only if their local path already exists, and
        /// added files are not downloaded at all.
        /// </summary>
        public bool CreateFiles
        {
            get
            {
                return m_bCreateFiles;
            }
            set
            {
                m_bCreateFiles = value;
            }
        }

        /// <summary>
        /// Consulted only by ResolveDuplicatedTag; when false, duplicated-tag conflicts from the
        /// data links update are passed back unchanged.
        /// </summary>
        public bool MasterTagsWins
        {
            get
            {
                return m_bMasterWins;
            }
            set
            {
                m_bMasterWins = value;
            }
        }

        /// <summary>
        /// Classifies conflicts the same way Resolve does, with master as the source and local as
        /// the target, and returns the lists without resolving anything. PreprocessConflicts still
        /// sets conflict.Data to the matching project item as a side effect.
        /// </summary>
        internal ProjectDifferences GetDiffs(PnPSyncConflicts conflicts)
        {
            ProjectDifferences diffs = new ProjectDifferences();
            this.PreprocessConflicts(conflicts, m_masterPrj, m_localPrj,
                                       diffs.RemovedFiles,
                                        diffs.AddedFiles,
                                        diffs.UpdatedFiles,
                                        diffs.RemovedFolders,
                                        diffs.AddedFolders,
                                        diffs.UpdatedFolders,
                                        diffs.Others);

            return diffs;
        }

        /// <summary>
        /// Performs the whole down-sync resolution for one batch. Order matters: drawing data links
        /// are merged before any file is touched. Folders are removed, updated and inserted before
        /// files are inserted, so a new file's parent folder already exists. Cloaked files are
        /// deleted before missing files are re-downloaded. Conflicts produced along the way are
        /// appended to the same collection that was passed in.
        /// </summary>
        public override void Resolve( PnPSyncConflicts conflicts )
        {
            List<PnPSyncConflict> delFiles = new List<PnPSyncConflict>();
            List<PnPSyncConflict> addFiles = new List<PnPSyncConflict>();
            List<PnPSyncConflict> updateFiles = new List<PnPSyncConflict>();
            List<PnPSyncConflict> delFolder = new List<PnPSyncConflict>();
            List<PnPSyncConflict> addFolder = new List<PnPSyncConflict>();
            List<PnPSyncConflict> updateFolders = new List<PnPSyncConflict>();
            List<PnPSyncConflict> other = new List<PnPSyncConflict>();
            // Added-file conflicts whose local file already exists and is not under document
            // control; they are left for the project refresh and skipped by the later insert pass.
            List<PnPSyncConflict> downFiles = new List<PnPSyncConflict>();

            // From here on m_masterPrj is the source project and m_localPrj the target project for
            // every lookup.
            this.PreprocessConflicts( conflicts, m_masterPrj, m_localPrj,
                                        delFiles,
                                        addFiles,
                                        updateFiles,
                                        delFolder,
                                        addFolder,
                                        updateFolders,
                                        other );

            DataLinksManager mdlm = m_masterPrj.DataLinksManager;
            DataLinksManager cdlm = m_localPrj.DataLinksManager;

            PnPRowIdArray adds = new PnPRowIdArray();
            PnPRowIdArray updates = new PnPRowIdArray();
            // Maps a local project file row id to its full path for every valid project file that
            // is not found on disk. Entries are removed later when the file turns out to be
            // cloaked, and the rest are re-downloaded at the end.
            Dictionary<int, string> missingLocalFiles = new Dictionary<int, string>();

            List<PnPProjectFile> l_prjFiles = m_localPrj.ProjectFiles;
            foreach (PnPProjectFile file in l_prjFiles)
            {
                String strPath = System.IO.Path.Combine(m_localPrj.ProjectDirectory, file.RelativeFileName);
                // Only items that pass IsValidItem are tracked, so files outside the selected item
                // guids are never re-downloaded.
                if (!FileExistsChecker.FileExists(strPath, 3000) && IsValidItem(file.RowGuid))
                {
                    missingLocalFiles[file.Id] = strPath;
                }
            }
            
            if ( !FoldersOnly )
            {
                // Drawings removed on the master side go to the update list so UpdateDrawings
                // refreshes their data links in the local project.
                foreach ( PnPSyncConflict c in delFiles )
                {
                    PnPProjectItem projItem = c.Data as PnPProjectItem;
                    // drawings that need to be updated
                    //
                    if ( projItem is PnPProjectDrawing )
                        updates.AddLast(projItem.Id);
                }

                foreach ( PnPSyncConflict c in addFiles )
                {
                    PnPProjectFile projItem = c.Data as PnPProjectFile;
                    String fileName = System.IO.Path.Combine(m_localPrj.ProjectDirectory, projItem.RelativeFileName);
                    // A file that exists at the target path must be resolved before the master
                    // copy can be inserted, since the download would land on the same path.
                    if ( System.IO.File.Exists ( fileName ) )
                    {
                        PnPProjectFile localItem = m_localPrj.FindProjectFileByPath(projItem.RelativeFileName);
                        // Two outcomes: if the file has a local project item that is not under
                        // document control, it is kept as is and left to the refresh. Otherwise,
                        // including when no local project item matches the path, the file is moved
                        // aside.
                        if ( localItem != null && !m_docserver.IsUnderDocumentControl ( localItem ) )
                        {
                            // resolve the conflict if the local file not under doc control.
                            // desinger will find the designer's entiy after the project refresh. 
                            downFiles.Add(c);

                            //
                            // Doesn't need to update the DataLinks right now, since 
                            // it will be done during project refresh.
                            c.Status = SyncConflictsResolution.DOCUMENT_SYNC_LOCAL_FILE_EXITS;
                            // Data now holds a path string instead of a project item, so later
                            // casts of Data to a project file yield null for this conflict.
                            c.Data = fileName;
                        }
                        else
                        {
                            // local is under doc or the local file has been pinned.
                            // rename the local file:
                            String newName = String.Format("{0}.renamed", fileName);
                            // For example, "C:\Prj\A.dwg" is copied to "C:\Prj\A.dwg.renamed" and
                            // the original is then deleted. The status records whether the
                            // deletion succeeded, and the insert pass checks that status.
                            VaultDocumentServer.OverwriteFileForced(fileName, newName);
                            if (VaultDocumentServer.DeleteFileForced(fileName))
                            {
                                c.Status = SyncConflictsResolution.DOCUMENT_SYNC_LOCAL_FILE_RENAMED;
                            }
                            else
                            {
                                c.Status = SyncConflictsResolution.DOCUMENT_SYNC_LOCAL_FILE_RENAME_FAILED;
                            }

                            //
                            // the original file is either being deleted or renamed, and
                            // same file is being downloaded, so need to reference and update
                            // datalinks.
                            //
                            if (projItem is PnPProjectDrawing)
                                adds.AddLast(projItem.Id);
                        }
                    }
                    else
                    {
                        // if this is a drawing file, then it will show up in downloading list. Just
                        // collect the file name and processing it there.
                        if (projItem is PnPProjectDrawing)
                            adds.AddLast(projItem.Id);
                    }
                }

                // Update conflicts where both sides have the file feed the data links merge: the
                // local row goes to the update list and the master row to the add list.
                foreach ( PnPSyncConflict c in updateFiles )
                {
                    PnPProjectItem projItem = c.Data as PnPProjectItem;
                    // Items that are not project files are skipped here and handled in the second
                    // update pass.
                    if ( projItem != null && projItem is PnPProjectFile)
                    {
                        // when two computers made the changes at the same time, one of them will 
                        // wins and the other will be resolved as ETAG conflict. But two entities may
                        // be resolved differently (since the conflict resolver are processing items
                        // one by one). The winning copy will be pulled to the local computer and update
                        // to the CAD file. But the other (resolved with master copy) will only be 
                        // updated in local PnP10 database. In order to get the datalinks data into 
                        // CAD files, I have to updated the updates list here.
                        //
                        PnPProjectFile localItem = m_localPrj.GetProjectItem(projItem.Guid) as PnPProjectFile;
                        PnPProjectFile pItem = m_masterPrj.GetProjectItem(projItem.Guid) as PnPProjectFile;
                        if (localItem != null && pItem != null)
                        {
                            updates.AddLast(localItem.Id);
                            adds.AddLast(pItem.Id);

                            //
                            // if this is a drawing file and has been renamed we need 
                            // to close the file before the applycloaked is called:
                            //
                            if ( projItem is PnPProjectDrawing )
                            {
                                String srcName = localItem.RelativeFileName;
                                String srcDestName = pItem.RelativeFileName;
                                // A drawing whose relative name differs only in letter case is not
                                // counted as renamed, because the comparison ignores case.
                                if ( String.Compare(srcName, srcDestName, StringComparison.InvariantCultureIgnoreCase) != 0 )
                                {
                                    // The path recorded is the local resolved path of the local
                                    // item, not the master's new name.
                                    m_renamedFiles.Add( m_docserver.LocalResolvedFilePath(localItem) );
                                }
                            }
                        }
                    }
                }

                // The helper is disposed after the data links merge, so anything it sets up for
                // SYNC_DOWN only covers UpdateDrawings and the duplicated-tag handling below.
                using ( SyncHandlerHelper helper = new SyncHandlerHelper ( cdlm, mdlm, SyncType.SYNC_DOWN, SyncHandler ) )
                {
                    // update the datalinks:
                    PnPSyncConflicts dlmConflicts = new PnPSyncConflicts();
                    // The row ids returned here replace the inherited m_rowids; every later step
                    // appends to this result, so this call must come before any AddLast on
                    // m_rowids.
                    m_rowids = cdlm.UpdateDrawings(updates, mdlm, adds, ref dlmConflicts);

                    // process dlm conflicts, 
                    for ( int i = 0; i < dlmConflicts.Count; i ++ )
                    {
                        PnPSyncConflict oldConflict = dlmConflicts[i];
                        // conflict has been resolved, need to update the downloading list:
                        int rowId = -1;
                        int rowId2 = -1;
                        // Both out values stay -1 unless the conflict is a duplicated tag that
                        // this resolver rewrites; a positive id means the row is not in a drawing
                        // open read-write.
                        this.ResolveDuplicatedTag(oldConflict, out rowId, out rowId2);
                        if (rowId > 0)
                        {
                            updates.AddLast(rowId);
                        }

                        if (rowId2 > 0)
                        {
                            updates.AddLast(rowId2);
                        }

                        // Each data links conflict is appended to the caller's collection whether
                        // or not the tag was reassigned, so the caller sees every one.
                        conflicts.Add(oldConflict);
                    }
                }

                //
                // remove local misc items that not exist in remote project:
                //
                foreach ( PnPSyncConflict c in delFiles )
                {
                    try
                    {
                        PnPProjectItem projItem = c.Data as PnPProjectItem;
                        // Drawings and other files removed on the master side are not deleted
                        // locally here; only misc and spec items are removed from the local
                        // project.
                        if ( projItem is PnPProjectMiscItem ||
                             projItem is PnPProjectSpecItem )
                        {
                            int rowid = projItem.Id;
                            // The removed row id is appended to m_rowids after removal, so the
                            // server side also deletes the item.
                            m_localPrj.RemoveProjectItem(rowid);
                            //
                            // mark conflict as resolved:
                            c.Resolved = true;
                            // ensures that on server will also delete the item
                            m_rowids.AddLast(rowid);
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure marks nothing resolved; OnError receives the conflict and the
                        // exception and processing continues with the next item.
                        OnError(c, e);
                    }

                }
            }

            //
            // folders
            //
            foreach ( PnPSyncConflict c in delFolder )
            {
                try
                {
                    // Removing a folder row runs even when FoldersOnly is set, since folder
                    // conflicts are always handled.
                    PnPProjectFolder projItem = c.Data as PnPProjectFolder;
                    if ( projItem != null )
                    {
                        int rowid = projItem.Id;
                        m_localPrj.RemoveProjectItem(rowid);
                        // mark conflict as resolved:
                        c.Resolved = true;
                        // ensures that on server will also delete the item
                        m_rowids.AddLast(rowid);
                    }

                }
                catch (Exception e)
                {
                    OnError(c, e);
                }
            }

            //
            // update folders -- (folder are parents of other items, so folders are base data)

            foreach ( PnPSyncConflict c in updateFolders )
            {
                // The base class resolves the folder row. The path comparison only records the
                // local folder id when the two relative paths differ, and does not touch the disk.
                PnPProjectFolder projItem = c.Data as PnPProjectFolder;
                if (projItem != null)
                {
                    PnPProjectFolder localFolder = m_localPrj.GetFolder(projItem.Guid);
                    PnPProjectFolder refFolder = m_masterPrj.GetFolder(projItem.Guid);
                    if (localFolder != null && refFolder != null)
                    {
                        String localPath = localFolder.RelativeFolderPath;
                        String refPath = refFolder.RelativeFolderPath;
                        if (String.Compare(localPath, refPath, StringComparison.InvariantCultureIgnoreCase) != 0)
                        {
                            // folder renamed.. need to rename corresponding local directories
                            RenamedFolders.Add(localFolder.Id);
                        }
                    }

                    // The client id is read before base.Resolve, and its row id is appended to
                    // m_rowids afterwards.
                    PnPSyncDbId dbId = c.ClientSyncId as PnPSyncDbId;
                    base.Resolve(c);
                    m_rowids.AddLast(dbId.RowId);
                }
            }

            //
            // under certain circumstance folders update must happen after
            // the files updates completed: example, the drawing rdbl was reverted 
            // and the parent folder name was changed as a reverted effect. In above case
            // we need the rdbl download before folder resolved, otherwise during rdbl
            // download operation, rdbl not found.
            // 
            int lastCount = 0;
            // The insert pass repeats until a pass inserts nothing new. lastCount counts attempts
            // and retryCount holds the count from the previous pass. Example: child B listed
            // before parent A. Pass one skips B, whose parent is missing, and inserts A, so the
            // count is 1. Pass two inserts B, so the count is 2. Pass three inserts nothing and
            // the loop ends at 2.
            int retryCount = -1;

            while (retryCount != lastCount)
            {
                retryCount = lastCount;
                foreach (PnPSyncConflict c in addFolder)
                {
                    PnPProjectFolder projItem = c.Data as PnPProjectFolder;
                    if (projItem != null)
                    {
                        // A folder with an empty parent name sits at the project root and is
                        // always insertable; otherwise its parent must already exist in the local
                        // project.
                        String pFolder = projItem.Folder;
                        Boolean bExists = true;
                        if (!String.IsNullOrEmpty(pFolder))
                            bExists = m_localPrj.GetFolder(pFolder) != null;

                        if (bExists)
                        {
                            try
                            {
                                // Counted before the insert, so a failed insert still counts as
                                // progress and still lets the loop run another pass.
                                lastCount++;
                                IPnPSyncItemProvider sourceProvider = c.ServerItemProvider;
                                IPnPSyncItemProvider localProvider = c.ClientItemProvider;

                                // The master copy of the folder is read from the server-side
                                // provider and inserted through the client-side provider, which
                                // creates the local row.
                                IPnPSyncItem localFolderToInsert = sourceProvider.GetItem(c.ServerSyncId, false);

                                PnPSyncDbId newId = localProvider.InsertItem(localFolderToInsert) as PnPSyncDbId;
                                if (newId != null)
                                {
                                    m_rowids.AddLast(newId.RowId);
                                }

                                PnPProjectFolder localFolder = m_localPrj.GetFolder(projItem.Guid);
                                if (localFolder != null)
                                {
                                    String projectRoot = m_localPrj.ProjectDirectory;
                                    String relFolder = localFolder.RelativeFolderPath;
                                    // The directory on disk is created only after the local row
                                    // exists, using the relative path the local project now
                                    // reports.
                                    this.CreateLocalFolder(projectRoot, relFolder );
                                }

                                // Clearing Data on both success and failure makes the cast above
                                // yield null on later passes, so a folder is never attempted
                                // twice.
                                c.Data = null;
                                c.Resolved = true;
                            }
                            catch (Exception e)
                            {
                                c.Data = null;
                                OnError(c, e);
                            }
                        }
                    }
                }
            }

            // File inserts run after the folder loop so that inserted files find their parent
            // folders in the local project.
            if ( !m_bFoldersOnly )
            {
                foreach (PnPSyncConflict c in addFiles)
                {
                    // Conflicts kept for the project refresh are skipped. Their Data is already a
                    // path string, so the cast below would be null anyway.
                    if (!downFiles.Contains(c))
                    {
                        PnPProjectFile projItem = c.Data as PnPProjectFile;
                        // A file moved aside has its conflict Data replaced with the target path;
                        // projItem still holds the project file for the rest of this iteration.
                        if (projItem != null && c.Status == SyncConflictsResolution.DOCUMENT_SYNC_LOCAL_FILE_RENAMED)
                        {
                            c.Data = System.IO.Path.Combine(m_localPrj.ProjectDirectory, projItem.RelativeFileName);

                        }

                        // Drawings were inserted by UpdateDrawings through the add list, so here
                        // the local drawing is only looked up and optionally downloaded.
                        if (projItem is PnPProjectDrawing)
                        {
                            try
                            {
                                PnPProjectDrawing pDrawing = m_localPrj.GetDwgFile(projItem.Guid);
                                DocFile localFile = m_docserver.GetDocFile(pDrawing as PnPProjectFile);
                                // Nothing is written to disk unless CreateFiles is set, and
                                // cloaked documents are never downloaded; the conflict is resolved
                                // either way.
                                if (CreateFiles && !localFile.IsCloaked)
                                {
                                    PnPSyncConflicts dlmConflicts = null;
                                    m_docserver.DownloadDocVersion((PnPProjectFile)pDrawing,
                                                                            localFile.Version,
                                                                            null, //Sync Handler,
                                                                            out dlmConflicts,
                                                                            false,
                                                                            true);
                                }
                                c.Resolved = true;
                            }
                            catch (Exception e)
                            {
                                OnError(c, e);
                            }
                        }
                        else
                        {
                            // The master item is read outside the try block, so an exception from
                            // GetItem is not routed to OnError.
                            IPnPSyncItem localFileToInsert = c.ServerItemProvider.GetItem(c.ServerSyncId, false);
                            IPnPSyncItemProvider localProvider = c.ClientItemProvider;

                            PnPSyncDbId newId = null;
                            try
                            {
                                // Non-drawing files are inserted row by row, mirroring the folder
                                // insert, before the document is looked up for the new local row.
                                newId = localProvider.InsertItem(localFileToInsert) as PnPSyncDbId;
                                PnPProjectFile localFile = m_localPrj.FindProjectItem(newId.RowId) as PnPProjectFile;
                                if (localFile != null)
                                {
                                    DocFile docFile = m_docserver.GetDocFile(localFile);
                                    // Non-drawing files are downloaded only when CreateFiles is
                                    // set and the document file is not cloaked.
                                    if (CreateFiles && !docFile.IsCloaked)
                                    {
                                        PnPSyncConflicts downloadConflicts = null;
                                        m_docserver.DownloadDocVersion(localFile, docFile.Version, null, out downloadConflicts, true, true);
                                    }
                                    // Only files found in the local project after insertion are
                                    // added to m_rowids, though the conflict is marked resolved in
                                    // any case.
                                    m_rowids.AddLast(newId.RowId);
                                }
                                c.Resolved = true;
                            }
                            catch (Exception e)
                            {
                                OnError(c, e);
                            }
                        }
                    }
                }

                // Second update pass: it downloads the current document version and settles misc
                // and spec items through the base resolver.
                foreach ( PnPSyncConflict c in updateFiles )
                {
                    PnPProjectItem projItem = c.Data as PnPProjectItem;
                    if ( projItem != null )
                    {
                        PnPProjectFile localItem = m_localPrj.GetProjectItem(projItem.Guid) as PnPProjectFile;
                        if (localItem != null)
                        {
                            // Without CreateFiles, only files that already exist at their local
                            // resolved path are refreshed, so a file the user never had is not
                            // pulled down.
                            if (CreateFiles || FileExistsChecker.FileExists(m_docserver.LocalResolvedFilePath(localItem), 3000))
                            {
                                try
                                {
                                    DownloadFile(localItem);
                                }
                                catch (Exception e)
                                {
                                    OnError(c, e);
                                }

                                // The row is recorded even if the download threw, because the row
                                // id is added after the catch.
                                m_rowids.AddLast(localItem.Id);
                            }
                        }

                        // Misc and spec items have no document to download, so the base class
                        // resolves their rows directly.
                        if ( projItem is PnPProjectMiscItem ||
                             projItem is PnPProjectSpecItem )
                        {
                            PnPSyncDbId dbId = c.ClientSyncId as PnPSyncDbId;
                            base.Resolve(c);
                            m_rowids.AddLast(dbId.RowId);
                        }
                    }
                    // Every update conflict is marked resolved, including ones whose Data was not
                    // a project item or whose download failed.
                    c.Resolved = true;
                }

                List<PnPProjectFile> files = m_localPrj.ProjectFiles;
                // The walk covers the project file list read before any insert, so files inserted
                // in this call are not checked here.
                foreach (PnPProjectFile f in l_prjFiles)
                {
                    DocFile docItem = m_docserver.GetDocFile(f);
                    // Cloaked documents are deleted from disk and dropped from the missing list so
                    // the loop below does not download them again.
                    if (docItem != null && docItem.IsCloaked)
                    {
                        String strPath = System.IO.Path.Combine(m_localPrj.ProjectDirectory, f.RelativeFileName);
                        VaultDocumentServer.DeleteFileForced(strPath);
                        missingLocalFiles.Remove(f.Id);
                    }
                }

                // Remaining missing files are re-downloaded under the same
                // CreateFiles-or-path-exists rule as updated files.
                foreach (int rowid in missingLocalFiles.Keys)
                {
                    PnPProjectFile projItem = m_localPrj.GetProjectItem(rowid) as PnPProjectFile;
                    if (projItem != null)
                    {
                        if (CreateFiles || FileExistsChecker.FileExists(m_docserver.LocalResolvedFilePath(projItem), 3000))
                        {
                            try
                            {
                                DownloadFile(projItem);
                            }
                            catch (Exception e)
                            {
                                // A download failure is turned into a new conflict carrying the
                                // local path, reported through OnError and appended to the
                                // caller's collection.
                                PnPSyncConflict c = new PnPSyncConflict(10000, m_docserver.LocalResolvedFilePath(projItem));
                                OnError(c, e);
                                conflicts.Add(c);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies master-wins handling to a duplicated-tag conflict. The row that currently holds
        /// the tag gets a marked copy of the tag, and the conflicting row takes the tag itself.
        /// Each row id is returned only when that row is not in a drawing enlisted read-write, so
        /// the caller can queue it for a drawing update.
        /// </summary>
        private void ResolveDuplicatedTag(PnPSyncConflict c, out int rowId1, out int rowId2)
        {
            rowId1 = -1;
            rowId2 = -1;

            // Any other conflict status, a false MasterTagsWins or Data that is not
            // TagConflictData leaves both outputs at -1 and changes nothing.
            if (c.Status != DataLinksManager.DLM_DUPLICATED_TAG)
                return;

            if (!this.MasterTagsWins)
                return;

            TagConflictData conflictData = c.Data as TagConflictData;
            if (conflictData == null)
                return;
            

            DataLinksManager dlm = m_localPrj.DataLinksManager;
            PnPDatabase pdb = dlm.GetPnPDatabase();
            // Operation-occurred events are suspended while the two rows are edited. The finally
            // block always resumes them, even if a lookup or edit throws.
            dlm.SuspendOperationOccuredEventHandling();
            try
            {
                // assign a new tag syncing down: the one that listed in database
                // but doesn't exist in entity data.
                // the one in the enity data is the one duplicated, will get a another tag 
                int foundRow = dlm.FindRowByTag("PnPTagRegistry", conflictData.TagValue);
                // FindRowByTag returns -1 when no row holds the tag; then only the conflicting row
                // is assigned.
                if (foundRow != -1)
                {
                    PnPRow row1 = pdb.GetRow(foundRow);
                    // The existing holder is renamed first, for example "P-101" becomes "P-101?",
                    // so that two rows never carry the same tag value at once.
                    this.AssignTag(row1, conflictData.ColumnName, String.Format("{0}?", conflictData.TagValue));
                    if (!this.IsReadWriteEnlistedDwg(dlm, foundRow))
                        rowId1 = foundRow;
                }

                int rowId = conflictData.RowId;
                PnPRow row = pdb.GetRow(rowId);
                // The conflicting row from the data links update then receives the original tag
                // value.
                this.AssignTag(row, conflictData.ColumnName, conflictData.TagValue);
                if (!this.IsReadWriteEnlistedDwg(dlm, rowId))
                    rowId2 = rowId;
            }
            finally
            {
                dlm.ResumeOperationOccuredEventHandling();
            }
            
        }

        /// <summary>
        /// Writes one column of a table row while keeping its timestamp. Rows that are not table
        /// rows are left alone.
        /// </summary>
        private void AssignTag(PnPRow row, String tagColName, String tagValue)
        {
            PnPTableRow tableRow = row as PnPTableRow;
            if (tableRow == null)
                return;

            try
            {
                // The timestamp is read before the edit and written back after EndEdit, so the row
                // keeps the same timestamp as before the edit.
                long ts = tableRow.Timestamp;
                tableRow.BeginEdit();
                tableRow[tagColName] = tagValue;
                tableRow.EndEdit();
                tableRow.SetTimestamp(ts);
            }
            catch (Exception)
            {
                // Any failure cancels the pending edit and is swallowed; the caller is not told
                // the tag was not written.
                tableRow.CancelEdit();
            }
        }

        /// <summary>
        /// True as soon as any object linked to the row sits in a drawing enlisted read-write.
        /// Errors while opening a drawing are ignored for that object, and an empty object list
        /// gives false.
        /// </summary>
        private bool IsReadWriteEnlistedDwg(DataLinksManager dlm, int rowid)
        {
            PpObjectIdArray objIds = dlm.FindAcPpObjectIds(rowid);
            Boolean bIsEnlisted = false;
            foreach (PpObjectId id in objIds)
            {
                try
                {
                    Database db = dlm.GetDrawing(id);
                    if (dlm.IsDrawingEnlistedAsReadWrite(db))
                    {
                        bIsEnlisted = true;
                        break;
                    }
                }
                catch { }
            }
            return bIsEnlisted;
        }

        /// <summary>
        /// Downloads the current document version of a local project file. It returns false when
        /// the document is unknown, cloaked or has no version, and true once the download has been
        /// requested.
        /// </summary>
        private bool DownloadFile(PnPProjectFile litem)
        {
            // TryGetDocFile is used instead of GetDocFile, so an unknown document gives null here
            // rather than an exception.
            DocFile localFile = m_docserver.TryGetDocFile(litem, false );
            if (localFile != null && !localFile.IsCloaked)
            {
                DocVersion version = m_docserver.GetDocumentVersion(localFile);
                if (version != null)
                {
                    PnPSyncConflicts cs = null;
                    m_docserver.DownloadDocVersion(litem, version, null, out cs, false, true);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Creates each directory level of a relative path under the base path, in order, skipping
        /// levels that already exist.
        /// </summary>
        protected void CreateLocalFolder(String basepath, String relpath)
        {
            string[] folders = relpath.Split(new char[] { Path.PathSeparator });
            String cur = basepath;
            foreach (String fd in folders)
            {
                cur = Path.Combine(cur, fd);
                if (!Directory.Exists(cur))
                {
                    Directory.CreateDirectory(cur);
                }
            }
        }

        /// <summary>
        /// Sorts unresolved conflicts into the given lists. Add and update candidates are kept only
        /// if CheckItemSyncStatus agrees. Conflicts outside the drawings table go to other; items
        /// dropped by the filters land in no list at all.
        /// </summary>
        protected override void PreprocessConflicts(PnPSyncConflicts conflicts,
                                                Project from,
                                                Project to,
                                                List<PnPSyncConflict> removeFiles,
                                                List<PnPSyncConflict> addFiles,
                                                List<PnPSyncConflict> updateFiles,
                                                List<PnPSyncConflict> removeFolder,
                                                List<PnPSyncConflict> addFolder,
                                                List<PnPSyncConflict> updateFolders,
                                                List<PnPSyncConflict> other)
        {

            for ( int i = 0; i < conflicts.Count; i ++ )
            {
                PnPSyncConflict conflict = conflicts[i];
                // Resolved conflicts are skipped, so classifying the same collection twice does
                // not requeue work.
                if (conflict.Resolved)
                    continue;

                // The table name comes from the server id if present, else the client id, else an
                // empty string, which never matches "PnPDrawings" and so goes to other.
                String resolvedTableName = conflict.ServerSyncId != null ? conflict.ServerSyncId.TableName :
                                    (conflict.ClientSyncId != null ? conflict.ClientSyncId.TableName : string.Empty);
                if (PnPDatabase.CompareIdentifiers(resolvedTableName, "PnPDrawings") != 0)
                {
                    other.Add(conflict);
                    continue;
                }

                // New insertions use the server id and look the item up in the source project,
                // because the row exists only there.
                if (conflict.ConflictType == PnPSyncConflictType.NewInsertionSyncConflict)
                {
                    // file not in the IV but in the local project, add to local project & sync down
                    // and folder not in the local folder, insert by sync
                    PnPSyncDbId id = conflict.ServerSyncId as PnPSyncDbId;
                    // drawings make it type confusion, and the files/folders has different sets of
                    // table:
                    if ( id != null )
                    {
                        int rowid = id.RowId;
                        // Conflicts for items that fail IsValidItem are skipped entirely and land
                        // in no list.
                        if (!IsValidItem(id.RawGuid))
                            continue;

                        PnPProjectItem item = from.FindProjectItem(rowid);
                        if (item != null)
                        {
                            conflict.Data = item;
                        }

                        // If the source row is not found, item is null. The sync check then passes
                        // only when there is no workgroup or replication is local, and the
                        // conflict goes to other.
                        if (CheckItemSyncStatus(item, from, null))
                        {
                            if (item is PnPProjectFile)
                                addFiles.Add(conflict);
                            else if (item is PnPProjectFolder)
                                addFolder.Add(conflict);
                            else
                                other.Add(conflict);
                        }
                    }
                }
                else if (conflict.ConflictType == PnPSyncConflictType.ForeignKeyDeletionConflict)
                {
                    //delete files, it doesn't matter which conflict it is since we need to sync down it in any way...
                    // file exist in local but not in the IV:
                    PnPSyncDbId id = conflict.ClientSyncId as PnPSyncDbId;
                    if (id != null)
                    {
                        int rowid = id.RowId;
                        if (!IsValidItem(id.RawGuid))
                            continue;

                        // Deletions use the client id and look up the target project, since the
                        // row exists only locally. No sync status check applies, so every valid
                        // deletion is queued.
                        PnPProjectItem pitem = to.FindProjectItem(rowid);
                        if (pitem != null)
                        {
                            conflict.Data = pitem;
                        }

                        if (pitem is PnPProjectFile)
                            removeFiles.Add(conflict);
                        else if (pitem is PnPProjectFolder)
                            removeFolder.Add(conflict);
                        else
                            other.Add(conflict);
                    }

                }
                else if (conflict.ConflictType == PnPSyncConflictType.UpdateConcurrencyConflict)
                {
                    // both local and IV has this item, 
                    PnPSyncDbId sourceId = conflict.ServerSyncId as PnPSyncDbId;
                    // A missing server id does not block the update; only a present server id must
                    // pass IsValidItem.
                    if (sourceId == null || IsValidItem(sourceId.RawGuid))
                    {
                        PnPProjectItem pSourceItem = null;
                        if (sourceId != null)
                        {
                            pSourceItem = from.FindProjectItem(sourceId.RowId);
                        }

                        PnPSyncDbId clientId = conflict.ClientSyncId as PnPSyncDbId;
                        if (clientId != null)
                        {
                            int rowid = clientId.RowId;
                            PnPProjectItem pitem = to.FindProjectItem(rowid);
                            if (pitem != null)
                            {
                                conflict.Data = pitem;
                            }

                            // Files checked out by the current user are dropped, as are files
                            // whose sync status check fails; neither goes to any list.
                            if (pitem is PnPProjectFile)
                            {
                                // files has been checked out, then ETag will be changed. mark resolved immediatelly...
                                if (!m_docserver.CheckedOutByMe(pitem as PnPProjectFile) && CheckItemSyncStatus(pitem, from, pSourceItem))
                                {
                                    // Data already holds the local item here, which the resolver
                                    // relies on when it matches by guid.
                                    updateFiles.Add(conflict);
                                }
                            }
                            else if (pitem is PnPProjectFolder)
                            {
                                // Folders use the same sync status check but have no checkout
                                // test.
                                if (CheckItemSyncStatus(pitem, from, pSourceItem))
                                {
                                    updateFolders.Add(conflict);
                                }
                            }
                            else
                            {
                                other.Add(conflict);
                            }
                        }
                    }
                } 
            }

        }

        /// <summary>
        /// Decides whether an item's server state still matches the file id recorded in the
        /// project. For files, that is the id of the current or last checked-in version; for
        /// folders, the folder id. It returns true when they match, or when there is no workgroup
        /// or replication is local.
        /// </summary>
        private bool CheckItemSyncStatus(PnPProjectItem pitem, Project prj, PnPProjectItem pSourceItem)
        {
            //
            // Don't update any items that have not latest ETag
            // Since something can happen between sync down and sync
            // up, and file's current version can be latest version or
            // checked back in version.
            // But if the item has been not properly released from the
            // earlier sync up, then the previous up version will be
            // absolutely latest version, and file can or can not be
            // checked out. 
            //
            // There's another scenario that -- Someone else check
            // out this file and sync up, and try to sync up the file
            // only under his local computer, or someone else add/edit
            // some files under folder, some make changes and checkin
            // and some not -- will cause file or even folder been updated:
            //
            long localFileId = -1;
            long fileid = -2;

            try
            {
                // With no workgroup, or with local replication, every item counts as in sync
                // without any server lookups.
                if (m_docserver.Workgroup == null || m_docserver.Workgroup.ReplState == ReplicationState.Local)
                {
                    return true;
                }

                if (pitem is PnPProjectFile)
                {
                    PnPProjectFile pfile = pitem as PnPProjectFile;
                    if (pfile != null)
                    {
                        // If no document is found by relative file name, the latest server version
                        // supplies it; with no version the file counts as out of sync.
                        VaultDocFile localFile = m_docserver.GetDocFile(pfile.RelativeFileName) as VaultDocFile;
                        if (localFile == null)
                        {
                            DocVersion version = m_docserver.GetLatestDocumentVersion(pfile);
                            if (version == null)
                                return false;
                            localFile = version.Document as VaultDocFile;
                        }

                        // For a checked-out file the id of its last check-in is used, since the
                        // current file id may belong to the pending checkout.
                        if ( localFile.CheckedOut )
                        {
                            fileid = m_docserver.GetLastCheckInFileId(localFile.File);
                        }
                        else
                        {
                            fileid = localFile.File.Id;
                        }
                        
                        //
                        // If need sync, the file sync up conflict will 
                        // append an VaultFileId in the syn up extenders. 
                        // master file version.
                        localFileId = m_docserver.GetLongProjectItemProperty(pitem, prj,
                                                                    "VaultFileId", -1);

                        //
                        // Only use the file id to compare. There's no much
                        // failure by batting at file's file id: During following
                        // cases: "somebody" added a new file and not checked in yet,
                        // the file sync down code will be abended and not resolved,
                        // and sync up will be prevented. If somebody pinned the file, then
                        // anything can happen. 
                        //
                        // The only known case has the be avoided is in the acquire time. 
                        // If "somebody" has grabbed the latest file before you, then an 
                        // out-of-date file might be sync up. But don't try to solve such
                        // problem, just make sure that IV will issue a conflict and deny 
                        // the operation in this case. 
                        //
                        if (fileid == localFile.File.Id)
                        {
                            // This path runs when fileid equals the current file id, which is
                            // always true for a file that is not checked out. It then compares
                            // checksum and create time with the metadata stored beside the local
                            // file.
                            long lastCs = 0;
                            DateTime lastct = new DateTime();
                            DateTime lastmt = new DateTime();
                            long lasttc = 0;
                            String directPath = System.IO.Path.Combine(m_localPrj.ProjectDirectory, pfile.RelativeFileName);
                            VaultDocumentServer.ReadVFile(directPath,
                                out lasttc, out lastmt, out lastct, out lastCs);

                            DateTime t2 = localFile.File.CreateDate;
                            long cs2 = localFile.File.Cksum;

                            // file has been under document control, check if is changed
                            // since last check up, this step only upload the changed files:
                            if (cs2 == lastCs &&
                                t2 == lastct &&
                                FileExistsChecker.FileExists(directPath, 3000))
                            {
                                // An unchanged file still counts as needing sync when its name or
                                // folder differs from the source item; the comparison ignores
                                // case.
                                if ((pSourceItem != null) &&
                                    ((String.Compare(pitem.Name, pSourceItem.Name, StringComparison.OrdinalIgnoreCase) != 0) ||
                                    (String.Compare(pitem.Folder, pSourceItem.Folder, StringComparison.OrdinalIgnoreCase) != 0)))
                                {
                                    return true;
                                }

                                // Unchanged content with the same name and folder is logged and
                                // treated as not needing sync.
                                m_docserver.WriteLog(String.Format("file id in sync {0}; Didn't change checkSum = {1}/{2}; CrtTime {3}/{4}",
                                    localFile.File.Id, localFile.File.Cksum, lastCs, localFile.File.CreateDate, lastct));
                                // Returning false here skips the id comparison at the end, even if
                                // the recorded file id matches.
                                return false;
                            }
                        }
                    }
                }

                // For folders, the recorded id is compared with the server folder id; with no
                // server folder both ids keep their -1 and -2 defaults and the result is false.
                if (pitem is PnPProjectFolder)
                {
                    PnPProjectFolder folder = pitem as PnPProjectFolder;
                    VaultDocFolder pfolder = m_docserver.GetDocFolder(folder) as VaultDocFolder;
                    if (pfolder != null)
                    {
                        localFileId = m_docserver.GetLongProjectItemProperty(pitem, prj,
                                                "VaultFileId", -1);
                        fileid = pfolder.Folder.Id;
                    }
                }
            }
            catch
            {
            }

            // The ids start at -1 and -2 and errors are swallowed, so a failure before either is
            // assigned gives false. Example: recorded id 42 and server id 42 gives true; recorded
            // 40 against 42 gives false.
            return (localFileId == fileid);
        }
    }
}

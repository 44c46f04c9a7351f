/*
 * Pulls server-side changes of a plant project part into the local workspace and registers newly
 * added local files and folders with the cloud projects service. MergeServerDatabaseChanges opens
 * a master copy of the part and sorts locally renamed items into re-downloaded or reverted. It
 * then runs the metadata merge and the drawing-level workspace sync, restores reverted items to
 * their server path and name, and accepts only those row changes. The two metadata routines drive
 * a table sync agent over the tables listed in MetadataTables. The file and folder routines build
 * entity lists and send them to the projects client, reporting results through caller-supplied
 * callbacks.
 */
using Autodesk.Forge.Dm.Client;
using Autodesk.Plant.Common.Entities;
using Autodesk.ProcessPower.CloudService.Web;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.P360.Data;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.SyncExtension;
using Autodesk.ProcessPower.SyncExtension.DrawingCache;
using Autodesk.Storage.Client;
using Newtonsoft.Json;
using PnP.Link.Client;
using PnP.Link.Common;
using PnP.Link.Common.Utils.Popup;
using PnP.Link.CP.Services;
using PnP.Link.Diagnostics.Exceptions;
using PnP.Link.ErrorHandling;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Entities = Autodesk.Plant.Common.Entities;
using Session = Autodesk.Plant.Miscellaneous.Session;

namespace Autodesk.ProcessPower.CloudService
{
    public partial class CloudDocumentService
    {
        /// <summary>
        /// localdwgids is both input and output: drawings found to be re-downloaded are appended to
        /// it before the workspace sync runs. renameddwgids maps local row ids of renamed items to
        /// their server-side path info. Conflicts from the metadata merge, the workspace sync and
        /// failed child moves all end up in resconflicts.
        /// </summary>
        internal void MergeServerDatabaseChanges(string masterdbname, ProjectManager.Project localprj, PnPRowIdArray localdwgids, Dictionary<int, ProjectItemInfo> renameddwgids, ref PnPSyncConflicts resconflicts)
        {
            // Opened before the try block, so the finally below closes it only once it exists;
            // every later step reads the server state from this master copy.
            Project masterprj = GetMasterProjectPartProxy(localprj.PartName, masterdbname);
            
            try
            {
                DataLinksManager serverdlm = masterprj.DataLinksManager;
                DataLinksManager localdlm = localprj.DataLinksManager;

                PnPDatabase serverdb = serverdlm.GetPnPDatabase();
                PnPDatabase localdb = localdlm.GetPnPDatabase();

                // Ids of the server's drawing rows. They serve both to classify renamed items and
                // as the server-side set for the workspace sync.
                PnPRowIdArray serverdwgids = serverdb.Tables[PnPDrawings].SelectIds(null, null);

                // Keys are local items. A null value means only the local file is dropped; a
                // non-null value carries the server path and name to restore.
                Dictionary<PnPProjectItem, ProjectItemInfo> revertPathNames = new Dictionary<PnPProjectItem, ProjectItemInfo>();
                if (renameddwgids.Count > 0)
                {
                    // Guids of all master items that match a server drawing row id; a renamed
                    // local item with one of these guids is treated as re-downloaded.
                    StringCollection revertedguids = new StringCollection();
                    foreach (int rowid in serverdwgids)
                    {
                        PnPProjectItem pi = masterprj.FindProjectItem(rowid);
                        if (pi != null)
                        {
                            revertedguids.Add(pi.Guid);
                        }
                    }
                    // Items whose row id no longer resolves in the local project are left out of
                    // revertPathNames and get no follow-up handling.
                    foreach (KeyValuePair<int, ProjectItemInfo> pp in renameddwgids)
                    {
                        PnPProjectItem pi = localprj.FindProjectItem(pp.Key);
                        if (pi != null)
                        {
                            if (revertedguids.Contains(pi.Guid)) //redownloaded from server, no name conflict resolve
                            {
                                localdwgids.AddLast(pp.Key);
                                revertPathNames[pi] = null;
                            }
                            else //reverted to the server version
                            {
                                revertPathNames[pi] = pp.Value;
                            }
                        }
                    }
                }

                // Metadata tables are merged before drawing rows are synchronized. Both calls
                // append unfinished conflicts to the same resconflicts.
                MergeServerMetadataChanges(serverdb, localprj, ref resconflicts);
                UpdateLocalWorkspace(localprj, localdwgids, masterprj, serverdwgids, ref resconflicts);

                // Restoring paths runs only after the workspace sync, so it acts on the rows the
                // sync has left in the local project.
                if (revertPathNames.Count > 0)
                {
                    PnPRowIdArray movedrowids = new PnPRowIdArray();
                    foreach (KeyValuePair<PnPProjectItem, ProjectItemInfo> pp in revertPathNames)
                    {
                        PnPProjectItem pi = pp.Key;
                        // Every drawing in the map has its local resolved file force-deleted,
                        // whether its value is null or not.
                        if (pi is PnPProjectDrawing)
                        {
                            PnPProjectDrawing drawing = pi as PnPProjectDrawing;
                            DeleteFileForced(LocalResolvedFilePath(drawing));
                        }

                        if (pp.Value != null) //name has been reverted
                        {
                            // pp.Value.Name holds a relative path. For example, "Area1\P-101.dwg"
                            // gives newdirectory "Area1" and newname "P-101.dwg".
                            string newpath = pp.Value.Name;
                            string newdirectory = Path.GetDirectoryName(newpath);
                            string newname = newpath.Split(Path.DirectorySeparatorChar).Last();
                            string oldpath = null;
                            string oldname = pi.Name;
                            if (pi is PnPProjectDrawing)
                            {
                                oldpath = (pi as PnPProjectDrawing).RelativeFileName;
                            }
                            else if (pi is PnPProjectFolder)
                            {
                                oldpath = (pi as PnPProjectFolder).RelativeFolderPath;
                            }
                            else
                            {
                                // Only drawings and folders carry a path here; any other item type
                                // is skipped and never reaches movedrowids.
                                continue;
                            }
                            string olddirectory = Path.GetDirectoryName(oldpath);

                            // Recorded before the move and rename so that AcceptChanges at the end
                            // commits these local edits.
                            movedrowids.AddLast(pi.Id);

                            // A move happens only when the parent directory differs, compared
                            // case-insensitively; a pure case change in the directory does not
                            // move the item.
                            if (String.Compare(olddirectory, newdirectory, StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                // When no local folder matches newdirectory (for example an empty
                                // directory for a top-level item), -1 is passed as the parent id.
                                int newparentid = -1;
                                PnPProjectFolder parentfolder = localprj.FindProjectFolderByPath(newdirectory);
                                if (parentfolder != null)
                                {
                                    newparentid = parentfolder.Id;
                                }
                                if (pi is PnPProjectFile)
                                {
                                    localprj.MoveProjectFile(pi.Id, newparentid, localprj.ProjectDwgDirectoryRelative, false, false);
                                }
                                else
                                {
                                    localprj.MoveProjectFolder(pi.Id, newparentid, localprj.ProjectDwgDirectoryRelative, false, false, false);
                                }
                            }

                            //Rename must be after Move because Move may be rollbacked due to conflict, 
                            //then this rename will lost by rollback
                            if (String.Compare(oldname, newname, StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                if (pi is PnPProjectDrawing)
                                {
                                    PnPProjectDrawing drawing = pi as PnPProjectDrawing;

                                    // The name and relative path are set first. The absolute path
                                    // is then recomputed from the updated drawing, the universal
                                    // name is cleared, and the row is written with
                                    // UpdateProjectDrawing.
                                    drawing.Name = newname;
                                    drawing.RelativeFileName = newpath;
                                    drawing.AbsoluteFileName = LocalResolvedFilePath(drawing);
                                    drawing.UniversalFileName = String.Empty;
                                    localprj.UpdateProjectDrawing(drawing, false);
                                }
                                else
                                {
                                    localprj.RenameFolder(pi.Id, newname, false, false, false);
                                }
                            }
                        }

                        // Runs for every folder in the map, renamed or not. The folder is re-read
                        // from the project so that its children reflect the moves and renames
                        // above.
                        if (pi is PnPProjectFolder)
                        {
                            PnPProjectFolder folder = localprj.GetFolder(pi.Id);
                            if (folder != null)
                            {
                                string fulldirpath = LocalResolvedFolderPath(folder);

                                foreach (PnPProjectItem child in folder.Children)
                                {
                                    PnPProjectFile fchild = child as PnPProjectFile;
                                    if (fchild != null)
                                    {
                                        // Files under document control are left where they are;
                                        // only other children are realigned to the folder's
                                        // current location.
                                        if (!IsUnderDocumentControl(fchild))
                                        {
                                            string fullfilepath = LocalResolvedFilePath(fchild);

                                            string relativepath = Path.Combine(fulldirpath, fchild.Name);
                                            // A child moves when the folder path joined with its
                                            // name differs case-insensitively from its stored
                                            // relative path. A successful move is queued for
                                            // acceptance; a failed move becomes a SYNC_ERROR
                                            // conflict that names the file and the folder.
                                            if (String.Compare(relativepath, fchild.RelativeFileName, StringComparison.OrdinalIgnoreCase) != 0)
                                            {
                                                if (localprj.MoveProjectFile(fchild.Id, pi.Id, localprj.ProjectDwgDirectoryRelative, false, true))
                                                {
                                                    movedrowids.AddLast(fchild.Id);
                                                }
                                                else
                                                {
                                                    PnPSyncConflict pc = new PnPSyncConflict(PnPSyncConflict.SYNC_ERROR, String.Empty)
                                                    {
                                                        Error = new Exception(String.Format(LocalResources.IDS_ERROR_MOVE_LOCAL_FILE, fchild.Name, folder.Name))
                                                    };
                                                    resconflicts.Add(pc);
                                                }
                                            }
                                        }
                                    }
                                }
                            }                            
                        }
                    }

                    // Only the moved or renamed rows are accepted, so other pending local changes
                    // stay uncommitted.
                    if (movedrowids.Count > 0)
                    {
                        localdb.AcceptChanges(movedrowids);
                    }
                }

            }
            catch
            {
                throw;
            }
            finally
            {
                // Runs on success and on exception, so the master proxy opened above is always
                // closed.
                if (masterprj != null)
                {
                    masterprj.Close();
                }
            }
        }

        /// <summary>
        /// Synchronizes drawing data between the master database and the local workspace. Each side
        /// is limited to its drawings plus the rows collected around them, and the local client
        /// provider is rolled back where the server wins. Unfinished sync conflicts and
        /// duplicated-tag findings are added to resconflicts, and related file tables are synced
        /// last.
        /// </summary>
        internal void UpdateLocalWorkspace(ProjectManager.Project localprj, PnPRowIdArray localdwgids, ProjectManager.Project masterprj, PnPRowIdArray masterdwgids, ref PnPSyncConflicts resconflicts)
        {
            DataLinksManager masterdlm = masterprj.DataLinksManager;
            DataLinksManager localdlm = localprj.DataLinksManager;

            PnPDatabase masterdb = masterdlm.GetPnPDatabase();
            PnPDatabase localdb = localdlm.GetPnPDatabase();

            PnPSyncDirectFilteredConflictResolver conflictresolver = localprj.LocalWorkspaceConflictResolver;
            // Progress messages from the conflict resolver and from the agent go to the same
            // document-operation progress channel.
            conflictresolver.Progress = new Action<string>((string msg) =>
            {
                NotifyDocOperationProgessCustom(msg);
            });

            PnPRowIdArray relrows = new PnPRowIdArray();
            PnPRowIdArray mrows = new PnPRowIdArray();
            // Returns every row reachable from the given drawings and fills mrows and relrows. The
            // two are handed to SetupExtraInfo in swapped order; the local side below follows the
            // same pattern with tr and rrows.
            PnPRowIdArray allclosedrows = masterdlm.CollectDrawingsRowIds(masterdwgids, ref mrows, ref relrows);

            // The server side reads the master database with no translation provider, while the
            // client side below wraps the local database with an XlateProvider.
            PnPSyncDirectProviderFilter serveragentprovider = new PnPSyncDirectProviderFilter(masterdb, allclosedrows, null, true);
            serveragentprovider.UsePersistentCacheOnly = false; //this is the master database (or just read from it)
            serveragentprovider.SetupExtraInfo(masterdwgids, relrows, mrows);

            PnPRowIdArray tr = new PnPRowIdArray();
            PnPRowIdArray rrows = new PnPRowIdArray();
            PnPRowIdArray allopenedrows = localdlm.CollectDrawingsRowIds(localdwgids, ref tr, ref rrows);

            PnPSyncDirectProviderFilter clientagentprovider = new PnPSyncDirectProviderFilter(localdb, allopenedrows, new XlateProvider(), true);
            clientagentprovider.SetupExtraInfo(localdwgids, rrows, tr);
            clientagentprovider.IgnoreDrawingTombstones = true;

            // Settings for the direct filtered sync: client-to-server direction with server-wins
            // resolution and client rollback. The closed set is already built, so the agent does
            // not rebuild it. Metadata is skipped here because MergeServerMetadataChanges handles
            // it separately.
            PnPSyncDirectAgentFilter syncagent = new PnPSyncDirectAgentFilter(PnPSyncDirection.ClientToServer, PnPSyncConflictResolution.ServerWins);
            syncagent.RollbackClient = true;
            syncagent.ConflictResolver = conflictresolver;
            syncagent.ClientProvider = clientagentprovider;
            syncagent.ServerProvider = serveragentprovider;
            syncagent.ClosedSet = false; //we already did close set by calling CollectDrawingsRowIds
            syncagent.SynchronizeMetadata = false;
            syncagent.CollectRelationshipsForUnchangedRows = true; //when we have 2 open drawings with one attachment file; 
            syncagent.UpdateExternalUnchangedDrawings = true;
            syncagent.RelClosedSet = true;

            syncagent.Progress = new Action<string>((string msg) =>
            {
                NotifyDocOperationProgessCustom(msg);
            });

            // Performs the whole exchange. The link map is reloaded afterwards because the local
            // rows may have changed under the DataLinksManager.
            syncagent.Synchronize();

            NotifyDocOperationProgessCustom(LocalResources.IDS_PROGRESS_RELOADMAPPING);
            localdlm.ReloadLinkMap();

            // Only conflicts whose status is not completed are passed on to the caller.
            for (int i = 0; i < syncagent.Conflicts.Count; i++)
            {
                PnPSyncConflict conflict = syncagent.Conflicts[i];
                if (conflict.Status != PnPSyncConflict.STATUS_COMPLETED)
                {
                    resconflicts.Add(conflict);
                }
            }

            if (clientagentprovider.TagConflicts.Count > 0)
            {
                NotifyDocOperationProgessCustom(LocalResources.IDS_PROGRESS_RESOLVINGTAGS);
            }

            // Each duplicated tag becomes a DLM_DUPLICATED_TAG conflict with a suggested value. A
            // question mark is appended unless one is already present, so "P-101" becomes "P-101?"
            // while "P-?01" stays unchanged.
            foreach (TagInfo ti in clientagentprovider.TagConflicts)
            {
                string replaced = ti.TagValue;
                if (!replaced.Contains('?'))
                {
                    replaced = replaced + "?";
                }

                resconflicts.Add(new PnPSyncConflict(DataLinksManager.DLM_DUPLICATED_TAG, new TagConflictData(ti.TableName, ti.ColumnName, replaced, ti.RowId)));
            }

            NotifyDocOperationProgessCustom(LocalResources.IDS_PROGRESS_PROCESSREALTED);
            // Related data for the project's TablesForSyncFile is synchronized between the two
            // databases only after the drawing sync and the tag handling are done.
            SyncTableRelatedData(localdb, masterdb, localprj.TablesForSyncFile, false);
            NotifyDocOperationProgessCustom(LocalResources.IDS_PROGRESS_DONEPROCESSREALTED);
        }

        /// <summary>
        /// Convenience overload: opens the master database by name, merges, and disposes it.
        /// conflicts is always a new collection, even when nothing conflicts.
        /// </summary>
        internal void MergeServerMetadataChanges(string masterdbname, ProjectManager.Project prj, out PnPSyncConflicts conflicts)
        {
            conflicts = new PnPSyncConflicts();
            using (PnPDatabase masterDb = PnPDatabase.Open(masterdbname))
            {
                MergeServerMetadataChanges(masterDb, prj, ref conflicts);
            }
        }

        /// <summary>
        /// Only tables named in MetadataTables that exist in both databases are configured; a table
        /// missing on either side is silently left out. The master database is assigned as the
        /// client provider and the local database, wrapped in a MetadataXLateProvider, as the
        /// server provider.
        /// </summary>
        internal void MergeServerMetadataChanges(PnPDatabase masterDb, ProjectManager.Project prj, ref PnPSyncConflicts conflicts)
        {
            PnPDatabase localdb = prj.DataLinksManager.GetPnPDatabase();

            PnPSyncProviderTable localprovider = new PnPSyncProviderTable(localdb, new MetadataXLateProvider());
            PnPSyncProviderTable masterprovider = new PnPSyncProviderTable(masterDb, null);

            PnPSyncConfigurationTable localconfig = new PnPSyncConfigurationTable();
            foreach (string tablename in prj.MetadataTables)
            {
                if (localdb.Tables.Contains(tablename) && masterDb.Tables.Contains(tablename))
                {
                    localconfig.Tables.Add(new PnPSyncTable(tablename));
                }
            }

            PnPSyncAgentTable syncagent = new PnPSyncAgentTable(PnPSyncDirection.ServerToClient, PnPSyncConflictResolution.ServerWins);
            syncagent.ClientProvider = masterprovider;
            syncagent.ServerProvider = localprovider;
            syncagent.Configuration = localconfig;
            syncagent.SynchronizeMetadata = true;
            syncagent.ConflictResolver = new MetadataConflictResolver(PnPSyncDirection.ServerToClient, PnPSyncConflictResolution.ServerWins);
            syncagent.Synchronize();

            // Local metadata changes are accepted after the sync. The flag passed is true only
            // when the agent reported at least one metadata conflict.
            AcceptTableChanges(localdb, prj.MetadataTables, syncagent.Conflicts.MetadataConflictsCount > 0);
            for (int i = 0; i < syncagent.Conflicts.Count; i++)
            {
                PnPSyncConflict conflict = syncagent.Conflicts[i];
                if (conflict.Status != PnPSyncConflict.STATUS_COMPLETED)
                {
                    conflicts.Add(conflict);
                }
            }
        }

        /// <summary>
        /// Writes the project part's metadata into a new SQLite database at dstname, which serves
        /// both as the data source and as the link name. The copy is built with CreateCopy and then
        /// filled by a table sync. Here the provider roles are the reverse of
        /// MergeServerMetadataChanges: the local database is the client provider and the copy,
        /// wrapped in the translation provider, is the server provider.
        /// </summary>
        internal void DumpProjectPartMetadataToFile(ProjectManager.Project prj, string dstname)
        {
            PnPDatabase localdb = prj.DataLinksManager.GetPnPDatabase();
            PnPDatabaseLink dkeys = new PnPDatabaseLink() { DatabaseEngine = PnPDatabase.SQLiteEngineClass };
            dkeys.Add("Data Source", dstname);

            dkeys.Name = dstname;

            using (PnPDatabase masterDb = PnPDatabase.CreateCopy(dkeys, localdb, true, false, false, false))
            {
                PnPSyncProviderTable localprovider = new PnPSyncProviderTable(masterDb, new MetadataXLateProvider());
                PnPSyncProviderTable masterprovider = new PnPSyncProviderTable(localdb, null);

                var localconfig = new PnPSyncConfigurationTable();
                foreach (string tablename in prj.MetadataTables)
                {
                    if (masterDb.Tables.Contains(tablename) && localdb.Tables.Contains(tablename))
                    {
                        localconfig.Tables.Add(new PnPSyncTable(tablename));
                    }
                }

                PnPSyncAgentTable syncagent = new PnPSyncAgentTable(PnPSyncDirection.ServerToClient, PnPSyncConflictResolution.ServerWins);
                syncagent.ClientProvider = masterprovider;
                syncagent.ServerProvider = localprovider;
                syncagent.Configuration = localconfig;
                syncagent.SynchronizeMetadata = true;
                syncagent.ConflictResolver = new MetadataConflictResolver(PnPSyncDirection.ServerToClient, PnPSyncConflictResolution.ServerWins);
                syncagent.Synchronize();
                // All changes in the copy are accepted before tombstones for the metadata tables
                // are copied over from the local database.
                masterDb.AcceptChanges();

                CopyTombstones(localdb, masterDb, prj.MetadataTables);
            }
        }

        /// <summary>
        /// Builds hidden cloud file entries for newly added local files and then sends them through
        /// the request overload below. Entries with an empty LocalPath are skipped. Files at the
        /// project root use the project folder urn, and other files use the urn of their folder,
        /// which is created first when it does not exist. A file whose folder cannot be created or
        /// has no A360Link is skipped.
        /// </summary>
        private async Task CreateEntriesForNewFiles(PlantProject plntprj, CloudDocProject cloudprj, List<ChangedFile> newlyAddedChangedFilesList, Action<IEnumerable<ProjectFileDetail>> UpdateChangedFileDetailFunc, Action<List<Tuple<string, string, string>>> UpdateChangedFilePathFunc, CancellationToken ct = default)
        {
            #region Create ProjectFile entries for ChangeFilesList
            List<Entities.ProjectFile> newlyAddedFilesList = new List<Entities.ProjectFile>();
            List<Tuple<string, string, string>> changedFileList_Path_Name_ParentUrn = new List<Tuple<string, string, string>>();
            foreach (ChangedFile cf in newlyAddedChangedFilesList)
            {
                if (!string.IsNullOrEmpty(cf.LocalPath))
                {
                    string cloudParentUrn = string.Empty;
                    if (string.IsNullOrEmpty(cf.LocalDir))
                    {
                        cloudParentUrn = cloudprj.ProjectInfo.ProjectFolderUrn;
                    }
                    else
                    {
                        var foldItem = GetDocFolder(cf.LocalDir, default);
                        if (foldItem == null)
                        {
                            foldItem = await CreateFolderPath(cf.LocalDir, ct).ConfigureAwait(false);
                            if (foldItem == null)
                            {
                                continue;
                            }
                        }

                        CloudDocFolder cloudfolder = foldItem as CloudDocFolder;
                        if (cloudfolder == null || cloudfolder.ItemInfo == null || string.IsNullOrEmpty(cloudfolder.ItemInfo.A360Link))
                        {
                            continue;
                        }
                        cloudParentUrn = cloudfolder.ItemInfo.A360Link;
                    }

                    // The file name is taken from LocalPath and joined under ProjectFolderPath and
                    // LocalDir. For example, LocalDir "Area1" and LocalPath "...\P-101.dwg" give
                    // "<project>\Area1\P-101.dwg" and FileName "P-101.dwg".
                    string localFilePath = Path.Combine(plntprj.ProjectFolderPath, cf.LocalDir, System.IO.Path.GetFileName(cf.LocalPath));
                    string relativeToProjectLocalFilePath = System.IO.Path.GetFileName(localFilePath);
                    var localFile = new FileInfo(localFilePath);
                    // FileInfo.Length throws FileNotFoundException when the file is absent, which
                    // ends this method before any request is made.
                    long length = localFile.Length;
                    newlyAddedFilesList.Add(new Entities.ProjectFile
                    {
                        FileSize = length,
                        FileName = relativeToProjectLocalFilePath,
                        ParentFolderUrn = cloudParentUrn,
                        FileHidden = true
                    });
                    changedFileList_Path_Name_ParentUrn.Add(new Tuple<string, string, string>(cf.LocalPath, relativeToProjectLocalFilePath, cloudParentUrn));
                }
            }

            // Called before any request is sent, even with an empty list. Each tuple holds the
            // original LocalPath, the file name and the parent urn, in the same order as the file
            // entries.
            UpdateChangedFilePathFunc?.Invoke(changedFileList_Path_Name_ParentUrn);
            #endregion
            await CreateEntriesForNewFiles(cloudprj, newlyAddedFilesList, UpdateChangedFileDetailFunc, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns null for a null or empty list. Otherwise a GetMaxTasks(total) number of workers
        /// drain one shared queue, and every non-null response from _AddNewFile is collected. The
        /// result order is not tied to the input order.
        /// </summary>
        private async Task<List<ProjectFileDetail>> CreateEntriesForNewFiles(CloudDocProject cloudprj, List<Entities.ProjectFile> newlyAddedFilesList, Action<IEnumerable<ProjectFileDetail>> UpdateChangedFileDetailFunc = null, CancellationToken ct = default)
        {
            if (newlyAddedFilesList != null && newlyAddedFilesList.Count > 0)
            {
                var ProjectsClient = Web.ProjectsService.Instance.GetProjectsClient(Region, SessionId);

                JsonSerializerSettings settings = new JsonSerializerSettings();

                var plantProjectId = "plant." + cloudprj.Id;

                ConcurrentBag<Entities.ProjectFileDetail> bag = new ConcurrentBag<Entities.ProjectFileDetail>();
                // Built with three times the file count (30 for 10 files) and shared by all
                // workers through _AddNewFile.
                TooManyRequestHandler handler = new TooManyRequestHandler(3 * newlyAddedFilesList.Count);

                var sw = new Stopwatch();
                sw.Start();

                try
                {
                    int total = newlyAddedFilesList.Count;
                    var filesQueue = new ConcurrentQueue<Entities.ProjectFile>();
                    newlyAddedFilesList.ForEach(f => filesQueue.Enqueue(f));

                    var maxtasks = GetMaxTasks(total);
                    Task[] taskarray = new Task[maxtasks];
                    for (int i = 0; i < maxtasks; i++)
                    {
                        taskarray[i] = Task.Run(async () =>
                        {
                            // Each worker owns its token source. After the first failure in a
                            // worker, that worker keeps dequeuing but skips sending, which empties
                            // the shared queue; the other workers continue with their own tokens.
                            CancellationTokenSource cts = CreateCancellationTokenSourceForUpload(true);
                            while (filesQueue.TryDequeue(out Entities.ProjectFile f))
                            {
                                try
                                {
                                    if (cts.IsCancellationRequested)
                                    {
                                        continue;
                                    }
                                    var resp = await _AddNewFile(cloudprj, f, handler, cts).ConfigureAwait(false);
                                    if (resp != null)
                                    {
                                        bag.Add(resp);
                                    }
                                }
                                catch (Exception exce)
                                {
                                    cts.Cancel();
                                    // Cancellations are not reported. Any other failure is logged
                                    // and shown on the status bar with the file name, plus the
                                    // HTTP status description in parentheses when a WebException
                                    // carries a response.
                                    if (!(exce is System.Threading.Tasks.TaskCanceledException) && !(exce is OperationCanceledException))
                                    {
                                        var slex = exce as System.Net.WebException;
                                        string httpStatusCode = string.Empty;
                                        if (slex != null && Web.HttpService.IsWebExceptionResponse(ref slex, out HttpWebResponse httpResponse))
                                        {
                                            httpStatusCode = string.Format(" ({0})", httpResponse.StatusDescription);
                                        }

                                        string fileName = f.FileName;
                                        string errorMsg = string.Format("{0} {1}.{2}", LocalResources.IDS_ADDNEWFILE_REQUEST_FAILED, fileName, httpStatusCode);
                                        ErrorHandler.Global.Notify(NotifyType.MustLog | NotifyType.StatusBar, LocalService.createExceptionFromList(new List<string>() { errorMsg }, ErrorCode.CS_ADDING_FILE_ENTRIES_FAILED, "AddNewFiles"));
                                    }
                                }
                            }
                        });
                    }
                    var completedTasks = Task.WhenAll(taskarray);

                    await completedTasks.ConfigureAwait(false);
                }
                finally
                {
                    // Runs even when awaiting the workers throws, so the caller always receives
                    // whatever details were collected.
                    UpdateChangedFileDetailFunc?.Invoke(bag);
                    sw.Stop();
                }
                Web.ProjectsService.Instance.ReleaseClient(Region, SessionId);
                return bag.ToList();
            }
            return null;
        }

        /// <summary>
        /// Sends all new folders in one AddNewFolders request and releases the client right after.
        /// The result is null when the list is empty or the response or its folder list is null.
        /// </summary>
        private async Task<List<Entities.ProjectFolderDetail>> CreateEntriesForNewFolders(CloudDocProject cloudprj, List<Entities.ProjectFolder> newlyAddedFoldersList, CancellationToken ct = default)
        {
            if (newlyAddedFoldersList != null && newlyAddedFoldersList.Count > 0)
            {
                AddNewFoldersRequest request = new AddNewFoldersRequest
                {
                    PlantProjectId = "plant." + cloudprj.Id,
                    HostProjectId = cloudprj.ProjectId,
                    Folders = newlyAddedFoldersList
                };
                AddNewFoldersResponse response = await Web.ProjectsService.Instance.GetProjectsClient(Region, SessionId).AddNewFolders(request, default).ConfigureAwait(false);
                Web.ProjectsService.Instance.ReleaseClient(Region, SessionId);
                if (response != null)
                {
                    if (response.Folders != null)
                    {
                        List<Exception> exceptionList = new List<Exception>();
                        foreach (Entities.ProjectFolderDetail fdetails in response.Folders)
                        {
                            // Every returned folder urn must parse as a ForgeDmUrn. Each one that
                            // fails gets an exception with the folder name, with the raw urn as
                            // the inner exception.
                            ForgeDmUrn forgeurn = ForgeDmUrn.TryFromString(fdetails.FolderUrn);
                            if (forgeurn == null)
                            {
                                exceptionList.Add(new Exception(string.Format(LocalResources.IDS_ERROR_ADD_FOLDER, fdetails.FolderName), new Exception(fdetails.FolderUrn)));
                            }
                        }

                        // No failures return the folders, a single failure is thrown directly
                        // inside a DocumentServiceException, and several are wrapped together in
                        // an AggregateException.
                        switch (exceptionList.Count)
                        {
                            case 0:
                                return response.Folders;
                            case 1:
                                throw new DocumentServiceException(ErrorCode.CS_ADDING_FOLDER_ENTRIES_FAILED, exceptionList[0]);
                            default:
                                throw new DocumentServiceException(ErrorCode.CS_ADDING_FOLDER_ENTRIES_FAILED, new AggregateException(exceptionList));
                        }
                    }
                }
            }
            return null;
        }
    }
}

/*
 * Downloads the newest cloud state of a plant project into the local project.
 * DownloadHeadRevisionV2 sends the local items' sync data to the cloud and downloads the project
 * database when a job id comes back. It then creates the returned items locally using parallel
 * workers that drain one shared queue, merges the downloaded database, and updates item status.
 * The public DownloadHeadRevision overloads narrow a project, folder or project array down to an
 * id list. The table and tombstone helpers copy rows from one PnPDatabase into another.
 */
using Autodesk.Forge.Core;
using Autodesk.Forge.Core.Models;
using Autodesk.Plant.Common.Entities;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.DbEngine;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.P360.Data;
using Autodesk.ProcessPower.P360.Data.Entities;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManager.Entities;
using Autodesk.Storage.RestApi;
using Autodesk.Storage.RestApi.Buckets;
using Autodesk.Storage.RestApi.Objects;
using iot3P360Plugin;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Polly;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static Autodesk.ProcessPower.CloudService.Web.P360Service;

namespace Autodesk.ProcessPower.CloudService
{
    public partial class CloudDocumentService
    {
        /// <summary>
        /// Data synchronization between P360 Cloud and on premises
        /// Synchronizes project data to the latest version found on P360 Cloud.
        /// </summary>
        internal async Task<PnPSyncConflicts> DownloadHeadRevisionV2(Project prj, string folderid, StringCollection guids, string GetType, bool[] checkOut,
            bool bCreateFiles, string comments, SyncHandler syncHandler, CancellationToken ct = default(CancellationToken))
        {
            PnPSyncConflicts conflicts = new PnPSyncConflicts();
            CheckLogin();
            ThrowIfNoPermissions();
            // A null checkOut means no item is kept checked out; otherwise it must hold exactly
            // one flag per guid, because flags are matched to guids by index.
            if (checkOut != null && guids.Count != checkOut.Length)
            {
                throw new DocumentServiceException(ErrorCode.InvalidParameter);
            }
            //
            PlantProject oplantprj = prj.OwnerPlantProject;
            if (oplantprj == null)
            {
                throw new ArgumentException("Invalid PlantProject");
            }
            CloudDocProject cloudprj = GetDocProject(oplantprj) as CloudDocProject;
            if (cloudprj == null)
            {
                throw new ArgumentException("Invalid CloudDocProject");
            }
            //
            if (ct.IsCancellationRequested)
            {
                throw new OperationCanceledException("UserCancelled");
            }
            //
            SyncMetadataV2 syncdata = new SyncMetadataV2
            {
                ProjectId = ProjectId,
                ProjectPartType = prj.PartName,
                ProjectFolderId = folderid,
                ClientId = WorkspaceId.ToString(),
                BackupId = BackupId
            };

            // Keyed case-insensitively by cloud id so that items in the server response (pinfo.Id)
            // can be matched back to the local items that were sent. Server items with no match
            // are treated as new.
            Dictionary<string, SyncItemInfoV2> datasent = new Dictionary<string, SyncItemInfoV2>(StringComparer.OrdinalIgnoreCase);
            List<PnPProjectItem> lcheckout = new List<PnPProjectItem>();
            // Guids with no matching local project item are skipped silently, so syncdata.Items
            // can be shorter than guids.
            for (int i = 0; i < guids.Count; i++)
            {
                string id = guids[i];
                PnPProjectItem item = prj.GetProjectItem(id);
                if (item != null)
                {
                    SyncItemInfoV2 info = new SyncItemInfoV2
                    {
                        FullName = GetItemRelativePath(item),
                        ModifiedAt = GetItemLastWriteTimeUTC(item),
                        KeepCheckedOut = (checkOut != null) ? checkOut[i] : false,
                        OpType = GetType,
                        Id = item.RowGuid,
                        Comments = comments,
                        Sequence = GetLongProjectItemProperty(item, CloudSequenceId, -1),
                        CloudId = GetProjectItemProperty(item, CloudMasterId, "{00000000-0000-0000-0000-000000000000}").ToString(),
                        ItemType = (item is PnPProjectFile) ? FILEITEM : FOLDERITEM
                    };

                    syncdata.Items.Add(info);
                    datasent[info.CloudId] = info;
                    //
                    if(checkOut != null && checkOut[i])
                    {
                        //sanity check
                        lcheckout.Add(item);
                    }
                }
            }
            //
            if(lcheckout.Count > 0)
            {
                // Checkout permission is checked only for the items flagged to stay checked out.
                // If there are none, the cloud call proceeds without this check.
                await ThrowIfNoOperationPermissions(OperationType.Checkout, cloudprj.ProjectId, lcheckout, null, ct).ConfigureAwait(false);
            }
            //
            if (ct.IsCancellationRequested)
            {
                throw new OperationCanceledException("UserCancelled");
            }
            //
            try
            {
                // The response supplies a job id, which is empty when there is no database to
                // fetch, and the list of items to create locally.
                var checkoutinfo = await CheckOutProjectItemsV2(Region, SessionId, ProjectId, syncdata, ct).ConfigureAwait(false);
                if(ct.IsCancellationRequested)
                {
                    throw new OperationCanceledException("UserCancelled");
                }
                string masterdbname = null;
                Dictionary<string, ProjectItemInfo> iteminfo = null;
                Dictionary<string, ProjectItemInfo> existiteminfo = null;
                using (TempFileDisposer disposer = new TempFileDisposer())
                {
                    // When no job id is returned, masterdbname stays null and the database merge
                    // further down is skipped.
                    if(!string.IsNullOrEmpty(checkoutinfo.Id))
                    {
                        //
                        //wait for call to finish
                        var joba = await WaitJobRequestComplete(checkoutinfo.Id);
                        //
                        NotifyDocOperationProgessCustom(string.Format(LocalResources.IDS_PROGRESS_DOWNLOADLOCALDATABASES, prj.Name));
                        // The job result is a JSON object of string pairs. Only its first pair is
                        // passed on to locate and download the master database.
                        var response = JsonConvert.DeserializeObject<Dictionary<string, string>>(joba.Data);
                        var spsdf = response.FirstOrDefault();
                        masterdbname = await OSSDownloadProjectDatabaseSigned(spsdf, Region, SessionId).ConfigureAwait(false);
                        // The downloaded database path is registered with the disposer, which
                        // belongs to this using block.
                        disposer.Add(masterdbname, false);
                    }

                    // These maps, localdwgids and renameddwgids are filled by the worker
                    // callbacks. Every callback writes them only while holding the lock on
                    // existiteminfo.
                    iteminfo = new Dictionary<string, ProjectItemInfo>(StringComparer.OrdinalIgnoreCase);
                    existiteminfo = new Dictionary<string, ProjectItemInfo>(StringComparer.OrdinalIgnoreCase);
                    PnPRowIdArray localdwgids = new PnPRowIdArray();
                    Dictionary<int, ProjectItemInfo> renameddwgids = new Dictionary<int, ProjectItemInfo>();
                    var lst = checkoutinfo.Items;
                    ConcurrentQueue<Tuple<ProjectItemInfo, SyncItemInfoV2>> queue = new ConcurrentQueue<Tuple<ProjectItemInfo, SyncItemInfoV2>>();
                    var prjfiles = prj.ProjectFiles;
                    foreach (var pinfo in lst)
                    {
                        // Database entries are never queued as items, because the database arrives
                        // through the job download above.
                        if (pinfo.Type == DATABASEITEM)
                        {
                            continue;
                        }
                        SyncItemInfoV2 pi = null;
                        if (datasent.TryGetValue(pinfo.Id, out pi) == false)
                        {
                            // A new server file whose relative name matches a local file that is
                            // not under document control stops the whole download with
                            // LocalFileExists. This keeps the unmanaged local file from being
                            // overwritten.
                            if (pinfo.Type == FILEITEM)
                            {
                                var fi = prjfiles.FirstOrDefault(x => string.Compare(x.RelativeFileName, pinfo.Name, StringComparison.OrdinalIgnoreCase) == 0);
                                if (fi != null && IsUnderDocumentControl(fi) == false)
                                {
                                    throw new DocumentServiceException(ErrorCode.LocalFileExists, new Exception(string.Format(LocalResources.IDS_ERR_MERGE_LOCAL_FILE_EXISTS, pinfo.Name)));
                                }
                            }
                        }
                        // The second tuple element is null for new items, and CreateLocalItem uses
                        // that null to tell new items from existing ones.
                        queue.Enqueue(new Tuple<ProjectItemInfo, SyncItemInfoV2>(pinfo, pi));
                    }
                    //
                    int maxtasks = GetMaxTasks(queue.Count);
                    Task[] tasks = new Task[maxtasks];
                    for (int i = 0; i < maxtasks; i++)
                    {
                        tasks[i] = Task.Run(async () =>
                        {
                            await CreateLocalItem(queue, cloudprj, prj.Root, bCreateFiles,
                                (info, syncinfo) =>
                                {
                                    //existing
                                    lock (existiteminfo)
                                    {
                                        existiteminfo[syncinfo.CloudId] = info;
                                        // If an entry with the same name was already recorded,
                                        // this item's local row id goes into renameddwgids instead
                                        // of localdwgids. Either way, this item's info then
                                        // replaces the name entry.
                                        if (iteminfo.ContainsKey(info.Name))
                                        {
                                            renameddwgids[LocalRowId(prj, info)] = info;
                                            //
                                            Trace.TraceInformation("++++++++ Syncv2: renamed item: {0}", info.Name);
                                        }
                                        else
                                        {
                                            localdwgids.Add(LocalRowId(prj, info));
                                        }
                                        iteminfo[info.Name] = info;
                                    }
                                },
                                (info) => {
                                    //new
                                    lock (existiteminfo)
                                    {
                                        iteminfo[info.Name] = info;
                                        localdwgids.Add(LocalRowId(prj, info));
                                    }
                                }, OnDocOperationException, ct).ConfigureAwait(false);
                        });
                    }
                    //
                    await Task.WhenAll(tasks).ConfigureAwait(false);
                    if(ct.IsCancellationRequested)
                    {
                        throw new OperationCanceledException("UserCancelled");
                    }
                    //here we merge the database only if we actually handled the database
                    if(masterdbname != null)
                    {
                        NotifyDocOperationProgessCustom(string.Format(LocalResources.IDS_PROGRESS_MERGINGLOCALDATABASESWITHNAME, prj.Name));
                        // Conflicts are passed by ref, so whatever the merge records is what this
                        // method returns.
                        MergeServerDatabaseChanges(masterdbname, prj, localdwgids, renameddwgids, ref conflicts);
                    }
                    //
                    await ItemsCache.Update(syncdata.Items, lst);
                }
                //
                UpdateFilesStatus(prj, guids, iteminfo, existiteminfo);
            }
            catch (Exception ex)
            {
                // Every failure, including cancellation, goes through HandleError with
                // ErrorCode.InvalidParameter. The conflicts are returned only if that call returns
                // normally.
                HandleError(ex, ErrorCode.InvalidParameter);
            }
            //
            return conflicts;
        }
        // 
        internal async Task CreateLocalItem(ConcurrentQueue<Tuple<ProjectItemInfo, SyncItemInfoV2>> queue, CloudDocProject cloudprj,
            string root, bool bCreateFiles, Action<ProjectItemInfo, SyncItemInfoV2> AddExisting, Action<ProjectItemInfo> AddNew,
            Action<ProjectItemInfo, DocumentServiceException> OnError, CancellationToken ct)
        {
            Tuple<ProjectItemInfo, SyncItemInfoV2> t;
            // Cancellation is checked only between items, and the item in progress always runs to
            // completion.
            while(ct.IsCancellationRequested == false && queue.TryDequeue(out t))
            {
                var pinfo = t.Item1;
                var syncinfo = t.Item2;
                bool bExisting = syncinfo != null;
                // An item not checked out by the current user is created read-only. It is writable
                // only when the item already existed, is checked out by the current user, and was
                // sent with KeepCheckedOut set.
                bool bCheckedout = CheckedOutByMe(pinfo);
                bool bLocalWritable = false;
                if (bCheckedout && bExisting)
                {
                    if(syncinfo.KeepCheckedOut)
                    {
                        bLocalWritable = true;
                    }
                }
                try
                {
                    // A default token is passed on purpose, so cancellation cannot interrupt a
                    // single item halfway through.
                    await CreateLocalItemFromItemInfoAsync(cloudprj, root, pinfo, bCreateFiles, !bCheckedout, bLocalWritable, default(CancellationToken)).ConfigureAwait(false);
                }
                catch (DocumentServiceException ex)
                {
                    // Only DocumentServiceException is reported through OnError. The item is still
                    // passed to AddExisting or AddNew afterwards, so the merge and status maps
                    // include it even if creation failed.
                    OnError(pinfo, ex);
                }

                if (bExisting)
                {
                    AddExisting(pinfo, syncinfo);
                }
                else
                {
                    AddNew(pinfo);
                }
            }
        }
        //
        private void UpdateFilesStatus(Project prj, StringCollection guids, Dictionary<string, ProjectItemInfo> iteminfo, Dictionary<string, ProjectItemInfo> existiteminfo)
        {
            // Database events stay suspended only for this block, while many rows are updated and
            // accepted.
            using (new DatabaseEventsSuspender(prj.DataLinksManager) /*speed optimization*/)
            {
                PnPDatabase db = prj.DataLinksManager.GetPnPDatabase();
                PnPRowIdArray changedRowIds = new PnPRowIdArray();
                // Only rows of these four item types are considered, and of those only the ones
                // already added to the server.
                PnPRowIdArray rowids = db.Tables[PnPDrawings].SelectIds("PnPType in ('DWG', 'MISC', 'SPEC', 'FOLDER')", null);
                foreach (var rid in rowids)
                {
                    PnPProjectItem item = prj.FindProjectItem(rid);
                    if (item != null && WasAddedToServer(item))
                    {
                        //not found
                        ProjectItemInfo info = null;
                        //IMPORTANT try to find it by guid first as this info is not renamed
                        if (existiteminfo.TryGetValue(item.RowGuid.ToString(), out info) == false)
                        {
                            //but there are cases even original guid is overwritten as in the case of renamed attachments
                            string filename = null;
                            if (item is PnPProjectFile)
                            {
                                filename = ((PnPProjectFile)item).RelativeFileName;
                            }
                            else if (item is PnPProjectFolder)
                            {
                                filename = ((PnPProjectFolder)item).RelativeFolderPath;
                            }

                            iteminfo.TryGetValue(filename, out info);
                        }

                        if (info != null)
                        {
                            UpdateProjectItem(item, info, false);
                            // Only rows that were actually updated are collected, so AcceptChanges
                            // does not touch unrelated pending edits.
                            changedRowIds.AddLast(rid);
                        }
                    }
                }

                if (changedRowIds.Count > 0)
                {
                    db.AcceptChanges(changedRowIds);
                }
            }
            //
            for (int i = 0; i < guids.Count; i++)
            {
                PnPProjectFile item = prj.GetProjectItem(guids[i]) as PnPProjectFile;
                if (item != null)
                {
                    SetProjectItemReadOnlyState(item);
                }
            }
        }
        /// <summary>
        /// Synchronizes project data to the latest version found on P360 Cloud.
        /// </summary>
        public async Task<PnPSyncConflicts> DownloadHeadRevision(Project prj, string guid,
            bool bCreateFiles, SyncHandler syncHandler, CancellationToken ct = default(CancellationToken))
        {
            CheckLogin();
            ThrowIfNoPermissions();
            Dictionary<string, bool> folderitems = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
            PnPProjectFolder folder = null;
            // ROOTFOLDERID means the whole project, so folder stays null. Any other guid must name
            // an existing folder, or FolderNotFound is thrown.
            if (string.Compare(guid, ROOTFOLDERID, StringComparison.OrdinalIgnoreCase) != 0)
            {
                folder = prj.GetFolder(guid);
                if (folder == null)
                {
                    throw new DocumentServiceException(ErrorCode.FolderNotFound);
                }
            }
            // Collects the ids of the items under the folder, or under the whole project when
            // folder is null. The dictionary keys become the id list that is downloaded.
            CollectFolderItems(prj, folder, folderitems);
            StringCollection ids = new StringCollection();
            ids.AddRange(folderitems.Keys.ToArray());
            //
            DataSetInfo dsinfo = null;
            // Dataset info is fetched only for a root download, by matching the dataset id to the
            // project part name case-insensitively.
            if (string.Compare(guid, ROOTFOLDERID, StringComparison.OrdinalIgnoreCase) == 0)
            {
                var infos = await GetDataSetsInfo(Region, SessionId, ProjectId, ct).ConfigureAwait(false);
                dsinfo = infos.FirstOrDefault(p => string.Compare(p.Id, prj.PartName, StringComparison.OrdinalIgnoreCase) == 0);
            }
            //
            PnPSyncConflicts conflicts = await DownloadHeadRevision(prj, guid, ids, OP_GET, null, bCreateFiles, string.Empty, syncHandler, ct).ConfigureAwait(false);
            if (dsinfo != null)
            {
                if (dsinfo.ModifiedAt.HasValue)
                {
                    var db = prj.DataLinksManager.GetPnPDatabase();
                    if (dsinfo.ModifiedAt.HasValue)
                    {
                        // The dataset's ModifiedAt ticks are stored as the database revision. For
                        // example, a dataset with no ModifiedAt leaves the stored revision
                        // unchanged.
                        WriteDatabaseDataRevisionDirect(db, dsinfo.ModifiedAt.Value.Ticks);
                    }
                }
            }
            //
            return conflicts;
        }
        public Task<PnPSyncConflicts> DownloadHeadRevision(PnPProjectFolder folder, bool bCreateFiles, SyncHandler syncHandler, CancellationToken ct = default(CancellationToken))
        {
            CheckLogin();
            ThrowIfNoPermissions();
            Project prj = folder.OwnerProject;
            // Delegates to the guid-based overload using the folder's owning project and the
            // folder's guid.
            return DownloadHeadRevision(prj, folder.Guid, bCreateFiles, syncHandler, ct);
        }
        /// <summary>
        /// Synchronizes project data to the latest version found on P360 Cloud.
        /// </summary>
        public Task<PnPSyncConflicts> DownloadHeadRevision(Project prj, bool bFoldersOnly, bool bCreateFiles,
            SyncHandler syncHandler, CancellationToken ct = default(CancellationToken))
        {
            CheckLogin();
            ThrowIfNoPermissions();
            // Downloads the whole project by passing ROOTFOLDERID.
            return DownloadHeadRevision(prj, ROOTFOLDERID, bCreateFiles, syncHandler, ct);
        }
        public async Task<Dictionary<Project, PnPSyncConflicts>> DownloadHeadRevision(Project[] prjs, bool bFoldersOnly, 
            bool bCreateFiles, SyncHandler syncHandler, CancellationToken ct = default(CancellationToken))
        {
            // All projects are downloaded concurrently. A project that throws gets a single
            // SYNC_ERROR conflict carrying the exception, so one failure does not stop the other
            // projects from returning results.
            return (await Task.WhenAll(prjs.Select(async prj =>
            {
                PnPSyncConflicts conflscts = null;
                try
                {
                    conflscts = await DownloadHeadRevision(prj, bFoldersOnly, bCreateFiles, syncHandler, ct);
                }
                catch (Exception ex)
                {
                    PnPSyncConflict conflict = new PnPSyncConflict(PnPSyncConflict.SYNC_ERROR, string.Empty)
                    {
                        Error = ex
                    };
                    conflscts = new PnPSyncConflicts();
                    conflscts.Add(conflict);
                }
                return (prj, conflscts);
            }))
            .ConfigureAwait(false)).ToDictionary(c => c.Item1, c => c.Item2);
        }
        public string DownloadNonProjectFile(DocFile dfile, PlantProject plantproj)
        {
            throw NotImplemented();
        }
        /// <summary>
        /// Synchronizes tables in the given list which are common to both backup and master
        /// </summary>
        internal void SyncTableRelatedData(PnPDatabase fromDb, PnPDatabase toDb, string[] tablesToSync,
            bool bIncludeTombstones)
        {
            try
            {
                // fromDb acts as the client and toDb as the server. With ClientToServer and
                // ClientWins, values from fromDb override toDb when both have changed.
                PnPSyncProviderTable spServerProvider = new PnPSyncProviderTable(toDb);
                PnPSyncProviderTable spClientProvider = new PnPSyncProviderTable(fromDb);

                PnPSyncConfigurationTable spSynConfig = new PnPSyncConfigurationTable();
                // Only tables that exist in both databases are synchronized; any other names in
                // tablesToSync are ignored.
                foreach (string tableName in tablesToSync)
                {
                    if (toDb.Tables.Contains(tableName) && fromDb.Tables.Contains(tableName))
                    {
                        spSynConfig.Tables.Add(new PnPSyncTable(tableName));
                    }
                }

                PnPSyncAgentTable agent = new PnPSyncAgentTable(PnPSyncDirection.ClientToServer,
                                            PnPSyncConflictResolution.ClientWins);
                agent.ClientProvider = spClientProvider;
                agent.ServerProvider = spServerProvider;
                agent.Configuration = spSynConfig;
                agent.ConflictResolver =
                        new AutogenPropertiesConflictResolver(PnPSyncDirection.ClientToServer, PnPSyncConflictResolution.ClientWins, toDb, fromDb);
                agent.Synchronize();

                // Changes are accepted on the target tables after synchronizing, so the copied
                // rows are not left as pending edits.
                AcceptTableChanges(toDb, tablesToSync, false);

                if (bIncludeTombstones)
                {
                    CopyTombstones(fromDb, toDb, tablesToSync);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Copies every source tombstone row whose PnPClassName matches one of the given tables
        /// (case-insensitive) into the target tombstone table. The copy runs inside a transaction
        /// on the target engine.
        /// </summary>
        internal void CopyTombstones(PnPDatabase fromDb, PnPDatabase toDb, string[] tables)
        {
            DataTable toTb = toDb.GetDataTable("PnPTombstone");
            DataTable fromTb = fromDb.GetDataTable("PnPTombstone");

            PnPDbEngine toDbEngine = toDb.DBEngine;
            toDbEngine.StartTransaction();
            try
            {
                Dictionary<string, bool> tombs = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
                foreach (string tb in tables)
                {
                    tombs[tb] = false;
                }

                PnPDbEngine fromDbEngine = fromDb.DBEngine;

                DbDataAdapter toAdapter = toDbEngine.FindAdapter(toTb);
                DbDataAdapter fromAdapter = fromDbEngine.FindAdapter(fromTb);
                // The target adapter's insert command is reused for each row, with its parameters
                // filled in from the source row's columns.
                DbCommand command = toAdapter.InsertCommand;
                // When the source has no adapter for its tombstone table, nothing is copied and
                // the transaction is committed empty.
                if (fromAdapter != null)
                {
                    using (DbDataReader reader = fromAdapter.SelectCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string cname = reader["PnPClassName"] as string;
                            if (!string.IsNullOrEmpty(cname))
                            {
                                // Rows for tables outside the given list are skipped, as are rows
                                // with an empty class name.
                                if (tombs.ContainsKey(cname))
                                {
                                    foreach (DbParameter param in command.Parameters)
                                    {
                                        object val = DBNull.Value;
                                        try
                                        {
                                            val = reader[param.SourceColumn];
                                        }
                                        catch
                                        {
                                            //could be missing from source column list such as PnPParentItemId being
                                            //present on target but not source. In this case just default to null
                                        }
                                        // A parameter whose source column is missing in the source
                                        // row is inserted as DBNull.
                                        param.Value = val;
                                    }
                                    command.ExecuteNonQuery();
                                }
                            }
                        }
                    }
                }
                toDbEngine.CommitTransaction();
            }
            finally
            {
                toDbEngine.RollbackTransaction();
            }
        }
    }
}

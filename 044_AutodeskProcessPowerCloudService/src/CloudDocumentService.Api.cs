using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Plant.Common.Entities;
using Autodesk.ProcessPower.CloudService.Web;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.P360.Data;
using Autodesk.ProcessPower.ProjectManager;
using Newtonsoft.Json;

namespace Autodesk.ProcessPower.CloudService
{
    /// <summary>
    /// The document server members DocumentServerWrap forwards to, in the form it calls them: the plant project is
    /// shared (EnableProject), its items checked out, checked in and got through the V2 sync of the collaboration
    /// service (DownloadHeadRevisionV2, ProcessItemsCheckInV2Request) with the files going through the projects
    /// service (file entries, upload and notify). What the cloud has no counterpart for (site databases, labels,
    /// revision schemes, visualizations) is refused with NotSupported; what no job here reaches and the calls do not
    /// tell (project-level metadata sync, style folders, web pages) is refused with NotImplemented.
    /// </summary>
    public partial class CloudDocumentService
    {
        private static DocumentServiceException NotSupported()
        {
            return new DocumentServiceException(ErrorCode.NotSupported);
        }

        #region service
        public StringCollection ConnectionParameters => new StringCollection { Region, ProjectId };

        public bool IsWorkingFolderEnforced => false;

        public string RequiredWorkingFolder => null;

        public bool ReadyForUse => SignedIn && !string.IsNullOrEmpty(ProjectId);

        /// <summary>The host's sign-in service opens its own page; the cloud service has no address of its own for it.</summary>
        public string SignInUrl => null;

        public string RootFolderName => ProjectName;

        public string ProjectName => string.IsNullOrEmpty(ProjectId) ? null : ItemsCache.GetProjectInfo(false)?.Name;

        public bool IsLoggedIn() => SignedIn;

        public DocLogIn LogIn() => new CloudLogIn(Region, SessionId);

        /// <summary>
        /// Signing in is the host sign-in service's: it is asked, and a refusal is reported and raised. Signed in, the
        /// service listens on its realtime channel, where its jobs are answered.
        /// </summary>
        public void SignIn(string url)
        {
            Autodesk.WebServicesMgd.WebServicesManager.Instance.InitiateLogin();
            if (!SignedIn)
            {
                UnableToSignIn?.Invoke(this, new UnableToSignInEventArgs((int)ErrorCode.UnableToSignIn, url, null));
                throw new DocumentServiceException(ErrorCode.UnableToSignIn);
            }
            Task.Run(() => SubscribePubnub()).Wait();
        }

        public void SignIn(DocLogIn login, string url)
        {
            if (login is CloudLogIn cloud)
            {
                Region = cloud.Region;
                SessionId = cloud.SessionId;
            }
            SignIn(url);
        }

        public void SignOut()
        {
            CleanLoginCache();
        }

        /// <summary>Forgets what the signed-in user was allowed and what the service listed.</summary>
        public void CleanLoginCache()
        {
            m_permissions.ClearCache();
            ItemsCache.ClearCache();
        }

        public bool SupportCapability(Capabilities capability)
        {
            return capability == Capabilities.Sign_In_Out || capability == Capabilities.PermissionsEnforcement;
        }

        public bool HasPermissionTo(AccessPermission perm) => SignedIn;

        /// <summary>The cloud keeps no life cycle states, so none forbids anything.</summary>
        public bool HasLifeCycleStatePermissionTo(DocItem item, LifeCycleAccessPermission perm) => true;

        public bool IsCloaked(PnPProjectItem item) => false;

        /// <summary>The cloud has no sites: every file is on the one site.</summary>
        public bool IsOnSite(PnPProjectFile file) => true;

        public void InvalidateCache(bool bDeep)
        {
            if (bDeep)
                ItemsCache.ClearCache();
            else
                ItemsCache.Expire();
        }

        public void ReleaseClient(string region, string sessionId)
        {
            ProjectsService.Instance.ReleaseClient(region, sessionId);
            P360Service.Instance.ReleaseClient(region, sessionId);
        }

        public void Dispose()
        {
            m_uploadCancel.Cancel();
            ReleaseClient(Region, SessionId);
        }

        /// <summary>Whether the projects service takes this product version.</summary>
        public bool IsProductVersionOk(string productName, string productVersion)
        {
            CheckProductVersionResponse response = Task.Run(() => ProjectsClient.CheckProductVersion(productName, productVersion)).Result;
            return response != null && response.ProductVersionIsOK;
        }

        /// <summary>Subscribes to the realtime channel the services publish this client's job results on.</summary>
        public async Task SubscribePubnub(string newPlantProjectId = null)
        {
            if (string.IsNullOrEmpty(GetChannelName()))
                SetChannelName();
            Tuple<string, string> keys = await ProjectsClient.GetPubnubSecretsKey().ConfigureAwait(false);
            var client = ProjectsService.Instance.GetPlantPubnubClient(keys.Item1, keys.Item2, newPlantProjectId, Region);
            await client.SubscribeAsync(GetChannelName()).ConfigureAwait(false);
        }

        /// <summary>The project is still shared and, with bCheckPermissions, the user may read its folder.</summary>
        public async Task<bool> ValidateLocalWorkspace(bool bCheckPermissions, CancellationToken ct)
        {
            CheckLogin();
            ProjectInfo info = await Task.Run(() => ItemsCache.GetProjectInfo(true, ct)).ConfigureAwait(false);
            if (info == null)
                return false;
            if (!bCheckPermissions)
                return true;
            try
            {
                ThrowIfNoPermissions();
                return true;
            }
            catch (AggregateException ex) when (ex.InnerException is DocumentServiceException)
            {
                return false;
            }
            catch (DocumentServiceException)
            {
                return false;
            }
        }
        #endregion

        #region folders and files
        public DocFolder GetProjectFolder()
        {
            return (GetDocProject((PlantProject)null) as CloudDocProject)?.ProjectFolder;
        }

        public DocFolder GetParentDocFolder(DocFolder folder)
        {
            string parent = Path.GetDirectoryName(folder.Path ?? string.Empty);
            return string.IsNullOrEmpty(parent) ? GetProjectFolder() : GetDocFolder(parent, default(CancellationToken));
        }

        public DocFolder GetFileDocFolder(DocFile file, CancellationToken ct)
        {
            string parent = Path.GetDirectoryName(file.Name);
            return string.IsNullOrEmpty(parent) ? GetProjectFolder() : GetDocFolder(parent, ct);
        }

        public DocFolder[] GetDocFolders(DocFolder parent, CancellationToken ct)
        {
            return ItemsCache.GetItemsInFolder(parent?.Path ?? string.Empty, false, ct)
                .Where(i => string.Compare(i.Type, FOLDERITEM, StringComparison.OrdinalIgnoreCase) == 0)
                .Select(MakeCloudDocFolder).ToArray();
        }

        public DocItem[] GetDocItems(DocFolder parent, CancellationToken ct)
        {
            return ItemsCache.GetItemsInFolder(parent?.Path ?? string.Empty, false, ct)
                .Select(i => string.Compare(i.Type, FOLDERITEM, StringComparison.OrdinalIgnoreCase) == 0 ? (DocItem)MakeCloudDocFolder(i) : MakeCloudDocFile(i))
                .ToArray();
        }

        /// <summary>The folders named so below parent: its children, or (not shallow) all its descendants.</summary>
        public DocFolder[] FindFolders(DocFolder parent, string name, bool shallow, CancellationToken ct)
        {
            return ItemsCache.GetItemsInFolder(parent?.Path ?? string.Empty, !shallow, ct)
                .Where(i => string.Compare(i.Type, FOLDERITEM, StringComparison.OrdinalIgnoreCase) == 0
                            && string.Equals(Path.GetFileName(i.Name), name, StringComparison.OrdinalIgnoreCase))
                .Select(MakeCloudDocFolder).ToArray();
        }

        public StringCollection GetChildFolders(string folderPath)
        {
            StringCollection names = new StringCollection();
            foreach (DocFolder folder in GetDocFolders(string.IsNullOrEmpty(folderPath) ? null : GetDocFolder(folderPath, default(CancellationToken)), default(CancellationToken)))
                names.Add(folder.Name);
            return names;
        }

        public async Task<DocFolder> CreateFolder(DocFolder parent, string name, CancellationToken ct)
        {
            CheckLogin();
            string path = string.IsNullOrEmpty(parent?.Path) ? name : Path.Combine(parent.Path, name);
            return await CreateFolderPath(path, ct).ConfigureAwait(false);
        }

        public DocFile GetDocFile(PnPProjectFile file, DocVersion ver, CancellationToken ct)
        {
            return GetDocFile(file, ct);
        }

        public DocFile GetDocFile(DocFile file, DocVersion ver)
        {
            return GetDocFile(file.Name, default(CancellationToken));
        }

        public DocFile GetDocFile(DocFolder folder, string relpath)
        {
            return GetDocFile(string.IsNullOrEmpty(folder?.Path) ? relpath : Path.Combine(folder.Path, relpath), default(CancellationToken));
        }

        /// <summary>A server path is the file's path below the project folder.</summary>
        public DocFile GetDocFileByServerPath(string path)
        {
            return GetDocFile(path.TrimStart('\\', '/'), default(CancellationToken));
        }

        public DocFile[] GetDocFiles(PnPProjectFile[] files, CancellationToken ct)
        {
            return files.Select(f => GetDocFile(f, ct)).ToArray();
        }

        public DocProject GetDocProject(string path, CancellationToken ct)
        {
            return GetDocProject((PlantProject)null, ct);
        }

        /// <summary>The path of the file on the server: its path below the project folder.</summary>
        public string GetFilePath(PnPProjectFile file) => file.RelativeFileName;

        public DocVersion GetLatestDocumentVersion(PnPProjectFile file, CancellationToken ct)
        {
            return (GetDocFile(file, ct) as CloudDocFile)?.Version;
        }

        public DocVersion GetLatestDocumentVersion(DocItem item)
        {
            ProjectItemInfo pinfo = (item as CloudDocItem)?.ItemInfo;
            pinfo = pinfo == null ? null : ItemsCache.GetFileById(pinfo.Id) ?? pinfo;
            return pinfo == null ? null : new CloudDocVersion(pinfo);
        }

        /// <summary>The service keeps the head version of a file only.</summary>
        public DocVersion[] SelectDocumentVersions(PnPProjectFile file, CancellationToken ct)
        {
            DocVersion ver = GetLatestDocumentVersion(file, ct);
            return ver == null ? new DocVersion[0] : new[] { ver };
        }

        public DocVersion[] SelectDocumentVersions(DocFile file)
        {
            DocVersion ver = GetLatestDocumentVersion(file);
            return ver == null ? new DocVersion[0] : new[] { ver };
        }

        /// <summary>The cloud keeps no revision schemes, so there are no revisions.</summary>
        public DocRevision[] SelectDocumentRevisions(PnPProjectFile file, bool bReleased, CancellationToken ct) => new DocRevision[0];

        public DocRevision[] SelectDocumentRevisions(DocFile file, bool bReleased) => new DocRevision[0];

        public DocRevDef[] GetRevisionDefinitions() => new DocRevDef[0];

        public string[] GetNextFileRevisionNumber(PnPProjectFile file, DocRevDef revdef) => throw NotSupported();

        public string[] GetNextFileRevisionNumber(DocFile file, DocRevDef revdef) => throw NotSupported();

        public void ReviseDocFiles(PnPProjectFile[] files, DocRevDef[] revdefs, string[] revnumbers, string comments) => throw NotSupported();

        public void ReviseDocFiles(DocFile[] files, DocRevDef[] revdefs, string[] revnumbers, string comments) => throw NotSupported();

        public DocLabel CreateLabel(PlantProject prj, string name) => throw NotSupported();

        /// <summary>The cloud keeps no labels.</summary>
        public DocLabel[] FetchLabels() => new DocLabel[0];

        public void GetLabel(PlantProject prj, DocLabel label) => throw NotSupported();

        public void AddSiteMasterDatabaseLink(DocProject project, string projectpart, string server, string sitemasterdb) => throw NotSupported();

        public void RemoveSiteMasterDatabaseLink(DocProject project, string projectpart, string server) => throw NotSupported();

        public void AttachVisualization(PnPProjectFile file, string visualizationFile) => throw NotSupported();

        public async Task<bool> CheckFolderPermissions(DocFolder folder, FolderPermissions required, CancellationToken ct)
        {
            CheckLogin();
            List<string> permissions = new List<string>();
            if ((required & FolderPermissions.Read) != 0)
                permissions.Add(ViewPermission);
            if ((required & (FolderPermissions.Write | FolderPermissions.Delete)) != 0)
                permissions.Add(EditPermission);
            CloudDocProject prj = GetDocProject((PlantProject)null, ct) as CloudDocProject;
            string urn = (folder as CloudDocFolder)?.ItemInfo.A360Link ?? prj.ProjectFolderUrn;
            try
            {
                await ThrowIfNoFolderPermissions(prj.ProjectId, new[] { urn }, permissions, ct).ConfigureAwait(false);
                return true;
            }
            catch (DocumentServiceException ex) when (ex.Error == ErrorCode.PermissionInsufficient)
            {
                return false;
            }
        }

        public Task<bool> CheckFolderPermissions(DocFile file, FolderPermissions required, CancellationToken ct)
        {
            return CheckFolderPermissions(GetFileDocFolder(file, ct), required, ct);
        }

        public async Task<long> GetProjectSize(DocProject prj, CancellationToken ct)
        {
            CheckLogin();
            await ItemsCache.BuildAsync(ct).ConfigureAwait(false);
            return ItemsCache.GetItemsInFolder(string.Empty, true, ct).Where(i => !i.Deleted).Sum(i => (long)i.Length);
        }

        public async Task<Stream> GetThumbnail(PnPProjectDrawing dwg, CancellationToken ct)
        {
            CheckLogin();
            CloudDocFile file = GetDocFile(dwg, ct) as CloudDocFile;
            return file == null ? null : await ProjectsClient.GetThumbnail(file.ItemInfo.A360Link, null, null, ct).ConfigureAwait(false);
        }

        public async Task<DocFile[]> GetCheckedOutFiles(PnPProjectFolder folder, CancellationToken ct)
        {
            CheckLogin();
            await ItemsCache.BuildAsync(ct).ConfigureAwait(false);
            return ItemsCache.GetItemsInFolder(folder?.RelativeFolderPath ?? string.Empty, true, ct)
                .Where(i => string.Compare(i.Type, FILEITEM, StringComparison.OrdinalIgnoreCase) == 0 && CheckedOutByMe(i))
                .Select(MakeCloudDocFile).ToArray();
        }
        #endregion

        #region state of local files
        public bool CheckedOutByMe(DocFile file)
        {
            ProjectItemInfo pinfo = (file as CloudDocItem)?.ItemInfo;
            return pinfo != null && CheckedOutByMe(pinfo);
        }

        /// <summary>The local file is the service's head version: the row holds the service's sequence.</summary>
        public bool HaveHeadRevision(PnPProjectFile file, CancellationToken ct)
        {
            ProjectItemInfo pinfo = (GetDocFile(file, ct) as CloudDocFile)?.ItemInfo;
            return pinfo != null && GetLongProjectItemProperty(file, CloudSequenceId, -1L) == pinfo.Sequence;
        }

        public bool HaveHeadRevision(string relativePath, CancellationToken ct) => throw NotImplemented();

        public bool HaveHeadRevision(DocFile file, string localPath) => throw NotImplemented();

        public bool HaveHeadRevisionData(PnPProjectFile file, CancellationToken ct) => throw NotImplemented();

        /// <summary>The file was under document control and the service has deleted it (or holds it no more).</summary>
        public bool IsHeadRevisionDeleted(PnPProjectFile file, CancellationToken ct)
        {
            if (!WasAddedToServer(file))
                return false;
            ProjectItemInfo pinfo = ItemsCache.GetFileById(GetProjectItemProperty(file, CloudMasterId, null)?.ToString(), ct);
            return pinfo == null || pinfo.Deleted;
        }

        public bool IsHeadRevisionDeleted(DocFile file)
        {
            ProjectItemInfo pinfo = (file as CloudDocItem)?.ItemInfo;
            return pinfo == null || pinfo.Deleted;
        }

        public bool IsHeadRevisionDeleted(string relativePath, CancellationToken ct)
        {
            ProjectItemInfo pinfo = ItemsCache.GetFileByPath(relativePath, ct);
            return pinfo == null || pinfo.Deleted;
        }

        /// <summary>The local copy is the head version: the row holds the service's sequence and the file its length.</summary>
        public bool IsLocalFileTheSame(PnPProjectFile file, CancellationToken ct)
        {
            ProjectItemInfo pinfo = (GetDocFile(file, ct) as CloudDocFile)?.ItemInfo;
            string path = LocalResolvedFilePath(file);
            return pinfo != null && File.Exists(path) && new FileInfo(path).Length == pinfo.Length && HaveHeadRevision(file, ct);
        }

        public bool IsLocalFileTheSame(PlantProject prj, string path, CancellationToken ct) => throw NotImplemented();

        public bool IsLocalFileTheSame(DocFile file, string path) => throw NotImplemented();

        public bool IsLocalFileTheSameVersion(DocVersion ver, string path) => throw NotImplemented();

        /// <summary>The local project is the service's: none of its parts is behind its data set (with bRefresh, listed anew).</summary>
        public bool IsLocalProjectTheSame(PlantProject prj, bool bRefresh, CancellationToken ct)
        {
            if (bRefresh)
                ItemsCache.ClearCache();
            return !Task.Run(() => IsLocalPlantProjectOutOfSync(prj, ct)).Result;
        }


        /// <summary>A local file never added while the service holds a file under its path.</summary>
        public bool IsNewDuplicate(PnPProjectFile file, CancellationToken ct)
        {
            return !WasAddedToServer(file) && ItemsCache.GetFileByPath(file.RelativeFileName, ct) != null;
        }

        /// <summary>The part's data is older than the service's: its data revision is below the data set's change time.</summary>
        public async Task<bool> IsLocalProjectOutOfSync(Project prj, CancellationToken ct)
        {
            CheckLogin();
            IEnumerable<DataSetInfo> datasets = await P360Service.GetDataSetsInfo(Region, SessionId, ProjectId, ct).ConfigureAwait(false);
            DataSetInfo info = datasets?.FirstOrDefault(d => string.Compare(d.Id, prj.PartName, StringComparison.OrdinalIgnoreCase) == 0);
            long revision = info?.ModifiedAt?.Ticks ?? 0L;
            return GetDatabaseDataRevision(prj.DataLinksManager.GetPnPDatabase()) < revision;
        }

        /// <summary>
        /// How the part on the service differs from the local copy. Added: the part's database entries on the service
        /// (sent by sharing and check-ins) whose cloud id no local item holds, each with its drawing guid and name
        /// (a Tuple) as Data. Removed: local items added to the service that no entry holds any more. Updated: local
        /// files behind the service's head version. Removed and updated have the local item as Data.
        /// </summary>
        public async Task<ProjectDifferences> GetToLocalDiffs(Project prj, CancellationToken ct)
        {
            CheckLogin();
            IList<ProjectItemDbEntry> entries = await P360Service.GetProjectDbItemsInfo(Region, SessionId, ProjectId, prj.PartName, null, ct).ConfigureAwait(false);
            await ItemsCache.BuildAsync(ct).ConfigureAwait(false);
            Dictionary<string, PnPProjectItem> local = prj.GetProjectItems().Where(WasAddedToServer)
                .ToDictionary(i => GetProjectItemProperty(i, CloudMasterId, null).ToString(), StringComparer.OrdinalIgnoreCase);
            ProjectDifferences diffs = new ProjectDifferences();
            foreach (ProjectItemDbEntry entry in entries.Where(e => !local.ContainsKey(e.CloudMasterId.ToString())))
            {
                List<PnPSyncConflict> added = entry.PnPType == FOLDERITEM ? diffs.AddedFolders : diffs.AddedFiles;
                added.Add(new PnPSyncConflict(PnPSyncConflict.SYNC_NOERROR, new Tuple<string, string>(entry.PnPDrawingGuid, entry.Name)));
            }
            HashSet<string> held = new HashSet<string>(entries.Select(e => e.CloudMasterId.ToString()), StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, PnPProjectItem> item in local)
            {
                if (!held.Contains(item.Key))
                    (item.Value is PnPProjectFolder ? diffs.RemovedFolders : diffs.RemovedFiles).Add(new PnPSyncConflict(PnPSyncConflict.SYNC_NOERROR, item.Value));
                else if (item.Value is PnPProjectFile file && !HaveHeadRevision(file, ct))
                    diffs.UpdatedFiles.Add(new PnPSyncConflict(PnPSyncConflict.SYNC_NOERROR, file));
            }
            return diffs;
        }

        public async Task<bool> IsLocalPlantProjectOutOfSync(PlantProject prj, CancellationToken ct)
        {
            foreach (Project part in prj.ProjectParts)
            {
                if (await IsLocalProjectOutOfSync(part, ct).ConfigureAwait(false))
                    return true;
            }
            return false;
        }

        /// <summary>A file made locally stays writable until it is added.</summary>
        public void ProjectFileAdded(PnPProjectFile file)
        {
            SetProjectItemReadOnlyState(file);
        }

        /// <summary>The row takes the service's state of the file (its id, version and holder).</summary>
        public void Reconcile(PnPProjectFile file, DocFile docfile)
        {
            UpdateProjectItem(file, ((CloudDocItem)docfile).ItemInfo, true);
            SetProjectItemReadOnlyState(file);
        }

        /// <summary>The row forgets who holds the file; the local copy becomes read-only.</summary>
        public void ClearLocalCheckOutStatus(PnPProjectFile file)
        {
            UpdateTableRowPreserveTimestamp(GetProjectItemRow(file) as PnPTableRow, CloudCheckedOut, null);
            CommitProjectItem(file);
            SetProjectItemReadOnlyState(file);
        }
        #endregion

        #region check out, check in
        /// <summary>Checks the file out to this workspace (the service locks it) and, with downloadFile, gets its head version.</summary>
        public Task<PnPSyncConflicts> CheckOut(PnPProjectFile file, string comments, bool downloadFile, SyncHandler syncHandler, CancellationToken ct)
        {
            return DownloadHeadRevision(file.OwnerProject, null, new StringCollection { file.Guid }, OP_CHECKOUT, new[] { true }, downloadFile, comments, syncHandler, ct);
        }

        /// <summary>Gives the file back unchanged: the lock is released and the local copy is the head version again.</summary>
        public Task<PnPSyncConflicts> UndoCheckOut(PnPProjectFile file, SyncHandler syncHandler, bool bForce, CancellationToken ct)
        {
            return DownloadHeadRevision(file.OwnerProject, null, new StringCollection { file.Guid }, OP_UNDO, new[] { false }, true, string.Empty, syncHandler, ct);
        }

        public async Task<PnPSyncConflicts> CheckIn(PnPProjectItem item, string comments, bool bKeepCheckedOut, SyncHandler syncHandler, List<ProjectFileAssociation> assoc, CancellationToken ct)
        {
            CheckLogin();
            Dictionary<PnPProjectFile, List<ProjectFileAssociation>> assocs = null;
            if (assoc != null && item is PnPProjectFile file)
                assocs = new Dictionary<PnPProjectFile, List<ProjectFileAssociation>> { [file] = assoc };
            return (await SendItems(item.OwnerProject, new[] { item }, OP_CHECKIN, comments, bKeepCheckedOut, assocs, ct).ConfigureAwait(false)).Item2;
        }

        public async Task<PnPSyncConflicts> CheckIn(PnPProjectFile[] files, string comments, bool bKeepCheckedOut, SyncHandler syncHandler, Dictionary<PnPProjectFile, List<ProjectFileAssociation>> assoc, CancellationToken ct)
        {
            CheckLogin();
            PnPSyncConflicts conflicts = new PnPSyncConflicts();
            foreach (var part in files.GroupBy(f => f.OwnerProject))
            {
                var res = await SendItems(part.Key, part.ToArray(), OP_CHECKIN, comments, bKeepCheckedOut, assoc, ct).ConfigureAwait(false);
                foreach (PnPSyncConflict conflict in res.Item2)
                    conflicts.Add(conflict);
            }
            return conflicts;
        }

        public Task<Tuple<DocItem, PnPSyncConflicts>> AddProjectItem(PnPProjectItem item, string comments, bool bKeepCheckedOut, SyncHandler syncHandler, List<ProjectFileAssociation> assoc)
        {
            return AddProjectItem(item, comments, bKeepCheckedOut, false, syncHandler, assoc, default(CancellationToken));
        }

        public async Task<Tuple<DocItem, PnPSyncConflicts>> AddProjectItem(PnPProjectItem item, string comments, bool bKeepCheckedOut, bool bSyncMasterDb, SyncHandler syncHandler, List<ProjectFileAssociation> assoc, CancellationToken ct)
        {
            CheckLogin();
            Dictionary<PnPProjectFile, List<ProjectFileAssociation>> assocs = null;
            if (assoc != null && item is PnPProjectFile file)
                assocs = new Dictionary<PnPProjectFile, List<ProjectFileAssociation>> { [file] = assoc };
            var res = await SendItems(item.OwnerProject, new[] { item }, OP_ADD, comments, bKeepCheckedOut, assocs, ct).ConfigureAwait(false);
            return new Tuple<DocItem, PnPSyncConflicts>(res.Item1.FirstOrDefault(), res.Item2);
        }

        public DocItem AddProjectFileToFolder(PnPProjectDrawing dwg, string comments, DocFolder folder, bool bSyncMasterDb, SyncHandler syncHandler, out PnPSyncConflicts conflicts)
        {
            var res = Task.Run(() => AddProjectItem(dwg, comments, false, bSyncMasterDb, syncHandler, null, default(CancellationToken))).Result;
            conflicts = res.Item2;
            return res.Item1;
        }

        /// <summary>Checks in the part's items that changed locally (or all that were never added).</summary>
        public void Submit(Project prj, string notes, SyncHandler syncHandler, out PnPSyncConflicts conflicts)
        {
            SubmitProjectItems(prj, notes, syncHandler, out conflicts);
        }

        public void SubmitProjectItems(Project prj, string comments, SyncHandler syncHandler, out PnPSyncConflicts conflicts)
        {
            StringCollection guids = new StringCollection();
            foreach (PnPProjectItem item in prj.GetProjectItems())
            {
                if (!WasAddedToServer(item) || (item is PnPProjectFile file && CheckedOutByMe(file)))
                    guids.Add(item.Guid);
            }
            SubmitProjectItems(prj, guids, comments, syncHandler, out conflicts);
        }

        public void SubmitProjectItems(Project prj, StringCollection guids, string comments, SyncHandler syncHandler, out PnPSyncConflicts conflicts)
        {
            CheckLogin();
            PnPProjectItem[] items = guids.Cast<string>().Select(g => prj.GetProjectItem(g)).Where(i => i != null).ToArray();
            PnPProjectItem[] added = items.Where(i => !WasAddedToServer(i)).ToArray();
            PnPProjectItem[] changed = items.Except(added).ToArray();
            conflicts = new PnPSyncConflicts();
            foreach (var (list, op) in new[] { (added, OP_ADD), (changed, OP_CHECKIN) })
            {
                if (list.Length == 0)
                    continue;
                var res = Task.Run(() => SendItems(prj, list, op, comments, false, null, default(CancellationToken))).Result;
                foreach (PnPSyncConflict conflict in res.Item2)
                    conflicts.Add(conflict);
            }
        }

        /// <summary>The item goes from the service (a delete is checked in); its local copy stays as it is.</summary>
        public async Task RemoveProjectItem(PnPProjectItem item, CancellationToken ct)
        {
            await RemoveProjectItems(new[] { item }, false, ct).ConfigureAwait(false);
        }

        public async Task RemoveProjectItem(PnPProjectItem item, bool isRecycle, CancellationToken ct)
        {
            await RemoveProjectItems(new[] { item }, isRecycle, ct).ConfigureAwait(false);
        }

        public async Task RemoveProjectItems(PnPProjectItem[] items, bool isRecycle, CancellationToken ct)
        {
            CheckLogin();
            foreach (var part in items.Where(WasAddedToServer).GroupBy(i => i.OwnerProject))
                await SendItems(part.Key, part.ToArray(), OP_DELETE, string.Empty, false, null, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the items of one part to the service as one V2 sync: the files' content first goes up as a new
        /// version of their file entries (new entries for files not added yet, in their folders), then the items'
        /// metadata is checked in with their storage, file and version urns.
        /// </summary>
        internal async Task<Tuple<DocItem[], PnPSyncConflicts>> SendItems(Project prj, PnPProjectItem[] items, string op, string comments, bool bKeepCheckedOut,
            Dictionary<PnPProjectFile, List<ProjectFileAssociation>> assoc, CancellationToken ct)
        {
            CloudDocProject cloudprj = GetDocProject(prj.OwnerPlantProject, ct) as CloudDocProject ?? throw new DocumentServiceException(ErrorCode.ProjectNotFound);
            OperationType optype = op == OP_ADD ? OperationType.AddFile : op == OP_DELETE ? OperationType.Remove : OperationType.Checkin;
            await ThrowIfNoOperationPermissions(optype, cloudprj.ProjectId, items.ToList(), null, ct).ConfigureAwait(false);

            Dictionary<PnPProjectItem, ProjectFileDetail> details = new Dictionary<PnPProjectItem, ProjectFileDetail>();
            if (op != OP_DELETE)
            {
                foreach (PnPProjectFolder folder in items.OfType<PnPProjectFolder>())
                {
                    if (GetDocFolder(folder.RelativeFolderPath, ct) == null)
                        await CreateFolderPath(folder.RelativeFolderPath, ct).ConfigureAwait(false);
                }
                PnPProjectFile[] files = items.OfType<PnPProjectFile>().ToArray();
                foreach (PnPProjectFile file in files)
                {
                    DocFolder folder = GetProjectItemDocFolder(file, ct);
                    string parentDir = GetItemParentRelativePath(file);
                    if (folder == null && !string.IsNullOrEmpty(parentDir))
                        folder = await CreateFolderPath(parentDir, ct).ConfigureAwait(false);
                    string parentUrn = (folder as CloudDocFolder)?.ItemInfo.A360Link ?? cloudprj.ProjectFolderUrn;
                    CloudDocFile existing = GetDocFile(file, ct) as CloudDocFile;
                    long size = new FileInfo(LocalResolvedFilePath(file)).Length;
                    List<ProjectFileDetail> made;
                    if (existing == null)
                        made = await CreateEntriesForNewFiles(cloudprj, new List<ProjectFile> { new ProjectFile { FileName = Path.GetFileName(file.RelativeFileName), ParentFolderUrn = parentUrn, FileSize = size, FileHidden = true } }, null, ct).ConfigureAwait(false);
                    else
                    {
                        s_fileProjects[existing.ItemInfo.A360Link] = new[] { cloudprj.DocProjectId, cloudprj.ProjectId };
                        made = await CreateEntriesForExistingFiles(cloudprj, new List<ProjectFile> { new ProjectFile { FileName = Path.GetFileName(file.RelativeFileName), FileUrn = existing.ItemInfo.A360Link, ParentFolderUrn = parentUrn, FileSize = size } }, null, ct).ConfigureAwait(false);
                    }
                    ProjectFileDetail detail = made?.FirstOrDefault() ?? throw new DocumentServiceException(ErrorCode.ERROR_PROJECT_CHECKIN_FAILED, new Exception(file.RelativeFileName));
                    detail.VersionComment = comments;
                    details[file] = detail;
                }
                if (details.Count > 0)
                {
                    Dictionary<Tuple<string, string>, ProjectFileDetail> matched = details.ToDictionary(d => new Tuple<string, string>(d.Key.Guid, d.Key.Name), d => d.Value);
                    List<ProjectFileDetail> modified = new List<ProjectFileDetail>();
                    await UploadAndNotifyModifiedFiles(prj.OwnerPlantProject, matched, details.Keys.ToArray(), modified, assoc, ct).ConfigureAwait(false);
                }
            }

            bool current = !await IsLocalProjectOutOfSync(prj, ct).ConfigureAwait(false);
            SyncMetadataV2 syncinfo = new SyncMetadataV2
            {
                ProjectId = ProjectId,
                ProjectPartType = prj.PartName,
                ClientId = WorkspaceId.ToString(),
                BackupId = BackupId,
                DbEntries = MakeDbEntries(prj, items.Select(i => new Tuple<string, CheckInOp>(i.Guid, new CheckInOp())).ToList())
            };
            foreach (PnPProjectItem item in items)
            {
                details.TryGetValue(item, out ProjectFileDetail detail);
                object cloudId = GetProjectItemProperty(item, CloudMasterId, null);
                syncinfo.Items.Add(new SyncItemInfoV2
                {
                    Id = item.RowGuid,
                    CloudId = cloudId?.ToString(),
                    FullName = GetItemRelativePath(item),
                    ItemType = item is PnPProjectFolder ? FOLDERITEM : FILEITEM,
                    OpType = op,
                    ModifiedAt = op == OP_DELETE ? DateTime.UtcNow : GetItemLastWriteTimeUTC(item),
                    KeepCheckedOut = bKeepCheckedOut,
                    Comments = comments,
                    Sequence = GetLongProjectItemProperty(item, CloudSequenceId, -1L),
                    StorageUrn = detail?.FileStorageObject,
                    ItemUrn = detail?.FileUrn,
                    VersionUrn = detail?.VersionUrn,
                    ParentFolderUrn = detail?.ParentFolderUrn
                });
            }
            Tuple<DocItem[], PnPSyncConflicts> result = await ProcessItemsCheckInV2Request(prj, items, syncinfo, ct).ConfigureAwait(false);
            // A part at its data set's revision takes the one its own check-in gave the data set; one behind stays behind.
            if (current)
                WriteDataSetRevision(prj, await P360Service.GetDataSetsInfo(Region, SessionId, ProjectId, ct).ConfigureAwait(false));
            // The part's database as the check-in leaves it is the one another copy opening the project from the cloud starts from.
            await StoreProjectFile(prj.OwnerPlantProject, prj.DataCacheFile, ct).ConfigureAwait(false);
            return result;
        }
        #endregion

        #region sharing
        /// <summary>
        /// Shares the plant project in the host project (ProjectId): the service makes the cloud project from the
        /// parts' drawing entries, every item of every part goes up (folders, then files with their content), each
        /// part's database gets the cloud columns and the data revision of its data set, and the project's own files
        /// go up. Returns the project's folder on the service.
        /// </summary>
        public async Task<DocFolder> EnableProject(PlantProject project, string mdburl, string docFolder, object data, Dictionary<PnPProjectFile, List<ProjectFileAssociation>> assoc, CancellationToken ct)
        {
            CheckLogin();
            return await ShareProject(project, docFolder, data as CloudDocA360Project, assoc, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// EnableProject past the sign-in check: docFolder is the urn of the folder the project goes in (none: the hub
        /// project's root folder), data names the hub project (a CloudDocA360Project) that folder is in.
        /// </summary>
        internal async Task<DocFolder> ShareProject(PlantProject project, string docFolder, CloudDocA360Project hubProject, Dictionary<PnPProjectFile, List<ProjectFileAssociation>> assoc, CancellationToken ct)
        {
            if (string.IsNullOrEmpty(docFolder))
                docFolder = hubProject?.RootFolderUrn;
            string hostProjectId = hubProject?.Id ?? ProjectId;
            CreateProjectMetadataV2 create = new CreateProjectMetadataV2
            {
                ProjectInfo = new ProjectInfo { Name = project.Name, ProjectHubId = hubProject?.HubId, ProjectFolderUrn = docFolder, A360_Link = new ProjectLink { Link = hostProjectId }, BimProjectType = hubProject?.ProjectType ?? A360BimProjectType }
            };
            foreach (Project part in project.ProjectParts)
            {
                // The drawings table gets the cloud columns first: the entries are read with them.
                AlterWorkspaceDb(part.DataLinksManager.GetPnPDatabase(), ct);
                List<Tuple<string, CheckInOp>> ops = part.GetProjectItems().Select(i => new Tuple<string, CheckInOp>(i.Guid, new CheckInOp())).ToList();
                create.Items.AddRange(MakeDbEntries(part, ops));
            }
            ProjectServiceJob job = await P360Service.UploadProjectV2(Region, SessionId, create, ct).ConfigureAwait(false);
            string projectId = JsonConvert.DeserializeAnonymousType(job.Data, new { ProjectId = string.Empty }).ProjectId;
            ProjectId = projectId;
            ItemsCache.ClearCache();
            await ItemsCache.ForceBuildAsync(projectId, ct).ConfigureAwait(false);

            foreach (Project part in project.ProjectParts)
            {
                PnPProjectItem[] items = part.GetProjectItems().OrderBy(i => i is PnPProjectFolder ? 0 : 1).ToArray();
                if (items.Length > 0)
                    await SendItems(part, items, OP_ADD, string.Empty, false, assoc, ct).ConfigureAwait(false);
            }
            IEnumerable<DataSetInfo> datasets = await P360Service.GetDataSetsInfo(Region, SessionId, projectId, ct).ConfigureAwait(false);
            AlterWorkspaceDatabases(project, datasets, ct);
            await StoreProjectFiles(project, ct).ConfigureAwait(false);
            foreach (Project part in project.ProjectParts)
            {
                // Kept in the database (AlterWorkspaceDatabases' revision is not): the copy opened again is at its data set's.
                WriteDataSetRevision(part, datasets);
                SetProjectFilesReadOnly(part, true);
            }
            return GetProjectFolder();
        }

        /// <summary>The project is no longer shared: the service forgets it.</summary>
        public async Task DisableProject(PlantProject prj, CancellationToken ct)
        {
            CheckLogin();
            await P360Service.DeleteProject(Region, SessionId, ProjectId, ct).ConfigureAwait(false);
            ItemsCache.ClearCache();
            foreach (Project part in prj.ProjectParts)
                SetProjectFilesReadOnly(part, false);
        }

        /// <summary>The service's audit of the part's items (bFix: what it finds is mended on the service).</summary>
        public async Task<AuditResult> Audit(Project prj, bool bFix, CancellationToken ct)
        {
            CheckLogin();
            ProjectServiceJob job = await P360Service.AuditProject(Region, SessionId, ProjectId, prj.PartName, bFix, false, ct).ConfigureAwait(false);
            AuditResult result = new AuditResult();
            foreach (string name in JsonConvert.DeserializeObject<List<string>>(job.Data ?? "[]") ?? new List<string>())
            {
                result.Errors.Add(new AuditError
                {
                    ClassName = "File",
                    PartName = name,
                    Type = AuditError.ErrorType.Removed,
                    Action = bFix ? AuditError.ErrorAction.Fixed : AuditError.ErrorAction.Report
                });
            }
            return result;
        }
        #endregion

        #region tags and autogen numbers (the collaboration service keeps them per part)
        public Task<Tuple<int, int>> GetAutogenValue(string partName, string propertyName, string drawingGuid, CancellationToken ct)
        {
            CheckLogin();
            return P360Service.GetAutogenValue(Region, SessionId, ProjectId, partName, propertyName, drawingGuid, ct);
        }

        public Task<Tuple<int, int, long>> GetAutogenNextValue(string partName, string propertyName, string drawingGuid, int currentValue, CancellationToken ct)
        {
            CheckLogin();
            return P360Service.GetAutogenNextValue(Region, SessionId, ProjectId, partName, propertyName, drawingGuid, currentValue, ct);
        }

        public Task<bool> IsTagUnique(string partName, string tag, CancellationToken ct)
        {
            CheckLogin();
            return P360Service.IsTagUnique(Region, SessionId, ProjectId, partName, tag, ct);
        }

        public Task<bool> ReserveTag(string partName, string tag, CancellationToken ct)
        {
            CheckLogin();
            return P360Service.ReserveTag(Region, SessionId, ProjectId, partName, tag, ct);
        }

        public Task<bool> UpdateReservedTag(string partName, string tag, string oldTag, CancellationToken ct)
        {
            CheckLogin();
            return P360Service.UpdateReservedTag(Region, SessionId, ProjectId, partName, tag, oldTag, ct);
        }

        public Task DeleteReservedTag(string partName, string tag, CancellationToken ct)
        {
            CheckLogin();
            return P360Service.DeleteReservedTag(Region, SessionId, ProjectId, partName, tag, ct);
        }
        #endregion

        #region the projects on the cloud: listing, opening one, its own files, the links between its files
        /// <summary>
        /// The plant projects the signed-in user reaches: those the projects service lists in each project of each of
        /// the user's hubs, as the collaboration service describes them.
        /// </summary>
        public async Task<DocProject[]> GetDocProjects(CancellationToken ct)
        {
            CheckLogin();
            CloudLogIn login = new CloudLogIn(Region, SessionId);
            List<DocProject> projects = new List<DocProject>();
            foreach (CloudDocA360Hub hub in login.SelectA360Hubs(null, ct))
            {
                foreach (CloudDocA360Project host in login.SelectA360ProjectsFromHub(hub, ct))
                {
                    foreach (var plant in await ProjectsClient.GetProjectsFromHubHostProjectId(hub.Id, host.Id, ct).ConfigureAwait(false))
                    {
                        ProjectInfo info = await P360Service.GetProjectInfo(Region, SessionId, ConvertFromMicroServiceProjectId(plant.PlantProjectId), null, ct).ConfigureAwait(false);
                        if (info != null)
                            projects.Add(new CloudDocProject(info));
                    }
                }
            }
            return projects.ToArray();
        }

        public Task<PlantProject> DownloadProject(DocProject docprj, string localpath, CancellationToken ct)
        {
            return DownloadProject(docprj, localpath, false, ct);
        }

        /// <summary>
        /// Makes the cloud project's local copy in a folder that is missing or empty, as the vault's does: the project's
        /// own files kept on the cloud (its documents that no part's database entry names: Project.xml, the parts'
        /// settings and databases ...) are fetched and the project opened; each part's files are got at their head
        /// version (none when bShallow) and their rows take the service's state for this copy, the part's data revision
        /// the service's. The project is kept under this service.
        /// </summary>
        public async Task<PlantProject> DownloadProject(DocProject docprj, string localpath, bool bShallow, CancellationToken ct)
        {
            CheckLogin();
            if (Directory.Exists(localpath) && Directory.EnumerateFileSystemEntries(localpath).Any())
                throw new DocumentServiceException(ErrorCode.ProjectFolderNotEmpty);
            CloudDocProject cloudprj = docprj as CloudDocProject ?? throw new DocumentServiceException(ErrorCode.ProjectNotFound);
            ProjectId = cloudprj.Id;
            ItemsCache.ClearCache();
            await ItemsCache.ForceBuildAsync(ProjectId, ct).ConfigureAwait(false);
            PlantProject project = null;
            try
            {
                HashSet<string> items = new HashSet<string>((await P360Service.GetProjectDbItemsInfo(Region, SessionId, ProjectId, null, null, ct).ConfigureAwait(false))
                    .Select(e => e.CloudMasterId.ToString()), StringComparer.OrdinalIgnoreCase);
                foreach (ProjectItemInfo pinfo in ItemsCache.GetItemsInFolder(string.Empty, true, ct).Where(i => i.Type == FILEITEM && !i.Deleted && !items.Contains(i.Id)))
                    await DownloadDocVersion(MakeCloudDocFile(pinfo), Path.Combine(localpath, pinfo.Name), ct).ConfigureAwait(false);
                project = PlantProject.LoadProject(Path.Combine(localpath, PlantProject.ProjectFileName), true);
                IEnumerable<DataSetInfo> datasets = await P360Service.GetDataSetsInfo(Region, SessionId, ProjectId, ct).ConfigureAwait(false);
                foreach (Project part in project.ProjectParts)
                {
                    foreach (PnPProjectItem item in part.GetProjectItems())
                    {
                        if (item is PnPProjectFolder folder)
                            Directory.CreateDirectory(LocalResolvedFolderPath(folder));
                        if (!(item is PnPProjectFile file))
                            continue;
                        ClearLocalCheckOutStatus(file);
                        if (!(GetDocFile(file, ct) is CloudDocFile doc))
                            continue;
                        if (!bShallow)
                            await DownloadDocVersion(doc, LocalResolvedFilePath(file), ct).ConfigureAwait(false);
                        Reconcile(file, doc);
                    }
                    WriteDataSetRevision(part, datasets);
                }
                project.DocumentService = CurrentDocumentServer;
                return project;
            }
            catch (Exception ex)
            {
                project?.Close();
                HandleError(ex, ErrorCode.DownloadProjectFailed);
                return null;
            }
        }

        /// <summary>The part's database takes the revision of its data set among those listed (0 without one).</summary>
        private void WriteDataSetRevision(Project part, IEnumerable<DataSetInfo> datasets)
        {
            DataSetInfo dataset = datasets?.FirstOrDefault(d => string.Compare(d.Id, part.PartName, StringComparison.OrdinalIgnoreCase) == 0);
            WriteDatabaseDataRevisionDirect(part.DataLinksManager.GetPnPDatabase(), dataset?.ModifiedAt?.Ticks ?? 0L);
        }

        /// <summary>The head version of a document written to a local path (its folder made when missing).</summary>
        private Task DownloadDocVersion(DocFile file, string localpath, CancellationToken ct)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(localpath));
            return DownloadDocVersion(file, null, localpath, ct);
        }

        /// <summary>
        /// Stores a local file in a folder of the cloud project under a name: a new file entry (a new version of the
        /// one the folder holds) with the file's content, kept by the collaboration service as a document at its path
        /// below the project folder (the folder too, where it keeps none), as the project's own files and the ortho
        /// views' query files are kept.
        /// </summary>
        public async Task<DocFile> AddFile(DocFolder folder, string docname, string docpath, string comments, CancellationToken ct)
        {
            CheckLogin();
            CloudDocProject cloudprj = GetDocProject((PlantProject)null, ct) as CloudDocProject ?? throw new DocumentServiceException(ErrorCode.ProjectNotFound);
            string folderPath = folder?.Path ?? string.Empty;
            CloudDocFolder parent = (folderPath.Length == 0 ? null : GetDocFolder(folderPath, ct) ?? await CreateFolderPath(folderPath, ct).ConfigureAwait(false)) as CloudDocFolder;
            string parentUrn = parent?.ItemInfo.A360Link ?? cloudprj.ProjectFolderUrn;
            string path = Path.Combine(folderPath, docname);
            CloudDocFile existing = GetDocFile(path, ct) as CloudDocFile;
            ProjectFile entry = new ProjectFile { FileName = docname, FileUrn = existing?.ItemInfo.A360Link, ParentFolderUrn = parentUrn, FileSize = new FileInfo(docpath).Length, FileHidden = true };
            if (existing != null)
                s_fileProjects[existing.ItemInfo.A360Link] = new[] { cloudprj.DocProjectId, cloudprj.ProjectId };
            List<ProjectFileDetail> made = existing == null
                ? await CreateEntriesForNewFiles(cloudprj, new List<ProjectFile> { entry }, null, ct).ConfigureAwait(false)
                : await CreateEntriesForExistingFiles(cloudprj, new List<ProjectFile> { entry }, null, ct).ConfigureAwait(false);
            ProjectFileDetail detail = made?.FirstOrDefault() ?? throw new DocumentServiceException(ErrorCode.ERROR_PROJECT_CHECKIN_FAILED, new Exception(path));
            detail.VersionComment = comments;
            detail = await UploadAndNotifyFile(docpath, detail, true, true, ct).ConfigureAwait(false) ?? detail;

            SyncMetadataV2 syncinfo = new SyncMetadataV2 { ProjectId = ProjectId, ClientId = WorkspaceId.ToString(), BackupId = BackupId };
            if (parent != null && ItemsCache.GetFolderByPath(folderPath, ct) == null)
                syncinfo.Items.Add(new SyncItemInfoV2 { FullName = folderPath, ItemType = FOLDERITEM, OpType = OP_ADD, ModifiedAt = DateTime.UtcNow, ItemUrn = parentUrn, Sequence = -1 });
            syncinfo.Items.Add(new SyncItemInfoV2
            {
                CloudId = existing?.ItemInfo.Id,
                FullName = path,
                ItemType = FILEITEM,
                OpType = existing == null ? OP_ADD : OP_CHECKIN,
                ModifiedAt = File.GetLastWriteTimeUtc(docpath),
                Comments = comments,
                Sequence = existing?.ItemInfo.Sequence ?? -1L,
                StorageUrn = detail.FileStorageObject,
                ItemUrn = detail.FileUrn,
                VersionUrn = detail.VersionUrn,
                ParentFolderUrn = parentUrn
            });
            CheckInProjectItemsV2Response response = (CheckInProjectItemsV2Response)await P360Service.CheckInProjectItemsV2(Region, SessionId, syncinfo, ct).ConfigureAwait(false);
            await ItemsCache.Update(syncinfo.Items, response.ProjectItemsInfo).ConfigureAwait(false);
            return MakeCloudDocFile(response.ProjectItemsInfo.Last());
        }

        /// <summary>
        /// Stores the project's own files on the cloud, where DownloadProject fetches them: what the project's folder
        /// holds besides the parts' items (Project.xml, each part's settings and database, the files they name), but
        /// the settings of this copy's own document server.
        /// </summary>
        private async Task StoreProjectFiles(PlantProject project, CancellationToken ct)
        {
            HashSet<string> items = new HashSet<string>(project.ProjectParts.SelectMany(p => p.ProjectFiles).Select(f => Path.GetFullPath(LocalResolvedFilePath(f))), StringComparer.OrdinalIgnoreCase);
            foreach (string file in Directory.GetFiles(project.ProjectFolderPath, "*", SearchOption.AllDirectories))
            {
                if (!items.Contains(Path.GetFullPath(file)) && Path.GetFileName(file) != PlantProject.DocumentServerFileName)
                    await StoreProjectFile(project, file, ct).ConfigureAwait(false);
            }
        }

        /// <summary>Stores a file of the project's folder at its path below it (nothing for a file outside it).</summary>
        private async Task StoreProjectFile(PlantProject project, string file, CancellationToken ct)
        {
            string root = Path.GetFullPath(project.ProjectFolderPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = string.IsNullOrEmpty(file) ? string.Empty : Path.GetFullPath(file);
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase) || !File.Exists(full))
                return;
            string relative = full.Substring(root.Length);
            DocFolder folder = MakeCloudDocFolder(new ProjectItemInfo { Name = Path.GetDirectoryName(relative), Type = FOLDERITEM });
            await AddFile(folder, Path.GetFileName(relative), full, string.Empty, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// The format version and minor version of the project as the cloud holds it: its Project.xml there, read
        /// (as the vault's).
        /// </summary>
        public Tuple<string, string> GetProjectVersion(PlantProject prj, CancellationToken ct)
        {
            CheckLogin();
            DocFile file = GetDocFile(PlantProject.ProjectFileName, ct) ?? throw new DocumentServiceException(ErrorCode.DocSvcFileNotFound);
            string local = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                Task.Run(() => DownloadDocVersion(file, null, local, ct)).Wait();
                return PlantProject.GetProjectVersion(local);
            }
            finally
            {
                File.Delete(local);
            }
        }

        /// <summary>
        /// The links of the file's head version (the service keeps no other) to other files of the project, as the
        /// collaboration service keeps them: its dependencies (XREF and the other kinds), each paired with the local
        /// project file the other side's cloud id is the row of (none when this copy holds no such file).
        /// </summary>
        public async Task<ProjectFileAssociation[]> GetAssociations(PnPProjectFile item, DocVersion ver, CancellationToken ct)
        {
            CheckLogin();
            if (!(GetDocFile(item, ct) is CloudDocFile doc))
                return new ProjectFileAssociation[0];
            IList<ProjectItemDependencyInfo> dependencies = await P360Service.GetProjectItemDependency(Region, SessionId, doc.ItemInfo.Id, false, ct).ConfigureAwait(false);
            List<PnPProjectFile> files = item.OwnerProject.OwnerPlantProject.ProjectParts.SelectMany(p => p.ProjectFiles).ToList();
            return dependencies.Select(dependency =>
            {
                PnPProjectFile other = files.FirstOrDefault(f => string.Equals(GetProjectItemProperty(f, CloudMasterId, null)?.ToString(), dependency.DependsOn, StringComparison.OrdinalIgnoreCase));
                ProjectItemInfo pinfo = ItemsCache.GetFileById(dependency.DependsOn, ct);
                return new ProjectFileAssociation(item.OwnerProject.PartName, item.Guid, doc, doc.Version, other?.OwnerProject.PartName, other?.Guid,
                    pinfo == null ? null : MakeCloudDocFile(pinfo), pinfo == null ? null : new CloudDocVersion(pinfo), dependency.DependencyType);
            }).ToArray();
        }

        /// <summary>
        /// Keeps the links on the service as the file's dependencies, in place of those it had: each link's other side
        /// (the project file it names, else its document) by cloud id. With no link to keep nothing is done, as the
        /// vault's: the file keeps its links.
        /// </summary>
        public async Task SetAssociations(PnPProjectFile item, ProjectFileAssociation[] assocs, string comments, CancellationToken ct)
        {
            CheckLogin();
            CloudDocFile doc = GetDocFile(item, ct) as CloudDocFile ?? throw new DocumentServiceException(ErrorCode.DocSvcFileNotFound);
            PlantProject plant = item.OwnerProject.OwnerPlantProject;
            PnPProjectFile Find(string part, string guid) => string.IsNullOrEmpty(part) || !plant.ProjectParts.Contains(part) ? null : plant.ProjectParts[part].GetProjectItem(guid) as PnPProjectFile;
            List<ProjectItemDependencyInfo> dependencies = new List<ProjectItemDependencyInfo>();
            foreach (ProjectFileAssociation assoc in assocs)
            {
                bool first = string.Equals(assoc.ItemGuid1, item.Guid, StringComparison.OrdinalIgnoreCase);
                PnPProjectFile other = assoc.File ?? (first ? Find(assoc.ProjectPartName2, assoc.ItemGuid2) : Find(assoc.ProjectPartName1, assoc.ItemGuid1));
                string otherId = other == null ? ((first ? assoc.Doc2 : assoc.Doc1) as CloudDocItem)?.ItemInfo.Id : GetProjectItemProperty(other, CloudMasterId, null)?.ToString();
                if (!string.IsNullOrEmpty(otherId) && !string.Equals(otherId, doc.ItemInfo.Id, StringComparison.OrdinalIgnoreCase))
                    dependencies.Add(new ProjectItemDependencyInfo { ItemId = doc.ItemInfo.Id, DependsOn = otherId, DependencyType = assoc.AssocType });
            }
            if (dependencies.Count == 0)
                return;
            await P360Service.DeleteProjectItemDependency(Region, SessionId, doc.ItemInfo.Id, ct).ConfigureAwait(false);
            await P360Service.AddProjectItemDependency(Region, SessionId, doc.ItemInfo.Id, dependencies, ct).ConfigureAwait(false);
        }
        #endregion

        #region not worked out (no job here reaches them; their calls do not tell what they do on the cloud)
        public Task CheckInProject(PlantProject prj, string comments, MetadataSyncHandler handler, CancellationToken ct) => throw NotImplemented();

        public Task<DocProject> CheckOutProject(PlantProject prj, CancellationToken ct) => throw NotImplemented();

        public Task UndoCheckOutProject(PlantProject prj, MetadataSyncHandler handler, bool bAdmin, CancellationToken ct) => throw NotImplemented();

        public bool ProjectCheckedOutByMe(PlantProject prj, CancellationToken ct) => throw NotImplemented();

        public CheckOutByStatus ProjectCheckedOutByType(PlantProject prj, CancellationToken ct) => throw NotImplemented();

        public Task DownloadProjectMetadata(PlantProject prj, MetadataSyncHandler handler, CancellationToken ct) => throw NotImplemented();

        public Task SubmitProjectMetadata(PlantProject prj, string comment, MetadataSyncHandler handler) => throw NotImplemented();

        public void UpdateProjectFiles(PlantProject prj, ChangedFiles files, string comments, MetadataSyncHandler handler) => throw NotImplemented();

        public Task ReconcileProjectDatabase(PlantProject prj, CancellationToken ct) => throw NotImplemented();

        public Task<ProjectFileAssociation[]> GetAssociations(DocFile file, string partname, string guid, DocVersion ver, CancellationToken ct) => throw NotImplemented();

        public Task RenameProjectItem(PnPProjectItem item, string name, bool bRenameFolderOnDisk, CancellationToken ct) => throw NotImplemented();

        public Task UpdateProjectItemParent(PnPProjectItem item, PnPProjectFolder newparent, bool bMoveFolderOnDisk, CancellationToken ct) => throw NotImplemented();

        public Task AddNonProjectFile(DocFolder folder, string filename, string comments, CancellationToken ct) => throw NotImplemented();

        public Task RemoveFile(DocFolder folder, DocFile file, CancellationToken ct) => throw NotImplemented();

        public DocFolder CreateProjectFolder(string projectName) => throw NotImplemented();

        public string DownloadIsoStyles(DocProject docprj, string localpath) => throw NotImplemented();

        public string GetProjectStyleFolderURN(string style, CancellationToken ct) => throw NotImplemented();

        public string GetProjectFolderUrl(DocFolder folder, PlantProject prj, CancellationToken ct) => throw NotImplemented();

        public Task<object> GetParameter(string parname, CancellationToken ct) => throw NotImplemented();

        public bool IsValidDocFolderForPlantProjects(string folder) => throw NotImplemented();

        public void LocalProjectModified(PlantProject prj, CancellationToken ct) => throw NotImplemented();

        public void ManageProject(PlantProject prj) => throw NotImplemented();

        public DocFile SelectDocFile(string caption, List<Tuple<string, string>> filters) => throw NotImplemented();

        /// <summary>The service's settings (its project, this copy's workspace id ...), as the factory's Load reads them back (Deserialize).</summary>
        public void Serialize(string fname)
        {
            using (StreamWriter writer = File.CreateText(fname))
                s_serializer.Serialize(writer, this);
        }

        internal static CloudDocumentService Deserialize(string fname)
        {
            using (StreamReader reader = File.OpenText(fname))
                return (CloudDocumentService)s_serializer.Deserialize(reader);
        }

        public Task Upgrade(PlantProject prj, CancellationToken ct) => throw NotImplemented();
        #endregion
    }

    /// <summary>What the service's audit of a part found.</summary>
    public class AuditResult
    {
        public List<AuditError> Errors { get; } = new List<AuditError>();
    }

    /// <summary>One finding of an audit: an entry of a class (File, Tag, P3dLineGroup ...) named PartName.</summary>
    public class AuditError
    {
        public enum ErrorType { Added, Removed }

        public enum ErrorAction { Report, Fixed, Fail }

        public string ClassName { get; set; }

        public string PartName { get; set; }

        public ErrorType Type { get; set; }

        public ErrorAction Action { get; set; }
    }
}

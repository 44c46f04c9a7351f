using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Plant.Common.Entities;
using Autodesk.Plant.Projects.Client;
using Autodesk.ProcessPower.DataObjects;
using System.IO.Compression;
using System.Net;
using System.Threading;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.P360.Data;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.CloudService
{
    /// <summary>
    /// The members of the cloud document service that its other files use and the first commit lacks: the service's
    /// identity on the cloud (region, session, project), its progress events and the drawing table's column names.
    /// </summary>
    public partial class CloudDocumentService
    {
        // The project's drawing table and the columns the cloud service reads and adds to it.
        internal const string PnPDrawings = DataLinksManager.DrawingsTable;
        internal const string DwgName = DataLinksManager.DrawingNameColumn;
        internal const string PnPType = Project.DWGENTRYTYPE;
        internal const string PnPRelativePath = Project.DWGRELATIVEPATHCOLUMN;
        internal const string PnPParentGuid = Project.DWGPARENTGUIDPROP;
        internal const string CloudMasterId = "CloudMasterId";
        internal const string CloudSequenceId = "CloudSequenceId";
        internal const string CloudCheckedOut = "CloudCheckedOut";

        private static string s_channelName;

        public event NotifyDocumentActivityProgressEventHandler DocProgressEventHandler;

        public event UnableToSignInEventHandler UnableToSignIn;

        public event FileTransferEventHandler FileTransferHandler;

        public string Name => "Cloud";

        /// <summary>The service's region, session and host project.</summary>
        public string Region { get; set; }

        public string SessionId { get; set; }

        public string ProjectId { get; set; }

        public string A360BimProjectType { get; set; }

        /// <summary>
        /// This workspace (local copy) of the project: the client id the service keeps its check-outs under, kept with the
        /// copy's settings (Serialize) and read back with them.
        /// </summary>
        public Guid WorkspaceId { get; set; } = Guid.NewGuid();

        /// <summary>The backup the local copy was made from, if any.</summary>
        public string BackupId { get; set; }

        /// <summary>The document server the project manager sees this service through.</summary>
        [System.Xml.Serialization.XmlIgnore]
        public DocumentServer CurrentDocumentServer { get; set; }

        /// <summary>The realtime channel the services publish this client's job results on.</summary>
        public static string GetChannelName()
        {
            return s_channelName;
        }

        /// <summary>Starts a new realtime channel for this client.</summary>
        public void SetChannelName()
        {
            s_channelName = "plant-" + Guid.NewGuid().ToString("N");
        }

        internal void NotifyDocOperationProgessCustom(string message)
        {
            DocProgressEventHandler?.Invoke(this, new NotifyDocumentActivityProgressEventArgs(DocumentActivityType.Custom, message));
        }

        private static DocumentServiceException NotImplemented()
        {
            return new DocumentServiceException(ErrorCode.NotImplemented);
        }
    

        private CloudItemsCache m_itemsCache;

        /// <summary>
        /// The cloud project's folders and files as the service last listed them; listed when first asked for (a
        /// project's server read back from its settings lists its project at its first lookup, signed in).
        /// </summary>
        internal CloudItemsCache ItemsCache
        {
            get
            {
                if (m_itemsCache == null)
                {
                    m_itemsCache = new CloudItemsCache(this);
                    if (SignedIn && !string.IsNullOrEmpty(ProjectId))
                        Task.Run(() => m_itemsCache.ForceBuildAsync()).Wait();
                }
                return m_itemsCache;
            }
        }

        /// <summary>Signed in while the sign-in service hands out an access token.</summary>
        public bool SignedIn => !string.IsNullOrEmpty(Autodesk.WebServicesMgd.WebServicesManager.Instance.GetOAuth2AccessToken(false));

        /// <summary>
        /// Every cloud operation needs a signed-in user; the process's first one (a project's server read back from its
        /// settings is not signed in through SignIn) listens on the realtime channel the service answers its jobs on.
        /// </summary>
        private void CheckLogin()
        {
            if (!SignedIn)
                throw new DocumentServiceException(ErrorCode.NotSignedIn);
            if (string.IsNullOrEmpty(GetChannelName()))
                Task.Run(() => SubscribePubnub()).Wait();
        }

        /// <summary>An item was added to the server once its row holds the cloud item's id.</summary>
        public bool WasAddedToServer(PnPProjectItem item)
        {
            object id = GetProjectItemProperty(item, CloudMasterId, null);
            return id is Guid guid ? guid != Guid.Empty : !string.IsNullOrEmpty(id as string);
        }

        public bool IsUnderDocumentControl(PnPProjectFile file)
        {
            return WasAddedToServer(file);
        }

        /// <summary>Checked out through this workspace: its row names who holds it.</summary>
        public bool CheckedOutByMe(PnPProjectFile file)
        {
            return file != null && !string.IsNullOrEmpty(GetStringProjectItemProperty(file, CloudCheckedOut, null));
        }

        /// <summary>The service holds the item checked out to this workspace.</summary>
        internal bool CheckedOutByMe(ProjectItemInfo pinfo)
        {
            return Guid.TryParse(pinfo.CheckedOutClient, out Guid clientId) && clientId == WorkspaceId;
        }

        /// <summary>The item's path below the project folder: a file's relative name, a folder's relative path.</summary>
        internal string GetItemRelativePath(PnPProjectItem item)
        {
            if (item is PnPProjectFile file)
                return file.RelativeFileName;
            if (item is PnPProjectFolder folder)
                return folder.RelativeFolderPath;
            return item.Name;
        }

        internal string GetItemParentRelativePath(PnPProjectItem item)
        {
            return Path.GetDirectoryName(GetItemRelativePath(item)) ?? string.Empty;
        }

        internal string LocalResolvedFilePath(PnPProjectFile file)
        {
            return file.OwnerProject.GetLocalResolvedFilePath(file);
        }

        internal string LocalResolvedFolderPath(PnPProjectFolder folder)
        {
            return Path.Combine(folder.OwnerProject.OwnerPlantProject.ProjectFolderPath, folder.RelativeFolderPath ?? string.Empty);
        }

        internal string LocalResolvedItemPath(PnPProjectItem item)
        {
            return item is PnPProjectFolder folder ? LocalResolvedFolderPath(folder) : LocalResolvedFilePath((PnPProjectFile)item);
        }

        /// <summary>When the local file or folder was last written (UTC).</summary>
        internal DateTime GetItemLastWriteTimeUTC(PnPProjectItem item)
        {
            string path = LocalResolvedItemPath(item);
            return item is PnPProjectFolder ? Directory.GetLastWriteTimeUtc(path) : File.GetLastWriteTimeUtc(path);
        }

        internal static void SetFileReadOnly(string path, bool bReadOnly)
        {
            if (!File.Exists(path))
                return;
            FileAttributes attributes = File.GetAttributes(path);
            File.SetAttributes(path, bReadOnly ? attributes | FileAttributes.ReadOnly : attributes & ~FileAttributes.ReadOnly);
        }

        /// <summary>Deletes a file even when it is read-only.</summary>
        internal static void DeleteFileForced(string path)
        {
            if (!File.Exists(path))
                return;
            SetFileReadOnly(path, false);
            File.Delete(path);
        }

        /// <summary>Writes the archive's entry to a file (replacing it).</summary>
        internal static void ExtractFromArchive(string archive, string destination, string entryName)
        {
            using (ZipArchive zip = ZipFile.OpenRead(archive))
            {
                ZipArchiveEntry entry = zip.GetEntry(entryName) ?? throw new DocumentServiceException(ErrorCode.DownloadFailed, new FileNotFoundException(entryName, archive));
                DeleteFileForced(destination);
                entry.ExtractToFile(destination);
            }
        }

        /// <summary>The HTTP status of a failed service call and the body the service sent with it.</summary>
        internal static HttpStatusCode ParseResponseException(Exception ex, out string json)
        {
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                if (e is Autodesk.Http.Fluent.Implementation.FluentRestException fre)
                {
                    json = fre.ErrorSummary ?? fre.Message;
                    return fre.StatusCode;
                }
                if (e is Web.P360WebResponseException pre && pre.Response != null)
                {
                    json = pre.Response.Content?.ReadAsStringAsync().Result;
                    return pre.Response.StatusCode;
                }
            }
            json = ex.Message;
            return HttpStatusCode.InternalServerError;
        }

        /// <summary>
        /// A failed operation reaches the caller as a document service error: cancellations and document service
        /// errors as they are, anything else under the given code.
        /// </summary>
        private void HandleError(Exception ex, ErrorCode code = ErrorCode.UnknownError)
        {
            if (ex is AggregateException ae && ae.InnerExceptions.Count == 1)
                ex = ae.InnerExceptions[0];
            if (ex is OperationCanceledException || ex is DocumentServiceException)
                throw ex;
            throw new DocumentServiceException(code, ex);
        }

        internal DocFile GetDocFile(string relativePath, CancellationToken ct)
        {
            ProjectItemInfo pinfo = ItemsCache.GetFileByPath(relativePath, ct);
            return pinfo == null ? null : MakeCloudDocFile(pinfo);
        }

        public DocFile GetDocFile(PnPProjectFile file, CancellationToken ct = default(CancellationToken))
        {
            return GetDocFile(file.RelativeFileName, ct);
        }

        internal DocFolder GetDocFolder(string relativePath, CancellationToken ct)
        {
            ProjectItemInfo pinfo = ItemsCache.GetFolderByPath(relativePath, ct);
            return pinfo == null ? null : MakeCloudDocFolder(pinfo);
        }

        internal DocFolder GetDocFolder(PnPProjectFolder folder, CancellationToken ct)
        {
            return GetDocFolder(folder.RelativeFolderPath, ct);
        }

        internal DocFile FindDocFileByFileUrn(string urn)
        {
            ProjectItemInfo pinfo = ItemsCache.FindFileByFileUrn(urn);
            return pinfo == null ? null : MakeCloudDocFile(pinfo);
        }

        /// <summary>The file with this cloud id, or null; with bRefresh the list is fetched from the service first.</summary>
        internal DocFile TryGetDocFileById(string id, bool bRefresh)
        {
            if (bRefresh)
                ItemsCache.ForceBuildAsync().Wait();
            ProjectItemInfo pinfo = ItemsCache.GetFileById(id);
            return pinfo == null ? null : MakeCloudDocFile(pinfo);
        }

        /// <summary>The plant project as the service keeps it (null when it is not shared).</summary>
        public DocProject GetDocProject(PlantProject project, CancellationToken ct = default(CancellationToken))
        {
            ProjectInfo info = ItemsCache.GetProjectInfo(false, ct);
            return info == null ? null : new CloudDocProject(info);
        }
    

        /// <summary>The part's tables that are synced as files (drawings, autogen properties) keep tombstones of their deleted rows.</summary>
        private void EnlistTablesToTombstoneManagement(Project prj)
        {
            EnlistTablesToTombstoneManagement(prj.DataLinksManager.GetPnPDatabase(), prj.TablesForSyncFile);
        }
    

        private readonly PermissionCache m_permissions = new PermissionCache();
        private readonly CancellationTokenSource m_uploadCancel = new CancellationTokenSource();

        // The permissions an operation needs on the folders of its items (the project folder for items at its root).
        private const string ViewPermission = "view";
        private const string EditPermission = "edit";
        private const string CreatePermission = "create";

        /// <summary>The signed-in user may at least read the cloud project's folder.</summary>
        private void ThrowIfNoPermissions()
        {
            CloudDocProject cloudprj = new CloudDocProject(ItemsCache.GetProjectInfo(false));
            ThrowIfNoFolderPermissions(cloudprj.ProjectId, new[] { cloudprj.ProjectFolderUrn }, new List<string> { ViewPermission }, default(CancellationToken)).Wait();
        }

        /// <summary>The user may do the operation in the folders of the items and in the given folders.</summary>
        private Task ThrowIfNoOperationPermissions(OperationType op, string hostProjectId, List<PnPProjectItem> items, List<DocFolder> folders, CancellationToken ct)
        {
            string projectFolderUrn = ItemsCache.GetProjectInfo(false, ct).ProjectFolderUrn;
            IEnumerable<string> urns = (items ?? new List<PnPProjectItem>())
                .Select(item => (GetProjectItemDocFolder(item, ct) as CloudDocFolder)?.ItemInfo.A360Link ?? projectFolderUrn)
                .Concat((folders ?? new List<DocFolder>()).Select(folder => (folder as CloudDocFolder)?.ItemInfo.A360Link ?? projectFolderUrn));
            string permission = op == OperationType.AddFile || op == OperationType.AddFolder ? CreatePermission : EditPermission;
            return ThrowIfNoFolderPermissions(hostProjectId, urns.Distinct().ToArray(), new List<string> { permission }, ct);
        }

        private async Task ThrowIfNoFolderPermissions(string hostProjectId, string[] folderUrns, List<string> permissions, CancellationToken ct)
        {
            string[] unknown = folderUrns.Where(urn => !m_permissions.FindInCache(hostProjectId, urn, urn, permissions)).ToArray();
            if (unknown.Length == 0)
                return;
            CheckPermissionsResponse response = await Web.ProjectsService.Instance.GetProjectsClient(Region, SessionId).CheckPermissions(new CheckPermissionsRequest
            {
                HostProjectId = hostProjectId,
                FolderUrns = new HashSet<string>(unknown),
                RequiredPermissions = permissions
            }, ct).ConfigureAwait(false);
            foreach (string urn in unknown)
            {
                FolderPermissionStatus status = response.FolderPermissions.FirstOrDefault(f => f.FolderUrn == urn);
                if (status == null || status.Status != "Granted")
                    throw new DocumentServiceException(ErrorCode.PermissionInsufficient, new Exception(urn + ": " + (status?.Status ?? "no answer")));
                m_permissions.UpdateCache(hostProjectId, urn, urn, permissions);
            }
        }

        /// <summary>A file went up: its name is reported as upload progress.</summary>
        private void ReportProgress(string fileName)
        {
            DocProgressEventHandler?.Invoke(this, new NotifyDocumentActivityProgressEventArgs(DocumentActivityType.DocumentUpload, fileName));
        }

        /// <summary>An item could not be made locally; the others go on, the failure is reported.</summary>
        private void OnDocOperationException(ProjectItemInfo pinfo, DocumentServiceException ex)
        {
            NotifyDocOperationProgessCustom(pinfo.Name + ": " + ex.Message);
        }

        /// <summary>A cancellation source for one upload worker; linked ones are cancelled too when the service's uploads are.</summary>
        private CancellationTokenSource CreateCancellationTokenSourceForUpload(bool bLinked)
        {
            return bLinked ? CancellationTokenSource.CreateLinkedTokenSource(m_uploadCancel.Token) : new CancellationTokenSource();
        }

        /// <summary>Keeps a copy of a downloaded package in the temp folder under the given name, for looking into afterwards.</summary>
        private static void RetainPackageFile(string path, string name)
        {
            File.Copy(path, Path.Combine(g_tmpfolder ?? Path.GetTempPath(), name), true);
        }

        /// <summary>A part of the given kind over the downloaded master database, for merging from it.</summary>
        private Project GetMasterProjectPartProxy(string partName, string masterdbname)
        {
            PnPProjectPartFactory factory = Autodesk.ProcessPower.PlantInstance.PnPProjectPartFactoryRegistry.GetFactory(partName) ?? throw new DocumentServiceException(ErrorCode.ProjectNotFound);
            Project proxy = factory.CreateInstance();
            proxy.InitializeWithDataLinksManager(new DataLinksManager(PnPDatabase.Open(masterdbname)));
            return proxy;
        }

        /// <summary>When the failure came from the file being checked out by someone, says so under the given code.</summary>
        private async Task CheckAndThrowFileLockedError(Exception ex, ErrorCode code, string plantId, string hostProjectId, string fileUrn, IPlantProjectsClient client)
        {
            ProjectFileDetail file;
            try
            {
                file = await client.GetFile(plantId, hostProjectId, fileUrn).ConfigureAwait(false);
            }
            catch
            {
                return;
            }
            if (file != null && !string.IsNullOrEmpty(file.CheckOutUser))
                throw new DocumentServiceException(code, new Exception(string.Format(LocalResources.IDS_ERR_FILE_LOCKED_BY, file.FileName, file.CheckOutUser), ex));
        }

        internal partial class TooManyRequestHandler
        {
            /// <summary>A handler for one operation (at most 100 waits).</summary>
            internal static TooManyRequestHandler Instance => new TooManyRequestHandler(0);

            /// <summary>Runs the call, again after each wait this handler allows for a too-many-requests answer.</summary>
            internal async Task<T> CheckTooManyRequests<T>(Func<Task<T>> call, CancellationToken ct)
            {
                while (true)
                {
                    ct.ThrowIfCancellationRequested();
                    try
                    {
                        return await call().ConfigureAwait(false);
                    }
                    catch (Exception ex) when (Handle(ex))
                    {
                    }
                }
            }
        }
    

        /// <summary>
        /// Drops the references that close a cycle (a drawing referring, through others, back to itself), so that no
        /// drawing waits for the version of one that waits for it. The references are walked depth first from each
        /// drawing in turn; a reference to a drawing still on the walk's path is the one dropped.
        /// </summary>
        internal static void BreakCircularXrefs(Dictionary<string, List<string>> xrefs)
        {
            HashSet<string> done = new HashSet<string>();
            HashSet<string> onPath = new HashSet<string>();

            void Visit(string file)
            {
                if (!done.Add(file))
                    return;
                onPath.Add(file);
                if (xrefs.TryGetValue(file, out List<string> targets))
                {
                    foreach (string target in targets.ToList())
                    {
                        if (onPath.Contains(target))
                            targets.Remove(target);
                        else
                            Visit(target);
                    }
                }
                onPath.Remove(file);
            }

            foreach (string file in xrefs.Keys.ToList())
                Visit(file);
        }
    }
}

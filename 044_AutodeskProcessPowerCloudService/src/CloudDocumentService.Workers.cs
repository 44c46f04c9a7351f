using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Plant.Common.Entities;
using Autodesk.Plant.Projects.Client;
using Autodesk.ProcessPower.CloudService.Web;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P360.Data;
using Autodesk.ProcessPower.ProjectManager;
using Newtonsoft.Json;
using DownloadFileRequest = Autodesk.Plant.Common.Entities.DownloadFileRequest;

namespace Autodesk.ProcessPower.CloudService
{
    /// <summary>The hub project a plant project lives in, as the upload workers need it.</summary>
    public class CloudDocA360Project : DocA360Project
    {
        internal CloudDocA360Project(ProjectInfo info)
        {
            Id = info.A360_Link?.Link;
            Name = info.Name;
            HubId = info.ProjectHubId;
            ProjectType = info.BimProjectType;
        }

        public string Id { get; }

        public string Name { get; }

        public string HubId { get; }

        public string ProjectType { get; }

        /// <summary>The storage scopes uploads into the project ask for; the projects service names none.</summary>
        public string Scopes { get; set; }

        /// <summary>The urn of the project's root folder ("Project Files"), where a plant project is shared by default.</summary>
        public string RootFolderUrn { get; set; }
    }

    /// <summary>File entries made on the projects service, one request each.</summary>
    internal static class Utils
    {
        /// <summary>
        /// Makes a new hidden version of an existing file (a check-in that bumps its version) and returns the file
        /// as the service answers it; exception holds the failure when there is no answer.
        /// </summary>
        internal static Task<ProjectFile> CreateFileInfoRetry(IPlantProjectsClient client, ProjectFile file, out Exception exception, CancellationToken ct)
        {
            exception = null;
            try
            {
                return CheckInNewVersion(client, file, ct);
            }
            catch (Exception ex)
            {
                exception = ex;
                return Task.FromResult<ProjectFile>(null);
            }
        }

        private static async Task<ProjectFile> CheckInNewVersion(IPlantProjectsClient client, ProjectFile file, CancellationToken ct)
        {
            string[] ids = file.FileUrn == null ? null : CloudDocumentService.s_fileProjects.TryGetValue(file.FileUrn, out string[] p) ? p : null;
            CheckInProjectItemsRequest request = new CheckInProjectItemsRequest
            {
                PlantProjectId = ids?[0],
                HostProjectId = ids?[1],
                Files = new List<ProjectFile> { new ProjectFile { FileName = file.FileName, FileUrn = file.FileUrn, ParentFolderUrn = file.ParentFolderUrn, FileSize = file.FileSize, FileHidden = true, BumpVersion = true } }
            };
            string jobid = await client.CheckInProjectItems(request, null, ct).ConfigureAwait(false);
            var job = await CloudDocumentService.WaitJobRequestComplete(jobid).ConfigureAwait(false);
            ProjectFileDetail detail = JsonConvert.DeserializeObject<CheckInProjectItemsResponse>(job.Data).Files[0];
            return new ProjectFile { FileName = detail.FileName, FileUrn = detail.FileUrn, VersionUrn = detail.VersionUrn, FileStorageObject = detail.FileStorageObject, FileSize = detail.FileSize, ParentFolderUrn = detail.ParentFolderUrn, FileHidden = detail.FileHidden };
        }
    }

    public partial class CloudDocumentService
    {
        /// <summary>The plant and host project of each file urn this service made or listed (CreateFileInfoRetry's requests name them).</summary>
        internal static readonly ConcurrentDictionary<string, string[]> s_fileProjects = new ConcurrentDictionary<string, string[]>();

        // The state MoveFileAsync works on: the cloud project, its recycle bin folder and the files that could not go there.
        private CloudDocProject cloudprj => GetDocProject((PlantProject)null) as CloudDocProject;
        private CloudDocFolder recycleFolder;
        private readonly ConcurrentBag<CloudDocItem> failedToMoveFiles = new ConcurrentBag<CloudDocItem>();
        // MoveFileAsync asks the service itself, under this name, whether a failed move came from a locked file.
        private CloudDocumentService vh => this;

        private IPlantProjectsClient ProjectsClient => ProjectsService.Instance.GetProjectsClient(Region, SessionId);

        /// <summary>Makes the recycle bin's folder (a local project folder) known to the service: the cache is read anew.</summary>
        private void DbSyncCloudFolders(int folderId)
        {
            ItemsCache.ForceBuildAsync().Wait();
            if (recycleFolder?.PFolder != null && recycleFolder.PFolder.Id == folderId)
            {
                ProjectItemInfo pinfo = ItemsCache.GetFolderByPath(recycleFolder.PFolder.RelativeFolderPath);
                if (pinfo != null)
                    recycleFolder = new CloudDocFolder(pinfo) { PFolder = recycleFolder.PFolder };
            }
        }

        /// <summary>The local row of a cloud item: the drawings row that holds its cloud id (0 when none does).</summary>
        internal int LocalRowId(Project prj, ProjectItemInfo info)
        {
            PnPDatabase db = prj.DataLinksManager.GetPnPDatabase();
            if (!db.Tables[PnPDrawings].AllColumns.Contains(CloudMasterId))
                return 0;
            PnPRow row = db.Tables[PnPDrawings].Select().FirstOrDefault(r => !r.IsNull(CloudMasterId) && string.Equals(r[CloudMasterId].ToString(), info.Id, StringComparison.OrdinalIgnoreCase));
            if (row == null)
                row = db.Tables[PnPDrawings].Select().FirstOrDefault(r => string.Equals(r[PnPRelativePath] as string, info.Name, StringComparison.OrdinalIgnoreCase));
            return row?.RowId ?? 0;
        }

        /// <summary>After a check-in the row takes the item's cloud id, version and holder, committed.</summary>
        internal void UpdateProjectItem(PnPProjectItem item, ProjectItemInfo pinfo, bool bUpdateVersion, bool bCommit = true)
        {
            UpdateProjectItem(item, pinfo, bCommit);
        }

        /// <summary>
        /// Makes the item's local copy: a folder is made; a file is downloaded from storage when bCreateFiles (over
        /// a local copy only when bOverwrite) and left writable only when bLocalWritable. A failure is reported as a
        /// document service error for the item.
        /// </summary>
        internal async Task CreateLocalItemFromItemInfoAsync(CloudDocProject cloudprj, string root, ProjectItemInfo pinfo, bool bCreateFiles, bool bOverwrite, bool bLocalWritable, CancellationToken ct)
        {
            string path = Path.Combine(root, pinfo.Name.Replace('\\', Path.DirectorySeparatorChar));
            try
            {
                if (string.Compare(pinfo.Type, FOLDERITEM, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    Directory.CreateDirectory(path);
                    return;
                }
                if (!bCreateFiles || string.IsNullOrEmpty(pinfo.A360Id) || (File.Exists(path) && !bOverwrite))
                {
                    SetFileReadOnly(path, !bLocalWritable);
                    return;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                Tuple<string, string> storage = ProjectServiceHelpers.SplitStorageUrn(pinfo.A360Id);
                string tmp = path + ".download";
                DownloadFileRequest request = new DownloadFileRequest { FileName = tmp, BucketKey = storage.Item1, ObjectKey = storage.Item2 };
                if (!await ProjectsClient.DownloadFile(request, ct).ConfigureAwait(false))
                    throw new DocumentServiceException(ErrorCode.DownloadFailed);
                DeleteFileForced(path);
                File.Move(tmp, path);
                SetFileReadOnly(path, !bLocalWritable);
            }
            catch (DocumentServiceException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new DocumentServiceException(ErrorCode.DownloadFailed, ex);
            }
        }

        /// <summary>The hub project the cloud project lives in.</summary>
        internal Task<CloudDocA360Project> GetA360Project()
        {
            return Task.FromResult(new CloudDocA360Project(ItemsCache.GetProjectInfo(false)));
        }

        /// <summary>
        /// An upload worker: takes files from the queue and puts each into its storage object, handing it on
        /// (uploaded) once stored. A too-many-requests answer puts the file back; another failure cancels the other
        /// workers (cancel) and ends this one with the error.
        /// </summary>
        internal async Task UploadFile(ConcurrentQueue<Tuple<ProjectFileDetail, string, int>> queue, Func<bool> canUpload,
            Action<Tuple<ProjectFileDetail, string, int>> uploaded, Func<string, bool> skipType, Action cancel, string scopes,
            TooManyRequestHandler handler, CancellationToken ct)
        {
            IPlantProjectsClient client = ProjectsClient;
            while (!ct.IsCancellationRequested && canUpload() && queue.TryDequeue(out Tuple<ProjectFileDetail, string, int> file))
            {
                if (skipType(Path.GetExtension(file.Item2)))
                    continue;
                try
                {
                    Tuple<string, string> storage = ProjectServiceHelpers.SplitStorageUrn(file.Item1.FileStorageObject);
                    PlantUploadFileRequest request = new PlantUploadFileRequest { BucketKey = storage.Item1, ObjectKey = storage.Item2, FileName = file.Item2, Scopes = scopes };
                    if (!await client.UploadFile(request, null, ct).ConfigureAwait(false))
                        throw new DocumentServiceException(ErrorCode.ERROR_PROJECT_CHECKIN_FAILED, new Exception(file.Item2));
                    ReportProgress(Path.GetFileName(file.Item2));
                    uploaded(file);
                }
                catch (Exception ex) when (handler.Handle(ex))
                {
                    queue.Enqueue(file);
                }
                catch
                {
                    cancel();
                    throw;
                }
            }
        }

        /// <summary>
        /// A notify worker: registers each stored file as a new version of its file entry (with the versions of the
        /// drawings it references, once xrefs says they all have one), handing the answer on (notified). A file whose
        /// references are not versioned yet waits in the queue; the worker ends when the queue is empty and uploading
        /// has finished.
        /// </summary>
        internal async Task NotifyFile(ConcurrentQueue<Tuple<ProjectFileDetail, string, int>> queue, string plantProjectId, string hostProjectId,
            Func<bool> uploadingFinished, Action<Tuple<ProjectFileDetail, string, int>> notified,
            Func<string, Tuple<bool, List<string>, List<string>, List<long>>> xrefs, Func<string, bool> skipType, Action cancel,
            bool bOverwriteExisting, bool bCreateMissing, TooManyRequestHandler handler, CancellationToken ct)
        {
            IPlantProjectsClient client = ProjectsClient;
            while (!ct.IsCancellationRequested)
            {
                if (!queue.TryDequeue(out Tuple<ProjectFileDetail, string, int> file))
                {
                    if (uploadingFinished() && queue.IsEmpty)
                        break;
                    await Task.Delay(50, ct).ConfigureAwait(false);
                    continue;
                }
                if (skipType(Path.GetExtension(file.Item2)))
                    continue;
                Tuple<bool, List<string>, List<string>, List<long>> refs = xrefs(file.Item2);
                if (!refs.Item1)
                {
                    queue.Enqueue(file);
                    await Task.Delay(50, ct).ConfigureAwait(false);
                    continue;
                }
                try
                {
                    ProjectFileDetail detail = file.Item1;
                    if (string.IsNullOrEmpty(detail.FileUrn) && !bCreateMissing)
                        throw new DocumentServiceException(ErrorCode.ERROR_PROJECT_CHECKIN_FAILED, new Exception(detail.FileName));
                    CheckInProjectItemsRequest request = new CheckInProjectItemsRequest
                    {
                        PlantProjectId = plantProjectId,
                        HostProjectId = hostProjectId,
                        HonorCheckedOutStatus = !bOverwriteExisting,
                        Files = new List<ProjectFile>
                        {
                            new ProjectFile
                            {
                                FileName = detail.FileName, FileUrn = detail.FileUrn, VersionUrn = detail.VersionUrn,
                                FileStorageObject = detail.FileStorageObject, FileSize = detail.FileSize, FileHidden = false,
                                ParentFolderUrn = detail.ParentFolderUrn, BumpVersion = true, VersionComment = detail.VersionComment,
                                Xrefs = refs.Item2, XrefTypes = refs.Item3
                            }
                        }
                    };
                    string jobid = await client.CheckInProjectItems(request, null, ct).ConfigureAwait(false);
                    var job = await WaitJobRequestComplete(jobid).ConfigureAwait(false);
                    ProjectFileDetail result = JsonConvert.DeserializeObject<CheckInProjectItemsResponse>(job.Data).Files[0];
                    s_fileProjects[result.FileUrn] = new[] { plantProjectId, hostProjectId };
                    notified(new Tuple<ProjectFileDetail, string, int>(result, file.Item2, file.Item3));
                }
                catch (Exception ex) when (handler.Handle(ex))
                {
                    queue.Enqueue(file);
                }
                catch
                {
                    cancel();
                    throw;
                }
            }
        }

        /// <summary>Registers one new (hidden) file entry and returns it; a too-many-requests answer is waited out.</summary>
        private async Task<ProjectFileDetail> _AddNewFile(CloudDocProject cloudprj, ProjectFile file, TooManyRequestHandler handler, CancellationTokenSource cts)
        {
            IPlantProjectsClient client = ProjectsClient;
            AddNewFilesRequest request = new AddNewFilesRequest
            {
                PlantProjectId = cloudprj.DocProjectId,
                HostProjectId = cloudprj.ProjectId,
                Files = new List<ProjectFile> { file }
            };
            string jobid = await handler.CheckTooManyRequests(() => client.AddNewFiles(request, null, cts.Token), cts.Token).ConfigureAwait(false);
            var job = await WaitJobRequestComplete(jobid).ConfigureAwait(false);
            ProjectFileDetail detail = JsonConvert.DeserializeObject<AddNewFilesResponse>(job.Data).Files.FirstOrDefault();
            if (detail != null)
            {
                if (detail.FileSize < 0)
                    detail.FileSize = file.FileSize;
                s_fileProjects[detail.FileUrn] = new[] { cloudprj.DocProjectId, cloudprj.ProjectId };
            }
            return detail;
        }

        /// <summary>The cloud folder at the relative path, the folders the projects service lacks made one level at a time.</summary>
        private async Task<DocFolder> CreateFolderPath(string relativePath, CancellationToken ct)
        {
            CloudDocProject prj = GetDocProject((PlantProject)null, ct) as CloudDocProject;
            string parentUrn = prj.ProjectFolderUrn;
            string path = string.Empty;
            foreach (string name in relativePath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                path = path.Length == 0 ? name : path + "\\" + name;
                ProjectItemInfo pinfo = ItemsCache.GetFolderByPath(path, ct);
                if (pinfo == null)
                {
                    // A folder the projects service holds already (one that only the project's own files lie in) is taken as it is.
                    ProjectTreeDetail content = await ProjectsClient.GetFolderContent(prj.DocProjectId, prj.ProjectId, parentUrn, ct).ConfigureAwait(false);
                    ProjectFolderDetail made = content?.Folders?.Select(f => f.Folder).FirstOrDefault(f => string.Equals(f?.FolderName, name, StringComparison.OrdinalIgnoreCase))
                        ?? (await CreateEntriesForNewFolders(prj, new List<ProjectFolder> { new ProjectFolder { FolderName = name, ParentFolderUrn = parentUrn } }, ct).ConfigureAwait(false))?.FirstOrDefault();
                    if (made == null)
                        return null;
                    await ItemsCache.ForceBuildAsync(ct).ConfigureAwait(false);
                    pinfo = ItemsCache.GetFolderByPath(path, ct) ?? new ProjectItemInfo { Id = made.FolderUrn, Name = path, Type = FOLDERITEM, A360Link = made.FolderUrn, ParentFolderUrn = parentUrn };
                }
                parentUrn = pinfo.A360Link;
            }
            return GetDocFolder(relativePath, ct) ?? (path.Length == 0 ? null : MakeCloudDocFolder(new ProjectItemInfo { Id = parentUrn, Name = path, Type = FOLDERITEM, A360Link = parentUrn }));
        }

        /// <summary>The project's recycle bin: the hidden folder "Recycle Bin" under the project folder, made when missing.</summary>
        internal async Task<DocFolder> GetDocRecycleBin(CancellationToken ct)
        {
            if (!RecycleBinEnabled)
                return null;
            return GetDocFolder(RecycleBinFolderName, ct) ?? await CreateFolderPath(RecycleBinFolderName, ct).ConfigureAwait(false);
        }

        internal async Task<string> GetDocRecycleBinUri(CancellationToken ct)
        {
            CloudDocFolder bin = await GetDocRecycleBin(ct).ConfigureAwait(false) as CloudDocFolder;
            return bin?.ItemInfo.A360Link;
        }

        internal const string RecycleBinFolderName = "Recycle Bin";

        /// <summary>The folder as the projects service holds it now (its urn checked); null when it is gone.</summary>
        private async Task<DocFolder> ValidateFolder(CloudDocFolder folder, CancellationToken ct)
        {
            CloudDocProject prj = GetDocProject((PlantProject)null, ct) as CloudDocProject;
            ProjectFolderDetail detail = await ProjectsClient.GetProjectFolder(prj.ProjectId, folder.ItemInfo.A360Link, null, ct).ConfigureAwait(false);
            return detail == null ? null : folder;
        }
    }
}

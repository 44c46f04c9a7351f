/*
 * Declares the disposable client contract for hub, project, folder and file operations, uploads,
 * downloads, locks, permissions, thumbnails, channels and region mapping. Every method returns a
 * Task. All but GetRootFolderUrn and GetHubProjectTopFolders take a CancellationToken that
 * defaults to a token which never cancels, so callers may omit it. Several file and folder members
 * also take an optional header dictionary that defaults to null. The only settable state the
 * contract exposes is ParallelChunks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Plant.Common.Entities;

namespace Autodesk.Plant.Projects.Client
{
	/// <summary>
	/// Extends IDisposable, so whoever obtains a client, for example from the factory's CreateBare,
	/// owns it and is expected to dispose it.
	/// </summary>
	public interface IPlantProjectsClient : IDisposable
	{
		/// <summary>
		///     How many thread to use during chunk uploading.
		/// </summary>
		int ParallelChunks { get; set; }

		/// <summary>
		/// A progress callback of this shape fits ProgressInfo, which invokes it with the file name
		/// only when a report's position reaches the total length.
		/// </summary>
		Task<bool> UploadFiles(ICollection<PlantUploadFileRequest> requests, Action<string> progressAction, CancellationToken ctx = new CancellationToken());
		
		Task<bool> UploadFile(PlantUploadFileRequest request, Action<string> progressAction, CancellationToken ctx = new CancellationToken());
		
		Task<bool> DownloadFile(DownloadFileRequest request, CancellationToken ctx = new CancellationToken());
		
		Task<bool>    CopyFile(CopyFileRequest request, CancellationToken ctx = new CancellationToken());
		
		Task<IEnumerable<A360HubResponse>>     GetA360Hubs(CancellationToken ctx = new CancellationToken());
		
		Task<A360HubResponse> GetA360Hub(string hubId, CancellationToken ctx = new CancellationToken());
		
		/// <summary>
		/// Returns a plain string, unlike the singular GetA360HubProject, which returns a typed
		/// A360ProjectResponse.
		/// </summary>
		Task<string>         GetA360HubProjects(string hubId, CancellationToken ctx = new CancellationToken());
		
		Task<A360ProjectResponse> GetA360HubProject(string hubId, string projectId, CancellationToken ctx = new CancellationToken());
		
		Task<A360ProjectResponse>   GetHubProject(string hubId, string projectId, CancellationToken ctx = new CancellationToken());
		
		/// <summary>
		/// Paged by pageNumber and pageLimit and scoped to userId; the result pairs a bool with the
		/// page of projects rather than returning the projects alone.
		/// </summary>
		Task<Tuple<bool, IEnumerable<A360ProjectResponse>>> GetHubProjects(string hubId, string userId, int pageNumber, int pageLimit, CancellationToken ctx = new CancellationToken());
		
		/// <summary>
		/// Takes the same host project, folder URN and user strings as IFolderCache.GetOrAddAsync,
		/// so a caching implementation can pass them through unchanged.
		/// </summary>
		Task<ProjectFolderDetail>                 GetProjectFolder(string hostProjectId, string folderUrn, string userId, CancellationToken ctx = new CancellationToken());

		// Project

		Task<string>    CreateProject(CreateProjectRequest request, CancellationToken ctx = new CancellationToken());
		
		Task<string>   GetProject(GetProjectDetailsRequest request, CancellationToken ctx = new CancellationToken());
		
		Task<List<GetProjectInfoResponse>>                        GetProjectsFromHubHostProjectId(string hubId, string projectId,  CancellationToken ctx = new CancellationToken());
		
		/// <summary>
		/// Like DeleteFileReferencesByJob and DeleteFoldersByJob, this ByJob variant returns a
		/// string where its counterpart returns a typed result.
		/// </summary>
		Task<string>                        GetProjectsFromHubHostProjectIdByJob(string hubId, string projectId, CancellationToken ctx = new CancellationToken());
		
		Task<DeleteProjectResponse> DeleteProject(DeleteProjectRequest request, CancellationToken ctx = new CancellationToken());

		// Files

		Task<bool>                        DeleteFiles(ICollection<DeleteFileRequest> requests, CancellationToken ctx = new CancellationToken());
		
		/// <summary>
		/// The headers dictionary is optional and may be left null; only this member,
		/// CheckInProjectItems, AddNewFiles, both DeleteFileReferences forms and FindFile accept
		/// one.
		/// </summary>
		Task<string>       NotifyProjectContentsAvailable(NotifyProjectContentsAvailableRequest request, Dictionary<string, string> headers = null, CancellationToken ctx = new CancellationToken());
		
		Task<string>       CheckInProjectItems(CheckInProjectItemsRequest request, Dictionary<string, string> headers = null, CancellationToken ctx = new CancellationToken());
		
		Task<AddNewFoldersResponse> AddNewFolders(AddNewFoldersRequest request, CancellationToken ctx = new CancellationToken());
		
		Task<string>    AddNewFiles(AddNewFilesRequest request, Dictionary<string, string> headers = null, CancellationToken ctx = new CancellationToken());
		
		Task<DeleteFileReferencesResponse> DeleteFileReferences(DeleteFileReferencesRequest request, Dictionary<string, string> headers = null, CancellationToken ctx = new CancellationToken());
		
		Task<string>                            DeleteFileReferencesByJob(DeleteFileReferencesRequest request, Dictionary<string, string> headers = null, CancellationToken ctx = new CancellationToken());
		
		Task<EditFileResponse> RenameFile(RenameFileRequest request, CancellationToken ctx = new CancellationToken());
		
		Task<EditFileResponse> MoveFile(MoveFileRequest request, CancellationToken ctx = new CancellationToken());
		
		Task<EditFolderResponse> RenameFolder(RenameFolderRequest request, CancellationToken ctx = new CancellationToken());
		
		Task<EditFolderResponse> MoveFolder(MoveFolderRequest request, CancellationToken ctx = new CancellationToken());
		
		Task<DeleteFoldersResponse> DeleteFolders(DeleteFoldersRequest request, CancellationToken ctx = new CancellationToken());
		
		Task<string> DeleteFoldersByJob(DeleteFoldersRequest request, CancellationToken ctx = new CancellationToken());
		
		/// <summary>
		/// Finds a folder by name beneath a parent folder URN, whereas GetProjectFolder takes the
		/// folder's own URN.
		/// </summary>
		Task<ProjectFolderDetail> FindFolder(string plantProjectId, string hostProjectId, string parentFolderUrn, string folderName, CancellationToken ctx = new CancellationToken());
		
		Task<ProjectTreeDetail> GetFolderContent(string plantProjectId, string hostProjectId, string folderUrn, CancellationToken ctx = new CancellationToken());
		
		/// <summary>
		/// Looks a file up by folder URN and file name; GetFile instead takes the file's URN.
		/// </summary>
		Task<ProjectFileDetail>      FindFile(string plantProjectId, string hostProjectId, string folderUrn, string fileName, Dictionary<string, string> headers = null, CancellationToken ctx = new CancellationToken());

		Task<CheckPermissionsResponse>    CheckPermissions(CheckPermissionsRequest request, CancellationToken ctx = new CancellationToken());

		Task<CheckProductVersionResponse> CheckProductVersion(string productName, string version, CancellationToken ctx = new CancellationToken());

		/// <summary>
		/// LockFile and UnlockFile take the same identifiers and return the same EditFileResponse
		/// type as RenameFile and MoveFile.
		/// </summary>
		Task<EditFileResponse>   LockFile(string plantProjectId, string hostProjectId, string fileUrn, CancellationToken ctx = new CancellationToken());
		
		Task<EditFileResponse>   UnlockFile(string plantProjectId, string hostProjectId, string fileUrn, CancellationToken ctx = new CancellationToken());
		
		Task<ProjectFileDetail>      GetFile(string plantProjectId, string hostProjectId, string fileUrn, CancellationToken ctx = new CancellationToken());
		
		/// <summary>
		/// Width and height are nullable, so either dimension may be left unspecified.
		/// </summary>
		Task<Stream> GetThumbnail(string fileurn, int? width, int? height, CancellationToken ctx = new CancellationToken());
		
		Task<string> CreateOrGetPubnubChannel(string channelName, CancellationToken ctx = new CancellationToken());
		
		Task<Tuple<string,string>> GetPubnubSecretsKey(CancellationToken ctx = new CancellationToken());

		/// <summary>
		/// This method and GetHubProjectTopFolders take no CancellationToken, so a caller cannot
		/// cancel them once started.
		/// </summary>
		Task<string> GetRootFolderUrn(string hubId, string projectId,string userid);

		Task<List<ProjectFolderDetail>> GetHubProjectTopFolders(string hubId, string projectId, string userid);

		Task<string> GetMappedRegion(string region, CancellationToken ctx = new CancellationToken());
	}
}

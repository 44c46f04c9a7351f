/*
 * Checks local project changes into the cloud project store: it turns changed files into cloud
 * file entries, retires entries for removed files and folders, uploads modified files, and applies
 * check-in responses back to local items. Changed files are resolved against doc folders and files
 * to build ProjectFile records, which go through a projects client fetched per Region and
 * SessionId and released afterwards. Results gather in a ConcurrentBag and reach the caller's
 * callback in a finally block, so partial results are reported even when a call fails. Removed
 * files are first moved into a recycle bin under unique timestamped names; when the bin is
 * unusable or a move fails, they are deleted or archived instead. Upload paths pair each
 * ProjectFileDetail with a local path, run UploadAndNotifyTask, and copy the returned file and
 * version URNs back into the matched details.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Plant.Common.Entities;
using Autodesk.Plant.Projects.Client.Api;
using Autodesk.Plant.Projects.Client.Client;
using Autodesk.ProcessPower.CloudService.Web;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.P360.Data;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.CloudService
{
    public partial class CloudDocumentService
    {
        /// <summary>
        /// Builds a ProjectFile for each changed file that already has a cloud item and reports the
        /// local-to-cloud mapping through UpdateChangedFilePathFunc. It then hands the list to the
        /// overload that creates the entries. A file is skipped without error when it has no
        /// LocalPath, when its folder cannot be resolved or has no A360Link, or when its own doc
        /// file is missing or has no A360Link.
        /// </summary>
        private async Task CreateEntriesForExistingFiles(PlantProject plntprj,
                                                                     CloudDocProject cloudprj,
                                                                     List<ChangedFile> updatedChangedFilesList,
                                                                     Action<IEnumerable<ProjectFileDetail>> UpdateChangedFileDetailFunc,
                                                                     Action<List<Tuple<string, string, string>>> UpdateChangedFilePathFunc,
                                                                     CancellationToken ct = new CancellationToken())
        {
            // Records sent to the service, kept in step with the mapping tuples in changedfiles.
            var pflist = new List<ProjectFile>();
            var changedfiles = new List<Tuple<string, string, string>>();

            foreach (var fileres in updatedChangedFilesList)
            {
                if (!string.IsNullOrEmpty(fileres.LocalPath))
                {
                    string localdirpath = string.Empty;
                    string localpath = fileres.LocalPath;
                    // An empty LocalDir means the file sits at the project root, so its parent is
                    // the project folder itself.
                    if (string.IsNullOrEmpty(fileres.LocalDir))
                    {
                        localdirpath = cloudprj.ProjectInfo.ProjectFolderUrn;
                    }
                    else
                    {
                        // A folder that cannot be found skips this file rather than failing the
                        // whole batch.
                        var pfolder = GetDocFolder(fileres.LocalDir, default);
                        
                        if (pfolder == null)
                            continue;
                        
                        CloudDocFolder ? cloudFolder = pfolder as CloudDocFolder;
                        
                        // The parent URN is the folder item's A360Link. A folder that is not a
                        // CloudDocFolder or has no ItemInfo yields null, and the file is skipped.
                        localdirpath = (cloudFolder?.ItemInfo != null) ? cloudFolder.ItemInfo.A360Link : null;
                        
                        if (string.IsNullOrEmpty(localdirpath))
                            continue;
                    }

                    // The lookup key is LocalDir joined to the file name taken from LocalPath. For
                    // LocalDir "Models" and LocalPath "Models\P1.dwg" the key is "Models\P1.dwg".
                    // With an empty LocalDir, Path.Combine returns just "P1.dwg".
                    var docfile = GetDocFile(Path.Combine(fileres.LocalDir, Path.GetFileName(localpath)), default);
                    
                    if (docfile == null)
                        continue;
                    
                    var cloudFile = docfile as CloudDocFile;
                    
                    if (cloudFile?.ItemInfo == null || string.IsNullOrEmpty(cloudFile.ItemInfo.A360Link))
                        continue;
                    
                    // The absolute path under the project folder is needed only to read the size.
                    // FileInfo.Length throws if the file is no longer on disk, and that exception
                    // leaves this method.
                    var apath = System.IO.Path.Combine(plntprj.ProjectFolderPath, fileres.LocalDir, System.IO.Path.GetFileName(localpath));
                    var fname = System.IO.Path.GetFileName(apath);

                    // Each entry carries the existing file URN and its parent URN, and is created
                    // with FileHidden and BumpVersion set.
                    pflist.Add(new ProjectFile()
                    {
                        FileName = fname,
                        FileUrn = cloudFile.ItemInfo.A360Link,
                        ParentFolderUrn = localdirpath,
                        FileSize = new FileInfo(apath).Length,
                        FileHidden = true,
                        BumpVersion = true,
                    });

                    // The tuple is (original LocalPath, file name, parent folder URN), the order
                    // the path callback receives.
                    changedfiles.Add(new Tuple<string, string, string>(fileres.LocalPath, fname, localdirpath));
                }
            }

            // The mapping is reported before any network call and even when the list is empty.
            UpdateChangedFilePathFunc?.Invoke(changedfiles);
            
            await CreateEntriesForExistingFiles(cloudprj, pflist, UpdateChangedFileDetailFunc, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// Creates or updates cloud entries for a list of ProjectFile records and returns their
        /// details. A null or empty list returns null, not an empty list. The work is spread over
        /// GetMaxTasks(count) workers that drain a shared queue, and each call passes through
        /// TooManyRequestHandler.
        /// </summary>
        private async Task<List<ProjectFileDetail>> CreateEntriesForExistingFiles(CloudDocProject cloudprj,
                                                                     List<ProjectFile> updatedFilesList,
                                                                     Action<IEnumerable<ProjectFileDetail>> UpdateChangedFileDetailFunc = null,
                                                                     CancellationToken ct = new CancellationToken())
        {
            if (updatedFilesList is null || updatedFilesList.Count <= 0)
                return null;

            var ProjectsClient = Autodesk.ProcessPower.CloudService.Web.ProjectsService.Instance.GetProjectsClient(Region, SessionId);
            var settings = new Newtonsoft.Json.JsonSerializerSettings();
            // Project ids here are "plant." prefixed to the cloud project Id, so an Id of "42"
            // gives "plant.42".
            var plantProjectId = "plant." + cloudprj.Id;

            // A ConcurrentBag is used because several workers add results at the same time.
            var bag = new ConcurrentBag<ProjectFileDetail>();

            // The handler is built with three times the file count, for example 30 for 10 files,
            // so its allowance grows with the batch.
            var handler = new TooManyRequestHandler(3 * updatedFilesList.Count);

            var sw = new Stopwatch();
            sw.Start();

            try
            {
                {
                    int nMax = updatedFilesList.Count;

                    // The queue lets the workers share the list without locks, and TryDequeue
                    // hands out each file once.
                    var filesQueue = new ConcurrentQueue<ProjectFile>();
                    updatedFilesList.ForEach((filedetail) => 
                    {
                        filesQueue.Enqueue(filedetail);
                    });

                    // Each worker loops until the queue is empty, so a worker count smaller than
                    // the file count still covers every file.
                    int ntasks = GetMaxTasks(nMax);

                    var tasks = new Task[ntasks];


                    for (int i = 0; i < ntasks; i++)
                    {
                        tasks[i] = Task.Run(async () => 
                        {                            
                            ProjectFile? pfile = null ;
                            while (filesQueue.TryDequeue(out pfile)) 
                            {
                                var filterName = "File";
                                // This filter text is not sent here; it is only stored in the
                                // resulting ProjectFileDetail.
                                var query = string.Format("plantProjectId eq '{0}' and filterType eq '{1}'", plantProjectId, filterName);

                                ProjectFile ret = null;

                                try
                                {
                                    // Any exception is wrapped as ERROR_PROJECT_CHECKIN_FAILED and
                                    // faults this worker. The other workers keep draining the
                                    // queue, and Task.WhenAll rethrows once all of them have
                                    // finished.
                                    ret = await handler.CheckTooManyRequests(
                                                        async () =>
                                                            await Utils.CreateFileInfoRetry(ProjectsClient, pfile, out Exception ?exception, default)
                                                            .ConfigureAwait(false),
                                                        default);
                                }
                                catch (Exception e)
                                {
                                    Debug.WriteLine("CheckInFilesFromEntity w/ Exception: " + e.Message);

                                    throw new DocumentServiceException(ErrorCode.ERROR_PROJECT_CHECKIN_FAILED, e);
                                }

                                // A null result is dropped quietly. A non-null result is marked
                                // TRANSACTION_OK before it is collected.
                                if (ret != null)
                                {
                                    ret.ResultType = Result.TRANSACTION_OK;

                                    bag.Add(new ProjectFileDetail(ret, ret.ParentFolderUrn, query));
                                }
                            }
                        });
                    }

                    await Task.WhenAll(tasks).ConfigureAwait(false);
                }
            }
            finally
            {
                // The callback runs even when a worker failed, so the caller still sees every
                // entry that was created.
                UpdateChangedFileDetailFunc?.Invoke(bag);
                
                sw.Stop();
            }
            // The client is released once all workers finish. The returned list follows the bag's
            // order, not the input order.
            Autodesk.ProcessPower.CloudService.Web.ProjectsService.Instance.ReleaseClient(Region, SessionId);

            return bag.ToList();
        }

        /// <summary>
        /// Converts removed changed files into ProjectFile records that carry the parent folder,
        /// file and version URNs, reports the mapping, and then hands the list to the overload that
        /// deletes the entries. Entries without a File, without a CloudDocFile ItemInfo, or without
        /// an A360Link are skipped.
        /// </summary>
        private async Task DeleteEntriesForRemovedFiles(PlantProject plntprj,
                                                                     CloudDocProject cloudprj,
                                                                     List<ChangedFile> updatedChangedFilesList,
                                                                     Action<IEnumerable<ProjectFileDetail>> UpdateChangedFileDetailFunc,
                                                                     Action<List<Tuple<string, string, string>>> UpdateChangedFilePathFunc,
                                                                     CancellationToken ct = new CancellationToken())
        {
            var pflist = new List<ProjectFile>();
            var changedfiles = new List<Tuple<string, string, string>>();

            foreach (var changedfile in updatedChangedFilesList)
            {
                if (changedfile.File is null)
                    continue;

                CloudDocFile? cloudFile = changedfile.File as CloudDocFile;

                if (cloudFile?.ItemInfo == null || string.IsNullOrEmpty(cloudFile.ItemInfo.A360Link))
                    continue;
                
                // Combining with the project folder and then taking the file name leaves only the
                // last segment: "Models\P1.dwg" becomes "P1.dwg".
                var fname = System.IO.Path.GetFileName(System.IO.Path.Combine(plntprj.ProjectFolderPath, changedfile.LocalPath));

                pflist.Add(new ProjectFile()
                {
                    FileName = fname,
                    ParentFolderUrn = cloudFile.ItemInfo.ParentFolderUrn,
                    FileUrn = cloudFile.ItemInfo.A360Link,
                    VersionUrn = cloudFile.ItemInfo.VersionId,
                });

                // The third element is empty because a removed file has no new parent.
                changedfiles.Add(new Tuple<string, string, string>(changedfile.LocalPath, fname, string.Empty));
            }

            UpdateChangedFilePathFunc?.Invoke(changedfiles);

            await DeleteEntriesForRemovedFiles(plntprj, cloudprj, pflist, UpdateChangedFileDetailFunc, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes or archives the cloud entry for each removed file and returns the affected
        /// entries, or null when the list is empty. Entries whose FileUrn is empty or equals
        /// "urn:new" are skipped. Every other entry gets its own task, with no cap on concurrency.
        /// </summary>
        private async Task<List<ProjectFileDetail>> DeleteEntriesForRemovedFiles(PlantProject plntprj,
                                                                     CloudDocProject cloudprj,
                                                                     List<ProjectFile> removedFilesList,
                                                                     Action<IEnumerable<ProjectFileDetail>> UpdateChangedFileDetailFunc = null,
                                                                     CancellationToken ct = new CancellationToken())
        {
            if (removedFilesList.Count == 0)
                return null;

            var bag = new ConcurrentBag<ProjectFileDetail>();

            try
            {
                var tasks = new List<Task>();

                foreach (var cfile in removedFilesList)
                {
                    if (string.IsNullOrEmpty(cfile.FileUrn) || cfile.FileUrn.Equals("urn:new"))
                        continue;

                    // Each loop pass declares a fresh cfile, so each local-function call works on
                    // its own file.
                    async Task DeleteFileEntry()
                    {
                        // Unlike the creation path, this filter uses DocProjectId. It is stored
                        // with the result, not sent.
                        var query = string.Format("plantProjectId eq '{0}' and filterType eq 'File' and fileUrn eq '{1}'", cloudprj.DocProjectId, cfile.FileUrn);

                        ProjectFile ret = null;
                        try
                        {
                            // When both VersionUrn and ParentFolderUrn are present, only that
                            // version is deleted; otherwise the whole file is archived. These
                            // calls are synchronous and the local function has no await, so each
                            // call completes before its task is added. A failure therefore appears
                            // as a faulted task that Task.WhenAll rethrows.
                            if (!string.IsNullOrEmpty(cfile.VersionUrn) && !string.IsNullOrEmpty(cfile.ParentFolderUrn))
                                ret = ProjectsService.Instance.GetProjectsClient(Region, SessionId).DeleteFileVersion(cloudprj.ProjectId, cfile.FileUrn, cfile.VersionUrn);
                            else
                                ret = ProjectsService.Instance.GetProjectsClient(Region, SessionId).ArchiveFile(cloudprj.ProjectId, cfile.FileUrn);
                        }
                        catch (Exception e)
                        {
                            Debug.WriteLine("DeleteEntriesForRemovedFiles w/ Exception: " + e.Message);

                            throw new DocumentServiceException(ErrorCode.ERROR_PROJECT_CHECKIN_FAILED, e);
                        }

                        if (ret != null)
                        {
                            // Results are marked AUTH_FROM_TOKEN and given the local file name as
                            // NewName, so callback consumers can match them to local files.
                            ret.ResultType = Result.AUTH_FROM_TOKEN;
                            ret.NewName = cfile.FileName;
                            bag.Add(new ProjectFileDetail(ret, ret.ParentFolderUrn, query));
                        }
                    }

                    tasks.Add(DeleteFileEntry());
                }

                await Task.WhenAll(tasks).ConfigureAwait(false);
            }

            finally
            {
                // Partial results reach the callback even when a deletion threw.
                UpdateChangedFileDetailFunc?.Invoke(bag);
            }

            Autodesk.ProcessPower.CloudService.Web.ProjectsService.Instance.ReleaseClient(Region, SessionId);

            return bag.ToList();
        }

        /// <summary>
        /// Removes a set of cloud folders in one batched DeleteFolders request addressed by plant
        /// and host project ids. Any failure, including failure to get the client, is rethrown as
        /// ERROR_PROJECT_DELETE_FOLDERS_FAILED.
        /// </summary>
        private async Task DeleteEntriesForRemovedFolders(
            PlantProject plntprj,
            CloudDocProject cloudprj,
            HashSet<string> removedFoldersList,
            CancellationToken ct = new CancellationToken())
        {
            try
            {
                var request = new DeleteFoldersRequest
                {
                    PlantProjectId = "plant." + cloudprj.Id,
                    HostProjectId = cloudprj.ProjectId,
                    FolderUrns = removedFoldersList
                };
                var response = await ProjectsService.Instance.GetProjectsClient(Region, SessionId).DeleteFolders(request, default).ConfigureAwait(false);

                ProjectsService.Instance.ReleaseClient(Region, SessionId);
            }
            catch (Exception e) 
            {
                throw new DocumentServiceException(ErrorCode.ERROR_PROJECT_DELETE_FOLDERS_FAILED, e);
            }
        }

        /// <summary>
        /// Retires removed files by moving them into the recycle bin. When the bin cannot be
        /// fetched or validated, every file goes to DeleteEntriesForRemovedFiles instead. Files
        /// whose move fails are deleted or archived afterwards. Any other exception is wrapped as
        /// ERROR_PROJECT_DELETE_ENTRIES_FAILED.
        /// </summary>
        private async Task DeleteAndRecyleEntriesForRemovedFiles(PlantProject plntprj, CloudDocProject cloudprj, List<ProjectFile> removedFilesList, CancellationToken ct = new CancellationToken())
        {
            try
            {
                if (removedFilesList.Count == 0)
                    return;

                // get the recycle bin folder, if fails, leave the files as they are
                var afolder = await GetDocRecycleBin(ct).ConfigureAwait(false);

                var recycleFolder = afolder as CloudDocFolder;

                if (recycleFolder != null)
                {
                    try
                    {
                        // If validation throws, the error is swallowed and recycleFolder becomes
                        // null, which sends every file down the delete path.
                        afolder = await ValidateFolder(recycleFolder, ct).ConfigureAwait(false);

                        recycleFolder = afolder as CloudDocFolder;
                    }
                    catch
                    {
                        recycleFolder = null;
                    }
                }

                if (recycleFolder is null)
                {
                    await DeleteEntriesForRemovedFiles(plntprj, cloudprj, removedFilesList, null, ct).ConfigureAwait(false);

                    return;
                }

                var ProjectsClient = Autodesk.ProcessPower.CloudService.Web.ProjectsService.Instance.GetProjectsClient(Region, SessionId);

                var failedToMoveFiles = new ConcurrentBag<ProjectFile>();
                // Names reserved in earlier rounds stay in newNames, so later rounds cannot reuse
                // them.
                var newNames = new System.Collections.Generic.Dictionary<string, bool>();
                var subFiles = removedFilesList;
                // Each round moves at most one file per original name, and further files with the
                // same name wait in duplicatedFiles for the next round. Three files named "A.dwg"
                // therefore take three rounds. Each round moves at least its first file with a
                // FileUrn, and files without one are dropped, so the loop ends.
                while (subFiles.Count > 0)
                {
                    var tasks = new List<Task>();


                    var results = new System.Collections.Generic.Dictionary<string, bool>();
                    var duplicatedFiles = new List<ProjectFile>();

                    foreach (var cfile in subFiles)
                    {
                        if (string.IsNullOrEmpty(cfile.FileUrn))
                            continue;

                        var fname = cfile.FileName;

                        if (results.ContainsKey(fname))
                        {
                            duplicatedFiles.Add(cfile);
                        }
                        else 
                        {
                            // no duplicate name, so it's ok to move it                            
                            results[fname] = true;

                            var dateTime = DateTime.UtcNow;
                            var extension = Path.GetExtension(fname);
                            // The target name is the base name, an underscore,
                            // Environment.UserName, an underscore, the UTC time as yyMMdd_hhmmss
                            // (hh is the 12-hour clock), and then the original extension.
                            var fnewname = $"{Path.GetFileNameWithoutExtension(fname)}_{Environment.UserName}";
                            var newName = string.Empty;

                            while (true)
                            {
                                newName = $"{fnewname}_{dateTime.ToString("yyMMdd_hhmmss")}{extension}";

                                // If the name is already taken, one second is added and the name
                                // is rebuilt. Two "A.dwg" files in the same second get timestamps
                                // ending in ss and ss+1.
                                if (newNames.ContainsKey(newName))
                                {
                                    dateTime = dateTime.AddSeconds(1);

                                    continue;
                                }
                                break;
                            }

                            newNames[newName] = true;

                            // A failed move is caught and recorded, so it does not abort the other
                            // moves. Those files are retired by deletion after all rounds end.
                            async Task MoveToRecycleBin()
                            {
                                try
                                {
                                    await ProjectsClient.MoveFile(cfile.ParentFolderUrn, cfile.FileUrn, newName, recycleFolder.ItemInfo.A360Link).ConfigureAwait(false);
                                }
                                catch
                                {
                                    failedToMoveFiles.Add(cfile);
                                }
                            }

                            tasks.Add(MoveToRecycleBin());
                        }
                    }

                    await Task.WhenAll(tasks).ConfigureAwait(false);

                    // The next round handles only the files whose names collided in this one.
                    subFiles = duplicatedFiles;
                }

                if (failedToMoveFiles.Count > 0)
                {
                    // Files whose move failed fall back to the delete-or-archive rule of the list
                    // overload.
                    await DeleteEntriesForRemovedFiles(plntprj, cloudprj, failedToMoveFiles.ToList(), null, ct).ConfigureAwait(false);
                }
            }
            catch (Exception x)
            {
                throw new DocumentServiceException(ErrorCode.ERROR_PROJECT_DELETE_ENTRIES_FAILED, x);
            }
            
            Autodesk.ProcessPower.CloudService.Web.ProjectsService.Instance.ReleaseClient(Region, SessionId);
        }

        /// <summary>
        /// Uploads modified project items whose matched detail has a FileStorageObject. Items are
        /// looked up by (Guid, Name), and spec items also upload their ".pspc" companion when it is
        /// matched. Existing files are not overwritten and missing ones are created, with the file
        /// associations passed along. Returned file and version URNs are then written back into
        /// matchedFilesDict.
        /// </summary>
        private async Task UploadAndNotifyModifiedFiles(PlantProject plntprj,
                                                        Dictionary<Tuple<string, string>, ProjectFileDetail> matchedFilesDict,
                                                        PnPProjectItem[] pitems,
                                                        List<ProjectFileDetail> modifiedItems,
                                                        Dictionary<PnPProjectFile, List<ProjectFileAssociation>> assoc,
                                                        CancellationToken ct = new CancellationToken())
        {
            var filesToUpload = new List<Tuple<ProjectFileDetail, string>>();
            
            foreach (var pitem in pitems)
            {
                var key = new Tuple<string, string>(pitem.Guid, pitem.Name);
                
                if (matchedFilesDict.ContainsKey(key))
                {
                    ProjectFileDetail pfd = matchedFilesDict[key];
                    
                    if (pfd != null && !string.IsNullOrEmpty(pfd.FileStorageObject))
                    {
                        string pfilePath = LocalResolvedItemPath(pitem);
                        filesToUpload.Add(new Tuple<ProjectFileDetail, string>(pfd, pfilePath));

                        if (pitem is PnPProjectSpecItem)
                        {
                            // The companion key keeps the Guid and swaps the extension, so a Name
                            // of "Spec1.abc" is looked up as "Spec1.pspc".
                            key = new Tuple<string, string>(pitem.Guid, Path.ChangeExtension(pitem.Name, ".pspc")); // get the resolved item name
                            if (matchedFilesDict.ContainsKey(key))
                            {
                                pfilePath = Path.ChangeExtension(LocalResolvedItemPath(pitem), ".pspc"); // get the resolved item path
                                pfd = matchedFilesDict[key];
                                filesToUpload.Add(new Tuple<ProjectFileDetail, string>(pfd, pfilePath));
                            }
                        }
                    }
                }
            }


            // UploadAndNotifyTask is built only when something needs uploading.
            if (filesToUpload.Count > 0)
            {
                bool bOverwriteExisting = false;
                bool bCreateMissing = true;
                var uploadandnotify = new UploadAndNotifyTask(this, plntprj, filesToUpload, ReportProgress, bOverwriteExisting, bCreateMissing, assoc, ct);

                using (var timer = new Timer("Checkin project items tasks"))
                {
                    await uploadandnotify.Run().ConfigureAwait(false);
                }
   
                if (uploadandnotify.FileResults.Count > 0)
                {
                    var idx = new Dictionary<string, ProjectFileDetail>();
                    // Results are indexed by FileStorageObject; if two results share a key, the
                    // later one wins.
                    uploadandnotify.FileResults.ForEach((x) => { idx[x.FileStorageObject] = x; });
                    // The write-back changes the ProjectFileDetail objects in place, so anyone
                    // holding them sees the new FileUrn and VersionUrn.
                    foreach (var source in matchedFilesDict)
                    {
                        var m = default(ProjectFileDetail);
                        if (source.Value?.FileStorageObject != null && idx.TryGetValue(source.Value.FileStorageObject, out m))
                        {
                            source.Value.FileUrn = m.FileUrn;
                            source.Value.VersionUrn = m.VersionUrn;                                
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The first project part that contains the path decides the answer: spec items return
        /// false and other files return true. A path found in no part returns false.
        /// </summary>
        private bool IsNotifiable(PlantProject plntproj, string localpath)
        {
            foreach (Project prj in plntproj.ProjectParts)
            {
                var pfile = prj.FindProjectFileByPath(localpath);
                if (pfile != null)
                    return !(pfile is PnPProjectSpecItem);
            }
            return false;
        }
        
        /// <summary>
        /// Uploads files from NoServerFiles and UpdatedFiles whose LocalPath is in matchedFilesDict
        /// and is notifiable, using each file's AbsolutePath. Unlike the item overload, existing
        /// files are overwritten and no associations are passed. Returned URNs are copied back into
        /// the matched details.
        /// </summary>
        private async Task UploadAndNotifyModifiedFiles(PlantProject plntprj,
                                                        Dictionary<string, ProjectFileDetail> matchedFilesDict,
                                                        ChangedFiles changedFiles,
                                                        List<ProjectFileDetail> modifiedItems,
                                                        CancellationToken ct = new CancellationToken())
        {
            var filesToUpload = new List<Tuple<ProjectFileDetail, string>>();
            changedFiles.NoServerFiles.ForEach((changedfile) =>
            {
                string localpath = changedfile.LocalPath;
                if (matchedFilesDict.ContainsKey(localpath))
                {
                    // do not schedule spec files
                    if (IsNotifiable(plntprj, localpath))
                    {
                        var item = matchedFilesDict[localpath];
                        if (item != null)
                            filesToUpload.Add(new Tuple<ProjectFileDetail, string>(item, changedfile.AbsolutePath));
                    }
                }
            });
            changedFiles.UpdatedFiles.ForEach((changedfile) => 
            {
                string localpath = changedfile.LocalPath;
                if (matchedFilesDict.ContainsKey(localpath))
                {
                    // do not schedule spec files
                    if (IsNotifiable(plntprj, localpath))
                    {
                        var item = matchedFilesDict[localpath];
                        if (item != null)
                            filesToUpload.Add(new Tuple<ProjectFileDetail, string>(item, changedfile.AbsolutePath));
                    }
                }
            });

            if (filesToUpload.Count > 0)
            {
                bool bOverwriteExisting = true;
                bool bCreateMissing = true;

                var uploadandnotify = new UploadAndNotifyTask(this, plntprj, filesToUpload, ReportProgress, bOverwriteExisting, bCreateMissing, null, ct);

                using (var timer = new Timer("Checkin project items tasks"))
                {
                    await uploadandnotify.Run().ConfigureAwait(false);
                }

                // The same in-place write-back as the item overload, keyed by FileStorageObject.
                var idx = new Dictionary<string, ProjectFileDetail>();
                if (uploadandnotify.FileResults.Count > 0)
                {
                    uploadandnotify.FileResults.ForEach((x) => { idx[x.FileStorageObject] = x; });
                    foreach (var source in matchedFilesDict)
                    {
                        var m = default(ProjectFileDetail);
                        if (source.Value?.FileStorageObject != null && idx.TryGetValue(source.Value.FileStorageObject, out m))
                        {
                            source.Value.FileUrn = m.FileUrn;
                            source.Value.VersionUrn = m.VersionUrn;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Uploads one file with no project context. Returns the first result, or null when the
        /// task produced none.
        /// </summary>
        private async Task<ProjectFileDetail> UploadAndNotifyFile(string filepath, ProjectFileDetail pfd, bool bOverwriteExisting, bool bCreateMissing, CancellationToken ct = new CancellationToken())
        {
            var filesToUpload = new List<Tuple<ProjectFileDetail, string>>();

            filesToUpload.Add(new Tuple<ProjectFileDetail, string>(pfd, filepath));

            var uploadandnotify = new UploadAndNotifyTask(this, null, filesToUpload, ReportProgress, bOverwriteExisting, bCreateMissing, null, ct);

            using (var timer = new Timer("Checkin project file"))
            {
                await uploadandnotify.Run().ConfigureAwait(false);
            }

            if (uploadandnotify.FileResults == null || uploadandnotify.FileResults.Count == 0)
                return null;
            return uploadandnotify.FileResults[0];
        }

        /// <summary>
        /// Sends check-in metadata and applies the result locally. The response either lists items
        /// inline or gives a job id that is waited on. An empty item list throws. Conflicts are
        /// reconciled first. Each response item is then matched to a local item by relative path;
        /// matches that are not deleted are updated and have their read-only state set. Every
        /// response item becomes a doc folder or file, and the items cache is refreshed from the
        /// request and response items.
        /// </summary>
        internal async Task<Tuple<DocItem[], PnPSyncConflicts>> ProcessItemsCheckInV2Request(
            Project prj,
            PnPProjectItem[] items,
            SyncMetadataV2 syncinfo,
            CancellationToken ct = new CancellationToken())
        {
            List<DocItem> docitems = new List<DocItem>();

            var resconflicts = new PnPSyncConflicts();

            try
            {
                var uresponse = await P360Service.CheckInProjectItemsV2(Region, SessionId, syncinfo, ct).ConfigureAwait(false);

                using (var response = uresponse as CheckInProjectItemsV2Response)
                {
                    List<ProjectItemInfo> respitems = null;
                    List<SyncConflictInfo> conflicts = null;

                    if (!string.IsNullOrEmpty(response.Id))
                    {
                        // For a job response, the job's Data is first parsed as a CheckInResult.
                        var ajob = await WaitJobRequestComplete(response.Id);

                        var result = Newtonsoft.Json.JsonConvert.DeserializeObject<CheckInResult>(ajob.Data);
                        // When no items come inline, Data is passed to DownloadJobResponse to
                        // fetch the full CheckInResult.
                        if (result.ItemsInfo == null || result.ItemsInfo.Count == 0)
                        {
                            result = await ProjectsService.Instance.DownloadJobResponse<CheckInResult>(ajob.Data, Region, SessionId).ConfigureAwait(false);
                        }

                        respitems = result.ItemsInfo;
                        conflicts = result.ConflictsInfo;
                    }
                    else
                    {
                        respitems = response.ProjectItemsInfo;
                        conflicts = response.ConflictsInfo;
                    }

                    if (respitems == null || respitems.Count == 0)
                    {
                        throw new Exception("something went wrong");
                    }

                    resconflicts = ReconcileConflicts(prj, conflicts);

                    foreach (var pinfo in respitems)
                    {
                        // Matching uses an ordinal, case-sensitive comparison of the item's
                        // relative path with pinfo.Name.
                        var pitem = items?.FirstOrDefault(c => String.Compare(GetItemRelativePath(c), pinfo.Name, StringComparison.Ordinal) == 0);
                        
                        if (pitem != null && !pinfo.Deleted)
                        {
                            UpdateProjectItem(pitem, pinfo, bUpdateVersion: true);

                            SetProjectItemReadOnlyState(pitem);
                        }

                        // Deleted items still become doc items; only the local item update is
                        // skipped for them.
                        if (pinfo.Type == FOLDERITEM)
                        {
                            docitems.Add(MakeCloudDocFolder(pinfo));
                        }
                        else
                        {
                            docitems.Add(MakeCloudDocFile(pinfo));
                        }
                    }

                    // update the index
                    await ItemsCache.Update(syncinfo.Items, respitems);
                }
            }
            catch (Exception)
            {
                throw;
            }

            return new Tuple<DocItem[], PnPSyncConflicts>(docitems.ToArray(), resconflicts);
        }

        /// <summary>
        /// Applies server conflicts to the local database and returns them as PnPSyncConflicts.
        /// Only "DUPL_TAG" conflicts are handled; each one rewrites the named column of the row
        /// found by ROWGUID while database events are suspended. A conflict that throws, such as
        /// one missing an attribute, is skipped. A null project or an empty or null conflict list
        /// returns an empty set.
        /// </summary>
        internal PnPSyncConflicts ReconcileConflicts(Project prj, List<SyncConflictInfo> conflicts)
        {
            var resconflicts = new PnPSyncConflicts();

            if (!(prj is null) && !(conflicts is null) && conflicts.Count > 0)
            {
                using (var workmode = new DatabaseEventsSuspender(prj.DataLinksManager))
                {
                    PnPDatabase pnpdb = prj.DataLinksManager.GetPnPDatabase();

                    var rowids = new PnPRowIdArray();

                    foreach (var conflict in conflicts)
                    {
                        try
                        {
                            if (conflict.Type == "DUPL_TAG")
                            {
                                Guid rowguid = new Guid(conflict.Attributes["ROWGUID"]);
                                string table = conflict.Attributes["TABLE_NAME"];
                                string column = conflict.Attributes["COLUMN_NAME"];
                                string value = conflict.Attributes["COLUMN_VALUE"];

                                // A value without "?" gets one appended, so "P-101" becomes
                                // "P-101?", while "P-101?" stays unchanged.
                                if (!value.Contains('?'))
                                    value = value + "?"; // append it as this is conventions used in DL

                                var rowid = UpdateTableRowPreserveTimestamp(pnpdb, table, column, rowguid, value);

                                // Only positive row ids are kept for acceptance and reported as
                                // duplicated-tag conflicts with Status 1.
                                if (rowid > 0)
                                {
                                    rowids.AddLast(rowid);

                                    resconflicts.Add(new PnPSyncConflict(DataLinksManager.DLM_DUPLICATED_TAG, new TagConflictData(table, column, value, rowid) { Status = 1 }));
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    // Updated rows are accepted together once all conflicts are processed, still
                    // inside the event suspension.
                    pnpdb.AcceptChanges(rowids);
                }
            }

            return resconflicts;
        }

        /// <summary>
        /// Finds the doc folder for a project item. A set Folder is resolved through the owning
        /// project and returns null if that project folder is missing. Otherwise the parent
        /// relative path is used, and null is returned when that is empty as well.
        /// </summary>
        internal DocFolder GetProjectItemDocFolder(PnPProjectItem pitem, CancellationToken ct = new CancellationToken())
        {            
            var prj = pitem.OwnerProject;
            DocFolder folder = null;
            var folderrelpath = GetItemParentRelativePath(pitem);
            if (!string.IsNullOrEmpty(pitem.Folder))
            {
                var pfolder = prj.GetFolder(pitem.Folder);

                if (pfolder is null)
                    return null;

                folder = GetDocFolder(pfolder, default);
            }
            else if (!string.IsNullOrEmpty(folderrelpath))
            {
                folder = GetDocFolder(folderrelpath, default);
            }
            else
                return null;

            return folder;
        }
    }
}

/*
 * Uploads a set of local project files to the cloud document service in parallel, then registers
 * each uploaded version with the plant projects service along with the versions of the drawings it
 * references. Run first builds a map from each drawing to the drawings it references, using the
 * project's XREF associations. It also builds a shared table of referenced versions, in which null
 * means the version is still pending in this run. When enabled, SelectExtraFiles adds existing
 * cloud files that reference the uploaded ones, and CreateExtraFile checks those in as new
 * versions. Upload workers feed a notify queue, and notify workers register a file only once every
 * reference it has is resolved; each registration fills the table for the files that depend on it.
 */
using Autodesk.Plant.Common.Entities;
using Autodesk.Plant.Projects.Client;
using Autodesk.ProcessPower.CloudService.Web;
using Autodesk.ProcessPower.ProjectManager;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;


namespace Autodesk.ProcessPower.CloudService
{
    /// <summary>
    /// Used once per batch: the constructor only stores its inputs, Run does all the work, and
    /// FileResults holds the registered file details after Run has returned true.
    /// </summary>
    public class UploadAndNotifyTask : ParallelTask
    {
        private PlantProject m_plntprj;
        /// <summary>
        /// Each pair is the file detail to register and the full local path it is read from; that
        /// path is also the key used in every reference map Run builds.
        /// </summary>
        private List<Tuple<ProjectFileDetail, string>> m_filesToUpload;
        /// <summary>
        /// Called with the file name after each batch file is registered; may be null.
        /// </summary>
        private Action<string> m_cbprogress;
        /// <summary>
        /// Passed unchanged to every notify worker, together with m_bCreateMissing.
        /// </summary>
        private bool m_bOverwriteExisting;
        private bool m_bCreateMissing;
        /// <summary>
        /// Checked by Run only between phases; the worker tasks run on an internal token instead.
        /// </summary>
        private CancellationToken m_ct;
        /// <summary>
        /// Filled only at the end of a successful Run from the details the notify workers
        /// registered; extra files are left out.
        /// </summary>
        private List<ProjectFileDetail> m_files;
        /// <summary>
        /// Association lists per project file; only non-nested XREF entries with both relative
        /// names set are used, and null skips all reference handling.
        /// </summary>
        private Dictionary<PnPProjectFile, List<ProjectFileAssociation>> m_assoc;

        public UploadAndNotifyTask(CloudDocumentService docService,
                                   PlantProject plntprj,
                                   List<Tuple<ProjectFileDetail, string>> filesToUpload,
                                   Action<string> cbprogress,
                                   bool bOverwriteExisting,
                                   bool bCreateMissing,
                                   Dictionary<PnPProjectFile, List<ProjectFileAssociation>> assoc,
                                   CancellationToken cancellationToken = default(CancellationToken)) : base(docService)
        {
            m_plntprj = plntprj;
            m_filesToUpload = filesToUpload;
            m_cbprogress = cbprogress;
            m_bOverwriteExisting = bOverwriteExisting;
            m_bCreateMissing = bCreateMissing;
            m_ct = cancellationToken;
            m_files = new List<ProjectFileDetail>();
            m_assoc = assoc;
        }

        /// <summary>
        /// Stays empty until Run completes, and stays empty if Run throws.
        /// </summary>
        public List<ProjectFileDetail> FileResults { get { return m_files; } }

        /// <summary>
        /// Returns true on success and otherwise throws; a user cancellation surfaces as
        /// OperationCanceledException with the message UserCancelled.
        /// </summary>
        public override async Task<bool> Run()
        {
            // The scopes of this project are handed to every upload worker.
            CloudDocA360Project docprj = await DocumentService.GetA360Project();
            CloudDocProject prjCloud = DocumentService.GetDocProject(m_plntprj) as CloudDocProject;
            // Only a cloud document project can be uploaded to, so anything else stops Run before
            // any work starts.
            if (prjCloud == null)
            {
                throw new ArgumentException("Invalid DocProject");
            }

            // Captured before any extra files are found, so the worker count and handler sizes
            // below depend on the batch alone.
            int files2Upload = m_filesToUpload.Count;

            // Example: a doc project whose Id is abc gives plant.abc.
            string plantProjectId = "plant." + prjCloud.Id;
            string hostProjectId = prjCloud.ProjectId;
            // xrefs maps a full local path to the full paths it references; xrefTypes and
            // xrefHandles are keyed by the pair of referencing and referenced path.
            Dictionary<string, List<string>> xrefs = new Dictionary<string, List<string>>();
            Dictionary<Tuple<string, string>, string> xrefTypes = new Dictionary<Tuple<string, string>, string>();
            Dictionary<Tuple<string, string>, long> xrefHandles = new Dictionary<Tuple<string, string>, long>();


            // Shared by every worker: null means the file is uploaded in this run and its version
            // is not known yet, an empty string means no version could be found, and anything else
            // is a version id to send.
            ConcurrentDictionary<string, string> xrefVersions = new ConcurrentDictionary<string, string>();
            // Keyed by full local path; stays empty unless SelectExtraFiles runs.
            ConcurrentDictionary<string, ProjectFileDetail> extraFiles = new ConcurrentDictionary<string, ProjectFileDetail>();

            if (m_assoc != null)
            {
                string prjfolder = m_plntprj.ProjectFolderPath;
                // Remembers, for each referenced file, the project part and item guid from its
                // first association, so each target is looked up only once below.
                Dictionary<string, Tuple<string, string>> tempxregs = new Dictionary<string, Tuple<string, string>>();
                foreach (KeyValuePair<PnPProjectFile, List<ProjectFileAssociation>> assoc in m_assoc)
                {
                    foreach (ProjectFileAssociation prjAssoc in assoc.Value)
                    {
                        if (prjAssoc.AssocType == "XREF" &&
                            !prjAssoc.IsXrefNested &&
                            prjAssoc.RelativeFileName1 != null &&
                            prjAssoc.RelativeFileName2 != null)
                        {
                            // handles relative project folder
                            string fileName1 = Path.Combine(prjfolder, prjAssoc.RelativeFileName1);
                            string fileName2 = Path.Combine(prjfolder, prjAssoc.RelativeFileName2);

                            List<string> xrList = null;
                            if (!xrefs.TryGetValue(fileName1, out xrList))
                            {
                                xrList = new List<string>();
                                xrefs[fileName1] = xrList;
                            }
                            
                            // A pair that appears in several associations is added to the list
                            // again, while the type and handle maps keep the last value seen.
                            xrList.Add(fileName2);
                            // IsXrefAttach true gives attachment, otherwise overlay.
                            xrefTypes[new Tuple<string, string>(fileName1, fileName2)] = (prjAssoc.IsXrefAttach ? "attachment" : "overlay");
                            xrefHandles[new Tuple<string, string>(fileName1, fileName2)] = prjAssoc.DwgHandle;

                            if (!tempxregs.ContainsKey(fileName2))
                            {
                                tempxregs[fileName2] = new Tuple<string, string>(prjAssoc.ProjectPartName2, prjAssoc.ItemGuid2);
                            }
                        }
                    }
                }

                foreach (KeyValuePair<string, Tuple<string, string>> entry in tempxregs)
                {
                    string file = entry.Key;
                    string projectPart = entry.Value.Item1;
                    string fileItemGuid = entry.Value.Item2;
                    // A referenced file that is also in this batch must wait for its new version,
                    // so null is stored and the notify worker resolves it later.
                    if (m_filesToUpload.Any((x) => x.Item2 == file))
                    {
                        xrefVersions[file] = null;
                        continue;
                    }
                    
                    bool bSpecified = false;
                    // If the part, the item or the cloud file can't be found, the version becomes
                    // the empty string, which the notify resolver accepts but leaves out of the
                    // lists it returns.
                    Project prj = m_plntprj.ProjectParts[projectPart];
                    if (prj != null)
                    {
                        PnPProjectFile pfile = prj.FindProjectItem(fileItemGuid) as PnPProjectFile;
                        if (pfile != null)
                        {
                            CloudDocFile dfile = DocumentService.GetDocFile(pfile) as CloudDocFile;
                            if (dfile != null)
                            {
                                xrefVersions[file] = dfile.ItemInfo.VersionId;
                                bSpecified = true;
                            }
                        }
                    }

                    if (!bSpecified)
                    {
                        xrefVersions[file] = String.Empty;
                    }
                }

                // Extra files are only searched when the service-wide UpdateBaseXrefs switch is
                // on; SelectExtraFiles also writes their own references into xrefs, xrefTypes,
                // xrefHandles and xrefVersions.
                if (CloudDocumentService.UpdateBaseXrefs)
                {
                    extraFiles = await SelectExtraFiles(plantProjectId, hostProjectId, prjfolder, xrefs, xrefTypes, xrefHandles, xrefVersions).ConfigureAwait(false);
                }

                // Called after SelectExtraFiles, so it sees the entries added for extra files as
                // well.
                CloudDocumentService.BreakCircularXrefs(xrefs);
            }

            // Collects the details of registered batch files from several notify workers at once.
            ConcurrentBag<ProjectFileDetail> bag = new ConcurrentBag<ProjectFileDetail>();
            // Each queue item holds a file detail, its local path and a counter that starts at 0.
            ConcurrentQueue<Tuple<ProjectFileDetail, string, int>> extraFileQueue = new ConcurrentQueue<Tuple<ProjectFileDetail, string, int>>();
            ConcurrentQueue<Tuple<ProjectFileDetail, string, int>> uploadQueue = new ConcurrentQueue<Tuple<ProjectFileDetail, string, int>>();
            ConcurrentQueue<Tuple<ProjectFileDetail, string, int>> notifyQueue = new ConcurrentQueue<Tuple<ProjectFileDetail, string, int>>();
            // Notify workers are told they may stop only once this turns true, which happens after
            // no more items can reach the notify queue.
            bool bUploadingFinished = false;

            m_filesToUpload.ForEach(add => {
                // FileInfo.Length throws if the local file is missing, so a missing file fails Run
                // here, before any worker starts.
                add.Item1.FileSize = (new FileInfo(add.Item2)).Length;
                uploadQueue.Enqueue(new Tuple<ProjectFileDetail, string, int>(add.Item1, add.Item2, 0));
            });

            foreach (KeyValuePair<string, ProjectFileDetail> add in extraFiles)
            {
                extraFileQueue.Enqueue(new Tuple<ProjectFileDetail, string, int>(add.Value, add.Key, 0));
            }

            // Internal source shared by all workers; it is cancelled by any worker's failure
            // callback or by the catch below.
            var source = new CancellationTokenSource();
            var token = source.Token;
            // The same count is used for both the upload and the notify workers.
            int maxTasks = CloudDocumentService.GetMaxTasks(files2Upload);
            var uploadTasks = new Task[maxTasks];
            var notifyTasks = new Task[maxTasks];

            // Each handler is built with three times the batch size; for 4 files that is 12.
            CloudDocumentService.TooManyRequestHandler uploadHandler = new CloudDocumentService.TooManyRequestHandler(3 * files2Upload), notifyHandler = new CloudDocumentService.TooManyRequestHandler(3 * files2Upload);

            for (int i = 0; i < maxTasks; ++i)
            {
                // Each uploaded file goes straight to the notify queue, and source.Cancel is
                // passed as the failure callback, so one failing worker cancels the shared token
                // for all of them.
                uploadTasks[i] = Task.Run(async () => await DocumentService.UploadFile(uploadQueue, () => { return true; },
                                            (f) => notifyQueue.Enqueue(f),
                                            (type) => { return false; },
                                            source.Cancel,
                                            docprj.Scopes,
                                            uploadHandler, token).ConfigureAwait(false));

                // Notify workers pull from the queue that the upload and extra file workers both
                // fill.
                notifyTasks[i] = Task.Run(async () => await DocumentService.NotifyFile(notifyQueue, plantProjectId, hostProjectId,
                                                                      () => { return bUploadingFinished; },
                                                                      (f) => {
                                                                          // Extra files are registered too, but they are not
                                                                          // reported as results.
                                                                          if (!extraFiles.ContainsKey(f.Item2))
                                                                          {
                                                                              bag.Add(f.Item1);
                                                                          }
                                                                          // Storing the new version urn lets the files that
                                                                          // reference this one pass the all-resolved check.
                                                                          xrefVersions[f.Item2] = f.Item1.VersionUrn;
                                                                          if (m_cbprogress != null)
                                                                              m_cbprogress.Invoke(f.Item1.FileName);
                                                                      },
                                                                      (fName) => {
                                                                          // Called with a local path; returns whether the file
                                                                          // can be registered yet, plus the version ids, types
                                                                          // and handles of its resolved references in matching
                                                                          // order.
                                                                          List<string> ls = null;
                                                                          if (!xrefs.TryGetValue(fName, out ls))
                                                                          {
                                                                              // A file with no entry in xrefs has no references
                                                                              // and is ready at once.
                                                                              return new Tuple<bool, List<string>, List<string>, List<long>>(true, null, null, null);
                                                                          }
                                                                          // Example: a file referencing B and C, where B is
                                                                          // uploaded in this batch and still null, is not
                                                                          // ready; once B is registered and C has any version
                                                                          // or the empty string, it is.
                                                                          bool bAllResolved = ls.All((x) => { return xrefVersions.ContainsKey(x) && xrefVersions[x] != null; });

                                                                          // The lists stay null while the file is not ready.
                                                                          List<string> result = null, xrefTypeList = null;
                                                                          List<long> xrefHandleList = null;
                                                                          if (bAllResolved)
                                                                          {
                                                                              result = new List<string>();
                                                                              xrefTypeList = new List<string>();
                                                                              xrefHandleList = new List<long>();

                                                                              foreach (string f in ls)
                                                                              {
                                                                                  string vid = xrefVersions[f];
                                                                                  // Empty-string references are skipped in all three
                                                                                  // lists together, so they keep the same length.
                                                                                  if (!string.IsNullOrEmpty(vid))
                                                                                  {
                                                                                      result.Add(vid);

                                                                                      string xrefType = null;
                                                                                      if (!xrefTypes.TryGetValue(new Tuple<string, string>(fName, f), out xrefType))
                                                                                      {
                                                                                          // A pair missing from the map counts as an
                                                                                          // attachment.
                                                                                          xrefType = "attachment";
                                                                                      }
                                                                                      xrefTypeList.Add(xrefType);

                                                                                      long xrefHandle = -1;
                                                                                      if (!xrefHandles.TryGetValue(new Tuple<string, string>(fName, f), out xrefHandle))
                                                                                      {
                                                                                          // TryGetValue sets the out value to 0 on a miss, so
                                                                                          // -1 is put back here.
                                                                                          xrefHandle = -1;
                                                                                      }
                                                                                      xrefHandleList.Add(xrefHandle);
                                                                                  }
                                                                              }
                                                                          }

                                                                          return new Tuple<bool, List<string>, List<string>, List<long>>(bAllResolved, result, xrefTypeList, xrefHandleList);
                                                                      },
                                                                      (type) => { return false; }, source.Cancel,
                                                                      m_bOverwriteExisting, m_bCreateMissing, notifyHandler, token).ConfigureAwait(false));
            }

            Task[] extraFileTasks = null;
            // Extra file workers are sized by the number of extra files, not by the batch.
            if (extraFiles.Count > 0)
            {
                maxTasks = CloudDocumentService.GetMaxTasks(extraFiles.Count);
                extraFileTasks = new Task[maxTasks];
                for (int i = 0; i < maxTasks; ++i)
                {
                    // A created extra file goes to the notify queue like an upload; if creating it
                    // fails, its existing version urn is stored so the files referencing it are
                    // not left waiting on null.
                    extraFileTasks[i] = Task.Run(async () => await CreateExtraFile(extraFileQueue, plantProjectId, hostProjectId, 
                        (f) => notifyQueue.Enqueue(f), 
                        (f) => {
                            xrefVersions[f.Item2] = f.Item1.VersionUrn;
                        }, token).ConfigureAwait(false));
                }
            }

            try
            {
                // Upload workers are awaited first, then extra file workers, and only then may the
                // notify workers stop; setting the flag earlier could let them finish while items
                // are still arriving.
                await Task.WhenAll(uploadTasks).ConfigureAwait(false);
                // The caller's token is only checked here and after the extra files; it is not
                // passed to the workers.
                if (m_ct.IsCancellationRequested)
                {
                    throw new OperationCanceledException("UserCancelled");
                }

                if (extraFileTasks != null)
                {
                    await Task.WhenAll(extraFileTasks).ConfigureAwait(false);
                    if (m_ct.IsCancellationRequested)
                    {
                        throw new OperationCanceledException("UserCancelled");
                    }
                }

                bUploadingFinished = true;
                await Task.WhenAll(notifyTasks).ConfigureAwait(false);
            }
            catch
            {
                // Any failure, including a user cancellation, also cancels the internal token so
                // workers still running stop, and the exception then goes on to the caller.
                source.Cancel();
                throw;
            }
            finally
            {
                if (m_plntprj != null)
                {
                    // The log is written whether Run succeeds or throws.
                    LogUtils.DumpLog(m_plntprj);
                }
            }

            // Reached only when every worker group has finished without throwing.
            m_files.AddRange(bag);

            Success = true;
            return Success;
        }

        /// <summary>
        /// Finds cloud files that reference batch files already existing in the cloud, and returns
        /// their details keyed by a full local path; it also adds each found file's own references
        /// to the shared maps so Run can register it with the right versions.
        /// </summary>
        internal async Task<ConcurrentDictionary<string, ProjectFileDetail>> SelectExtraFiles(
            string plantProjectId,
            string hostProjectId,
            string prjfolder,
            Dictionary<string, List<string>> xrefs,
            Dictionary<Tuple<string, string>, string> xrefTypes,
            Dictionary<Tuple<string, string>, long> xrefHandles,
            ConcurrentDictionary<string, string> xrefVersions)
        {
            ConcurrentDictionary<string, ProjectFileDetail> extraFiles = new ConcurrentDictionary<string, ProjectFileDetail>();
            Dictionary<string, ProjectFileDetail> dwgs = new Dictionary<string, ProjectFileDetail>();
            Dictionary<string, string> versionUrns = new Dictionary<string, string>();
            // add existing dwgs
            m_filesToUpload.ForEach(x =>
            {
                // Files whose file urn is urn:new are skipped; only files that already have a
                // cloud urn are searched.
                if (string.Compare(x.Item1.FileUrn, "urn:new", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    dwgs[x.Item2] = x.Item1;
                    // Keyed by version urn, so two entries with the same version urn keep only one
                    // file urn.
                    versionUrns[x.Item1.VersionUrn] = x.Item1.FileUrn;
                }
            });

            // With nothing to search, no client is taken and the result is empty.
            if (versionUrns.Count == 0)
            {
                return extraFiles;
            }

            IPlantProjectsClient ProjectsClient = ProjectsService.Instance.GetProjectsClient(this.DocumentService.Region, this.DocumentService.SessionId);
            // Each existing file is searched in parallel, and any exception for one file is
            // swallowed so the others still count.
            await Task.WhenAll(versionUrns.Select(async x =>
            {
                try
                {
                    CloudDocFile dfile = DocumentService.FindDocFileByFileUrn(x.Value) as CloudDocFile;
                    if (dfile != null)
                    {
                        // check dependencies
                        var res = await P360Service.GetProjectItemDependency(this.DocumentService.Region, this.DocumentService.SessionId, dfile.ItemInfo.Id, true).ConfigureAwait(false);
                        foreach (var dd in res)
                        {
                            // Only dependencies whose DependsOn is this file's item id and whose
                            // type is XREF are kept, that is, items that refer to this file.
                            if (string.Compare(dfile.ItemInfo.Id, dd.DependsOn, StringComparison.OrdinalIgnoreCase) == 0 &&
                                string.Compare(dd.DependencyType, "XREF", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                CloudDocFile ddd = DocumentService.TryGetDocFileById(dd.ItemId, false) as CloudDocFile;
                                if (ddd != null)
                                {
                                    // Checked-out files are skipped.
                                    if (!ddd.CheckedOut)
                                    {
                                        // get filename
                                        string filePath = Path.Combine(prjfolder, ddd.ItemInfo.Name);
                                        // Files already in the batch or already found are not
                                        // fetched again.
                                        if (!dwgs.ContainsKey(filePath) && !extraFiles.ContainsKey(filePath))
                                        {
                                            // find file details
                                            ProjectFileDetail xfile = await ProjectsClient.GetFile(plantProjectId, hostProjectId, ddd.ItemInfo.A360Link).ConfigureAwait(false);
                                            extraFiles[filePath] = xfile;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            })).ConfigureAwait(false);
            // The client taken above is released once every search has finished.
            ProjectsService.Instance.ReleaseClient(DocumentService.Region, DocumentService.SessionId);
            
            // For each extra file, builds the list of files it refers to from its XrefsFrom
            // details, in the same shape the associations gave for batch files.
            foreach (var entry in extraFiles)
            {
                string fName = entry.Key;
                ProjectFileDetail pfd = entry.Value;

                List<string> referencing = new List<string>();

                // Replaces any entry the associations gave for this path.
                xrefs[fName] = referencing;

                
                if (pfd.XrefsFrom != null)
                {
                    foreach (ProjectFileDetail pd2 in pfd.XrefsFrom)
                    {
                        string fPath;
                        CloudDocFile dfile = DocumentService.FindDocFileByFileUrn(pd2.FileUrn) as CloudDocFile;
                        // A file with no matching cloud file gets a path under a fresh Guid
                        // folder, so it matches no other key, and it is fixed at its given
                        // version.
                        if (dfile == null)
                        {
                            fPath = Path.Combine(prjfolder, Guid.NewGuid().ToString(), pd2.FileName);
                            referencing.Add(fPath);
                            xrefVersions[fPath] = pd2.VersionUrn;
                        }
                        else 
                        {
                            fPath = Path.Combine(prjfolder, dfile.ItemInfo.Name);
                            referencing.Add(fPath);
                            // Files in the batch or among the extras get null, so the extra file
                            // waits for their new versions; others keep the version given.
                            if (dwgs.ContainsKey(fPath) || extraFiles.ContainsKey(fPath))
                            {
                                xrefVersions[fPath] = null;
                            }
                            else
                            {
                                xrefVersions[fPath] = pd2.VersionUrn;
                            }
                        }

                        xrefTypes[new Tuple<string, string>(fName, fPath)] = string.IsNullOrEmpty(pd2.XrefType) ? "attachment" : pd2.XrefType;
                        // No drawing handle is known for these references, so -1 is stored.
                        xrefHandles[new Tuple<string, string>(fName, fPath)] = -1;
                    }
                }
            }

            return extraFiles;
        }

        /// <summary>
        /// Works through the shared queue until it is empty or ct is cancelled, checking each extra
        /// file in as a new version and copying its current stored content to the new storage
        /// object. StorageCreated gets the new detail with the original path, and
        /// StorageCreationFailed gets the original item on any exception.
        /// </summary>
        internal async Task CreateExtraFile(ConcurrentQueue<Tuple<ProjectFileDetail, string, int>> queue,
                                                   string plantProjectId, string hostProjectId,
                                                   Action<Tuple<ProjectFileDetail, string, int>> StorageCreated,
                                                   Action<Tuple<ProjectFileDetail, string, int>> StorageCreationFailed,
                                                   CancellationToken ct)
        {
            IPlantProjectsClient projectsClient = ProjectsService.Instance.GetProjectsClient(this.DocumentService.Region, this.DocumentService.SessionId);
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
            while (true)
            {
                if (ct.IsCancellationRequested)
                    break;

                Tuple<ProjectFileDetail, string, int> fileToUpload;
                // Several workers share the queue, so an empty dequeue ends this worker.
                if (!queue.TryDequeue(out fileToUpload))
                    break;

                try
                {
                    // BumpVersion true with the file's current urns asks for a new version of the
                    // same file.
                    CheckInProjectItemsRequest checkinRequest = new CheckInProjectItemsRequest()
                    {
                        PlantProjectId = plantProjectId,
                        HostProjectId = hostProjectId,
                        Files = new List<ProjectFile>()
                        {
                          new ProjectFile()
                          {
                              FileName = fileToUpload.Item1.FileName,
                              FileUrn = fileToUpload.Item1.FileUrn,
                              VersionUrn = fileToUpload.Item1.VersionUrn,
                              FileStorageObject = fileToUpload.Item1.FileStorageObject,
                              FileSize = fileToUpload.Item1.FileSize,
                              FileHidden = false,
                              ParentFolderUrn = fileToUpload.Item1.ParentFolderUrn, 
                              BumpVersion = true
                          }
                        }
                    };

                    var requestResult = await projectsClient.CheckInProjectItems(checkinRequest, null, ct).ConfigureAwait(false);
                    // The check-in runs as a job: the code waits for it to complete, reads the
                    // response data and takes the first returned file as the new version.
                    var result = JsonConvert.DeserializeObject<CheckInProjectItemsResponse>((await CloudDocumentService.WaitJobRequestComplete(requestResult)).Data);
                    ProjectFileDetail resFile = result.Files[0];

                    // copy object
                    string bucket = ProjectServiceHelpers.SplitStorageUrn(fileToUpload.Item1.FileStorageObject).Item1;
                    string targetBucket = ProjectServiceHelpers.SplitStorageUrn(resFile.FileStorageObject).Item1;
                    // When both storage objects are in the same non-empty bucket a server-side
                    // copy is enough; otherwise the content is downloaded to a temp file and
                    // uploaded to the target bucket.
                    if (!string.IsNullOrEmpty(bucket) && string.Compare(bucket, targetBucket, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // copy object
                        CopyFileRequest cfr = new CopyFileRequest()
                        {
                            SourceObjectKey = fileToUpload.Item1.FileStorageObject,
                            TargetObjectKey = resFile.FileStorageObject
                        };
                        await projectsClient.CopyFile(cfr, ct).ConfigureAwait(false);
                    }
                    else
                    {
                        // no luck, download and re-upload it.
                        using (TempFileDisposer tmpDisposer = new TempFileDisposer())
                        {
                            string tmpFile = Path.GetTempFileName();
                            // The disposer is given the temp file so it is handled when the using
                            // block ends.
                            tmpDisposer.Add(tmpFile, false);

                            // download
                            DownloadFileRequest dfr = new DownloadFileRequest()
                            {
                                BucketKey = bucket,
                                FileName = tmpFile,
                                ObjectKey = fileToUpload.Item1.FileStorageObject
                            };
                            await projectsClient.DownloadFile(dfr, ct).ConfigureAwait(false);

                            PlantUploadFileRequest ur = new PlantUploadFileRequest()
                            {
                                BucketKey = targetBucket,
                                FileName = tmpFile,
                                ObjectKey = resFile.FileStorageObject
                            };
                            await projectsClient.UploadFile(ur, null, ct).ConfigureAwait(false);
                        }
                    }

                    ProjectsService.Instance.ReleaseClient(DocumentService.Region, DocumentService.SessionId);
                    // The new detail keeps the original local path and starts the counter at 0.
                    StorageCreated.Invoke(new Tuple<ProjectFileDetail, string, int>(resFile, fileToUpload.Item2, 0));
                }
                catch
                {
                    // The error is not rethrown, so one failing file doesn't stop this worker from
                    // taking the next.
                    StorageCreationFailed.Invoke(fileToUpload);
                }
            }
        }
    }
}

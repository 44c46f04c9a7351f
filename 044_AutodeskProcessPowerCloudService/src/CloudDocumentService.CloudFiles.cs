/*
 * Sends project files to the cloud projects service in parallel and waits for all of the requests
 * to finish. CreateCloudFile and CheckInCloudMetadata load the files into a shared queue and start
 * a fixed pool of workers. Each worker takes one file at a time, sends a one-file request, waits
 * for the returned job through WaitJobRequestComplete, and reads the job data as an
 * AddNewFilesResponse. A failure that TooManyRequestHandler.Handle accepts puts the file back on
 * the queue; any other failure stops that worker. DeleteFileReferences instead starts one task per
 * file and treats BadRequest or NotFound as a reference that is already gone.
 */
using Autodesk.Plant.Common.Entities;
using Autodesk.Plant.Projects.Client;
using Autodesk.ProcessPower.CloudService.Web;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.ProjectManager;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.ProcessPower.CloudService
{
    public partial class CloudDocumentService
    {
        async Task CreateCloudFile(ConcurrentQueue<ProjectFile> files, string plantProjectId, CloudDocProject cloudprj)
        {
            // Number of worker tasks that drain the queue at the same time, which bounds how many
            // AddNewFiles requests are in flight.
            const int MULTITHREADCOUNT = 10;
            var tasks = new List<Task>();

            var bag = new ConcurrentBag<ProjectFileDetail>();

            TooManyRequestHandler handler = TooManyRequestHandler.Instance;
            // One client is fetched for this Region and SessionId and shared by every worker.
            IPlantProjectsClient ProjectsClient = Autodesk.ProcessPower.CloudService.Web.ProjectsService.Instance.GetProjectsClient(this.Region, this.SessionId);
            Newtonsoft.Json.JsonSerializerSettings settings = Autodesk.Plant.P360.Common.Serialization.JsonSettings.Default.JsonSerializerSettings;

            // Worker loop: it keeps taking files until it finds the queue empty, handling one file
            // per request.
            async Task func(ConcurrentQueue<ProjectFile> queue)
            {
                for (; ; )
                {
                    ProjectFile f;
                    if (queue.TryDequeue(out f))
                    {
                        try
                        {
                            var req = new AddNewFilesRequest()
                            {
                                PlantProjectId = plantProjectId,
                                HostProjectId = cloudprj.ProjectId,
                                Files = new List<ProjectFile>() { f }
                            };
                            // The awaited result of AddNewFiles is passed to
                            // WaitJobRequestComplete, whose returned Data holds the job's JSON
                            // result.
                            var jobidtask = ProjectsClient.AddNewFiles(req, null, CancellationToken.None).ConfigureAwait(false);
                            var json = await CloudDocumentService.WaitJobRequestComplete(await jobidtask);

                            var response = JsonConvert.DeserializeObject<AddNewFilesResponse>(json.Data, settings);

                            foreach (var m in response.Files)
                            {
                                bag.Add(m);
                                // A negative size in the response is replaced by the size of the
                                // file that was sent.
                                if (m.FileSize < 0)
                                {
                                    m.FileSize = f.FileSize;
                                }
                            }
                        }
                        catch(System.Exception x)
                        {
                            // When Handle accepts the exception, the file goes to the back of the
                            // queue and this worker carries on. Because this worker keeps looping,
                            // a requeued file is still picked up even if the other workers have
                            // already exited on an empty queue.
                            if(handler.Handle(x))
                            {
                                queue.Enqueue(f);
                                continue;
                            }

                            // Any exception that Handle does not accept ends this worker, and the
                            // message names the file.
                            throw new System.Exception("Failed to create storage for " + f.FileName, x);
                        }
                    }
                    else
                    {

                        break;
                    }
                }
            }

            ConcurrentQueue<ProjectFile> filesQueue = new ConcurrentQueue<ProjectFile>();
            // The workers drain filesQueue rather than the caller's files collection.
            files.ForEach(f => filesQueue.Enqueue(f));
            for (int i = 0; i < MULTITHREADCOUNT; i++)
            {
                // StartNew with an async lambda returns a Task<Task>. Unwrap makes the stored task
                // finish only when func has finished; without it, WaitAll would return as soon as
                // each lambda reached its first await.
                tasks.Add(Task.Factory.StartNew(async () => { await func(filesQueue).ConfigureAwait(false); }).Unwrap());
            }

            try
            {
                // Blocks until every worker ends. If any worker threw, WaitAll raises an
                // AggregateException holding all of their errors.
                Task.WaitAll(tasks.ToArray());
            }
            catch(System.Exception x)
            {
                // Every worker failure reaches the caller under this single outer exception.
                throw new Exception("Faild to create create file storage on cloud", x);
            }

            return;
        }

        async Task CheckInCloudMetadata(ConcurrentQueue<ProjectFile> files, string plantProjectId, CloudDocProject cloudprj)
        {
            // The check-in pool uses five workers, half the number used for file creation.
            const int MULTITHREADCOUNT = 5;
            var tasks = new List<Task>();

            var bag = new ConcurrentBag<ProjectFileDetail>();

            TooManyRequestHandler handler = TooManyRequestHandler.Instance;
            IPlantProjectsClient ProjectsClient = Autodesk.ProcessPower.CloudService.Web.ProjectsService.Instance.GetProjectsClient(this.Region, this.SessionId);
            Newtonsoft.Json.JsonSerializerSettings settings = Autodesk.Plant.P360.Common.Serialization.JsonSettings.Default.JsonSerializerSettings;

            async Task func(ConcurrentQueue<ProjectFile> queue)
            {
                for (; ; )
                {
                    ProjectFile f;
                    if (queue.TryDequeue(out f))
                    {
                        try
                        {
                            var req = new CheckInProjectItemsRequest()
                            {
                                PlantProjectId = plantProjectId,
                                HostProjectId = cloudprj.ProjectId,
                                Files = new List<ProjectFile>() { f }
                            };
                            var jobidtask = ProjectsClient.CheckInProjectItems(req, null, CancellationToken.None).ConfigureAwait(false);
                            var json = await CloudDocumentService.WaitJobRequestComplete(await jobidtask);

                            // The check-in job result is read with the same AddNewFilesResponse
                            // shape used for new files.
                            var response = JsonConvert.DeserializeObject<AddNewFilesResponse>(json.Data, settings);

                            foreach (var m in response.Files)
                            {
                                // Any returned file whose status is not "complete" throws, using
                                // the status as the message. The catch below then sends that
                                // exception through Handle as well.
                                if(m.Status != "complete")
                                {
                                    throw new System.Exception(m.Status);
                                }
                                bag.Add(m);
                            }
                        }
                        catch (System.Exception x)
                        {
                            if (handler.Handle(x))
                            {
                                queue.Enqueue(f);
                                continue;
                            }

                            // Unhandled check-in failures name the file in the same way file
                            // creation does.
                            throw new System.Exception("Failed to create storage for " + f.FileName, x);
                        }
                    }
                    else
                    {

                        break;
                    }
                }
            }

            ConcurrentQueue<ProjectFile> filesQueue = new ConcurrentQueue<ProjectFile>();
            files.ForEach(f => filesQueue.Enqueue(f));
            for (int i = 0; i < MULTITHREADCOUNT; i++)
            {
                tasks.Add(Task.Factory.StartNew(async () => { await func(filesQueue).ConfigureAwait(false); }).Unwrap());
            }

            try
            {
                Task.WaitAll(tasks.ToArray());
            }
            catch (System.Exception x)
            {
                throw new Exception("Faild to create create file storage on cloud", x);
            }

            return;
        }

        /// <summary>
        /// Sends one delete request per file, all started at once with no worker limit. Each task
        /// uses its own client.
        /// </summary>
        async Task DeleteFileReferences(CloudDocProject cloudprj, ConcurrentQueue<ProjectFile> files, string plantProjectId)
        {
            var tasks = new List<Task>();
            var bag = new ConcurrentBag<ProjectFileDetail>();

            foreach (ProjectFile cfile in files)
            {
                Func<Task> func = async () =>
                {
                    IPlantProjectsClient ProjectsClient = Autodesk.ProcessPower.CloudService.Web.ProjectsService.Instance.GetProjectsClient(this.Region, this.SessionId);
                    // The request id is built from cloudprj.Id; for example, an Id of 42 gives
                    // "plant.42".
                    string plantId = string.Concat("plant.", cloudprj.Id);

                    try
                    {
                        var request = new DeleteFileReferencesRequest()
                        {
                            PlantProjectId = plantId,
                            HostProjectId = cloudprj.ProjectId,
                            FileUrns = new HashSet<string>() { cfile.FileUrn }
                        };
                        var result = await ProjectsClient.DeleteFileReferences(request, null, CancellationToken.None).ConfigureAwait(false);
                        // Each request carries a single URN, so at most the first returned detail
                        // is recorded.
                        if (result.Files.Count > 0)
                        {
                            bag.Add(result.Files[0]);
                        }
                    }
                    catch (System.Exception x)
                    {
                        string json = string.Empty;
                        // ParseResponseException extracts the HTTP status and the response body;
                        // the body is placed in json for the error message.
                        var status = ParseResponseException(x, out json);
                        switch (status)
                        {
                            // A BadRequest or NotFound response means the reference cannot be
                            // found. The file is recorded as a complete, hidden entry copied from
                            // the input instead of being treated as a failure.
                            case System.Net.HttpStatusCode.BadRequest:
                            case System.Net.HttpStatusCode.NotFound:
                                {
                                    bag.Add(new ProjectFileDetail()
                                    {
                                        FileName = cfile.FileName,
                                        FileStorageObject = cfile.FileStorageObject,
                                        FileUrn = cfile.FileUrn,
                                        VersionUrn = cfile.VersionUrn,
                                        ParentFolderUrn = cfile.ParentFolderUrn,
                                        FileSize = cfile.FileSize,
                                        FileHidden = true, // points true option to indicates unknow file when downloading from cloud
                                        Status = "complete"
                                    });
                                }
                                break;
                            case System.Net.HttpStatusCode.Unauthorized:
                            case System.Net.HttpStatusCode.Forbidden:
                            default:
                                // For every other status, CheckAndThrowFileLockedError can raise a
                                // file-locked error first. If it returns, a
                                // DocumentServiceException is thrown with the localized message
                                // and the response body.
                                await CheckAndThrowFileLockedError(x, ErrorCode.ERR_UNABLE_DELETE_FILE, plantId, cloudprj.ProjectId, cfile.FileUrn, ProjectsClient).ConfigureAwait(false);
                                throw new Autodesk.ProcessPower.ProjectManager.DocumentServiceException(ErrorCode.ERR_UNABLE_DELETE_FILE, new System.Exception(string.Format(LocalResources.IDS_ERROR_DELETE_FILE, cfile.FileName), new System.Exception(json)));
                        }
                    }
                };

                // Task.Run takes the Func<Task> overload here, so the stored task completes only
                // when the async delete, including its error handling, has finished.
                tasks.Add(Task.Run(func));
            }

            try
            {
                // Waits for all the deletes. Any failed task makes WaitAll throw, and that error
                // is wrapped below.
                Task.WaitAll(tasks.ToArray());
            }
            catch (System.Exception x)
            {
                throw new AggregateException("Faild to create create file storage on cloud", x);
            }
        }
    }
}

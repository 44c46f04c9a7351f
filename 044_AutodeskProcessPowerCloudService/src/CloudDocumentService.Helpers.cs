/*
 * Helpers for the cloud document service. A handler sleeps and asks for a retry when an HTTP 429
 * appears in an exception chain, and a set of constants names operations and item kinds. Other
 * helpers map project ids between "plant."-prefixed and plain GUID forms, and wait for job
 * notifications. Progress callbacks run a blocking service health check on every twentieth wait
 * cycle. Zipped .dcf packages are downloaded from signed storage URLs and extracted, and a
 * permission cache holds what has been recorded per project or per folder.
 */
using Autodesk.AutoCAD.DCF;
using Autodesk.Http;
using Autodesk.AutoCAD.Internal;
using Autodesk.Plant.Common.Entities;
using Autodesk.Plant.PubNub;
using Autodesk.ProcessPower.CloudService.DataConvert;
using Autodesk.ProcessPower.CloudService.Serialization;
using Autodesk.ProcessPower.CloudService.V2;
using Autodesk.ProcessPower.CloudService.Web;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.PnPDataLinks;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.P360.Data;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using System.Xml.Serialization;
using CloudProjectAttribute = Autodesk.ProcessPower.ProjectManager.Attribute;
using ProjectAttribute = Autodesk.ProcessPower.ProjectManager.Attribute;
using Process = Autodesk.AutoCAD.Internal.Process;
using Task = System.Threading.Tasks.Task;
namespace Autodesk.ProcessPower.CloudService
{
    public partial class CloudDocumentService
    {
        internal partial class TooManyRequestHandler
        {
            /// <summary>
            /// Upper bound on how many waits this handler grants over its whole lifetime.
            /// </summary>
            private int _maxRetry;
            /// <summary>
            /// Counts the waits already granted. It is never reset, so one instance spreads a
            /// single retry budget across every call and thread that shares it.
            /// </summary>
            private int _count;

            public TooManyRequestHandler(int maxRetry)
            {
                _maxRetry = maxRetry;
                // Zero or negative limits fall back to 100 retries.
                if (_maxRetry <= 0)
                    _maxRetry = 100;
            }
            /// <summary>
            /// Waits before a retry when the service reports too many requests.
            /// The period is increasing by times
            /// </summary>
            public bool Handle(Exception ex)
            {
                // Fast exit without taking the lock once the budget is used up. The check is
                // repeated inside the lock because another thread may have raised the count in
                // between.
                if (_count == _maxRetry)
                    return false;

                // Walks the exception and its inner exceptions, so a 429 wrapped by other
                // exceptions still triggers a wait. Any other exception chain returns false.
                while (ex != null)
                {
                    if (ex is HttpResponseException hre && hre.Response.StatusCode == (HttpStatusCode)429)
                    {
                        // The sleep happens while the lock is held, so threads that hit 429 at the
                        // same time wait one after another instead of all retrying together.
                        lock (this)
                        {
                            if (_count >= _maxRetry)
                                return false;
                            _count++;
                            // 500 ms times the retry number, e.g. the 3rd retry waits 1500 ms. The
                            // 50000 ms cap is only passed after the 100th retry.
                            int interval = 5 * 1000 * _count / 10;
                            if (interval > 50000)
                                interval = 50000;

                            // A Retry-After delta from the server replaces the computed interval,
                            // and the 50000 ms cap is not applied to it.
                            TimeSpan? waitTimeSpan = hre.Response.Headers.RetryAfter?.Delta;
                            if (waitTimeSpan != null)
                                interval = (int)waitTimeSpan.Value.TotalMilliseconds;

                            Thread.Sleep(interval);
                            return true;
                        }
                    }

                    ex = ex.InnerException;
                }
                return false;
            }
        }

        public static string g_tmpfolder = null;

        internal static string OP_GET = "GET";
        internal static string OP_CHECKOUT = "CHECKOUT";
        internal static string OP_UNDO = "UNDO";
        internal static string OP_ADD = "ADD";
        internal static string OP_PATCH = "PATCH";
        internal static string OP_UPDATE = "UPDATE";
        internal static string OP_MODIFY = "MODIFY";
        internal static string OP_DELETE = "DELETE";
        internal static string OP_CHECKIN = "CHECKIN";
        internal static string OP_UN_LINK_NOT_INSERVER_SPEC = "UNLINKNOTINSERVERSPEC";
        internal static string OP_ADD_OUT_OF_PROJECT_SPEC = "ADD_OUT_OF_PROJECT_SPEC";

        internal static string OP_PAR_RECYCLE = "RECYCLE";
        internal static string OP_PAR_UNLINK = "UNLINK";
        internal static string OP_PAR_NEWNPARENT = "NEWPARENT";
        internal static string OP_PAR_NEWNAME = "NEWNAME";
        internal static string OP_PAR_NEWNPARENTURN = "NEWPARENTURN";

        internal static string FILEITEM = "FILE";
        internal static string FOLDERITEM = "FOLDER";
        internal static string PROJECTITEM = "PROJECT";
        internal static string DATABASEITEM = "DATABASE";
        internal static string ROOTFOLDERID = "ROOT";

        /// <summary>
        /// Static, so every service instance shares the same login map.
        /// </summary>
        static Dictionary<string, CloudLogIn> m_docLogins = new Dictionary<string, CloudLogIn>();
        private static string ORIGINAL_PROJECT = "ORIGINAL";

        /// <summary>
        /// Built once for the type and reused, since constructing an XmlSerializer is costly.
        /// </summary>
        private static XmlSerializer s_serializer = new XmlSerializer(typeof(CloudDocumentService));

        /// <summary>
        /// Both this and NotifyStepProgress send the message through the same custom progress
        /// notification.
        /// </summary>
        private void NotifyProgress(string msg)
        {
            NotifyDocOperationProgessCustom(msg);
        }

        private void NotifyStepProgress(string msg)
        {
            NotifyDocOperationProgessCustom(msg);
        }

        /// <summary>
        /// Splits on '.' and needs exactly two non-empty parts with a GUID as the second. For
        /// example, "plant.&lt;guid&gt;" becomes the GUID in lowercase hyphenated form. Any other
        /// shape gives an empty string, and null input throws.
        /// </summary>
        internal string ConvertFromMicroServiceProjectId(string incomingId)
        {
            string newId = string.Empty;

            var id = incomingId.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

            if (id.Length == 2)
            {
                string guidPart = id[1];
                if (!string.IsNullOrEmpty(guidPart) && Guid.TryParse(guidPart, out Guid guid))
                {
                    newId = guid.ToString();
                }
            }
            return newId;
        }

        /// <summary>
        /// Reverse of ConvertFromMicroServiceProjectId: prefixes "plant.", and returns an empty
        /// string for null or empty ids.
        /// </summary>
        internal string ConvertToMicroServiceProjectId(string outgoingId)
        {
            if (string.IsNullOrEmpty(outgoingId))
                return string.Empty;

            return $"plant.{outgoingId}";
        }

        internal static async Task<PlantNotificationJob> WaitJobRequestComplete(string jobid)
        {
            // Throws the "timeout" exception if no notification arrives, the wait was not entered,
            // or no job is returned.
            var notification = await PlantPubnubLocker<PlantNotificationJob>.WaitAsync(jobid, 900000);
            if (notification == null || notification.Entered == false || notification.Return == null)
                throw new Exception("Job failed: timeout");

            var job = notification.Return;
            // The status is compared without regard to case. Any status other than Completed
            // throws, with the job's Data as the message.
            if (string.Compare(job.Status, PlantNotificationJob.JobStatus.Completed, StringComparison.OrdinalIgnoreCase) != 0)
                throw new Exception(job.Data);
            return job;
        }

        /// <summary>
        /// The health check runs only on cycles 19, 39, 59 and so on. Task.Run with
        /// ConfigureAwait(false) lets the synchronous Wait block without needing the caller's
        /// synchronization context. A non-2xx status throws and so ends the caller's wait loop.
        /// </summary>
        internal void ProjectServiceProgressCallback(string message, int waitCycle)
        {
            if ((waitCycle + 1) % 20 == 0)
            {
                HttpStatusCode statusCode = HttpStatusCode.OK;
                var task = Task.Run(async () => statusCode = await ProjectsService.Instance.CheckProjectServiceHealth().ConfigureAwait(continueOnCapturedContext: false));

                task.Wait();
                if ((int)statusCode < 200 || (int)statusCode >= 300)
                {
                    throw new DocumentServiceException(ErrorCode.CommunicationDDSFailed, new Exception($"Project service unavailable. HttpStatusCode = {statusCode}"));
                }
            }

            if (!string.IsNullOrEmpty(message))
                NotifyDocOperationProgessCustom(message);
        }

        /// <summary>
        /// Same scheme as ProjectServiceProgressCallback, but it checks the P360 service health.
        /// </summary>
        internal void P360ServiceProgressCallback(string message, int waitCycle)
        {
            if ((waitCycle + 1) % 20 == 0)
            {
                HttpStatusCode statusCode = HttpStatusCode.OK;
                var task = Task.Run(async () => statusCode = await ProjectsService.Instance.CheckP360ServiceHealth().ConfigureAwait(continueOnCapturedContext: false));

                task.Wait();
                if ((int)statusCode < 200 || (int)statusCode >= 300)
                {
                    throw new DocumentServiceException(ErrorCode.CommunicationDDSFailed, new Exception($"P360 service unavailable. HttpStatusCode = {statusCode}"));
                }
            }

            if (!string.IsNullOrEmpty(message))
                NotifyDocOperationProgessCustom(message);
        }

        /// <summary>
        /// Downloads the zip for one project from its signed URL and extracts the entry
        /// "&lt;projectId&gt;.dcf" to a new temp path ending in .dcf, which is returned. The zip
        /// itself is handed to the disposer so it goes away when the using block ends.
        /// </summary>
        internal async Task<string> OSSDownloadProjectDatabaseSigned(KeyValuePair<string, string> p, string region, string sessionId)
        {
            using (TempFileDisposer disposer = new TempFileDisposer())
            {
                //p.Key is the projectid
                //p.Value  is the url to download
                var pname = p.Key;
                string ename = $"{pname}.dcf";
                string masterdbname = Path.ChangeExtension(Path.GetTempFileName(), ".dcf");
                //get zip temp file
                string tmpfilename = Path.GetTempFileName() + ".zip";
                try
                {
                    // Only download failures are wrapped as DownloadSchemaFromOssFailed.
                    // Extraction errors propagate unchanged.
                    await ProjectsService.Instance.OSSDownloadSignedResourceAsync(p.Value, tmpfilename, region, sessionId).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    throw new DocumentServiceException(ErrorCode.DownloadSchemaFromOssFailed, e);
                }
                disposer.Add(tmpfilename, false);
                // Passes the zip to RetainPackageFile under a descriptive label before extraction.
                RetainPackageFile(tmpfilename, $"OSSDownload {pname}.zip");
                ExtractFromArchive(tmpfilename, masterdbname, ename);
                return masterdbname;
            }
        }

        /// <summary>
        /// Each dictionary key is a part name and each value a signed URL. A package lands in
        /// localpath as "&lt;key&gt;.dcf.zip", and its entry "&lt;key&gt;.dcf" is extracted as
        /// "&lt;schema&gt;.dcf", e.g. key "PnId" gives ProcessPower.dcf. All downloads finish
        /// before any extraction starts.
        /// </summary>
        internal async Task DownloadDcfFilesAsync(string localpath, Dictionary<string, string> storageId, string region, string sessionId)
        {
            // A lazy query that is enumerated twice, once for downloads and once for extraction.
            // It yields the same paths both times because every value is computed from the
            // dictionary entry.
            var names = storageId.Select(c =>
            {
                var itemUrl = c.Value;
                string fileInZip = $"{c.Key}.dcf";
                string baseName = $"{GetSchemaName(c.Key)}.dcf";
                string fileName = Path.Combine(localpath, baseName);
                string pkgName = Path.Combine(localpath, fileInZip) + ".zip";
                return new Tuple<string, string, string, string>(itemUrl, pkgName, fileName, fileInZip);
            });
            await Task.WhenAll(names.Select(c => ProjectsService.Instance.OSSDownloadSignedResourceAsync(c.Item1, c.Item2, region, sessionId))).ConfigureAwait(false);
            // Extracts the packages in parallel and deletes each zip after its extraction.
            Parallel.ForEach(names, c =>
            {
                ExtractFromArchive(c.Item2, c.Item3, c.Item4);
                if (File.Exists(c.Item2))
                    File.Delete(c.Item2);
            });
        }

        internal static string GetSchemaName(string partName)
        {
            // Only "PnId", in any case, is renamed, to "ProcessPower". Every other part name is
            // its own schema name.
            return string.Compare(partName, "PnId", StringComparison.OrdinalIgnoreCase) == 0 ? "ProcessPower" : partName;

        }

        internal static bool RecycleBinEnabled => true;

        internal static bool BimTeamEnabled => false;

        internal static bool BimDocsEnabled => true;

        /// <summary>
        /// Gets max jobs to run with unless the system variable PLANTUPLOADJOBS is set
        /// Meant to be called once to the start of a massive job that requires many service connections
        /// </summary>
        /// <param name="jobsCount">Total jobs pending</param>
        /// <returns></returns>
        internal static int GetMaxTasks(int jobsCount = 0)
        {
            int maxRunners = 8;
            try
            {
                int maxJobs = Convert.ToInt32(Environment.GetEnvironmentVariable("PLANTUPLOADJOBS"));
                if (maxJobs > 0 && maxJobs < maxRunners)
                    maxRunners = maxJobs;
            }
            catch { }
            if (jobsCount > 0 && maxRunners > jobsCount)
                maxRunners = jobsCount;
            return maxRunners;
        }

        /// <summary>
        /// Reads the AutoCAD system variable on every access. A null value or any failure gives
        /// false, and a nonzero numeric value converts to true.
        /// </summary>
        internal static bool UpdateBaseXrefs
        {
            get
            {
                bool retVal = false;
                try
                {
                    object obj = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PLANTCOLLABORATIONUPDATEXREFS");
                    if (obj != null)
                        retVal = Convert.ToBoolean(obj);
                }
                catch (Exception) { }
                return retVal;
            }
        }

        /// <summary>
        /// Records which permissions have been seen per host project, or per folder for
        /// "b."-prefixed hosts that have a folder path, so callers can ask whether a full set of
        /// permissions is already known.
        /// </summary>
        internal class PermissionCache
        {
            // Per project cache, this according to P360 logic
            // when set permissions in project mode, means this project all files are same permission with this project
            private Dictionary<string, HashSet<string>> ProjectsCache { get; } = new Dictionary<string, HashSet<string>> ();

            // Per host folder cache, this usually used for sub folder or new folder which created by sub folder.
            private Dictionary<string, HashSet<string>> FoldersCache { get; } = new Dictionary<string, HashSet<string>>();

            // Per host project cache. It means whether this user is P360 plant admin.
            internal bool? PlantProjectAdmin { get; set; }

            /// <summary>
            /// True only if every requested permission is present at one level. The project entry
            /// is checked first, then the folder entry for "b." hosts with a folder path. An empty
            /// request list is true whenever a matching entry exists.
            /// </summary>
            public bool FindInCache(string hostProjectId, string folderUrn, string folderPath, List<string> permissions)
            {
                HashSet<string> cache = null;
                if (ProjectsCache.TryGetValue(hostProjectId, out cache) && permissions.All(x => cache.Contains(x)))
                    return true;
                if (hostProjectId.StartsWith("b.", StringComparison.Ordinal) && !string.IsNullOrEmpty(folderPath))
                {
                    return FoldersCache.TryGetValue(folderUrn, out cache) && permissions.All(x => cache.Contains(x));
                }
                return false;
            }

            /// <summary>
            /// Writes to exactly one level, chosen by the same rule as FindInCache. Permissions are
            /// only added, never removed, until ClearCache runs.
            /// </summary>
            public void UpdateCache(string hostProjectId, string folderUrn, string folderPath, List<string> permissions)
            {
                HashSet<string> cache = null;
                if (hostProjectId.StartsWith("b.", StringComparison.Ordinal) && !string.IsNullOrEmpty(folderPath))
                {
                    if (!FoldersCache.TryGetValue(folderUrn, out cache))
                    {
                        cache = new HashSet<string>();
                        FoldersCache[folderUrn] = cache;
                    }
                }
                else
                {
                    if (!ProjectsCache.TryGetValue(hostProjectId, out cache))
                    {
                        cache = new HashSet<string>();
                        ProjectsCache[hostProjectId] = cache;
                    }
                }
                permissions.ForEach(x => { cache.Add(x); });
            }

            /// <summary>
            /// Also resets the admin flag to null so it reads as unknown again.
            /// </summary>
            public void ClearCache()
            {
                ProjectsCache.Clear();
                FoldersCache.Clear();
                PlantProjectAdmin = null;
            }
        }
    }
}

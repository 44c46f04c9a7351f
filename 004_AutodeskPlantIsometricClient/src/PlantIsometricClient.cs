/*
 * Acts as a client for a remote isometric-generation service. It allocates storage, uploads local
 * PCF files and an optional advanced config file, posts processing jobs, reads job manifests from
 * object storage, downloads results and subscribes to progress notifications. In ProcessPcfFiles,
 * references with a local source go through UploadAdvancedConfig and UploadPcfFiles, which both
 * call GetIsoStorageAllocation and UploadFile; the merged list then goes to StartPcfProcessing.
 * Every allocation overwrites a lock-guarded namespace and bucket pair, and GetManifest reads that
 * pair, so manifest lookups use whatever the latest allocation on this instance returned (null
 * before any). Retries run through two Polly policies that share GenerateDelay, and progress
 * messages reach a caller only after SetupNotificationHandler has subscribed.
 */
using Autodesk.Derivatives.Client.Bubble;
using Autodesk.Extensions;
using Autodesk.Extensions.Collections;
using Autodesk.Http;
using Autodesk.Http.DevPortal;
using Autodesk.Http.Fluent;
using Autodesk.Http.JsonApi;
using Autodesk.JsonApi.Model;
using Autodesk.JsonApi.Serialization;
using Autodesk.Notification.Client;
using Autodesk.Notification.Client.PubnubWrapper;
using Autodesk.Plant.Common.Entities.Iso;
using Autodesk.Plant.Isometric.Client.Entities;
using Autodesk.Plant.Isometric.Client.Exceptions;
using Autodesk.Storage.Client;
using Autodesk.Storage.Client.Entities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Polly;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Plant.Isometric.Client
{
    /// <summary>
    /// Owns the REST client and storage client given to it, which Dispose releases; the
    /// notification client is built later, inside SetupNotificationHandler.
    /// </summary>
    public class PlantIsometricClient : IPlantIsometricClient, IDisposable
    {
        private readonly IFluentRestClient _restClient;
        private readonly IStorageClient _storageServiceClient;
        /// <summary>
        /// Stays null until SetupNotificationHandler receives valid subscribe details and resolves
        /// it from a provider built over _serviceCollection.
        /// </summary>
        private INotificationClient _notificationClient;
        private readonly RestClientOptions _notificationConfig;
        /// <summary>
        /// Notification services are registered into this collection at subscribe time, not in the
        /// constructor.
        /// </summary>
        private readonly IServiceCollection _serviceCollection;
        private readonly IsometricConfiguration _isometricConfiguration;
        private readonly JsonSerializerSettings _jsonSerializerSettings;
        /// <summary>
        /// Set in SetupNotificationHandler just before subscribing; while it is null,
        /// HandleNotificationRawMessage drops every incoming message.
        /// </summary>
        private Action<IsoProgressMessage> _notificationHandlerAction;
        /// <summary>
        /// Becomes true only when the notification subscribe call reports success, and it
        /// short-circuits later calls to SetupNotificationHandler.
        /// </summary>
        private bool _isSubScribedToNotifications;
        private readonly ILogger _logger;
        /// <summary>
        /// The upload policy retries only UploadFileException, while the generic policy retries any
        /// exception; both use GenerateDelay between attempts.
        /// </summary>
        private readonly IAsyncPolicy _upLoadFilePolicy,
            _genericGetPolicy;

        /// <summary>
        /// Separate locks for the two cached storage values, because parallel allocation tasks in
        /// UploadPcfFiles can write them at the same time.
        /// </summary>
        private readonly object _acmNsLocker,
            _ossBucketLocker;

        /// <summary>
        /// Seeded with the current UTC second in the constructor; it supplies the random part of
        /// every retry delay.
        /// </summary>
        private readonly Random _retryRandomDelayer;

        public event PreIsoProcessEventHandler PreIsoProcessEvent;

        /// <summary>
        /// Hold the namespace and bucket from the most recent allocation that had a
        /// StorageAllocation; GetManifest uses them to locate manifest objects.
        /// </summary>
        private string _acmNamespace,
            _ossBucket;

        private string AcmNamespace
        {
            get
            {
                lock (_acmNsLocker)
                    return _acmNamespace;
            }
            set
            {
                lock (_acmNsLocker)
                    _acmNamespace = value;
            }
        }

        private string OssBucket
        {
            get
            {
                lock (_ossBucketLocker)
                    return _ossBucket;
            }

            set
            {
                lock (_ossBucketLocker)
                    _ossBucket = value;
            }
        }

        /// <summary>
        /// Next(1, 3) yields 1 or 2, so the jitter is 3 or 6 seconds, plus 10 seconds per attempt.
        /// For attempt 2 the delay is 23 or 26 seconds. UploadPcfFiles also calls this with an
        /// averaged retry count.
        /// </summary>
        private TimeSpan GenerateDelay(int retryAttempt)
        {
            return TimeSpan.FromSeconds((_retryRandomDelayer.Next(1, 3) * 3) + (retryAttempt * 10));
        }

        private IAsyncPolicy BuildUploadRetryPolicy()
        {
            // Retries up to UploadFileRetryTimes, but only for UploadFileException; any other
            // exception from the wrapped call propagates at once.
            return Policy.Handle<UploadFileException>()
                .WaitAndRetryAsync(_isometricConfiguration.UploadFileRetryTimes,
                    GenerateDelay,
                    (ex,
                            ts,
                            retryAttempt,
                            context) =>
                    {
                        // OperationKey is the name carried by the Context passed to ExecuteAsync,
                        // such as "Upload advanced config".
                        LogMessage(LogLevel.Debug,
                            $"failed to {context.OperationKey}, re-trying in {ts.Seconds} seconds({retryAttempt} attempt)");
                    });
        }

        private IAsyncPolicy BuildGenericGetPolicy()
        {
            // Catches every exception type, including cancellation, so any failed call is retried
            // up to GenericRetryTimes before the last exception escapes.
            return Policy.Handle<Exception>()
                .WaitAndRetryAsync(_isometricConfiguration.GenericRetryTimes,
                    GenerateDelay,
                    (ex,
                            ts,
                            retryAttempt,
                            context) =>
                    {
                        LogMessage(LogLevel.Debug,
                            $"failed to {context.OperationKey}, re-trying in {ts.Seconds} seconds({retryAttempt} attempt)");
                    });
        }

        /// <summary>
        /// Field assignments come before the policy builders, because both builders read retry
        /// counts from _isometricConfiguration.
        /// </summary>
        public PlantIsometricClient(IsometricConfiguration isometricConfiguration,
            IFluentRestClient restClient,
            ISerializationSettingsProvider serializationSettingsProvider,
            IStorageClient storageServiceClient,
            IServiceCollection serviceCollection,
            RestClientOptions notificationConfig,
            ILogger logger)
        {
            _isometricConfiguration = isometricConfiguration;
            _restClient = restClient;
            _storageServiceClient = storageServiceClient;
            _serviceCollection = serviceCollection;
            _notificationConfig = notificationConfig;
            // A single camelCase settings object, extended with DocumentJsonConverter, is shared
            // by every JSON:API request and response handled here.
            _jsonSerializerSettings =
                serializationSettingsProvider.CreateJsonSerializerSettings(JsonPropertyNameCase.CamelCase);
            _jsonSerializerSettings.Converters.Add(new DocumentJsonConverter());
            _acmNsLocker = new object();
            _ossBucketLocker = new object();
            _retryRandomDelayer = new Random(DateTime.UtcNow.Second);
            _logger = logger;
            _isSubScribedToNotifications = false;

            _upLoadFilePolicy = BuildUploadRetryPolicy();
            _genericGetPolicy = BuildGenericGetPolicy();
        }

        /// <summary>
        /// Get Storage location that can be used for the given file.
        /// </summary>
        /// <param name="fileCount">Number of file.</param>
        /// <param name="fileExt">file extension, default is pcf.</param>
        /// <returns>An <see cref="IsoStorageResponse"/>  object.</returns>
        public async Task<IsoStorageResponse> GetIsoStorageAllocation(int fileCount, string fileExt = "pcf")
        {
            // Sends GET storage/{fileCount}/{fileExt}, for example storage/5/pcf, and deserializes
            // only the first resource. First() throws when the document has no resources.
            var response = JsonApiConvert.Deserialize<IsoStorageResponse>((await _restClient.BuildRequest().GET
                .AddPathFragment("storage")
                .AddPathFragment($"{fileCount}")
                .AddPathFragment(fileExt).GetJsonApi(_jsonSerializerSettings)
                .ConfigureAwait(false)).Document.Resources.First());

            // Each successful allocation replaces the cached pair, so when chunks are allocated
            // concurrently the cache ends up holding whichever response was processed last.
            if (response?.StorageAllocation != null)
            {
                AcmNamespace = response.StorageAllocation.AcmNamespace;
                OssBucket = response.StorageAllocation.Bucket;
            }

            return response;
        }

        /// <summary>
        ///  Get Registered Iso Styles
        /// </summary>
        /// <returns>An <see cref="IsoStyleResponse"/> object.</returns>
        public async Task<IsoStyleResponse> GetIsoStyles()
        {
            LogMessage(
                LogLevel.Information, "Start Get Iso Styles");
            // Sends GET styles and keeps only the first returned resource; First() throws if there
            // is none.
            var ret = JsonApiConvert.Deserialize<IsoStyleResponse>((await _restClient.BuildRequest().GET
                .AddPathFragment("styles").GetJsonApi(_jsonSerializerSettings)
                .ConfigureAwait(false)).Document.Resources.First());
            LogMessage(
                LogLevel.Information, "End Get Iso Styles");
            return ret;
        }

        /// <summary>
        /// Sends GET projectstyle/{styleFolderUrn}/{unit}.
        /// </summary>
        public async Task<IsoStyleResponse> GetIsoProjectStyle(string styleFolderUrn, string unit, CancellationToken ctx)
        {
            LogMessage(LogLevel.Information, "Start Get Project Iso Styles");
            JsonApiResponse response;
            try
            {
                // The token goes only to Task.Run, not to the HTTP call. It can stop the work from
                // starting, and that cancellation surfaces here as OperationCanceledException,
                // which turns into a null result.
                response = await Task.Run(async () =>
                                 await _restClient.BuildRequest().GET.AddPathFragment("projectstyle")
                                     .AddPathFragment(styleFolderUrn).AddPathFragment(unit)
                                     .GetJsonApi(_jsonSerializerSettings)
                                     .ConfigureAwait(false),
                             ctx);
            }
            catch (OperationCanceledException)
            {
                LogMessage(LogLevel.Information, "Cancel Get Project Iso Styles");
                return null;
            }

            // The response status is not checked before the first resource is read, so an empty
            // resource list throws here.
            var ret = JsonApiConvert.Deserialize<IsoStyleResponse>(
                response.Document.Resources.First());
            LogMessage(
                LogLevel.Information, "End Get Iso Styles");
            return ret;
        }

        /// <summary>
        /// Get Iso Generation progress
        /// </summary>
        /// <param name="pcfUrn">urn </param>
        /// <param name="isProjectHosted">If project hosted</param>
        /// <returns>An <see cref="IsoManifestResponse"/> object.</returns>
        public async Task<IsoManifestResponse> GetManifest(string pcfUrn, bool isProjectHosted = false)
        {
            LogMessage(
                LogLevel.Information, "Start Get Manifest");
            // The URN must be non-blank and split on '/' into exactly two parts. The second part
            // names the manifest object: "abc/def" gives the object key "def.json".
            Check.IsNotNullOrWhitespace(pcfUrn, nameof(pcfUrn));
            var pcfUrnFrags = pcfUrn.Split('/');
            Check.IsTrue(pcfUrnFrags.Length == 2, "Valid PCF URN");
            // Builds the storage request from the cached namespace and bucket, not from arguments,
            // so it depends on an earlier allocation made on this instance.
            var req = new DownloadRequest
            {
                AcmSession = new AcmSession
                {
                    CheckGroups = false,
                    Namespace = AcmNamespace
                },
                BucketKey = OssBucket,
                ObjectKey = $"{pcfUrnFrags[1]}.json"
            };
            StreamResponse webResp;
            try
            {
                // Any download failure, such as a missing object, produces a synthetic manifest
                // with Status "None" instead of an exception.
                webResp = await _storageServiceClient.DownloadAsync(req);
            }
            catch
            {
                LogMessage(
                    LogLevel.Information,
                    "End Get Manifest: None");
                return new IsoManifestResponse
                {
                    Id = Guid.NewGuid().ToString(),
                    Urn = string.Empty,
                    SubUrns = new string[0],
                    Status = "None",
                    Success = string.Empty,
                    Progress = string.Empty
                };
            }

            JObject designTreeManifest;
            using (webResp.Body)
            {
                // The whole body is parsed into a JObject, and the stream is disposed once parsing
                // ends.
                designTreeManifest = JObject.Load(new JsonTextReader(new StreamReader(webResp.Body)));
            }

            // Check throws if the parser returns null, so callers never receive a response without
            // a parsed tree.
            var designTree = new DesignTreeParser().ReadDesignTree(designTreeManifest);
            Check.IsNotNull(designTree, nameof(designTree));
            // Both values are compared exactly, so casing differences count as not complete or not
            // successful.
            var processCompleted = designTree.Progress == "complete";
            var processSuccess = designTree.Status == "success";

            List<string> subUrns = new List<string>();
            // Sub-URNs are collected only from a tree that is both complete and successful; they
            // are the grandchildren of the root that are resource nodes.
            if (processCompleted && processSuccess)
            {
                designTree.Children.ForEach(p =>
                    p.Children.ForEach(o =>
                    {
                        if (o is DesignTreeResourceNode child)
                            subUrns.Add(child.Urn);
                    }));
            }

            // Null fields become empty strings, and each call gets a fresh random Id.
            var retValue = new IsoManifestResponse
            {
                Id = Guid.NewGuid().ToString(),
                Urn = designTree.Urn ?? string.Empty,
                SubUrns = subUrns,
                Status = designTree.Status ?? string.Empty,
                Success = designTree.Success ?? string.Empty,
                Progress = designTree.Progress ?? string.Empty
            };

            LogMessage(
                LogLevel.Information,
                "End Get Manifest: " + retValue.Status);
            return retValue;
        }

        /// <summary>
        /// Get multiple Iso Generation progress
        /// </summary>
        /// <param name="pcfUrns">list of PCF urns</param>
        /// <returns>list of <see cref="IsoManifestResponse"/> object.</returns>
        public async Task<IsoManifestResponse[]> GetManifests(string[] pcfUrns)
        {
            // All manifest requests start at once. WhenAll keeps input order, and a failed Check
            // in any one of them faults the whole result.
            var manifestsTasks = new List<Task<IsoManifestResponse>>();

            foreach (var pcfUrn in pcfUrns)
            {
                manifestsTasks.Add(GetManifest(pcfUrn));
            }

            return await Task.WhenAll(manifestsTasks).ConfigureAwait(false);
        }

        public bool IsSubScribedToNotifications => _isSubScribedToNotifications;

        /// <summary>
        /// Cancel an Iso Generation process by id
        /// </summary>
        /// <param name="requestId">request id.</param>
        ///<returns>The task object representing the asynchronous operation.</returns>
        public async Task CancelProcess(string requestId)
        {
            // Sends POST cancel/{requestId} with no body and no cancellation token; the response
            // text is ignored.
            await _restClient.BuildRequest().POST.AddPathFragment("cancel").AddPathFragment(requestId)
                .SendingNoBody.GetResponseAsStringAsync(default(CancellationToken));
        }

        /// <summary>
        /// Cancel multiple Iso Generation processes by id
        /// </summary>
        /// <param name="jobs">list of request ids.</param>
        ///<returns>The task object representing the asynchronous operation.</returns>
        public async Task CancelProcess(IEnumerable<string> jobs)
        {
            // Serializes the id collection into a single resource and posts it to cancel/jobs; the
            // response is not inspected.
            var requestObj = JsonApiConvert.Serialize(jobs,
                new JsonSerializerSettings {NullValueHandling = NullValueHandling.Ignore});
            var requestDoc = new ApiDocument {Resources = new List<ApiResource> {requestObj}};
            await _restClient.BuildRequest().POST.AddPathFragment("cancel").AddPathFragment("jobs")
                .SendAsJsonApi(requestDoc, _jsonSerializerSettings)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Processes PCF files. Files with a local source are uploaded first, together with
        /// the first existing local advanced config file.
        /// </summary>
        /// <param name="isoRefs">Collection of PCF files.</param>
        /// <param name="sendNotifications">send progress notification.</param>
        /// <param name="cancellationToken">cancellation token.</param>
        /// <returns>
        /// A task that represents the asynchronous operation Wait for
        /// generation task finished. The result of the task contains <see cref="IsoProcessPCFResponse"/>.
        /// </returns>
        public async Task<IsoProcessPCFResponse> ProcessPcfFiles(IEnumerable<IsoFileRef> isoRefs,
            bool sendNotifications = false,
            CancellationToken cancellationToken = default)
        {
            // Local references are uploaded and then put in front of the remote ones; the combined
            // list is sent as one processing request.
            LogMessage(LogLevel.Information, "Begin to post ISO job(s) to cloud");
            Check.IsNotNull(isoRefs, nameof(isoRefs));
            // Materializes the input once, so both filters and the later SourceFileUrn updates act
            // on the same IsoFileRef objects.
            var isoRefsArray = isoRefs.ToArray();
            // The request starts with only the references that need no upload, and with an empty
            // advanced-config URN.
            var isoRequest = new IsoProcessPcfRequest
            {
                PcfFileRefs = isoRefsArray.Where(c => !IsFromLocalSource(c)).ToList(),
                SendNotifications = sendNotifications,
                AdvancedFileUrn = String.Empty
            };

            var localSrc = isoRefsArray.Where(IsFromLocalSource).ToArray();
            if (localSrc.Any())
            {
                // Progress events run StartAllocateStorage, then AllocateStorageCompleted with the
                // uploaded count, then Completed once posting finishes.
                PreIsoProcessEvent?.Invoke(IsoProcessStatus.StartAllocateStorage, 0);
                // Only the first local reference whose advanced file exists is used; File.Exists
                // is false for null, so references without one are skipped.
                var localAdvancedFile = localSrc.FirstOrDefault(o => File.Exists(o.LocalAdvancedFile));
                // Gets an empty string when there is no file or the upload fails, and the request
                // then carries no advanced configuration.
                isoRequest.AdvancedFileUrn = await UploadAdvancedConfig(localAdvancedFile?.LocalAdvancedFile, cancellationToken);

                // UploadPcfFiles is synchronous and blocks this call until every allocation and
                // upload has ended.
                var pcfUploaded = UploadPcfFiles(localSrc, cancellationToken);
                // The token is checked only after uploading, and a cancelled run returns null
                // without posting anything.
                if (cancellationToken.IsCancellationRequested)
                {
                    LogMessage(LogLevel.Information, "Pcf upload cancelled");
                    return null;
                }

                // Item1 holds only the references that uploaded successfully, each with its new
                // SourceFileUrn; failed files have already been removed.
                var updatedPcf = pcfUploaded.Item1.ToList();
                PreIsoProcessEvent?.Invoke(IsoProcessStatus.AllocateStorageCompleted, updatedPcf
                    .Count);
                updatedPcf.AddRange(isoRequest.PcfFileRefs);
                isoRequest.PcfFileRefs = updatedPcf;
            }

            // Throws when every local upload failed and there were no remote references, so an
            // empty job is never posted.
            if (!isoRequest.PcfFileRefs.Any())
            {
                throw new Exception("No pcf files arrival, exit!");
            }

            var ret = await StartPcfProcessing(isoRequest, cancellationToken).ConfigureAwait(false);
            if(ret != null)
            {
                // Pairs each submitted reference's Id with its source URN, uploaded or
                // pre-existing.
                ret.PCFFileUrns = isoRequest.PcfFileRefs.Select(o => new Tuple<string, string>(o.Id, o.SourceFileUrn));
            }

            LogMessage(LogLevel.Information, "End to post ISO job(s) to cloud");
            // Completed is raised even when StartPcfProcessing returned null.
            PreIsoProcessEvent?.Invoke(IsoProcessStatus.Completed, 0);
            return ret;
        }

        /// <summary>
        /// Subscribe to iso progress notification
        /// </summary>
        /// <param name="notificationHandlerAction">notification handler.</param>
        /// <returns>
        /// A task that represents the asynchronous operation Wait for
        /// generation task finished. The result of the task contains bool.
        /// </returns>
        public async Task<bool> SetupNotificationHandler(Action<IsoProgressMessage> notificationHandlerAction)
        {
            // Calling again after a successful subscription, or passing a null handler, just
            // reports the current state.
            if (_isSubScribedToNotifications || notificationHandlerAction == null)
            {
                return _isSubScribedToNotifications;
            }

            JToken[] subscribeDetails = null;
            try
            {
                // The subscribe lookup runs under the generic retry policy, with the key
                // "SubscribeIsoSvc" in its log lines.
                var jsonResponse = await _genericGetPolicy.ExecuteAsync(() =>
                    _restClient.BuildRequest().GET.AddPathFragment("subscribe").GetJsonApi(_jsonSerializerSettings),
                new Context("SubscribeIsoSvc"));
                if (jsonResponse == null || !jsonResponse.IsSuccessStatusCode)
                {
                    return _isSubScribedToNotifications;
                }
                // Expects attributes.details to be an array; it is later read as [0] subscribe
                // key, [1] cipher key and [2] channel name.
                subscribeDetails = jsonResponse.Document.Resources.First().Attributes.SelectToken("details").ToArray();
            }
            catch (Exception ex)
            {
                // Failures are only logged; subscribeDetails stays null, so the next check returns
                // false.
                LogMessage(LogLevel.Warning, $"Fail to subscribe from iso service{ex.ExtractAllMessage()}");
            }

            // Exactly three details are required, and any other count leaves the client
            // unsubscribed.
            if (subscribeDetails == null || subscribeDetails.Length != 3)
            {
                return _isSubScribedToNotifications;
            }
            if (subscribeDetails.All(jt => jt != null))
            {
                var pubNubConfig = new PubnubConfiguration
                {
                    CipherKey = subscribeDetails[1].ToString(),
                    SubscribeKey = subscribeDetails[0].ToString(),
                    SSLOn = true
                };

                // Registers notification services into the shared collection and then builds a new
                // provider from it, each time this branch runs.
                _serviceCollection.AddNotification(_notificationConfig, _isometricConfiguration.OauthConfig,
                    pubNubConfig);

                _notificationClient = _serviceCollection.BuildServiceProvider().GetService<INotificationClient>();

                _notificationHandlerAction = notificationHandlerAction;

                try
                {
                    var channelName = subscribeDetails[2].ToString();
                    // The subscribe result becomes the flag itself. Raw messages on the channel
                    // are routed to HandleNotificationRawMessage.
                    _isSubScribedToNotifications = await _genericGetPolicy.ExecuteAsync(() =>
                                                       _notificationClient.SubscribeAsync(channelName,
                                                           HandleNotificationRawMessage),
                        new Context("SubscribeNotificationSvc"));
                }
                catch (Exception ex)
                {
                    // Leaves the handler set but the flag false, so a later call will try to
                    // subscribe again.
                    _isSubScribedToNotifications = false;
                    LogMessage(LogLevel.Warning,
                        "Fail to subscribe from notification service: " + ex.Message);
                }
            }

            return _isSubScribedToNotifications;
        }

        /// <summary>
        /// Works in two phases: storage is allocated chunk by chunk in parallel, then files are
        /// uploaded in parallel. Returns the uploaded references and the combined allocation, or
        /// empty values if allocation fails.
        /// </summary>
        private Tuple<IEnumerable<IsoFileRef>, IsoStorageAllocation> UploadPcfFiles(
            IEnumerable<IsoFileRef> pcfToUpload,
            CancellationToken ctx)
        {
            var pcfArray = pcfToUpload.ToArray();
            var pcfCnt = pcfArray.Length;
            var storageResp = new IsoStorageResponse {StorageAllocation = new IsoStorageAllocation()};
            var taskList = new List<Task>();
            string acnNs = null, bucket = null;
            var urns = new List<string>();
            // Chunks hold at most MaxParallelUploadingQty files. Seven files with a limit of 3
            // give chunks of 3, 3 and 1, so three allocation calls.
            foreach (var isoRefs in pcfToUpload.Chunk(_isometricConfiguration.MaxParallelUploadingQty))
            {
                var task = Task.Run(async () =>
                {
                    // Each chunk's allocation runs under the generic retry policy. It also
                    // overwrites the cached namespace and bucket used by GetManifest.
                    var callFunc =
                        new Func<Task<IsoStorageResponse>>(() => GetIsoStorageAllocation(isoRefs.Count, "pcf"));
                    var allocatedStorage = await _genericGetPolicy.ExecuteAsync(callFunc,
                        new Context($"Allocate pcf storage for {isoRefs.Count} pcf files"));
                    // Locking storageResp serializes updates to the shared locals. URNs are
                    // appended in the order chunks finish, and namespace and bucket keep the
                    // values of the last chunk to finish.
                    lock (storageResp)
                    {
                        acnNs = allocatedStorage.StorageAllocation.AcmNamespace;
                        bucket = allocatedStorage.StorageAllocation.Bucket;
                        urns.AddRange(allocatedStorage.StorageAllocation.Urn);
                    }
                }, ctx);
                taskList.Add(task);
            }

            try
            {
                // Blocks until every chunk ends. Any failed or cancelled chunk makes WaitAll
                // throw, which discards the whole allocation.
                Task.WaitAll(taskList.ToArray());
                storageResp.StorageAllocation.AcmNamespace = acnNs;
                storageResp.StorageAllocation.Bucket = bucket;
                storageResp.StorageAllocation.Urn = urns.ToArray();
            }
            catch
            {
                storageResp = null;
            }

            // The URN total must equal the file count exactly. Otherwise UploadFailed is raised
            // once per file and empty results come back.
            if (storageResp?.StorageAllocation?.Urn == null || storageResp.StorageAllocation.Urn.Length != pcfCnt)
            {
                LogMessage(LogLevel.Error, "No pcf files were uploaded!");
                for (int i = 0; i < pcfCnt; ++i)
                {
                    PreIsoProcessEvent?.Invoke(IsoProcessStatus.UploadFailed, 0);
                }

                return new Tuple<IEnumerable<IsoFileRef>, IsoStorageAllocation>(new IsoFileRef[0],
                    new IsoStorageAllocation {AcmNamespace = null, Bucket = null, Urn = new string[0]});
            }

            // URNs are matched to files by index, and the caller's IsoFileRef objects are changed
            // in place.
            for (var i = 0; i < pcfCnt; ++i)
            {
                pcfArray[i].SourceFileUrn = storageResp.StorageAllocation.Urn[i];
            }

            //Upload files simultaneously
            var uploadResult = pcfArray.ToDictionary(o => o.SourceFileUrn, o => o);
            try
            {
                // The work lambda blocks on UploadFile and reports success when it returned a
                // result. The counter lambda starts a file at 1 and adds one for each further
                // attempt.
                ParallelExecuter.Execute<IsoFileRef, int>(pcfArray, _isometricConfiguration.MaxParallelUploadingQty,
                isoFileRef => UploadFile(isoFileRef.SourceFileUrn, isoFileRef.LocalSourceFile,
                        storageResp.StorageAllocation, ctx).Result != null,
                (isoFileRef, cnt) => new Tuple<IsoFileRef, int>(isoFileRef, (cnt ?? 0) + 1), (isoFileRef, cnt) =>
                    {
                        // A file is allowed another attempt while its count is at most
                        // UploadFileRetryTimes; with 3, counts 1 to 3 pass and 4 is refused.
                        if (cnt > _isometricConfiguration.UploadFileRetryTimes)
                        {
                            return false;
                        }
                        return true;
                    },
                null,
                (isoFileRef, cnt) =>
                    {
                        PreIsoProcessEvent?.Invoke(IsoProcessStatus.AllocateStorageCompleted, 0);
                        LogMessage(LogLevel.Error, "Failed to upload pcf file: " + isoFileRef.LocalSourceFile);
                        // Removing the failed file's entry keeps it out of the returned list, so
                        // ProcessPcfFiles never submits it.
                        uploadResult.Remove(isoFileRef.SourceFileUrn);
                    }, (total, cur) =>
                    {
                        // The delay comes from the average count over current entries. Counts of 1
                        // and 2 average 1.5, which truncates to 1, giving 13 or 16 seconds; with
                        // no entries it is 3 or 6 seconds.
                        var curAvg = 0;
                        if (cur.Any())
                        {
                            curAvg = (int)cur.Values.Average();
                        }

                        return GenerateDelay(curAvg);
                    }, ctx);
            }
            catch (OperationCanceledException)
            {
            }

            // After a swallowed cancellation, uploadResult can still hold files that were never
            // uploaded; ProcessPcfFiles checks the token and returns null in that case.
            return new Tuple<IEnumerable<IsoFileRef>, IsoStorageAllocation>(uploadResult.Values,
                storageResp.StorageAllocation);
        }

        /// <summary>
        /// Returns the storage URN of the uploaded advanced config, or an empty string when the
        /// file is missing or any step fails. The outer catch means no exception escapes.
        /// </summary>
        private async Task<string> UploadAdvancedConfig(string localAdvancedFile, CancellationToken cancellationToken)
        {
            var advancedConfigUrn = string.Empty;
            if (!File.Exists(localAdvancedFile))
            {
                return advancedConfigUrn;
            }
            try
            {
                IsoStorageResponse advancedStorage;
                IsoStorageAllocation advancedstorageAllocation;
                try
                {
                    // Allocates one slot under the generic retry policy, using the default "pcf"
                    // extension.
                    advancedStorage = await _genericGetPolicy.ExecuteAsync(() => GetIsoStorageAllocation(1),
                    new Context("Allocate advanced config storage"));
                }
                catch
                {
                    // Inner failures are rethrown as plain exceptions so that they reach the outer
                    // catch, which logs them and returns an empty string.
                    throw new Exception("server returns invald storage");
                }

                if (string.IsNullOrEmpty(advancedStorage?.StorageAllocation?.Urn?.FirstOrDefault()))
                {
                    throw new Exception("server returns invald advanced config storage");
                }

                advancedstorageAllocation = advancedStorage.StorageAllocation;
                advancedConfigUrn = advancedstorageAllocation.Urn.FirstOrDefault();
                if (string.IsNullOrEmpty(advancedConfigUrn))
                {
                    throw new Exception("Invalid advancedConfigUrn");
                }

                try
                {
                    // The upload runs under the upload retry policy. A null result, which
                    // UploadFile returns on cancellation, skips the success log but keeps the URN.
                    var uploadRet = await _upLoadFilePolicy.ExecuteAsync(() =>
                        UploadFile(advancedConfigUrn, localAdvancedFile, advancedstorageAllocation, cancellationToken),
                    new Context("Upload advanced config"));
                    if (uploadRet != null)
                    {
                        LogMessage(LogLevel.Debug,
                            $"Upload advanced config to server successfully");
                    }
                }
                catch
                {
                    LogMessage(LogLevel.Critical,
                        $"Upload advanced config to server failed, will use default setting");
                    advancedConfigUrn = string.Empty;
                }
            }
            catch
            {
                LogMessage(LogLevel.Critical,
                    $"Upload advanced config to server failed, will use default setting");
                advancedConfigUrn = string.Empty;
            }
            return advancedConfigUrn;
        }

        /// <summary>
        /// Creates an Iso Generation task for the provided PCF files.
        /// </summary>
        /// <param name="request">Request with file metadata to send to cloud PCF service.</param>
        private async Task<IsoProcessPCFResponse > StartPcfProcessing(IsoProcessPcfRequest request,
            CancellationToken cancellationToken = default)
        {
            // Null request fields are left out of the serialized resource, and the document is
            // posted to ProcessPCF.
            var requestObj = JsonApiConvert.Serialize(request,
                new JsonSerializerSettings {NullValueHandling = NullValueHandling.Ignore});
            var requestResource = new ApiDocument {Resources = new List<ApiResource> {requestObj}};

            var processingResult = await _restClient.BuildRequest().POST
                .AddPathFragment("ProcessPCF").SendAsJsonApi(requestResource, _jsonSerializerSettings)
                .ConfigureAwait(false);
            // Check throws on a missing or non-success response, so that failure reaches the
            // caller of ProcessPcfFiles.
            Check.IsNotNull(processingResult, nameof(processingResult));
            Check.IsTrue(processingResult.IsSuccessStatusCode, nameof(processingResult.IsSuccessStatusCode));
            // A success response with no resources gives a null result instead of throwing.
            var resource = processingResult.Document.Resources.FirstOrMaybe();
            if (resource.HasValue)
            {
                return JsonApiConvert.Deserialize<IsoProcessPCFResponse>(resource.Value);
            }

            return null;
        }

        /// <summary>
        /// Uploads one local file to the given allocation in a single request and returns the
        /// created object details. Failures come back as UploadFileException, which the upload
        /// retry policy can retry.
        /// </summary>
        private async Task<Autodesk.Storage.Client.Entities.CreatedObjectDetails> UploadFile(string urn,
            string localFile,
            IsoStorageAllocation storageAllocation,
            CancellationToken ctx = default)
        {
            JsonResponse<Autodesk.Storage.Client.Entities.CreatedObjectDetails> response;
            try
            {
                var bucket = storageAllocation.Bucket;
                var acmNamespace = storageAllocation.AcmNamespace;
                // The object key is the part after the first '/', so "b/abc.pcf" gives "abc.pcf".
                // A URN with no '/' throws inside the try and so becomes an UploadFileException.
                string fileName = urn.Split('/')[1];
                // The file stays open only for this single upload call.
                using (FileStream dataStream = File.OpenRead(localFile))
                {
                    long streamLen = dataStream.Length;
                    var request = new CommonUploadRequest
                    {
                        ContentDisposition = new ContentDispositionHeaderValue("attachment")
                        {
                            CreationDate = DateTimeOffset.UtcNow,
                            FileName = fileName,
                            ModificationDate = DateTimeOffset.UtcNow,
                            ReadDate = DateTimeOffset.UtcNow,
                            Size = streamLen
                        },
                        ObjectCreationData = new CommonUploadComponents
                        {
                            BucketKey = bucket,
                            CacheControl = new CacheControlHeaderValue { NoCache = true },
                            ContentType = new MediaTypeHeaderValue("text/plain"),
                            ObjectKey = fileName,
                            AcmSession = new AcmSession
                            {
                                Namespace = acmNamespace,
                                CheckGroups = false
                            }
                        }
                    };
                    // The file stream is seekable, so a re-sent request starts from the beginning
                    // of the file.
                    response = await _storageServiceClient.OneShotUploadAsync(request, new SingleUploadRequest { ContentStream = dataStream }, ctx).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // Only a cancellation from this method's own token returns null. Other
                // cancellations, such as timeouts, become UploadFileException and are retried.
                if (ex is OperationCanceledException && ctx.IsCancellationRequested)
                {
                    return null;
                }
                throw new UploadFileException(localFile, urn, ex.Message, ex);
            }

            // A null or non-success response is also turned into UploadFileException.
            if (response != null && response.IsSuccessStatusCode)
                return response.Body;
            throw new UploadFileException(localFile, urn, "Raw upload is failed", null);
        }

        /// <summary>
        /// Download output file.
        /// </summary>
        /// <param name="derivativeUrn">URN of the file to download</param>
        /// <param name="location">Location of where the file is to be downloaded</param>
        /// <param name="overWriteIfExists">Overwrite existing files with the same name or not.</param>
        /// <param name="isProjectHosted">Project hosted IGS Content or not.</param>
        /// <param name="cancellationToken">Cancel the operation</param>
        /// <returns>A task that represents the asynchronous operation Wait for download task completion.
        /// The result of the task contains <see cref="DownloadPcfResultsFileResponse"/> containing the file path and a success message.
        /// </returns>
        public async Task<DownloadPcfResultsFileResponse> DownloadPcfResultsFile(string derivativeUrn, string location,
            bool overWriteIfExists, bool isProjectHosted = false, CancellationToken cancellationToken = default)
        {
            LogMessage(
                LogLevel.Information, "Start Download Pcf Results File");
            Check.IsNotNullOrWhitespace(derivativeUrn, nameof(derivativeUrn));
            Check.IsNotNullOrWhitespace(location, nameof(location));
            var response = new DownloadPcfResultsFileResponse();
            // If the directory cannot be created, the response is returned with Success unset and
            // only a message.
            if (!Directory.Exists(location))
            {
                try
                {
                    Directory.CreateDirectory(location);
                }
                catch
                {
                    response.Message = "The location directory could not be created.";
                    LogMessage(LogLevel.Critical, response.Message);
                    return response;
                }
            }

            // The local name is the last segment of the URN: "x/y/result.pdf" under location gives
            // location/result.pdf.
            var filePath = Path.Combine(location, Path.GetFileName(derivativeUrn));
            // With overwrite off, an existing file yields its path and a message, but Success
            // stays false and nothing is requested.
            if (!overWriteIfExists && File.Exists(filePath))
            {
                response.Path = filePath;
                response.Message = "File exists, overwrite prevention set to true.";
                return response;
            }

            // A fresh Id is generated for every request, and the hosted flag goes out as
            // IsoIsoProjectHosted.
            var requestObj = JsonApiConvert.Serialize(new IsoDownloadContentRequest
            {
                Id = Guid.NewGuid().ToString(),
                Urn = derivativeUrn,
                IsoIsoProjectHosted = isProjectHosted
            },
                new JsonSerializerSettings {NullValueHandling = NullValueHandling.Ignore});


            var requestResource = new ApiDocument {Resources = new List<ApiResource> {requestObj}};
            // Posts to DownloadContent and reads the reply as a stream, under the caller's
            // cancellation token.
            var result = await _restClient.BuildRequest().POST
                .AddPathFragment("DownloadContent").SendingJsonApiBody(requestResource, _jsonSerializerSettings)
                .GetResponseAsStreamAsync(cancellationToken);
            // Only a null result counts as a failure here, because the response status is not
            // checked.
            if (result == null)
            {
                response.Message = "An error occurred downloading the file.";
                LogMessage(LogLevel.Error, response.Message);
            }
            else
            {
                // FileMode.Create truncates any existing file, so an overwrite replaces its
                // contents completely.
                using (var fileStream = new FileStream(
                    filePath, FileMode.Create, FileAccess.Write))
                {
                    await result.Body.CopyToAsync(fileStream).ConfigureAwait(false);
                }

                response.Success = true;
                response.Path = filePath;
                response.Message = "File downloaded successfully.";
                LogMessage(LogLevel.Information, response.Message);
                LogMessage(LogLevel.Information, response.Path);
            }

            LogMessage(
                LogLevel.Information, "End Download Pcf Results File");
            return response;
        }

        /// <summary>
        /// Releases the REST and storage clients received in the constructor.
        /// </summary>
        public void Dispose()
        {
            _restClient.Dispose();
            _storageServiceClient.Dispose();
        }

        /// <summary>
        /// Expects a JSON array. The first element's "message" array holds, at index 0, a JSON
        /// object that maps keys to IsoProgressMessage values.
        /// </summary>
        private void HandleNotificationRawMessage(string message)
        {
            if (_notificationHandlerAction == null)
            {
                return;
            }
            Dictionary<string, IsoProgressMessage> progressDetails = null;
            // Any parse or shape error is swallowed, and that message is simply dropped.
            try
            {
                var jRoot = JArray.Parse(message);
                progressDetails = JsonConvert.DeserializeObject<Dictionary<string, IsoProgressMessage>>(
                    jRoot[0]["message"][0].ToString());
            }
            catch
            {
            }

            // The handler is invoked once per entry, in dictionary enumeration order.
            if (progressDetails != null)
                foreach (var progressDetail in progressDetails)
                {
                    _notificationHandlerAction.Invoke(progressDetail.Value);
                }
        }

        /// <summary>
        /// Does nothing when no logger was supplied.
        /// </summary>
        private void LogMessage(LogLevel lvl, string message)
        {
            _logger?.Log<string>(lvl, default(EventId), message, null, null);
        }

        /// <summary>
        /// A reference counts as local whenever LocalSourceFile is non-empty, whatever its
        /// SourceFileUrn holds.
        /// </summary>
        private static bool IsFromLocalSource(IsoFileRef c)
        {
            return !string.IsNullOrEmpty(c.LocalSourceFile);
        }
    }
}

/*
 * Gives the desktop client access to its cloud services and moves files to and from presigned
 * storage URLs. A lazily created singleton reads one JSON configuration file and uses it to expose
 * API roots and to build REST clients through dependency injection. Projects clients are cached
 * per region and session, and notification clients per region and project id. Uploads use either
 * one PUT or a multipart upload of at most 25 parts, sent in concurrent batches; the collected
 * ETags go back to the caller inside the serialized upload descriptor. Retries ask P360Service for
 * fresh signed URLs. Initialize must run before any configuration-dependent member, and Instance
 * ensures this.
 */
using Autodesk.Forge.Dm.Client;
using Autodesk.Http;
using Autodesk.Plant.MiscClient;
using Autodesk.Plant.Projects.Client;
using Autodesk.Plant.PubNub;
using Autodesk.ProcessPower.CloudService.Core;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.Storage.Client;
using Autodesk.WebServicesMgd;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using PubnubApi;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.ProcessPower.CloudService.Web
{
    public class ProjectsService : PlantService
    {
        /// <summary>
        /// Default part size for multipart uploads: 5 * 1024 * 1024 = 5,242,880 bytes.
        /// OSSUploadSignedResourceAsync enlarges it for a file when the part count would exceed 25.
        /// </summary>
        private static int UploadPartSize = 5 * 1024 * 1024; //5Mb - default

        /// <summary>
        /// Volatile so the double-checked read in Instance sees a fully initialized service once
        /// the field is non-null.
        /// </summary>
        private static volatile ProjectsService s_service;

        private static readonly object s_instanceLocker = new();

        private IConfigurationRoot m_config;

        private P360CloudConfig m_p360config;

        /// <summary>
        /// Cache of projects clients keyed by the (region, sessionId) pair. GetProjectsClient fills
        /// it and ReleaseClient removes entries.
        /// </summary>
        private MultiKeyDictionary<string, string, IPlantProjectsClient> m_projectsClients = new();
        /// <summary>
        /// Cache of notification clients keyed by "region_projectId", shared by
        /// GetPlantPubnubClient and ExistingPlantPubnubClient.
        /// </summary>
        private ConcurrentDictionary<string, IPlantPubnubClient> m_pubnubClients = new();
        /// <summary>
        /// Serializes the building of projects clients so that concurrent callers with the same key
        /// don't each create and store one.
        /// </summary>
        private readonly object _locker = new();

        /// <summary>
        /// Internal, so outside the assembly the service is reached through Instance, which also
        /// runs Initialize.
        /// </summary>
        internal ProjectsService()
        {
            s_service = null;
        }

        /// <summary>
        /// Loads the same configuration file twice: once as a Microsoft configuration root, whose
        /// sections are bound to REST options, and once as a P360CloudConfig, which supplies the
        /// API root URLs. Both fields must be set before the Add*Config methods or the API root
        /// properties are used.
        /// </summary>
        internal void Initialize()
        {
            using (new Timer("Initialize"))
            {
                var configFilename = RegUtils.GetAcadVerticalPath("PnPCloudConfig.json");
                var configDirectory = Path.GetDirectoryName(configFilename);

                // The base path and file name are split so the configuration builder resolves the
                // JSON file relative to its own directory.
                m_config = new ConfigurationBuilder().SetBasePath(Path.GetDirectoryName(configFilename)).AddJsonFile(Path.GetFileName(configFilename)).Build();

                m_p360config = new P360CloudConfig(configFilename);
            }
        }

        /// <summary>
        /// Downloads a signed resource fully into memory, decodes it as UTF-8 and deserializes the
        /// JSON into T. The data argument is the JSON descriptor of the signed resource that the
        /// stream overload expects.
        /// </summary>
        public async Task<T> DownloadJobResponse<T>(string data, string region, string sessionId)
        {
            using (var memStream = new MemoryStream())
            {
                await this.OSSDownloadSignedResourceAsync(memStream, data, region, sessionId).ConfigureAwait(false);

                // The length is cast to int, so the whole response must fit in one byte array.
                var length = (int)memStream.Length;
                // Rewinds because the download leaves the stream positioned at its end.
                memStream.Position = 0;
                var buffer = new byte[length];
                await memStream.ReadAsync(buffer, 0, length).ConfigureAwait(false);
                return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(buffer));
            }
        }

        /// <summary>
        /// Downloads the resource obtained from P360 Storage service as Presigned URL from OSS
        /// </summary>
        public async Task OSSDownloadSignedResourceAsync(string url, string filename,string region,string sessionId)
        {
          
            // File.Create truncates any existing file at filename, and the stream overload writes
            // from position 0.
            using (FileStream outputStream = File.Create(filename))
            {   
                await OSSDownloadSignedResourceAsync(outputStream,url,region,sessionId).ConfigureAwait(false);
            }
        }


        /// <summary>
        /// Downloads the resource obtained from P360 Storage service as Presigned URL from OSS
        /// </summary>
        public async Task OSSDownloadSignedResourceAsync(Stream outStream, string url, string region, string sessionId)
        {
            

            // The url argument is JSON describing the signed resource; its bucket and objectKey
            // let a new URL be requested on retry.
            var rr = JsonConvert.DeserializeObject<OSSDirectS3DownloadResource>(url);
            // Remembers where writing began so a failed partial copy can be discarded before the
            // next attempt.
            long startPosition = outStream.CanSeek ? outStream.Position : 0;
            using (var client = new HttpClient())
            {
                int nRetries = 0;
                Exception lastException = null;
                // The loop runs while nRetries <= 3, so there are at most four attempts; after the
                // last failure the most recent exception is rethrown.
                do
                {
                    if (nRetries > 0)
                    {
                        // Only seekable streams are rewound and truncated to their starting length
                        // before a retry.
                        if (outStream.CanSeek)
                        {
                            outStream.Position = startPosition;
                            outStream.SetLength(startPosition);
                        }
                        // Every retry fetches a newly signed URL for the same bucket and object,
                        // because the earlier one may have stopped working.
                        url = await P360Service.RecreateDownloadStorageId(rr.bucket,  rr.objectKey,region,sessionId).ConfigureAwait(false);
                        rr = JsonConvert.DeserializeObject<OSSDirectS3DownloadResource>(url);
                    }
                    try
                    {
                        using (var inputStream = await client.GetStreamAsync(rr.url).ConfigureAwait(false))
                        {
                            await inputStream.CopyToAsync(outStream).ConfigureAwait(false);
                            // Returns on the first complete copy, which skips the final throw.
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        lastException = ex;
                    }
                    nRetries++;
                } while (nRetries <= 3);
                throw lastException;
            }
        }



        /// <summary>
        /// Uploads the resource as a single part to a Presigned URL in OSS.
        /// </summary>
        private async Task<string> OSSUploadSignedResourceSinglePartAsync(string filename, long length,  string region, string sessionId)
        {
            // Retries up to four times in all. Each attempt requests a fresh upload storage id and
            // reopens the file from the start.
            using (var client = new HttpClient())
            {
                int nRetries = 0;
                Exception lastException = null;
                do
                {
                    // The storage id is JSON for an OSSDirectS3UploadResource; a single-part
                    // upload uses only its first URL.
                    string url = await P360Service.GetStorageId(region, sessionId).ConfigureAwait(false);

                    var rr = JsonConvert.DeserializeObject<OSSDirectS3UploadResource>(url);
                    using (var inputStream = File.OpenRead(filename))
                    {
                        try
                        {
                            var putContent = new StreamContent(inputStream);
                            putContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                            // Sets the content length explicitly from the length passed in, which
                            // the caller takes from FileInfo.
                            putContent.Headers.ContentLength = length;
                            using (var response = await client.PutAsync(rr.urls[0], putContent).ConfigureAwait(false))
                            {
                                if (response.IsSuccessStatusCode)
                                {
                                    // Size is stored as int, so the descriptor holds sizes up to
                                    // int.MaxValue bytes.
                                    rr.size = (int)length;
                                    if (response.Headers.TryGetValues("ETag", out var eTags))
                                    {
                                        var eTag = eTags.FirstOrDefault();
                                        if (!String.IsNullOrEmpty(eTag))
                                        {
                                            // The ETag header value is a quoted string, so
                                            // deserializing it as a JSON string removes the quotes
                                            // before storing it.
                                            rr.eTags = new List<string> { JsonConvert.DeserializeObject<string>(eTag) };
                                        }
                                    }
                                    // The caller receives the upload descriptor with size and ETag
                                    // filled in, serialized back to JSON.
                                    return JsonConvert.SerializeObject(rr);
                                }
                                // A non-success status is kept as the last failure and the loop
                                // moves on to another attempt rather than throwing.
                                lastException = new Exception("Failed to upload " + filename + ": " + response.ReasonPhrase);
                            }
                        }
                        catch (Exception ex)

                        {

                            lastException = ex;
                        }
                    }

                    nRetries++;
                } while (nRetries <= 3);
                throw lastException;
            }
        }

        /// <summary>
        /// Uploads a file and returns the serialized upload descriptor, with size and per-part
        /// ETags filled in.
        /// </summary>
        public async Task<string> OSSUploadSignedResourceAsync(string filename, string region, string sessionId)
        {

            var fileInfo = new FileInfo(filename);
            var length = fileInfo.Length;
            long partSize = UploadPartSize;
            // Example: a 12,582,912-byte file gives ceil(12,582,912 / 5,242,880) = ceil(2.4) = 3
            // parts of 5,242,880, 5,242,880 and 2,097,152 bytes.
            var parts = (int)Math.Ceiling((double)length / partSize);

            // An empty file gives zero parts. It is forced to one part so it takes the single-PUT
            // path with length 0.
            if (parts == 0) { parts = 1; }
            // Caps the upload at 25 parts by enlarging the part size. For a 209,715,200-byte file:
            // 40 parts becomes partSize = ceil(209,715,200 / 25) = 8,388,608, so parts = 25.
            if (parts > 25)
            {
                partSize = (long)Math.Ceiling(length / 25.0);
                parts = (int)Math.Ceiling((double)length / partSize);
            }
            if (parts == 1)
            {
                return await this.OSSUploadSignedResourceSinglePartAsync(filename, length, region, sessionId).ConfigureAwait(false);
            }

            // Batch size: this many parts are kept in memory and uploaded concurrently before the
            // next parts are read.
            var maxTasks = CloudDocumentService.GetMaxTasks(parts);

            // Requests one presigned URL per part. urls[i] is the target for part i, and
            // uploadKey, bucket and objectKey are kept so URLs can be recreated on retry.
            var url = await P360Service.CreateUploadUrl(parts, region, sessionId).ConfigureAwait(false);
            var rr = JsonConvert.DeserializeObject<OSSDirectS3UploadResource>(url);
            string bucket = rr.bucket;
            string objectKey = rr.objectKey;
            string uploadKey = rr.uploadKey;
            // Indexed by part number so ETags stay in part order even though parts complete out of
            // order.
            string[] eTags = new string[parts];

            using (var inputStream = File.OpenRead(filename))
            {
                // The pending batch: each tuple holds a part index and its bytes, read from the
                // file in order.
                var chunks = new List<Tuple<int,byte[]>>();
                long position = 0;
                for(var i=0;i< parts;i++)
                {
                    // The last part is clipped to the file end, so only the final part can be
                    // shorter than partSize.
                    long endPosition = position + partSize;
                    if (endPosition > length)
                        endPosition = length;
                    long partLength = endPosition - position;
                    byte[] buffer = new byte[partLength];
                    await inputStream.ReadAsync(buffer, 0, (int)partLength).ConfigureAwait(false);
                    chunks.Add(new Tuple<int, byte[]>(i, buffer));
                    // A batch is flushed when it reaches maxTasks parts or when the file end has
                    // been read, so every part is sent exactly once unless it fails.
                    if (endPosition == length || chunks.Count == maxTasks)
                    {
                        int nRetries = 0;
                        // Each batch gets at most three rounds, with fresh URLs from the second
                        // round on. Parts still pending after the third round make the whole
                        // upload throw.
                        do
                        {
                            if (nRetries >0)
                            {
                                // Recreating URLs for the same uploadKey keeps already uploaded
                                // parts valid; rr is replaced so the retried parts use the new
                                // urls.
                                url = await P360Service.RecreateUploadUrl(uploadKey, bucket, objectKey, parts, region, sessionId).ConfigureAwait(false);
                                rr = JsonConvert.DeserializeObject<OSSDirectS3UploadResource>(url);
                            }

                            // All pending parts of the batch are PUT in parallel. DoUpload never
                            // throws, so WhenAll always returns a result for each part.
                            Task<Tuple<int, string, byte[]>[]> task = Task.WhenAll(chunks.Select(x => DoUpload(x.Item1, rr.urls[x.Item1], x.Item2)));
                            var results = await task.ConfigureAwait(false);
                            chunks.Clear();
                            foreach (var item in results)
                            {
                                // A null ETag means that part failed. Its bytes are put back into
                                // chunks for the next round, and successful parts record their
                                // ETag.
                                if (item.Item2 == null)
                                {
                                    chunks.Add(new Tuple<int, byte[]>(item.Item1, item.Item3));
                                }
                                else
                                {
                                    eTags[item.Item1] = item.Item2;
                                }
                            }
                            nRetries++;
                        } while (chunks.Count > 0 && nRetries < 3);
                        if (chunks.Count > 0)
                        {
                            throw new Exception(String.Format("Failed to upload {0}", filename));
                        }
                    }
                    // Moves to the next part's offset only after the batch containing this part
                    // has been fully uploaded or has thrown.
                    position = endPosition;
                }
                // The size is truncated to int in the returned descriptor, as in the single-part
                // path.
                rr.size = (int)length;
                rr.eTags = eTags.ToList();
                
                return  JsonConvert.SerializeObject(rr);
            }
            
        }

        /// <summary>
        /// Uploads one part and reports the outcome instead of throwing. It returns (index, eTag,
        /// null) on success, and (index, null, data) on any failure so the caller can resend the
        /// same bytes.
        /// </summary>
        private async Task<Tuple<int, string, byte[]>> DoUpload(int iChunk, string url, byte[] data)
        {
            var start = DateTime.Now;
            try
            {
                // Wraps the part buffer in a read-only MemoryStream so the PUT body comes from the
                // existing array.
                var putContent = new StreamContent(new MemoryStream(data, false));
                putContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                putContent.Headers.ContentLength = (long)data.Length;

                Trace.WriteLine($"chunk={iChunk} - Start {start.ToString()}");
                using (var client = new HttpClient())
                {
                    using (var response = await client.PutAsync(url, putContent).ConfigureAwait(false))
                    {
                        Trace.WriteLine($"chunk={iChunk} - Start {start.ToString()} - End {DateTime.Now.ToString()} - StatusCode:{response.StatusCode}");
                        if (response.IsSuccessStatusCode)
                        {
                            // A success response without a non-empty ETag falls through to the
                            // final return and counts as a failure.
                            if (response.Headers.TryGetValues("ETag", out var eTags))
                            {
                                var eTag = eTags.FirstOrDefault();
                                if (!String.IsNullOrEmpty(eTag))
                                {
                                    // Removes the JSON quotes around the ETag value, as in the
                                    // single-part path.
                                    var s = JsonConvert.DeserializeObject<string>(eTag);
                                    return new Tuple<int, string, byte[]>(iChunk, s,null);
                                }
                            }                                
                        }
                        else
                        {
                            // A 403 response is returned at once as a failed part. The caller then
                            // recreates the presigned URLs, which may have expired.
                            if (response.StatusCode == HttpStatusCode.Forbidden )
                            {
                                return new Tuple<int, string, byte[]>(iChunk, null, data);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only traced; the part is reported as failed below.
                Trace.WriteLine($" chunk={iChunk} - Start {start.ToString()} - End {DateTime.Now.ToString()} - Exception:{ex.Message}");
                
            }
            // Reached for non-403 error statuses, a missing ETag or an exception; in every case
            // the part data is returned for another round.
            return new Tuple<int, string, byte[]>(iChunk, null, data);
        }

        /// <summary>
        /// Lazily creates the shared service with double-checked locking. The instance is published
        /// only after Initialize completes, so callers never see an unconfigured service.
        /// </summary>
        public static ProjectsService Instance
        {
            get
            {
                if (s_service == null)
                {
                    lock (s_instanceLocker)
                    {
                        if (s_service == null)
                        {
                            ProjectsService service = new ProjectsService();
                            service.Initialize();
                            s_service = service;
                        }
                    }
                }
                return s_service;
            }
        }

        /// <summary>
        /// This method is used to check the service status
        /// </summary>
        public async Task<HttpStatusCode> CheckProjectServiceHealth()
        {
            // Issues GET {projects root}/health and returns the status code. HttpClient doesn't
            // throw on error statuses, so callers inspect the code, while network failures still
            // surface as exceptions.
            var client = new HttpClient();
            var apiRoot = ProjectServiceAPIRoot;

            var api = $"{apiRoot}/health";

            using (var client2 = new HttpClient())
            {
                var response = await client2.GetAsync(api);
                return response.StatusCode;
            }               
        }

        /// <summary>
        /// This method is used to check the service status
        /// </summary>
        public async Task<HttpStatusCode> CheckP360ServiceHealth()
        {
            // Same health probe against the P360 API root.
            var client = new HttpClient();
            var apiRoot = P360APIRoot;

            var api = $"{apiRoot}/health";

            using (var client2 = new HttpClient())
            {
                var response = await client2.GetAsync(api);
                return response.StatusCode;
            }
        }

        public string P360APIRoot
        {
            get
            {
                // The URLs come from the P360CloudConfig loaded in Initialize, so Initialize must
                // have run.
                return m_p360config.GetSection<ApiRoot>("p360").host.Url;
            }
        }

        public string P360DataAPIRoot
        {
            get
            {
                return m_p360config.GetSection<ApiRoot>("p360data").host.Url;
            }
        }

        public string ProjectServiceAPIRoot
        {
            get
            {
                return m_p360config.GetSection<ApiRoot>("plant-projects").host.Url;
            }
        }

        public int P360APIVersion
        {
            get
            {
                var projectSection = m_p360config.GetSection<ApiRoot>("p360");
                // Returns 2 only when the p360 section exists and its Version is exactly 2; a
                // missing section or any other version, such as 3, gives 1.
                return (projectSection == null || projectSection.Version != 2) ? 1 : projectSection.Version;
            }
        }

        public string DerivativesHost
        {
            get
            {
                return m_p360config.GetSection<ApiRoot>("ds").host.Url;
            }
        }

        public string ForgeDMAPIRoot 
        {
            get 
            {
                return m_p360config.GetSection<ApiRoot>("forgedm").host.Url;
            }
        }

        /// <summary>
        /// This method is used to get an authenticated projects client
        /// </summary>
        public IPlantProjectsClient GetProjectsClient(string region, string sessionId)
        {
            // An empty or null region defaults to US, so "" and null share the same cache entries.
            if(string.IsNullOrEmpty(region)) region = US;

            // Fast path outside the lock; the check is repeated under _locker before a client is
            // built.
            if (m_projectsClients.ContainsKey(region, sessionId))
            {
                return m_projectsClients[region, sessionId];
            }

            lock (_locker)
            {
                if (m_projectsClients.ContainsKey(region, sessionId))
                {
                    return m_projectsClients[region, sessionId];
                }

                // The channel name becomes a request header. A client is cached only when the name
                // is non-empty; otherwise a new client is built on every call.
                var channelname = CloudDocumentService.GetChannelName();
                // Each client gets its own service provider, so the options configured below,
                // including the request id, are specific to this client.
                var serviceCollection = new ServiceCollection();
                AddStorageConfig(serviceCollection, region);
                AddForgeDmConfig(serviceCollection, region);
                AddProjectsConfig(serviceCollection, region, sessionId, channelname);
                serviceCollection.AddPlantProjectsClientThreeLegged();
                var serviceProvider = serviceCollection.BuildServiceProvider();
                // Resolving the client triggers the Configure delegates registered above, which
                // read m_config at that point.
                var projectsClient = serviceProvider.GetService<IPlantProjectsClient>();
                if (!string.IsNullOrEmpty(channelname))
                {
                    m_projectsClients.Add(region, sessionId, projectsClient);
                }
                return projectsClient;
            }
        }


        /// <summary>
        /// Returns a cached notification client for the region and project id, or builds and caches
        /// one. The cipher and subscribe keys apply only when the client is first created, because
        /// a later call with the same key returns the cached client.
        /// </summary>
        public IPlantPubnubClient GetPlantPubnubClient(string cipherkey, string subkey,string newPlantProjectId = null, string region = "")
        {
            if (string.IsNullOrEmpty(region)) region = US;

            // Example: project id "p1" gives key region + "_p1"; a null project id gives a key
            // ending in the underscore.
            var key = region +"_"+ newPlantProjectId;
            // The check and the creation are not under one lock, so concurrent first calls can
            // each build a client; AddOrUpdate then stores whichever finishes last.
            if (m_pubnubClients.ContainsKey(key))
            {
                return m_pubnubClients[key];
            }

            var serviceCollection = new ServiceCollection();
            AddPubnubConfig(serviceCollection, region);
            AddStorageConfig(serviceCollection, region);
            AddMicsConfig(serviceCollection, region);
            AddPNConfig(serviceCollection, cipherkey, subkey,newPlantProjectId);
            serviceCollection.AddPlantPubnubClientThreeLegged();
            var serviceProvider = serviceCollection.BuildServiceProvider();
            var pubnubClient = serviceProvider.GetService<IPlantPubnubClient>();

            m_pubnubClients.AddOrUpdate(key, pubnubClient, (k, p) => m_pubnubClients[k] = pubnubClient);

            return pubnubClient;
        }

        /// <summary>
        /// Builds a new Forge DM client and provider on every call; nothing is cached.
        /// </summary>
        public IForgeDmClient GetForgeDmClient(string region, string sessionId)
        {
            var serviceCollection = new ServiceCollection();
            AddForgeDmConfig(serviceCollection, region);
            serviceCollection.AddForgeDmClientThreeLegged();
            var serviceProvider = serviceCollection.BuildServiceProvider();

            return serviceProvider.GetService<IForgeDmClient>();
        }


        /// <summary>
        /// Lookup only: returns the client GetPlantPubnubClient cached for this region and project
        /// id, or null. A null or empty region maps to US here as well, so the keys match.
        /// </summary>
        public IPlantPubnubClient ExistingPlantPubnubClient(string newPlantProjectId,string region = null)
        {
            if (string.IsNullOrEmpty(region)) region = US;

            var key = region + "_" + newPlantProjectId;
            if (m_pubnubClients.ContainsKey(key))
            {
                return m_pubnubClients[key];
            }
            return null;
        }
        /// <summary>
        /// This method is used to release a client once it's no longer needed
        /// </summary>
        public void ReleaseClient(string region, string sessionId)
        {
            // Removes the cached client for this exact (region, sessionId) pair, so the next
            // GetProjectsClient call builds a new one.
            m_projectsClients.Remove(region, sessionId);
        }

        #region private methods
        /// <summary>
        /// Registers storage client options. The delegate runs when the options are first resolved
        /// from the provider, not when this method is called.
        /// </summary>
        private void AddStorageConfig(IServiceCollection serviceCollection,  string region)
        {
            serviceCollection.Configure<StorageThreeLeggedOptions>(options =>
            {
                // These defaults apply first and the "oss" section then overrides any of them. A
                // timeout of -1 ms is the infinite timeout.
                var restClientOptions = new RestClientOptions
                {
                    Timeout = TimeSpan.FromMilliseconds(-1),
                    UseProxy = true,
                    Authorization = new AuthorizationOptions
                    {
                        SignerType = RequestSignerType.Bearer,
                    }
                };

                m_config.GetSection("oss").Bind(restClientOptions);
                // The region header always ends up as the region argument, overriding any
                // configured value.
                if (restClientOptions.DefaultHeaders.ContainsKey(x_ads_region))
                {
                    restClientOptions.DefaultHeaders[x_ads_region] = region;
                }
                else
                {
                    restClientOptions.DefaultHeaders.Add(x_ads_region, region);
                }
                // One request id per provider, prefixed by service so log entries can be told
                // apart.
                restClientOptions.DefaultHeaders[x_request_id] = $"plant3d-oss-{Guid.NewGuid()}";

                options.RestClientOptions = restClientOptions;

                // Tokens come synchronously from the desktop sign-in and are wrapped in a
                // completed task; the invalidation callback does nothing.
                options.DesktopTokenProvider = ctx => Task.FromResult(
                    WebServicesManager.Instance.GetOAuth2AccessToken(true));
                options.DesktopTokenInvalidate = () =>
                {
                };
        });
        }

        /// <summary>
        /// Configures the misc client from the same "oss" section as storage, but with the host
        /// path cleared and its own request-id prefix.
        /// </summary>
        private void AddMicsConfig(IServiceCollection serviceCollection, string region)
        {
            serviceCollection.Configure<PlantMiscThreeLeggedOptions>(options =>
            {
                var restClientOptions = new RestClientOptions
                {
                    Timeout = TimeSpan.FromMilliseconds(-1),
                    UseProxy = true,
                    Authorization = new AuthorizationOptions
                    {
                        SignerType = RequestSignerType.Bearer
                    }
                };
                m_config.GetSection("oss").Bind(restClientOptions);

                // Clears the configured path so requests go to the host root.
                restClientOptions.Host.Path = string.Empty;
                if (restClientOptions.DefaultHeaders.ContainsKey(x_ads_region))
                {
                    restClientOptions.DefaultHeaders[x_ads_region] = region;
                }
                else
                {
                    restClientOptions.DefaultHeaders.Add(x_ads_region, region);
                }
                restClientOptions.DefaultHeaders[x_request_id] = $"plant3d-misc-{Guid.NewGuid()}";

                options.RestClientOptions = restClientOptions;

                options.DesktopTokenProvider = ctx => Task.FromResult(
                    WebServicesManager.Instance.GetOAuth2AccessToken(true));
                options.DesktopTokenInvalidate = () =>
                {
                };
            });
        }
        /// <summary>
        /// Configures Forge DM options from the "forgedm" section, with the host path cleared and
        /// the region header forced to the argument.
        /// </summary>
        private void AddForgeDmConfig(IServiceCollection serviceCollection, string region)
        {
            serviceCollection.Configure<ForgeDmThreeLeggedOptions>(options =>
            {
                var restClientOptions = new RestClientOptions
                {
                    Timeout = TimeSpan.FromMilliseconds(-1),
                    UseProxy = true,
                    Authorization = new AuthorizationOptions
                    {
                        SignerType = RequestSignerType.Bearer
                    }
                };
                m_config.GetSection("forgedm").Bind(restClientOptions);

                restClientOptions.Host.Path = string.Empty;

                if (restClientOptions.DefaultHeaders.ContainsKey(x_ads_region))
                {
                    restClientOptions.DefaultHeaders[x_ads_region] = region;
                }
                else
                {
                    restClientOptions.DefaultHeaders.Add(x_ads_region, region);
                }

                restClientOptions.DefaultHeaders[x_request_id] = $"plant3d-fdm-{Guid.NewGuid()}";
                options.RestClientOptions = restClientOptions;

                options.DesktopTokenProvider = ctx => Task.FromResult(
                    WebServicesManager.Instance.GetOAuth2AccessToken(true));
                options.DesktopTokenInvalidate = () =>
                {
                };
            });
        }

        /// <summary>
        /// Configures projects client options. Session id, region and request id always take the
        /// given values, while product name, version, local client id and UI language are added
        /// only when the configuration doesn't already supply them.
        /// </summary>
        private void AddProjectsConfig(IServiceCollection serviceCollection, string region, string sessionId, string channelname)
        {
            serviceCollection.Configure<PlantProjectsThreeLeggedOptions>(options =>
            {
                var restClientOptions = new RestClientOptions
                {
                    Timeout = TimeSpan.FromMilliseconds(-1),
                    UseProxy = true,
                    Authorization = new AuthorizationOptions
                    {
                        SignerType = RequestSignerType.Bearer
                    }
                };

                m_config.GetSection("plant-projects").Bind(restClientOptions);

                if (restClientOptions.DefaultHeaders.ContainsKey(x_ads_region))
                {
                    restClientOptions.DefaultHeaders[x_ads_region] = region;
                }
                else
                {
                    restClientOptions.DefaultHeaders.Add(x_ads_region, region);
                }

                // GetSessionId turns the caller's session id into the value sent in the session
                // header.
                var finalsessionid = GetSessionId(sessionId);

                if (restClientOptions.DefaultHeaders.ContainsKey(session_id_key))
                {
                    restClientOptions.DefaultHeaders[session_id_key] = finalsessionid;
                }
                else
                {
                    restClientOptions.DefaultHeaders.Add(session_id_key, finalsessionid);
                }

                if (!restClientOptions.DefaultHeaders.ContainsKey(product_name))
                {
                    restClientOptions.DefaultHeaders.Add(product_name, ProductInformation.ProductName);
                }
                if (!restClientOptions.DefaultHeaders.ContainsKey(product_version))
                {
                    restClientOptions.DefaultHeaders.Add(product_version, ProductInformation.ProductVersion);
                }

                if (!restClientOptions.DefaultHeaders.ContainsKey(local_client_id))
                {
                    restClientOptions.DefaultHeaders.Add(local_client_id, GenerateLocalClientId());
                }

                var pu = RegUtils.ProductUILanguage;
                // The accept-language header is sent only when the product UI language is known.
                if (!string.IsNullOrEmpty(pu) && !restClientOptions.DefaultHeaders.ContainsKey(accept_language))
                {
                    restClientOptions.DefaultHeaders.Add(accept_language, pu);
                }

                restClientOptions.DefaultHeaders[x_request_id]= $"plant3d-pj-{Guid.NewGuid()}";

                // ChannelName is added unconditionally with the value GetProjectsClient obtained.
                restClientOptions.DefaultHeaders.Add("ChannelName", channelname);

                options.RestClientOptions = restClientOptions;

                options.DesktopTokenProvider = ctx => Task.FromResult(
                    WebServicesManager.Instance.GetOAuth2AccessToken(true));
                options.DesktopTokenInvalidate = () =>
                {
                };

               
            });
        }

        /// <summary>
        /// Configures notification service options from the "plant-notification" section, forcing
        /// the region and adding product headers if they are absent.
        /// </summary>
        private void AddPubnubConfig(IServiceCollection serviceCollection, string region)
        {
            serviceCollection.Configure<PlantPubnubThreeLeggedOptions>(options =>
            {
                var restClientOptions = new RestClientOptions
                {
                    Timeout = TimeSpan.FromMilliseconds(-1),
                    UseProxy = true,
                    Authorization = new AuthorizationOptions
                    {
                        SignerType = RequestSignerType.Bearer
                    }
                };

                m_config.GetSection("plant-notification").Bind(restClientOptions);

                if (restClientOptions.DefaultHeaders.ContainsKey(x_ads_region))
                {
                    restClientOptions.DefaultHeaders[x_ads_region] = region;
                }
                else
                {
                    restClientOptions.DefaultHeaders.Add(x_ads_region, region);
                }
                if (!restClientOptions.DefaultHeaders.ContainsKey(product_name))
                {
                    restClientOptions.DefaultHeaders.Add(product_name, ProductInformation.ProductName);
                }
                if (!restClientOptions.DefaultHeaders.ContainsKey(product_version))
                {
                    restClientOptions.DefaultHeaders.Add(product_version, ProductInformation.ProductVersion);
                }

                restClientOptions.DefaultHeaders[x_request_id] = $"plant3d-pub-{Guid.NewGuid()}";
                options.RestClientOptions = restClientOptions;

                options.DesktopTokenProvider = ctx => Task.FromResult(
                    WebServicesManager.Instance.GetOAuth2AccessToken(true));
                options.DesktopTokenInvalidate = () =>
                {
                };
            });
        }
        /// <summary>
        /// Binds the "plant-projects" section immediately, outside the delegate, only to read its
        /// host path for the notification client.
        /// </summary>
        private void AddPNConfig(IServiceCollection serviceCollection, string cipherkey, string subkey, string newPlantProjectId = null)
        {
            var projectOptions = new RestClientOptions();

            m_config.GetSection("plant-projects").Bind(projectOptions);

            serviceCollection.Configure<PlantPubnubConfig>(options =>
            {
                // Each client gets a new random user id. Secure defaults to true, and Origin falls
                // back to a fixed host when the key is missing.
                options.PubnubConfiguration = new PNConfiguration(new UserId(Guid.NewGuid().ToString()))
                {
                    Secure = m_config.GetValue("plant-notification:Secure", true),
                    Origin = m_config["plant-notification:Origin"] ?? "notifications.example",
                    UseRandomInitializationVector = false,
                    SubscribeKey = subkey,
                    CipherKey = cipherkey
                };
                // Passes the projects service path to the notification client alongside the
                // connection settings.
                options.ProjectsServicePath = projectOptions.Host.Path;
            });
        }
        #endregion
    }
}

/*
 * Wraps a plant-project REST service and object storage. It covers project, folder and file calls
 * through a fluent REST client, hub and project queries through a data-management client, object
 * copy and delete through a storage client, and direct signed-URL transfers. An upload splits a
 * file into parts and fetches signed part URLs for one group of parts at a time. It PUTs each
 * group in parallel through a dedicated HttpClient, keeps one ETag per part, and then posts a
 * completion request carrying every ETag. A download polls until a signed URL is ready, streams it
 * into a local file, and repeats the whole sequence up to three times. Two semaphores sized by
 * ParallelChunks and DownloadParallelChunks bound transfer concurrency across all concurrent calls
 * on one instance, and folder lookups share a static cache across instances.
 */
#nullable enable
#pragma warning disable 8618, 8632, 8602, 8603

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Extensions;
using Autodesk.Forge.Dm.Client;
using Autodesk.Forge.Dm.Client.Entities.Bim360;
using Autodesk.Forge.Dm.Client.Entities.Generic;
using Autodesk.Forge.Dm.Client.Entities.Requests;
using Autodesk.Http;
using Autodesk.Http.Fluent;
using Autodesk.Http.Fluent.Implementation;
using Autodesk.Http.JsonApi;
using Autodesk.JsonApi.Model;
using Autodesk.Plant.Common.Entities;
using Autodesk.Plant.Common.Exceptions;
using Autodesk.Storage.Client;
using Autodesk.Storage.Client.Entities;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Autodesk.Plant.Projects.Client;

/// <summary>
/// Disposing an instance disposes the REST, storage and signed-S3 clients that were handed to the
/// constructor, along with its own HttpClient.
/// </summary>
public class PlantProjectsClient : IPlantProjectsClient, IDisposable
{
    /// <summary>
    /// Base for the project-service routes; every AddPathFragment call below is appended to this
    /// client's configured address.
    /// </summary>
    private readonly IFluentRestClient _restClient;
    private readonly IStorageClient _storageServiceClient;
    /// <summary>
    /// Used only for the signeds3upload and signeds3download endpoints, which are addressed with
    /// relative URLs plus an x-ads-acm-scopes header.
    /// </summary>
    private readonly IFluentRestClient _ossDirectS3Client;
    /// <summary>
    /// Used only by the hub, project and top-folder queries, which map its entities into this
    /// library's response types.
    /// </summary>
    private readonly IForgeDmClient _forgeDmClient;
    private readonly ILogger<PlantProjectsClient> _logger;

    // HttpClient for direct S3 transfers - bypasses the Autodesk.Http stack entirely
    private readonly System.Net.Http.HttpClient _httpClient;

    private int _parallelChunks;
    private int _downloadParallelChunks;
    /// <summary>
    /// A file upload holds one slot for its whole run and may take extra slots without waiting, one
    /// per part it sends in parallel. The semaphore is replaced whenever ParallelChunks is set.
    /// </summary>
    private SemaphoreSlim _uploadThrottle;
    /// <summary>
    /// Each DownloadFile call holds exactly one slot from the start of its URL polling until its
    /// last retry ends.
    /// </summary>
    private SemaphoreSlim _downloadThrottle;
    /// <summary>
    /// Static, so every instance in the process reads and fills the same folder cache.
    /// </summary>
    private static IFolderCache _folderCache = new FolderCache();

    /// <summary>
    /// Configures the folder cache.
    /// </summary>
    public static void ConfigureFolderCache(TimeSpan ttl, bool enabled)
    {
        // Has an effect only while the cache is the built-in FolderCache; after UseFolderCache
        // installs another implementation, this call does nothing.
        if (_folderCache is FolderCache fc)
            fc.Configure(ttl, enabled);
    }

    /// <summary>
    /// For testing: swaps the folder cache implementation.
    /// </summary>
    internal static void UseFolderCache(IFolderCache cache) => _folderCache = cache;

    public int ParallelChunks 
    { 
        get => _parallelChunks;
        set
        {
            // Also caps how many files UploadFiles starts at once, because it batches requests by
            // this value.
            _parallelChunks = value;
            // A fresh semaphore with value free slots; for example, 8 allows eight parts or files
            // in flight.
            _uploadThrottle = new SemaphoreSlim(value);
        }
    }

    public int DownloadParallelChunks
    {
        get => _downloadParallelChunks;
        set
        {
            _downloadParallelChunks = value;
            // Replaces the semaphore, so the new limit counts from zero calls in progress.
            _downloadThrottle = new SemaphoreSlim(value);
        }
    }

    /// <summary>
    /// Base part size for uploads. Files of up to 25 parts use it as is; at 5242880 bytes that
    /// covers 131072000 bytes (25 × 5242880), and larger files get bigger parts.
    /// </summary>
    public long ContentRangeDividerInBytes { get; set; } = 5242880; // 5 * 1024 * 1024 (5MB)

    /// <summary>
    /// Body of the signeds3upload GET response. uploadKey names the multipart session, urls is
    /// indexed by part number starting at 0, and UploadFile parses urlExpiration.
    /// </summary>
    internal class OSSDirectS3UploadResource
    {
        public string uploadKey;
        public string uploadExpiration;
        public string urlExpiration;
        public List<string> urls;
    }

    /// <summary>
    /// JSON body of the completion POST: the session key, the total byte count and the ETags
    /// ordered by part index.
    /// </summary>
    internal class OSSCompleteDirectS3UploadResource
    {
        public string uploadKey;
        public long size;
        public string[] eTags;
    }

    /// <summary>
    /// Body of the signeds3download GET response; DownloadFile reads status and url only.
    /// </summary>
    internal class OSSDirectS3DownloadResource
    {
        public string status;
        public string url;
        public List<string> urls;
        public long size;
    }



    /// <summary>
    /// The constructor only stores the clients and builds its own HttpClient; no network call
    /// happens until a method is used.
    /// </summary>
    public PlantProjectsClient(IFluentRestClient restClient, IStorageClient storageClient, 
        IFluentRestClient ossDirectS3Client, IForgeDmClient forgeDmClient, ILogger<PlantProjectsClient> logger)
    {
        _restClient = restClient;
        _logger = logger;
        _storageServiceClient = storageClient;
        _ossDirectS3Client = ossDirectS3Client;
        _forgeDmClient = forgeDmClient;
        // The limits are set through the properties rather than the fields so that both throttling
        // semaphores exist before any transfer method runs.
        ParallelChunks = 8;
        DownloadParallelChunks = 8;

        // Increase connection pool for parallel S3 uploads/downloads.
        // The default limit is 2 (HttpWebRequest legacy).
        System.Net.ServicePointManager.DefaultConnectionLimit = 10;

        // Dedicated HttpClient for S3 direct transfers.
        _httpClient = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler
        {
            MaxConnectionsPerServer = 10
        });
        // A part PUT or download request that runs past ten minutes is cancelled; for uploads,
        // DoUpload's catch turns that into a failed chunk that can be retried.
        _httpClient.Timeout = TimeSpan.FromMinutes(10);
    }

    /// <summary>
    /// Sends one part and never throws. On success it returns (index, ETag, null); on any failure
    /// it returns (index, null, the same bytes) so the caller can requeue the part unchanged. A
    /// cancelled token is also reported as a failed chunk, not thrown.
    /// </summary>
    private async Task<Tuple<int, string?, byte[]?>> DoUpload(int iChunck, string url, byte[] data, DateTime expire, CancellationToken ctx)
    {
        var start = DateTime.Now;
        try
        {
            // The MemoryStream wraps the part buffer read-only, so the bytes are not copied again
            // before sending.
            var content = new StreamContent(new MemoryStream(data, false));
            content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            // Content-Length is set to the exact part size; a final part of a file can be shorter
            // than the others.
            content.Headers.ContentLength = data.Length;

            System.Diagnostics.Trace.WriteLine($"chunk={iChunck} - Start {start.ToString()}");
            // The response is disposed when the method returns; only its status and headers are
            // used.
            using var response = await _httpClient.PutAsync(url, content, ctx).ConfigureAwait(false);

            var end = DateTime.Now;
            System.Diagnostics.Trace.WriteLine($"chunk={iChunck} - Expiration {expire.ToString()} - Start {start.ToString()} - End {end.ToString()} - StatusCode:{response.StatusCode}");
            if (response.IsSuccessStatusCode)
            {
                // A successful status without a non-empty ETag header falls through to the failure
                // tuple, so the part is uploaded again.
                if (response.Headers.TryGetValues("ETag", out var hdrvalues))
                {
                    string? value = hdrvalues.FirstOrDefault();
                    if (!string.IsNullOrEmpty(value))
                    {
                        // ETag values arrive quoted; reading the header as a JSON string strips
                        // the quotes, so the header value "abc123" in quotes becomes abc123.
                        var tag = JsonConvert.DeserializeObject<string>(value);
                        return new Tuple<int, string?, byte[]?>(iChunck, tag, null);
                    }
                }
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.Forbidden)
            {
                // Indicates that the upload URL has expired. The retry should use a new URL.
                return new Tuple<int, string?, byte[]?>(iChunck, null, data);
            }
        }
        catch (Exception ex)
        {
            var end = DateTime.Now;
            System.Diagnostics.Trace.WriteLine($" chunk={iChunck} - Expiration {expire.ToString()} - Start {start.ToString()} - End {end.ToString()} - Exception:{ex.Message}");
        }
        // Reached on a non-success status other than 403, on a success without a usable ETag, and
        // after any exception.
        return new Tuple<int, string?, byte[]?>(iChunck, null, data);
    }

    #region Dispose interface implementation
    /// <summary>
    /// Keeps a second Dispose call from disposing the clients again.
    /// </summary>
    private bool _disposedValue;

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                // The clients passed to the constructor are disposed here, so they must not be
                // used elsewhere after this object is disposed.
                _restClient.Dispose();
                _storageServiceClient.Dispose();
                _ossDirectS3Client.Dispose();
                _httpClient.Dispose();
            }

            _disposedValue = true;
        }
    }

    // This code added to correctly implement the disposable pattern.
    public void Dispose()
    {
        // Do not change this code. Put clean-up code in 'Dispose(bool disposing)' method
        Dispose(true);

    }
    #endregion


    /// <summary>
    /// Used by the fluent requests to turn a failed response into an exception; a success status
    /// yields null, meaning nothing is thrown. The message comes from the body in this order: a
    /// PlantException, then a "Message" property, then the raw body, then the reason phrase.
    /// </summary>
    public async Task<FluentRestException?> ExceptionMarshaller(HttpResponseMessage response)
    {
        if (response.IsSuccessStatusCode)
            return null;

        string? jsonResponse = null;
        if (response.Content != null)
        {
            try
            {
                // The body is read as text once and reused for both parse attempts.
                jsonResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                // Try to deserialize as PlantException first
                var plantException = PlantException.ToObject(jsonResponse);
                // A body that parses as a PlantException is kept whole inside the exception
                // instead of being flattened to text.
                if (plantException != null)
                    return new FluentRestException(response.StatusCode, response.ReasonPhrase, plantException);

                // Fall back to standard error response with "Message" field
                Dictionary<string, string>? messageObjects = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonResponse);
                // For example, a body of {"Message":"Not found"} yields "Not found". A JSON object
                // without a Message key leaves the raw body text as the message.
                if (messageObjects != null && messageObjects.TryGetValue("Message", out var msg))
                    jsonResponse = msg;
            }
            catch
            {
                // A body that is not a flat JSON object of string values makes deserialization
                // throw; the message then falls back to the reason phrase.
                jsonResponse = null;
            }

        }
        // An empty or unreadable body produces an exception carrying only the status code and the
        // reason phrase.
        return new FluentRestException(response.StatusCode,
            string.IsNullOrEmpty(jsonResponse) ? response.ReasonPhrase! : jsonResponse);
    }

    /// <summary>
    /// Requests signed PUT URLs for all parts of one object, valid for 60 minutes. For bucket b,
    /// object o and 3 parts, the relative URL is
    /// buckets/b/objects/o/signeds3upload?parts=3&amp;minutesExpiration=60.
    /// </summary>
    internal async Task<OSSDirectS3UploadResource> OSSCreateDirectS3UploadUrlsAsync(string scopes, string uploadKey, string bucket, string objkey,
        int parts, CancellationToken ctx)
    {
        var suburl = $"buckets/{bucket}/objects/{objkey}/signeds3upload?parts={parts}&minutesExpiration=60";
        // The first request has no key and opens a new upload session; later requests pass the
        // returned key so their URLs belong to the same session.
        if (!string.IsNullOrEmpty(uploadKey))
            suburl += $"&uploadKey={uploadKey}";

        var result = await _ossDirectS3Client
            .BuildRequest("OSSCreateDirectS3UploadUrls")
            .GET
            .AddRelativeUrl(suburl)
            .SendingNoBody
            .WithHeader("x-ads-acm-scopes", scopes)
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsync<OSSDirectS3UploadResource>(ctx).ConfigureAwait(false);        
        
        // Failures have already been thrown by ExceptionMarshaller, so the body here belongs to a
        // successful response.
        return result.Body;
    }

    /// <summary>
    /// Closes the multipart session; the service combines the parts from the ordered ETag list and
    /// the total size.
    /// </summary>
    internal async Task OSSCompleteDirectS3UploadAsync(string scopes, string uploadKey, string bucket, string objkey, long size, string[] eTags,
        CancellationToken ctx)
    {
        var suburl = $"buckets/{bucket}/objects/{objkey}/signeds3upload";

        var data = new OSSCompleteDirectS3UploadResource { uploadKey = uploadKey, size = size, eTags = eTags };
        // This request has no exception marshaller, so the status check below does the error
        // handling.
        var result = await _ossDirectS3Client
            .BuildRequest("OSSCompleteDirectS3Upload")            
            .POST
            .AddRelativeUrl(suburl)
            .SendingJsonBody(data)
            .WithHeader("x-ads-acm-scopes", scopes)
            .GetResponseAsStringAsync(ctx).ConfigureAwait(false);

        // The error message is the reason phrase followed by the response body on a new line when
        // a body is present.
        if (!result.IsSuccessStatusCode)
        {
            String msg = result.ReasonPhrase;
            if (result.Body != null)
                msg = msg + "\n" + result.Body;
            throw new FluentRestException(result.StatusCode, msg);
        }
    }

    /// <summary>
    /// Asks for a CDN-served signed GET URL valid for 60 minutes; the status field in the response
    /// tells whether the object is ready yet.
    /// </summary>
    internal async Task<OSSDirectS3DownloadResource> OSSCreateDirectS3DownloadUrlAsync(string scopes, string bucket, string objkey,
        CancellationToken ctx)
    {
        // Use the CDN download endpoint
        var suburl = $"buckets/{bucket}/objects/{objkey}/signeds3download?useCdn=true&minutesExpiration=60";
        var result = await _ossDirectS3Client
            .BuildRequest("signeds3download")
            .GET
            .AddRelativeUrl(suburl)
            .SendingNoBody
            .WithHeader("x-ads-acm-scopes", scopes)
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsync<OSSDirectS3DownloadResource>(ctx).ConfigureAwait(false);

        return result.Body;
    }

    /// <summary>
    /// Rewrites both keys in place when the object key is a URN of the form
    /// prefix:...:bucket/object. For example, urn:a:b:mybucket/file.dwg becomes bucket mybucket and
    /// object file.dwg. Keys that do not start with urn: are left as they are.
    /// </summary>
    private void VerifyBucketAndObjectKeys(ref string bucketKey, ref string objectKey)
    {
        // If object is really an URN AND the bucket is unknown then try to get bucket from reference
        if (objectKey.StartsWith("urn:"))
        {
            var splits = objectKey.Split('/');
            // Only a URN with exactly one slash is split; one with more slashes, such as a nested
            // path, is passed through unchanged.
            if (splits.Count() == 2)
            {
                objectKey = splits[1];
                var splitsBckt = splits[0].Split(':');
                if (splitsBckt.Count() > 1)
                {
                    // The bucket is the text after the last colon before the slash.
                    bucketKey = splitsBckt[splitsBckt.Count() - 1];
                }
            }
        }
    }


    /// <summary>
    /// Uploads files in batches of ParallelChunks. Each file also takes slots from the shared
    /// upload semaphore, so the per-file part parallelism is limited by what the batch leaves free.
    /// </summary>
    public async Task<bool> UploadFiles(ICollection<PlantUploadFileRequest> requests, Action<string>? progressAction,
        CancellationToken ctx = default)
    {
        Check.IsNotNull(requests, nameof(requests));
        Check.IsPositive(requests.Count, nameof(requests.Count));

        var results = new List<bool>();
        // For example, 20 requests with ParallelChunks 8 run as batches of 8, 8 and 4, and each
        // batch finishes completely before the next starts.
        foreach (var x in requests.Chunk(ParallelChunks))
        {
            // If any file in a batch throws, WhenAll rethrows after that batch settles and later
            // batches never start.
            var resultsParallel = await Task.WhenAll(x.Select(c => UploadFile(c, progressAction, ctx))).ConfigureAwait(false);
            results.AddRange(resultsParallel);
        }
        // UploadFile either returns true or throws, so reaching this line means every file was
        // uploaded.
        return results.All(c => c);
    }


    /// <summary>
    /// Reads the whole file part by part and sends groups of parts in parallel. Each group gets
    /// fresh signed URLs and up to three attempts, and the method finishes with the completion
    /// call. It returns true on success and throws if any part still fails.
    /// </summary>
    public async Task<bool> UploadFile(PlantUploadFileRequest request, Action<string>? progressAction,
        CancellationToken ctx = default)
    {
        Check.IsNotNull(request, nameof(request));
        Check.IsNotNullOrWhitespace(request.FileName, nameof(request.FileName));
        // The local file must exist before a semaphore slot or any network call is taken.
        Check.IsTrue(System.IO.File.Exists(request.FileName), nameof(request.FileName));
        
        // Needed for scan-data bucket, because of uploaded scandata contains subdirectories
        var bucketKey = request.BucketKey!;
        var objectKey = request.ObjectKey!;

        // Works on local copies, so the request object itself keeps its original keys.
        VerifyBucketAndObjectKeys(ref bucketKey, ref objectKey);

        // The reporter is created up front, but it receives a single report, after the completion
        // call succeeds.
        var progress = new ProgressInfo(Path.GetFileName(request.FileName), progressAction);
        // This first slot is always held; nSemaphors counts every slot this call must release.
        await _uploadThrottle.WaitAsync(ctx).ConfigureAwait(false);
        int nSemaphors = 1;
        try
        {
            // Upload the file (parallezing for large files)
            using var dataStream = System.IO.File.Open(request.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

            string? uploadKey = null;
            // The stream is opened with FileShare.ReadWrite, so the length is read once here and
            // used for the part sizes and the completion call.
            var contentLength = dataStream.Length;
            var partSize = ContentRangeDividerInBytes;
            // For example, a 12582912-byte file with 5242880-byte parts gives ceil(2.4) = 3 parts.
            int parts = (int)Math.Ceiling((double)contentLength / partSize);

            // A zero-byte file still needs one part so that the session gets a URL and a
            // completion call.
            if (parts == 0)
                parts = 1; // 0 bytes
            if (parts > 25)
            {
                // no more than 25 URLs can be generated to upload parts
                // increases the partSize to fit the file
                partSize = (long)Math.Ceiling(((double)contentLength / 25));
                // For example, 209715200 bytes would be 40 parts of 5242880; instead partSize
                // becomes ceil(209715200 / 25) = 8388608 and parts becomes 25.
                parts = (int)Math.Ceiling(((double)contentLength / partSize));
            }

            // Process the upload by parallezing
            while (nSemaphors < parts && nSemaphors < ParallelChunks && await _uploadThrottle.WaitAsync(0, ctx).ConfigureAwait(false))
                nSemaphors++;

            // Create upload URLs
            OSSDirectS3UploadResource? res = null;
            // At this point the loop above has taken extra slots without waiting, up to min(parts,
            // ParallelChunks). With 3 parts, ParallelChunks 8 and an idle semaphore, nSemaphors is
            // 3; a busy semaphore leaves it at 1, which uploads parts one at a time.
            DateTime expires = DateTime.Now;
            // One slot per part, filled by part index as uploads succeed; the completion call
            // sends them in this order.
            var eTags = new string[parts]; 
            // Holds the current group as (part index, bytes); the group is sent when it reaches
            // nSemaphors entries or the last part has been read.
            List<Tuple<int, byte[]>> chunks = new();            
            {
                long position = 0;                
                for (var i = 0; i < parts; i++)
                {
                    // The last part is clamped to the file end. For the 12582912-byte example, the
                    // parts are 5242880, 5242880 and 2097152 bytes.
                    long endPosition = position + partSize;
                    if (endPosition > contentLength)
                        endPosition = contentLength;
                    long size = endPosition - position;
                    // Every part of the group stays in memory until it succeeds, so peak memory is
                    // about nSemaphors times partSize.
                    byte[] data = new byte[size];
                    await dataStream.ReadAsync(data, 0, (int)size, ctx).ConfigureAwait(false);
                    chunks.Add(new Tuple<int, byte[]>(i, data));

                    // Finish the group if last part or we have enough parallel uploads
                    if (endPosition == contentLength || chunks.Count == nSemaphors)
                    {
                        // retry up to three times
                        int nRetries = 0;
                        // Each pass asks for a fresh set of URLs, so parts retried after a 403 or
                        // a timeout use URLs that have not expired.
                        do
                        {
                            // The service returns URLs for all parts on every call, and each chunk
                            // picks its own by part index.
                            res = await Retrys.GetRetryPolicy().ExecuteAsync(async () =>
                            {
                                return await OSSCreateDirectS3UploadUrlsAsync(request.Scopes!, uploadKey!, bucketKey, objectKey, parts, ctx).ConfigureAwait(false);
                            });

                            // Save upload infos
                            if (uploadKey == null)
                                uploadKey = res.uploadKey;
                            // Only the first response's uploadKey is kept; later calls send it
                            // back so they stay in the same session.
                            try
                            {
                                // The expiry here is used only in DoUpload's trace output; it does
                                // not decide when URLs are renewed.
                                expires = Convert.ToDateTime(res.urlExpiration).Subtract(TimeSpan.FromSeconds(10)); // margin of 10 seconds
                            }
                            catch (Exception)
                            {
                                // An unparseable expiry string falls back to 50 seconds from now,
                                // again only for tracing.
                                expires = DateTime.Now.Add(TimeSpan.FromSeconds(50));
                            }

                            // Do chunk uploading
                            var resultsParallel = await Task.WhenAll(chunks.Select(async x =>
                                await DoUpload(x.Item1, res.urls[x.Item1], x.Item2, expires, ctx))).ConfigureAwait(false);
                            // The group is rebuilt from the failed parts only, so a retry resends
                            // just those parts with the bytes already in memory.
                            chunks.Clear();
                            foreach (var rParallel in resultsParallel)
                            {
                                // A null ETag marks a failed part, which is requeued with the
                                // buffer DoUpload returned.
                                if (rParallel.Item2 == null)
                                    chunks.Add(new Tuple<int, byte[]>(rParallel.Item1, rParallel.Item3!));
                                else
                                    eTags[rParallel.Item1] = rParallel.Item2;
                            }
                        }
                        while (chunks.Count > 0 && ++nRetries < 3);
                        // The do/while makes at most three attempts per group: the first try plus
                        // two retries. Parts that still fail abort the whole file before the
                        // completion call.
                        if (chunks.Count > 0)
                            throw new Exception($"Failed to upload {request.FileName}");
                    }

                    // The next part starts where this one ended; the stream has already advanced
                    // by the same amount.
                    position = endPosition;
                }

                // make the final call
                await Retrys.GetRetryPolicy().ExecuteAsync(async () =>
                {
                    // Runs after every part has an ETag, so the eTags array passed here has no
                    // gaps.
                    await OSSCompleteDirectS3UploadAsync(request.Scopes!, uploadKey!, bucketKey, objectKey, contentLength, eTags, ctx).ConfigureAwait(false);
                });

                // Reports the whole file as transferred in one step; no per-part progress is sent.
                progress?.Report(new UploadProgress(contentLength, new UploadProgressContext(1, contentLength, contentLength)));
            }
        }
#pragma warning disable CA1031
        finally
        {
            // Releases the first slot and every extra slot taken earlier, on success and on
            // exceptions alike.
            _uploadThrottle.Release(nSemaphors);
        }
#pragma warning restore CA1031

        return true;
    }

    /// <summary>
    /// Makes up to three full attempts, each with a newly polled signed URL. Download errors are
    /// traced and retried; a URL that is not ready after three polls throws at once. A successful
    /// attempt returns true; otherwise the method throws.
    /// </summary>
    public async Task<bool> DownloadFile(DownloadFileRequest request, CancellationToken ctx = default)
    {
        Check.IsNotNull(request, nameof(request));
        Check.IsNotNullOrWhitespace(request.FileName, nameof(request.FileName));

        var bucketKey = request.BucketKey!;
        var objectKey = request.ObjectKey!;

        VerifyBucketAndObjectKeys(ref bucketKey, ref objectKey);

        // Waiting can be cancelled through ctx; the slot is released in the outer finally once
        // acquired.
        await _downloadThrottle.WaitAsync(ctx).ConfigureAwait(false);
        try
        {
            // Each outer try fetches a new URL, so a URL that expired during a failed transfer is
            // not reused.
            for (int iTry = 0; iTry < 3; iTry++)
            {
                string? url = null;
                // Polls until status is complete, case-insensitively. The waits between polls are
                // 2000 ms after the first and 4000 ms after the second.
                for (int i = 0; i < 3; i++)
                {
                    var res = await Retrys.GetRetryPolicy().ExecuteAsync(async () =>
                    {
                        return await OSSCreateDirectS3DownloadUrlAsync(request.Scopes!, bucketKey, objectKey, ctx).ConfigureAwait(false);
                    });

                    if (String.Compare(res.status, "complete", true) == 0)
                    {
                        url = res.url;
                        break;
                    }
                    // This throw is outside the download try/catch, so an object that is still not
                    // ready ends the method at once instead of starting another outer try.
                    if (i == 2)
                        throw new Exception("OSS file isn't ready");

                    await Task.Delay((i + 1) * 2000).ConfigureAwait(false);
                }

                // Download the file
                DateTime expire = DateTime.Now + TimeSpan.FromSeconds(55);
                // The 55-second expiry and the start time are used only in trace output.
                DateTime start = DateTime.Now;
                try
                {
                    // Stream download directly to file (no buffering in memory)
                    using (var inputstream = await _httpClient.GetStreamAsync(url!))
                    {
                        // File.Create truncates an existing file, so a failed attempt can leave a
                        // partial file that the next attempt overwrites.
                        using var fileStream = File.Create(request.FileName);
                        await inputstream.CopyToAsync(fileStream);
                        System.Diagnostics.Trace.WriteLine(
                            $"Download file={Path.GetFileName(request.FileName)} - Expiration {expire.ToString()} - Start {start.ToString()} - End {DateTime.Now.ToString()} - Success");
                        // Returning inside the try still runs the finally, which clears url, and
                        // the outer finally, which releases the slot.
                        return true;
                    }
                }
#pragma warning disable CA1031 // Do not catch general exception types
                catch (Exception ex)
                {
                    // Download and write errors are traced and swallowed, so the loop moves on to
                    // the next try.
                    System.Diagnostics.Trace.WriteLine($"Download file={Path.GetFileName(request.FileName)} - Expiration {expire.ToString()} - Start {start.ToString()} - End {DateTime.Now.ToString()} - Exception:{ex.Message}");
                }
                finally
                {
                    url = null;
                }
#pragma warning restore CA1031 // Do not catch general exception types

            }
            // Reached only after three download attempts have failed with exceptions.
            throw new Exception($"Failed to download {Path.GetFileName(request.FileName)}");
        }
#pragma warning disable CA1031
        finally
        {
                // Released exactly once per call, matching the single WaitAsync above.
                _downloadThrottle.Release();
        }
#pragma warning restore CA1031

    }

    /// <summary>
    /// Copies within one bucket through the storage client. When both keys are URNs, the bucket
    /// from the target key overrides the one taken from the source.
    /// </summary>
    public async Task<bool> CopyFile(CopyFileRequest request, CancellationToken ctx = default)
    {
        Check.IsNotNull(request, nameof(request));
        Check.IsNotNullOrWhitespace(request.SourceObjectKey, nameof(request.SourceObjectKey));
        Check.IsNotNullOrWhitespace(request.TargetObjectKey, nameof(request.TargetObjectKey));

        var bucketKey = request.BucketKey;
        var objectSourceKey = request.SourceObjectKey;
        var objectTargetKey = request.TargetObjectKey;

        VerifyBucketAndObjectKeys(ref bucketKey, ref objectSourceKey);
        VerifyBucketAndObjectKeys(ref bucketKey, ref objectTargetKey);

        await _storageServiceClient.CopyObjectAsync(
            new Storage.Client.Entities.CopyObjectRequest
            {
                BucketKey = bucketKey,
                SourceObjectKey = objectSourceKey,
                DestinationObjectKey = objectTargetKey
            }, null, ctx).ConfigureAwait(false);

        // A failed copy surfaces as an exception from the storage client; the method itself has no
        // false result.
        return true;
    }


    /// <summary>
    /// GET hubs; the failure path goes through ExceptionMarshaller.
    /// </summary>
    public async Task<IEnumerable<A360HubResponse>> GetA360Hubs(CancellationToken ctx = default)
    {
        var result = await _restClient
            .BuildRequest(nameof(GetA360Hubs))
            .GET
            .AddPathFragment("hubs")
            .SendingNoBody
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsync<IEnumerable<A360HubResponse>>(ctx).ConfigureAwait(false);

        return result.Body;
    }

    /// <summary>
    /// GET hubs/{hubId}; the request label reuses GetA360Hubs.
    /// </summary>
    public async Task<A360HubResponse> GetA360Hub(string hubId, CancellationToken ctx = default)
    {
        var result = await _restClient
            .BuildRequest(nameof(GetA360Hubs))
            .GET
            .AddPathFragment("hubs")
            .AddPathFragment(hubId)
            .SendingNoBody
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsync<A360HubResponse>(ctx).ConfigureAwait(false);

        return result.Body;
    }

    /// <summary>
    /// GET hubs/{hubId}/projects, returned as the raw response text without deserialization.
    /// </summary>
    public async Task<string> GetA360HubProjects(string hubId, CancellationToken ctx = default)
    {
        Check.IsNotNullOrWhitespace(hubId, nameof(hubId));

        var result = await _restClient
            .BuildRequest(nameof(GetA360HubProjects))
            .GET
            .AddPathFragment("hubs")
            .AddPathFragment(hubId)
            .AddPathFragment("projects")
            .SendingNoBody
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsStringAsync(ctx).ConfigureAwait(false);

        return result.Body;
    }

    /// <summary>
    /// GET hubs/{hubId}/projects/{projectId}, deserialized into an A360ProjectResponse.
    /// </summary>
    public async Task<A360ProjectResponse> GetA360HubProject(string hubId, string projectId, CancellationToken ctx = default)
    {
        Check.IsNotNullOrWhitespace(hubId, nameof(hubId));
        Check.IsNotNullOrWhitespace(hubId, nameof(projectId));

        var result = await _restClient
            .BuildRequest(nameof(GetA360HubProject))
            .GET
            .AddPathFragment("hubs")
            .AddPathFragment(hubId)
            .AddPathFragment("projects")
            .AddPathFragment(projectId)
            .SendingNoBody
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsync<A360ProjectResponse>(ctx).ConfigureAwait(false);

        return result.Body;
    }

    /// <summary>
    /// Reads one project through the data-management client and maps it the same way as
    /// GetHubProjectResource.
    /// </summary>
    public async Task<A360ProjectResponse> GetHubProject(string hubId, string projectId, CancellationToken ctx = default)
    {

        var response = await _forgeDmClient.GetHubProject(
            new GetHubProjectRequest { HubId = hubId, ProjectId = projectId });
        var project = response.Project;
        string? scopesString = null;
        if (project.Scopes != null)
            scopesString = project.Scopes!.Aggregate((a, b) => a + ',' + b);

        // The cast to Bim360Project throws InvalidCastException for any other project type.
        var retVal = new A360ProjectResponse
        {
            A360ProjectId = project.Id,
            Name = project.Name,
            ProjectOwnerId = string.Empty,
            Scopes = scopesString,
            BimProjectType = ((Bim360Project)project).BimProjectType.ToString()
        };
        return retVal;
    }

    /// <summary>
    /// Returns a flag telling whether a "next" page link exists, together with the mapped projects
    /// for this page, fetched on behalf of userId.
    /// </summary>
    public async Task<Tuple<bool, IEnumerable<A360ProjectResponse>>> GetHubProjects(string hubId, string userId, int pageNumber, int pageLimit, CancellationToken ctx = default)
    {
        var response = await _forgeDmClient.GetHubProjects(
            new GetHubProjectsRequest { HubId = hubId, PageLimit = pageLimit, PageNumber = pageNumber, ImpersonatedUserId = userId });
        // Select is lazy, so the mapping and its Bim360Project cast run when the caller enumerates
        // the list.
        var list = response.Projects.Select(c => GetHubProjectResource(c, hubId));
        var links = new Dictionary<string, Link>(response.Document.Links);
        // Only the presence of a "next" link matters; its URL is discarded, and callers page by
        // incrementing pageNumber.
        return new Tuple<bool, IEnumerable<A360ProjectResponse>>(links.TryGetValue("next", out _), list);

    }

    #region Helpers

    /// <summary>
    /// Builds the response from one project; ProjectOwnerId is set to an empty string and the
    /// scopes are comma-joined.
    /// </summary>
    private A360ProjectResponse GetHubProjectResource(Project project, string hubId)
    {
        string? scopesString = null;
        if (project.Scopes != null)
            scopesString = project.Scopes!.Aggregate((a, b) => a + ',' + b);

        var retVal = new A360ProjectResponse
        {
            A360ProjectId = project.Id,
            Name = project.Name,
            ProjectOwnerId = string.Empty,
            Scopes = scopesString,
            BimProjectType = ((Bim360Project)project).BimProjectType.ToString()
        };
        return retVal;
    }

    /// <summary>
    /// Prefers the folder named "Project Files": if it exists, the result is that folder alone.
    /// Otherwise the result holds every Bim360Folder whose allowed types are exactly the file and
    /// folder item types. Deleted folders are excluded in the request.
    /// </summary>
    public async Task<List<ProjectFolderDetail>> GetHubProjectTopFolders(string hubId, string projectId, string userid)
    {
        var response = await _forgeDmClient.GetHubProjectTopFolders(
            new GetHubProjectTopFoldersRequest { HubId = hubId, ProjectId = projectId, ExcludeDeleted = true, ImpersonatedUserId = userid }).ConfigureAwait(false);

        // The name comparison is exact and case-sensitive.
        var folder = response.Folders.FirstOrDefault(p => p.Name == "Project Files");
        if (folder != null)
        {
            return
            [
                new ProjectFolderDetail
                {
                    FolderName = folder.Name,
                    FolderTitle = folder.DisplayName,
                    ParentFolderUrn = folder.ParentFolderUrn == null ? null : folder.ParentFolderUrn.ToString(),
                    FolderHidden = folder.Hidden,
                    FolderUrn = folder.Id
                }
            ];
        }

        // A folder qualifies only with exactly two allowed types, both of which must be the file
        // and folder types checked here; any extra type rules it out.
        var retVal = response.Folders.Where(p => p is Bim360Folder
              && ((Bim360Folder)p).AllowedTypes != null
              && ((Bim360Folder)p).AllowedTypes!.Count == 2
              && ((Bim360Folder)p).AllowedTypes!.Contains("items:autodesk.bim360:File")
              && ((Bim360Folder)p).AllowedTypes!.Contains("folders:autodesk.bim360:Folder"))
              .Select(folder => new ProjectFolderDetail
              {
                  FolderName = folder.Name,
                  FolderTitle = folder.DisplayName,
                  ParentFolderUrn = folder.ParentFolderUrn == null ? null : folder.ParentFolderUrn.ToString(),
                  FolderHidden = folder.Hidden,
                  FolderUrn = folder.Id
              }).ToList();
        return retVal;
    }

    /// <summary>
    /// Returns the URN only when the preferred "Project Files" folder was found; any other result,
    /// including several fallback folders, gives null.
    /// </summary>
    public async Task<string?> GetRootFolderUrn(string hubId, string projectId, string userid)
    {
        var roots = await GetHubProjectTopFolders(hubId, projectId, userid);
        if (roots.Count == 1 && roots[0].FolderName == "Project Files")
            return roots[0].FolderUrn;
        // No File folder
        return null;
    }

    #endregion


    /// <summary>
    /// GET region/{region}; the body is deserialized as a string.
    /// </summary>
    public async Task<string> GetMappedRegion(string region, CancellationToken ctx = default)
    {
        Check.IsNotNullOrWhitespace(region, nameof(region));

        var result = await _restClient
            .BuildRequest(nameof(GetMappedRegion))
            .GET
            .AddPathFragment("region")
            .AddPathFragment(region)
            .SendingNoBody
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsync<string>(ctx).ConfigureAwait(false);

        return result.Body;
    }

    /// <summary>
    /// GET hubs/{hubId}/hostprojects/{projectId}/projects, deserialized into a list. Only projectId
    /// is guarded here.
    /// </summary>
    public async Task<List<GetProjectInfoResponse>> GetProjectsFromHubHostProjectId(string hubId, string projectId, CancellationToken ctx = default)
    {
        Check.IsNotNullOrWhitespace(projectId, nameof(projectId));

        var result = await _restClient
            .BuildRequest(nameof(GetProjectsFromHubHostProjectId))
            .GET
            .AddPathFragment("hubs")
            .AddPathFragment(hubId)
            .AddPathFragment("hostprojects")
            .AddPathFragment(projectId)
            .AddPathFragment("projects")
            .SendingNoBody
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsync<List<GetProjectInfoResponse>>(ctx).ConfigureAwait(false);

        return result.Body;
    }

    /// <summary>
    /// The same route as GetProjectsFromHubHostProjectId plus a ByJob: true header; the response is
    /// returned as raw text rather than a typed list.
    /// </summary>
    public async Task<string> GetProjectsFromHubHostProjectIdByJob(string hubId, string projectId, CancellationToken ctx = default)
    {
        Check.IsNotNullOrWhitespace(projectId, nameof(projectId));

        var result = await _restClient
            .BuildRequest(nameof(GetProjectsFromHubHostProjectId))
            .GET
            .AddPathFragment("hubs")
            .AddPathFragment(hubId)
            .AddPathFragment("hostprojects")
            .AddPathFragment(projectId)
            .AddPathFragment("projects")
            .SendingNoBody
            .WithHeader("ByJob", "true")
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsStringAsync(ctx).ConfigureAwait(false);

        return result.Body;
    }

    /// <summary>
    /// Results are cached per (hostProjectId, folderUrn, userId). userId is part of the cache key
    /// only and is not sent in the request.
    /// </summary>
    public async Task<ProjectFolderDetail> GetProjectFolder(string hostProjectId, string folderUrn, string userId, CancellationToken ctx = default)
    {
        Check.IsNotNullOrWhitespace(hostProjectId, nameof(hostProjectId));
        Check.IsNotNullOrWhitespace(folderUrn, nameof(folderUrn));
        Check.IsNotNullOrWhitespace(userId, nameof(userId));

        // The delegate performs the GET on projects/host/{hostProjectId}/folder/{folderUrn} when
        // the cache needs a value.
        return await _folderCache.GetOrAddAsync(hostProjectId, folderUrn, userId, async () =>
        {
            var result = await _restClient
                .BuildRequest(nameof(FindFolder))
                .GET
                .AddPathFragment("projects")
                .AddPathFragment("host")
                .AddPathFragment(hostProjectId)
                .AddPathFragment("folder")
                .AddPathFragment(folderUrn)
                .SendingNoBody
                .WithExceptionOnFailure(ExceptionMarshaller)
                .GetResponseAsync<ProjectFolderDetail>(ctx).ConfigureAwait(false);

            return result.Body;
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// POSTs the whole request to projects/host/{HostProjectId} and returns the response body as
    /// text.
    /// </summary>
    public async Task<string> CreateProject(CreateProjectRequest request, CancellationToken ctx = default)
    {
        Check.IsNotNull(request, nameof(request));
        Check.IsNotNullOrWhitespace(request.HostProjectId, nameof(request.HostProjectId));
        Check.IsNotNullOrWhitespace(request.ProjectName, nameof(request.ProjectName));

        var result = await _restClient
            .BuildRequest(nameof(CreateProject))
            .POST
            .AddPathFragment("projects")
            .AddPathFragment("host")
            .AddPathFragment(request.HostProjectId)
            .SendingJsonBody(request)
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsStringAsync(ctx).ConfigureAwait(false);

        return result.Body;
    }

    /// <summary>
    /// The plant project id must start with "plant.", compared case-insensitively, so "Plant.x"
    /// passes. HubId is placed in the path without a guard of its own.
    /// </summary>
    public async Task<string?> GetProject(GetProjectDetailsRequest request, CancellationToken ctx = default)
    {
        Check.IsNotNull(request, nameof(request));
        Check.IsNotNullOrWhitespace(request.PlantProjectId, nameof(request.PlantProjectId));
        Check.IsTrue(request.PlantProjectId.StartsWith("plant.", StringComparison.OrdinalIgnoreCase), nameof(request.PlantProjectId));
        Check.IsNotNullOrWhitespace(request.HostProjectId, nameof(request.HostProjectId));

        var result = await _restClient
            .BuildRequest(nameof(GetProject))
            .GET
            .AddPathFragment("projects")
            .AddPathFragment(request.PlantProjectId)
            .AddPathFragment("hub")
            .AddPathFragment(request.HubId)
            .AddPathFragment("host")
            .AddPathFragment(request.HostProjectId)
            .SendingNoBody
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsStringAsync(ctx).ConfigureAwait(false);

        return result.Body;
    }

    /// <summary>
    /// An HTTP DELETE that also carries the request as a JSON body.
    /// </summary>
    public async Task<DeleteProjectResponse> DeleteProject(DeleteProjectRequest request, CancellationToken ctx = default)
    {
        Check.IsNotNull(request, nameof(request));
        Check.IsNotNullOrWhitespace(request.PlantProjectId, nameof(request.PlantProjectId));
        Check.IsNotNullOrWhitespace(request.HostProjectId, nameof(request.HostProjectId));
        Check.IsTrue(request.PlantProjectId.StartsWith("plant.", StringComparison.OrdinalIgnoreCase), nameof(request.PlantProjectId));

        var result = await _restClient
            .BuildRequest(nameof(DeleteProject))
            .DELETE
            .AddPathFragment("projects")
            .AddPathFragment(request.PlantProjectId)
            .AddPathFragment("host")
            .AddPathFragment(request.HostProjectId)
            .SendingJsonBody(request)
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsync<DeleteProjectResponse>(ctx).ConfigureAwait(false);

        return result.Body;
    }


    /// <summary>
    /// Starts every delete at once and lets a per-call semaphore of 20 limit how many run together;
    /// the method returns true once all have finished.
    /// </summary>
    public async Task<bool> DeleteFiles(ICollection<DeleteFileRequest> requests, CancellationToken ctx = default)
    {
        Check.IsNotNull(requests, nameof(requests));
        Check.IsPositive(requests.Count, nameof(requests));

        // A new semaphore per call, so separate DeleteFiles calls do not limit each other.
        var throttle = new SemaphoreSlim(20);
        var tasks = new List<Task>();
        foreach (var item in requests)
        {
            // Guards run inside the loop, so an invalid item stops the loop after the deletes for
            // earlier items have already started.
            Check.IsNotNullOrWhitespace(item.BucketKey, nameof(item.BucketKey));
            Check.IsNotNullOrWhitespace(item.ObjectKey, nameof(item.ObjectKey));
            var bucketKey = item.BucketKey;
            var objectKey = item.ObjectKey;
            VerifyBucketAndObjectKeys(ref bucketKey, ref objectKey);

            var req = new DeleteObjectRequest { BucketKey = bucketKey, ObjectKey = objectKey };
            tasks.Add(DoDelete(req, throttle, ctx));
        }        
        // The first delete failure is rethrown here after all deletes have settled.
        await Task.WhenAll(tasks).ConfigureAwait(false);
        return true;
    }

    /// <summary>
    /// Holds one slot of the shared throttle while the storage delete runs.
    /// </summary>
    private async Task<bool> DoDelete(DeleteObjectRequest request, SemaphoreSlim throttle, CancellationToken ctx)
    {
        await throttle.WaitAsync(ctx).ConfigureAwait(false);
        try
        {
            await _storageServiceClient.DeleteObjectAsync(request, null, ctx).ConfigureAwait(false);
        }
        finally
        {
            // Released in finally so that a failed delete does not permanently reduce the
            // concurrency available to the others.
            throttle.Release();
        }
        return true;
    }

    /// <summary>
    /// PATCHes projects/{id}/host/{hostId} with the request body and any extra headers the caller
    /// supplies; with no headers, an empty set is sent.
    /// </summary>
    public async Task<string?> NotifyProjectContentsAvailable(NotifyProjectContentsAvailableRequest request, Dictionary<string, string>? headers = null, CancellationToken ctx = default)
    {
        Check.IsNotNull(request, nameof(request));
        Check.IsNotNullOrWhitespace(request.PlantProjectId, nameof(request.PlantProjectId));
        Check.IsTrue(request.PlantProjectId.StartsWith("plant.", StringComparison.OrdinalIgnoreCase), nameof(request.PlantProjectId));
        Check.IsNotNullOrWhitespace(request.HostProjectId, nameof(request.HostProjectId));
        Check.IsPositive(request.FileUrns.Count, nameof(request.FileUrns.Count));
        // Copies FileUrns to a list only to run the per-URN guard on each entry.
        request.FileUrns.ToList().ForEach(x => Check.IsNotNullOrWhitespace(x, nameof(x)));

        var result = await _restClient
            .BuildRequest(nameof(NotifyProjectContentsAvailable))
            .PATCH
            .AddPathFragment("projects")
            .AddPathFragment(request.PlantProjectId)
            .AddPathFragment("host")
            .AddPathFragment(request.HostProjectId)
            .SendingJsonBody(request)
            .WithHeaders(headers?? new Dictionary<string, string>())
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsStringAsync(ctx).ConfigureAwait(false);
        return result.Body;
    }

    /// <summary>
    /// PATCH to the checkin subroute. Every file entry must be non-null and have a FileUrn before
    /// the request is sent.
    /// </summary>
    public async Task<string?> CheckInProjectItems(CheckInProjectItemsRequest request, Dictionary<string, string>? headers = null, CancellationToken ctx = default)
    {
        Check.IsNotNull(request, nameof(request));
        Check.IsNotNullOrWhitespace(request.PlantProjectId, nameof(request.PlantProjectId));
        Check.IsTrue(request.PlantProjectId.StartsWith("plant.", StringComparison.OrdinalIgnoreCase), nameof(request.PlantProjectId));
        Check.IsNotNullOrWhitespace(request.HostProjectId, nameof(request.HostProjectId));
        Check.IsPositive(request.Files.Count, nameof(request.Files));
        request.Files.ForEach(x => Check.IsNotNull(x, nameof(x)));
        request.Files.ForEach(x => Check.IsNotNullOrWhitespace(x.FileUrn, nameof(x.FileUrn)));

        var result = await _restClient
            .BuildRequest(nameof(CheckInProjectItems))
            .PATCH
            .AddPathFragment("projects")
            .AddPathFragment(request.PlantProjectId)
            .AddPathFragment("host")
            .AddPathFragment(request.HostProjectId)
            .AddPathFragment("checkin")
            .SendingJsonBody(request)
            .WithHeaders(headers?? new Dictionary<string, string>())
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsStringAsync(ctx).ConfigureAwait(false);
        return result.Body;
    }

    /// <summary>
    /// PUT to the folders subroute. Every folder needs a parent folder URN and a name.
    /// </summary>
    public async Task<AddNewFoldersResponse> AddNewFolders(AddNewFoldersRequest request, CancellationToken ctx = default)
    {
        Check.IsNotNull(request, nameof(request));
        Check.IsNotNullOrWhitespace(request.PlantProjectId, nameof(request.PlantProjectId));
        Check.IsTrue(request.PlantProjectId.StartsWith("plant.", StringComparison.OrdinalIgnoreCase), nameof(request.PlantProjectId));
        Check.IsNotNullOrWhitespace(request.HostProjectId, nameof(request.HostProjectId));
        Check.IsPositive(request.Folders.Count, nameof(request.Folders.Count));
        request.Folders.ForEach(x => Check.IsNotNull(x, nameof(x)));
        request.Folders.ForEach(x => Check.IsNotNullOrWhitespace(x.ParentFolderUrn, nameof(x.ParentFolderUrn)));
        request.Folders.ForEach(x => Check.IsNotNullOrWhitespace(x.FolderName, nameof(x.FolderName)));


        var result = await _restClient
            .BuildRequest(nameof(AddNewFolders))
            .PUT
            .AddPathFragment("projects")
            .AddPathFragment(request.PlantProjectId)
            .AddPathFragment("host")
            .AddPathFragment(request.HostProjectId)
            .AddPathFragment("folders")
            .SendingJsonBody(request)
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsync<AddNewFoldersResponse>(ctx).ConfigureAwait(false);
        return result.Body;

    }

    /// <summary>
    /// PUT to the files subroute. A FileSize of zero is accepted; the name guard passes the file
    /// name itself as the label.
    /// </summary>
    public async Task<string> AddNewFiles(AddNewFilesRequest request, Dictionary<string, string>? headers = null, CancellationToken ctx = default)
    {
        Check.IsNotNull(request, nameof(request));
        Check.IsNotNullOrWhitespace(request.PlantProjectId, nameof(request.PlantProjectId));
        Check.IsTrue(request.PlantProjectId.StartsWith("plant.", StringComparison.OrdinalIgnoreCase), nameof(request.PlantProjectId));
        Check.IsNotNullOrWhitespace(request.HostProjectId, nameof(request.HostProjectId));
        Check.IsPositive(request.Files.Count, nameof(request.Files.Count));
        request.Files.ForEach(x => Check.IsNotNull(x, nameof(x)));
        request.Files.ForEach(x => Check.IsNotNullOrWhitespace(x.FileName, x.FileName));
        request.Files.ForEach(x => Check.IsPositiveOrZero(x.FileSize, nameof(x.FileSize)));
        request.Files.ForEach(x => Check.IsNotNullOrWhitespace(x.ParentFolderUrn, nameof(x.ParentFolderUrn)));


        var result = await _restClient
            .BuildRequest(nameof(AddNewFiles))
            .PUT
            .AddPathFragment("projects")
            .AddPathFragment(request.PlantProjectId)
            .AddPathFragment("host")
            .AddPathFragment(request.HostProjectId)
            .AddPathFragment("files")
            .SendingJsonBody(request)
            .WithHeaders(headers ?? new Dictionary<string, string>())
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsStringAsync(ctx).ConfigureAwait(false);
        return result.Body;
    }


    /// <summary>
    /// DELETE with a JSON body on the files subroute, returning a typed response.
    /// </summary>
    public async Task<DeleteFileReferencesResponse> DeleteFileReferences(DeleteFileReferencesRequest request, Dictionary<string, string>? headers = null, CancellationToken ctx = default)
    {
        Check.IsNotNull(request, nameof(request));
        Check.IsNotNullOrWhitespace(request.PlantProjectId, nameof(request.PlantProjectId));
        Check.IsTrue(request.PlantProjectId.StartsWith("plant.", StringComparison.OrdinalIgnoreCase), nameof(request.PlantProjectId));
        Check.IsNotNullOrWhitespace(request.HostProjectId, nameof(request.HostProjectId));
        Check.IsPositive(request.FileUrns.Count, nameof(request.FileUrns));
        request.FileUrns.ToList().ForEach(x => Check.IsNotNullOrWhitespace(x, nameof(x)));


        var result = await _restClient
            .BuildRequest(nameof(DeleteFileReferences))
            .DELETE
            .AddPathFragment("projects")
            .AddPathFragment(request.PlantProjectId)
            .AddPathFragment("host")
            .AddPathFragment(request.HostProjectId)
            .AddPathFragment("files")
            .SendingJsonBody(request)
            .WithHeaders(headers ?? new Dictionary<string, string>())
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsync<DeleteFileReferencesResponse>(ctx).ConfigureAwait(false);
        return result.Body;
    }

    /// <summary>
    /// The same route as DeleteFileReferences plus ByJob: true, returning the raw response text.
    /// </summary>
    public async Task<string?> DeleteFileReferencesByJob(DeleteFileReferencesRequest request, Dictionary<string, string>? headers = null, CancellationToken ctx = default)
    {
        Check.IsNotNull(request, nameof(request));
        Check.IsNotNullOrWhitespace(request.PlantProjectId, nameof(request.PlantProjectId));
        Check.IsTrue(request.PlantProjectId.StartsWith("plant.", StringComparison.OrdinalIgnoreCase), nameof(request.PlantProjectId));
        Check.IsNotNullOrWhitespace(request.HostProjectId, nameof(request.HostProjectId));
        Check.IsPositive(request.FileUrns.Count, nameof(request.FileUrns));
        request.FileUrns.ToList().ForEach(x => Check.IsNotNullOrWhitespace(x, nameof(x)));

        // When the caller passes a dictionary, the header is added to that same dictionary rather
        // than to a copy.
        var h = headers ?? new Dictionary<string, string>();
        h.Add("ByJob", "true");

        var result = await _restClient
            .BuildRequest(nameof(DeleteFileReferences))
            .DELETE
            .AddPathFragment("projects")
            .AddPathFragment(request.PlantProjectId)
            .AddPathFragment("host")
            .AddPathFragment(request.HostProjectId)
            .AddPathFragment("files")
            .SendingJsonBody(request)
            .WithHeaders(h)
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsStringAsync(ctx).ConfigureAwait(false);
        return result.Body;
    }

    /// <summary>
    /// POST to renameFile; both the new name and the new title must be present.
    /// </summary>
    public async Task<EditFileResponse> RenameFile(RenameFileRequest request, CancellationToken ctx = default)
    {
        Check.IsNotNull(request, nameof(request));
        Check.IsNotNullOrWhitespace(request.PlantProjectId, nameof(request.PlantProjectId));
        Check.IsTrue(request.PlantProjectId.StartsWith("plant.", StringComparison.OrdinalIgnoreCase), nameof(request.PlantProjectId));
        Check.IsNotNullOrWhitespace(request.HostProjectId, nameof(request.HostProjectId));
        Check.IsNotNullOrWhitespace(request.FileUrn, nameof(request.FileUrn));
        Check.IsNotNullOrWhitespace(request.NewName, nameof(request.NewName));
        Check.IsNotNullOrWhitespace(request.NewTitle, nameof(request.NewTitle));

        var result = await _restClient
            .BuildRequest(nameof(RenameFile))
            .POST
            .AddPathFragment("projects")
            .AddPathFragment(request.PlantProjectId)
            .AddPathFragment("host")
            .AddPathFragment(request.HostProjectId)
            .AddPathFragment("renameFile")
            .SendingJsonBody(request)
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsync<EditFileResponse>(ctx).ConfigureAwait(false);
        return result.Body;
    }

    /// <summary>
    /// POST to moveFile with the target folder URN in the body.
    /// </summary>
    public async Task<EditFileResponse> MoveFile(MoveFileRequest request, CancellationToken ctx = default)
    {
        Check.IsNotNull(request, nameof(request));
        Check.IsNotNullOrWhitespace(request.PlantProjectId, nameof(request.PlantProjectId));
        Check.IsTrue(request.PlantProjectId.StartsWith("plant.", StringComparison.OrdinalIgnoreCase),nameof(request.PlantProjectId));
        Check.IsNotNullOrWhitespace(request.HostProjectId, nameof(request.HostProjectId));
        Check.IsNotNullOrWhitespace(request.FileUrn, nameof(request.FileUrn));
        Check.IsNotNullOrWhitespace(request.TargetFolderUrn, nameof(request.TargetFolderUrn));

        var result = await _restClient
            .BuildRequest(nameof(MoveFile))
            .POST
            .AddPathFragment("projects")
            .AddPathFragment(request.PlantProjectId)
            .AddPathFragment("host")
            .AddPathFragment(request.HostProjectId)
            .AddPathFragment("moveFile")
            .SendingJsonBody(request)
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsync<EditFileResponse>(ctx).ConfigureAwait(false);
        return result.Body;
    }

    /// <summary>
    /// POST to renameFolder; both the new name and the new title must be present.
    /// </summary>
    public async Task<EditFolderResponse> RenameFolder(RenameFolderRequest request, CancellationToken ctx = default)
    {
        Check.IsNotNull(request, nameof(request));
        Check.IsNotNullOrWhitespace(request.PlantProjectId, nameof(request.PlantProjectId));
        Check.IsTrue(request.PlantProjectId.StartsWith("plant.", StringComparison.OrdinalIgnoreCase), nameof(request.PlantProjectId));
        Check.IsNotNullOrWhitespace(request.HostProjectId, nameof(request.HostProjectId));
        Check.IsNotNullOrWhitespace(request.FolderUrn, nameof(request.FolderUrn));
        Check.IsNotNullOrWhitespace(request.NewName, nameof(request.NewName));
        Check.IsNotNullOrWhitespace(request.NewTitle, nameof(request.NewTitle));

        var result = await _restClient
            .BuildRequest(nameof(RenameFolder))
            .POST
            .AddPathFragment("projects")
            .AddPathFragment(request.PlantProjectId)
            .AddPathFragment("host")
            .AddPathFragment(request.HostProjectId)
            .AddPathFragment("renameFolder")
            .SendingJsonBody(request)
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsync<EditFolderResponse>(ctx).ConfigureAwait(false);
        return result.Body;
    }

    /// <summary>
    /// POST to moveFolder with the target folder URN in the body.
    /// </summary>
    public async Task<EditFolderResponse> MoveFolder(MoveFolderRequest request, CancellationToken ctx = default)
    {
        Check.IsNotNull(request, nameof(request));
        Check.IsNotNullOrWhitespace(request.PlantProjectId, nameof(request.PlantProjectId));
        Check.IsTrue(request.PlantProjectId.StartsWith("plant.", StringComparison.OrdinalIgnoreCase), nameof(request.PlantProjectId));
        Check.IsNotNullOrWhitespace(request.HostProjectId, nameof(request.HostProjectId));
        Check.IsNotNullOrWhitespace(request.FolderUrn, nameof(request.FolderUrn));
        Check.IsNotNullOrWhitespace(request.TargetFolderUrn, nameof(request.TargetFolderUrn));


        var result = await _restClient
            .BuildRequest(nameof(MoveFolder))
            .POST
            .AddPathFragment("projects")
            .AddPathFragment(request.PlantProjectId)
            .AddPathFragment("host")
            .AddPathFragment(request.HostProjectId)
            .AddPathFragment("moveFolder")
            .SendingJsonBody(request)
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsync<EditFolderResponse>(ctx).ConfigureAwait(false);
        return result.Body;
    }

    /// <summary>
    /// DELETE with a JSON body on the folders subroute; at least one folder URN is required.
    /// </summary>
    public async Task<DeleteFoldersResponse> DeleteFolders(DeleteFoldersRequest request, CancellationToken ctx = default)
    {
        Check.IsNotNull(request, nameof(request));
        Check.IsNotNullOrWhitespace(request.PlantProjectId, nameof(request.PlantProjectId));
        Check.IsTrue(request.PlantProjectId.StartsWith("plant.", StringComparison.OrdinalIgnoreCase), nameof(request.PlantProjectId));
        Check.IsNotNullOrWhitespace(request.HostProjectId, nameof(request.HostProjectId));
        Check.IsTrue(request.FolderUrns.Count > 0, nameof(request.FolderUrns));

        var result = await _restClient
            .BuildRequest(nameof(DeleteFolders))
            .DELETE
            .AddPathFragment("projects")
            .AddPathFragment(request.PlantProjectId)
            .AddPathFragment("host")
            .AddPathFragment(request.HostProjectId)
            .AddPathFragment("folders")
            .SendingJsonBody(request)
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsync<DeleteFoldersResponse>(ctx).ConfigureAwait(false);
        return result.Body;
    }

    /// <summary>
    /// The same as DeleteFolders plus ByJob: true, returning the raw response text.
    /// </summary>
    public async Task<string> DeleteFoldersByJob(DeleteFoldersRequest request, CancellationToken ctx = default)
    {
        Check.IsNotNull(request, nameof(request));
        Check.IsNotNullOrWhitespace(request.PlantProjectId, nameof(request.PlantProjectId));
        Check.IsTrue(request.PlantProjectId.StartsWith("plant.", StringComparison.OrdinalIgnoreCase), nameof(request.PlantProjectId));
        Check.IsNotNullOrWhitespace(request.HostProjectId, nameof(request.HostProjectId));
        Check.IsTrue(request.FolderUrns.Count > 0, nameof(request.FolderUrns));

        var result = await _restClient
            .BuildRequest(nameof(DeleteFolders))
            .DELETE
            .AddPathFragment("projects")
            .AddPathFragment(request.PlantProjectId)
            .AddPathFragment("host")
            .AddPathFragment(request.HostProjectId)
            .AddPathFragment("folders")
            .SendingJsonBody(request)
            .WithHeader("ByJob", "true")
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsStringAsync(ctx).ConfigureAwait(false);
        return result.Body;
    }

    /// <summary>
    /// Looks up a child folder by name under a parent folder; every path segment must be non-blank.
    /// </summary>
    public async Task<ProjectFolderDetail> FindFolder(string plantProjectId, string hostProjectId, string parentFolderUrn, string folderName, CancellationToken ctx = default)
    {
        Check.IsNotNullOrWhitespace(plantProjectId, nameof(plantProjectId));
        Check.IsNotNullOrWhitespace(hostProjectId, nameof(hostProjectId));
        Check.IsNotNullOrWhitespace(parentFolderUrn, nameof(parentFolderUrn));
        Check.IsNotNullOrWhitespace(folderName, nameof(folderName));

        var result = await _restClient
            .BuildRequest(nameof(FindFolder))
            .GET
            .AddPathFragment("projects")
            .AddPathFragment(plantProjectId)
            .AddPathFragment("host")
            .AddPathFragment(hostProjectId)
            .AddPathFragment("parentFolder")
            .AddPathFragment(parentFolderUrn)
            .AddPathFragment("folderName")
            .AddPathFragment(folderName)
            .SendingNoBody
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsync<ProjectFolderDetail>(ctx).ConfigureAwait(false);
        return result.Body;
    }

    /// <summary>
    /// GET projects/{id}/host/{hostId}/folder/{folderUrn}, returning the folder's tree detail.
    /// </summary>
    public async Task<ProjectTreeDetail> GetFolderContent(string plantProjectId, string hostProjectId, string folderUrn, CancellationToken ctx = default)
    {
        Check.IsNotNullOrWhitespace(plantProjectId, nameof(plantProjectId));
        Check.IsNotNullOrWhitespace(hostProjectId, nameof(hostProjectId));
        Check.IsNotNullOrWhitespace(folderUrn, nameof(folderUrn));

        var result = await _restClient
            .BuildRequest(nameof(GetFolderContent))
            .GET
            .AddPathFragment("projects")
            .AddPathFragment(plantProjectId)
            .AddPathFragment("host")
            .AddPathFragment(hostProjectId)
            .AddPathFragment("folder")
            .AddPathFragment(folderUrn)
            .SendingNoBody
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsync<ProjectTreeDetail>(ctx).ConfigureAwait(false);
        return result.Body;
    }

    /// <summary>
    /// Looks up a file by name within a folder; optional headers are passed through, and none means
    /// an empty set.
    /// </summary>
    public async Task<ProjectFileDetail> FindFile(string plantProjectId, string hostProjectId, string folderUrn, string fileName, Dictionary<string, string>? headers = null, CancellationToken ctx = default)
    {
        Check.IsNotNullOrWhitespace(plantProjectId, nameof(plantProjectId));
        Check.IsNotNullOrWhitespace(hostProjectId, nameof(hostProjectId));
        Check.IsNotNullOrWhitespace(folderUrn, nameof(folderUrn));
        Check.IsNotNullOrWhitespace(fileName, nameof(fileName));

        var result = await _restClient
            .BuildRequest(nameof(FindFile))
            .GET
            .AddPathFragment("projects")
            .AddPathFragment(plantProjectId)
            .AddPathFragment("host")
            .AddPathFragment(hostProjectId)
            .AddPathFragment("folder")
            .AddPathFragment(folderUrn)
            .AddPathFragment("file")
            .AddPathFragment(fileName)
            .SendingNoBody
            .WithHeaders(headers ?? new Dictionary<string, string>())
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsync<ProjectFileDetail>(ctx).ConfigureAwait(false);
        return result.Body;
    }

    /// <summary>
    /// POSTs the folder URNs and the required permissions; both lists must be non-empty.
    /// </summary>
    public async Task<CheckPermissionsResponse> CheckPermissions(CheckPermissionsRequest request, CancellationToken ctx = default)
    {
        Check.IsNotNull(request, nameof(request));
        Check.IsNotNullOrWhitespace(request.HostProjectId, nameof(request.HostProjectId));
        Check.IsPositive(request.FolderUrns.Count, nameof(request.FolderUrns));
        Check.IsPositive(request.RequiredPermissions.Count, nameof(request.RequiredPermissions));

        var result = await _restClient
            .BuildRequest(nameof(CheckPermissions))
            .POST
            .AddPathFragment("projects")
            .AddPathFragment("host")
            .AddPathFragment(request.HostProjectId)
            .AddPathFragment("permissions")
            .SendingJsonBody(request)
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsync<CheckPermissionsResponse>(ctx).ConfigureAwait(false);
        return result.Body;
    }

    /// <summary>
    /// GET product/{productName}/version/{version}; neither argument is guarded before being placed
    /// in the path.
    /// </summary>
    public async Task<CheckProductVersionResponse> CheckProductVersion(string productName, string version, CancellationToken ctx = default)
    {
        var result = await _restClient
            .BuildRequest(nameof(CheckProductVersion))
            .GET
            .AddPathFragment("product")
            .AddPathFragment(productName)
            .AddPathFragment("version")
            .AddPathFragment(version)
            .SendingNoBody
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsync<CheckProductVersionResponse>(ctx).ConfigureAwait(false);
        return result.Body;
    }


    /// <summary>
    /// PATCH projects/{id}/host/{hostId}/lockFile/{fileUrn} with no body.
    /// </summary>
    public async Task<EditFileResponse> LockFile(string plantProjectId, string hostProjectId, string fileUrn, CancellationToken ctx = default)
    {
        Check.IsNotNullOrWhitespace(plantProjectId, nameof(plantProjectId));
        Check.IsNotNullOrWhitespace(hostProjectId, nameof(hostProjectId));
        Check.IsNotNullOrWhitespace(fileUrn, nameof(fileUrn));


        var result = await _restClient
            .BuildRequest(nameof(LockFile))
            .PATCH
            .AddPathFragment("projects")
            .AddPathFragment(plantProjectId)
            .AddPathFragment("host")
            .AddPathFragment(hostProjectId)
            .AddPathFragment("lockFile")
            .AddPathFragment(fileUrn)
            .SendingNoBody
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsync<EditFileResponse>(ctx).ConfigureAwait(false);
        return result.Body;
    }

    /// <summary>
    /// PATCH to unlockFile, the same route shape as LockFile.
    /// </summary>
    public async Task<EditFileResponse> UnlockFile(string plantProjectId, string hostProjectId, string fileUrn, CancellationToken ctx = default)
    {
        Check.IsNotNullOrWhitespace(plantProjectId, nameof(plantProjectId));
        Check.IsNotNullOrWhitespace(hostProjectId, nameof(hostProjectId));
        Check.IsNotNullOrWhitespace(fileUrn, nameof(fileUrn));


        var result = await _restClient
            .BuildRequest(nameof(UnlockFile))
            .PATCH
            .AddPathFragment("projects")
            .AddPathFragment(plantProjectId)
            .AddPathFragment("host")
            .AddPathFragment(hostProjectId)
            .AddPathFragment("unlockFile")
            .AddPathFragment(fileUrn)
            .SendingNoBody
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsync<EditFileResponse>(ctx).ConfigureAwait(false);
        return result.Body;
    }

    /// <summary>
    /// GET to getFile/{fileUrn}; the request label reuses FindFile.
    /// </summary>
    public async Task<ProjectFileDetail> GetFile(string plantProjectId, string hostProjectId, string fileUrn, CancellationToken ctx = default)
    {
        Check.IsNotNullOrWhitespace(plantProjectId, nameof(plantProjectId));
        Check.IsNotNullOrWhitespace(hostProjectId, nameof(hostProjectId));
        Check.IsNotNullOrWhitespace(fileUrn, nameof(fileUrn));

        var result = await _restClient
            .BuildRequest(nameof(FindFile))
            .GET
            .AddPathFragment("projects")
            .AddPathFragment(plantProjectId)
            .AddPathFragment("host")
            .AddPathFragment(hostProjectId)
            .AddPathFragment("getFile")
            .AddPathFragment(fileUrn)
            .SendingNoBody
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsync<ProjectFileDetail>(ctx).ConfigureAwait(false);
        return result.Body;
    }

    /// <summary>
    /// GET derivatives/thumbnail/{fileurn} with optional width and height query items, returned as
    /// a stream.
    /// </summary>
    public async Task<Stream> GetThumbnail(string fileurn, int? width, int? height, CancellationToken ctx = default)
    {
        Check.IsNotNullOrWhitespace(fileurn, nameof(fileurn));

        var result = await _restClient
            .BuildRequest(nameof(GetThumbnail))
            .GET
            .AddPathFragment("derivatives")
            .AddPathFragment("thumbnail")
            .AddPathFragment(fileurn)
            .QueryItem("width", width)
            .QueryItem("height", height)
            .SendingNoBody
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsStreamAsync(ctx).ConfigureAwait(false);

        return result.Body;

    }


    /// <summary>
    /// GET pubnub/channel/{channelName}, returning the response body as text.
    /// </summary>
    public async Task<string> CreateOrGetPubnubChannel(string channelName, CancellationToken ctx = default)
    {
        Check.IsNotNullOrWhitespace(channelName, nameof(channelName));

        var result = await _restClient
            .BuildRequest(nameof(CreateOrGetPubnubChannel))
            .GET
            .AddPathFragment("pubnub")
            .AddPathFragment("channel")
            .AddPathFragment(channelName)
            .SendingNoBody
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsStringAsync(ctx).ConfigureAwait(false);

        return result.Body;
    }

    /// <summary>
    /// GET pubnub/channel/key, deserialized into a pair of strings; ctx is not passed on to this
    /// request.
    /// </summary>
    public async Task<Tuple<string, string>> GetPubnubSecretsKey(CancellationToken ctx = default)
    {
        var result = await _restClient
            .BuildRequest(nameof(GetPubnubSecretsKey))
            .GET
            .AddPathFragment("pubnub")
            .AddPathFragment("channel")
            .AddPathFragment("key")
            .SendingNoBody
            .WithExceptionOnFailure(ExceptionMarshaller)
            .GetResponseAsync<Tuple<string, string>>().ConfigureAwait(false);

        return result.Body;
    }
}

/*
 * Wraps calls to the object storage service and a few other REST endpoints: signed resources,
 * plain signed-URL upload and download, storage-client download, a callback POST, paged account
 * listing, and single-part direct S3 upload and download with retries. Two fluent clients split
 * the work: m_client serves the callback and account calls, whose absolute URLs are trimmed
 * against its host, and m_directS3Client serves the buckets/... routes. Each call opens a
 * UnifiedLoggingLogger scope and records any failure as its Error. HTTP failures from the fluent
 * clients become FluentRestException through ExceptionMarshaller. Direct upload runs in a fixed
 * order: request a URL, PUT the stream, record size and ETag, then POST completion; its serialized
 * result can later be fed to the string overload of OSSCreateDirectS3DownloadUrlAsync.
 */
using Autodesk.Http;
using Autodesk.Http.Fluent;
using Autodesk.Http.Fluent.Implementation;
using Autodesk.Plant.UnifiedLogging;
using Autodesk.Plant.UnifiedLogging.Entities;
using Autodesk.Storage.Client;
using Autodesk.Storage.Client.Entities;
using Autodesk.UnifiedLogging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.IO;

namespace Autodesk.Plant.MiscClient
{
    /// <summary>
    /// Holds only the injected clients and span context; no URLs or keys are kept between method
    /// calls.
    /// </summary>
    public class PlantMiscClient : IPlantMiscClient
    {
        private readonly IStorageClient m_storageClient;
        /// <summary>
        /// m_client also supplies the host that GetRelativeUrl strips; every buckets/... route goes
        /// through m_directS3Client.
        /// </summary>
        private readonly IFluentRestClient m_client, m_directS3Client;
        /// <summary>
        /// May be null, in which case GetOSSServiceLog hands every logger a null service log.
        /// </summary>
        private readonly ISpanContext _spanContext;

        public PlantMiscClient(IFluentRestClient client, IStorageClient storageClient, IFluentRestClient directS3Client, ISpanContext spanContext)
        {
            m_storageClient = storageClient;
            m_client = client;
            m_directS3Client = directS3Client;
            _spanContext = spanContext;
        }

        /// <summary>
        /// Creates a dependency log entry named after the calling operation only when a span
        /// context exists.
        /// </summary>
        private OSSServiceLog GetOSSServiceLog(string methodName)
        {
            if (_spanContext != null)
            {
                return DependentServiceLogFactory.Create<OSSServiceLog>(methodName);
            }

            return null;
        }

        /// <summary>
        /// Create Signed Resources
        /// </summary>
        /// <param name="request"></param>
        /// <returns>CreateSignedResourcesDetails</returns>
        public Task<JsonResponse<CreateSignedResourcesDetails>> CreateSignedResourcesAsync(CreateSignedResourcesRequest request, IDictionary<string, object> properties = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var ulLogger = new UnifiedLoggingLogger(_spanContext, GetOSSServiceLog("CreateSignedResource")))
            {
                // Asks for a read-write signed URL served through the CDN, with bucket and object
                // keys inserted as given.
                var relativeUrl = $"buckets/{request.BucketKey}/objects/{request.ObjectKey}/signed?access=readwrite&useCdn=true";
                // Expiration minutes and the single-use flag travel in the JSON body, not the
                // query string.
                OSSSignedExpiration signBody = new OSSSignedExpiration { minutesExpiration = request.MinutesExpiration, singleUse = request.SingleUse };
                return m_directS3Client.BuildRequest("CreateSignedResource")
                    .POST
                    .AddRelativeUrl(relativeUrl)
                    .SendingJsonBody(signBody)
                    .WithExceptionOnFailure(async response =>
                    {
                        // Turns a non-2xx response into a FluentRestException carrying the body
                        // text, records it on the logger and hands it back to the fluent client.
                        var error = await ExceptionMarshaller(response);
                        ulLogger.Error = error;
                        return error;
                    })
                    .GetResponseAsync<CreateSignedResourcesDetails>(cancellationToken);
            }
        }

        /// <summary>
        /// Upload content to S3 wih signedurl
        /// </summary>
        /// <param name="signedUrl">signed s3 url</param>
        /// <param name="filepath">filepath(include filename) of file</param>
        /// <returns></returns>
        public async Task<UploadSignedResourceResponse> UploadSignedResourcesAsync(string signedUrl, string filepath, CancellationToken cancellationToken = default(CancellationToken))
        {
            // An empty URL and a missing file both raise ArgumentNullException with the same
            // message.
            if (string.IsNullOrEmpty(signedUrl) || !File.Exists(filepath))
            {
                throw new ArgumentNullException("singed url is empty/null");
            }

            // The length is read before opening so ContentLength can be set ahead of writing the
            // body.
            var fileInfo = new FileInfo(filepath);
            long fileSize = fileInfo.Length;
            using (var input = File.OpenRead(filepath))
            {
                using (var ulLogger = new UnifiedLoggingLogger(_spanContext, GetOSSServiceLog("UploadSignedResources")))
                {
                    // A raw PUT to the signed URL with no headers beyond content type and length.
                    var request = WebRequest.Create(signedUrl) as HttpWebRequest;
                    request.Method = "PUT";
                    request.ContentType = "application/octet-stream";
                    request.ContentLength = fileSize;
                    using (var requestStream = request.GetRequestStream())
                    {
                        // The whole file is copied synchronously into the request before the
                        // response is awaited.
                        input.CopyTo(requestStream);
                    }

                    // HttpWebRequest raises WebException for error statuses, so those failures
                    // leave through this await rather than through the status check below.
                    var response = await request.GetResponseAsync() as HttpWebResponse;
                    if (IsSuccessStatusCode(response.StatusCode))
                    {
                        using (Stream responseStream = response.GetResponseStream())
                        {
                            // A 2xx body is read fully as UTF-8 and parsed as JSON into the
                            // response type.
                            return JsonConvert.DeserializeObject<UploadSignedResourceResponse>(new StreamReader(responseStream, System.Text.Encoding.UTF8).ReadToEnd());
                        }
                    }

                    // Any other status becomes a generic Exception, logged and then thrown.
                    var ex = new Exception($"UploadSignedResourcesAsync {response.StatusCode}");
                    ulLogger.Error = ex;

                    throw ex;
                }
            }
        }

        /// <summary>
        /// Download file by signed s3 url
        /// </summary>
        /// <param name="signedUrl">signed s3 url</param>
        /// <param name="filename">filename contain full path</param>
        /// <returns></returns>
        public async Task DownloadSignedResourceAsync(string signedUrl, string filename, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Both arguments are checked before any network call is made.
            if (string.IsNullOrEmpty(signedUrl))
            {
                throw new ArgumentNullException("singed url is empty/null");
            }
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException("no file path assigned");
            }

            using (var ulLogger = new UnifiedLoggingLogger(_spanContext, GetOSSServiceLog("DownloadSignedResource")))
            {
                // A plain GET to the signed URL; the target file is created only after a 2xx
                // status, and File.Create overwrites an existing file.
                var response = await (WebRequest.Create(signedUrl) as HttpWebRequest).GetResponseAsync() as HttpWebResponse;
                if (IsSuccessStatusCode(response.StatusCode))
                {
                    using (var inputstream = response.GetResponseStream())
                    {
                        using (var fileStream = File.Create(filename))
                        {
                            // Returning inside the using blocks closes the file and the response
                            // stream before the task completes.
                            await inputstream.CopyToAsync(fileStream).ConfigureAwait(false);
                            return;
                        }
                    }
                }

                var ex = new Exception($"DownloadSignedResourceAsync {response.StatusCode}");
                ulLogger.Error = ex;

                throw ex;
            }
        }

        /// <summary>
        /// Step 1:
        /// Get S3 Download Url
        ///
        //Step 2:
        //Download the file contens
        //Once you have the S3 signed URL,
        //you can download the file contents by making an https GET request to that URL
        //The GET request should not provide a JWT anywhere in the header,
        //body or URL because no JWT is necessary to download content from an S3 bucket.
        //This makes it suitable for large file transfers.
        /// </summary>
        /// <param name="objkey"></param>
        /// <param name="filename">filename contain full path</param>
        /// <returns></returns>
        public async Task DownloadFileAsync(string bucket, string objkey, string filename, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (cancellationToken.IsCancellationRequested)
            {
                // Task was cancelled before we could start. no-op.
                return;
            }

            // Accepts an id of the form urn:...:bucket/objectKey. With exactly one slash, the text
            // after it becomes the key and the last colon-separated segment before it replaces
            // bucket. For example, urn:a:b:mybucket/file.dwg gives bucket mybucket and key
            // file.dwg. Ids with more than one slash leave both values unchanged.
            if (objkey.StartsWith("urn:"))
            {
                var parts = objkey.Split('/');
                if (parts.Count() == 2)
                {
                    objkey = parts[1];
                    var parts1 = parts[0].Split(':');
                    if (parts1.Count() > 1)
                        bucket = parts1[parts1.Count() - 1];
                }
            }

            // Declared outside the logger scope so the download step can still read it after that
            // scope closes.
            JsonResponse<GetDownloadUrlResponse> response = null;

            using (var ulLogger = new UnifiedLoggingLogger(_spanContext, GetOSSServiceLog("GetDownloadUrl")))
            {
                // Requests a direct URL with neither CDN nor fallback.
                response = await m_storageClient.GetDownloadUrl(new GetDownloadUrlRequest
                {
                    BucketKey = bucket,
                    ObjectInformation = new ObjectInformation
                    {
                        ObjectKey = objkey,
                    },
                    UseCdn = false,
                    UseFallback = false
                });

                // A failed lookup only sets the logger error here; the exception itself is thrown
                // at the end of the method.
                if (!response.IsSuccessStatusCode)
                {
                    ulLogger.Error = new FluentRestException(response.StatusCode, response.ReasonPhrase);
                }
            }

            // A failed lookup or missing URL throws below without creating the file.
            if (response.IsSuccessStatusCode)
            {
                // A missing body or URL falls through to the No download URL exception.
                if (response?.Body?.Url != null)
                {
                    using (var ulLogger = new UnifiedLoggingLogger(_spanContext, GetOSSServiceLog("DownloadFile")))
                    {
                        // A fresh HttpClient fetches the URL directly, with no added headers.
                        using (HttpClient httpClient = new HttpClient())
                        using (HttpResponseMessage downloadResponse = await httpClient.GetAsync(response.Body.Url))
                        {
                            if (!downloadResponse.IsSuccessStatusCode)
                            {
                                // A non-2xx download status is logged and thrown as
                                // FluentRestException with its reason phrase, before any file
                                // exists.
                                var ex = new FluentRestException((HttpStatusCode)downloadResponse.StatusCode, downloadResponse.ReasonPhrase);
                                ulLogger.Error = ex;
                                throw ex;
                            }

                            // The file is created only after a 2xx status.
                            using (var file = File.Create(filename))
                            {
                                await downloadResponse.Content.CopyToAsync(file).ConfigureAwait(false);
                                return;
                            }
                        }
                    }
                }
            }

            // Reached after a failed lookup, carrying that lookup's status and reason, or after a
            // 2xx lookup without a URL, with the message No download URL.
            throw new FluentRestException(response.StatusCode, response.IsSuccessStatusCode ? "No download URL" : response.ReasonPhrase);
        }

        /// <summary>
        /// CallGDPRCallbackAsync
        /// </summary>
        /// <param name="callbackUrl"></param>
        /// <param name="data"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task CallGDPRCallbackAsync(string callbackUrl, object data, CancellationToken cancellationToken = default(CancellationToken))
        {
            // An empty URL and null data both throw the same ArgumentNullException before any
            // request is sent.
            if (string.IsNullOrEmpty(callbackUrl) || data == null)
            {
                throw new ArgumentNullException("callbackUrl or data is empty");
            }
            using (var ulLogger = new UnifiedLoggingLogger(_spanContext, GetOSSServiceLog("CallGDPRCallback")))
            {
                // GetRelativeUrl removes m_client's host from callbackUrl; a URL on another host
                // is passed through unchanged.
                return m_client.BuildRequest("CallGDPRCallback")
                    .POST
                    .AddRelativeUrl(GetRelativeUrl(callbackUrl))
                    .SendingJsonBody(data)
                    .WithExceptionOnFailure(async response =>
                    {
                        var error = await ExceptionMarshaller(response);
                        ulLogger.Error = error;
                        return error;
                    })
                    .SendAsync(cancellationToken);
            }
        }

        /// <summary>
        /// Follows pagination links and collects the account Ids from every page into one list,
        /// sending region and user id as headers on each page request. For example, pages of 2, 2
        /// and 1 accounts, the last with an empty NextUrl, yield five ids after three requests.
        /// </summary>
        public async Task<JsonResponse<IEnumerable<string>>> GetBim360AccountsHQ(string userId, string region = "US", CancellationToken cancellationToken = default(CancellationToken))
        {
            // The first page's path; later passes replace it with the server's NextUrl.
            var url = "bim360/admin/v1/accounts";
            var results = new List<string>();
            // Leaves only by returning, when a page fails or has no next link, or through an
            // exception.
            while (true)
            {
                using (var ulLogger = new UnifiedLoggingLogger(_spanContext, GetOSSServiceLog("GetBim360AccountHQ")))
                {
                    var bimResp = await m_client.BuildRequest("Get Bim360 Account HQ")
                        .GET
                        .AddRelativeUrl(GetRelativeUrl(url))
                        .SendingNoBody
                        .WithHeader("Region", region)
                        .WithHeader("User-Id", userId)
                        .WithExceptionOnFailure(async response =>
                        {
                            var error = await ExceptionMarshaller(response);
                            ulLogger.Error = error;
                            return error;
                        })
                        .GetResponseAsync<Bim360AccountHQResponse>(cancellationToken);

                    // A page with null Results adds nothing but does not stop the paging.
                    if (bimResp.IsSuccessStatusCode && bimResp.Body?.Results != null)
                    {
                        results.AddRange(bimResp.Body.Results.Select(c => c.Id));
                    }

                    // On a failed page the ids gathered so far are still returned, in a new
                    // JsonResponse that sets only Body.
                    if (!bimResp.IsSuccessStatusCode || string.IsNullOrEmpty(bimResp.Body.Pagination.NextUrl))
                    {
                        return new JsonResponse<IEnumerable<string>> { Body = results };
                    }

                    url = bimResp.Body.Pagination.NextUrl;
                }
            }
        }

        /// <summary>
        /// get relative url
        /// </summary>
        /// <returns></returns>
        private string GetRelativeUrl(string url)
        {
            // Normalizes the configured host through UriStringBuilder and removes every occurrence
            // of that text from url.
            var host = new UriStringBuilder(m_client.Options.Host).ToString();
            return url.Replace(host, string.Empty);
        }

        private async Task<FluentRestException> ExceptionMarshaller(HttpResponseMessage response)
        {
            // Returns null for a 2xx response; otherwise the message is the body text, or the
            // reason phrase when the body is empty.
            if (response.IsSuccessStatusCode) return null;
            string content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            return new FluentRestException(response.StatusCode, string.IsNullOrEmpty(content) ? response.ReasonPhrase : content);
        }

        // direct s3 upload APIs ///////////////////////////////////////
        public async Task<OSSDirectS3UploadResource> OSSCreateDirectS3UploadUrlsAsync(string uploadKey, string bucket, string objkey, int parts, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Requests signed upload URLs for the given number of parts, valid for 60 minutes, and
            // appends uploadKey when given so retries keep the key from their first request.
            string service_url = $"buckets/{bucket}/objects/{objkey}/signeds3upload?parts={parts}&minutesExpiration=60";
            if (!string.IsNullOrEmpty(uploadKey))
            {
                service_url += $"&uploadKey={uploadKey}";
            }
            using (var ulLogger = new UnifiedLoggingLogger(_spanContext, GetOSSServiceLog("signeds3upload")))
            {
                var response = await m_directS3Client.BuildRequest("signeds3upload")
                    .GET
                    .AddRelativeUrl(service_url)
                    .SendingNoBody
                    .WithExceptionOnFailure(async response =>
                    {
                        var error = await ExceptionMarshaller(response);
                        ulLogger.Error = error;
                        return error;
                    }).GetResponseAsync<OSSDirectS3UploadResource>(cancellationToken).ConfigureAwait(false);
                // Bucket and key are copied from the arguments so the serialized resource can
                // later locate the object by itself.
                response.Body.bucket = bucket;
                response.Body.objectKey = objkey;
                return response.Body;
            }
        }

        public async Task<OSSDirectS3DownloadResource> OSSCreateDirectS3DownloadUrlAsync(string bucket, string objkey, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Requests a CDN download URL valid for 60 minutes.
            string service_url = $"buckets/{bucket}/objects/{objkey}/signeds3download?useCdn=true&minutesExpiration=60";
            using (var ulLogger = new UnifiedLoggingLogger(_spanContext, GetOSSServiceLog("signeds3download")))
            {
                var response = await m_directS3Client.BuildRequest("signeds3download")
                    .GET
                    .AddRelativeUrl(service_url)
                    .SendingNoBody
                    .WithExceptionOnFailure(async response =>
                    {
                        var error = await ExceptionMarshaller(response);
                        ulLogger.Error = error;
                        return error;
                    }).GetResponseAsStringAsync(cancellationToken).ConfigureAwait(false);
                // Only the url property is read from the raw JSON; a response without it fails
                // with a null reference.
                var jsonObj = JsonConvert.DeserializeObject(response.Body) as JObject;
                // urlExpiration is not read from the response; it is set to one minute from now,
                // formatted with DateTime.ToString.
                return new OSSDirectS3DownloadResource {
                    bucket = bucket,
                    objectKey = objkey,
                    urlExpiration = (DateTime.UtcNow + TimeSpan.FromSeconds(60)).ToString(),
                    url = jsonObj["url"].ToString()
                };
            }
        }

        /// <summary>
        /// uploadUrl is the JSON string returned by OSSDirectS3UploadAsync; only its bucket and
        /// objectKey are used to request a fresh download URL.
        /// </summary>
        public async Task<OSSDirectS3DownloadResource> OSSCreateDirectS3DownloadUrlAsync(string uploadUrl, CancellationToken cancellationToken = default(CancellationToken))
        {
            var uploadObj = JsonConvert.DeserializeObject<OSSDirectS3UploadResource>(uploadUrl);
            return await OSSCreateDirectS3DownloadUrlAsync(uploadObj.bucket, uploadObj.objectKey, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Opens the file and passes it to the stream overload with the file's length, keeping it
        /// open until upload and completion finish.
        /// </summary>
        public async Task<string> OSSDirectS3UploadAsync(string bucket, string objkey, string filename, CancellationToken cancellationToken = default(CancellationToken))
        {
            var fileInfo = new FileInfo(filename);
            long length = fileInfo.Length;
            using (var input = File.OpenRead(filename))
            {
                return await OSSDirectS3UploadAsync(bucket, objkey, input, length, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Uploads the whole stream as a single part in up to four tries, then posts completion and
        /// returns the upload resource serialized as JSON.
        /// </summary>
        public async Task<string> OSSDirectS3UploadAsync(string bucket, string objkey, Stream input, long length, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The post-increment test runs after each try with nRetries at 0, 1, 2 and 3, so the
            // loop makes at most four attempts.
            int nRetries = 0;
            string uploadKey = null;
            Exception exc = null;
            OSSDirectS3UploadResource rr = null;
            do
            {
                // Each try fetches a new single-part URL, and from the second try on it passes
                // back the uploadKey from the first response. A failure of this call is outside
                // the try and ends the method at once.
                rr = await OSSCreateDirectS3UploadUrlsAsync(uploadKey, bucket, objkey, 1).ConfigureAwait(false);
                if (uploadKey == null)
                    uploadKey = rr.uploadKey;
                try
                {
                    // Only urls[0] is used because exactly one part was requested.
                    var request = WebRequest.Create(rr.urls[0]) as HttpWebRequest;
                    request.Method = "PUT";
                    request.ContentType = "application/octet-stream";
                    // ContentLength is fixed to length, so the stream must supply exactly that
                    // many bytes from its current position.
                    request.ContentLength = length;
                    using (var requestStream = request.GetRequestStream())
                    {
                        input.CopyTo(requestStream);
                    }
                    using (var ulLogger = new UnifiedLoggingLogger(_spanContext, GetOSSServiceLog("OSSDirectS3Upload")))
                    {
                        using (var response = await request.GetResponseAsync() as HttpWebResponse)
                        {
                            if (IsSuccessStatusCode(response.StatusCode))
                            {
                                // The size is narrowed to int and sent at completion together with
                                // the ETag.
                                rr.size = (int)length;
                                var reponse_etag = response.Headers.Get("ETag");
                                if (!string.IsNullOrEmpty(reponse_etag))
                                {
                                    // The ETag header arrives quoted, so it is parsed as a JSON
                                    // string to drop the quotes; for example, "abc" becomes abc.
                                    rr.eTags = new List<string> { JsonConvert.DeserializeObject<string>(reponse_etag) };
                                }
                                // Clearing exc before break marks success, so the throw after the
                                // loop is skipped.
                                exc = null;
                                break;
                            }
                            exc = new Exception($"OSSDirectS3UploadAsync {response.StatusCode}");
                            ulLogger.Error = exc;
                        }
                    }
                }
                catch (Exception ex)
                {
                    exc = ex;
                }
                // Rewinds the input for the next try, which requires a seekable stream; on success
                // break leaves the loop before this line.
                input.Position = 0;
            }
            while (nRetries++ < 3);

            // After four failures the last error, from either the status check or a caught
            // exception, is thrown.
            if (exc != null)
            {
                throw exc;
            }

            // Completion needs rr to carry the uploadKey, size and eTags set during the successful
            // PUT.
            await OSSCompleteDirectS3UploadAsync(rr).ConfigureAwait(false);
            return JsonConvert.SerializeObject(rr);
        }

        /// <summary>
        /// Body of the completion POST: only the upload key, size and part ETags.
        /// </summary>
        internal class OSSCompleteDirectS3UploadResource
        {
            public string uploadKey;
            public int size;
            public List<string> eTags;
        }

        /// <summary>
        /// POSTs to the same signeds3upload route to finish an upload; rr must carry bucket and
        /// objectKey, as set by OSSCreateDirectS3UploadUrlsAsync.
        /// </summary>
        public async Task OSSCompleteDirectS3UploadAsync(OSSDirectS3UploadResource rr, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var ulLogger = new UnifiedLoggingLogger(_spanContext, GetOSSServiceLog("OSSCompleteDirectS3Upload")))
            {
                string service_url = $"buckets/{rr.bucket}/objects/{rr.objectKey}/signeds3upload";
                await m_directS3Client.BuildRequest("signeds3upload")
                    .POST
                    .AddRelativeUrl(service_url)
                    .SendingJsonBody(new OSSCompleteDirectS3UploadResource
                    {
                        uploadKey = rr.uploadKey,
                        size = rr.size,
                        eTags = rr.eTags
                    })
                    .WithExceptionOnFailure(async response =>
                    {
                        var error = await ExceptionMarshaller(response);
                        ulLogger.Error = error;
                        return error;
                    })
                    .SendAsync(cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Completes the given upload first and then downloads that object to filename, so rr needs
        /// its size and eTags already filled.
        /// </summary>
        public async Task OSSDirectS3DownloadAsync(OSSDirectS3UploadResource rr, string filename, CancellationToken cancellationToken = default(CancellationToken))
        {
            await OSSCompleteDirectS3UploadAsync(rr, cancellationToken).ConfigureAwait(false);
            await OSSDirectS3DownloadAsync(rr.bucket, rr.objectKey, filename, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Downloads in up to four attempts and reuses the signed URL until shortly before its
        /// expiry.
        /// </summary>
        public async Task OSSDirectS3DownloadAsync(string bucket, string objkey, string filename, CancellationToken cancellationToken = default(CancellationToken))
        {
            int nRetries = 0;
            string url = null;
            // Starts at now, but url is null, so the first pass always requests a URL.
            var expires = DateTime.UtcNow;
            Exception exc = null;
            do
            {
                // A new URL is requested on the first pass or once the cached one is past its
                // adjusted expiry.
                if (url == null || DateTime.UtcNow > expires)
                {
                    // This call is outside the try, so a failure here ends the method at once
                    // instead of retrying.
                    var rr = await OSSCreateDirectS3DownloadUrlAsync(bucket, objkey, cancellationToken).ConfigureAwait(false);
                    url = rr.url;
                    try
                    {
                        // Parses the urlExpiration string back and subtracts a 5 second margin so
                        // a URL is not used right at its expiry.
                        var utc = Convert.ToDateTime(rr.urlExpiration);
                        expires = utc.ToUniversalTime() - TimeSpan.FromSeconds(5);
                    }
                    catch
                    {
                        // If parsing fails the margin is computed directly: 60 seconds from now
                        // minus 5 leaves the URL reused for 55 seconds.
                        expires = (DateTime.UtcNow + TimeSpan.FromSeconds(60)) - TimeSpan.FromSeconds(5);
                    }
                }
                try
                {
                    using (var ulLogger = new UnifiedLoggingLogger(_spanContext, GetOSSServiceLog("OSSDirectS3Download")))
                    {
                        // An error status raises WebException here; the catch stores it and the
                        // loop tries again.
                        var response = await (WebRequest.Create(url) as HttpWebRequest).GetResponseAsync() as HttpWebResponse;
                        if (IsSuccessStatusCode(response.StatusCode))
                        {
                            using (var inputstream = response.GetResponseStream())
                            {
                                // The file is created only after a 2xx response and overwrites any
                                // existing file.
                                using (var fileStream = File.Create(filename))
                                {
                                    await inputstream.CopyToAsync(fileStream).ConfigureAwait(false);
                                    return;
                                }
                            }
                        }
                        exc = new Exception($"OSSDirectS3DownloadAsync {response.StatusCode}");
                        ulLogger.Error = exc;
                    }
                }
                catch (Exception ex)
                {
                    exc = ex;
                }
            }
            while (nRetries++ < 3);

            // After four failed attempts the last recorded error is thrown.
            throw exc;
        }

        /// <summary>
        /// Only 200 through 299 count as success; for example, 204 passes and 304 fails.
        /// </summary>
        internal static bool IsSuccessStatusCode(HttpStatusCode status)
        {
            int stat = (int)status;
            return (stat >= 200 && stat < 300);
        }

        /// <summary>
        /// JSON body for CreateSignedResourcesAsync; Json.NET serializes these public fields under
        /// their names as written.
        /// </summary>
        public class OSSSignedExpiration
        {
            public uint minutesExpiration;
            public bool singleUse;
        }
    }
}

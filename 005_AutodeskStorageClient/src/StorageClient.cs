// Written for the first commit's missing class: the IStorageClient that StorageClientFactory builds.
// Each call is one request to the object storage service's REST routes (oss/v2/...), sent through the fluent client.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Extensions;
using Autodesk.Extensions.Json;
using Autodesk.Extensions.Logging;
using Autodesk.Http.DevPortal;
using Autodesk.Http.Fluent;
using Autodesk.Storage.Client.Entities;
using Autodesk.Storage.Client.Logging;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace Autodesk.Storage.Client
{
    /// <summary>
    /// Implements each storage call as one request on the fluent REST client: a helper lays down
    /// the path under oss/v2/buckets, the method adds headers, query items and body, and a failed
    /// response is turned into an exception, mostly by ToExceptionAsync. Uploads get their own
    /// failure mapping and a timeout from the object's creation data.
    /// </summary>
    public class StorageClient : IStorageClient
    {
        /// <summary>
        /// Carries the SHA-1 of an upload body so the service can compare it with the bytes that
        /// arrive.
        /// </summary>
        private const string Sha1Header = "x-ads-content-sha1";
        private const string RegionHeader = "x-ads-region";
        /// <summary>
        /// Ties every part of one resumable upload to the same session.
        /// </summary>
        private const string SessionIdHeader = "Session-Id";
        private readonly ILogger<StorageClient> _logger;
        /// <summary>
        /// Owned by this client: Dispose disposes it.
        /// </summary>
        private readonly IFluentRestClient _client;

        public StorageClient(ILogger<StorageClient> logger, IFluentRestClient client)
        {
            Check.IsNotNull(logger, nameof(logger));
            Check.IsNotNull(client, nameof(client));
            _logger = logger;
            _client = client;
        }

        /// <summary>
        /// POSTs the request as JSON to the buckets root, with the region sent as the text its
        /// JsonEnumString attribute gives.
        /// </summary>
        public async Task<JsonResponse<BucketDetails>> CreateBucketAsync(CreateBucketRequest request, IDictionary<string, object> properties = null, CancellationToken cancellationToken = default)
        {
            Check.IsNotNull(request, nameof(request));
            Check.IsNotNullOrWhitespace(request.BucketKey, nameof(request.BucketKey));
            // A bucket key already taken answers 409, which is told apart from other failures.
            return await Buckets(LogId.CreateBucket, "Creating bucket {BucketKey}", request.BucketKey).POST
                .SendingJsonBody(request)
                .WithHeader(RegionHeader, Enum<BucketRegion>.ToString<JsonEnumStringAttribute>(request.Region))
                .WithProperties(properties)
                .WithExceptionOnFailure(async response => response.StatusCode == HttpStatusCode.Conflict
                    ? new BucketAlreadyExistsException(request.BucketKey, await ReadReasonAsync(response).ConfigureAwait(false), response, $"Bucket {request.BucketKey} already exists")
                    : await ToExceptionAsync(response).ConfigureAwait(false))
                .GetResponseAsync<BucketDetails>(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Each query item is added only when its condition holds, so a request with no region,
        /// limit or start key sends no query at all.
        /// </summary>
        public Task<JsonResponse<ListBucketsDetails>> ListBucketsAsync(ListBucketsRequest request, IDictionary<string, object> properties = null, CancellationToken cancellationToken = default)
        {
            Check.IsNotNull(request, nameof(request));
            return Buckets(LogId.GetBucketDetails, "Listing buckets from {StartAt}", request.StartAt).GET
                .QueryItem(request.Region.HasValue, "region", request.Region.HasValue ? Enum<BucketRegion>.ToString<JsonEnumStringAttribute>(request.Region.Value) : null)
                .QueryItem(request.Limit.HasValue, "limit", request.Limit)
                .QueryItem(!string.IsNullOrEmpty(request.StartAt), "startAt", request.StartAt)
                .SendingNoBody
                .WithProperties(properties)
                .WithExceptionOnFailure(ToExceptionAsync)
                .GetResponseAsync<ListBucketsDetails>(cancellationToken);
        }

        /// <summary>
        /// Sends DELETE to oss/v2/buckets/{bucketKey} with no body.
        /// </summary>
        public Task<EmptyResponse> DeleteBucketAsync(string bucketKey, IDictionary<string, object> properties = null, CancellationToken cancellationToken = default)
        {
            Check.IsNotNullOrWhitespace(bucketKey, nameof(bucketKey));
            return Buckets(LogId.DeleteBucket, "Deleting bucket {BucketKey}", bucketKey).DELETE
                .AddPathFragment(bucketKey)
                .SendingNoBody
                .WithProperties(properties)
                .WithExceptionOnFailure(ToExceptionAsync)
                .SendAsync(cancellationToken);
        }

        public Task<JsonResponse<BucketDetails>> GetBucketDetailsAsync(string bucketKey, IDictionary<string, object> properties = null, CancellationToken cancellationToken = default)
        {
            Check.IsNotNullOrWhitespace(bucketKey, nameof(bucketKey));
            return Buckets(LogId.GetBucketDetails, "Getting details of bucket {BucketKey}", bucketKey).GET
                .AddPathFragment(bucketKey)
                .AddPathFragment("details")
                .SendingNoBody
                .WithProperties(properties)
                .WithExceptionOnFailure(ToExceptionAsync)
                .GetResponseAsync<BucketDetails>(cancellationToken);
        }

        /// <summary>
        /// The with list holds only the flags that are set: IncludeCreatedDate and
        /// IncludeQuarantined give with=createdDate,quarantined, and no flags leave the query item
        /// out. Blank bucket or object keys are rejected in Object.
        /// </summary>
        public Task<JsonResponse<ObjectDetails>> GetObjectDetailsAsync(GetObjectDetailsRequest request, IDictionary<string, object> properties = null, CancellationToken cancellationToken = default)
        {
            Check.IsNotNull(request, nameof(request));
            var with = new[]
            {
                request.IncludeCreatedDate ? "createdDate" : null,
                request.IncludeLastAccessedDate ? "lastAccessedDate" : null,
                request.IncludeLastModifiedDate ? "lastModifiedDate" : null,
                request.IncludeQuarantined ? "quarantined" : null,
            }.Where(x => x != null).ToArray();
            return Object(LogId.GetObjectDetails, request.BucketKey, request.ObjectKey, "Getting details of {BucketKey}/{ObjectKey}").GET
                .AddPathFragment("details")
                .QueryItem(with.Length > 0, "with", string.Join(",", with))
                .WithAcmSession(request.AcmSession)
                .SendingNoBody
                .WithProperties(properties)
                .WithExceptionOnFailure(ToExceptionAsync)
                .GetResponseAsync<ObjectDetails>(cancellationToken);
        }

        /// <summary>
        /// GETs oss/v2/buckets/{bucketKey}/objects; limit, beginsWith and startAt are each sent
        /// only when given.
        /// </summary>
        public Task<JsonResponse<ListObjectDetails>> ListObjectsAsync(ListObjectRequest request, CancellationToken cancellationToken = default)
        {
            Check.IsNotNull(request, nameof(request));
            Check.IsNotNullOrWhitespace(request.BucketKey, nameof(request.BucketKey));
            return Buckets(LogId.ListObjects, "Listing objects of {BucketKey}", request.BucketKey).GET
                .AddPathFragment(request.BucketKey)
                .AddPathFragment("objects")
                .QueryItem(request.Limit.HasValue, "limit", request.Limit)
                .QueryItem(!string.IsNullOrEmpty(request.BeginsWith), "beginsWith", request.BeginsWith)
                .QueryItem(!string.IsNullOrEmpty(request.StartAt), "startAt", request.StartAt)
                .SendingNoBody
                .WithExceptionOnFailure(ToExceptionAsync)
                .GetResponseAsync<ListObjectDetails>(cancellationToken);
        }

        /// <summary>
        /// Sends the whole body in one PUT to the object's path. The request is cancelled by the
        /// caller's token or by ObjectCreationData.Timeout, whichever comes first; with no timeout
        /// only the caller's token counts.
        /// </summary>
        public async Task<JsonResponse<CreatedObjectDetails>> OneShotUploadAsync(CommonUploadRequest request, SingleUploadRequest uploadData, CancellationToken cancellationToken = default)
        {
            Check.IsNotNull(request, nameof(request));
            Check.IsNotNull(request.ObjectCreationData, nameof(request.ObjectCreationData));
            Check.IsNotNull(uploadData, nameof(uploadData));
            Check.IsNotNull(uploadData.ContentStream, nameof(uploadData.ContentStream));
            var data = request.ObjectCreationData;
            // The linked source is disposed only after the response is read, so the timeout covers
            // sending the body and reading the reply.
            using (var timeout = WithTimeout(data.Timeout, cancellationToken))
            {
                return await Upload(LogId.OneShotUpload, request, uploadData.ContentStream, uploadData.ContentSha1, "Uploading {BucketKey}/{ObjectKey} in one request")
                    .WithExceptionOnFailure(ToUploadExceptionAsync)
                    .GetResponseAsync<CreatedObjectDetails>(timeout.Token).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// PUTs one part to the object's resumable path with its Content-Range and session id;
        /// Content-Range goes out as a content header in the form bytes 0-4/10 for the first five
        /// bytes of a ten-byte object.
        /// </summary>
        public async Task<JsonResponse<CreatedPartDetails>> ResumableUploadAsync(CommonUploadRequest request, PartUploadRequest partData, CancellationToken cancellationToken = default)
        {
            Check.IsNotNull(request, nameof(request));
            Check.IsNotNull(request.ObjectCreationData, nameof(request.ObjectCreationData));
            Check.IsNotNull(partData, nameof(partData));
            Check.IsNotNull(partData.ContentStream, nameof(partData.ContentStream));
            Check.IsNotNull(partData.ContentRange, nameof(partData.ContentRange));
            Check.IsNotNullOrWhitespace(partData.SessionId, nameof(partData.SessionId));
            // ObjectCreationData was checked above because its Timeout is read here.
            using (var timeout = WithTimeout(request.ObjectCreationData.Timeout, cancellationToken))
            {
                // 202 while parts are missing; 200 with the object's details once the last one is in.
                return await Upload(LogId.ResumableUpload, request, partData.ContentStream, partData.ContentSha1, "Uploading a part of {BucketKey}/{ObjectKey}", "resumable")
                    .WithContentHeader("Content-Range", partData.ContentRange.ToString())
                    .WithHeader(SessionIdHeader, partData.SessionId)
                    .WithExceptionOnFailure(ToUploadExceptionAsync)
                    .GetResponseAsync<CreatedPartDetails>(timeout.Token).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// GETs the object with the conditional and Range headers Download sets, returning the body
        /// as a stream.
        /// </summary>
        public Task<StreamResponse> DownloadAsync(DownloadRequest request, CancellationToken cancellationToken = default) =>
            Download(LogId.Download, request, "Downloading {BucketKey}/{ObjectKey}", x => x.GET).GetResponseAsStreamAsync(cancellationToken);

        /// <summary>
        /// HEAD with the same headers as DownloadAsync, so only status and headers come back.
        /// </summary>
        public Task<EmptyResponse> QueryDownloadAsync(DownloadRequest request, CancellationToken cancellationToken = default) =>
            Download(LogId.Download, request, "Querying the download of {BucketKey}/{ObjectKey}", x => x.HEAD).SendAsync(cancellationToken);

        // A URL the object is read from with a plain GET (signeds3download), good for a few minutes.
        public Task<JsonResponse<GetDownloadUrlResponse>> GetDownloadUrl(GetDownloadUrlRequest request, CancellationToken cancellationToken = default)
        {
            Check.IsNotNull(request, nameof(request));
            Check.IsNotNull(request.ObjectInformation, nameof(request.ObjectInformation));
            // useCdn and useFallback are sent every time, whatever their values.
            return Object(LogId.Download, request.BucketKey, request.ObjectInformation.ObjectKey, "Getting a download URL of {BucketKey}/{ObjectKey}").GET
                .AddPathFragment("signeds3download")
                .QueryItem("useCdn", request.UseCdn)
                .QueryItem("useFallback", request.UseFallback)
                .WithAcmSession(request.AcmSession)
                .SendingNoBody
                .GetResponseAsync<GetDownloadUrlResponse>(cancellationToken);
        }

        /// <summary>
        /// DELETEs the object at its path, with the access-control headers when a session is given.
        /// </summary>
        public Task<EmptyResponse> DeleteObjectAsync(DeleteObjectRequest request, IDictionary<string, object> properties = null, CancellationToken cancellationToken = default)
        {
            Check.IsNotNull(request, nameof(request));
            return Object(LogId.DeleteObject, request.BucketKey, request.ObjectKey, "Deleting {BucketKey}/{ObjectKey}").DELETE
                .WithAcmSession(request.AcmSession)
                .SendingNoBody
                .WithProperties(properties)
                .WithExceptionOnFailure(ToExceptionAsync)
                .SendAsync(cancellationToken);
        }

        /// <summary>
        /// PUTs to oss/v2/buckets/{bucketKey}/objects/{source}/copyto/{destination}; the log's
        /// ObjectKey is the source key.
        /// </summary>
        public Task<JsonResponse<CreatedObjectDetails>> CopyObjectAsync(CopyObjectRequest request, IDictionary<string, object> properties = null, CancellationToken cancellationToken = default)
        {
            Check.IsNotNull(request, nameof(request));
            Check.IsNotNullOrWhitespace(request.DestinationObjectKey, nameof(request.DestinationObjectKey));
            return Object(LogId.CopyObject, request.BucketKey, request.SourceObjectKey, "Copying {BucketKey}/{ObjectKey}").PUT
                .AddPathFragment("copyto")
                .AddPathFragment(request.DestinationObjectKey)
                .WithAcmSession(request.AcmSession)
                .SendingNoBody
                .WithProperties(properties)
                .WithExceptionOnFailure(ToExceptionAsync)
                .GetResponseAsync<CreatedObjectDetails>(cancellationToken);
        }

        /// <summary>
        /// POSTs the request itself as the JSON body to the object's signed path.
        /// </summary>
        public Task<JsonResponse<CreateSignedResourcesDetails>> CreateSignedResourcesAsync(CreateSignedResourcesRequest request, IDictionary<string, object> properties = null, CancellationToken cancellationToken = default)
        {
            Check.IsNotNull(request, nameof(request));
            return Object(LogId.CreateSignedResources, request.BucketKey, request.ObjectKey, "Signing {BucketKey}/{ObjectKey}").POST
                .AddPathFragment("signed")
                .WithAcmSession(request.AcmSession)
                .SendingJsonBody(request)
                .WithProperties(properties)
                .WithExceptionOnFailure(ToExceptionAsync)
                .GetResponseAsync<CreateSignedResourcesDetails>(cancellationToken);
        }

        /// <summary>
        /// POSTs the request as JSON to the bucket's grant path; RevokeAccessAsync below does the
        /// same on revoke.
        /// </summary>
        public Task<JsonResponse<GrantAccessResponse>> GrantAccessAsync(GrantAccessRequest request, IDictionary<string, object> properties = null, CancellationToken cancellationToken = default)
        {
            Check.IsNotNull(request, nameof(request));
            Check.IsNotNullOrWhitespace(request.BucketKey, nameof(request.BucketKey));
            return Buckets(LogId.GrantAccess, "Granting access to {BucketKey}", request.BucketKey).POST
                .AddPathFragment(request.BucketKey)
                .AddPathFragment("grant")
                .SendingJsonBody(request)
                .WithProperties(properties)
                .WithExceptionOnFailure(ToExceptionAsync)
                .GetResponseAsync<GrantAccessResponse>(cancellationToken);
        }

        public Task<EmptyResponse> RevokeAccessAsync(RevokeAccessRequest request, IDictionary<string, object> properties = null, CancellationToken cancellationToken = default)
        {
            Check.IsNotNull(request, nameof(request));
            Check.IsNotNullOrWhitespace(request.BucketKey, nameof(request.BucketKey));
            return Buckets(LogId.RevokeAccess, "Revoking access to {BucketKey}", request.BucketKey).POST
                .AddPathFragment(request.BucketKey)
                .AddPathFragment("revoke")
                .SendingJsonBody(request)
                .WithProperties(properties)
                .WithExceptionOnFailure(ToExceptionAsync)
                .SendAsync(cancellationToken);
        }

        /// <summary>
        /// GETs .../objects/{objectKey}/status/{sessionId}; the session id is required because it
        /// forms the last path fragment.
        /// </summary>
        public Task<EmptyResponse> GetSessionStatusAsync(GetSessionStatusRequest request, IDictionary<string, object> properties = null, CancellationToken cancellationToken = default)
        {
            Check.IsNotNull(request, nameof(request));
            Check.IsNotNullOrWhitespace(request.SessionId, nameof(request.SessionId));
            // The ranges received so far come back in the Range header.
            return Object(LogId.GetSessionStatus, request.BucketKey, request.ObjectKey, "Getting upload session status of {BucketKey}/{ObjectKey}").GET
                .AddPathFragment("status")
                .AddPathFragment(request.SessionId)
                .SendingNoBody
                .WithProperties(properties)
                .WithExceptionOnFailure(ToExceptionAsync)
                .SendAsync(cancellationToken);
        }

        public void Dispose() => _client.Dispose();

        /// <summary>
        /// Path and logging for bucket-level calls; args fill the template's placeholders in order.
        /// </summary>
        private PathedRequest Buckets(LogId logId, string template, params object[] args) =>
            new PathedRequest(_client.BuildRequest(CallerLocation.Here(), _logger, logId, template, args), x => x.AddPathFragment("oss").AddPathFragment("v2").AddPathFragment("buckets"));

        private PathedRequest Object(LogId logId, string bucketKey, string objectKey, string template)
        {
            Check.IsNotNullOrWhitespace(bucketKey, nameof(bucketKey));
            Check.IsNotNullOrWhitespace(objectKey, nameof(objectKey));
            // bucketKey and objectKey go to the log template in that order, so each template given
            // here must name the bucket key first and the object key second.
            return new PathedRequest(_client.BuildRequest(CallerLocation.Here(), _logger, logId, template, bucketKey, objectKey),
                x => x.AddPathFragment("oss").AddPathFragment("v2").AddPathFragment("buckets").AddPathFragment(bucketKey).AddPathFragment("objects").AddPathFragment(objectKey));
        }

        /// <summary>
        /// Builds the PUT shared by both uploads: the object's path plus an optional fragment
        /// (resumable for parts), the body with the object's content type, and the disposition,
        /// cache-control, SHA-1 and access-control headers. The caller adds failure handling and
        /// sends it.
        /// </summary>
        private ISendRequest Upload(LogId logId, CommonUploadRequest request, System.IO.Stream content, string sha1, string template, string fragment = null)
        {
            var data = request.ObjectCreationData;
            // Object rejects blank bucket or object keys before any request is built.
            var path = Object(logId, data.BucketKey, data.ObjectKey, template).PUT;
            if (fragment != null) path = path.AddPathFragment(fragment);
            var send = path.WithAcmSession(data.AcmSession)
                .SendingStreamBody(content, data.ContentType)
                .WithContentHeader("Content-Disposition", request.ContentDisposition?.ToString())
                .WithHeader("Cache-Control", data.CacheControl?.ToString())
                .WithHeader(Sha1Header, sha1)
                .WithProperties(data.Properties);
            return send;
        }

        /// <summary>
        /// method picks GET or HEAD on the object's path; both then get the same access-control,
        /// conditional and Range headers.
        /// </summary>
        private ISendRequest Download(LogId logId, DownloadRequest request, string template, Func<PathedRequest, IBuildRequest> method)
        {
            Check.IsNotNull(request, nameof(request));
            // The "r" format writes If-Modified-Since as RFC 1123, the form HTTP date headers use.
            return method(Object(logId, request.BucketKey, request.ObjectKey, template))
                .WithAcmSession(request.AcmSession)
                .WithHeader("If-None-Match", request.IfNoneMatch)
                .WithHeader("If-Modified-Since", request.IfModifiedSince?.ToString("r"))
                .WithHeader("Range", request.Range?.ToString())
                .SendingNoBody
                .WithProperties(request.Properties)
                // 304 answers an If-None-Match or If-Modified-Since that still holds; it is no failure.
                .WithExceptionOnFailure(async response => response.StatusCode == HttpStatusCode.NotModified ? null : await ToExceptionAsync(response).ConfigureAwait(false));
        }

        /// <summary>
        /// Returns a linked source that cancels when the caller's token does or, with a 30-second
        /// timeout, 30 seconds after this call; the caller must dispose it.
        /// </summary>
        private static CancellationTokenSource WithTimeout(TimeSpan? timeout, CancellationToken cancellationToken)
        {
            var source = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            if (timeout.HasValue) source.CancelAfter(timeout.Value);
            return source;
        }

        // 416: the part overlaps one already received with other bytes; 400 naming the checksum: the bytes that arrived are not the ones hashed.
        private static async Task<Exception> ToUploadExceptionAsync(HttpResponseMessage response)
        {
            // The body is read once here and reused for whichever exception is built.
            var reason = await ReadReasonAsync(response).ConfigureAwait(false);
            if (response.StatusCode == HttpStatusCode.RequestedRangeNotSatisfiable)
            {
                return new OverlappingRangesException($"Upload part overlaps a part already received: {reason}", reason, response);
            }

            // The checksum test is a case-insensitive substring search of the reason, so any 400
            // whose reason mentions a checksum is mapped here.
            if (response.StatusCode == HttpStatusCode.BadRequest && reason.IndexOf("checksum", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return new MismatchedChecksumsException($"Uploaded bytes do not match their checksum: {reason}", reason, response);
            }

            // Any other status gets the general StorageException.
            return ToException(response, reason);
        }

        private static async Task<Exception> ToExceptionAsync(HttpResponseMessage response) =>
            ToException(response, await ReadReasonAsync(response).ConfigureAwait(false));

        /// <summary>
        /// The message names the request and status, for example GET &lt;uri&gt; failed with 404
        /// Not Found followed by the reason; the request parts are empty when RequestMessage is
        /// null.
        /// </summary>
        private static Exception ToException(HttpResponseMessage response, string reason) =>
            new StorageException(response, $"{response.RequestMessage?.Method} {response.RequestMessage?.RequestUri} failed with {(int)response.StatusCode} {response.ReasonPhrase}: {reason}", reason);

        // The service explains a failure as {"reason": "..."}; any other body is taken as it is.
        private static async Task<string> ReadReasonAsync(HttpResponseMessage response)
        {
            // A response with no content reads as an empty string, which JObject.Parse rejects, so
            // the reason comes back empty.
            var text = response.Content == null ? string.Empty : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            try
            {
                // {"reason":"No such bucket"} gives No such bucket; a JSON object without reason
                // gives the whole body; plain text or a JSON array fails to parse and is returned
                // below as it is.
                return JObject.Parse(text).Value<string>("reason") ?? text;
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return text ?? string.Empty;
            }
        }

        // The request's method chosen later, its path already laid down.
        private sealed class PathedRequest
        {
            private readonly ISelectMethod _select;
            private readonly Func<IBuildRequest, IBuildRequest> _path;

            public PathedRequest(ISelectMethod select, Func<IBuildRequest, IBuildRequest> path)
            {
                _select = select;
                _path = path;
            }

            /// <summary>
            /// Each property picks the method first and then lays the path on, so later fragments
            /// such as details come after the object path.
            /// </summary>
            public IBuildRequest GET => _path(_select.GET);
            public IBuildRequest POST => _path(_select.POST);
            public IBuildRequest PUT => _path(_select.PUT);
            public IBuildRequest DELETE => _path(_select.DELETE);
            public IBuildRequest HEAD => _path(_select.HEAD);
        }
    }

    /// <summary>
    /// Adds the access-control headers: a null session leaves the request unchanged, and
    /// CheckGroups is sent as lowercase true or false.
    /// </summary>
    internal static class StorageRequestExtensions
    {
        // The access-control session travels as two headers.
        public static IBuildRequest WithAcmSession(this IBuildRequest request, AcmSession session) =>
            session == null ? request : request
                .WithHeader("x-ads-acm-namespace", session.Namespace)
                .WithHeader("x-ads-acm-check-groups", session.CheckGroups ? "true" : "false");
    }
}

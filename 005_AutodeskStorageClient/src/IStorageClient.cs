/*
 * The storage service's operations as one disposable client, covering buckets, object listing and
 * details, uploads sent whole or by part, downloads, copies, deletes, signed resources, access
 * grants and session status. Every call is async and takes a cancellation token, and most of them
 * also take an optional property bag. Results come as a JsonResponse with a typed body, as an
 * EmptyResponse where no body is read, or as a StreamResponse for a download. The uploader and
 * downloader factories each take an instance of this interface.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Http.Fluent;
using Autodesk.Storage.Client.Entities;

namespace Autodesk.Storage.Client
{
    public interface IStorageClient : IDisposable
    {
        Task<JsonResponse<BucketDetails>> CreateBucketAsync(CreateBucketRequest request, IDictionary<string, object> properties = null, CancellationToken cancellationToken = default);
        /// <summary>
        /// ListBucketsDetails.NextStartAt gives the startAt value of the next-page link, which is
        /// the kind of value request.StartAt holds.
        /// </summary>
        Task<JsonResponse<ListBucketsDetails>> ListBucketsAsync(ListBucketsRequest request, IDictionary<string, object> properties = null, CancellationToken cancellationToken = default);
        Task<EmptyResponse> DeleteBucketAsync(string bucketKey, IDictionary<string, object> properties = null, CancellationToken cancellationToken = default);
        Task<JsonResponse<BucketDetails>> GetBucketDetailsAsync(string bucketKey, IDictionary<string, object> properties = null, CancellationToken cancellationToken = default);
        Task<JsonResponse<ObjectDetails>> GetObjectDetailsAsync(GetObjectDetailsRequest request, IDictionary<string, object> properties = null, CancellationToken cancellationToken = default);
        /// <summary>
        /// This call, both upload calls and the three download calls take no property bag.
        /// </summary>
        Task<JsonResponse<ListObjectDetails>> ListObjectsAsync(ListObjectRequest request, CancellationToken cancellationToken = default);
        Task<JsonResponse<CreatedObjectDetails>> OneShotUploadAsync(CommonUploadRequest request, SingleUploadRequest uploadData, CancellationToken cancellationToken = default);
        /// <summary>
        /// Sends one part: partData.ContentRange places its bytes, and partData.SessionId names the
        /// session the part joins.
        /// </summary>
        Task<JsonResponse<CreatedPartDetails>> ResumableUploadAsync(CommonUploadRequest request, PartUploadRequest partData, CancellationToken cancellationToken = default);
        Task<StreamResponse> DownloadAsync(DownloadRequest request, CancellationToken cancellationToken = default);
        /// <summary>
        /// Takes the same request as DownloadAsync but returns an EmptyResponse, so no content
        /// stream is handed back.
        /// </summary>
        Task<EmptyResponse> QueryDownloadAsync(DownloadRequest request, CancellationToken cancellationToken = default);
        Task<JsonResponse<GetDownloadUrlResponse>> GetDownloadUrl(GetDownloadUrlRequest request, CancellationToken cancellationToken = default);
        Task<EmptyResponse> DeleteObjectAsync(DeleteObjectRequest request, IDictionary<string, object> properties = null, CancellationToken cancellationToken = default);
        Task<JsonResponse<CreatedObjectDetails>> CopyObjectAsync(CopyObjectRequest request, IDictionary<string, object> properties = null, CancellationToken cancellationToken = default);
        Task<JsonResponse<CreateSignedResourcesDetails>> CreateSignedResourcesAsync(CreateSignedResourcesRequest request, IDictionary<string, object> properties = null, CancellationToken cancellationToken = default);
        Task<JsonResponse<GrantAccessResponse>> GrantAccessAsync(GrantAccessRequest request, IDictionary<string, object> properties = null, CancellationToken cancellationToken = default);
        Task<EmptyResponse> RevokeAccessAsync(RevokeAccessRequest request, IDictionary<string, object> properties = null, CancellationToken cancellationToken = default);
        /// <summary>
        /// Returns an EmptyResponse, so no typed body is read for the session.
        /// </summary>
        Task<EmptyResponse> GetSessionStatusAsync(GetSessionStatusRequest request, IDictionary<string, object> properties = null, CancellationToken cancellationToken = default);
    }
}

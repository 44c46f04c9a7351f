/*
 * Declares the asynchronous operations of a storage client: creating, uploading and downloading
 * signed resources, building direct S3 upload and download URLs, sending data to a callback URL,
 * and looking up accounts. It also defines a JSON-mapped shape for a signed upload's response.
 * Every method takes an optional CancellationToken. Several come as overloads that identify the
 * object either by bucket and object key or by a URL, file path or stream.
 */
using Autodesk.Http.Fluent;
using Autodesk.Storage.Client.Entities;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Plant.MiscClient
{
  /// <summary>
  /// Plant Misc OSS Client.
  /// </summary>
  public interface IPlantMiscClient
  {
    /// <summary>
    /// The properties dictionary defaults to null, so callers may leave it out.
    /// </summary>
    Task<JsonResponse<CreateSignedResourcesDetails>> CreateSignedResourcesAsync(CreateSignedResourcesRequest request, IDictionary<string, object> properties = null, CancellationToken cancellationToken = default);
    Task<UploadSignedResourceResponse> UploadSignedResourcesAsync(string signedUrl,string filepath, CancellationToken cancellationToken = default);
    Task DownloadFileAsync(string bucket, string objkey, string filename, CancellationToken cancellationToken = default);
    Task DownloadSignedResourceAsync(string url, string filename, CancellationToken cancellationToken = default);
    Task CallGDPRCallbackAsync(string callbackUrl, object data, CancellationToken cancellationToken = default);
    /// <summary>
    /// Region defaults to "US" when the caller does not give one.
    /// </summary>
    Task<JsonResponse<IEnumerable<string>>> GetBim360AccountsHQ(string userId, string region = "US", CancellationToken cancellationToken = default);
    Task<OSSDirectS3UploadResource> OSSCreateDirectS3UploadUrlsAsync(string uploadKey, string bucket, string objkey, int parts, CancellationToken cancellationToken = default);
    Task<OSSDirectS3DownloadResource> OSSCreateDirectS3DownloadUrlAsync(string bucket, string objkey, CancellationToken cancellationToken = default);
    /// <summary>
    /// This overload takes a single URL in place of the bucket and object key pair.
    /// </summary>
    Task<OSSDirectS3DownloadResource> OSSCreateDirectS3DownloadUrlAsync(string uploadUrl, CancellationToken cancellationToken = default);
    Task<string> OSSDirectS3UploadAsync(string bucket, string objkey, string filename, CancellationToken cancellationToken = default);
    /// <summary>
    /// In the stream overload the caller passes the byte length separately, since a stream need not
    /// expose its length.
    /// </summary>
    Task<string> OSSDirectS3UploadAsync(string bucket, string objkey, Stream input, long length, CancellationToken cancellationToken = default);
    /// <summary>
    /// Takes the same resource type that OSSCreateDirectS3UploadUrlsAsync returns.
    /// </summary>
    Task OSSCompleteDirectS3UploadAsync(OSSDirectS3UploadResource rr, CancellationToken cancellationToken = default);
    Task OSSDirectS3DownloadAsync(OSSDirectS3UploadResource rr, string filename, CancellationToken cancellationToken = default);
    Task OSSDirectS3DownloadAsync(string bucket, string objkey, string filename, CancellationToken cancellationToken = default);
  }
  /// <summary>
  /// Custom for signed response
  /// </summary>
  public class UploadSignedResourceResponse
  {
    /// <summary>
    /// Each property maps to the camel-case JSON name given in its attribute, so the C# property
    /// names can change without affecting deserialization.
    /// </summary>
    [JsonProperty("bucketKey")]
    public string BucketKey { get; set; }
    [JsonProperty("objectId")]
    public string ObjectId { get; set; }
    [JsonProperty("objectKey")]
    public string ObjectKey { get; set; }
    [JsonProperty("sha1")]
    public string Sha1 { get; set; }
    /// <summary>
    /// Size is typed as a string, not a number.
    /// </summary>
    [JsonProperty("size")]
    public string Size { get; set; }
    [JsonProperty("contentType")]
    public string ContentType { get; set; }
    [JsonProperty("location")]
    public string Location { get; set; }
  }
}

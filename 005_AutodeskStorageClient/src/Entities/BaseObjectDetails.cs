using Newtonsoft.Json;

namespace Autodesk.Storage.Client.Entities;

/// <summary>
/// Represents details shared amongst the initial object creation as well as fetching the current status of that object
/// </summary>
public class BaseObjectDetails
{
    /// <summary>
    /// Gets or sets the name of the bucket containing this object.
    /// </summary>
    [JsonProperty("bucketKey", NullValueHandling = NullValueHandling.Ignore)]
    public string BucketKey { get; set; }

    /// <summary>
    /// Gets or sets the unique URN that references the object
    /// </summary>
    [JsonProperty("objectId", NullValueHandling = NullValueHandling.Ignore)]
    public string ObjectId { get; set; }

    /// <summary>
    /// Gets or sets the name of this object relative to the root of the containing bucket.
    /// </summary>
    [JsonProperty("objectKey", NullValueHandling = NullValueHandling.Ignore)]
    public string ObjectKey { get; set; }

    /// <summary>
    /// Gets or sets the size of the object, in bytes.
    /// </summary>
    [JsonProperty("size", NullValueHandling = NullValueHandling.Ignore)]
    public long Size { get; set; }

    /// <summary>
    /// Gets or sets the mime type of the object.
    /// </summary>
    [JsonProperty("contentType", NullValueHandling = NullValueHandling.Ignore)]
    public string ContentType { get; set; }

    /// <summary>
    /// Gets or sets a link to this resource on OSS.
    /// </summary>
    [JsonProperty("location", NullValueHandling = NullValueHandling.Ignore)]
    public string Location { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this object or part has been quarantined by the scanning service.
    /// </summary>
    [JsonProperty("quarantined", NullValueHandling = NullValueHandling.Ignore)]
    public bool Quarantined { get; set; }
}

using Newtonsoft.Json;

namespace Autodesk.Storage.Client.Entities;

/// <summary>
/// Describes an individual Logical Bucket with, if requested, details pertaining to the current credentials
/// </summary>
public class BucketDetails : ListBucketDetails
{
    /// <summary>
    /// Gets or sets the AppHarbour unique identifier for the owner of this bucket.
    /// </summary>
    [JsonProperty("bucketOwner", NullValueHandling = NullValueHandling.Ignore)]
    public string BucketOwner { get; set; }

    /// <summary>
    /// Gets or sets the caller's current permissions to access this bucket
    /// </summary>
    [JsonProperty("permissions", NullValueHandling = NullValueHandling.Ignore)]
    public Permission[] Permissions { get; set; }
}

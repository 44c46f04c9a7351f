using System.Collections.Generic;
using Autodesk.Extensions.Json.Converters;
using Newtonsoft.Json;

namespace Autodesk.Storage.Client.Entities;

/// <summary>
/// Represents a request to create a bucket.
/// </summary>
public class CreateBucketRequest
{
    /// <summary>
    /// Gets or sets the name of the bucket to create.
    /// </summary>
    [JsonProperty("bucketKey", Required = Required.Always)]
    public string BucketKey { get; set; }

    /// <summary>
    /// Gets or sets the retention policy for all objects created in this bucket.
    /// </summary>
    [JsonProperty("policyKey", Required = Required.Always)]
    [JsonConverter(typeof(JsonEnumStringConverter))]
    public PolicyKey PolicyKey { get; set; }

    /// <summary>
    /// Gets or sets the permissions to assign to the created buckets.
    /// </summary>
    [JsonProperty("allow", NullValueHandling = NullValueHandling.Ignore)]
    public IEnumerable<Permission> Allow { get; set; }

    /// <summary>
    /// Gets or sets the region in which to create the bucket.
    /// </summary>
    [JsonIgnore]
    public BucketRegion Region { get; set; }
}

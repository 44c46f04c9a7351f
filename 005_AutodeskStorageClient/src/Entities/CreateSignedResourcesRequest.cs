using System.Collections.Generic;
using Autodesk.Http.DevPortal;
using Newtonsoft.Json;

namespace Autodesk.Storage.Client.Entities;

/// <summary>
/// Defines the limitations of a signed download or upload.
/// </summary>
public class CreateSignedResourcesRequest
{
    /// <summary>
    /// Gets or sets the name of the bucket with the referenced resource.
    /// </summary>
    [JsonIgnore]
    public string BucketKey { get; set; }

    /// <summary>
    /// Gets or sets the name of the object relative to the bucket.
    /// </summary>
    [JsonIgnore]
    public string ObjectKey { get; set; }

    /// <summary>
    /// Gets or sets the header used to pass specific claim scope into a method call.
    /// </summary>
    [JsonIgnore]
    public AcmSession AcmSession { get; set; }

    /// <summary>
    /// Gets or sets the expiration duration (in minutes) of the signed resource
    /// </summary>
    [JsonProperty("minutesExpiration", Required = Required.Default)]
    public uint MinutesExpiration { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [single use].
    /// </summary>
    [JsonProperty("singleUse", Required = Required.Default)]
    public bool SingleUse { get; set; }

    /// <summary>
    /// Gets or sets the content type to sign for upload (https://en.wikipedia.org/wiki/Media_type).
    /// </summary>
    [JsonProperty("contentType", Required = Required.Default)]
    public string ContentType { get; set; }

    /// <summary>
    /// Gets or sets the content disposition.
    /// </summary>
    [JsonProperty("contentDisposition", Required = Required.Default)]
    public string ContentDisposition { get; set; }

    /// <summary>
    /// Gets or sets the allowed IP addresses in CIDR notation (xxx.xxx.xxx.xxx/yy).
    /// </summary>
    [JsonProperty("allowedIpAddresses", Required = Required.Default)]
    public IEnumerable<string> AllowedIpAddresses { get; set; }
}

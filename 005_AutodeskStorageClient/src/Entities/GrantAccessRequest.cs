using System.Collections.Generic;
using Newtonsoft.Json;

namespace Autodesk.Storage.Client.Entities;

/// <summary>
/// Raw definition of the Grant Access request
/// </summary>
public class GrantAccessRequest
{
    /// <summary>
    /// Gets or sets the bucket to change permissions on.
    /// </summary>
    [JsonIgnore]
    public string BucketKey { get; set; }

    /// <summary>
    /// Gets or sets the descriptors of users and granted permissions.
    /// </summary>
    [JsonProperty("allow", Required = Required.Always)]
    public IEnumerable<Permission> Allow { get; set; }
}

/// <summary>
/// Raw definition of the Grant Access response
/// </summary>
public class GrantAccessResponse
{
    /// <summary>
    /// Gets or sets the full set of permissions on the target bucket.
    /// </summary>
    [JsonProperty("permissions", Required = Required.Always)]
    public IEnumerable<Permission> Permissions { get; set; }
}

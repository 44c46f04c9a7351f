using Newtonsoft.Json;

namespace Autodesk.Storage.Client.Entities;

/// <summary>
/// Details specific to the state after creating an empty object intent.
/// </summary>
public class CreatedObjectDetails : BaseObjectDetails
{
    /// <summary>
    /// Gets or sets the SHA1 OID of this object.
    /// </summary>
    [JsonProperty("sha1", NullValueHandling = NullValueHandling.Ignore)]
    public string Sha1 { get; set; }
}

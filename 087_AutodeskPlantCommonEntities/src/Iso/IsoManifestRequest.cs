/*
 * A manifest request for one PCF file URN plus the hosted flag. Both keys are required; Id uses
 * its C# name.
 */
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities.Iso
{
    public class IsoManifestRequest
    {
        public string Id { get; set; } = string.Empty;

        [JsonProperty("iso-pcf-file-urn", Required = Required.Always)]
        public string PCFFileUrn { get; set; } = string.Empty;

        [JsonProperty("iso-is-project-hosted", Required = Required.Always)]
        public bool IsoIsoProjectHosted { get; set; }
    }
}

/*
 * A request naming a download URN and whether the project is hosted. Both keys are required; Id
 * travels under its C# name.
 */
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities.Iso
{
    public class IsoDownloadContentRequest
    {
        public string Id { get; set; } = string.Empty;

        [JsonProperty("iso-download-urn", Required = Required.Always)]
        public string Urn { get; set; } = string.Empty;

        [JsonProperty("iso-is-project-hosted", Required = Required.Always)]
        public bool IsoIsoProjectHosted { get; set; }
    }
}

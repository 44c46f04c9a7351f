/*
 * A manifest result holding a URN, a list of sub-URNs, and success, status and progress values,
 * all carried as strings.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities.Iso
{
    public class IsoManifestResponse
    {
        public string? Id { get; set; }

        /// <summary>
        /// Despite the nullable annotations, Required.Always makes Newtonsoft reject JSON where any
        /// of these keys is missing or null.
        /// </summary>
        [JsonProperty("iso-manifest-urn", Required = Required.Always)]
        public string? Urn { get; set; }

        [JsonProperty("iso-manifest-sub-urns", Required = Required.Always)]
        public IEnumerable<string>? SubUrns { get; set; }

        [JsonProperty("iso-manifest-success", Required = Required.Always)]
        public string? Success { get; set; }

        [JsonProperty("iso-manifest-status", Required = Required.Always)]
        public string? Status { get; set; }

        [JsonProperty("iso-manifest-progress", Required = Required.Always)]
        public string? Progress { get; set; }
    }
}

/*
 * Result of a check-out: the host project id plus a ProjectFileDetail per file, both
 * Required.Always, so a reply that is missing either key or holds null for it fails to
 * deserialize.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Autodesk.Plant.Common.Entities
{
    public class CheckOutProjectItemsResponse
    {
        public string PlantProjectId { get; set; }

        [JsonProperty(PropertyName = "host-project-id", Required = Required.Always)]
        public string HostProjectId { get; set; }

        [JsonProperty(PropertyName = "files", Required = Required.Always)]
        public List<ProjectFileDetail> Files { get; set; } = new List<ProjectFileDetail>();
    }
}

/*
 * Result of checking in project items: the host project id and a ProjectFileDetail per file are
 * required, while the namespace and bucket may be omitted.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Autodesk.Plant.Common.Entities
{
    public class CheckInProjectItemsResponse
    {
        public string PlantProjectId { get; set; }

        [JsonProperty(PropertyName = "acm-namespace")]
        public string AcmNamespace { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "bucket")]
        public string BucketKey { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "host-project-id", Required = Required.Always)]
        public string HostProjectId { get; set; }

        [JsonProperty(PropertyName = "files", Required = Required.Always)]
        public List<ProjectFileDetail> Files { get; set; } = new List<ProjectFileDetail>();
    }
}

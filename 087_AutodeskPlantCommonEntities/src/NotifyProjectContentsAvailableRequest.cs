/*
 * Request and reply for reporting that project contents are available. The request lists file URNs
 * as a required set and may add ProjectFile entries. The reply returns a required
 * ProjectFileDetail list for the host project.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Autodesk.Plant.Common.Entities
{
    public class NotifyProjectContentsAvailableRequest
    {
        public string PlantProjectId { get; set; }

        [JsonProperty(PropertyName = "host-project-id", Required = Required.Always)]
        public string HostProjectId { get; set; }

        [JsonProperty(PropertyName = "file-urns", Required = Required.Always)]
        public HashSet<string> FileUrns { get; set; } = new HashSet<string>();

        /// <summary>
        /// Optional and initialized empty, so omitting the key gives an empty list rather than
        /// null.
        /// </summary>
        [JsonProperty(PropertyName = "files", Required = Required.Default)]
        public List<ProjectFile> Files { get; set; } = new List<ProjectFile>();
    }

    public class NotifyProjectContentsAvailableResponse
    {
        public string PlantProjectId { get; set; }

        [JsonProperty(PropertyName = "host-project-id", Required = Required.Always)]
        public string HostProjectId { get; set; }

        [JsonProperty(PropertyName = "files", Required = Required.Always)]
        public List<ProjectFileDetail> Files { get; set; } = new List<ProjectFileDetail>();
    }
}

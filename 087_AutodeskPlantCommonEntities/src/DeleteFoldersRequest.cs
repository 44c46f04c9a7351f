/*
 * Request listing the folder URNs to delete from a host project; both keys are required, and
 * repeated URNs collapse into one set entry.
 */
using Autodesk.Plant.Common.Utils;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Autodesk.Plant.Common.Entities
{
    public class DeleteFoldersRequest
    {
        public string PlantProjectId { get; set; }

        [JsonProperty(PropertyName = "host-project-id", Required = Required.Always)]
        public string HostProjectId { get; set; }

        [JsonProperty(PropertyName = "folder-urns", Required = Required.Always)]
        public HashSet<string> FolderUrns { get; set; } = new HashSet<string>();
    }
}

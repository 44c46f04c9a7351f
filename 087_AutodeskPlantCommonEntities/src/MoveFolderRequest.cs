/*
 * Moves one folder, given by URN, under a target folder sent as parent-urn, the same key
 * ProjectFolder uses for its parent; every mapped key is required.
 */
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities
{
    public class MoveFolderRequest
    {
        public string PlantProjectId { get; set; }

        [JsonProperty(PropertyName = "host-project-id", Required = Required.Always)]
        public string HostProjectId { get; set; }

        [JsonProperty(PropertyName = "folder-urn", Required = Required.Always)]
        public string FolderUrn { get; set; }

        [JsonProperty(PropertyName = "parent-urn", Required = Required.Always)]
        public string TargetFolderUrn { get; set; }
    }

}

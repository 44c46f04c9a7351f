/*
 * Moves one file, identified by its URN, under a target folder. The target travels under the JSON
 * key parent-urn, and all three mapped keys are required.
 */
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities
{
    public class MoveFileRequest
    {
        public string PlantProjectId { get; set; }

        [JsonProperty(PropertyName = "host-project-id",Required = Required.Always)]
        public string HostProjectId { get; set; }

        [JsonProperty(PropertyName = "file-urn",Required = Required.Always)]
        public string FileUrn { get; set; }

        [JsonProperty(PropertyName = "parent-urn",Required = Required.Always)]
        public string TargetFolderUrn { get; set; }
    }

}

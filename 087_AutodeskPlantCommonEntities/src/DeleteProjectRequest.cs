/*
 * Names the project to delete by host project id and root folder URN, both required;
 * PlantProjectId carries no JSON attribute.
 */
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities
{
    public class DeleteProjectRequest
    {
        public string PlantProjectId { get; set; }

        [JsonProperty(PropertyName = "host-project-id", Required = Required.Always)]
        public string HostProjectId { get; set; }

        [JsonProperty(PropertyName = "project-root-folder-urn", Required = Required.Always)]
        public string ProjectRootFolderUrn { get; set; }
    }

}

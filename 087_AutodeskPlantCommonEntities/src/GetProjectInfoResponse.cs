/*
 * Basic project information: host project id, root folder URN and name, each required, plus a
 * PlantProjectId that has no JSON name.
 */
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities
{
    public class GetProjectInfoResponse
    {
        public string PlantProjectId { get; set; }

        [JsonProperty(PropertyName = "host-project-id", Required = Required.Always)]
        public string HostProjectId { get; set; }

        [JsonProperty(PropertyName = "project-root-folder-urn", Required = Required.Always)]
        public string ProjectRootFolderUrn { get; set; }

        [JsonProperty(PropertyName = "project-name", Required = Required.Always)]
        public string ProjectName { get; set; }

    }

}

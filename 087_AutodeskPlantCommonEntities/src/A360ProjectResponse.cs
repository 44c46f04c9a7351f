/*
 * Holds a host project as read from JSON. Name, owner id and BIM project type must be present, or
 * deserialization throws.
 */
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities
{
    public class A360ProjectResponse
    {
        public string A360ProjectId { get; set; }

        public string Scopes { get; set; }

        [JsonProperty("host-project-name", Required = Required.Always)]
        public string Name { get; set; }

        /// <summary>
        /// Required.Default lets the root folder URN be missing or null.
        /// </summary>
        [JsonProperty("a360-project-root-urn", Required = Required.Default)]
        public string ProjectRootFolderUrn { get; set; }

        [JsonProperty("a360-project-owner-id", Required = Required.Always)]
        public string ProjectOwnerId { get; set; }

        [JsonProperty("a360-bim-project-type", Required = Required.Always)]
        public string BimProjectType { get; set; }
    }
}

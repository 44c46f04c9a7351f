using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities
{
    /// <summary>
    /// Request to rename a folder; both the technical name and the user label are sent together.
    /// </summary>
    public class RenameFolderRequest
    {
        /// <summary>
        /// Has no JsonProperty, so it serializes under its own name and is optional when read.
        /// </summary>
        public string PlantProjectId { get; set; }

        /// <summary>
        /// host-project-id
        /// </summary>
        [JsonProperty("host-project-id", Required = Required.Always)]
        public string HostProjectId { get; set; }
        /// <summary>
        /// folder-urn
        /// </summary>
        [JsonProperty("folder-urn", Required = Required.Always)]
        public string FolderUrn { get; set; }
        /// <summary>
        /// folder-name - technical name given by Autodesk
        /// </summary>
        [JsonProperty("folder-name", Required = Required.Always)]
        public string NewName { get; set; }

        /// <summary>
        /// folder-title - label given by user
        /// </summary>
        [JsonProperty("folder-title", Required = Required.Always)]
        public string NewTitle { get; set; }
    }
}

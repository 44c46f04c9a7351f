using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities
{
    /// <summary>
    /// Request to rename a file; both the technical name and the user label are sent together.
    /// </summary>
    public class RenameFileRequest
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
        /// file-urn
        /// </summary>
        [JsonProperty("file-urn", Required = Required.Always)]
        public string FileUrn { get; set; }
        /// <summary>
        /// file-name - technical name given by Autodesk
        /// </summary>
        [JsonProperty("file-name", Required = Required.Always)]
        public string NewName { get; set; }

        /// <summary>
        /// file-title - label given by user
        /// </summary>
        [JsonProperty("file-title", Required = Required.Always)]
        public string NewTitle { get; set; }
    }
}

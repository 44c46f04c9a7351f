using System.Collections.Generic;
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities
{
    /// <summary>
    /// The model for the schema of AddNewFilesRequest
    /// </summary>
    public class AddNewFilesRequest
    {
        /// <summary>
        /// No attribute, so it is bound under its property name; host-project-id and files must be
        /// present.
        /// </summary>
        public string PlantProjectId { get; set; }

        /// <summary>
        /// Get or set host project Id
        /// </summary>
        [JsonProperty("host-project-id", Required = Required.Always)]
        public string HostProjectId { get; set; }

        /// <summary>
        /// Get or set file list
        /// </summary>
        [JsonProperty("files", Required = Required.Always)]
        public List<ProjectFile> Files { get; set; } = new List<ProjectFile>();
    }
}

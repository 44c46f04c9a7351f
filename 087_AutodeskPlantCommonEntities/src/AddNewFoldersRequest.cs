using System.Collections.Generic;
using Autodesk.Plant.Common.Exceptions;
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities
{
    /// <summary>
    /// The model for the schema of AddNewFoldersRequest
    /// </summary>
    public class AddNewFoldersRequest
    {
        /// <summary>
        /// No attribute, so default mapping applies. The folder list starts empty but must still be
        /// in the payload.
        /// </summary>
        public string PlantProjectId { get; set; }

        /// <summary>
        /// Get or set host project id
        /// </summary>
        [JsonProperty("host-project-id", Required = Required.Always)]
        public string HostProjectId { get; set; }

        /// <summary>
        /// Get or set folders
        /// </summary>
        [JsonProperty("folders", Required = Required.Always)]
        public List<ProjectFolder> Folders { get; set; } = new List<ProjectFolder>();
    }
}

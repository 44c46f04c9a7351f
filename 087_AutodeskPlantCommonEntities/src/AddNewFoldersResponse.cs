using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities
{
    public class AddNewFoldersResponse
    {
        /// <summary>
        /// Output model; folders starts empty so serialization always includes the required array.
        /// </summary>
        public string PlantProjectId { get; set; }

        /// <summary>
        /// Get or set host project id
        /// </summary>
        [JsonProperty("host-project-id", Required = Required.Always)]
        public string HostProjectId { get; set; }

        /// <summary>
        /// Array of folder results
        /// </summary>
        [JsonProperty("folders", Required = Required.Always)]
        public List<ProjectFolderDetail> Folders { get; set; } = new List<ProjectFolderDetail>();
    }
}

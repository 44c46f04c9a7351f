using System.Collections.Generic;
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities
{
    /// <summary>
    /// The model for the schema of CheckInProjectItemsRequest
    /// </summary>
    public class CheckInProjectItemsRequest
    {
        /// <summary>
        /// No attribute, so default mapping. Only honor-checkedout-status is optional and defaults
        /// to false.
        /// </summary>
        public string PlantProjectId { get; set; }

        /// <summary>
        /// Get or set host project id
        /// </summary>
        [JsonProperty("host-project-id", Required = Required.Always)]
        public string HostProjectId { get; set; }

        /// <summary>
        /// Specify whether to use the checked out status for the given file, if file is found
        /// to be checked out but checkedOutBy is not same as user, then API will return error as file 
        /// not checked out by current user.
        /// </summary>
        [JsonProperty("honor-checkedout-status", Required = Required.Default)]
        public bool HonorCheckedOutStatus { get; set; } 

        /// <summary>
        /// Get or set file list
        /// </summary>
        [JsonProperty("files", Required = Required.Always)]
        public List<ProjectFile> Files { get; set; } = new List<ProjectFile>();
    }
}

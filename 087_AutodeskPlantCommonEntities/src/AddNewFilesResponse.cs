using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities
{
    public class AddNewFilesResponse
    {
        /// <summary>
        /// No attribute, so it is serialized under its property name. The namespace and bucket may
        /// be absent.
        /// </summary>
        public string PlantProjectId { get; set; }

        /// <summary>
        /// Get or set host project id
        /// </summary>
        [JsonProperty("host-project-id", Required = Required.Always)]
        public string HostProjectId { get; set; }

        /// <summary>
        /// ACM namespace
        /// </summary>
        [JsonProperty("acm-namespace")]
        public string AcmNamespace { get; set; }

        /// <summary>
        /// The bucket key where the file is stored
        /// </summary>
        [JsonProperty("bucket")]
        public string BucketKey { get; set; }

        /// <summary>
        /// Array of file results
        /// </summary>
        [JsonProperty("files", Required = Required.Always)]
        public List<ProjectFileDetail> Files { get; set; } = new List<ProjectFileDetail>();
    }
}

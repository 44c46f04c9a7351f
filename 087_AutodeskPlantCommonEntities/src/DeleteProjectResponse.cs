/*
 * Reply to a project deletion, with the storage namespace, the bucket and the set of storage
 * object keys tied to the project.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Autodesk.Plant.Common.Entities
{
    public class DeleteProjectResponse
    {
        public string PlantProjectId { get; set; }

        [JsonProperty(PropertyName = "acm-namespace")]
        public string AcmNamespace { get; set; }

        [JsonProperty(PropertyName = "bucket")]
        public string BucketKey { get; set; }

        [JsonProperty(PropertyName = "host-project-id", Required = Required.Always)]
        public string HostProjectId { get; set; }

        /// <summary>
        /// Required, so a reply without this key fails to deserialize; repeated keys collapse to
        /// one entry.
        /// </summary>
        [JsonProperty(PropertyName = "file-storage-objects", Required = Required.Always)]
        public HashSet<string> StorageKeys { get; set; } = new HashSet<string>();

    }

}

/*
 * Request and reply for a folder permission check. The request lists folder URNs and permission
 * names for a host project, and the reply returns one FolderPermissionStatus per folder. Every
 * mapped key is Required.Always.
 */
using Autodesk.Plant.Common.Utils;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Autodesk.Plant.Common.Entities
{
    public class CheckPermissionsRequest
    {
        [JsonProperty(PropertyName = "host-project-id", Required = Required.Always)]
        public string HostProjectId { get; set; }

        /// <summary>
        /// Being a set, duplicate folder URNs deserialize to a single entry; for example a, a, b
        /// gives two entries.
        /// </summary>
        [JsonProperty(PropertyName= "folder-urns",Required = Required.Always)]
        public HashSet<string> FolderUrns { get; set; } = new HashSet<string>();

        [JsonProperty(PropertyName = "permissions",Required = Required.Always)]
        public List<string> RequiredPermissions { get; set; } = new List<string>();
    }

    public class FolderPermissionStatus
    {
        [JsonProperty(PropertyName = "folder-urn", Required = Required.Always)]
        public string FolderUrn { get; set; }

        /// <summary>
        /// Read and written under the key status-message, not status.
        /// </summary>
        [JsonProperty(PropertyName = "status-message", Required = Required.Always)]
        public string Status { get; set; }
    }

    public class CheckPermissionsResponse
    {
        [JsonProperty(PropertyName = "folders", Required = Required.Always)]
        public List<FolderPermissionStatus> FolderPermissions { get; set; } = new List<FolderPermissionStatus>();
    }
}

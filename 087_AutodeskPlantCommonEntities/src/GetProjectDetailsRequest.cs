/*
 * Request and reply for reading a project's details. The request names the host project and the
 * hub. The reply returns the project name, folder URN and host project id, plus an optional
 * storage namespace, bucket and folder and file lists.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Autodesk.Plant.Common.Entities
{

    public class GetProjectDetailsRequest
    {
        public string PlantProjectId { get; set; }

        [JsonProperty(PropertyName = "host-project-id", Required = Required.Always)]
        public string HostProjectId { get; set; }

        /// <summary>
        /// Sent as a360-hub-id and Required.Always, so a null hub id fails both serialization and
        /// deserialization.
        /// </summary>
        [JsonProperty(PropertyName = "a360-hub-id", Required = Required.Always)]
        public string HubId { get; set; }
    }

    public class GetProjectDetailsResponse
    {
        public string PlantProjectId { get; set; }

        [JsonProperty(PropertyName = "acm-namespace")]
        public string AcmNamespace { get; set; }

        [JsonProperty(PropertyName = "bucket")]
        public string BucketKey { get; set; }

        [JsonProperty(PropertyName = "host-project-id", Required = Required.Always)]
        public string HostProjectId { get; set; }

        /// <summary>
        /// No initializer here, so an omitted folders or files key leaves the list null, and
        /// callers must check before iterating.
        /// </summary>
        [JsonProperty(PropertyName = "folders", Required = Required.Default)]
        public List<ProjectTreeDetail> ProjectFolders { get; set; }

        [JsonProperty(PropertyName = "files", Required = Required.Default)]
        public List<ProjectFileDetail> Files { get; set; }

        [JsonProperty(PropertyName = "project-name", Required = Required.Always)]
        public string ProjectName { get; set; }

        [JsonProperty(PropertyName = "project-folder-urn", Required = Required.Always)]
        public string ProjectFolderUrn { get; set; }

    }

}

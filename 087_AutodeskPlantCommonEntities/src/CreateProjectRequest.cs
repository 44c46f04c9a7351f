/*
 * Request and reply for creating a project. The request carries the name, the root folder URN and
 * optional folders and files. The reply repeats the name and root URN and adds the host project,
 * storage namespace, bucket, project folder URN and detailed folders and files. Required.Default
 * keys may be absent, while Required.Always keys must be present and non-null on both read and
 * write.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Autodesk.Plant.Common.Entities
{

    public class CreateProjectRequest
    {
        public string CloudProjectId { get; set; }

        [JsonProperty(PropertyName = "project-hub-id", Required = Required.Default)]
        public string ProjectHubId { get; set; }

        public string HostProjectId { get; set; }

        [JsonProperty(PropertyName = "folders",Required = Required.Default)]
        public List<ProjectTree> Folders { get; set; } = new List<ProjectTree>();

        [JsonProperty(PropertyName = "files",Required = Required.Default)]
        public List<ProjectFile> Files { get; set; } = new List<ProjectFile>();

        [JsonProperty(PropertyName = "project-name", Required = Required.Always)]
        public string ProjectName { get; set; }

        [JsonProperty(PropertyName = "project-root-folder-urn",Required = Required.Always)]
        public string ProjectRootFolderUrn { get; set; }
    }

    public class CreateProjectResponse
    {
        public string PlantProjectId { get; set; }

        [JsonProperty(PropertyName = "host-project-id", Required = Required.Always)]
        public string HostProjectId { get; set; }

        [JsonProperty(PropertyName = "acm-namespace")]
        public string AcmNamespace { get; set; }

        [JsonProperty(PropertyName = "bucket")]
        public string BucketKey { get; set; }

        [JsonProperty(PropertyName = "folders", Required = Required.Default)]
        public List<ProjectTreeDetail> ProjectFolders { get; set; } = new List<ProjectTreeDetail>();

        [JsonProperty(PropertyName = "files", Required = Required.Default)]
        public List<ProjectFileDetail> Files { get; set; } = new List<ProjectFileDetail>();

        [JsonProperty(PropertyName = "project-name", Required = Required.Always)]
        public string ProjectName { get; set; }

        [JsonProperty(PropertyName = "project-root-folder-urn",Required = Required.Always)]
        public string ProjectRootFolderUrn { get; set; }

        /// <summary>
        /// Required on the reply and kept separate from the root folder URN above.
        /// </summary>
        [JsonProperty(PropertyName = "project-folder-urn",Required = Required.Always)]
        public string ProjectFolderUrn { get; set; }
    }
}

/*
 * Reply after editing a folder. It returns one ProjectFolderDetail under the required folder key,
 * beside the required host project id and the optional namespace and bucket.
 */
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities
{
    public class EditFolderResponse
    {
        public string PlantProjectId { get; set; }

        [JsonProperty(PropertyName = "acm-namespace")]
        public string AcmNamespace { get; set; }

        [JsonProperty(PropertyName = "bucket")]
        public string BucketKey { get; set; }

        [JsonProperty(PropertyName = "host-project-id", Required = Required.Always)]
        public string HostProjectId { get; set; }

        [JsonProperty(PropertyName = "folder", Required = Required.Always)]
        public ProjectFolderDetail Folder { get; set; }
    }

}

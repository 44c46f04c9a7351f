/*
 * Reply after editing a file. It returns a single ProjectFileDetail rather than a list, plus the
 * host project id, both required, and an optional storage namespace and bucket.
 */
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities
{
    public class EditFileResponse
    {
        public string PlantProjectId { get; set; }

        [JsonProperty(PropertyName = "acm-namespace")]
        public string AcmNamespace { get; set; }

        [JsonProperty(PropertyName = "bucket")]
        public string BucketKey { get; set; }

        [JsonProperty(PropertyName = "host-project-id", Required = Required.Always)]
        public string HostProjectId { get; set; }

        [JsonProperty(PropertyName = "file", Required = Required.Always)]
        public ProjectFileDetail File { get; set; }

    }

}

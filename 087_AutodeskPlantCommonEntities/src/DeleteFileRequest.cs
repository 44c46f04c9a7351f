/*
 * Identifies one stored object to delete by object key, namespace and bucket; only the last two
 * have JSON names.
 */
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities
{
    public class DeleteFileRequest
    {
        public string ObjectKey { get; set; }

        [JsonProperty(PropertyName = "acm-namespace")]
        public string AcmNamespace { get; set; }

        [JsonProperty(PropertyName = "bucket")]
        public string BucketKey { get; set; }
    }

}

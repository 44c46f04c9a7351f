/*
 * A storage allocation with a namespace, a bucket and a required URN array that starts empty, so a
 * new instance serializes without nulls.
 */
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities.Iso
{
    public class IsoStorageAllocation 
    {
        [JsonProperty("iso-storage-acm-namespace")]
        public string AcmNamespace { get; set; } = string.Empty;


        [JsonProperty("iso-storage-urn", Required = Required.Always)]
        public string[] Urn { get; set; } = new string[]{};


        [JsonProperty("iso-storage-oss-bucket")]
        public string Bucket { get; set; } = string.Empty;
    }
}

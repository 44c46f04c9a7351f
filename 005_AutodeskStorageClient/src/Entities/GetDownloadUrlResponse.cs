// Written for the entity a caller of the first commit (052's PlantMiscClient) reads: the URL an object is downloaded from, with no sign-in.
using Newtonsoft.Json;

namespace Autodesk.Storage.Client.Entities
{
    public class GetDownloadUrlResponse
    {
        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("size")]
        public long Size { get; set; }

        [JsonProperty("sha1")]
        public string Sha1 { get; set; }
    }
}

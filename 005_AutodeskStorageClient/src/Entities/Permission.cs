/*
 * One access grant: an auth id and its level, written to JSON as full, read or write.
 */
using Autodesk.Extensions.Json.Converters;
using Newtonsoft.Json;

namespace Autodesk.Storage.Client.Entities
{
    public class Permission
    {
        [JsonProperty("authId", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string AuthId { get; set; }

        /// <summary>
        /// The converter writes the attribute string, not the enum's number.
        /// </summary>
        [JsonProperty("access", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(JsonEnumStringConverter))]
        public StorageAccessKey Access { get; set; }
    }
}

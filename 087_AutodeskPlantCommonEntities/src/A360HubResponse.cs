/*
 * Holds an A360 hub as read from JSON with Newtonsoft.Json. Name, edition and region must be
 * present, while display region and the supported flag are optional.
 */
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities
{
    public class A360HubResponse
    {
        /// <summary>
        /// Has no attribute, so it is bound by its property name.
        /// </summary>
        public string A360HubId { get; set; }

        [JsonProperty("a360-hub-name", Required = Required.Always)]
        public string Name { get; set; }

        [JsonProperty("a360-hub-edition", Required = Required.Always)]
        public string Edition { get; set; }

        [JsonProperty("a360-hub-region", Required = Required.Always)]
        public string Region { get; set; }

        [JsonProperty("a360-hub-displayregion")]
        public string DisplayRegion { get; set; }

        [JsonProperty("a360-hub-is-supported")]
        public bool IsSupported { get; set; }
    }
}

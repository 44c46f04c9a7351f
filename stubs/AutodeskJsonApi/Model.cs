// Stands in for the maker's JSON:API library (Autodesk.JsonApi.Model): a document is a list of resources, each with a type, an id and its attributes.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Autodesk.JsonApi.Model
{
    // Written as {"data": [resource, ...]} (see DocumentJsonConverter).
    [JsonConverter(typeof(Serialization.DocumentJsonConverter))]
    public class ApiDocument
    {
        public List<ApiResource> Resources { get; set; } = new List<ApiResource>();

        // The document's top-level links ("self", "next" ...), read from {"links": {"next": {"href": "..."}}}.
        public Dictionary<string, Link> Links { get; set; } = new Dictionary<string, Link>();
    }

    public class ApiResource
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("attributes")]
        public JObject Attributes { get; set; } = new JObject();
    }

    public class Link
    {
        [JsonProperty("href")]
        public string Href { get; set; }
    }
}

// Stands in for the maker's JSON:API library (Autodesk.JsonApi.Serialization): objects to resources and back, documents to JSON and back, and the JSON settings clients use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.JsonApi.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Autodesk.JsonApi.Serialization
{
    public enum JsonPropertyNameCase
    {
        AsDeclared,
        CamelCase,
    }

    public interface ISerializationSettingsProvider
    {
        JsonSerializerSettings CreateJsonSerializerSettings(JsonPropertyNameCase nameCase);
    }

    public class SerializationSettingsProvider : ISerializationSettingsProvider
    {
        // A new settings object each time, so a caller may add its own converters.
        public JsonSerializerSettings CreateJsonSerializerSettings(JsonPropertyNameCase nameCase) => new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            ContractResolver = nameCase == JsonPropertyNameCase.CamelCase ? new CamelCasePropertyNamesContractResolver() : new DefaultContractResolver(),
        };
    }

    public static class JsonApiConvert
    {
        // The object's "Id" property becomes the resource id, its type name the resource type, the rest its attributes.
        // A value that is no object (a list of ids, say) goes in whole under the attribute "items".
        public static ApiResource Serialize(object value, JsonSerializerSettings settings = null)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            var token = JToken.FromObject(value, JsonSerializer.Create(settings ?? new JsonSerializerSettings()));
            var resource = new ApiResource { Type = value is IEnumerable && !(value is string) ? "items" : value.GetType().Name };
            if (token is JObject attributes)
            {
                var id = attributes.Properties().FirstOrDefault(x => string.Equals(x.Name, "Id", StringComparison.OrdinalIgnoreCase));
                resource.Id = (string)id?.Value ?? Guid.NewGuid().ToString();
                id?.Remove();
                resource.Attributes = attributes;
            }
            else
            {
                resource.Id = Guid.NewGuid().ToString();
                resource.Attributes = new JObject { ["items"] = token };
            }

            return resource;
        }

        public static T Deserialize<T>(ApiResource resource, JsonSerializerSettings settings = null)
        {
            if (resource == null) throw new ArgumentNullException(nameof(resource));
            var attributes = (JObject)(resource.Attributes ?? new JObject()).DeepClone();
            if (resource.Id != null && typeof(T).GetProperty("Id") != null) attributes["Id"] = resource.Id;
            return attributes.ToObject<T>(JsonSerializer.Create(settings ?? new JsonSerializerSettings()));
        }
    }

    // Reads and writes a document as {"data": [...]}; "data" may also be one resource or null.
    public class DocumentJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(ApiDocument);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            var root = JObject.Load(reader);
            var data = root["data"];
            var items = data is JArray array ? array.ToList() : data == null || data.Type == JTokenType.Null ? new List<JToken>() : new List<JToken> { data };
            return new ApiDocument
            {
                Resources = items.Select(x => x.ToObject<ApiResource>()).ToList(),
                Links = (root["links"] as JObject)?.ToObject<Dictionary<string, Link>>() ?? new Dictionary<string, Link>(),
            };
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var document = (ApiDocument)value;
            new JObject { ["data"] = new JArray(document.Resources.Select(JObject.FromObject)) }.WriteTo(writer);
        }
    }
}

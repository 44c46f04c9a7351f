// Stands in for the maker's Autodesk.Extensions.Json helpers: enum members written as the text of their attribute.
using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace Autodesk.Extensions.Json
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class JsonEnumStringAttribute : Attribute
    {
        public JsonEnumStringAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public override string ToString() => Value;
    }
}

namespace Autodesk.Extensions.Json.Converters
{
    using Autodesk.Extensions.Json;

    public class JsonEnumStringConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => (Nullable.GetUnderlyingType(objectType) ?? objectType).IsEnum;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            var field = value.GetType().GetField(value.ToString());
            writer.WriteValue(field?.GetCustomAttribute<JsonEnumStringAttribute>()?.Value ?? value.ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var enumType = Nullable.GetUnderlyingType(objectType) ?? objectType;
            if (reader.TokenType == JsonToken.Null) return null;
            var text = reader.Value?.ToString();
            foreach (var field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var name = field.GetCustomAttribute<JsonEnumStringAttribute>()?.Value ?? field.Name;
                if (string.Equals(name, text, StringComparison.OrdinalIgnoreCase) || string.Equals(field.Name, text, StringComparison.OrdinalIgnoreCase))
                {
                    return field.GetValue(null);
                }
            }

            throw new JsonSerializationException($"Unknown {enumType.Name} value '{text}'");
        }
    }
}

namespace Autodesk.Extensions.Json.Serialization
{
    // The JSON settings the clients' factories are handed (the factories keep it; the stand-in's requests use their own defaults).
    public interface IJsonSerializationSettingsProvider
    {
        JsonSerializerSettings Settings { get; }
    }

    public class JsonSerializationSettingsProvider : IJsonSerializationSettingsProvider
    {
        public JsonSerializerSettings Settings { get; } = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
    }
}

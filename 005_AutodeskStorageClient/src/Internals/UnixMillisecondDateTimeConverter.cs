// Written for the first commit's missing class: the entities' dates go over the wire as milliseconds since the Unix epoch.
using System;
using Newtonsoft.Json;

namespace Autodesk.Storage.Client.Internals
{
    public class UnixMillisecondDateTimeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) =>
            objectType == typeof(DateTimeOffset) || objectType == typeof(DateTimeOffset?);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null) writer.WriteNull();
            else writer.WriteValue(((DateTimeOffset)value).ToUnixTimeMilliseconds());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            return DateTimeOffset.FromUnixTimeMilliseconds(Convert.ToInt64(reader.Value));
        }
    }
}

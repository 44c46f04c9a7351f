/*
 * A progress update for one URN. Status is written as its enum name and the rest under their C#
 * property names; the strings and the sub-URN list start empty.
 */
using System.Collections.Generic;

namespace Autodesk.Plant.Common.Entities.Iso
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    public class IsoProgressMessage
    {
        public string? Urn {get; set; } = string.Empty;
        [JsonConverter(typeof(StringEnumConverter))]
        public IsoStatus Status { get; set; }
        public List<string> SubUrns { get; set; } = new List<string>();

        public string Id { get; set; } = string.Empty;

        public string FileName { get; set; } = string.Empty;
    }
}

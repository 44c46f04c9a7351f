/*
 * One entry of an object's deltas: a position, a SHA-1 string and a process type code.
 */
using Newtonsoft.Json;

namespace Autodesk.Storage.Client.Entities
{
    public class ObjectDeltas
    {
        [JsonProperty("position", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public long Position { get; set; }

        [JsonProperty("sha1", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string Sha1 { get; set; }

        /// <summary>
        /// These are value types, so NullValueHandling.Ignore leaves a JSON null at its default:
        /// Position and ProcessType read as 0 when they are null or absent.
        /// </summary>
        [JsonProperty("processType", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public int ProcessType { get; set; }
    }
}

/*
 * Bucket retention policies, written to JSON as transient, temporary or persistent.
 */
using Autodesk.Extensions.Json;

namespace Autodesk.Storage.Client.Entities
{
    public enum PolicyKey
    {
        [JsonEnumString("transient")]
        Transient,
        [JsonEnumString("temporary")]
        Temporary,
        [JsonEnumString("persistent")]
        Persistent
    }
}

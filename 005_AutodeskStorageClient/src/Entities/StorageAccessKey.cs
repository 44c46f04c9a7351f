/*
 * Access levels for a permission, written to JSON as full, read or write.
 */
using Autodesk.Extensions.Json;

namespace Autodesk.Storage.Client.Entities
{
    public enum StorageAccessKey
    {
        [JsonEnumString("full")]
        Full,

        [JsonEnumString("read")]
        Read,

        [JsonEnumString("write")]
        Write
    }
}

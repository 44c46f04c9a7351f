/*
 * The regions a bucket can be placed in; Europe is written to JSON as EMEA, not as its member
 * name.
 */
using Autodesk.Extensions.Json;

namespace Autodesk.Storage.Client
{
    public enum BucketRegion
    {
        [JsonEnumString("US")]
        US,
        [JsonEnumString("EMEA")]
        Europe
    }
}

/*
 * The full details of a stored object. It adds block sizes, deltas and three dates to the fields
 * it inherits from CreatedObjectDetails.
 */
using System;
using Autodesk.Storage.Client.Internals;
using Newtonsoft.Json;

namespace Autodesk.Storage.Client.Entities
{
    public class ObjectDetails : CreatedObjectDetails
    {
        /// <summary>
        /// Both arrays stay null when the response leaves them out, so check them before iterating.
        /// </summary>
        [JsonProperty("blockSizes", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public long[] BlockSizes { get; set; }

        [JsonProperty("deltas", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public ObjectDeltas[] Deltas { get; set; }

        /// <summary>
        /// Each of the three dates comes as Unix milliseconds and is converted to a DateTimeOffset;
        /// each stays null when absent.
        /// </summary>
        [JsonConverter(typeof(UnixMillisecondDateTimeConverter))]
        [JsonProperty("createdDate", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? CreatedDate { get; set; }

        [JsonConverter(typeof(UnixMillisecondDateTimeConverter))]
        [JsonProperty("lastAccessedDate", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? LastAccessedDate { get; set; }

        [JsonConverter(typeof(UnixMillisecondDateTimeConverter))]
        [JsonProperty("lastModifiedDate", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? LastModifiedDate { get; set; }
    }
}

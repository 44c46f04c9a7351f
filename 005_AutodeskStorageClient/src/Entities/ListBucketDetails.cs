/*
 * One bucket in a bucket listing. Each field is optional, and is skipped when it comes as JSON
 * null.
 */
using System;
using Autodesk.Extensions.Json.Converters;
using Autodesk.Storage.Client.Internals;
using Newtonsoft.Json;

namespace Autodesk.Storage.Client.Entities
{
    public class ListBucketDetails
    {
        [JsonProperty("bucketKey", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public string BucketKey { get; set; }

        /// <summary>
        /// Read and written as the strings on PolicyKey's attributes, such as "persistent", rather
        /// than as the enum's number.
        /// </summary>
        [JsonConverter(typeof(JsonEnumStringConverter))]
        [JsonProperty("policyKey", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public PolicyKey PolicyKey { get; set; }

        /// <summary>
        /// The converter turns a Unix millisecond count into a DateTimeOffset; the value stays null
        /// when the field is absent.
        /// </summary>
        [JsonConverter(typeof(UnixMillisecondDateTimeConverter))]
        [JsonProperty("createdDate", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? CreatedDate { get; set; }
    }
}

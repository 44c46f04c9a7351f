/*
 * One page of a bucket listing: the buckets and the link to the next page. NextStartAt pulls the
 * startAt query value out of that link, and ListBucketsRequest.StartAt takes a value of that kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Http;
using Newtonsoft.Json;

namespace Autodesk.Storage.Client.Entities
{
    public class ListBucketsDetails
    {
        [JsonProperty("items", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)] public IEnumerable<ListBucketDetails> Items { get; set; }

        [JsonProperty("next", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)] public string NextPage { get; set; }

        /// <summary>
        /// Never serialized, and worked out again on each read from NextPage.
        /// </summary>
        [JsonIgnore]
        public string NextStartAt
        {
            get
            {
                if (NextPage == null)
                {
                    return null;
                }

                // NextPage must be an absolute URI, since the Uri constructor throws on a relative
                // or malformed link.
                var queryComponents = new UriStringBuilder(new Uri(NextPage, UriKind.Absolute)).QueryComponents;

                // A startAt that is missing or given more than once yields null; for example,
                // ?startAt=a&startAt=b gives two values and so returns null.
                if (queryComponents.TryGetValue("startAt", out var values) && values.Count == 1)
                {
                    return values.Single();
                }

                return null;
            }
        }
    }
}

/*
 * One page of an object listing, with the next-page link and the startAt cursor taken out of it.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json;

namespace Autodesk.Storage.Client.Entities
{
    public class ListObjectDetails
    {
        [JsonProperty("items", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)]
        public IEnumerable<CreatedObjectDetails> Items { get; private set; }

        [JsonProperty("next", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore)] public string Next { get; set; }

        public string StartAt
        {
            get
            {
                // A missing or blank link gives an empty string here, where
                // ListBucketsDetails.NextStartAt gives null.
                if (string.IsNullOrEmpty(Next) || string.IsNullOrWhiteSpace(Next))
                {
                    return string.Empty;
                }

                // Next must be absolute, because the Uri constructor throws on a relative link.
                var uri = new Uri(Next);
                var query = HttpUtility.ParseQueryString(uri.Query);
                // Get returns null when startAt is absent, and joins repeated values with commas.
                var startAt = query.Get("startAt");

                return startAt;
            }
        }
    }
}

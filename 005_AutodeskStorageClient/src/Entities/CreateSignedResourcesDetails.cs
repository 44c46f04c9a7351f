/*
 * The reply to a signed-resource request as Newtonsoft.Json reads it. Reading fails if singleUse
 * or expiration is missing, while signedUrl and allowedIpAddresses may be left out and then stay
 * null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Autodesk.Storage.Client.Entities
{
    public class CreateSignedResourcesDetails
    {
        [JsonProperty("singleUse", Required = Required.Always)]
        public string SingleUse { get; set; }

        [JsonProperty("signedUrl", Required = Required.Default)]
        public Uri SignedUrl { get; set; }

        /// <summary>
        /// Read as a plain long, with no date converter, unlike the date fields elsewhere here.
        /// </summary>
        [JsonProperty("expiration", Required = Required.Always)]
        public long Expiration { get; set; }

        [JsonProperty("allowedIpAddresses")] public IEnumerable<string> AllowedIpAddresses { get; set; }
    }
}

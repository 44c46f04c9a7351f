/*
 * A response listing PCF file entries as string pairs, plus the storage namespace and bucket. Each
 * Tuple serializes as an object with Item1 and Item2, and the list key is required.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities.Iso
{
    public class IsoProcessPCFResponse
    {
        public string? Id {get; set; }

        [JsonProperty("iso-pcf-response-urn-reqestid", Required = Required.Always)]
        public IEnumerable<Tuple<string, string>> PCFFileUrns { get; set; } = new List<Tuple<string, string>>();

        [JsonProperty("iso-pcf-response-acm")]
        public string AcmNamespace { get; set; } = string.Empty;

        [JsonProperty("iso-pcf-response-bucket")]
        public string Bucket { get; set; } = string.Empty;
    }
}

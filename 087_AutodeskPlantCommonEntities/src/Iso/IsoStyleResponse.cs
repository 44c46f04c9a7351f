/*
 * Lists standard and user iso styles separately. Both lists are required keys and start empty, and
 * each entry must meet IsoConfig's own required keys.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities.Iso
{

    public class IsoStyleResponse
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();

        [JsonProperty("iso-standard-styles", Required = Required.Always)]
        public List<IsoConfig> IsoStandardConfigs { get; set; } = new List<IsoConfig>();

        [JsonProperty("iso-user-styles", Required = Required.Always)]
        public List<IsoConfig> IsoUserConfigs { get; set; } = new List<IsoConfig>();
    }
}

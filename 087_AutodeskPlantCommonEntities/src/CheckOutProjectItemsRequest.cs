/*
 * Request naming the files to check out of a host project by URN; because FileUrns is a set, a URN
 * listed twice is kept only once.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Autodesk.Plant.Common.Entities
{
    public class CheckOutProjectItemsRequest
    {
        public string PlantProjectId { get; set; }

        [JsonProperty(PropertyName = "host-project-id", Required = Required.Always)]
        public string HostProjectId { get; set; }

        [JsonProperty(PropertyName = "file-urns", Required = Required.Always)]
        public HashSet<string> FileUrns { get; set; } = new HashSet<string>();
    }
}

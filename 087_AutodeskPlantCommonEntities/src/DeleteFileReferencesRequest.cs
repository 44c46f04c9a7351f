/*
 * Request naming the file URNs whose references are to be deleted from a host project; the HashSet
 * drops repeats, so a, a, b becomes two entries.
 */
using Autodesk.Plant.Common.Utils;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Autodesk.Plant.Common.Entities
{
    public class DeleteFileReferencesRequest
    {
        public string PlantProjectId { get; set; }

        [JsonProperty(PropertyName = "host-project-id", Required = Required.Always)]
        public string HostProjectId { get; set; }

        [JsonProperty(PropertyName = "file-urns", Required = Required.Always)]
        public HashSet<string> FileUrns { get; set; } = new HashSet<string>();
    }

}

/*
 * Minimal folder description with a name, a hidden flag that reads false when absent and the
 * parent folder URN; it has no URN of its own.
 */
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities
{
    public class ProjectFolder
    {
        [JsonProperty(PropertyName = "folder-name", Required = Required.Default)]
        public string FolderName { get; set; }

        [JsonProperty(PropertyName = "folder-hidden", Required = Required.Default)]
        public bool FolderHidden { get; set; }

        [JsonProperty(PropertyName = "parent-urn", Required = Required.Default)]
        public string ParentFolderUrn { get; set; }
    }
}

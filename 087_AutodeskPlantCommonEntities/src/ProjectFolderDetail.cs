/*
 * Folder metadata read from JSON where every key is optional. None of the strings has an
 * initializer, so any string absent from the input stays null, and a missing folder-hidden reads
 * as false.
 */
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities
{
    public class ProjectFolderDetail
    {
        /// <summary>
        /// Project Folder Name
        /// </summary>
        [JsonProperty("folder-name", Required = Required.Default)]
        public string FolderName { get; set; }
        /// <summary>
        /// Project Folder Title
        /// </summary>
        [JsonProperty("folder-title", Required = Required.Default)]
        public string FolderTitle { get; set; }

        [JsonProperty("parent-urn", Required = Required.Default)] 
        public string ParentFolderUrn { get; set; }

        [JsonProperty("folder-hidden", Required = Required.Default)]
        public bool FolderHidden { get; set; }
        [JsonProperty("folder-urn", Required = Required.Default)]
        public string FolderUrn { get; set; }
    }
}

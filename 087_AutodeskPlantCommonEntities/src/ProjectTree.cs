/*
 * A recursive folder tree: each node holds its folder, its files and its child trees. Every level
 * must carry all three keys, though the lists may be empty.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities
{
    public class ProjectTree
    {
        [JsonProperty("folder", Required = Required.Always)]
        public ProjectFolder Folder { get; set; } = new ProjectFolder();

        [JsonProperty("files", Required = Required.Always)]
        public List<ProjectFile> Files { get; set; } = new List<ProjectFile>();

        [JsonProperty("folders", Required = Required.Always)]
        public List<ProjectTree> Folders { get; set; } = new List<ProjectTree>();
    }
}

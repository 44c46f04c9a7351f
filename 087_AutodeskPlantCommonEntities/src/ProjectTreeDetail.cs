/*
 * The same recursive shape as ProjectTree, built from the detail types. All three keys are
 * required at every nesting level, and new nodes start with an empty folder and empty lists.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities
{
    public class ProjectTreeDetail
    {
        [JsonProperty("folder", Required = Required.Always)]
        public ProjectFolderDetail Folder { get; set; } = new ProjectFolderDetail();

        [JsonProperty("files", Required = Required.Always)]
        public List<ProjectFileDetail> Files { get; set; } = new List<ProjectFileDetail>();

        [JsonProperty("folders", Required = Required.Always)]
        public List<ProjectTreeDetail> Folders { get; set; } = new List<ProjectTreeDetail>();
    }
}

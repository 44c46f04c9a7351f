/*
 * HostProjectId is required and has no initializer, so it must be set before serializing. Folder
 * and file name are optional and default to empty. PlantProjectId uses its C# name.
 */
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities.Iso
{
    public class IsoDrawingRequest
    {
        public string PlantProjectId { get; set; }

        [JsonProperty("host-project-id", Required = Required.Always)]
        public string HostProjectId { get; set; }

        [JsonProperty("iso-drawing-folder")]
        public string DrawingFolderUrn { get; set; } = string.Empty;

        [JsonProperty("iso-file-name")]
        public string FileName { get; set; } = string.Empty;        
    }
}

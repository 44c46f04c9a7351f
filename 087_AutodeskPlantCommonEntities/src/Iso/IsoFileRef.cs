/*
 * References one PCF source file and its output for a project pair and a line number, plus an
 * optional IsoConfig and creation flags. Each instance gets a new GUID Id unless the JSON supplies
 * one under the key Id.
 */
using System;
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities.Iso
{
    public class IsoFileRef
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();

        [JsonProperty("project-id", Required = Required.Always)]
        public string PlantProjectId { get; set; } = string.Empty;

        [JsonProperty("host-project-id", Required = Required.Always)]
        public string HostProjectId { get; set; } = string.Empty;

        [JsonProperty("iso-local-source-file", Required = Required.Default)]
        public string LocalSourceFile { get; set; } = string.Empty;

        [JsonProperty("iso-pcf-ref-source-file-urn", Required = Required.Always)]
        public string SourceFileUrn { get; set; } = string.Empty;

        [JsonProperty("iso-advanced-file.json",Required = Required.Always)]
        public string LocalAdvancedFile { get; set; } = string.Empty;

        [JsonProperty("iso-pcf-output-urn", Required = Required.Always)]
        public string OutputUrn { get; set; } = string.Empty;

        [JsonProperty("iso-line-number", Required = Required.Always)]
        public string LineNumber { get; set; } = string.Empty;

        /// <summary>
        /// This key is optional, so Config may be absent or null. Code reading it must handle a
        /// missing config.
        /// </summary>
        [JsonProperty("iso-config", Required = Required.Default)] 
        public IsoConfig Config { get; set; }

        [JsonProperty("iso-add-files-to-project", Required = Required.Default)]
        public bool AddFilesToProject { get; set; }
        [JsonProperty("iso-overwrite-existing-files", Required = Required.Default)]
        public bool OverwriteExistingFiles { get; set; }
        /// <summary>
        /// There is no string converter here, so the mode is written as its number. Absent flags
        /// fall back to false and an absent mode to the enum default.
        /// </summary>
        [JsonProperty("iso-creation-mode", Required = Required.Default)]
        public IsoCreationMode IsoCreationMode { get; set; }
    }
}

/*
 * Two file shapes. ProjectFile, used by the request types above, describes a file with an optional
 * version bump, comment and referenced versions. ProjectFileDetail, used by the replies, adds
 * check-out state, a title, a per-file status and nested references in both directions. Every key
 * is Required.Default, so any may be absent and the defaults below then apply.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Plant.Common.Entities
{
    public partial class ProjectFile
    {
        [JsonProperty(PropertyName = "file-hidden", Required = Required.Default)]
        public bool FileHidden { get; set; } = false;

        [JsonProperty(PropertyName = "file-name",Required = Required.Default)]
        public string FileName { get; set; } = null;

        /// <summary>
        /// Held as long, so sizes beyond the Int32 range fit; an omitted size reads as 0, the same
        /// as an empty file.
        /// </summary>
        [JsonProperty(PropertyName = "file-size",Required = Required.Default)]
        public long FileSize { get; set; } = 0;

        [JsonProperty(PropertyName = "file-storage-object", Required = Required.Default)]
        public string FileStorageObject { get; set; } = null;

        [JsonProperty(PropertyName = "file-urn", Required = Required.Default)]
        public string FileUrn { get; set; } = null;

        [JsonProperty(PropertyName = "parent-urn", Required = Required.Default)]
        public string ParentFolderUrn { get; set; } = null;

        [JsonProperty(PropertyName = "version-urn", Required = Required.Default)]
        public string VersionUrn { get; set; } = null;

        [JsonProperty(PropertyName = "bump-version", Required = Required.Default)]
        public bool BumpVersion { get; set; } = false;

        [JsonProperty(PropertyName = "version-comment", Required = Required.Default)]
        public string VersionComment { get; set; }

        /// <summary>
        /// No initializer, so both this list and XrefTypes are null rather than empty when their
        /// keys are absent.
        /// </summary>
        [JsonProperty(PropertyName = "xref-version-urns", Required = Required.Default)]
        public List<string> Xrefs { get; set; }

        [JsonProperty(PropertyName = "xref-types", Required = Required.Default)]
        public List<string> XrefTypes { get; set; }
    }

    public partial class ProjectFileDetail
    {
        /// <summary>
        /// Check-out time is kept as text, not as a DateTime, and no format is enforced here.
        /// </summary>
        [JsonProperty(PropertyName = "check-out-time", Required = Required.Default)]
        public string CheckOutTime { get; set; }

        [JsonProperty(PropertyName = "check-out-user", Required = Required.Default)]
        public string CheckOutUser { get; set; }

        [JsonProperty(PropertyName = "file-hidden", Required = Required.Default)]
        public bool FileHidden { get; set; } = false;

        [JsonProperty(PropertyName = "file-name", Required = Required.Default)]
        public string FileName { get; set; } = null;

        /// <summary>
        /// Exists only on the detail shape, alongside FileName.
        /// </summary>
        [JsonProperty(PropertyName = "file-title", Required = Required.Default)]
        public string FileTitle { get; set; } = null;

        [JsonProperty(PropertyName = "file-size", Required = Required.Default)]
        public long FileSize { get; set; } = 0;

        [JsonProperty(PropertyName = "file-storage-object", Required = Required.Default)]
        public string FileStorageObject { get; set; } = null;

        /// <summary>
        /// Has no explicit default, unlike most string keys here, but it is null either way until
        /// set.
        /// </summary>
        [JsonProperty(PropertyName = "file-urn", Required = Required.Default)]
        public string FileUrn { get; set; }

        [JsonProperty(PropertyName = "parent-urn", Required = Required.Default)]
        public string ParentFolderUrn { get; set; }

        /// <summary>
        /// Per-file outcome pair; neither is required, so either may be null.
        /// </summary>
        [JsonProperty(PropertyName = "status", Required = Required.Default)]
        public string Status { get; set; }

        [JsonProperty(PropertyName = "status-message", Required = Required.Default)]
        public string StatusMessage { get; set; }

        [JsonProperty(PropertyName = "version-comment", Required = Required.Default)]
        public string VersionComment { get; set; } = null;

        [JsonProperty(PropertyName = "version-urn", Required = Required.Default)]
        public string VersionUrn { get; set; } = null;

        /// <summary>
        /// Holds further ProjectFileDetail objects, so references nest as deep as the JSON
        /// supplies; null when absent.
        /// </summary>
        [JsonProperty(PropertyName = "xrefs-from", Required = Required.Default)]
        public List<ProjectFileDetail> XrefsFrom { get; set; }

        [JsonProperty(PropertyName = "xrefs-to", Required = Required.Default)]
        public List<ProjectFileDetail> XrefsTo { get; set; }

        /// <summary>
        /// A single reference type per detail, whereas ProjectFile sends a list of types.
        /// </summary>
        [JsonProperty(PropertyName = "xref-type", Required = Required.Default)]
        public string XrefType { get; set; } = null;

    }
}

using System.IO;

namespace Autodesk.Storage.Client.Entities
{
    public class UploadFileRequest
    {
        public CommonUploadComponents ObjectCreationData { get; set; }
        public string Path { get; set; }
        public bool Parallel { get; set; }
        public string SessionId { get; set; }
        /// <summary>
        /// The default FileShare.Read lets others read the file, but not write it, while it is
        /// open.
        /// </summary>
        public FileShare SharingAccess { get; set; } = FileShare.Read;
        /// <summary>Part size for a resumable upload; null takes the configured size, a size below
        /// <see cref="Constants.MinimumResumablePartSize"/> is raised to it.</summary>
        public int? PartSize { get; set; }
        /// <summary>Whether the opened file may be sent as it is; if not, a single upload sends a copy made in memory.</summary>
        public bool CanStreamWrite { get; set; } = true;
        /// <summary>How many parts are read from the file at a time when parts go up at once (default: MaxConcurrency).</summary>
        public int? BatchSize { get; set; }
        /// <summary>Above 1 the parts go up at once; otherwise one after another.</summary>
        public int? MaxConcurrency { get; set; }
    }
}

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
    }
}

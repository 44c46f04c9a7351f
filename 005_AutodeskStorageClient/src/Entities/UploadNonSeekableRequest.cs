/*
 * Input for uploading from a stream that cannot seek: the creation data, the stream, its total
 * byte count, a parallel flag and a session id.
 */
using System.IO;

namespace Autodesk.Storage.Client.Entities
{
    public class UploadNonSeekableRequest
    {
        public CommonUploadRequest ObjectCreationData { get; set; }
        public Stream ContentStream { get; set; }
        public long TotalBytes { get; set; }
        public bool Parallel { get; set; }
        public string SessionId { get; set; }
    }
}

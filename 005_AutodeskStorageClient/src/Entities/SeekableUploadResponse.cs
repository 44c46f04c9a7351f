/*
 * The result of a seekable upload: the stored object's details, the content disposition used, the
 * total size and the duration.
 */
using System.Net.Http.Headers;

namespace Autodesk.Storage.Client.Entities
{
    public class SeekableUploadResponse
    {
        public BaseObjectDetails ObjectUploaded { get; set; }
        public ContentDispositionHeaderValue ContentDispositionUploaded { get; set; }
        /// <summary>The stored object's details (the same as <see cref="ObjectUploaded"/>).</summary>
        public BaseObjectDetails Details { get => ObjectUploaded; set => ObjectUploaded = value; }
        public long TotalSize { get; set; }
        public System.TimeSpan Duration { get; set; }
    }
}

/*
 * Input for one part of a resumable upload: its byte range, the session it joins, its bytes and
 * their SHA-1.
 */
using System.IO;
using System.Net.Http.Headers;

namespace Autodesk.Storage.Client.Entities
{
    public class PartUploadRequest
    {
        public ContentRangeHeaderValue ContentRange { get; set; }
        public string SessionId { get; set; }
        public Stream ContentStream { get; set; }
        public string ContentSha1 { get; set; }
    }
}

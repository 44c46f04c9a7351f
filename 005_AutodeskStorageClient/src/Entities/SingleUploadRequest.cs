/*
 * A stream and its SHA-1 string for an upload sent in one call.
 */
using System.IO;

namespace Autodesk.Storage.Client.Entities
{
    public class SingleUploadRequest
    {
        public Stream ContentStream { get; set; }
        public string ContentSha1 { get; set; }
    }
}

/*
 * Builds a Content-Disposition header value for the file at the given path.
 */
using System.Net.Http.Headers;

namespace Autodesk.Storage.Client.Internals
{
    public interface IFileContentDispositionCreator
    {
        ContentDispositionHeaderValue GetFileContentDisposition(string path);
    }
}

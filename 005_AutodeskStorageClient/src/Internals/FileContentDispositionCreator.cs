/*
 * Builds an attachment Content-Disposition header for a local file path, filling in its name, UTC
 * timestamps and byte length from the file system.
 */
using System.Net.Http.Headers;

namespace Autodesk.Storage.Client.Internals
{
    /// <summary>The default implementation of <see cref="IFileContentDispositionCreator"/>.</summary>
    public class FileContentDispositionCreator : IFileContentDispositionCreator
    {
        /// <inheritdoc />
        public ContentDispositionHeaderValue GetFileContentDisposition(string path)
        {
            var fileInfo = new System.IO.FileInfo(path);
            // Reloads the file's attributes so the values below are current.
            fileInfo.Refresh();
            // Reading Length throws FileNotFoundException if the path names no existing file.
            return new ContentDispositionHeaderValue("attachment") {
                FileNameStar = fileInfo.Name,
                FileName = fileInfo.Name,
                CreationDate = fileInfo.CreationTimeUtc,
                ModificationDate = fileInfo.LastWriteTimeUtc,
                ReadDate = fileInfo.LastAccessTimeUtc,
                Size = fileInfo.Length
            };
        }
    }
}

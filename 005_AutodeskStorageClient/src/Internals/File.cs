using System.IO;

namespace Autodesk.Storage.Client.Internals
{
    /// <summary>The implementation of <see cref="IFile"/> to return a file stream object.</summary>
    public class File : IFile
    {
        /// <summary>
        /// A buffer size of 1 turns off FileStream's own buffering, so reads and writes go straight
        /// to the OS.
        /// </summary>
        private const int DefaultBufferSize = 1;
        /// <inheritdoc />
        public Stream OpenOverlapped(string path, FileMode mode, FileAccess access, FileShare share)
        {
            // Switching to using file options to control buffering and async behavior. It seems that using the Async constructor actually created unnecessary synchronization points.
            return new FileStream(path, mode, access, share, DefaultBufferSize, FileOptions.Asynchronous | FileOptions.RandomAccess);
        }
    }
}

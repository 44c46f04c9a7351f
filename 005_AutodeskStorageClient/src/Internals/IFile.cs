/*
 * Opens a file stream for overlapped I/O with the usual FileMode, FileAccess and FileShare
 * arguments.
 */
using System.IO;

namespace Autodesk.Storage.Client.Internals
{
    public interface IFile
    {
        Stream OpenOverlapped(string path, FileMode mode, FileAccess access, FileShare share);
    }
}

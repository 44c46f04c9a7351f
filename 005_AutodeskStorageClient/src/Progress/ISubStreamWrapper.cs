using System.IO;

namespace Autodesk.Storage.Client.Progress
{
    public interface ISubStreamWrapper
    {
        /// <summary>
        /// disposeOriginal decides whether disposing the subset also disposes the source stream.
        /// </summary>
        Stream WrapToSubset(Stream stream, long offset, long length, bool disposeOriginal);
    }
}

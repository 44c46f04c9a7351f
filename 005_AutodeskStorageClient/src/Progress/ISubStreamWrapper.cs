using System.IO;

namespace Autodesk.Storage.Client.Progress
{
    public interface ISubStreamWrapper
    {
        /// <summary>
        /// disposeOriginal decides whether disposing the subset also disposes the source stream.
        /// </summary>
        Stream WrapToSubset(Stream stream, long offset, long length, bool disposeOriginal);

        /// <summary>
        /// The parts of a resumable upload: part i is partSize bytes of streams[i] from i * partSize.
        /// </summary>
        SubStreamParts GetSubStreams(string objectKey, System.Collections.Generic.IReadOnlyList<Stream> streams, int partSize, int? batchSize, int? maxConcurrency);
    }
}

using Autodesk.Storage.Client.Internals;
using System.IO;

namespace Autodesk.Storage.Client.Progress
{
    /// <summary>This is the default implementation of <see cref="ISubStreamWrapper"/>, primarily used by singled part partial uploads.</summary>
    public class SubStreamWrapper : ISubStreamWrapper
    {
        /// <inheritdoc />
        public Stream WrapToSubset(Stream stream, long offset, long length, bool disposeOriginal)
        {
            // Arguments are forwarded unchanged, and disposeOriginal alone decides the disposal
            // choice.
            return new SubStream(stream, offset, length, disposeOriginal);
        }

        /// <inheritdoc />
        public SubStreamParts GetSubStreams(string objectKey, System.Collections.Generic.IReadOnlyList<Stream> streams, int partSize, int? batchSize, int? maxConcurrency) =>
            new SubStreamParts(this, objectKey, streams, partSize, batchSize, maxConcurrency);
    }
}

/*
 * Turns a stream that cannot seek into an async sequence of part streams, given a part size, the
 * total size and a progress sink.
 */
using System;
using System.IO;

namespace Autodesk.Storage.Client.Internals
{
    public interface INonSeekablePartsEnumeratorFactory
    {
        IStorageAsyncEnumerator<Stream> Create(Stream input, IProgress<UploadProgress> progress, int partSize, long totalSize);
    }
}

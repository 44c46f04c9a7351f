/*
 * Creates NonSeekablePartsEnumerator instances that share the progress wrapper given at
 * construction, while each call supplies its own input stream, progress sink, part size and total
 * size.
 */
using System;
using Autodesk.Extensions;
using System.IO;
using Autodesk.Storage.Client.Progress;

namespace Autodesk.Storage.Client.Internals
{
    public class NonSeekablePartsEnumeratorFactory: INonSeekablePartsEnumeratorFactory
    {
        private readonly IUploadProgressWrapper _progressWrapper;

        public NonSeekablePartsEnumeratorFactory(IUploadProgressWrapper progressWrapper)
        {
            Check.IsNotNull(progressWrapper, nameof(progressWrapper));
            _progressWrapper = progressWrapper;
        }

        public IStorageAsyncEnumerator<Stream> Create(Stream input, IProgress<UploadProgress> progress, int partSize, long totalSize) =>
            new NonSeekablePartsEnumerator(input, _progressWrapper, progress, partSize, totalSize);
    }
}

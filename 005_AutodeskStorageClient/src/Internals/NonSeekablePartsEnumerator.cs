/*
 * Splits a forward-only input stream into consecutive in-memory parts of up to partSize bytes, and
 * wraps each part with the progress wrapper so that it reports progress. MoveNextAsync reads the
 * next part through GetNextPartAsync, wraps it, adds its length to a running total and raises the
 * part index, and it stops once that total equals totalSize. Every wrapped part is kept in a list,
 * and Dispose disposes them all together, so returned parts stay usable until the enumerator
 * itself is disposed. Calls must run one after another because each read advances the shared input
 * stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Storage.Client.Progress;
using Autodesk.Extensions;
using System;
using System.Buffers;

namespace Autodesk.Storage.Client.Internals
{
    public sealed class NonSeekablePartsEnumerator: IStorageAsyncEnumerator<Stream>, IDisposable
    {
        private readonly Stream _input;
        private readonly IProgress<UploadProgress> _progress;
        private readonly IUploadProgressWrapper _progressWrapper;
        private readonly List<Stream> _disposables;
        private readonly int _partSize;
        private readonly long _totalSize;

        /// <summary>
        /// Zero-based index of the next part, passed to the wrapper as the part number, so the
        /// first part is 0.
        /// </summary>
        private int _countSoFar;
        /// <summary>
        /// Sum of the lengths of all parts returned so far, compared with _totalSize to detect the
        /// end.
        /// </summary>
        private long _listedSoFar;
        private const int BufferSize = 81920;

        public NonSeekablePartsEnumerator(Stream input, IUploadProgressWrapper progressWrapper, IProgress<UploadProgress> progress, int partSize, long totalSize)
        {
            Check.IsNotNull(input, nameof(input));
            Check.IsNotNull(progressWrapper, nameof(progressWrapper));
            // The progress sink is not checked, so it may be null, while partSize and totalSize
            // must both be positive.
            Check.IsPositive(partSize, nameof(partSize));
            Check.IsPositive(totalSize, nameof(totalSize));

            _input = input;
            _partSize = partSize;
            _totalSize = totalSize;
            _progressWrapper = progressWrapper;
            _progress = progress;
            _disposables = new List<Stream>();
        }

        public async Task<bool> MoveNextAsync(CancellationToken ct)
        {
            // The end is found by exact equality; for example, with totalSize 10 and partSize 4
            // the parts are 4, 4 and 2 bytes, and the next call sees 10 == 10.
            if (_listedSoFar == _totalSize)
            {
                Current =  null;
                return false;
            }

            var wrappedStream = WrapProgressStream(_progress, await GetNextPartAsync(_input, ct).ConfigureAwait(false), _countSoFar, _totalSize);
            _disposables.Add(wrappedStream);
            // The length is taken from the wrapped stream, the same stream callers will read.
            _listedSoFar += wrappedStream.Length;
            _countSoFar++;
            Current = wrappedStream;
            return true;
        }

        public Stream Current { get; private set; }

        public async Task<Stream> GetNextPartAsync(Stream input, CancellationToken ct)
        {
            // Capacity is preset to the part size, so the stream does not regrow while the part
            // fills.
            var partStream = new MemoryStream()
            {
                Capacity = _partSize
            };

            // If reading fails, the catch filter hands partStream to IgnoreCatch.AndDispose and
            // the exception is rethrown.
            try
            {
                // minimize allocations by pulling from a shared pool of buffers
                var buffer = ArrayPool<byte>.Shared.Rent(BufferSize);

                try
                {
                    long writtenSoFar = 0;
                    do
                    {
                        // The cast is in range because writtenSoFar never exceeds _partSize, which
                        // is an int.
                        var bytesLeft = (int) (_partSize - writtenSoFar);

                        var bytesToWrite = Math.Min(bytesLeft, buffer.Length);
                        var written = await input.ReadAsync(buffer, 0, bytesToWrite, ct).ConfigureAwait(false);
                        // A zero-byte read means the input has ended, so the last part can be
                        // shorter than _partSize.
                        if (written == 0) break;
                        writtenSoFar += written;
                        await partStream.WriteAsync(buffer, 0, written, ct).ConfigureAwait(false);
                    } while (partStream.Length < _partSize);
                }
                finally
                {
                    // one quick detail; the buffer is released with "clearArray=false", which means
                    // nothing is changed upon release
                    // if you're concerned about sensitive data in the buffer, make sure to clear it and set
                    // clearArray=true at this point
                    ArrayPool<byte>.Shared.Return(buffer, false);
                }

                // Rewinds so the consumer reads the part from its first byte.
                partStream.Position = 0;
                return partStream;
            }
            catch (Exception) when (IgnoreCatch.AndDispose(partStream))
            {
                throw;
            }
        }

        public void Dispose()
        {
            // This also disposes Current, so a part must not be used after the enumerator is
            // disposed.
            foreach (var stream in _disposables)
            {
                stream.Dispose();
            }
        }

        /// <summary>
        /// If wrapping throws, the unwrapped part is not yet in _disposables, so it is passed to
        /// IgnoreCatch.AndDispose before the exception is rethrown.
        /// </summary>
        private Stream WrapProgressStream(IProgress<UploadProgress> progress, Stream stream, int part, long totalLength)
        {
            try
            {
                return _progressWrapper.WrapStreamWithReporting(stream, progress, part, totalLength);
            }
            catch (Exception) when (IgnoreCatch.AndDispose(stream))
            {
                throw;
            }           
        }
    }
}

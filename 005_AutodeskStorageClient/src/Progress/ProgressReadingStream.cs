using Autodesk.Extensions;
using Autodesk.Extensions.Streams;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Storage.Client.Progress
{
    /// <summary>This is a read-only stream that uses the underlying data source to take it's data, but also provides useful progress information and updates.</summary>
    public class ProgressReadingStream : ReadOnlyStream
    {
        private readonly IProgress<long> _receiver;
        /// <summary>
        /// Captured once at construction, so the reporting mode used in UpdateProgress never
        /// changes for the stream's lifetime.
        /// </summary>
        private readonly bool _canSeek;
        private long _readSoFar;
        /// <summary>Constructs a new reading stream that transparently both passes any information along and reports that information to the <paramref name="receiver"/>.</summary>
        /// <param name="baseStream">The stream to source progress and data from.</param>
        /// <param name="receiver">The receiver used to take progress updates.</param>
        /// <param name="disposeUnderlying">If true, disposal of this stream disposes the underliyng, otherwise real disposas are ignored, which is useful when passing to a library that disposes for you.</param>
        public ProgressReadingStream(Stream baseStream, IProgress<long> receiver, bool disposeUnderlying = true) 
            : base(baseStream, disposeUnderlying, true)
        {
            Check.IsNotNull(baseStream, nameof(baseStream));
            Check.IsNotNull(receiver, nameof(receiver));
            _canSeek = baseStream.CanSeek;
            _receiver = receiver;
            _readSoFar = 0;
            BaseStream = baseStream;
        }

        internal Stream BaseStream { get; }
        /// <summary>
        /// Seekable streams report the absolute Position, so a seek backwards reports a smaller
        /// value. Non-seekable streams report a running byte total, e.g. reads of 4096, 4096 and
        /// 100 bytes report 4096, 8192 and 8292.
        /// </summary>
        private void UpdateProgress(int? read)
        {
            // We can either read from the stream directly, or if a read was performed, we need to know how many bytes read so we can track stream position through tracking.
            if (_canSeek)
            {
                _receiver.Report(Position);
            }
            else if (read.HasValue)
            {
                _readSoFar += read.Value;
                _receiver.Report(_readSoFar);
            }
            else
            {
                // Reached only when a position change is reported without a byte count on a
                // non-seekable stream.
                throw new InvalidOperationException("Failed to properly update progress - called on reading stream that can't seek without a read value");
            }
        }

        /// <inheritdoc />
        public override int Read(byte[] buffer, int offset, int count)
        {
            var wasRead = base.Read(buffer, offset, count);
            UpdateProgress(wasRead);
            return wasRead;
        }

        /// <inheritdoc />
        public override int ReadByte()
        {
            var wasRead = base.ReadByte();
            // End of stream (-1) counts as zero bytes, so a final ReadByte still reports but does
            // not advance the total.
            UpdateProgress(wasRead == -1 ? 0 : 1);
            return wasRead;
        }
        /// <inheritdoc />
        public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            var wasRead = await base.ReadAsync(buffer, offset, count, cancellationToken).ConfigureAwait(false);
            UpdateProgress(wasRead);
            return wasRead;
        }

        /// <inheritdoc />
        public override long Position { get => base.Position; 
            set
            {
                base.Position = value;
                // The base setter runs first, so the report reflects the new position.
                UpdateProgress(null);
            }
        }

        /// <inheritdoc />
        public override long Seek(long offset, SeekOrigin origin)
        {
            var result = base.Seek(offset, origin);
            UpdateProgress(null);
            return result;
        }

        /// <inheritdoc />
        public override int EndRead(IAsyncResult asyncResult)
        {
            var read = base.EndRead(asyncResult);
            // The APM path reports in EndRead, when the read completes, not when BeginRead starts
            // it.
            UpdateProgress(read);
            return read;
        }
    }
}

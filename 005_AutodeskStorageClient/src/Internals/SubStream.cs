/*
 * Makes a fixed window of another stream look like a separate read-only stream that starts at a
 * given offset and has a given length. The constructor checks that the window fits inside the base
 * stream and moves the base stream to the window start. From then on, positions and seeks are
 * converted between window coordinates and base coordinates by adding or subtracting the stored
 * offset. Every read path clamps its byte count to what is left in the window, so reads stop at
 * the window end even when the base stream holds more data.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Extensions;
using Autodesk.Extensions.Streams;

namespace Autodesk.Storage.Client.Internals;

/// <summary>
/// Provides a view into a given stream based on the given offset and length
/// </summary>
public class SubStream : ReadOnlyStream
{
    /// <summary>
    /// Absolute base-stream position of the window start: added when moving the position down to
    /// the base, subtracted when reporting it back.
    /// </summary>
    private readonly long _offset;

    /// <summary>
    /// Initializes a new instance of the <see cref="SubStream"/> class.
    /// </summary>
    /// <param name="baseStream">The underlying stream to use.</param>
    /// <param name="offset">The offset to start the view from.</param>
    /// <param name="length">The length of the stream view.</param>
    /// <param name="disposeUnderlying">Whether the underlying stream should also be disposed of. Defaults to true.</param>
    public SubStream(Stream baseStream, long offset, long length, bool disposeUnderlying = true)
        : base(baseStream, disposeUnderlying, true)
    {
        Check.IsNotNull(baseStream, nameof(baseStream));
        Check.IsPositiveOrZero(offset, nameof(offset));
        Check.IsPositive(length, nameof(length));

        if (offset >= baseStream.Length)
        {
            throw new ArgumentOutOfRangeException(nameof(offset), offset, "Requested offset exceeds actual stream contents");
        }

        // Example: base length 100, offset 90, length 20 gives 110 > 100 and throws; length 10
        // fits exactly and is accepted.
        if (offset + length > baseStream.Length)
        {
            throw new ArgumentOutOfRangeException(nameof(length), length, "Requested length exceeds actual stream contents");
        }

        _offset = offset;
        Length = length;

        // Move underlying stream to requested position.
        baseStream.Position = offset;
    }

    /// <inheritdoc />
    public override long Length { get; }

    /// <inheritdoc />
    public override long Position
    {
        // Example: offset 90 with the base position at 95 reports position 5 within the view.
        get => base.Position - _offset;
        set
        {
            Check.IsPositiveOrZero(value, nameof(value));
            // A value equal to Length is accepted and places the view at its end, where reads
            // return nothing.
            if (value > Length)
            {
                throw new NotSupportedException("Read-only streams are not expandable");
            }

            base.Position = value + _offset;
        }
    }

    /// <inheritdoc />
    public override long Seek(long offset, SeekOrigin origin)
    {
        long realOffset;
        switch (origin)
        {
            case SeekOrigin.Begin:
                if (offset < 0)
                {
                    throw new ArgumentException("Cannot seek to before the stream start", nameof(offset));
                }

                if (offset > Length)
                {
                    throw new ArgumentException("Cannot seek to after the stream end; stream is not expandable", nameof(offset));
                }

                realOffset = offset + _offset;
                break;
            case SeekOrigin.Current:
                if (Position + offset < 0)
                {
                    throw new ArgumentException("Cannot seek to before the stream start", nameof(offset));
                }

                if (Position + offset > Length)
                {
                    throw new ArgumentException("Cannot seek to after the stream end; stream is not expandable", nameof(offset));
                }

                // The relative offset passes through unchanged with origin Current, because moving
                // by the same amount is identical in both coordinate systems; the bounds were
                // checked above in view coordinates.
                realOffset = offset;
                break;
            case SeekOrigin.End:
                if (offset > 0)
                {
                    throw new ArgumentException("Cannot seek to after the stream end; stream is not expandable", nameof(offset));
                }

                if (Length + offset < 0)
                {
                    throw new ArgumentException("Cannot seek to before the stream start", nameof(offset));
                }

                // The base stream's end is not the view's end, so the target is turned into an
                // absolute base position and sought from Begin. Example: Length 10, offset -3,
                // view start 90 gives 97.
                realOffset = Length + offset + _offset;
                origin = SeekOrigin.Begin;
                break;
            default:
                throw new NotSupportedException($"Missing enumeration {origin}");
        }

        // The base returns an absolute position, which is turned back into a view position.
        return base.Seek(realOffset, origin) - _offset;
    }

    /// <inheritdoc />
    public override int ReadByte()
    {
        // Ends single-byte reads at the window boundary even though the base stream may continue.
        if (Position >= Length)
        {
            return -1;
        }

        return base.ReadByte();
    }

    /// <inheritdoc />
    public override int Read(byte[] buffer, int offset, int count)
    {
        if (!ClampCount(ref count))
        {
            return 0;
        }

        return base.Read(buffer, offset, count);
    }

    /// <inheritdoc />
    public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
    {
        if (!ClampCount(ref count))
        {
            return Task.FromResult(0);
        }

        return base.ReadAsync(buffer, offset, count, cancellationToken);
    }

    /// <inheritdoc />
    public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
    {
        if (!ClampCount(ref count))
        {
            // Invokes the callback before returning, which matches the result's claim to have
            // completed synchronously.
            var finished = new FinishedAsyncResult(state);
            callback?.Invoke(finished);
            return finished;
        }

        return base.BeginRead(buffer, offset, count, callback, state);
    }

    /// <inheritdoc />
    public override int EndRead(IAsyncResult asyncResult)
    {
        // Results made here for an empty read are answered directly and never handed to the base,
        // which did not create them.
        if (asyncResult is FinishedAsyncResult)
        {
            return 0;
        }

        return base.EndRead(asyncResult);
    }

    /// <summary>
    /// Shrinks count to the bytes left in the window and reports whether any remain. Example:
    /// Length 10, Position 7, count 5 becomes 3; at Position 10 it becomes 0 and returns false. The
    /// cast fits in an int because it only runs when the remainder is smaller than count.
    /// </summary>
    private bool ClampCount(ref int count)
    {
        if (Position + count > Length)
        {
            // ReSharper disable once PossibleLossOfFraction
            count = (int)(Length - Position);
        }

        return count > 0;
    }

    private class FinishedAsyncResult : IAsyncResult
    {
        public FinishedAsyncResult(object state)
        {
            AsyncState = state;
        }

        public bool IsCompleted => true;

        /// <summary>
        /// The operation finished before the result was handed out, so the handle is already signalled;
        /// IsCompleted is already true.
        /// </summary>
        public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);

        public object AsyncState { get; }

        public bool CompletedSynchronously => true;
    }
}

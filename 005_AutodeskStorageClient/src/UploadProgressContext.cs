using Autodesk.Extensions.Comparison;
using System;

namespace Autodesk.Storage.Client
{
    /// <summary>This is the upload progress context - it defines the part being uploaded in a multi part upload.</summary>
    public sealed class UploadProgressContext : IEquatable<UploadProgressContext>
    {
        /// <summary>Constructs a new <see cref="UploadProgressContext"/>, thise holds the context of the progress update.</summary>
        /// <param name="streamOrder">The stream index within the multi part pipe - to tell it apart from it's siblings.</param>
        /// <param name="streamLength">Length of the stream that this progress context's stream.</param>
        /// <param name="totalLength">The total length of the data to be uploaded.</param>
        public UploadProgressContext(int streamOrder, long streamLength, long totalLength)
        {
            // No range checks are made: all three values are stored as given, including zero or
            // negative ones.
            StreamOrder = streamOrder;
            StreamLength = streamLength;
            TotalLength = totalLength;
        }

        /// <summary>This is the stream index within a multi part upload.</summary>
        public int StreamOrder { get; }

        /// <summary>This is the length of the current stream going through the upload operation.</summary>
        public long StreamLength { get; }

        /// <summary>This is the total length of the upload.</summary>
        public long TotalLength { get; }

        /// <inheritdoc />
        public bool Equals(UploadProgressContext other)
        {
            if (other is null)
            {
                return false;
            }

            // This is a fast path. ContextualProgress reuses one context for every report from a
            // part, so it is the common case.
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // All three members must match. Two parts with the same lengths but a different
            // StreamOrder are different contexts.
            return StreamOrder == other.StreamOrder && StreamLength == other.StreamLength && TotalLength == other.TotalLength;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The runtime type must match exactly. Because the class is sealed, this only rules
            // out objects of other types.
            return obj.GetType() == GetType() && Equals((UploadProgressContext)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                // Hashes exactly the members compared in Equals.
                return HashCodeHelper.GetHashCode(StreamOrder, StreamLength, TotalLength);
            }
        }

        /// <summary>Compares the right with the left for equality.</summary>
        /// <param name="lhs">Left hand side.</param>
        /// <param name="rhs">Right hand side.</param>
        /// <returns>A <see cref="bool"/> where true indicates value quality for all values as determined by the rules of <see cref="IEquatable{T}"/>.</returns>
        public static bool operator ==(UploadProgressContext lhs, UploadProgressContext rhs) { return lhs?.Equals(rhs) ?? rhs is null; }
        /// <summary>Compares the right with the left for non-equality..</summary>
        /// <param name="lhs">Left hand side.</param>
        /// <param name="rhs">Right hand side.</param>
        /// <returns>A <see cref="bool"/> where true indicates value equality for different values as determined by the rules of <see cref="IEquatable{T}"/>.</returns>
        public static bool operator !=(UploadProgressContext lhs, UploadProgressContext rhs) { return !(lhs == rhs); }
    }
}

using Autodesk.Extensions.Comparison;
using Autodesk.Extensions;
using System;

namespace Autodesk.Storage.Client
{
    /// <summary>This contains the data that upload progress during the upload operation.</summary>
    public struct UploadProgress : IEquatable<UploadProgress>
    {
        /// <summary>Constructs a new <see cref="UploadProgress"/> - this aggregates all the progress related components.</summary>
        /// <param name="pos">The positon within the stream the progress report is pertinent to.</param>
        /// <param name="context">The context that the hash code is to be uploaded in the context of.</param>
        public UploadProgress(long pos, UploadProgressContext context)
        {
            // Context is required here, but default(UploadProgress) still has a null Context, and
            // the equality members below tolerate that.
            Check.IsNotNull(context, nameof(context));
            Position = pos;
            Context = context;
        }

        /// <summary>This hols the position of the uploaded data, from 0 to StreamLength from the stream provided on an upload.</summary>
        public long Position { get; }

        /// <summary>This contains the context of the progress being reported, as the inner part index and stream length are provided if a multipart stream was given, so that total upload progress can be calulated.</summary>
        public UploadProgressContext Context { get; }

        /// <inheritdoc />
        public bool Equals(UploadProgress other)
        {
            // This uses the context's == operator, so two progress values with equal but separate
            // context objects compare equal.
            return Position == other.Position && Context == other.Context;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            // Only a boxed UploadProgress can match; any other type compares unequal.
            return obj is UploadProgress && Equals((UploadProgress)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Hashes the same two members that Equals compares, so equal values always get equal
            // hash codes.
            return HashCodeHelper.GetHashCode(Position, Context);
        }

        /// <summary>Compares two values for equality.</summary>
        /// <param name="lhs">Left hand side.</param>
        /// <param name="rhs">Right hand side.</param>
        /// <returns>A <see cref="bool"/> where true indicates that both objects are the same.</returns>
        public static bool operator ==(UploadProgress lhs, UploadProgress rhs)
        {
            return lhs.Equals(rhs);
        }
        /// <summary>Compares two values for inequality.</summary>
        /// <param name="lhs">Left hand side.</param>
        /// <param name="rhs">Right hand side.</param>
        /// <returns>A <see cref="bool"/> where true indicates that both objects are the different in value.</returns>
        public static bool operator !=(UploadProgress lhs, UploadProgress rhs)
        {
            return !(lhs == rhs);
        }
    }
}

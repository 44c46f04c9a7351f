using System;
using Autodesk.Extensions.Comparison;

namespace Autodesk.Storage.Client
{
    /// <summary>
    /// Represents part of a download progress event.
    /// </summary>
    public struct DownloadProgress : IEquatable<DownloadProgress>
    {
        /// <summary>
        /// Create a <see cref="DownloadProgress"/> struct.
        /// </summary>
        /// <param name="pos">The byte position of the most recent part downloaded.</param>
        /// <param name="total">The total length, or size, of the object being downloaded.</param>
        public DownloadProgress(long pos, long total)
        {
            // Position is cumulative over the whole object, so Position equal to TotalLength means
            // the download is complete; no range check is made here.
            Position = pos;
            TotalLength = total;
        }

        /// <summary>
        /// The byte position of the most recent part downloaded. I.e.: the total size of
        /// the object downloaded so far, including the previous download.
        /// </summary>
        public long Position { get; }

        /// <summary>
        /// The total size of the object to download.
        /// </summary>
        public long TotalLength { get; }

        /// <summary>
        /// Compares equality for this class
        /// </summary>
        public bool Equals(DownloadProgress other)
        {
            // Value equality over both fields; two reports at the same position of the same total
            // compare equal.
            return Position == other.Position
                && TotalLength == other.TotalLength;
        }

        /// <summary>
        /// Compares equality for this class
        /// </summary>
        public override bool Equals(object obj)
        {
            // A boxed null never matches, because a struct value is never null.
            if (obj == null)
            {
                return false;
            }

            return obj is DownloadProgress downloadProgress && Equals(downloadProgress);
        }

        /// <summary>
        /// Provide a hash code for this class
        /// </summary>
        public override int GetHashCode()
        {
            // Hash combines the same two fields used by Equals, keeping equal values on equal
            // hashes.
            return HashCodeHelper.GetHashCode(Position, TotalLength);
        }

        /// <summary>
        /// Default equality operator for this class
        /// </summary>
        public static bool operator ==(DownloadProgress lhs, DownloadProgress rhs)
        {
            return lhs.Equals(rhs);
        }

        /// <summary>
        /// Default inequality operator for this class
        /// </summary>
        public static bool operator !=(DownloadProgress lhs, DownloadProgress rhs)
        {
            return !(lhs == rhs);
        }
    }
}

using Autodesk.Extensions;
using Autodesk.Extensions.Conversion;
using Autodesk.Extensions.Streams;
using Autodesk.Storage.Client.Entities;
using System;
using System.IO;
using System.Security.Cryptography;

namespace Autodesk.Storage.Client.Internals
{
    /// <summary>This is a hasher that hashes a download stream, as well as fails the download because of a SHA-1 mismatch detected in the corrupt data in transit.</summary>
    public class DownloadStreamHasher : IDownloadStreamHasher, IDisposable
    {
        private readonly bool _hasSha1;
        private readonly string _hash;
        private readonly SHA1 _sha1;
        private readonly CryptoStream _sha1Stream;

        /// <summary>Constructs a new download stream hasher object to encapsulate logic around download strem hashing.</summary>
        /// <param name="details">This object details need to contain the SHA1 checksum. </param>
        /// <param name="destination">The destination that this stream is to write to.</param>
        public DownloadStreamHasher(ObjectDetails details, Stream destination)
        {
            Check.IsNotNull(details, nameof(details));
            Check.IsNotNull(destination, nameof(destination));
            // A missing or whitespace-only Sha1 means there is nothing to compare against, but the
            // hash is still computed.
            _hasSha1 = !string.IsNullOrWhiteSpace(details.Sha1);
            var sink = destination;
            _sha1 = SHA1.Create();
            // Everything written to Destination passes through SHA-1 on its way to the sink.
            _sha1Stream = new CryptoStream(new DelegatingStream(sink, false), _sha1, CryptoStreamMode.Write);
            if (_hasSha1)
            {
                _hash = details.Sha1;
            }
        }

        /// <inheritdoc />
        public Stream Destination => _sha1Stream;

        /// <inheritdoc />
        public string ValidateHash()
        {
            // This must come before reading Hash, and CryptoStream allows it only once, so
            // ValidateHash can be called only once.
            _sha1Stream.FlushFinalBlock();
            var sha1 = _sha1.Hash.ToHexString();
            // The comparison ignores case, so an upper or lower case hex checksum from the service
            // matches.
            if (_hasSha1 && !sha1.Equals(_hash, StringComparison.OrdinalIgnoreCase))
            {
                throw new CorruptDownloadException("Corrupt OSS bytes received in transit during streaming download - supplied SHA1 is: " + _hash + " and bytes transferred gave SHA1 of: " + sha1);
            }
            return sha1;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            _sha1Stream.Dispose();
            _sha1.Dispose();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Autodesk.Extensions.Conversion;
using Autodesk.Storage.Client.Entities;

namespace Autodesk.Storage.Client.Internals
{
    /// <summary>Where a resumable upload of a stream stands: the object, its part ranges, what has gone up.</summary>
    public class StorageUploadState
    {
        public CommonUploadRequest ObjectDetails { get; set; }
        public SortedList<int, PartRange> PartRanges { get; set; }
        public PersistedUploadState PersistedState { get; } = new PersistedUploadState();
        public PositionAndSize PositionAndSize { get; set; }
        /// <summary>Where the next part starts: the bytes that have gone up so far.</summary>
        public long StartOfNextPart => PersistedState.StartOfNextPart;
        /// <summary>The SHA-1 of all the bytes sent, known once the final part has gone up.</summary>
        public string FinalPartChecksum => PersistedState.Checksum;
    }

    /// <summary>What the service holds of one upload session: its id, the bytes accepted, their running SHA-1.</summary>
    public sealed class PersistedUploadState
    {
        private readonly SHA1 _sha1 = SHA1.Create();

        public string SessionId { get; } = Guid.NewGuid().ToString("N");
        public long StartOfNextPart { get; private set; }
        public string Checksum { get; private set; }

        /// <summary>Records a part the service accepted; the part that reaches totalBytes completes the checksum.</summary>
        internal void Accept(byte[] part, long totalBytes)
        {
            _sha1.TransformBlock(part, 0, part.Length, null, 0);
            StartOfNextPart += part.Length;
            if (StartOfNextPart >= totalBytes)
            {
                _sha1.TransformFinalBlock(part, 0, 0);
                Checksum = _sha1.Hash.ToHexString();
            }
        }
    }
}

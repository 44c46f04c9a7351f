// Written for the first commit's missing half of StorageUploader: sending one part of a resumable upload, and the
// calls the two uploaders make (single upload of a file, a file's parts, a stream's buffered parts and their finalization).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http.Headers;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Extensions;
using Autodesk.Http.Fluent;
using Autodesk.Storage.Client.Entities;
using Autodesk.Storage.Client.Logging;
using Autodesk.Storage.Client.Progress;
using Microsoft.Extensions.Logging;

namespace Autodesk.Storage.Client.Internals
{
    public partial class StorageUploader
    {
        /// <summary>
        /// Uploads a whole stream in one request and times it. A stream the client may send as is
        /// goes straight up; any other is rewound and copied into memory, and the copy is sent
        /// instead. TotalSize is read from the original stream's Length in both branches, so the
        /// stream must be seekable either way.
        /// </summary>
        public async Task<SeekableUploadResponse> UploadSingleAsync(Stream stream, CommonUploadRequest uploadInfo, bool canStreamWrite, CancellationToken ct)
        {
            Check.IsNotNull(stream, nameof(stream));
            Check.IsNotNull(uploadInfo, nameof(uploadInfo));
            var watch = Stopwatch.StartNew();
            BaseObjectDetails details;
            if (canStreamWrite)
            {
                details = await UploadSingleSeekableStreamAsync(uploadInfo, stream, ct).ConfigureAwait(false);
            }
            else
            {
                using (var copy = new MemoryStream())
                {
                    // Rewinding first means the whole stream is copied even if it was read before.
                    stream.Position = 0;
                    await stream.CopyToAsync(copy, 81920, ct).ConfigureAwait(false);
                    details = await UploadSingleSeekableStreamAsync(uploadInfo, copy, ct).ConfigureAwait(false);
                }
            }

            return new SeekableUploadResponse { Details = details, ContentDispositionUploaded = uploadInfo.ContentDisposition, TotalSize = stream.Length, Duration = watch.Elapsed };
        }

        /// <summary>
        /// Sends a file's precut parts under one new upload session and disposes the parts when
        /// done, even on failure. More than one allowed concurrent part picks the parallel path;
        /// otherwise parts go one after another, with the same session id and total size.
        /// </summary>
        public async Task<SeekableUploadResponse> UploadResumableAsync(SubStreamParts parts, CommonUploadRequest uploadInfo, CancellationToken ct)
        {
            Check.IsNotNull(parts, nameof(parts));
            Check.IsNotNull(uploadInfo, nameof(uploadInfo));
            // Parts cut for one object key must not be uploaded under another; the assert fails
            // when the keys differ.
            Check.Assert(parts.ObjectKey == uploadInfo.ObjectCreationData.ObjectKey, $"Parts of \"{parts.ObjectKey}\" given for \"{uploadInfo.ObjectCreationData.ObjectKey}\"");
            var watch = Stopwatch.StartNew();
            // The "N" format gives 32 hex digits with no hyphens; every part of this upload
            // carries it as its session id.
            var sessionId = Guid.NewGuid().ToString("N");
            using (parts)
            {
                var details = parts.MaxConcurrency > 1
                    ? await UploadSeekablePartsInParallelAsync(uploadInfo, sessionId, parts.TotalBytes, parts, ct).ConfigureAwait(false)
                    : await UploadSeekablePartsInSeriesAsync(uploadInfo, sessionId, parts.TotalBytes, parts, ct).ConfigureAwait(false);
                return new SeekableUploadResponse { Details = details, ContentDispositionUploaded = uploadInfo.ContentDisposition, TotalSize = parts.TotalBytes, Duration = watch.Elapsed };
            }
        }

        /// <summary>
        /// Uploads one piece of a file whose position and finality the caller tracks. A piece that
        /// starts at 0 and is final is the whole file and goes in one request; anything else is
        /// sent as a ranged part under the given session, and details come back only when the
        /// service answers 200.
        /// </summary>
        public async Task<BaseObjectDetails> UploadAsync(Guid sessionId, CommonUploadComponents objectCreationData, PartialFile file, long totalBytes, IProgress<UploadProgress> progress, CancellationToken ct)
        {
            Check.IsNotNull(objectCreationData, nameof(objectCreationData));
            Check.IsNotNull(file, nameof(file));
            var uploadInfo = new CommonUploadRequest { ObjectCreationData = objectCreationData };
            var length = file.Content.Length;
            BaseObjectDetails details;
            if (file.Position == 0 && file.IsFinal)
            {
                details = await UploadSingleSeekableStreamAsync(uploadInfo, file.Content, ct).ConfigureAwait(false);
            }
            else
            {
                // Content-Range is inclusive: a 4-byte piece at position 8 of a 20-byte file
                // becomes bytes 8-11/20.
                var range = new ContentRangeHeaderValue(file.Position, file.Position + length - 1, totalBytes);
                var result = await RunPartUploadTaskAsync(uploadInfo, file.Content, sessionId.ToString("N"), range, ct).ConfigureAwait(false);
                // Only the part that completes the object (200) brings its details.
                details = result.HasValue && result.Value.StatusCode == HttpStatusCode.OK ? result.Value.Body : null;
            }

            // Progress counts every byte up to the end of this piece, so the example above reports
            // 12.
            progress?.Report(new UploadProgress(file.Position + length, new UploadProgressContext(1, length, totalBytes)));
            return details;
        }

        /// <summary>
        /// Sends the buffered next part of a stream upload and records it in the persisted state.
        /// Accept runs only after the request succeeds, so a failed part leaves the state as it was
        /// and the same bytes can be sent again.
        /// </summary>
        public async Task PutPartWithChecksumAsync(MemoryStream fill, PersistedUploadState persistedState, CommonUploadRequest uploadInfo,
            SortedList<int, PartRange> partRanges, IProgress<UploadProgress> progress, CancellationToken ct)
        {
            Check.IsNotNull(fill, nameof(fill));
            Check.IsNotNull(persistedState, nameof(persistedState));
            Check.IsNotNull(uploadInfo, nameof(uploadInfo));
            Check.IsNotNull(partRanges, nameof(partRanges));
            Check.IsPositive(fill.Length, nameof(fill));
            // The ranges cover the whole object; the part is numbered by the range it starts in.
            var start = persistedState.StartOfNextPart;
            // Ranges are inclusive and keyed by part number, so the last one's End plus one is the
            // object size: ranges 1:0-4 and 2:5-9 give 10.
            var total = partRanges.Values[partRanges.Count - 1].End + 1;
            // With those ranges a part starting at 5 is part 2; a start outside every range makes
            // First throw InvalidOperationException.
            var partNumber = partRanges.First(x => x.Value.Start <= start && start <= x.Value.End).Key;
            var range = new ContentRangeHeaderValue(start, start + fill.Length - 1, total);
            await RunPartUploadTaskAsync(uploadInfo, fill, persistedState.SessionId, range, ct).ConfigureAwait(false);
            persistedState.Accept(fill.ToArray(), total);
            // StartOfNextPart is read after Accept, so the report reflects the state just
            // recorded.
            progress?.Report(new UploadProgress(persistedState.StartOfNextPart, new UploadProgressContext(partNumber, fill.Length, total)));
        }

        /// <summary>
        /// Fetches the finished object's details once and checks them against what was sent: the
        /// size must equal totalBytes and the SHA-1 must equal checksum, compared ignoring case so
        /// hex digits in either case match. A mismatch throws InvalidOperationException naming both
        /// sides.
        /// </summary>
        public async Task<BaseObjectDetails> FinalizeResumableAsync(CommonUploadRequest uploadInfo, string checksum, long totalBytes, CancellationToken ct)
        {
            Check.IsNotNull(uploadInfo, nameof(uploadInfo));
            Check.IsNotNullOrWhitespace(checksum, nameof(checksum));
            var result = await _client.GetObjectDetailsAsync(new GetObjectDetailsRequest()
            {
                AcmSession = uploadInfo.ObjectCreationData.AcmSession,
                BucketKey = uploadInfo.ObjectCreationData.BucketKey,
                ObjectKey = uploadInfo.ObjectCreationData.ObjectKey,
            }, uploadInfo.ObjectCreationData.Properties, ct).ConfigureAwait(false);
            var details = result.Body;
            if (details.Size != totalBytes || !string.Equals(details.Sha1, checksum, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException($"Stored object {details.ObjectId} ({details.Size} bytes, sha1 {details.Sha1}) differs from what was sent ({totalBytes} bytes, sha1 {checksum})");
            }

            return details;
        }

        /// <summary>
        /// Sends one part with its SHA-1 under the session id and range, inside a log scope
        /// carrying both so entries written during the call can be tied to the part.
        /// </summary>
        private async Task<Maybe<JsonResponse<CreatedPartDetails>>> RunPartUploadTaskAsync(CommonUploadRequest uploadInfo, Stream part, string sessionId, ContentRangeHeaderValue range, CancellationToken ct)
        {
            // The part is hashed first (which rewinds it) so the service can check what arrives.
            var sha1 = await GetStreamSha1(part, ct).ConfigureAwait(false);
            using (_logger.BeginScope(new PartRangeLogScope(sessionId, range)))
            {
                try
                {
                    return await _client.ResumableUploadAsync(uploadInfo, new PartUploadRequest
                    {
                        ContentRange = range,
                        SessionId = sessionId,
                        ContentStream = part,
                        ContentSha1 = sha1,
                    }, ct).ConfigureAwait(false);
                }
                catch (System.Exception ex) when (ex.AddOssUploadSessionIdAndRange(sessionId, range))
                {
                    // The filter gets the failed part's session id and range before the stack
                    // unwinds; whether it returns true and the exception is rethrown here, or
                    // false and it passes by, the exception still leaves this method.
                    throw;
                }
            }
        }
    }
}

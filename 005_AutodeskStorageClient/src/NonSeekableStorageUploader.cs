using Autodesk.Extensions;
using Autodesk.Extensions.Mocking;
using Autodesk.Extensions.OpenTracing;
using Autodesk.Extensions.Stream;
using Autodesk.Storage.Client.Entities;
using Autodesk.Storage.Client.Internals;
using Autodesk.Storage.Client.Progress;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Storage.Client
{
    /// <summary>
    /// Asynchronously uploads a non seekable stream. This can be large than can fit in memory, so we might have to
    /// purge before we finish. If the whole stream fits in a single part it is uploaded directly, otherwise we'll
    /// do a resumable upload.
    /// </summary>
    public class NonSeekableStorageUploader : INonSeekableStorageUploader
    {
        private readonly ILogger<NonSeekableStorageUploader> _logger;
        private readonly IStorageUploader _uploader;
        private readonly IUploadProgressWrapper _progressWrapper;
        private readonly INonSeekablePartsEnumeratorFactory _enumeratorFactory;
        private readonly IGuid _guid;
        private readonly IOpenInternalTracer _tracer;
        private readonly int _partSize;
        private readonly int _minimumSingleSize;

        /// <summary>
        /// Create a <see cref="NonSeekableStorageUploader"/> wrapping the given uploader and progress wrapper.
        /// </summary>
        /// <param name="logger">The logger object to use.</param>
        /// <param name="uploader">StorageUploader object used to perform the upload.</param>
        /// <param name="progressWrapper">UploadProgressWrapper object used to wrap progress events.</param>
        /// <param name="partSize">The part size to use for both single and resumable uploads.</param>
        /// <param name="minimumSingleSize">The minimum part size used when computing the part ranges of a resumable upload.</param>
        /// <exception cref="ArgumentNullException">
        /// If either the <paramref name="uploader"/> or <paramref name="progressWrapper"/> is
        /// <c>null</c>.
        /// </exception>
        public NonSeekableStorageUploader(
            ILogger<NonSeekableStorageUploader> logger,
            IStorageUploader uploader,
            IUploadProgressWrapper progressWrapper,
            INonSeekablePartsEnumeratorFactory enumeratorFactory,
            IGuid guid,
            IOpenInternalTracer tracer,
            int partSize,
            int minimumSingleSize)
        {
            Check.IsNotNull(logger, nameof(logger));
            Check.IsNotNull(uploader, nameof(uploader));
            Check.IsNotNull(progressWrapper, nameof(progressWrapper));
            Check.IsNotNull(enumeratorFactory, nameof(enumeratorFactory));
            Check.IsPositive(partSize, nameof(partSize));
            Check.IsPositive(minimumSingleSize, nameof(minimumSingleSize));
            Check.IsNotNull(guid, nameof(guid));
            Check.IsNotNull(tracer, nameof(tracer));
            _logger = logger;
            _uploader = uploader;
            _enumeratorFactory = enumeratorFactory;
            _progressWrapper = progressWrapper;
            _partSize = partSize;
            _minimumSingleSize = minimumSingleSize;
            _guid = guid;
            _tracer = tracer;
        }

        /// <summary>
        /// Asynchronously upload a stream using the given object information. The stream has no seek support and there
        /// is no guarantee that we'll be allowed to store the entire contents in memory. Because of this, accurate
        /// progress is not possible, but it is reported at the max end of each upload loop so the UI knows something
        /// is happening.
        /// </summary>
        /// <param name="uploadInfo">Information about the upload,</param>
        /// <param name="progress">Progress interface for reporting back on the upload (byte range,
        /// session id, whether the upload is broken into chunks).</param>
        /// <exception cref="ArgumentNullException">Any argument except the <paramref name="progress"/>
        /// is <c>null</c>.</exception>
        /// <exception cref="StorageServerException">
        /// The operation failed because the server returned not found (404).
        /// </exception>
        public async Task<BaseObjectDetails> UploadAsync(UploadNonSeekableRequest uploadInfo, IProgress<UploadProgress> progress = null,
            CancellationToken ct = default)
        {
            Check.IsNotNull(uploadInfo, nameof(uploadInfo));
            Check.IsNotNull(uploadInfo.ContentStream, nameof(uploadInfo.ContentStream));
            Check.IsNotNull(uploadInfo.ObjectCreationData, nameof(uploadInfo.ObjectCreationData));
            Check.IsNotNull(uploadInfo.ObjectCreationData.ObjectCreationData, nameof(uploadInfo.ObjectCreationData.ObjectCreationData));
            // TotalBytes is required up front because part ranges are computed from the declared
            // length, not the bytes actually read.
            Check.IsPositive(uploadInfo.TotalBytes, nameof(uploadInfo.TotalBytes));

            using (var tracingScope = _tracer.CreateActiveInternalSpan(TracingConstants.SpanNameUpload))
            {
                try
                {
                    return await BufferAndUploadStream(uploadInfo, progress, tracingScope, ct).ConfigureAwait(false);
                }
                catch (Exception ex) when (tracingScope.IgnoreAndTag(ex))
                {
                    throw;
                }
            }
        }

        private async Task<BaseObjectDetails> BufferAndUploadStream(UploadNonSeekableRequest request, IProgress<UploadProgress> progress, IOpenTracingScope tracingScope, CancellationToken ct)
        {
            // [VRS-3158] - Note the user of the concurrent memory stream here. This is
            // used because we don't know if the stream can be read from multiple threads
            // for retries and since this is private we know it will NOT have concurrent
            // reads from multiple threads. Getting this wrong can have a detrimental effect
            // on network file storage retries.
            using MemoryStream fill = new ConcurrentMemoryStream();
            // The enumerator yields chunks of at most _partSize read from the stream; each chunk's
            // Position must be resettable because it can be copied twice below.
            IStorageAsyncEnumerator<Stream> parts = _enumeratorFactory.Create(request.ContentStream, null, _partSize, request.TotalBytes);
            var uploadState = new StorageUploadState { ObjectDetails = request.ObjectCreationData };
            var nextPartNumber = 1;
            while (await parts.MoveNextAsync(ct).ConfigureAwait(false))
            {
                // Accumulate until we reach the part size and then upload it.
                Stream part = parts.Current;
                // Chunks are appended to fill until the buffer grows past one part.
                await part.CopyCancellableAsync(fill, ct: ct).ConfigureAwait(false);

                // If we read part size we know we want to purge up to this point.
                if (fill.Length > _partSize)
                {
                    // The bytes past one part are set aside, so exactly one full part goes up.
                    // Example with 5 MiB parts: 4 MiB buffered plus a 2 MiB chunk gives 6 MiB;
                    // 5 MiB is uploaded and the remaining 1 MiB starts the next buffer.
                    byte[] rest = new byte[fill.Length - _partSize];
                    fill.Position = _partSize;
                    fill.Read(rest, 0, rest.Length);
                    fill.SetLength(_partSize);
                    await UploadRemainingAndSetChecksumAsync(request, fill, nextPartNumber, uploadState, ct)
                        .ConfigureAwait(false);
                    nextPartNumber++;
                    // Buffer is emptied and the set-aside bytes written back, so no bytes are
                    // lost between parts.
                    fill.SetLength(0);
                    fill.Write(rest, 0, rest.Length);
                }

                // Notify progress - we don't have accurate progress information though so we just say what we've uploaded.
                // +1 is because we don't want to report 100% progress until the end.
                uploadState.PositionAndSize = new PositionAndSize(uploadState.StartOfNextPart + 1, request.TotalBytes);
                // Reports StartOfNextPart + 1 rather than bytes read, so progress moves only when
                // a part has gone up and never reaches TotalBytes before finalization.
                progress?.Report(_progressWrapper.WrapProgress(uploadState));
            }

            // We're out of parts, it's time to upload the rest. If we haven't uploaded anything yet, use a single-part upload.
            if (0 == uploadState.StartOfNextPart)
            {
                // No part was uploaded, meaning the whole stream fit in the buffer, so it goes up
                // in one request from position 0.
                BaseObjectDetails single = Propagate(await _uploader.UploadAsync(_guid.Create(), uploadState.ObjectDetails.ObjectCreationData,
                    PartialFile.CreateAt(0, fill, true), request.TotalBytes, progress, ct).ConfigureAwait(false));
                return Propagate(single);
            }
            else
            {
                // The last buffered bytes form the final part; finalization then needs that part's
                // checksum.
                await UploadRemainingAndSetChecksumAsync(request, fill, nextPartNumber, uploadState, ct).ConfigureAwait(false);
                return Propagate(await _uploader.FinalizeResumableAsync(uploadState.ObjectDetails, uploadState.FinalPartChecksum,
                    request.TotalBytes, ct).ConfigureAwait(false));
            }

            BaseObjectDetails Propagate(BaseObjectDetails o)
            {
                // Every returned object must carry the id derived from the creation data; a
                // mismatch throws rather than returning another object's details.
                Debug.Assert(o != null, $"{nameof(o)} != null");
                Check.IsNotNull(o.ObjectId, nameof(o.ObjectId));
                Check.Assert(o.ObjectId == uploadState.ObjectDetails.ObjectCreationData.GetObjectId(), $"\"{o.ObjectId.MakeFilenameSafe()}\" != \"{uploadState.ObjectDetails.ObjectId.MakeFilenameSafe()}\"");
                return o;
            }

            // Record in the state where we are in the file, compute a checksum if needed, queue and upload.
            Task UploadRemainingAndSetChecksumAsync(UploadNonSeekableRequest request, MemoryStream fill, int nextPartNumber, StorageUploadState uploadState, CancellationToken ct1)
            {
                Debug.Assert(null != request, $"{nameof(request)} != null");
                Debug.Assert(null != fill, $"{nameof(fill)} != null");
                Debug.Assert(nextPartNumber > 0, $"{nameof(nextPartNumber)} > 0");
                Debug.Assert(null != uploadState, $"{nameof(uploadState)} != null");

                // Part ranges are computed once, on the first part, from the declared total, and
                // reused for every later part.
                if (null == uploadState.PartRanges)
                {
                    uploadState.PartRanges = new SortedList<int, PartRange>();
                    // _minimumSingleSize and _partSize both feed the range computation.
                    PartialFile.ComputePartRanges(_minimumSingleSize, _partSize, request.TotalBytes, uploadState.PartRanges);
                }

                Check.IsNotNull(_uploader, nameof(_uploader));
                Check.IsNotNull(uploadState.PersistedState, nameof(uploadState.PersistedState));
                Check.IsNotNull(uploadState.ObjectDetails, nameof(uploadState.ObjectDetails));

                return _uploader.PutPartWithChecksumAsync(fill, uploadState.PersistedState, uploadState.ObjectDetails,
                    uploadState.PartRanges, progress, ct1);
            }
        }
    }
}

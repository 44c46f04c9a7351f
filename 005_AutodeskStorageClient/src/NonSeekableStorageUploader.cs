using Autodesk.Extensions;
using Autodesk.Extensions.Mocking;
using Autodesk.Extensions.OpenTracing;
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
            // The enumerator yields parts of at most _partSize read from the stream, each buffered in
            // memory so it can be hashed and resent on a retry.
            using var parts = _enumeratorFactory.Create(request.ContentStream, progress, _partSize, request.TotalBytes);
            if (request.TotalBytes < _minimumSingleSize)
            {
                // Small enough for one request: the whole stream is buffered and sent at once.
                using var fill = new MemoryStream();
                while (await parts.MoveNextAsync(ct).ConfigureAwait(false))
                {
                    await parts.Current.CopyToAsync(fill, 81920, ct).ConfigureAwait(false);
                }

                fill.Position = 0;
                return await _uploader.UploadSingleSeekableStreamAsync(request.ObjectCreationData, fill, ct).ConfigureAwait(false);
            }

            var sessionId = request.SessionId ?? _guid.Create().ToString();
            return request.Parallel
                ? await _uploader.UploadSeekablePartsInParallelAsync(request.ObjectCreationData, sessionId, request.TotalBytes, parts, ct).ConfigureAwait(false)
                : await _uploader.UploadSeekablePartsInSeriesAsync(request.ObjectCreationData, sessionId, request.TotalBytes, parts, ct).ConfigureAwait(false);
        }
    }
}

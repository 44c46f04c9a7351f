using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Buffers;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Collections.Generic;

using Microsoft.Extensions.Logging;

using Autodesk.Extensions;
using Autodesk.Extensions.Mocking;
using Autodesk.Extensions.OpenTracing;
using Autodesk.Storage.Client.Entities;
using Autodesk.Storage.Client.Internals;
using Autodesk.Storage.Client.Progress;

namespace Autodesk.Storage.Client
{
    /// <summary>Part of the Direct-to-S3 uploading API. Uploading of OSS objects based on a seekable stream</summary>
    public class SeekableStorageUploader : ISeekableStorageUploader
    {
        private readonly ILogger<SeekableStorageUploader> _logger;
        private readonly IStorageUploader _uploader;
        private readonly IFile _file;
        private readonly IGuid _guid;
        private readonly IMimeTypes _mimeTypes;
        private readonly IUploadProgressWrapper _progressFactory;
        private readonly ISubStreamWrapper _subStreamFactory;
        private readonly IFileContentDispositionCreator _contentDispositionCreator;
        private readonly IOpenInternalTracer _tracer;
        private readonly int _partSize;
        private readonly int _minimumSingleSize;

        /// <summary>Create a new <see cref="SeekableStorageUploader"/></summary>
        /// <param name="logger">a logger</param>
        /// <param name="file">wrapper around all file operations</param>
        /// <param name="guid">wrappers around the Guid generation</param>
        /// <param name="mimeTypes">mime types provider</param>
        /// <param name="progressFactory">an upload progress wrapper instance used to update the progress of the uploading stream</param> 
        /// <param name="subStreamFactory">in a resumable Multipart upload we should be using a substream for reporting, not the entire file.</param>
        /// <param name="contentDispositionCreator">a content-disposition creator for file</param>
        /// <param name="tracer">open tracing tracer</param>
        /// <param name="uploader">the outer uploader class</param>
        /// <param name="partSize">Part size for resumable uploads</param>
        /// <param name="minimumSingleSize">Minimum size for multi-part uploading</param>
        public SeekableStorageUploader(ILogger<SeekableStorageUploader> logger,
            IStorageUploader uploader,
            IFile file,
            IGuid guid,
            IMimeTypes mimeTypes,
            IUploadProgressWrapper progressFactory,
            ISubStreamWrapper subStreamFactory,
            IFileContentDispositionCreator contentDispositionCreator,
            IOpenInternalTracer tracer,
            int partSize,
            int minimumSingleSize)
        {
            // Every dependency and both sizes are checked up front, so a misconfigured uploader
            // fails at construction and not partway through an upload.
            Check.IsNotNull(logger, nameof(logger));
            Check.IsNotNull(uploader, nameof(uploader));
            Check.IsNotNull(file, nameof(file));
            Check.IsNotNull(guid, nameof(guid));
            Check.IsNotNull(mimeTypes, nameof(mimeTypes));
            Check.IsNotNull(progressFactory, nameof(progressFactory));
            Check.IsNotNull(subStreamFactory, nameof(subStreamFactory));
            Check.IsNotNull(contentDispositionCreator, nameof(contentDispositionCreator));
            Check.IsNotNull(tracer, nameof(tracer));
            // Both sizes must be positive: partSize becomes the divisor for the part count, and
            // minimumSingleSize is the threshold that decides between a single and a resumable
            // upload.
            Check.IsPositive(partSize, nameof(partSize));
            Check.IsPositive(minimumSingleSize, nameof(minimumSingleSize));

            _logger = logger;
            _uploader = uploader;
            _file = file;
            _guid = guid;
            _mimeTypes = mimeTypes;
            _progressFactory = progressFactory;
            _subStreamFactory = subStreamFactory;
            _contentDispositionCreator = contentDispositionCreator;
            _tracer = tracer;
            _partSize = partSize;
            _minimumSingleSize = minimumSingleSize;
        }

        /// <summary>
        /// Based on the length of the stream it will either upload using a Single Upload PUT or resumable Mutli-part uploads
        /// There are built-in limits and validation on the parts and range
        /// </summary>
        /// <param name="uploadInfo">information about the upload</param>
        /// <param name="progress">an upload progress instance used to update the progress during the upload</param> 
        /// <param name="ct">Cancellation token to stop uploading</param>
        /// <returns>Task with with the upload result</returns>
        /// <exception cref="StorageClientException">outcomes such as service error or non-transient error that is not retryable</exception>
        public async Task<SeekableUploadResponse> UploadDiskFileAsync(
            UploadFileRequest uploadInfo,
            IProgress<UploadProgress>? progress = default,
            CancellationToken ct = default
        )
        {
            Check.IsNotNull(uploadInfo, nameof(uploadInfo));
            using (var tracingScope = _tracer.CreateActiveInternalSpan(Internals.TracingConstants.SpanNameUpload))
            {
                try
                {
                    // The span covers the whole upload; the exception filter tags the span with
                    // the failure while the original exception still propagates unchanged.
                    return await UploadDiskFileImpl(uploadInfo, progress, tracingScope, ct).ConfigureAwait(continueOnCapturedContext: false);
                }
                catch (Exception e) when (tracingScope.IgnoreAndTag(e)) { throw; }
            }
        }

        private async Task<SeekableUploadResponse> UploadDiskFileImpl(
            UploadFileRequest uploadInfo,
            IProgress<UploadProgress>? progress,
            IOpenTracingScope tracingScope,
            CancellationToken ct
            )
        {
            // The stopwatch starts before the file is opened, so the reported duration of a single
            // upload includes opening the file and detecting the metadata.
            Stopwatch watch = Stopwatch.StartNew();
            //Tag the bucket and object keys.
            tracingScope.TagWith(Internals.TracingConstants.TagKeyBucket, uploadInfo.ObjectCreationData.BucketKey);
            tracingScope.TagWith(Internals.TracingConstants.TagKeyObject, uploadInfo.ObjectCreationData.ObjectKey);

            //Allow other process to read the file while it's being uploaded
            using var firstStream = _file.OpenOverlapped(uploadInfo.Path, FileMode.Open, FileAccess.Read, uploadInfo.SharingAccess);
            // Length is read once and reused, both to choose the upload mode and to compute part
            // counts and progress totals.
            var length = firstStream.Length;
            var filename = Path.GetFileName(uploadInfo.Path);
            var extension = Path.GetExtension(filename);
            tracingScope.TagWith(Internals.TracingConstants.TagKeyFileExtension, extension);
            tracingScope.TagWith(Internals.TracingConstants.TagKeyFileSize, (double?)length);

            // A content type supplied by the caller is kept; only when it is null is one guessed
            // from the file name, and that guess is written back onto the caller's request.
            uploadInfo.ObjectCreationData.ContentType = uploadInfo.ObjectCreationData.ContentType
                ?? new System.Net.Http.Headers.MediaTypeHeaderValue(_mimeTypes.GetMimeType(filename));

            //Fill the remaining fields.
            var commonRequest = new CommonUploadRequest
            {
                ContentDisposition = _contentDispositionCreator.GetFileContentDisposition(uploadInfo.Path),
                ObjectCreationData = uploadInfo.ObjectCreationData,
            };

            // Every log entry written during this upload carries these keys, including entries
            // from the resumable path and from the inner uploader calls made inside this scope.
            using var _ = _logger.BeginScope(new Dictionary<string, object>
            {
                { "StorageFilePath", uploadInfo.Path },
                { "StorageObjectSize", length },
                { "StorageContentDisposition", commonRequest.ContentDisposition },
                { "StorageContentType", commonRequest.ObjectCreationData.ContentType! },
                { "OssObjectKey", commonRequest.ObjectCreationData.ObjectKey },
                { "OssBucketKey", commonRequest.ObjectCreationData.BucketKey },
            });

            return await UploadFileStream(uploadInfo, commonRequest, progress, tracingScope, firstStream, length, watch, ct).ConfigureAwait(false);
        }

        private async Task<SeekableUploadResponse> UploadFileStream(
            UploadFileRequest uploadInfo,
            CommonUploadRequest commonRequest,
            IProgress<UploadProgress>? progress,
            IOpenTracingScope tracingScope,
            Stream firstStream,
            long length,
            Stopwatch watch,
            CancellationToken ct)
        {

            // If the stream length is small enough, use the single file upload.
            if (length < _minimumSingleSize)
            {
                // A length equal to the minimum already goes down the resumable path; only files
                // strictly smaller than it are sent in one request.
                var singleResponse = await _uploader.UploadSingleAsync(firstStream, commonRequest, uploadInfo.CanStreamWrite, ct).ConfigureAwait(continueOnCapturedContext: false);
                // Any exception thrown by the caller's progress handler is swallowed, so a faulty
                // handler cannot turn an upload that has already completed into a failure.
                try { progress?.Report(new UploadProgress(0, new UploadProgressContext(1, length, length))); } catch { }
                return new SeekableUploadResponse
                {
                    Details = singleResponse.Details,
                    TotalSize = length,
                    Duration = watch.Elapsed,
                };
            }

            // Show a message if the minimal size has not been met (override).
            var currentPartSize = uploadInfo.PartSize;
            // Three cases: no override uses the configured size; an override below the resumable
            // minimum is raised to that minimum; any other override is used as given, with only a
            // message logged.
            if (currentPartSize == null)
            {
                currentPartSize = _partSize;
            }
            else if (currentPartSize < Constants.MinimumResumablePartSize)
            {
                _logger.LogInformation(Messages.UploadMessage.FileLargerThanPartMessage, length);
                currentPartSize = Constants.MinimumResumablePartSize;
            }
            else
            {
                _logger.LogInformation(Messages.UploadMessage.OnlyMinPartSupportedMessage);
            }

            //To simplify reporting we use return a stream with substreams
            var reportTimes = (int)Math.Ceiling(1.0 * length / currentPartSize.Value);
            // Each part gets its own wrapper around the same opened file stream, numbered from 1
            // and given the full file length as the progress total.
            var progresses = Enumerable.Range(0, reportTimes).Select(x => WrapProgressStream(progress, firstStream, x + 1, length)).ToList();

            return await _uploader.UploadResumableAsync(
                _subStreamFactory.GetSubStreams(commonRequest.ObjectCreationData.ObjectKey,
                    progresses,
                    currentPartSize.Value,
                    uploadInfo.BatchSize,
                    uploadInfo.MaxConcurrency),
                commonRequest,
                ct)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// If wrapping throws, the filter disposes the underlying stream and the original exception
        /// is rethrown.
        /// </summary>
        private Stream WrapProgressStream(IProgress<UploadProgress>? progress, Stream stream, int part, long totalLength)
        {
            try
            {
                return _progressFactory.WrapStreamWithReporting(
                    stream,
                    progress,
                    part,
                    totalLength);
            }
            catch (Exception) when (IgnoreCatch.AndDispose(stream)) { throw; }
        }
    }
}

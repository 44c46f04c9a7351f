// Written for the first commit's missing class: the IStorageDownloader that StorageDownloaderFactory builds.
// Downloads an object into a caller's stream and checks its SHA-1 against the object's details.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Extensions;
using Autodesk.Extensions.OpenTracing;
using Autodesk.Http;
using Autodesk.Storage.Client.Entities;
using Autodesk.Storage.Client.Internals;
using Microsoft.Extensions.Logging;

namespace Autodesk.Storage.Client
{
    /// <summary>
    /// Fetches an object's details, then streams its body through a hashing wrapper into the
    /// caller's stream, reporting progress and tracing the whole call as one span. Each dependency
    /// goes through Check.IsNotNull in the constructor before it is stored.
    /// </summary>
    public class StorageDownloader : IStorageDownloader
    {
        private readonly ILogger<StorageDownloader> _logger;
        private readonly IStorageClient _client;
        private readonly IResumableStreamCopier _copier;
        private readonly IDownloadStreamHasherFactory _hasherFactory;
        private readonly IOpenInternalTracer _tracer;

        public StorageDownloader(ILogger<StorageDownloader> logger, IStorageClient client, IResumableStreamCopier copier, IDownloadStreamHasherFactory hasherFactory, IOpenInternalTracer tracer)
        {
            Check.IsNotNull(logger, nameof(logger));
            Check.IsNotNull(client, nameof(client));
            Check.IsNotNull(copier, nameof(copier));
            Check.IsNotNull(hasherFactory, nameof(hasherFactory));
            Check.IsNotNull(tracer, nameof(tracer));
            _logger = logger;
            _client = client;
            _copier = copier;
            _hasherFactory = hasherFactory;
            _tracer = tracer;
        }

        /// <summary>
        /// Details are requested before the download because both the hasher and the progress total
        /// fall back on them. The hasher and the response are disposed when their using block is
        /// left, whether by return or by exception.
        /// </summary>
        public async Task<DownloadObjectDetails> DownloadToAsync(DownloadRequest request, Stream destination, IProgress<DownloadProgress> progress = null, CancellationToken ct = default)
        {
            Check.IsNotNull(request, nameof(request));
            Check.IsNotNull(destination, nameof(destination));
            using (var tracingScope = _tracer.CreateActiveInternalSpan(TracingConstants.SpanNameDownload))
            {
                try
                {
                    tracingScope.TagWith(TracingConstants.TagKeyBucket, request.BucketKey);
                    tracingScope.TagWith(TracingConstants.TagKeyObject, request.ObjectKey);
                    var details = (await _client.GetObjectDetailsAsync(new GetObjectDetailsRequest
                    {
                        BucketKey = request.BucketKey,
                        ObjectKey = request.ObjectKey,
                        AcmSession = request.AcmSession,
                    }, request.Properties, ct).ConfigureAwait(false)).Body;
                    // Tagged before the download starts, so a failed download still leaves the
                    // size on the span.
                    tracingScope.TagWith(TracingConstants.TagKeyFileSize, (double?)details.Size);

                    // A range holds only part of the object, so its bytes are hashed but not held
                    // against the whole object's SHA-1.
                    using (var hasher = _hasherFactory.Create(request.Range == null ? details : new ObjectDetails(), destination))
                    using (var response = await _client.DownloadAsync(request, ct).ConfigureAwait(false))
                    {
                        // Progress total is the response's ContentLength when it gives one, else
                        // the size from the details; for example, a 5,000-byte object sent with no
                        // length header has its positions reported out of 5,000.
                        var total = response.ContentLength ?? details.Size;
                        // Bytes go to hasher.Destination, not straight to destination, so each one
                        // is hashed as it is written. With no caller progress, the copier gets
                        // null rather than a wrapper.
                        var copied = await _copier.CopyAsync(response.Body, hasher.Destination,
                            progress == null ? null : new PositionProgress(position => progress.Report(new DownloadProgress(position, total))), ct).ConfigureAwait(false);
                        // Runs only after CopyAsync has finished the whole body; its result is
                        // returned as DownloadedSha1.
                        var sha1 = hasher.ValidateHash();
                        _logger.LogDebug("Downloaded {Bytes} bytes of {Bucket}/{Object}", copied, request.BucketKey, request.ObjectKey);
                        return new DownloadObjectDetails
                        {
                            Object = details,
                            Headers = new DownloadHeaderObjectDetails(response.Headers),
                            DownloadedSha1 = sha1,
                        };
                    }
                }
                catch (Exception ex) when (tracingScope.IgnoreAndTag(ex))
                {
                    // Exception filters run before the stack unwinds, so IgnoreAndTag sees the
                    // span still active; whether it returns true or false, the exception leaves
                    // this method as it was thrown.
                    throw;
                }
            }
        }

        // Reports on the copying thread, unlike System.Progress, which posts to a context.
        private sealed class PositionProgress : IProgress<long>
        {
            private readonly Action<long> _report;

            public PositionProgress(Action<long> report)
            {
                _report = report;
            }

            /// <summary>
            /// Calls the delegate inline, so each position reaches the caller's IProgress before
            /// the copier goes on.
            /// </summary>
            public void Report(long value) => _report(value);
        }
    }
}

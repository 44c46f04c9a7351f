/*
 * Uploads object content to storage, either as a single request carrying a SHA-1 or as ranged
 * parts within an upload session. GeneratePartTasksAsync walks the part enumerator and builds a
 * Content-Range for each part from the running offset. It skips ranges the session checker reports
 * as already uploaded, and it hands non-final parts to one callback and the final part to another.
 * The series and parallel methods differ only in those callbacks. Non-final parts must answer 202
 * Accepted, and when the final part does not return 200 with a body, the object details are
 * fetched in a separate request.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Http.Fluent;
using Autodesk.Extensions;
using Autodesk.Storage.Client.Entities;
using Autodesk.Storage.Client.Progress;
using Microsoft.Extensions.Logging;

namespace Autodesk.Storage.Client.Internals
{
    public partial class StorageUploader: IStorageUploader
    {
        private readonly ILogger<StorageUploader> _logger;
        private readonly IStorageClient _client;
        private readonly IUploadPartHasher _partHasher;
        private readonly IUploadPartRangeChecker _partRangeChecker;
        private readonly IUploadSessionChecker _uploadSessionChecker;

        public StorageUploader(ILogger<StorageUploader> logger, IStorageClient client, IUploadPartHasher partHasher, IUploadPartRangeChecker rangeChecker, IUploadSessionChecker uploadSessionChecker)
        {
            Check.IsNotNull(logger, nameof(logger));
            Check.IsNotNull(client, nameof(client));
            Check.IsNotNull(partHasher, nameof(partHasher));
            Check.IsNotNull(rangeChecker, nameof(rangeChecker));
            Check.IsNotNull(uploadSessionChecker, nameof(uploadSessionChecker));
            
            _logger = logger;
            _client = client;
            _partHasher = partHasher;
            _partRangeChecker = rangeChecker;
            _uploadSessionChecker = uploadSessionChecker;
        }

        public async Task<BaseObjectDetails> UploadSingleSeekableStreamAsync(CommonUploadRequest uploadInfo, Stream stream, CancellationToken ct)
        {
            // The SHA-1 is computed before the request is built, and the same stream is then sent
            // as the content.
            var sha1 = await GetStreamSha1(stream, ct).ConfigureAwait(false);
            var uploadRequestInfo = new SingleUploadRequest()
            {
                ContentSha1 = sha1,
                ContentStream = stream
            };
            var response = await _client.OneShotUploadAsync(uploadInfo, uploadRequestInfo, ct).ConfigureAwait(false);
            return response.Body;
        }

        /// <summary>
        /// Each non-final part is awaited before the next one is handled, so the first bad status
        /// throws and stops the loop.
        /// </summary>
        public async Task<BaseObjectDetails> UploadSeekablePartsInSeriesAsync(CommonUploadRequest uploadInfo, string sessionId, long totalBytes, IStorageAsyncEnumerator<Stream> partEnumerator, CancellationToken ct)
        {
            Check.IsNotNull(uploadInfo, nameof(uploadInfo));
            Check.IsNotNullOrWhitespace(sessionId, nameof(sessionId));
            Check.IsNotNull(partEnumerator, nameof(partEnumerator));

            var publicUploadResult = await GeneratePartTasksAsync(uploadInfo, sessionId, totalBytes, partEnumerator,
                // normalUploadTask
                async (normalUploadPartTask, partCount) =>
                {
                    var result = await normalUploadPartTask.ConfigureAwait(false);
                    // An empty Maybe is not checked, so only a present response with a code other
                    // than 202 fails.
                    if (result.HasValue && result.Value.StatusCode != HttpStatusCode.Accepted)
                    {
                        throw new InvalidOperationException($"Unexpected interim OSS response - non-final part {partCount} was not 202 Accepted - actual code is {result.Value.StatusCode}");
                    }
                },
                // finalUploadTask
                async (finalUploadPartTask) =>
                {
                    return await finalUploadPartTask().ConfigureAwait(false);
                }
                , ct).ConfigureAwait(false);
            return publicUploadResult;
        }

        public async Task<BaseObjectDetails> UploadSeekablePartsInParallelAsync(CommonUploadRequest uploadInfo, string sessionId, long totalBytes, IStorageAsyncEnumerator<Stream> partEnumerator, CancellationToken ct)
        {
            Check.IsNotNull(uploadInfo, nameof(uploadInfo));
            Check.IsNotNullOrWhitespace(sessionId, nameof(sessionId));
            Check.IsNotNull(partEnumerator, nameof(partEnumerator));
            
            // A failed part cancels this source, which reaches the other part uploads through the
            // linked token.
            var groupCancel = new CancellationTokenSource();

            try
            {
                using (var mergedCancel = CancellationTokenSource.CreateLinkedTokenSource(ct, groupCancel.Token))
                {
                    // This list is only touched from the callbacks, which GeneratePartTasksAsync
                    // calls one at a time.
                    var tasks = new System.Collections.Generic.List<Task<Maybe<JsonResponse<CreatedPartDetails>>>>();
                    var publicUploadResult = await GeneratePartTasksAsync(uploadInfo, sessionId, totalBytes, partEnumerator,
                        // normalUploadTask
                        (normalUploadPartTask, partCount) =>
                        {
                            // The part upload is already running when it is passed in; Task.Run
                            // only yields a proxy task that completes with it, and
                            // mergedCancel.Token was also passed to that upload through
                            // GeneratePartTasksAsync.
                            tasks.Add(Task.Run(() => normalUploadPartTask, mergedCancel.Token));

                            return Task.CompletedTask;
                        },
                        // finalUploadTask
                        async (finalUploadPartTask) =>
                        {
                            // The list is empty when there is only one part or when all earlier
                            // parts were skipped as already uploaded.
                            if (tasks.Any())
                            {
                                try
                                {
                                    // Awaiting the first finished task rethrows its exception, if
                                    // any, which triggers the group cancel.
                                    var firstFinished = await Task.WhenAny(tasks).ConfigureAwait(false);
                                    await firstFinished.ConfigureAwait(false);
                                }
                                catch (Exception) when (CancelOnFailure(groupCancel))
                                {
                                    throw;
                                }
                                
                                // Waits for the remaining parts and throws if any of them failed.
                                var all = await Task.WhenAll(tasks).ConfigureAwait(false);

                                var wrongCodes = all
                                    .Where(x => x.HasValue && x.Value.StatusCode != HttpStatusCode.Accepted)
                                    .ToArray();
                                if (wrongCodes.Any())
                                {
                                    throw new InvalidOperationException($"Unexpected interim OSS response; non-final part was successful but not 202 Accepted - actual code is {wrongCodes.First().Value.StatusCode}");
                                }
                            }

                            // The final part is uploaded only after every non-final part has
                            // finished with 202 or an empty result.
                            return await finalUploadPartTask().ConfigureAwait(false);
                        }
                        , mergedCancel.Token).ConfigureAwait(false);
                    return publicUploadResult;
                }
            }
            finally
            {
                // The linked source is disposed by the using block before this runs.
                groupCancel?.Dispose();
            }
        }

        /// <summary>
        /// Used as an exception filter: it cancels the group and returns false, so the exception is
        /// never caught and propagates unchanged.
        /// </summary>
        private bool CancelOnFailure(CancellationTokenSource groupCancel)
        {
            groupCancel.Cancel();
            return false;
        }

        /// <summary>
        /// The loop reads one part ahead, so it knows which part is last. Non-final parts go to
        /// mainPartsFunctor along with their 1-based count, and the final upload goes to
        /// finalPartFunctor as a delegate that runs only when the functor calls it.
        /// </summary>
        public async Task<BaseObjectDetails> GeneratePartTasksAsync(CommonUploadRequest uploadInfo, string sessionId, long totalBytes, IStorageAsyncEnumerator<Stream> partEnumerator, Func<Task<Maybe<JsonResponse<CreatedPartDetails>>>, long, Task> mainPartsFunctor, Func<Func<Task<Maybe<JsonResponse<CreatedPartDetails>>>>, Task<Maybe<JsonResponse<CreatedPartDetails>>>> finalPartFunctor , CancellationToken ct)
        {
            Check.IsNotNull(uploadInfo, nameof(uploadInfo));
            Check.IsNotNull(uploadInfo.ObjectCreationData, nameof(uploadInfo.ObjectCreationData));
            Check.IsNotNullOrWhitespace(sessionId, nameof(sessionId));
            Check.IsNotNull(partEnumerator, nameof(partEnumerator));
            Check.IsNotNull(mainPartsFunctor, nameof(mainPartsFunctor));
            Check.IsNotNull(finalPartFunctor, nameof(finalPartFunctor));
            Check.IsPositive(totalBytes, nameof(totalBytes));

            // Reads the first part up front, so the loop can treat Current as the part it is
            // handling.
            var hasMore = await partEnumerator.MoveNextAsync(ct).ConfigureAwait(false);
            if (!hasMore)
            {
                throw new ArgumentException("Supplied stream parts are empty; nothing to upload",
                    nameof(partEnumerator));
            }

            // A null result disables skipping, so every part is uploaded.
            var existingParts = await _uploadSessionChecker.GetExistingSessionStatus(uploadInfo.ObjectCreationData, sessionId, ct).ConfigureAwait(false);

            BaseObjectDetails returnValue = null;

            long count = 0;
            long positionSoFar = 0;
            do
            {
                var currentStream = partEnumerator.Current;
                if (currentStream == null)
                {
                    throw new ArgumentException("Supplied stream parts contain null streams", nameof(partEnumerator));
                }

                var currentStreamLength = currentStream.Length;
                // For parts of 4, 4 and 2 bytes with a total of 10, the ranges are 0-3/10, 4-7/10
                // and 8-9/10.
                var range = new ContentRangeHeaderValue(positionSoFar, positionSoFar + currentStreamLength - 1,
                    totalBytes);

                positionSoFar += currentStreamLength;
                count++;

                // Advancing before the upload decides whether this part is the last one; with the
                // non-seekable enumerator, this reads the next part from the input before the
                // current one is sent.
                hasMore = await partEnumerator.MoveNextAsync(ct).ConfigureAwait(false);
                if (existingParts != null && _partRangeChecker.IsAlreadyUploaded(range, existingParts))
                {
                    // this one is already uploaded; advance and go on
                    currentStream.Position = currentStream.Length;
                    if (!hasMore)
                    {
                        // last one is already there; the final functor still completes the earlier parts
                        await finalPartFunctor(() => Task.FromResult(default(Maybe<JsonResponse<CreatedPartDetails>>))).ConfigureAwait(false);
                    }
                }
                else if (!hasMore)
                {
                    // last one; save execution until end
                    var uploadRes = await finalPartFunctor(async () =>
                    {
                        var result = await RunPartUploadTaskAsync(uploadInfo, currentStream, sessionId, range, ct)
                            .ConfigureAwait(false);
                        return result;
                    }).ConfigureAwait(false);
                    // Only a 200 OK with a value gives the final details; any other outcome leaves
                    // returnValue null.
                    if (uploadRes.HasValue && uploadRes.Value.StatusCode == HttpStatusCode.OK)
                    {
                        // we've reached the end - the upload is done
                        returnValue = uploadRes.Value.Body;
                    }
                }
                else
                {
                    // not the last part; hand it to the main parts functor
                    await mainPartsFunctor(
                        RunPartUploadTaskAsync(uploadInfo, currentStream, sessionId, range, ct), count).ConfigureAwait(false);
                }
            } while (hasMore);

            // Reached when the final part was skipped, returned nothing, or did not answer 200.
            if (returnValue == null)
            {
                // the final part did not yield the object details
                // no big deal - now we need to pull the object details and return them
                var result = await _client.GetObjectDetailsAsync(new GetObjectDetailsRequest()
                {
                    AcmSession = uploadInfo.ObjectCreationData.AcmSession,
                    BucketKey = uploadInfo.ObjectCreationData.BucketKey,
                    ObjectKey = uploadInfo.ObjectCreationData.ObjectKey,
                    IncludeCreatedDate = true,
                    IncludeLastAccessedDate = true,
                    IncludeLastModifiedDate = true
                }, uploadInfo.ObjectCreationData.Properties, ct).ConfigureAwait(false);
                returnValue = result.Body;
            }

            return returnValue;
        }

        private Task<string> GetStreamSha1(Stream input, CancellationToken ct)
        {
            // The hash is read from the inner BaseStream rather than through the progress wrapper.
            if (input is ProgressReadingStream progressingStream)
            {
                input = progressingStream.BaseStream;
            }
            return _partHasher.GetStreamSha1(input, ct);
        }
    }
}

using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Storage.Client.Entities;

namespace Autodesk.Storage.Client.Internals
{
    public interface IStorageUploader
    {
        /// <summary>
        /// Sends the whole seekable stream in one call.
        /// </summary>
        Task<BaseObjectDetails> UploadSingleSeekableStreamAsync(CommonUploadRequest uploadInfo, Stream stream, CancellationToken ct);

        /// <summary>
        /// The series and parallel variants take the same inputs. All parts share one sessionId,
        /// and totalBytes covers the whole object.
        /// </summary>
        Task<BaseObjectDetails> UploadSeekablePartsInSeriesAsync(
            CommonUploadRequest uploadInfo, string sessionId, long totalBytes, IStorageAsyncEnumerator<Stream> partEnumerator, CancellationToken ct);

        Task<BaseObjectDetails> UploadSeekablePartsInParallelAsync(
            CommonUploadRequest uploadInfo, string sessionId, long totalBytes, IStorageAsyncEnumerator<Stream> partEnumerator, CancellationToken ct);

        /// <summary>
        /// Sends a file's stream in one call; a stream that may not be sent as it is goes up as a copy in memory.
        /// </summary>
        Task<SeekableUploadResponse> UploadSingleAsync(Stream stream, CommonUploadRequest uploadInfo, bool canStreamWrite, CancellationToken ct);

        /// <summary>
        /// Sends a file's parts in one new session, at once when the parts allow more than one at a time.
        /// </summary>
        Task<SeekableUploadResponse> UploadResumableAsync(Progress.SubStreamParts parts, CommonUploadRequest uploadInfo, CancellationToken ct);

        /// <summary>
        /// Sends a piece of an object: the whole object in one call, else one part of the session named by sessionId.
        /// </summary>
        Task<BaseObjectDetails> UploadAsync(System.Guid sessionId, CommonUploadComponents objectCreationData, PartialFile file, long totalBytes, System.IProgress<UploadProgress> progress, CancellationToken ct);

        /// <summary>
        /// Sends the buffered bytes as the part that starts where the persisted state stands, and records them there.
        /// </summary>
        Task PutPartWithChecksumAsync(MemoryStream fill, PersistedUploadState persistedState, CommonUploadRequest uploadInfo,
            System.Collections.Generic.SortedList<int, PartRange> partRanges, System.IProgress<UploadProgress> progress, CancellationToken ct);

        /// <summary>
        /// The stored object's details once all parts are up, checked against the size and SHA-1 of what was sent.
        /// </summary>
        Task<BaseObjectDetails> FinalizeResumableAsync(CommonUploadRequest uploadInfo, string checksum, long totalBytes, CancellationToken ct);
    }
}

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
    }
}

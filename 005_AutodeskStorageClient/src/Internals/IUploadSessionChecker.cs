/*
 * Looks up an existing upload session and returns the byte ranges it reports as a
 * RangeHeaderValue, the form IUploadPartRangeChecker tests parts against.
 */
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Storage.Client.Entities;

namespace Autodesk.Storage.Client.Internals
{
    public interface IUploadSessionChecker
    {
        Task<RangeHeaderValue> GetExistingSessionStatus(CommonUploadComponents uploadInfo, string sessionId, CancellationToken ct);
    }
}

// Written for the first commit's missing half of StorageUploader: sending one part of a resumable upload.
using System.IO;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Extensions;
using Autodesk.Http.Fluent;
using Autodesk.Storage.Client.Entities;
using Autodesk.Storage.Client.Logging;
using Microsoft.Extensions.Logging;

namespace Autodesk.Storage.Client.Internals
{
    public partial class StorageUploader
    {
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
                    throw;
                }
            }
        }
    }
}

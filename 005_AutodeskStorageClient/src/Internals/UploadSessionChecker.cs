using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Extensions;
using Autodesk.Storage.Client.Entities;
using Microsoft.Extensions.Logging;

namespace Autodesk.Storage.Client.Internals;

/// <summary>
/// Methods to query upload sessions for status
/// </summary>
public class UploadSessionChecker : IUploadSessionChecker
{
    private readonly ILogger<UploadSessionChecker> _logger;
    private readonly IStorageClient _client;
    private const string RangeHeader = "Range";

    /// <summary>
    /// Initializes a new instance of the <see cref="UploadSessionChecker"/> class.
    /// </summary>
    /// <param name="logger"> Logging implementation for informational ouput </param>
    /// <param name="client"> The client to communicate with OSS </param>
    public UploadSessionChecker(ILogger<UploadSessionChecker> logger, IStorageClient client)
    {
        Check.IsNotNull(logger, nameof(logger));
        Check.IsNotNull(client, nameof(client));
        _logger = logger;
        _client = client;
    }

    /// <summary>
    /// Fetches a session id's range status.
    /// </summary>
    /// <param name="uploadInfo">
    /// The request identifying the bucket, object and session to check status on.
    /// </param>
    /// <param name="sessionId">The upload session.</param>
    /// <param name="ct">Cancellation token.</param>
    /// <returns>The set of uploaded ranges, or null if none have been uploaded.</returns>
    public async Task<RangeHeaderValue?> GetExistingSessionStatus(CommonUploadComponents uploadInfo, string sessionId, CancellationToken ct)
    {
        Check.IsNotNull(uploadInfo, nameof(uploadInfo));
        Check.IsNotNullOrWhitespace(sessionId, nameof(sessionId));

        try
        {
            // The upload's Properties are forwarded with the status query.
            var sessionStatus = await _client.GetSessionStatusAsync(new GetSessionStatusRequest()
            {
                BucketKey = uploadInfo.BucketKey,
                ObjectKey = uploadInfo.ObjectKey,
                SessionId = sessionId
            }, uploadInfo.Properties, ct).ConfigureAwait(false);

            // Stored ranges come back in a Range header. A missing or unparsable header falls
            // through to null.
            if (sessionStatus.Headers.ContainsKey(RangeHeader) && RangeHeaderValue.TryParse(sessionStatus.Headers[RangeHeader], out var returning))
            {
                return returning;
            }
        }
        catch (StorageException ex) when (ex.Response.StatusCode == HttpStatusCode.NotFound)
        {
        }
        catch (Exception ex)
        {
            // Any other failure is logged and also yields null, so the caller treats the upload as
            // starting from nothing instead of failing.
            _logger.WithCallSite().LogException("Failed to obtain session status; continuing as though full upload", ex);
        }

        // Null covers three cases: no stored ranges, an unknown session (404, ignored without
        // logging), and any other error.
        return null;
    }
}

using Autodesk.Http;
using Autodesk.Http.Retry;
using Autodesk.Storage.Client.Entities;
using System;
using System.Threading;

namespace Autodesk.Storage.Client
{
    /// <summary>This detection strategy is unfortunately needed because S3 is eventually consistent, and so we have to retry in the event that we detect a mismatch because of this.</summary>
    public class StorageRetryDetectionStrategy : HttpRetryDetectionStrategy
    {
        /// <inheritdoc />
        public override bool ShouldRetry(IRestClientContext context, Exception ex, CancellationToken cancellationToken)
        {
            // A checksum mismatch is always retried, whatever the base rules say; all other
            // exceptions go to the HTTP detection logic unchanged.
            if (ex is MismatchedChecksumsException) return true;
            return base.ShouldRetry(context, ex, cancellationToken);
        }
    }
}

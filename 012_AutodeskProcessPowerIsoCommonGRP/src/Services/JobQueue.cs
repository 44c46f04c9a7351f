using System.Threading.Channels;
using Autodesk.ProcessPower.Iso.Common;
using Autodesk.ProcessPower.Iso.CommonGRPC.model;

namespace Autodesk.ProcessPower.Iso.CommonGRPC.Services
{
    /// <summary>
    /// The shared job queue: an unbounded channel read by the one worker.
    /// </summary>
    public class JobQueue : IJobQueue
    {
        /// <summary>
        /// Unbounded, so writes never wait for room; QueueAsync finishes at once unless the token
        /// is cancelled.
        /// </summary>
        private readonly Channel<(IsoServiceSubcriber, JobQueueItem)> _queue = Channel.CreateUnbounded<(IsoServiceSubcriber, JobQueueItem)>();

        public ValueTask QueueAsync((IsoServiceSubcriber, JobQueueItem) jobQueueItem, CancellationToken token = default)
        {
            return _queue.Writer.WriteAsync(jobQueueItem, token);
        }

        public ValueTask<(IsoServiceSubcriber, JobQueueItem)> DequeueAsync(CancellationToken token = default)
        {
            // Waits until an item arrives; cancelling the token throws OperationCanceledException.
            return _queue.Reader.ReadAsync(token);
        }
    }
}

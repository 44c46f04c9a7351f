/*
 * Defines a queue of jobs, each paired with the subscriber that submitted it, so whoever dequeues
 * a job can report its completion back to that subscriber.
 */
using Autodesk.ProcessPower.Iso.CommonGRPC.model;
using Autodesk.ProcessPower.Iso.Common;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;


namespace Autodesk.ProcessPower.Iso.CommonGRPC.Services
{
    public interface IJobQueue
    {
        ValueTask QueueAsync((IsoServiceSubcriber,JobQueueItem) jobQueueItem, CancellationToken token = default);
        ValueTask<(IsoServiceSubcriber,JobQueueItem)> DequeueAsync(CancellationToken token = default);
    }
}

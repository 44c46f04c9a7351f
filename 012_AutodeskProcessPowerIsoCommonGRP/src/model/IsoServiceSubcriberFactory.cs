/*
 * Hands out subscribers that all share one injected job queue, so jobs from every subscriber land
 * in the same queue.
 */
using Autodesk.ProcessPower.Iso.Common;
using Autodesk.ProcessPower.Iso.CommonGRPC.Services;

namespace Autodesk.ProcessPower.Iso.CommonGRPC.model
{
    public class IsoServiceSubcriberFactory : IIsoServiceSubcriberFactory
    {
        private readonly IJobQueue _jobQueue;

        public IsoServiceSubcriberFactory(IJobQueue jobQueue) {
            _jobQueue = jobQueue;
        }

        public IIsoServiceSubcriber GetSubsciber()
        {
            // Creates a new instance per call, and each instance has its own event handlers.
            return new IsoServiceSubcriber(_jobQueue);
        }

    }
}

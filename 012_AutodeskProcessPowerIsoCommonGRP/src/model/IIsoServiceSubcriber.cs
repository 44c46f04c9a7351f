/*
 * Declares what a subscriber offers: submitting a JSON job, control calls and a completion
 * callback.
 */
using Autodesk.ProcessPower.Iso.Common;

namespace Autodesk.ProcessPower.Iso.CommonGRPC.model
{
    public interface IIsoServiceSubcriber
    {
        Task EnqueueJob(string job);
        void CancelCurrentJob();
        void Shutdown();
        void CallJobCompleted(Job job);
    }
}

/*
 * Declares how callers obtain a subscriber instance for submitting jobs.
 */
using Autodesk.ProcessPower.Iso.Common;

namespace Autodesk.ProcessPower.Iso.CommonGRPC.model
{
    public interface IIsoServiceSubcriberFactory
    {
        IIsoServiceSubcriber GetSubsciber();
    }
}

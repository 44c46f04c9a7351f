/*
 * Defines internal status values, three for an image and eight for a cloud process, with None
 * last.
 */
using Autodesk.ProcessPower.IsoFilters.IsoFilterDefinitions;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    internal enum ImageName
    {
        Pending,
        Processing,
        Completed
    }

    internal enum IsoCloudProcessStatus
    {
        Pending,
        Started,
        Processing,
        Complete,
        Failed,
        Canceled,
        TimeOut,
        None
    }
}

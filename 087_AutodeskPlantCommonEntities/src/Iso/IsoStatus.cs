/*
 * States from None (0) to TimeOut (9), with None as the default value.
 */
namespace Autodesk.Plant.Common.Entities.Iso
{
    public enum IsoStatus
    {
        None = 0,
        Registered,
        Started,
        Processing,
        AddingToProject,
        Complete,
        RecoverableFailed,
        Failed,
        Canceled,
        TimeOut
    }
}

/*
 * Outcome codes for an operation, with Success as the zero value.
 */
namespace Autodesk.ProcessPower.Iso.Common
{
    public enum OperationStatus
    {
        Success = 0,
        Warnings,
        Failed,
        Canceled,
        Skipped
    }
}

/*
 * Thrown by Utils.isKindOfClass when the native data links manager pointer is null.
 */
namespace Autodesk.ProcessPower.Exceptions
{
    public class PnIDInvalidDataLinksManagerException : PnIDException
    {
        public PnIDInvalidDataLinksManagerException()
        {
        }
    }
}

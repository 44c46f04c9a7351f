/*
 * Signals that a data cache entry could not be created; the parameterless constructor supplies a
 * fixed message, the other takes the caller's.
 */
namespace Autodesk.ProcessPower.Exceptions
{
    public class PnIDFailedCreateDataCacheEntryException : PnIDException
    {
        public PnIDFailedCreateDataCacheEntryException(string message) :
            base(message)
        {
        }

        public PnIDFailedCreateDataCacheEntryException() :
            base("Failed to create data cache entry for entity")
        {
        }
    }
}

/*
 * Marks an invalid database; it adds no data to PnIDException.
 */
namespace Autodesk.ProcessPower.Exceptions
{
    public class PnIDInvalidDatabaseException : PnIDException
    {
        public PnIDInvalidDatabaseException()
        {
        }
    }
}

/*
 * Status codes for a result: ok, substitution, unavailable or error.
 */
namespace PCFIn
{
    public enum PCFStatus
    {
        eOk = 0,
        eSubstitution = 1,
        eUnavailable = 2,
        eError = 3,
    }
}

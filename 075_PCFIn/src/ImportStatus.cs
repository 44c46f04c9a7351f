/*
 * Outcome values for an import: OK, Failed or Cancelled, numbered zero to two.
 */
namespace PCFIn
{
    public enum ImportStatus
    {
        OK = 0,
        Failed = 1,
        Cancelled = 2,
    }
}

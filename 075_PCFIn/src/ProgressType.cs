/*
 * Progress states: done, reading, doing, connecting, waiting, error, or none.
 */
namespace PCFIn
{
    public enum ProgressType
    {
        eDone = 0,
        eReading = 1,
        eDoing = 2,
        eConnecting = 3,
        eWaiting = 4,
        eError = 5,
        eNone = 6,
    }
}

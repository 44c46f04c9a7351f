/*
 * Event kinds, from no event through import start, progress updates and completion.
 */
namespace PCFIn
{
    public enum PCFINEventType
    {
        eNoEvent = 0,
        eImportingCompleted = 1,
        eUpdateFileProgress = 2,
        eUpdateWholeProgress = 3,
        eStartImporting = 4,
        eCommandCompleted = 5,
    }
}

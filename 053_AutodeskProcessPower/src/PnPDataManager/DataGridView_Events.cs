#nullable enable

using Autodesk.ProcessPower.PnPDataManager;

namespace Autodesk.ProcessPower.PnPDataManager;

/// <summary>
/// The Evet spelling is the real name of the event args type.
/// </summary>
public delegate void PnPDMImportTagValueValidateEventHandler(object sender, PnPDMImportTagValueValidateEvetArgs args);
public delegate void PnPDataGridViewImportChangesEventHandler(object sender, PnPDataGridViewImportEventArgs args);
public delegate void PnPDataGridViewImportChangesResetEventHandler(object sender, DataManagerEventArgs args);
public delegate void PnPDataGridColumnStatusValidationEventHandler(object sender, PnPDataGridColumnStatusValidationEventArgs args);

/// <summary>
/// Result of validating an imported tag value.
/// </summary>
public enum ImportTagValidationStatus
{
    /// <summary>
    /// Skipped means no validation was run, which is different from a failed check.
    /// </summary>
    Skipped,
    ValidatedGood,
    ValidatedWrong
}

/// <summary>
/// Kind of data grid view import event.
/// </summary>
public enum PnPDataGridViewImportEventType
{
    /// <summary>
    /// Changed is raised for each imported change; Finalized marks the end of the import.
    /// </summary>
    Changed,
    Finalized
}

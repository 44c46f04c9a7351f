#nullable enable
namespace Autodesk.ProcessPower.DataGrid;

/// <summary>
/// Enumerated type for determining the corresponding custom information
/// the user wants to unsure is displayed.
/// </summary>
public enum InfoDialogs
{
    /// <summary>
    /// Each value names an informational dialog whose display the user can control.
    /// </summary>
    ImportInfoDialog,
    AnnotationInfoDialog,
    ResetColumnOrder,
}

namespace Autodesk.ProcessPower.DataGrid;

/// <summary>
/// Whether editing a row of a drawing is allowed.
/// </summary>
internal enum DocumentRowEditStatus
{
    /// <summary>
    /// Status not yet worked out; the other two values are the outcome of checking.
    /// </summary>
    Undefined,
    Allowed,
    NotAllowed
}

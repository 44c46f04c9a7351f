namespace Autodesk.ProcessPower.InternalUtils
{
    /// <summary>
    /// How a drawing's visualization attachment is made when it is checked in to a vault (the project manager's
    /// VisualizationAttachment, from the vault visualization settings): none, a reference to the layouts, the
    /// visualization only, or a full insert.
    /// </summary>
    public enum DSDIncludeOverride
    {
        ForceFalse,
        ForceTrue,
        ForceVisualizationOnly,
        ForceFullInsert
    }
}

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    /// <summary>
    /// Numbering starts at one, so zero names no style kind.
    /// </summary>
    public enum StyleType
    {
        eGraphical = 1,
        eTagFormat = 2,
        eAnnotation = 3,
        eSegmentBreaker = 4,
        e3dAnnotation = 5,
        // the names the ortho drawings UI (022) reads them by
        General = eGraphical,
        Annotation = eAnnotation,
    }
}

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
        // the names 074's 3D class settings page reads them by (its annotations are the 3D ones)
        TagFormat = eTagFormat,
        Graphical_Annotation = e3dAnnotation,
        // the names 015's project setup pages read them by
        StandardStyle = eGraphical,
        Graphical = eGraphical,
        AnnotationStyle = eAnnotation,
        AppAnnoStyle = e3dAnnotation,
        kForStyle = eGraphical,
    }
}

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    /// <summary>
    /// The graphics preview panel under the name the project setup pages (074) and the compare window (015) use;
    /// it is GSPreviewCtrlA.
    /// </summary>
    public class GSPreviewCtrl : GSPreviewCtrlA
    {
    }
}

using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.PnPInternalUtils
{
    // The style editor dialog of the native P&ID UI module (PnIDUi.arx), which no part holds.
    public static partial class Utils
    {
        /// <summary>
        /// Opens the native style editor (edit 0: edit the style, 1: a new style based on sBaseOn); the module is not
        /// here, so it refuses with the host's exception, which the caller reports.
        /// </summary>
        public static int LaunchEditStyleDlg(int edit, string sStyleName, string sClassName, string sBaseOn, string sType, int hwndParent, bool bAllowRename)
        {
            throw new Exception(ErrorStatus.NotImplementedYet, "The style editor is in the native P&ID UI module (PnIDUi.arx).");
        }
    }
}

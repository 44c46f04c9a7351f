using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.PnP3dCommonUIMgd
{
    /// <summary>The common 3D task dialogs.</summary>
    public static class TaskDialogs
    {
        public const string LineLockedMessage = "The selected part is on a locked line. Unlock the line to change its parts.";

        /// <summary>Tells the user that the part is on a locked line (the host's alert; owner is not used by it).</summary>
        public static void ShowLineLockedAlertDialog(System.Windows.Forms.Control owner)
        {
            Application.ShowAlertDialog(LineLockedMessage);
        }
    }
}

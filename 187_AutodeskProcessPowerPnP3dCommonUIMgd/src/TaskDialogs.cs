using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.PnP3dCommonUIMgd
{
    /// <summary>The common 3D task dialogs.</summary>
    public static partial class TaskDialogs
    {
        public const string LineLockedMessage = "The selected part is on a locked line. Unlock the line to change its parts.";

        /// <summary>Tells the user that the part is on a locked line (the host's alert; owner is not used by it).</summary>
        public static void ShowLineLockedAlertDialog(System.Windows.Forms.Control owner)
        {
            Application.ShowAlertDialog(LineLockedMessage);
        }

        /// <summary>Tells the user that the named spec could not be loaded (not in the project's spec sheets).</summary>
        public static void ShowPipeSpecificationNotLoadedAlertDialog(System.Windows.Forms.Control owner, string specName)
        {
            Application.ShowAlertDialog(string.Format("The pipe specification {0} could not be loaded.", specName));
        }
    }
}

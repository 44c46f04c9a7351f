/*
 * Registers the PLANTENDCODES command, which opens the end-conditions dialog modally through
 * AutoCAD's application host.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.ProcessPower.P3dConnectionManagerUI
{
    public class Commands
    {
        public Commands()
        {
        }

        /// <summary>
        /// The Modal flag keeps the command from running while another command is active.
        /// </summary>
        [CommandMethod("PnP3dConnectionManagerUI", "PLANTENDCODES", "PLANTENDCODES", CommandFlags.Modal, null, null, "plantendcodes")]
        public static void ShowEndcodeDialog()
        {
            EndConditionsDlg dlgEndcodes = new EndConditionsDlg();
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(dlgEndcodes);
        }
    }
}

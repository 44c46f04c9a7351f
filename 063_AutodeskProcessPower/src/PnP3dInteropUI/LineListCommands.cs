/*
 * Registers the line list plug-in's AutoCAD commands and dialog callbacks. When the assembly
 * loads, Initialize hands two TaskDialogs methods to PnP3dInterop as delegates, and Terminate
 * passes null for both. PLANTPIDLINELIST checks that the command may run, loads PnP3dInterop.dll
 * if its service is not registered, and shows the line list. PLANTPIDSIZEMAPPING opens the size
 * mapping dialog modally when a project is open. HelpHookup holds help topic IDs and forwards one
 * to the shared help call.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using System.Windows.Forms;
using Autodesk.ProcessPower.Interop;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using System.Collections.Generic;


using Autodesk.ProcessPower.PnIDGUI;
using Autodesk.ProcessPower;
using Autodesk.ProcessPower.PnPCommonDatabase;
using Autodesk.ProcessPower.PnPUtilMgd;


namespace Autodesk.ProcessPower.PnP3dInteropUI
{
    class LineListCommands : IExtensionApplication
    {
        /// <summary>
        /// AutoCAD calls Initialize when the assembly loads, so PnP3dInterop can show these dialogs
        /// from then on.
        /// </summary>
        void IExtensionApplication.Initialize()
        {
            PnP3dInterop.registerCannotFindPartDelegate(TaskDialogs.ShowCannotFindPartInSpecDialog);
            PnP3dInterop.registerEquipmentDialogDelegate(TaskDialogs.ShowEquipmentDialog);            
        }

        void IExtensionApplication.Terminate()
        {
            PnP3dInterop.registerCannotFindPartDelegate(null);
            PnP3dInterop.registerEquipmentDialogDelegate(null);
        }

        /// <summary>
        /// CommandFlags.Session runs the command in the application context rather than inside one
        /// document's command.
        /// </summary>
        [CommandMethodAttribute("LineListCommands", "PLANTPIDLINELIST", "PLANTPIDLINELIST", CommandFlags.Session, null, null, "plantpidlinelist")]
        public static void PIDLineListCommand()
        {
			//check to ezpective plugin is enabled, display warning if not            
            if (!CommandChecking.CommandCheckWarning("PLANTPIDLINELIST"))
            {
                return;            
            }

            // A missing service entry means PnP3dInterop is not loaded yet; it is loaded on first
            // use.
            if (SystemObjects.ServiceDictionary.At("PnP3dInterop") == null)
            {
                SystemObjects.DynamicLinker.LoadModule("PnP3dInterop.dll", false, false);
            }

            ShowLineListESW.ShowESW();
        }

        /// <summary>
        /// CommandFlags.Modal lets the command start only when no other command is running.
        /// </summary>
        [CommandMethodAttribute("SizeMappingCommands", "PLANTPIDSIZEMAPPING", "PLANTPIDSIZEMAPPING", CommandFlags.Modal, null, null, "plantpidsizemapping")]
        public static void SizeMappingCommand()
        {
            //the Line List plugin requires a active project
            if (PlantInstance.PlantApplication.CurrentProject == null)
            {
                return;
            }

            SizeMappingDlg dlg = new SizeMappingDlg();
            // ShowModalDialog shows the dialog owned by the AutoCAD main window, not as a
            // standalone form.
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(dlg);
        }


		//Use SETFOCUSTODWG instead to bring focus to Dwg windows
        [CommandMethod("LineListCommands", "PlantSetFocusToDwg", CommandFlags.NoHistory)]
        public static void SetFocusToDwg()
        {
            
        }
    }

    /// <summary>
    /// Topic ID constants used by the dialogs and commands here.
    /// </summary>
    class HelpHookup
    {
        public const string PNP_TOPIC_ID_INTEROP_PIDLINELIST_ESW = "PlantPIDLineList";
        public const string PNP_TOPIC_ID_INTEROP_SELECT3DPIPINGCLASSDIALOG = "Select3DPipingClassDialog";
        public const string PNP_TOPIC_ID_INTEROP_SELECTSIZEANDPIPESPECDIALOG = "SelectSizeAndPipeSpecDialog";
        public const string PNP_TOPIC_ID_INTEROP_PIDLINELIST = "plantpidlinelist";
        public const string PNP_TOPIC_ID_SIZEMAPPINGDIALOG = "SizeMappingDialog";
        public const string PNP_TOPIC_ID_PLANTPIDSIZEMAPPING_CMD = "plantpidsizemapping";

        /// <summary>
        /// Passes the topic ID unchanged to the ProcessPower HelpHookup class.
        /// </summary>
        public static void InvokeHelp(string topicID)
        {
            Autodesk.ProcessPower.HelpHookup.InvokeHelpTopic(topicID);
        }
    }
}

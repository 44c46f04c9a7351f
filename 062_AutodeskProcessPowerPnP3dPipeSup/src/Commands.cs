/*
 * Adds, attaches, detaches and converts plant pipe supports through four AutoCAD commands. Adding
 * runs in two passes: the first run opens a modeless shape browser, and closing it stores the
 * browser in m_Dlg and re-sends the same command. The second run takes that stored browser and
 * inserts the chosen support at the current size. Attach and detach first use SelectPipeSupport to
 * get one support, and they stop with an alert if it lies on a locked line. Convert applies the
 * current size to the pipe support conversion.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCommonUIMgd;
using Autodesk.ProcessPower.PnP3dObjectsMgd;
using Autodesk.ProcessPower.PnP3dPipeSupportsUI.Properties;
using Autodesk.ProcessPower.PnP3dPipeSupportsUtil;
using Autodesk.ProcessPower.PnP3dShapeBrowser;
using Autodesk.ProcessPower.PnPUtilMgd;
using AcPp3dObjectsUtils = Autodesk.ProcessPower.AcPp3dObjectsUtils;
using P3dUI = Autodesk.ProcessPower.P3dUI;
using PnP3DUtil = Autodesk.ProcessPower.PnP3dEquipment.UIWrapper;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.PnP3dPipeSupportsUI
{
    class Commands
    {
        const string kCmdGroupName = "PnP3dPipeSupports";
        /// <summary>
        /// Carries a closed browser from addSupport to the next run of PlantPipeSupportAdd; it is
        /// null whenever no insertion is pending.
        /// </summary>
        static ShapeBrowser m_Dlg = null;

        /// <summary>
        /// Prompts again after every wrong pick. It returns the picked support's id, or
        /// ObjectId.Null once the user cancels or the prompt otherwise fails.
        /// </summary>
        public static ObjectId SelectPipeSupport(string selPrompt, string failPrompt)
        {
            ObjectId oId = ObjectId.Null;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            PromptSelectionOptions selectOption = new PromptSelectionOptions();
            selectOption.SingleOnly = true;
            selectOption.MessageForAdding = "\n" + selPrompt + ":";
            while (true)
            {
                // Reset on each pass so that a cancel after a rejected pick returns Null, not the
                // rejected id.
                oId = ObjectId.Null;
                PromptSelectionResult selResult = ed.GetSelection(selectOption);
                if (selResult.Status != PromptStatus.OK) break;

                if (selResult.Status == PromptStatus.OK)
                {
                    if (selResult.Value.Count == 1)
                        oId = selResult.Value.GetObjectIds()[0];

                    if (oId != ObjectId.Null && oId.IsValid && AcPp3dObjectsUtils.Runtime.IsPnP3dSupport(oId))
                        break;
                    // A null or empty failPrompt falls back to the default "not a pipe support"
                    // message.
                    ed.WriteMessage("\n" + (string.IsNullOrEmpty(failPrompt) ? Resources.IDS_SELECT_NOTAPIPESUPPORT : failPrompt));
                }
            }

            return oId;
        }

        public static ShapeBrowser CreateSupportShapeBrowser(string title, bool bBLockButtons, bool bAdvancedOptions, bool bForElbow)
        {
            // filter for specific supports
            List<KeyValuePair<string, string>> filters = new List<KeyValuePair<string, string>>();
            // Each resource string is expected as "label#keyword"; for example "A#b'c" becomes
            // ("A", "Description LIKE '*bc*'"). Strings without exactly one '#' add no filter.
            foreach (string filterString
                in new string[] {
                    Resources.IDS_FILTER_1,
                    Resources.IDS_FILTER_2,
                    Resources.IDS_FILTER_3,
                    Resources.IDS_FILTER_4 })
            {
                string[] keywords = filterString.Split('#');
                if (keywords.Length == 2)
                {
                    // Quotes are stripped so that the keyword cannot end the quoted LIKE literal
                    // early.
                    keywords[1] = keywords[1].Replace("'", "");
                    filters.Add(new KeyValuePair<string, string>(keywords[0], string.Format("Description LIKE '*{0}*'", keywords[1])));
                }
            }

            return new ShapeBrowser(title, bBLockButtons, bAdvancedOptions, filters, PipeSupportType.GetDataSet(bForElbow), new FilterButtonGrid(), Array.Empty<string>());
        }

        #region UI Command

        [CommandMethod(kCmdGroupName, "PlantPipeSupportAdd", "PlantPipeSupportAdd", CommandFlags.Modal)]
        public static void PipeSupportsAddUI()
        {
            // The stored browser is taken and cleared before the command check, so a pending
            // insertion is used at most once even if the check fails.
            ShapeBrowser dlg = m_Dlg;
            m_Dlg = null;
            if (!CommandChecking.CommandCheckWarning("PLANTPIPESUPPORTADD")) return;

            if (dlg != null)
                addSupportInternal(dlg);
            else
            {
                dlg = CreateSupportShapeBrowser(Resources.IDS_ADD_SUPPORT, true, false, false);
                // Closing the browser calls addSupport, which restarts this command to perform the
                // insertion.
                dlg.CloseHandler = addSupport;
                Application.ShowModelessWindow(Application.MainWindow.Handle, dlg, false);
            }
        }

        static void addSupport(ShapeBrowser dlg)
        {
            Document activeDoc = Application.DocumentManager.MdiActiveDocument;
            if (dlg != null && activeDoc != null)
            {
                m_Dlg = dlg;
                // The two cancel characters end any active command before PLANTPIPESUPPORTADD runs
                // again and reads m_Dlg.
                activeDoc.SendStringToExecute("\x0003\x0003_.PLANTPIPESUPPORTADD\n", true, false, false);
            }
            return;
        }

        static void addSupportInternal(ShapeBrowser dlg)
        {
            // The insertion changes the drawing, so the active document is locked for its whole
            // duration.
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                P3dUI.UISettings ui = new P3dUI.UISettings();
                // The size comes from the current-size display string in the UI settings, parsed
                // without a diameter map.
                NominalDiameter size = NominalDiameter.FromDisplayString((NominalDiameterMap)null, ui.CurrentSize);
                // Block-based picks are inserted from a block name and drawing path; all others
                // are inserted from the selected shape's script name.
                if (dlg.IsBlockBased)
                    PipeSupportType.InsertPipeSupport(dlg.SelectedBlockName, dlg.SelectedBlockDWGPath, size);
                else
                    PipeSupportType.InsertPipeSupport(dlg.SelectedShape.ScriptName, size);
            }
        }

        [CommandMethod(kCmdGroupName, "PlantPipeSupportAttach", "PlantPipeSupportAttach", CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal)]
        public static void PipeSupportsAttachUI()
        {
            if (!CommandChecking.CommandCheckWarning("PLANTPIPESUPPORTATTACH")) return;

            ObjectId pipeSupportId = SelectPipeSupport(Resources.IDS_SELECT_SUPPORTATTACH, null);

            if (pipeSupportId != ObjectId.Null)
            {
                // Parts on a locked line are refused with an alert before anything is attached.
                if (AcPp3dObjectsUtils.Runtime.IsPartOnLockedLine(pipeSupportId))
                {
                    TaskDialogs.ShowLineLockedAlertDialog((System.Windows.Forms.Control)null);
                    return;
                }
                PnP3DUtil.pipeSupportAttachEntities(Resources.IDS_SELECT_SUPPORTATTACHOBJECTS, pipeSupportId);
            }
        }

        [CommandMethod(kCmdGroupName, "PlantPipeSupportDetach", "PlantPipeSupportDetach", CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal)]
        public static void PipeSupportsDetachUI()
        {
            if (!CommandChecking.CommandCheckWarning("PLANTPIPESUPPORTDETACH")) return;

            ObjectId dwgId = SelectPipeSupport(Resources.IDS_SELECT_SUPPORTDETACH, Resources.IDS_SELECT_NOTHINGTODETACH);

            if (dwgId != ObjectId.Null)
            {
                if (AcPp3dObjectsUtils.Runtime.IsPartOnLockedLine(dwgId))
                {
                    TaskDialogs.ShowLineLockedAlertDialog((System.Windows.Forms.Control)null);
                    return;
                }
                // The success message appears only when the detach reports that something changed.
                if (PnP3DUtil.pipeSupportDetachEntities(dwgId))
                    Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n" + Resources.IDS_SELECT_SUPPORTDETACHED);
            }
        }

        [CommandMethod(kCmdGroupName, "PlantPipeSupportConvert", "PlantPipeSupportConvert", CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Modal)]
        public static void PipeSupportsConvertUI()
        {
            if (!CommandChecking.CommandCheckWarning("PLANTPIPESUPPORTCONVERT")) return;

            P3dUI.UISettings ui = new P3dUI.UISettings();
            // The conversion uses the same current-size lookup as adding, and the message appears
            // only when convert returns true.
            if (PipeSupportType.convert(NominalDiameter.FromDisplayString((NominalDiameterMap)null, ui.CurrentSize)))
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n" + Resources.IDS_CONVERT_SUCCESS);
        }

        #endregion UI Command

    }
}

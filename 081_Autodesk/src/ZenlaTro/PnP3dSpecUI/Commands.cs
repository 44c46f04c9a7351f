/*
 * Registers the plant spec UI commands. They show or hide the spec viewer, insert a spec part or
 * pipe from parameters staged on PnP3dSpecUIHelper, turn the dynamic tool palettes on or off, let
 * the user pick a part in a dialog, and change the shared content folder. INTERNALPLANTINSERTPART
 * reads IsInsertCmdInternal and ParameterForInsert, so a caller must set both before invoking it.
 * The command clears the flag when its try block ends. The dynamic palette command writes an
 * environment variable and the static SpecUIApp.IsDynamicTP and LastSpecInDynamicToolPalette
 * fields, which SpecUIApp's idle handler reads later. The shared content folder command uses
 * command-line prompts when CMDDIA is 0 or a script or LISP is running, and a dialog otherwise.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Publishing;
using System;
using System.Windows.Forms;
using Autodesk.ProcessPower.PnPUtilMgd;
using Autodesk.ProcessPower.PnIDSpecUI;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using Autodesk.ProcessPower.PartsRepository;
using System.ComponentModel;
using System.Windows.Interop;
using System.Linq;
using System.Text;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using CadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
    public class Commands
    {
        /// <summary>
        /// Group name passed as the first argument of every CommandMethod attribute in this class.
        /// </summary>
        private const string P3dSpecUICmdGroupName = "PnP3dSpecUI";

        /// <summary>
        /// Acts as a toggle: it hides the spec viewer when it is visible and shows it otherwise. It
        /// does nothing if the command check warning or the current-document check returns false.
        /// </summary>
        public static void OpenSpecViewerDialog()
        {
            if (!CommandChecking.CommandCheckWarning("PLANTSPECVIEWER"))
                return;

            if (!PnPSpecUIHelper.DoesCurrentDocumentRunCheck())
                return;
            if (ShowSpecViewerESW.IsSpecViewerVisible())
                ShowSpecViewerESW.HideSpecViewer();
            else
                ShowSpecViewerESW.ShowSpecViewer(null);
        }

        // Do not remove it.
        // Used for inserting spec part and create pipe segment
        [CommandMethod(P3dSpecUICmdGroupName, "INTERNALPLANTINSERTPART", CommandFlags.NoPaperSpace | CommandFlags.NoBlockEditor)]
        public static void INTERNALPLANTINSERTPART()
        {
            // Without the flag set beforehand, the command returns at once, so typing it alone has
            // no effect.
            if (!PnP3dSpecUIHelper.IsInsertCmdInternal)
                return;
            // make sure those argument passed from the main definition of the function is not null
            if (string.IsNullOrEmpty(PnP3dSpecUIHelper.ParameterForInsert.FileName) || string.IsNullOrEmpty(PnP3dSpecUIHelper.ParameterForInsert.PartType))
                return;
            try
            {
                //if no a pipe the partObj should not be null
                if (string.Compare(PnP3dSpecUIHelper.ParameterForInsert.PartType, "Pipe", StringComparison.Ordinal) != 0)
                {
                    // make sure those argument passed to other functions is not null
                    if (PnP3dSpecUIHelper.ParameterForInsert.SelectedPart == null)
                        return;
                    PnP3dSpecUIHelper.InsertSpecPartIntoModel(PnP3dSpecUIHelper.ParameterForInsert.SelectedPart);
                }
                else
                {
                    // Pipes are inserted by file name, size and part family id rather than from a
                    // Part object.
                    PnP3dSpecUIHelper.InsertSpecPipeIntoModelByFamilyId(PnP3dSpecUIHelper.ParameterForInsert.FileName, PnP3dSpecUIHelper.ParameterForInsert.Size, PnP3dSpecUIHelper.ParameterForInsert.PartFamilyId);
                }
            }
            catch (System.Exception)
            {
                // Sanitizing the exception information
                return;
            }
            finally
            {
                // Runs after both insert branches and after any caught exception. The next call
                // then exits at the guard unless the flag is set again.
                PnP3dSpecUIHelper.IsInsertCmdInternal = false;
            }
        }

        /// <summary>
        /// Its help topic string matches HelpHookup.PNP3D_TOPIC_ID_DYNAMIC_TP_CMD.
        /// </summary>
        [CommandMethod(P3dSpecUICmdGroupName, "PLANTDYNAMICTOOLPALETTE", "PLANTDYNAMICTOOLPALETTE", CommandFlags.Modal, null, null, "PlantDynamicToolPalette")]
        public static void PlantDynamicToolPalette()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (null == doc)
                return;
            Editor ed = doc.Editor;
            if (null == ed)
                return;

            //print prompt
            PromptKeywordOptions pko = new PromptKeywordOptions(LocalResources.IDS_DYNAMIC_TP_CMD_PROMPT, "Enable Disable");
            Boolean bUpdating = true;
            // The default keyword follows the current environment variable. When it is on, the
            // default is "Enable" and the extra message is printed.
            pko.Keywords.Default = GetDefaultKeyword(out bUpdating);
            if (bUpdating)
                ed.WriteMessage(string.Format("\n{0}\n", LocalResources.IDS_DYNAMIC_TP_CMD_MSG));
            PromptResult pr = ed.GetKeywords(pko);

            // Cancel leaves everything unchanged, and so does any status other than OK, because
            // only OK is handled below.
            if (PromptStatus.Cancel == pr.Status)
                return;
            if (PromptStatus.OK == pr.Status)
            {
                String strKeyToUpdated = pr.StringResult;
                if (String.Compare(strKeyToUpdated, "Enable", StringComparison.Ordinal) == 0)
                {
                    // Only the instrument and pipe-support palettes are rebuilt here. The
                    // spec-based palette is left to the SpecUIApp idle handler, which builds it
                    // once the current spec differs from LastSpecInDynamicToolPalette.
                    SpecUIApp.UpdateDynamicInstrumentsPalette();
                    SpecUIApp.UpdateDynamicPipeSupportsPalette();                    

                    //Update to the enabled state
                    PnP3dSpecUIHelper.SetDynamicEnvVar("1");
                    SpecUIApp.IsDynamicTP = true;
                }
                else if (String.Compare(strKeyToUpdated, "Disable", StringComparison.Ordinal) == 0)
                {
                    //remove the dynamic tool palette and reset
                    //to a default state
                    try
                    {
                        // Removal errors are ignored. Clearing the last spec makes IsSpecChanged
                        // true for any non-empty current spec, so enabling again rebuilds the spec
                        // palette. If a removal throws, the last spec is not cleared.
                        PnP3dSpecUIHelper.RemoveDynamicPalette();
                        PnP3dSpecUIHelper.RemoveDynamicPipeSupportsPalette();
                        PnP3dSpecUIHelper.RemoveDynamicInstrumentsPalette();
                        SpecUIApp.LastSpecInDynamicToolPalette = string.Empty;
                    }
                    catch { }

                    //Update enviroment with disable state
                    PnP3dSpecUIHelper.SetDynamicEnvVar("0");
                    // The idle handler checks this static flag rather than rereading the
                    // environment variable, so it must be set alongside it.
                    SpecUIApp.IsDynamicTP = false;
                }
            }
        }

        /// <summary>
        /// Returns "Enable" when the dynamic tool palette environment variable is on and "Disable"
        /// otherwise. The same on/off value is passed back through bUpdating.
        /// </summary>
        private static string GetDefaultKeyword(out Boolean bUpdating)
        {
            bUpdating = true;
            bUpdating = PnP3dSpecUIHelper.IsDynamicTPEnvVarOn();
            if (bUpdating)
                return "Enable";
            else
                return "Disable";
        }

        /// <summary>
        /// The WPF dialog's owner is set to the active document window through WindowInteropHelper.
        /// It returns the Part of the selected PartDesc only when ShowDialog returns true and the
        /// selection is a PartDesc, and null in every other case.
        /// </summary>
        public static PartsRepository.Part OpenPlacePartDialog()
        {
            PlacePartDialog dlg = new PlacePartDialog();

            WindowInteropHelper helper = new WindowInteropHelper(dlg);
            helper.Owner =
                Application.DocumentManager.MdiActiveDocument.Window.Handle;
            if (dlg.ShowDialog() == true)
            {
                var desc = dlg.PartsListBox.SelectedItem as PartDesc;
                if (desc != null)
                {
                    return desc.Part;
                }
            }

            return null;
        }

        /// <summary>Check if the command was started from a lisp or script.</summary>
        /// <returns>For nested commands or scripts, returns true. Otherwise, returns false.</returns>
        /// <remarks>
        /// Example System Variable Scenarios:
        ///     BCONTENT -> CMDDIA=0, CMDACTIVE=5 
        ///     Script -> CMDDIA=1, CMDACTIVE=4
        ///     BCONTENT inside script -> CMDDIA=0, CMDACTIVE=5 (and running script is your responsibility)
        /// </remarks>
        public static bool isLispOrScriptActive()
        {
            // The mask is 4+32 = 36. For example, CMDACTIVE=5 gives 5 & 36 = 4, so the method
            // returns true, while CMDACTIVE=1 gives 0, so it returns false.
            if (((System.Convert.ToInt32(CadApp.GetSystemVariable("CMDACTIVE")) & (4+32)) != 0))
            {
                return true;
            }
            return false;
        }

        [CommandMethod(P3dSpecUICmdGroupName, "-PLANTMODIFYSHAREDCONTENTFOLDER", "-PLANTMODIFYSHAREDCONTENTFOLDER", CommandFlags.Modal, null, null, "PlantModifySharedContentFolderCmd")]
        public static void PlantModifySharedContentFolder_CMD()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            // The prompt runs only when the local content folder key is read-write. Otherwise the
            // no-access text is printed.
            if (Autodesk.ProcessPower.PnP3dContentMgd.PnP3dContentConfig.isLocalPlantContentFolderKeyRW())
            {
                string sOriginalText = Autodesk.ProcessPower.PnP3dContentMgd.PnP3dContentConfig.getContentRootPath();

                // The prompt names the root-path system variable, and its default is the current
                // content root path.
                PromptStringOptions pso = new PromptStringOptions(string.Format(LocalResources.IDS_MODIFYSHAREDCONTENTFOLDER_CMD_PROMPT, Autodesk.ProcessPower.PnP3dContentMgd.PnP3dContentConfig.getRootPathSysVarName()));
                pso.AllowSpaces = true;
                pso.DefaultValue = sOriginalText;

                PromptResult pr = ed.GetString(pso);

                // An empty answer or a non-OK status skips the update entirely.
                if (pr.Status == PromptStatus.OK && pr.StringResult != string.Empty)
                {
                    // can do checking before calling updSharedContentFolder.
                    Boolean bRelocateContentFile = false;
                    PromptKeywordOptions keyword = new PromptKeywordOptions(LocalResources.IDS_MODIFYSHAREDCONTENTFOLDER_PROMPT, "Yes No");
                    keyword.Keywords.Default = "No";
                    // AllowNone lets the user press Enter. Only the exact answer "Yes" relocates
                    // content files, and any other result keeps them in place.
                    keyword.AllowNone = true;

                    PromptResult result = ed.GetKeywords(keyword);
                    if (result.StringResult == "Yes")
                        bRelocateContentFile = true;

                    // Both the original path and the new path go to the update call. Reset is then
                    // called on the system variable named by getRootPathSysVarName.
                    Autodesk.ProcessPower.PnP3dContentMgd.PnP3dContentConfig.updSharedContentFolder(sOriginalText, pr.StringResult, bRelocateContentFile);
                    Variable myContentVariable = SystemObjects.Variables[Autodesk.ProcessPower.PnP3dContentMgd.PnP3dContentConfig.getRootPathSysVarName()];					
                    myContentVariable.Reset(); 
                }
            }
            else
            {
                // The dialog is constructed with null arguments and never shown. It is used only
                // to get the no-access message text.
                ModifySharedContentFolder modifyFolderDlg = new ModifySharedContentFolder(null, null, null);
                ed.WriteMessage("\n" + modifyFolderDlg.getNoAccessMessage() + "\n");
            }
        }

        [CommandMethod(P3dSpecUICmdGroupName, "PLANTMODIFYSHAREDCONTENTFOLDER", "PLANTMODIFYSHAREDCONTENTFOLDER", CommandFlags.Modal, null, null, "PlantModifySharedContentFolder")]
        public static void PlantModifySharedContentFolder()
        {
            // For example, inside a script CMDACTIVE includes 4, so the command-line variant runs
            // even when CMDDIA is 1.
            if ((short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CMDDIA") == 0 || isLispOrScriptActive())
            {
                PlantModifySharedContentFolder_CMD();
            }
            else
            {
                // Both original texts passed to the dialog are null.
                String sOriginalPartsText = null;
                String sOriginalContentText = null;

                ModifySharedContentFolder modifyFolderDlg = new ModifySharedContentFolder(null, sOriginalPartsText, sOriginalContentText);
                if (Autodesk.ProcessPower.PnP3dContentMgd.PnP3dContentConfig.isLocalPlantContentFolderKeyRW())
                {
                    WindowInteropHelper helper = new WindowInteropHelper(modifyFolderDlg);
                    // The dialog's owner is the main application window.
                    helper.Owner = Application.MainWindow.Handle;
                    modifyFolderDlg.ShowDialog();
                    // The root-path variable is reset only when the dialog result is true and the
                    // variable lookup returns non-null.
                    if (modifyFolderDlg.DialogResult.Value)
                    {
                        Variable myContentPathVariable = SystemObjects.Variables[Autodesk.ProcessPower.PnP3dContentMgd.PnP3dContentConfig.getRootPathSysVarName()];
                        if (myContentPathVariable != null)
                        {
                            myContentPathVariable.Reset();
                        }
                    }
                }
                else
                {
                    // Without read-write access, the dialog only shows its no-access message.
                    modifyFolderDlg.ShowNoAccessMessage();
                }
            }
        }
    }
}

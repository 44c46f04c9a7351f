/*
 * Registers four AutoCAD commands for drawing validation: edit settings, validate with a summary,
 * show the summary report and hide it. Each command first checks a ValidationUtils precondition.
 * When the check fails, the command writes a localized message to the active document's command
 * line and stops. The settings and report commands work through the shared ValidationSingleton
 * manager. When the report cannot be shown, the two report commands also clear
 * ValidationSingleton.ErrorHistory.
 */
using System;
using System.Windows.Forms;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.Windows;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.EditorInput;
using COMCAD = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    public class ValidateCommands
    {
        #region "Class Constants"
        /// <summary>
        /// Each command constant serves as the global name, the localized name id and the help
        /// topic of its command attribute.
        /// </summary>
        const string kCmdGroupName = "ValidateCommands";
        const string kCmdValidate = "VALIDATE";
        const string kCmdValidateConfig = "VALIDATECONFIG";
        const string kCmdValidateSummary = "VALIDATESUMMARY";
        const string kCmdValidateSummaryClose = "VALIDATESUMMARYCLOSE";
        #endregion

        #region "Commands"
        /// <summary>
        /// Validation Settings Command
        /// </summary>
        [CommandMethod(kCmdGroupName, kCmdValidateConfig, kCmdValidateConfig,
              (CommandFlags.NoBlockEditor |
               CommandFlags.Session), 
               null, null, kCmdValidateConfig)]
        public static void ValSettingsCommand()
        {
            // No dialog opens unless the configuration precondition passes.
            if (!ValidationUtils.IsOkayForValidateConfigCommand())
            {
                PrintPromptMessage(LocalResources.IDS_VALCONFIG_ERROR_INFORMATION + "\n");
                return;
            }

            // The piping part is saved only when it is not null. The P&ID part supplies the
            // project name, XML file and annotation offset to the dialog.
            Project prj = ValidationUtils.GetCurrentProjectPipingPart();
            Project projectPnIDPart = ValidationUtils.GetCurrentProjectPnIDPart();
            Validation.AcPpValidationManager vmgr = ValidationSingleton.Manager;
            // Settings are read into the manager before the dialog is built, so the dialog
            // receives the stored values.
            ValidationUtils.ReadSettings(vmgr);

            using (frmDWGValidationSettings dlgValidationSettings = new frmDWGValidationSettings(projectPnIDPart.ProjectName, projectPnIDPart.ProjectXmlFile, projectPnIDPart.AnnotationOffsetDistance, vmgr))
            {
                // Only OK leads to saving; cancelling skips the lock and every save.
                if (COMCAD.ShowModalDialog(dlgValidationSettings) == DialogResult.OK)
                {
                    // The lock on the owning plant project is taken with retries, using the dialog
                    // handle, before anything is written. The using block releases it after the
                    // saves.
                    using (Common.FileLock p = PnPCommonUIMgdCs.PnPCommonUtilClass.TryGetProjectLockWithRetry(dlgValidationSettings.Handle, projectPnIDPart.OwnerPlantProject))
                    {
                        //if no lock is returned then we have to assume projectPnIDPart has changed too.
                        if (p == null) return;

                        // Post the settings to the AcPpValidationManager object
                        ValidationUtils.WriteSettings(vmgr);

                        // Save the annotation offset
                        projectPnIDPart.AnnotationOffsetDistance = dlgValidationSettings.AnnotationOffsetDistance;
                        // The P&ID part is saved with the new offset first, and the piping part
                        // after it.
                        projectPnIDPart.Save();
                        if (prj != null)
                            prj.Save();
                    }
                }
            }

            
        } //end ValSettingsCommand
        /// <summary>
        /// Validate Command
        /// </summary>
        [CommandMethod(kCmdGroupName, kCmdValidate, kCmdValidate,
              (CommandFlags.NoBlockEditor |
               CommandFlags.Session), 
               null, null, kCmdValidate)]   
        public static void ValidateCommand()
        {
            // With this command's Session flag set, the check runs before any drawing is touched;
            // on failure only the message is printed.
            if (!ValidationUtils.IsOkayForValidateCommand())
            {
                PrintPromptMessage(LocalResources.IDS_VALIDATION_NOPROJECTLOADED + "\n");
                return;
            }

            // Passes the drawings that ValidationUtils picks from the project to
            // ValidateWithSummary.
            ValidationUtils.ValidateWithSummary(ValidationUtils.GetProjectDrawingsForValidation(),true);
        }
        /// <summary>
        /// Validation Summary Report Command
        /// </summary>
        [CommandMethod(kCmdGroupName, kCmdValidateSummary, kCmdValidateSummary,
              (CommandFlags.NoBlockEditor |
               CommandFlags.Session), 
               null, null, kCmdValidateSummary)]  
        public static void ValidateSummaryReport()
        {
            // The report is built from the shared manager.
            if (ValidationUtils.IsOkayForValidationSummaryReport())
            {
                ShowReport.ValidationReport(ValidationSingleton.Manager);
            }
            else
            {
                // Clearing the history empties its errors and project file name, so
                // IsMatchingCurrentProject returns false until a new snapshot is taken.
                ValidationSingleton.ErrorHistory.Clear();
                PrintPromptMessage(LocalResources.IDS_VALSUMMARY_ERRORPROMPT + "\n");
            }
        } //end ValidateSummaryReport 
        /// <summary>
        /// Close the Validation Summary Report Command
        /// </summary>
        [CommandMethod(kCmdGroupName, kCmdValidateSummaryClose, kCmdValidateSummaryClose,
              (CommandFlags.NoBlockEditor |
               CommandFlags.Session), 
               null, null, kCmdValidateSummaryClose)]  
          public void ValidateSummaryReportClose()
        {
            // Closing hides the palette set without disposing it; nothing happens when
            // ShowReport.ps is null.
            if (ValidationUtils.IsOkayForValidationSummaryReport())
            {
                Autodesk.AutoCAD.Windows.PaletteSet ps = ShowReport.ps;
                if (ps != null) ps.Visible = false;
            }
            else
            {
                ValidationSingleton.ErrorHistory.Clear();
                PrintPromptMessage(LocalResources.IDS_VALSUMMARY_ERRORPROMPT + "\n");
            }
        } //end ValidateSummaryReportClose
        #endregion

        private static void PrintPromptMessage(string message)
        {
            // The message is dropped when no document is active. Any exception is swallowed, so a
            // failed write never aborts the calling command.
            try
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if(doc != null) doc.Editor.WriteMessage(message);
            }
            catch(System.Exception)
            {
                // ignore exception
            }
        }
    } //end ValidateCommands
} //end namespace

/*
 * Handles plant project commands and shared audit reporting inside the partial Commands class. An
 * audit event handler reads each PnPProjectAuditionEventArgs, updates the static counters
 * (s_nCount, s_nTotalCount, s_nErrors and others) and writes messages through EchoAuditMessage to
 * the active editor and the optional s_logstream. Several commands run against
 * PlantInstance.PlantApplication.CurrentProject: one lists drawing sync status, one prompts for
 * P&ID painter settings, one runs a minor-version migration, and one opens a second project for
 * comparison. The last part is a set of static properties that read and write P3D sync system
 * variables, falling back to defaults when a read fails.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ApplicationServices.CommandLine;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using AcadWindow = System.Windows.Window;
using DataLinks = Autodesk.ProcessPower.DataLinks;
using Common = Autodesk.ProcessPower.PartsRepository.Common;
using ProjectControls = Autodesk.ProcessPower.ProjectManagerUI.ProjectControls;
using Exception = System.Exception;

using Autodesk.ProcessPower.PnPProjectSetup;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.P3dPartsRepository.Catalog;
using Autodesk.Internal.Windows;
using System.Windows.Forms;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using System.Collections.Generic;
using static Autodesk.ProcessPower.ProjectManagerUI.Internal.Utilities;
using Autodesk.AutoCAD.Internal.Windows;
using Autodesk.ProcessPower.ProjectManager.Internal;
using ErrorReportTaskDialog = Autodesk.ProcessPower.PartErrorReport.ErrorReport.ErrorReportTaskDialog;
using Autodesk.ProcessPower.ProjectManager.Migration;
using Autodesk.ProcessPower.ProjectManager.DocumentService;
using Autodesk.ProcessPower.Analytics;
using Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.ProcessPower.ProjectManager.Environment;
using Autodesk.ProcessPower.ProjectManager.P3dProjectParts;
using PnP3dMain;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public partial class Commands : IExtensionApplication
    {
        #region HELPER FUNCTIONS

        /// <summary>
        /// Called once per audit event. The state between events lives in static fields:
        /// s_auditType and s_auditName track which object is being checked, s_nCount counts rows
        /// within it, and the totals accumulate across the whole audit. The type-specific branch
        /// runs first, and the DataLinks arguments are handled after it on every call, so one event
        /// can both change the current object and report a row.
        /// </summary>
        static private void project_AuditEvents(object sender, PnPProjectAuditionEventArgs e)
        {
            // When the object type changes, the remembered name is cleared. An object of the new
            // type with the same name as the last one is then still treated as new and gets its
            // own heading.
            if (e.ObjectType != s_auditType)
            {
                // reset it
                s_auditName = string.Empty;
                s_auditType = e.ObjectType;
            }
            // A drawing name that differs from the last one, ignoring case, starts a new drawing.
            // The row counter goes back to 1 so the progress messages below restart for that
            // drawing.
            if (e.ObjectType == PnPAuditObjectType.Drawing)
            {
                if (0 != String.Compare(s_auditName, e.Name, StringComparison.OrdinalIgnoreCase))
                {
                    // Got a new drawing so initialize the rows counter and write the name of the drawing.
                    s_nCount = 1;
                    s_auditName = e.Name;
                    // we are writing this message only to the console 
                    EchoAuditMessage(String.Format(LocalResources.IDS_AUDIT_CHECKINGDRAWING, s_auditName), true, true, false);
                }
            }
            else if (e.ObjectType == PnPAuditObjectType.Registry)
            {
                // Works like the drawing case, but the heading message takes no name argument, so
                // every registry prints the same text.
                if (0 != String.Compare(s_auditName, e.Name, StringComparison.OrdinalIgnoreCase))
                {
                    // Got a new tag registry so initialize the rows counter.
                    s_nCount = 1;
                    s_auditName = e.Name;
                    // we are writing this message only to the console 
                    EchoAuditMessage(String.Format(LocalResources.IDS_AUDIT_CHECKINGTAGREGISTRY), true, true, false);
                }
            }
            else if (e.ObjectType == PnPAuditObjectType.PartsList)
            {
                // Only Progress, Finished and Partially_Failed produce output. Started and Failed
                // are accepted and ignored, and only Finished raises the error and added-column
                // counters.
                PnPAuditState eState = e.State;
                switch (eState)
                {
                    case PnPAuditState.Started:
                        break;
                    case PnPAuditState.Progress:
                        EchoAuditMessage(String.Format(LocalResources.IDS_AUDIT_CHECKINGACQ, e.Name), true, true, false);
                        break;
                    case PnPAuditState.Finished: // only covers vault migration mode to fix acq col
                        s_nErrors++;
                        s_nAcqColAdded++;
                        EchoAuditMessage(String.Format(LocalResources.IDS_AUDIT_ACQFIXEDMODECOL, e.Name), true, true, true);
                        break;
                    case PnPAuditState.Failed:
                        break;
                    case PnPAuditState.Partially_Failed:
                        EchoAuditMessage(String.Format(LocalResources.IDS_AUDIT_ACQFAILED, e.Name), true, true, false);
                        break;
                    default:
                        break;
                }
            }
            else if (e.ObjectType == PnPAuditObjectType.WholeProject)
            {
                // Goes to both the console and the log file. When no custom value is attached, a
                // fixed number fills the format argument.
                EchoAuditMessage(String.Format(LocalResources.IDS_AUDIT_ROWSDELETED, e.CustomObjectValue ?? 123), true, true, true);
            }
            else if (e.ObjectType == PnPAuditObjectType.DrawingStatus)
            {
                // Each known drawing status maps to one message. Any status not listed leaves msg
                // empty, so it is neither counted nor echoed.
                string msg = string.Empty;
                if (e.DrawingStatus == DrawingAuditStatus.NotFound) // Drawing is missing 
                {
                    msg = String.Format(LocalResources.IDS_AUDIT_DRAWINGNOTFOUND, e.Name);
                }
                else if (e.DrawingStatus == DrawingAuditStatus.ProjectSettingOutOfSyncWithVault)
                {
                    msg = String.Format(LocalResources.IDS_AUDIT_INCONSISTENTDRAWING, e.Name);
                }
                else if (e.DrawingStatus == DrawingAuditStatus.ProjectSettingOutOfSyncWithVault_Checkin)
                {
                    msg = String.Format(LocalResources.IDS_AUDIT_INCONSISTENTDRAWING2, e.Name);
                    // The check-in and check-out mismatches are the only statuses that set
                    // s_nRefreshNeeded. The other statuses only report.
                    s_nRefreshNeeded = true;
                }
                else if (e.DrawingStatus == DrawingAuditStatus.ProjectSettingOutOfSyncWithVault_Checkout)
                {
                    msg = String.Format(LocalResources.IDS_AUDIT_INCONSISTENTDRAWING3, e.Name);
                    s_nRefreshNeeded = true;
                }
                else if (e.DrawingStatus == DrawingAuditStatus.ProjectSettingOutOfSyncWithVault_Other)
                {
                    msg = String.Format(LocalResources.IDS_AUDIT_DRAWING_CHECKEDOUT_BY_OTHER, e.Name);
                }
                else if (e.DrawingStatus == DrawingAuditStatus.ProjectSettingOutOfSyncWithVault_Checkout_Working)
                {
                    msg = String.Format(LocalResources.IDS_VAULT_MIGRATION_CHECKOUT_PRJ_SETTING_PROGRESS, e.Name);
                }
                else if (e.DrawingStatus == DrawingAuditStatus.ProjectSettingOutOfSyncWithVault_Checkout_Failed)
                {
                    msg = String.Format(LocalResources.IDS_AUDIT_DRAWING_CHECKOUT_FAILED, e.Name);
                }
                else if (e.DrawingStatus == DrawingAuditStatus.ProjectSettingOutOfSyncWithVault_Checkin_Working)
                {
                    msg = String.Format(LocalResources.IDS_VAULT_MIGRATION_CHECK_PRJ_SETTING_PROGRESS_2, e.Name);
                }
                else if (e.DrawingStatus == DrawingAuditStatus.ProjectSettingOutOfSyncWithVault_Checkin_Failed)
                {
                    msg = String.Format(LocalResources.IDS_AUDIT_DRAWING_CHECKIN_FAILED, e.Name);
                }
                // The error count goes up once per reported drawing status, and only when a
                // message was chosen above.
                if (!String.IsNullOrEmpty(msg))
                {
                    s_nErrors++;
                    EchoAuditMessage(msg, true, true, true);
                }
            }
            else if (e.ObjectType == PnPAuditObjectType.Project)
            {
                string msg = string.Empty;
                // The three named record kinds are matched by name, ignoring case. Each falls back
                // to the unassigned label when the custom value is missing or is not a non-empty
                // string, and each adds one to both the total and the error counts.
                if (String.Compare(e.Name, "P3dLineGroups", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    string sLineNumber = e.CustomObjectValue as string;
                    if (String.IsNullOrEmpty(sLineNumber)) sLineNumber = LocalResources.IDS_UNASSIGNED;
                    s_nTotalCount++;
                    s_nErrors++;
                    msg = String.Format(LocalResources.IDS_AUDIT_LINENUMBERREMOVED, sLineNumber);
                }
                else if (String.Compare(e.Name, "P3dPorts", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    string sPorts = e.CustomObjectValue as string;
                    if (String.IsNullOrEmpty(sPorts)) sPorts = LocalResources.IDS_UNASSIGNED;
                    s_nTotalCount++;
                    s_nErrors++;
                    msg = String.Format(LocalResources.IDS_AUDIT_PORTRECORDREMOVED, sPorts);
                }
                else if (String.Compare(e.Name, "P3dPortsAdd", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    string sPorts = e.CustomObjectValue as string;
                    if (String.IsNullOrEmpty(sPorts)) sPorts = LocalResources.IDS_UNASSIGNED;
                    s_nTotalCount++;
                    s_nErrors++;
                    msg = String.Format(LocalResources.IDS_AUDIT_PORTRECORDCREATED, sPorts);
                }
                else  // generic
                {
                    // Any other project event still counts as a checked item and an error. It is
                    // echoed only when a custom value exists and its text is not empty.
                    if (e.CustomObjectValue != null)
                    {
                        msg = e.CustomObjectValue.ToString();
                    }
                    s_nTotalCount++;
                    s_nErrors++;
                }

                if (!String.IsNullOrEmpty(msg))
                {
                    EchoAuditMessage(msg, true, true, true);
                }
            }
            else if (e.ObjectType == PnPAuditObjectType.Tag) //tag name & digit issues
            {
                // The error counter goes up for every tag event. The duplicate-tag message needs
                // both a name and a custom value, so an event missing either is counted silently.
                if (!string.IsNullOrEmpty(e.Name) && e.CustomObjectValue != null)
                {
                    EchoAuditMessage(string.Format(LocalResources.IDS_AUDIT_DUPLICATE_TAG, e.Name, e.CustomObjectValue.ToString()), true, true, true);
                }

                s_nErrors++;
            }

            // Events that carry no DataLinks arguments stop after the type branch above.
            DataLinks.AuditionEventArgs args = e.DataLinkManagerArgs;
            if (args != null)
            {
                if (args.Type == DataLinks.AuditionEventType.ShowDBRecord)
                {
                    // Print the progress at every 50 rows. Assumed every 50 files that will take
                    // ~10 seconds for the AutoCAD editor to display.
                    if (s_nCount % 50 == 0 || s_nCount == e.RowsCount || s_nCount == 1)
                    {         
                        // Progress is printed for row 1, for every multiple of 50 and for the last
                        // row. For example, with RowsCount 120 it prints at rows 1, 50, 100 and
                        // 120, but not at 2 through 49.
                        EchoAuditMessage(string.Format(LocalResources.IDS_AUDIT_CHECKINGDBRECORD, s_nCount, e.RowsCount), true, true, false);
                    }
                    // The counter goes up after the check, so the comparison above uses the number
                    // of the row that was just shown.
                    s_nCount++;
                    s_nTotalCount++;
                }
                else if (args.Type == DataLinks.AuditionEventType.RowDontExist)
                {
                    // A row missing from the table counts as an error and a deletion. It writes
                    // three messages: the short form to the console, the long form to the log
                    // only, and then a deletion notice to the console only.
                    s_nErrors++;
                    s_nDeleted++;
                    // inconsistent table
                    EchoAuditMessage(String.Format(LocalResources.IDS_AUDIT_RECORDNOTEXIST, args.RowId, s_auditName), true, true, false);
                    EchoAuditMessage(String.Format(LocalResources.IDS_AUDIT_RECORDNOTEXIST_LOG, args.RowId, s_auditName), true, false, true);
                    EchoAuditMessage(LocalResources.IDS_AUDIT_RECORDDELETED, true, true, false);
                }
                // These checks are separate ifs rather than else-ifs, but Type holds one value, so
                // at most one of the tag branches runs for an event.
                if (args.Type == DataLinks.AuditionEventType.TagDeleted)
                {
                    s_nErrors++;
                    s_nTagDeleted++;
                    EchoAuditMessage(String.Format(LocalResources.IDS_AUDIT_TAGHASBEENDELETED, args.Tag, s_auditName), true, true, true);
                }
                if (args.Type == DataLinks.AuditionEventType.TagAdded)
                {
                    s_nErrors++;
                    s_nTagAdded++;
                    EchoAuditMessage(String.Format(LocalResources.IDS_AUDIT_TAGHASBEENADDED, args.Tag, s_auditName), true, true, true);
                }
            }
        }

        /// <summary>
        /// Sends one message to the console, the log file, or both, as the flags choose. The cr
        /// flag adds a line break on either target; the console gets it as a second WriteMessage
        /// call.
        /// </summary>
        private static void EchoAuditMessage(string msg, bool cr, bool console, bool logfile)
        {
            if (console)
            {
                // With no active document there is no editor, so console output is skipped
                // silently and logging below is unaffected.
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Editor ed = null;
                if (doc != null) { ed = doc.Editor; }
                if (ed != null)
                {
                    ed.WriteMessage(msg);
                    if (cr) { ed.WriteMessage("\n"); }
                }
            }

            // The log is written only while s_logstream is set. When logging is requested without
            // an open stream, the message is dropped.
            if (logfile && s_logstream != null)
            {
                if (cr)
                {
                    s_logstream.WriteLine(msg);
                }
                else
                {
                    s_logstream.Write(msg);
                }
            }
        }

        /// <summary>
        /// Does nothing until the project manager form exists.
        /// </summary>
        [CommandMethod("PnPProjectManagerUI", "PlantLoadTP", CommandFlags.Modal)]
        static public void loadTP()
        {
            if (s_frmProjectManager != null) 
                s_frmProjectManager.DoLoadToolPalette();
        }

        /// <summary>
        /// For each project part, lists every DWG item that is a PnPProjectDrawing. A part's name
        /// heading is printed before its first drawing, so parts without drawings print nothing.
        /// </summary>
        [CommandMethod("PnPProjectManagerUI", "PLANTDWGSTATUS", "PLANTDWGSTATUS", CommandFlags.Session | CommandFlags.NoBlockEditor)]
        static public void PlantDraiwngStatus()
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument != null ? Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor : null;
            if (ed == null)
                return;

            PlantProject project = PlantInstance.PlantApplication.CurrentProject;
            if (project == null)
                return;

            foreach (var part in project.ProjectParts)
            {
                bool bFirstDwg = true;
                string sName = project.ProjectPartName(part);
                foreach (var projectItem in part.GetProjectItemsByType("DWG"))
                {
                    PnPProjectDrawing dwg = projectItem as PnPProjectDrawing;
                    if (dwg != null)
                    {
                        if (bFirstDwg)
                        {
                            ed.WriteMessage(string.Format("{0}\n=================\n", sName));
                            bFirstDwg = false;
                        }
                        // When GetDrawingOutOfSyncStatus returns true, the drawing is printed as
                        // "Out of sync", despite the variable name.
                        bool bValid = part.DataLinksManager.GetDrawingOutOfSyncStatus(dwg.Id);
                        ed.WriteMessage(string.Format("<{0}> - {1}\n", dwg.Name, bValid ? "Out of sync" : "In sync"));
                    }
                }
            }
        }

        /// <summary>
        /// Shows the current painter style, then asks for ON/OFF or a style. The default shown in
        /// the prompt follows the current PIDPAINTERMODE value. Choosing a style runs a nested
        /// prompt and then asks for ON/OFF again.
        /// </summary>
        [CommandMethod("PnPProjectManagerUI", "PIDPAINTER", "PIDPAINTER", CommandFlags.Session | CommandFlags.NoBlockEditor, "PIDPAINTER")]
        public static void PIDPainter()
        {
            // Without an active document there is no editor, and the command does nothing.
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument != null ? Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor : null;
            if (ed == null)
                return;

            PnIdProject pnidProject = PlantInstance.PlantApplication.ProjectPart("PnId") as PnIdProject;
            if (pnidProject == null)
                return;

            // With no current style, the command ends before any prompt.
            string initialValue = pnidProject.GetCurrentPainterStyle();
            if (String.IsNullOrEmpty(initialValue))
                return;

            string promptValue = string.Empty;
            string promptMessage = "\n" + LocalResources.IDS_PIDPAINTER_CURRENT_SETTING + initialValue + "\n";
            ed.WriteMessage(promptMessage);
            string inputValue = string.Empty;
            // The system variable is read as a boxed short, so it is unboxed to short before the
            // comparison. Any value other than 1 is shown as OFF.
            if ((short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PIDPAINTERMODE") == 1)
            {
                promptValue = String.Format(LocalResources.IDS_PIDPAINTER_ENTER_VALUE, "ON");
            }
            else
            {
                promptValue = String.Format(LocalResources.IDS_PIDPAINTER_ENTER_VALUE, "OFF");
            }
            bool isValueValid = false;
            // The outer loop repeats while isValueValid is true. Despite its name, that flag means
            // "prompt again", which happens after a style is chosen or after invalid input. Every
            // other path returns or leaves the flag false.
            do
            {
                isValueValid = false;
                PromptStringOptions pso = new PromptStringOptions(promptValue);
                pso.AllowSpaces = true;
                PromptResult pr = ed.GetString(pso);
                if (pr.Status == PromptStatus.OK)
                {
                    // The input is trimmed, so surrounding spaces don't affect the keyword checks.
                    inputValue = pr.StringResult.Trim();
                    // If 'Style' is chosen, the list of pid painter stypes will be displayed.
                    // Also ask user to choose 1 style.
                    // After the style is set, recall this function to ask on/off.
                    if (string.Compare(inputValue, "style", StringComparison.InvariantCultureIgnoreCase) == 0
                        || string.Compare(inputValue, "s", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        bool hasMsgShowed = false;
                        // The inner prompt repeats after a "?" listing or an unknown style name.
                        // It ends once a style is set, the input is empty, the user cancels, or
                        // the status is anything other than OK.
                        do
                        {
                            hasMsgShowed = false;
                            // The style is read again on each pass, so the prompt shows the
                            // current style.
                            initialValue = pnidProject.GetCurrentPainterStyle();
                            PromptStringOptions styleOption = new PromptStringOptions(String.Format(LocalResources.IDS_PIDPAINTER_CHOOSE_A_STYLE, initialValue));
                            styleOption.AllowSpaces = true;
                            PromptResult styleResult = ed.GetString(styleOption);
                            if (styleResult.Status == PromptStatus.OK)
                            {
                                inputValue = styleResult.StringResult.Trim();
                                List<PainterStyle> allStyles = pnidProject.GetAllPainterStyles();
                                // With no styles defined, the whole command ends here, even after
                                // the user asked for one.
                                if (allStyles == null || allStyles.Count <= 0)
                                {
                                    return;
                                }

                                // Typing "?" lists every style's display name and then asks again.
                                if (String.Compare(inputValue, "?", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    foreach (var item in allStyles)
                                    {
                                        ed.WriteMessage(item.DisplayName + "\n");
                                    }
                                    hasMsgShowed = true;
                                }
                                else if (String.Compare(inputValue, "", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    // Empty input keeps the current style. It echoes the current
                                    // setting and sends control back to the ON/OFF prompt.
                                    ed.WriteMessage(promptMessage);
                                    isValueValid = true;
                                }
                                else
                                {
                                    // Display names are trimmed and lowercased, and the input is
                                    // lowercased, so "Process " matches "process". The actual
                                    // lookup is then left to FindStyle.
                                    StringCollection stylesNames = new StringCollection();
                                    foreach (var item in allStyles)
                                    {
                                        stylesNames.Add(item.DisplayName.Trim().ToLower());
                                    }
                                    if (stylesNames.Contains(inputValue.ToLower()))
                                    {
                                        PainterStyle style = pnidProject.FindStyle(allStyles, inputValue, true);
                                        if (style != null)
                                        {
                                            // Set PID painter style variable
                                            pnidProject.SetCurrentPainterStyle(style.Name);
                                        }
                                        // The ON/OFF prompt follows even when FindStyle returns
                                        // null, in which case the style is left unchanged.
                                        isValueValid = true;
                                    }
                                    else
                                    {
                                        string msg = String.Format(LocalResources.IDS_PIDPAINTER_WRONG_STYLE, inputValue);
                                        ed.WriteMessage(msg + "\n");
                                        hasMsgShowed = true;
                                    }
                                }
                            }
                            else if (styleResult.Status == PromptStatus.Cancel)
                            {
                                return;
                            }
                        } while (hasMsgShowed);
                    }
                    else if (string.Compare(inputValue, "on", StringComparison.InvariantCultureIgnoreCase) == 0
                            || string.Compare(inputValue, "off", StringComparison.InvariantCultureIgnoreCase) == 0
                            || string.Compare(inputValue, "0", StringComparison.InvariantCultureIgnoreCase) == 0
                            || string.Compare(inputValue, "1", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // "on" and "1" both set the mode to 1; "off" and "0" both set it to 0. The
                        // command then ends either way.
                        if (string.Compare(inputValue, "on", StringComparison.InvariantCultureIgnoreCase) == 0
                            || string.Compare(inputValue, "1", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            // Set PID painter on variable
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("PIDPAINTERMODE", 1);
                            return;
                        }
                        else if (string.Compare(inputValue, "off", StringComparison.InvariantCultureIgnoreCase) == 0
                            || string.Compare(inputValue, "0", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            // Set PID painter off variable
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("PIDPAINTERMODE", 0);
                        }
                        return;
                    }
                    else if (string.Compare(inputValue, "", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // Empty input at the ON/OFF prompt leaves both settings as they were.
                        return;
                    }
                    else
                    {
                        // For invalid input strings, display error message and reminder.
                        ed.WriteMessage(LocalResources.IDS_PIDPAINTER_INVALIDINPUT + "\n");
                        // After the invalid-input message, the loop shows the same prompt again.
                        isValueValid = true;
                    }
                }
                else if (pr.Status == PromptStatus.Cancel)
                {
                    // A cancel ends the command. Any status other than OK or Cancel leaves
                    // isValueValid false, so the loop ends as well.
                    return;
                }
            } while (isValueValid);
            return;
        }

        /// <summary>
        /// Updates the current project in place when a minor migration is available. It gathers
        /// credentials, closes the project, migrates it from its file path and reopens it. Errors
        /// anywhere are reported through Utils.AssertOnException rather than thrown.
        /// </summary>
        [CommandMethod("PnPProjectManagerUI", "PlantAdminProjectUpdater", "PlantAdminProjectUpdater", CommandFlags.Session | CommandFlags.NoBlockEditor, "PlantAdminProjectUpdater")]
        public static void MigrateMinorVersion()
        {
            try
            {
                PlantProject prj = PlantInstance.PlantApplication.CurrentProject;
                if (prj == null)
                {
                    System.Windows.Forms.MessageBox.Show(LocalResources.IDS_ERR_NO_PROJECT, LocalResources.IDS_ERR_DIALOG_TITLE);
                    return;
                }

                
                // The version and minor version decide whether there is anything to do. An
                // up-to-date project only gets an information box.
                if (!Migration.DoMigration.IsMinorMigrationAvailable(prj.Version, prj.VersionMinor))
                {
                    System.Windows.Forms.MessageBox.Show(LocalResources.IDS_MSG_PROJECT_IS_UP_TO_DATE, LocalResources.IDS_MIGRATION_INFO_TITLE);
                    return;
                }


                // The path is read before the project is closed, because both the migration and
                // the reopen below need it.
                string path = prj.FileName;

                string username = null;
                string password = null;

                // A failure to read SQL credentials is ignored, and username and password stay
                // null for the migration call.
                try
                {
                    string sServer = String.Empty;
                    string sDatabase = String.Empty;

                    Autodesk.ProcessPower.ProjectManager.Internal.SqlServerSignIn.GetSqlAuthInfoFromProject(out sServer, out sDatabase, out username, out password, prj);
                }
                catch { }

                string loginuri = null;
                DocLogIn currentLogin = null;
                // Projects whose document service supports sign-in need a signed-in session.
                // Without one the command stops quietly, before anything is closed.
                if (prj.DocumentService != null && prj.DocumentService.SupportCapability(Capabilities.Sign_In_Out))
                {
                    loginuri = prj.DocumentService.SignInUrl;
                    currentLogin = ServiceLogIn(prj.DocumentService.Name);
                    if(currentLogin == null || !currentLogin.LoggedIn)
                    {
                        return;
                    }
                }

                var pManagerCmds = GetProjectManager() as  ProjectManagerUI.PrjMgrMainTab;
                if (pManagerCmds == null)
                    return;

                //close current project
                // save project setting changes to history file
                if (!pManagerCmds.CloseProject() ) // close current project if open
                {
                    // If closing is declined or fails, nothing has been changed and the command
                    // stops.
                    return;
                }

                // The finally block reopens the project from its path even when the migration
                // throws. The exception then reaches the outer catch.
                try
                {
                    Migration.DoMigration.MigrateMinorVersion(pManagerCmds, path, username, password, currentLogin, loginuri);
                }
                finally
                {
                    pManagerCmds.RestorePreviousProject(path);
                }
                return;
            }
            catch (Exception ex)
            {
                // The flags choose how the exception is reported; the command still ends normally.
                Utils.AssertOnException(ex, false, true, false);
            }
        }

        /// <summary>
        /// Compares the current project with a second one that the user picks from a local file,
        /// cloud or Vault. The comparison runs in a modal window inside an UnnamedZeroDocDocument
        /// scope.
        /// </summary>
        [CommandMethod("PnPProjectManagerUI", "PlantProjectCompare", "PlantProjectCompare", CommandFlags.Session | CommandFlags.NoBlockEditor, "PlantProjectCompare")]
        public static void ProjectCompareCmd()
        {
            PlantProject currentProject = PlantInstance.PlantApplication.CurrentProject;
            if (currentProject == null)
            {
                System.Windows.Forms.MessageBox.Show(LocalResources.IDS_ERR_NO_PROJECT, LocalResources.IDS_ERR_DIALOG_TITLE);
                return;
            }

            //To deal with a script case which check in project file before open.
            currentProject.VerifyAddIsSharedColumn(false);

            WelcomeWindow welcomeWindow = new WelcomeWindow();
            // Only an explicit true dialog result continues; a closed or cancelled dialog ends the
            // command.
            var reply = Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, welcomeWindow);
            if (!reply.HasValue || reply == false)
                return;

            // The current project's XML file name is passed as already open, so OpenSideProject
            // refuses to load the same project a second time.
            List<string> opendProjects = new List<string>() { GetProjectManager().m_sPlantPrjXmlFileName };
            PlantProject sideProject = OpenSideProject(welcomeWindow.OpenFrom, opendProjects);
            if (sideProject == null)
                return;

            try
            {
                using (new UnnamedZeroDocDocument())
                {
                    // currentSide is always true, so the side project is passed as the first
                    // window argument and the current project as the second.
                    bool currentSide = true;
                    CompareWindow compareWindow = new CompareWindow(currentSide ? sideProject : currentProject, currentSide ? currentProject : sideProject);
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, compareWindow);
                }
            }
            catch (Exception ex)
            {
                Utils.AssertOnException(ex, false, true, false);
                return;
            }
        }

        /// <summary>
        /// Opens a second project from the chosen source and returns it ready for comparison. It
        /// returns null on every failure: a cancelled selection, a duplicate, a project that needs
        /// migration, or an exception. A project already loaded is closed before null is returned,
        /// so callers only need a null check.
        /// </summary>
        static public PlantProject OpenSideProject(WelcomeWindow.ProjectSource source, List<string> openedProjects)
        {
            PlantProject sideProject = null;

            try
            {
                string sFile = null;
                bool bHasServerSideProject = true;
                // A local source uses a file dialog limited to XML. Cloud and Vault use their own
                // pickers. Any other source leaves sFile null and ends with null below.
                switch (source)
                {
                    case WelcomeWindow.ProjectSource.Local:
                        StringCollection fileExtensions = new StringCollection();
                        fileExtensions.Add("xml");
                        if (!Util.SelectFileUsingNETDialog(out sFile, LocalResources.IDS_PROJECT_FILTER, fileExtensions, true))
                            return null;
                        break;
                    case WelcomeWindow.ProjectSource.Cloud:
                        sFile = PrjMgrMainTab.SelectProjectFromCloud(out bHasServerSideProject);
                        break;
                    case WelcomeWindow.ProjectSource.Vault:
                        sFile = PrjMgrMainTab.SelectProjectFromVault(GetProjectManager(), out bHasServerSideProject);
                        break;
                    default:
                        break;
                }

                if (string.IsNullOrEmpty(sFile))
                    return null;

                // The duplicate check compares paths ignoring case. An empty or null list allows
                // any file.
                if (openedProjects != null && openedProjects.Any(x => string.Compare(x, sFile, StringComparison.OrdinalIgnoreCase) == 0))
                {
                    System.Windows.Forms.MessageBox.Show(LocalResources.IDS_PROJECT_ALREADY_OPEN_MESSAGE, LocalResources.IDS_ERR_DIALOG_TITLE);
                    return null;
                }

                // The version is read from the file before loading, so a project that needs full
                // migration is rejected without being opened.
                string projectVersion = PlantProject.GetProjectVersion(sFile).Item1;
                if(PnPProjectMigrationHelper.IsVersionRequireMigration(projectVersion))
                {
                    System.Windows.Forms.MessageBox.Show(String.Format(LocalResources.IDS_MIGRATION_PROJECT_HEADER, LocalResources.IDS_PRODUCT3D_TITLE, PnPProjectUtils.GetProjectNameVersionString(projectVersion), LocalResources.IDS_PRODUCT3D_TITLE), LocalResources.IDS_ERR_DIALOG_TITLE);
                    return null;
                }

                // Need to open the project.
                try
                {
                    // Unresolved paths are gathered only while the project loads. The finally
                    // block stops and clears them whether loading succeeds, returns null or
                    // throws.
                    CommonFileArea.Area.Clear();
                    CommonFileArea.Area.StartCollectUnresolvedPaths();
                    sideProject = PrjMgrMainTab.LoadProject(sFile, GetProjectManager());
                    if (sideProject == null)
                        return null;

                    // The check is repeated on the loaded project, which also catches an
                    // unfinished server migration. The file version check above cannot see that
                    // case.
                    if (PnPProjectMigrationHelper.IsMigrationToServerIncomplete(sideProject) ||
                        PnPProjectMigrationHelper.IsVersionRequireMigration(sideProject.Version))
                    {
                        System.Windows.Forms.MessageBox.Show(String.Format(LocalResources.IDS_MIGRATION_PROJECT_HEADER, LocalResources.IDS_PRODUCT3D_TITLE, PnPProjectUtils.GetProjectNameVersionString(sideProject.Version), LocalResources.IDS_PRODUCT3D_TITLE), LocalResources.IDS_ERR_DIALOG_TITLE);
                        sideProject.Close();
                        return null;
                    }


                    sideProject.VerifyAddIsSharedColumn(false); 

                    //make sure the xrefs are correct
                    GetProjectManager().SyncProjectSettings(sideProject);
                }
                finally
                {
                    CommonFileArea.Area.StopCollectUnresolvedPaths();
                    CommonFileArea.Area.ClearUnresolvedPaths();
                }
            }
            catch (Exception ex)
            {
                Utils.AssertOnException(ex, false, true, false);
                // A project that was loaded before the exception is closed so it is not left open.
                if (sideProject != null) { sideProject.Close(); }
                return null;
            }

            return sideProject;
        }

        #endregion

        #region Implementation
        /// <summary>
        /// Keeps each tree view 20 pixels narrower than its collapsible panel and then resizes its
        /// search box. It assumes the project manager, ortho and iso forms all exist, since each is
        /// used without a null check.
        /// </summary>
        private static void AdjustTreeViewSize()
        {
            s_frmProjectManager.m_treeView.Width = s_frmProjectManager.m_collapsiblePanelTreeView.Width - 20;
            s_frmProjectManager.AdjustTextBoxSearchSize();

            s_frmOrtho.m_treeView.Width = s_frmOrtho.m_collapsiblePanelTreeView.Width - 20;
            s_frmOrtho.AdjustTextBoxSearchSize();

            s_frmIso.m_treeView.Width = s_frmIso.m_collapsiblePanelTreeView.Width - 20;
            s_frmIso.AdjustTextBoxSearchSize();
        }
        #endregion

        #region Support code to set some P3D-related notification preferences
        /// <summary>
        /// Wraps a system variable holding the notification mode. Reads fall back to 4 when the
        /// variable is missing or cannot be read or converted.
        /// </summary>
        public static int P360NotificationMode
        {
            get
            {
                int value = 4;
                try
                {
                    object oSysValue = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(PLANTP360SYNCNOTIFICATIONS);
                    if (oSysValue != null)
                    {
                        value = Convert.ToInt32(oSysValue);
                    }
                }
                catch (Exception) { }
                return value;
            }
            set
            {
                // Values outside 0 to 7 are ignored, and errors from the write are swallowed, so
                // the setter never throws.
                if (value < 0 || value > 7) { return; }

                try
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable(PLANTP360SYNCNOTIFICATIONS, value);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// The system variable holds whole seconds, and this property exposes milliseconds. A
        /// stored 45 reads back as 45000. Without a value, or on a failed read, it returns 30000.
        /// </summary>
        public static long P360XRefSyncCheckInterval
        {
            get
            {
                long lInterval = 30000; // 30 seconds;
                try
                {
                    object oSysValue = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(PLANTP360SYNCXREFINTERVAL);
                    if (oSysValue != null)
                    {
                        lInterval = Convert.ToInt64(oSysValue);
                        lInterval *= 1000;
                    }
                }
                catch (Exception) { }
                return lInterval;
            }
            set // interval in milliseconds
            {
                // Milliseconds are divided down to whole seconds with truncation, so 45900 becomes
                // 45. Zero is stored as zero. Any other value below MinXrefSyncInterval is
                // replaced with 30; for example, 12000 ms becomes 12 s and is stored as 30.
                Int32 nSeconds = 0;
                nSeconds = (Int32)(value / 1000);
                if (nSeconds < MinXrefSyncInterval && nSeconds != 0) { nSeconds = 30; }
                try
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable(PLANTP360SYNCXREFINTERVAL, nSeconds);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Seconds are exposed as milliseconds in the same way as the xref interval. The fallback
        /// here is 900000 when the variable is missing or the read fails.
        /// </summary>
        public static long P360ProjectSyncCheckInterval
        {
            get
            {
                long lInterval = 900000; // 15 minutes;
                try
                {
                    object oSysValue = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(PLANTP360SYNCPROJECTINTERVAL);
                    if (oSysValue != null)
                    {
                        lInterval = Convert.ToInt64(oSysValue);
                        lInterval *= 1000;
                    }
                }
                catch (Exception) { }
                return lInterval;
            }
            set // interval in milliseconds
            {
                Int32 nSeconds = 0;
                
                // Truncates to seconds. A nonzero result under 30, for example 5000 ms as 5 s, is
                // replaced with DefaultProjectSyncInterval, while zero is written unchanged.
                nSeconds = (Int32)(value/1000);
                if (nSeconds < 30 && nSeconds != 0) { nSeconds = DefaultProjectSyncInterval; }
                try
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable(PLANTP360SYNCPROJECTINTERVAL, nSeconds);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Reads default to true when the variable is missing or conversion fails. A numeric value
        /// converts to true whenever it is nonzero.
        /// </summary>
        public static bool P360AllowAutoCheckOut
        {
            get
            {
                bool bAllowAutoCheckOut = true;

                try
                {
                    object oSysValue = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(PLANTP360AUTOCHECKOUT);
                    if (oSysValue != null)
                    {
                        bAllowAutoCheckOut = Convert.ToBoolean(oSysValue);
                    }
                }
                catch (Exception) { }
                return bAllowAutoCheckOut;
            }
            set
            {
                try
                {
                    // The flag is stored as 1 or 0, and a failed write is ignored.
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable(PLANTP360AUTOCHECKOUT, Convert.ToInt32(value));
                }
                catch (Exception) { }
            }
        }
        #endregion
    }
}

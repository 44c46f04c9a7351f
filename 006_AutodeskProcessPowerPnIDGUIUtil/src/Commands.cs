/*
 * Hosts P&ID drawing commands for the active AutoCAD document: a drawing checker that finds
 * annotation inconsistencies and can update them, a prompt that stores whether the checker runs
 * automatically, and two line-regroup entry points. PlantDwgChecker stops silently unless a
 * document manager, an active document, its database and its editor all exist and the drawing
 * belongs to the P&ID project part. It then passes the database to DrawingCheckerUtils and
 * branches on the returned list and on the task-dialog choice. The auto-check setting is kept in
 * the DWGCHECKERAUTOCHECKSWITCH environment variable, "1" for on and "0" for off.
 */
using System;
using System.Collections.Generic;

using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;

using Autodesk.ProcessPower.PnPDataObjects;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.PnPUtilMgd;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using Autodesk.ProcessPower.PnPHelpHookup;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public class Commands
    {
        const string PnIDGUIUtilCmdGroupName = "PnIDGUIUtil";
        /// <summary>
        /// Compared case-insensitively with the part type read from the drawing, so "pnid" or
        /// "PNID" also pass.
        /// </summary>
        const string PnIdProjectPart = "PnID";
        /// <summary>
        /// Holds the latest non-empty result list from PlantDwgChecker; it is set just before the
        /// task dialog appears and is left unchanged when a run finds nothing, so it may still hold
        /// an earlier run's results.
        /// </summary>
        public static List<AnnotationCheckInfo> AnnotationCheckInfos; 

        /// <summary>
        /// Runs the annotation check on the active drawing and reports or applies the findings;
        /// each missing prerequisite ends the command without any message.
        /// </summary>
        public static void PlantDwgChecker()
        {
            DocumentCollection documentCollection = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;

            if (null == documentCollection || 1 > documentCollection.Count)
                return;

            Document activeDocument = documentCollection.MdiActiveDocument;

            if (null == activeDocument)
                return;

            Database activeDatabase = activeDocument.Database;

            if (null == activeDatabase)
                return;

            // this command can only be executed succesfully in plant 3d P&ID project part
            string projectPartType = PnPProjectUtils.GetProjectPartTypeFromDrawingFile(activeDatabase);

            // String.Compare returns 0 only on a match, so any other part type, or a null type
            // against the non-null constant, returns here.
            if (String.Compare(projectPartType, PnIdProjectPart, StringComparison.OrdinalIgnoreCase) != 0)
                return;

            Editor ed = activeDocument.Editor;

            if (null == ed)
                return;

            // execute P&ID checking logic
            List<AnnotationCheckInfo> checkResults = DrawingCheckerUtils.CheckAnnotations(activeDatabase);

            // A cancelled check ends the command with no output, whatever results came back.
            if (DrawingCheckerUtils.m_bCancel)
            {
                return;
            }
            //output check result
            if (null == checkResults || 0 >= checkResults.Count)
            {
                // Null and empty result lists are both reported as no inconsistencies.
                ed.WriteMessage(Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_DWG_CHECKER_NO_INCONSISTENCIES_ARE_FOUND + "\n");
            }
            // popup task dialog to ask user whether to ignore or update
            else
            {
                // Published before the task dialog opens, so the static list matches the results
                // the user is deciding on.
                AnnotationCheckInfos = checkResults;
                // The returned integer is compared with the TaskDialogResult values; a choice that
                // matches neither UPDATE nor IGNORE prints nothing and changes nothing.
                int iSel = PnPUtilClass.acppDWGCheckerTaskDialog();
                if ((int)DrawingCheckerUtils.TaskDialogResult.UPDATE == iSel)
                {
                    //popmodeless DwgChecker review dialog
                    DwgCheckerReview reviewDlg = new DwgCheckerReview(checkResults);
                    // Shown modelessly, so this call returns at once and the update below runs
                    // while the review dialog stays open on the same result list.
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(null, reviewDlg);
                    //update and redraw clouds highlight touch updated annotations
                    if (DrawingCheckerUtils.UpdateAnnotations())
                    {
                        // Clouds are drawn only when UpdateAnnotations reports success, and they
                        // are placed from the original check results.
                        DrawingCheckerUtils.DrawRevisionClouds(checkResults);
                        // The trailing carriage return submits REGEN3 as queued command text, so
                        // it runs after this command finishes rather than inline.
                        activeDocument.SendStringToExecute("_.REGEN3" + "\r", true, false, false);
                        ed.WriteMessage(Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_DWG_CHECKER_UPDATE + "\n");
                    }
                }
                else if ((int)DrawingCheckerUtils.TaskDialogResult.IGNORE == iSel)
                {
                    ed.WriteMessage(Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_DWG_CHECKER_REVIEW_LATER + "\n");
                }
            }
        }

        /// <summary>
        /// NoBlockEditor keeps the command out of the block editor. The method offers On/Off with
        /// the stored setting as the default and writes the answer back to the environment
        /// variable.
        /// </summary>
        [CommandMethod("PLANTDWGCHECKERAUTOCHECK", CommandFlags.NoBlockEditor)]
        public static void PlantDWGCheckerAutoCheck()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            if (null == doc)
                return;

            Editor editor = doc.Editor;

            if (null == editor)
                return;

            PromptKeywordOptions keywordOpts = new PromptKeywordOptions(Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_WHETHER_TO_RUN_DWGCHECKER_AUTOMATICALLY);

            // Keywords are added to the input
            keywordOpts.Keywords.Add("oN", Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_RUN_DWGCHECKER_AUTOMATICALLY_KWD_ON, Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_RUN_DWGCHECKER_AUTOMATICALLY_DISPLAY_ON);
            keywordOpts.Keywords.Add("Off", Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_RUN_DWGCHECKER_AUTOMATICALLY_KWD_OFF, Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_RUN_DWGCHECKER_AUTOMATICALLY_DISPLAY_OFF);

            // define whether to display On or Off based on current environment variable DWGCHECKERAUTOCHECKSWITCH: 0 is Off, 1 is On
            System.Text.StringBuilder value = new System.Text.StringBuilder();
            // acedGetEnv fills the StringBuilder; an empty result means the variable has never
            // been set.
            CommonUIUtils.acedGetEnv("DWGCHECKERAUTOCHECKSWITCH", value);

            if (String.IsNullOrEmpty(value.ToString()))
            {
                // if acedGetEnv returns NULL, the environment variable DWGCHECKERAUTOCHECKSWITCH is not defined
                // default setting is 1
                CommonUIUtils.acedSetEnv("DWGCHECKERAUTOCHECKSWITCH", "1");
                // A missing variable is created as "1" before the prompt, so auto-check counts as
                // on even if the user then cancels.
                keywordOpts.Keywords.Default = "oN";
            }
            else
            {
                try
                {
                    // Any positive number, such as "1" or "2", selects On, and "0" or a negative
                    // value selects Off; text Convert.ToInt16 cannot parse, like "yes" or "70000",
                    // throws and is swallowed, leaving the prompt with no default.
                    if (Convert.ToInt16(value.ToString()) > 0)
                    {
                        keywordOpts.Keywords.Default = "oN";
                    }
                    else
                    {
                        keywordOpts.Keywords.Default = "Off";
                    }
                }
                catch
                { }
            }

            PromptResult keywordRes = editor.GetKeywords(keywordOpts);

            // Cancel returns without touching the setting; any other non-OK status also falls
            // through with no change.
            if (keywordRes.Status == PromptStatus.Cancel)

                return;

            if (keywordRes.Status == PromptStatus.OK)
            {
                // StringResult carries the global keyword name, so the cases match "oN" and "Off"
                // exactly as added, not the localized display strings.
                switch (keywordRes.StringResult)
                {
                    case "oN":
                        // Power has "ON" instead of "on" because "ON" is a system defined keyword
                        // The display is on instead of ON because "ON" will collide with keyword "oN"
                        editor.WriteMessage(Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_DWG_CHECKER_AUTO_ON + "\n");
                        CommonUIUtils.acedSetEnv("DWGCHECKERAUTOCHECKSWITCH", "1");
                        break;
                    case "Off":
                        // Power has "OFF" instead of "off" because "OFF" is a system defined keyword
                        // The display is off instead of OFF because "OFF" will collide with keyword "oN"
                        editor.WriteMessage(Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_DWG_CHECKER_AUTO_OFF + "\n");
                        CommonUIUtils.acedSetEnv("DWGCHECKERAUTOCHECKSWITCH", "0");
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Both regroup entry points run the pre-check under the name SLREGROUP and stop when
        /// CommandCheckWarning returns false; this one then calls runSlineRegroup, while
        /// SlineRegroupCLI calls runSlineRegroupCLI.
        /// </summary>
        public static void SlineRegroup()
        {
            const string cmd_name = "SLREGROUP";
            if (!PnPUtilMgd.CommandChecking.CommandCheckWarning(cmd_name))
            {
                return;
            }
            SlineRegroupCommand.runSlineRegroup(cmd_name);
        }
        public static void SlineRegroupCLI()
        {
            const string cmd_name = "SLREGROUP";
            if (!PnPUtilMgd.CommandChecking.CommandCheckWarning(cmd_name))
            {
                return;
            }
            SlineRegroupCommand.runSlineRegroupCLI(cmd_name);
        }
    }
}

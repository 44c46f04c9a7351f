/*
 * Registers the plant ortho drawing commands with AutoCAD, and each command body mostly builds a
 * worker object (a view, annotation, BOM, pipe gap or insulation helper) and makes one call on it.
 * State shared across commands sits in statics: OrthoView is set by the create and edit commands
 * and read later by the jog, editor-started and ribbon commands. Invoker is checked by the update
 * and delete commands, and several commands set it back to CLI after their call. A few commands
 * work directly through system variables, queued command strings and an XML config writer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections.Specialized;
using System.IO;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using AcadApp = Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManager.Ortho;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.PartsRepository;

using PnPCmd = Autodesk.ProcessPower.PlantCommands;
using Autodesk.AutoCAD.Colors;
using Autodesk.ProcessPower.Ortho.Geometry;
using Autodesk.ProcessPower.Ortho.Config;
using DataLinks;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    /// <summary>
    /// Commands class that defines AutoCAD commands to work with PlantOrthoView objects
    /// </summary>
	public class Commands
	{

        // there will only be one orthoview active at a time
        public static PlantOrthoView OrthoView = null;

        /// <summary>
        /// Only PlantOrthoUpdate and PlantOrthoDelete read this, and only to clear the pickfirst
        /// set when it is PM. Eleven commands write CLI back after their worker call returns, so a
        /// PM value covers the next such command only.
        /// </summary>
        public static InvokerSource Invoker = InvokerSource.CLI;

        /// <summary>
        /// Sheet, view and title block names grouped in one static instance, so every command in
        /// the process sees the same values.
        /// </summary>
        public static CommandsSettings Settings = new CommandsSettings();
        
        // Keep a list of sheets/Views to CLEAN UP 
        public static StringCollection ErasingViewNames = new StringCollection();

        /// <summary>
        /// The Session flag runs the command in application context, which lets the view creation
        /// switch the active document. This is why the document captured below can differ from the
        /// active one afterwards.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("PnP3dOrthoDrawingsUI", "PLANTORTHOCREATE", "PLANTORTHOCREATE", Autodesk.AutoCAD.Runtime.CommandFlags.Session | Autodesk.AutoCAD.Runtime.CommandFlags.NoBlockEditor, null, null, "PlantOrthoCreate")]
        public static void PlantOrthoView()
        {
            // The document is captured before run() so it can be compared with whichever document
            // is active once run() returns.
            AcadApp.Document acDoc = AcadApp.Core.Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;
            
            // The new view is stored in the static OrthoView rather than a local, so the jog,
            // editor-started and ribbon commands can reach the same instance later.
            OrthoView = new PlantOrthoView(true, true);
            if (OrthoView != null)
            {
                OrthoView.run();

                //When the 2D drawings Create command runs over existing 3D drawings then 3D drawng gets closed 
                //becomes 2D drawing.
				//At this time document is same so I didnt cancel the command unless 2D command is run.
				//When the user runs the 2D command from 3D dwg earlier ortho command gets cancelled as it was expected 
                //to open the drawing, but now we just create 2D drawng in current dwg so no need to cancel the command prompt.
                if (!OrthoView.Is2DWorkflow && (acDoc != AcadApp.Core.Application.DocumentManager.MdiActiveDocument))
                {
                    // send CANCEL to current document so we return to selection mode
                    acDoc.SendStringToExecute("\u0003", false, false, false);
                }
            }
        }

        /// <summary>
        /// UsePickSet makes the pickfirst selection available to the command, which is why a PM
        /// invocation clears it first.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("PnP3dOrthoDrawingsUI", "PLANTORTHOUPDATE", "PLANTORTHOUPDATE", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet | Autodesk.AutoCAD.Runtime.CommandFlags.Session | Autodesk.AutoCAD.Runtime.CommandFlags.NoBlockEditor, null, null, "plantorthoupdate")]
        public static void PlantOrthoUpdate()
        {
            // With a PM invoker, any objects already picked in the drawing are dropped before the
            // update begins.
            if (Invoker == InvokerSource.PM)
                ClearPickfirst();
            
            // This view is a local, so updating never replaces the static OrthoView kept by create
            // or edit.
            PlantOrthoView orthoView = new PlantOrthoView(true, true);
            if (orthoView != null)
            { 
                orthoView.updateOrthoView();
            }

            // reset to CLI
            Invoker = InvokerSource.CLI;
        }

        // command to update ortho attributes from within ortho editor
        // This is a hidden command and has -  in the name so not getting executed from UI
        [Autodesk.AutoCAD.Runtime.CommandMethod("PLANT_INTERNAL_COMMANDS", "-PLANTORTHOUPDATE", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet | Autodesk.AutoCAD.Runtime.CommandFlags.Undefined | Autodesk.AutoCAD.Runtime.CommandFlags.Session | Autodesk.AutoCAD.Runtime.CommandFlags.NoHistory | Autodesk.AutoCAD.Runtime.CommandFlags.NoBlockEditor | Autodesk.AutoCAD.Runtime.CommandFlags.NoActionRecording)]
        public static void PlantOrthoUpdateCLI()
        {
            // This is the same update as PLANTORTHOUPDATE, but with false as the first constructor
            // argument and without the PM pickfirst clearing.
            PlantOrthoView orthoView = new PlantOrthoView(false, true);
            if (orthoView != null)
            {
                orthoView.updateOrthoView();
            }

            // reset to CLI
            Invoker = InvokerSource.CLI;
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("PnP3dOrthoDrawingsUI", "PLANTORTHOEDIT", "PLANTORTHOEDIT", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet | Autodesk.AutoCAD.Runtime.CommandFlags.Session | Autodesk.AutoCAD.Runtime.CommandFlags.NoBlockEditor, null, null, "plantorthoedit")]
        public static void PlantOrthoEdit()
        {
            // Like create, edit keeps its view in the static OrthoView so the editor commands can
            // find its cube afterwards.
            OrthoView = new PlantOrthoView(true, true);
            if(OrthoView != null)
            {
                OrthoView.EditOrthoView();
            }

            // reset to CLI
            Invoker = InvokerSource.CLI;
            
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("PnP3dOrthoDrawingsUI", "PLANTORTHOADJACENT", "PLANTORTHOADJACENT", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet | Autodesk.AutoCAD.Runtime.CommandFlags.Session | Autodesk.AutoCAD.Runtime.CommandFlags.NoBlockEditor, null, null, "plantorthoadjacent")]
        public static void PlantOrthoAdjacent()
        {
            // A local view is used here, so the static OrthoView is left unchanged.
            PlantOrthoView orthoView = new PlantOrthoView(true, true);
            if (orthoView != null)
            {
                orthoView.CreateAdjacentView();
            }

            // reset to CLI
            Invoker = InvokerSource.CLI;
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("PnP3dOrthoDrawingsUI", "PLANTORTHOVALIDATEVIEW", "PLANTORTHOVALIDATEVIEW", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet | Autodesk.AutoCAD.Runtime.CommandFlags.Session | Autodesk.AutoCAD.Runtime.CommandFlags.NoBlockEditor, null, null, "PLANTORTHOVALIDATEVIEW")]
        public static void PlantOrthoValidateView()
        {
            // Validate and zoom pass false as the second constructor argument, unlike the update,
            // edit, adjacent and delete commands.
            PlantOrthoView orthoView = new PlantOrthoView(true, false);
            if (orthoView != null)
            {
                orthoView.ValidateDwgView();
            }

            // reset to CLI
            Invoker = InvokerSource.CLI;
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("PnP3dOrthoDrawingsUI", "PLANTORTHOZOOMVIEW", "PLANTORTHOZOOMVIEW", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet | Autodesk.AutoCAD.Runtime.CommandFlags.Session | Autodesk.AutoCAD.Runtime.CommandFlags.NoBlockEditor, null, null, "PlantOrthoCreate")]
        public static void PlantOrthoZoomView()
        {
            PlantOrthoView orthoView = new PlantOrthoView(true, false);
            if (orthoView != null)
            {
                orthoView.ZoomDwgView();
            }

            // reset to CLI
            Invoker = InvokerSource.CLI;
        }

        /// <summary>
        /// Delete follows the same PM pickfirst clearing and CLI reset pattern as PLANTORTHOUPDATE.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("PnP3dOrthoDrawingsUI", "PLANTORTHODELETE", "PLANTORTHODELETE", Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet | Autodesk.AutoCAD.Runtime.CommandFlags.Session | Autodesk.AutoCAD.Runtime.CommandFlags.NoBlockEditor, null, null, "plantorthodelete")]
        public static void PlantOrthoDelete()
        {
            if (Invoker == InvokerSource.PM)
                ClearPickfirst();

            PlantOrthoView orthoView = new PlantOrthoView(true, true);
            if (orthoView != null)
            {
                orthoView.DeleteView();
            }

            // reset to CLI
            Invoker = InvokerSource.CLI;
        }

        // command to locate 3d model component from selected ortho symbol
        [Autodesk.AutoCAD.Runtime.CommandMethod("PnP3dOrthoDrawingsUI", "PLANTORTHOLOCATE", "PLANTORTHOLOCATE", Autodesk.AutoCAD.Runtime.CommandFlags.Transparent | Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet | Autodesk.AutoCAD.Runtime.CommandFlags.Session | Autodesk.AutoCAD.Runtime.CommandFlags.NoBlockEditor, null, null, "plantortholocate")]
        public static void PlantOrthoLocate()
        {
            // This command never changes Invoker. The Transparent flag lets it run while another
            // command is active.
            PlantLocatein3DModel plantLocate = new PlantLocatein3DModel();
            if (plantLocate != null)
            {
                plantLocate.LocateCorrsponding3DEntity();
            }
        }

        /// <summary>
        /// This command and PLANTORTHOANNOTATE are Modal, so they cannot start while another
        /// command is active.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("PnP3dOrthoDrawingsUI", "PLANTORTHOUPDATEANNOTATION", "PLANTORTHOUPDATEANNOTATION",Autodesk.AutoCAD.Runtime.CommandFlags.Modal | Autodesk.AutoCAD.Runtime.CommandFlags.NoHistory)]
        public static void PlantOrthoUpdateAnnotation()
        {
            PlantOrthoUpdateAnnotation orthoUpdateAnnotation = new PlantOrthoUpdateAnnotation();
            if (orthoUpdateAnnotation != null)
            {
                orthoUpdateAnnotation.UpdateOrthoAnnotationsInDwg();
            }

            // reset to CLI
            Invoker = InvokerSource.CLI;
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("PnP3dOrthoDrawingsUI", "PLANTORTHOANNOTATE", "PLANTORTHOANNOTATE", Autodesk.AutoCAD.Runtime.CommandFlags.Modal | Autodesk.AutoCAD.Runtime.CommandFlags.NoHistory)]
        public static void PlantOrthoAnnotate()
        {
            PlantOrthoAnnotation orthoAnnotation = new PlantOrthoAnnotation();
            if (orthoAnnotation != null)
            {
                // ObjectId.Null and a null format are passed because the plain command has no
                // ortho object or format chosen in advance, unlike PLANTORTHOMENUANNOTATE.
                orthoAnnotation.CreateOrthoAnnotation(ObjectId.Null,null);
            }
        }

        /// <summary>
        /// Transparent, so the shortcut menu can issue it during another command.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("PnP3dOrthoDrawingsUI", "PLANTORTHOMENUANNOTATE", "PLANTORTHOMENUANNOTATE", Autodesk.AutoCAD.Runtime.CommandFlags.Transparent | Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet | Autodesk.AutoCAD.Runtime.CommandFlags.NoHistory | Autodesk.AutoCAD.Runtime.CommandFlags.NoBlockEditor)]
        public static void PlantOrthoMenuAnnotate()
        {
            // Only allow same command when the m_bOkToPlaceAnnotation = true and m_currentOrthoObjectId are available
            if (OrthoExtensionApplication.m_bOkToPlaceAnnotation)
            {
                // The flag is cleared only after CreateOrthoAnnotation returns. If it throws, the
                // empty catch leaves the flag true, so a repeated menu pick tries again with the
                // same stored object and format.
                try
                {
                    PlantOrthoAnnotation orthoAnnotation = new PlantOrthoAnnotation();
                    orthoAnnotation.CreateOrthoAnnotation(OrthoExtensionApplication.m_currentOrthoObjectId,
                                                          OrthoExtensionApplication.m_currentAnnotationFormat);
                    // Clearing the flag here means a second menu pick does nothing until the flag
                    // is set true again.
                    OrthoExtensionApplication.m_bOkToPlaceAnnotation = false;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Add Jog command from Anno shortcut menu
        /// Flags to be set -- CommandFlags.Redraw | CommandFlags.AuditPreview
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("PnP3dOrthoDrawingsUI", "PLANTORTHOADDJOG", Autodesk.AutoCAD.Runtime.CommandFlags.AuditPreview | Autodesk.AutoCAD.Runtime.CommandFlags.Redraw)]
        public static void PlantOrthoAddJog()
        {
            // The ORTHOEDITOR check runs only when a document is active; without one, execution
            // goes straight on to the static OrthoView.
            AcadApp.Document doc = AcadApp.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                // The value is cast to short, so ORTHOEDITOR is expected to hold a short. A value
                // of 0 prints the invalid-editor warning and the command ends.
                object envSetting = AcadApp.Application.UIBindings.SystemVariables["ORTHOEDITOR"].Value;
                if ((short)envSetting == 0)
                {
                    if (doc != null)
                    {
                        Editor acDocEd = doc.Editor;
                        if (acDocEd != null)
                        {
                            acDocEd.WriteMessage("\n" + LocalResources.IDS_Warning_Invalid_OrthoEditor);
                        }
                    }
                    return;
                }
            }

            // The jog goes onto the cube of the view kept by the last create or edit. With no such
            // view, or a view with no cube, the command silently returns.
            PlantOrthoView currOrthoView = OrthoView;

            if (currOrthoView == null) return;
            PlantOrthoCube orthoCube = currOrthoView.OrthoCube;
            if (orthoCube == null) return;
            orthoCube.AddJogUI();
        }

        /// <summary>
        /// Set hidden piping mode between PlantOrthoHiddenPipingMode 
        /// Flags to be set -- CommandFlags.Redraw | CommandFlags.AuditPreview
        /// </summary>
        [AutoCAD.Runtime.CommandMethod("PnP3dOrthoDrawingsUI", "PLANTORTHOHIDDENPIPINGMODE", "PLANTORTHOHIDDENPIPINGMODE", AutoCAD.Runtime.CommandFlags.Redraw | AutoCAD.Runtime.CommandFlags.Modal | AutoCAD.Runtime.CommandFlags.NoHistory)]
        public void PlantOrthoHiddenLineMode()
        {
            // This is an instance method, so AutoCAD supplies the object, and it reads no instance
            // state.
            AcadApp.Document doc = AcadApp.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            AutoCAD.EditorInput.Editor ed = doc.Editor;

            if (ed == null) return;

            // The same ORTHOEDITOR gate as PLANTORTHOADDJOG: a value of 0 warns and returns before
            // any prompt is shown.
            object envSetting = AcadApp.Application.UIBindings.SystemVariables["ORTHOEDITOR"].Value;
            if ((short)envSetting == 0)
            {
                ed.WriteMessage("\n" + LocalResources.IDS_Warning_Invalid_OrthoEditor);
                return;
            }

            //Display the keywords prompt
            string mDisplayName = String.Empty;
            // Maps the current mode to its upper-cased local label for the prompt. For example, 1
            // shows the hidden-piping-only label. A value outside 0 to 2 leaves mDisplayName
            // empty.
            short keywords = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PlantOrthoHiddenLineMode");
            switch (keywords)
            {
                case 0:
                    mDisplayName = LocalResources.IDS_Plant_Ortho_No_Hidden_Lines.ToUpper();
                    break;
                case 1:
                    mDisplayName = LocalResources.IDS_Plant_Ortho_Hidden_Piping_Only.ToUpper();
                    break;
                case 2:
                    mDisplayName = LocalResources.IDS_Plant_Ortho_All_Hidden_Lines.ToUpper();
                    break;
            }
            // The prompt text combines the current-setting label, the current mode name, a line
            // break and the mode question.
            PromptKeywordOptions pKeyOpts = new PromptKeywordOptions("\n" + LocalResources.IDS_Plant_Ortho_Hidden_Line_Piping_Current_Setting + mDisplayName + "\n"
                                                                   + LocalResources.IDS_Plant_Ortho_Hidden_Line_Piping_Mode);  
            // Each keyword is added with an English global name and a localized local and display
            // name. GetKeywords returns the global name in StringResult, so the switch below works
            // in any language.
            pKeyOpts.Keywords.Add("Nohiddenlines", LocalResources.IDS_Plant_Ortho_No_Hidden_Lines, LocalResources.IDS_Plant_Ortho_No_Hidden_Lines);
            pKeyOpts.Keywords.Add("hiddenPipingonly", LocalResources.IDS_Plant_Ortho_Hidden_Piping_Only, LocalResources.IDS_Plant_Ortho_Hidden_Piping_Only);
            pKeyOpts.Keywords.Add("Allhiddenlines", LocalResources.IDS_Plant_Ortho_All_Hidden_Lines, LocalResources.IDS_Plant_Ortho_All_Hidden_Lines);
            PromptResult pKeyRes = ed.GetKeywords(pKeyOpts);
            if(pKeyRes.Status == PromptStatus.OK)
            {
                // Each global keyword maps back to its mode number: Nohiddenlines to 0,
                // hiddenPipingonly to 1 and Allhiddenlines to 2. A cancelled prompt skips the
                // switch and leaves the variable unchanged.
                switch (pKeyRes.StringResult)
                {
                    case "Nohiddenlines":
                                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("PlantOrthoHiddenLineMode",0);
                                break;

                    case "hiddenPipingonly":
                                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("PlantOrthoHiddenLineMode",1);
                                break;
                            
                    case "Allhiddenlines":
                                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("PlantOrthoHiddenLineMode",2);
                                break;
                    default:
                                break;
                }                 
            }
        }

        // Project Setup povides an optional parameter to control if the user needs to be
        // asked for saving changes before closing the opened title block. We do not want to
        // ask for saving the template as it can be re-used later on, and this somehow
        // saves the drawing multiple times in a single session.
        // This command closes the open title block.
        [Autodesk.AutoCAD.Runtime.CommandMethod("PLANTORTHOTBCLOSE", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public static void PlantOrthoTitleBlockClose()
        {
            // Returns at once when IsoOrthoUtils reports that the "Ortho" command cannot run now.
            if (!Autodesk.ProcessPower.PnP3dCommonUIMgd.IsoOrthoUtils.CommandCanBeExecuted("Ortho"))
                return;

            // Get the current document and database
            AcadApp.Document acDoc = AcadApp.Core.Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;

            try
            {
                // Records whether the block editor is open, because it must be closed by a queued
                // BCLOSE before the title block session ends.
                bool isBlockEditorOpened = ((short)AcadApp.Core.Application.GetSystemVariable("BLOCKEDITOR") == 1) ? true : false;

                using (acDoc.LockDocument())
                {
                    int dbmod = 0;

                    // Bit value tested against DBMOD in the check below.
                    byte modifiedFlag = 32;

                    Int32.TryParse(AcadApp.Core.Application.GetSystemVariable("dbmod").ToString(), out dbmod);

                    // DBMOD with any bit other than 32 set counts as changed. For example, dbmod 0
                    // gives 0|32 = 32 and dbmod 32 gives 32, so both skip the dialog, while dbmod
                    // 1 gives 33 and dbmod 33 gives 33, so both show it. If TryParse fails, dbmod
                    // stays 0 and no dialog appears.
                    if ((dbmod | modifiedFlag) != modifiedFlag)
                    {
                        string sDwgName = string.Empty;
                        string sName = acDoc.Name;

                        // Keeps only the text after the last backslash as the name shown in the
                        // dialog. For example, "C:\Plant\TB.dwg" gives "TB.dwg". A name with no
                        // backslash leaves sDwgName empty.
                        if (sName.Contains("\\"))
                        {
                            int iIndex = sName.LastIndexOf("\\", StringComparison.Ordinal);

                            sDwgName = sName.Substring(iIndex + 1);
                        }

                        // Cancel ends the command with nothing queued and ORTHOTBEDITOR left as it
                        // was. First saves, and any other result closes without saving.
                        TaskDialogs.TaskDialogResult userResult = TaskDialogs.ShowChangesNotSavedDialog(null, sDwgName);

                        if (userResult == TaskDialogs.TaskDialogResult.Cancel) return;
                        if (userResult == TaskDialogs.TaskDialogResult.First)
                        {
                            // BCLOSE is queued before QSAVE so the block editor is closed before
                            // the save. Setting the local to false stops the later check from
                            // queueing a second BCLOSE.
                            if (isBlockEditorOpened)
                            {
                                acDoc.SendStringToExecute("_.BCLOSE\r", true, false, false);
                                isBlockEditorOpened = false;
                            }

                            // Strings sent with SendStringToExecute run after this command
                            // returns, in the order they are sent, so QSAVE runs before
                            // PROJECTSETUP.
                            acDoc.SendStringToExecute("_.QSAVE\r", true, false, false);
                        }
                    }

                    // This is reached both when nothing was modified and when the user chose not
                    // to save; in either case an open block editor is still closed.
                    if (isBlockEditorOpened)
                    {
                        acDoc.SendStringToExecute("_.BCLOSE\r", true, false, false);
                    }

                    // set to zero for coming back back
                    Autodesk.ProcessPower.PnP3dCommonUIMgd.IsoOrthoUtils.SetBooleanSystemVar("ORTHOTBEDITOR", 0);

                    // Queued last, so Project Setup opens only after any BCLOSE and QSAVE sent
                    // above. Any exception in this block is swallowed, and the command then ends
                    // quietly.
                    acDoc.SendStringToExecute("_.PROJECTSETUP\r", true, false, false);
                }
            }
            catch 
            {
            }
        }

        /// <summary>
        /// The empty third argument gives this command no local name, and the same holds for
        /// PLANTORTHOPLACEINSULATION below.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("PnP3dOrthoDrawingsUI", "PLANTORTHOPLACEPIPEGAP","", Autodesk.AutoCAD.Runtime.CommandFlags.Modal | Autodesk.AutoCAD.Runtime.CommandFlags.NoHistory)]
        public static void PlantOrthoPipeGap()
        {
              PlantPipeGap plantPipeGap = new PlantPipeGap();
              plantPipeGap.CreatePipeGap();
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("PnP3dOrthoDrawingsUI", "PLANTORTHOPLACEINSULATION", "", Autodesk.AutoCAD.Runtime.CommandFlags.Modal | Autodesk.AutoCAD.Runtime.CommandFlags.NoHistory)]
        public static void PlantOrthoPipeInsulation()
        {
              PlantPipeInsulation plantPipeInsulation = new PlantPipeInsulation();
              plantPipeInsulation.CreatePipeInsulation();
        }

        /// <summary>
        /// Sets ortho editing to 1 only when the static OrthoView and its cube exist and the active
        /// document is that view's temporary file.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("PLANT_INTERNAL_COMMANDS", "PlantOrthoEditorStarted", Autodesk.AutoCAD.Runtime.CommandFlags.Undefined | Autodesk.AutoCAD.Runtime.CommandFlags.NoHistory | Autodesk.AutoCAD.Runtime.CommandFlags.NoBlockEditor | Autodesk.AutoCAD.Runtime.CommandFlags.NoActionRecording)]
        public static void PlantOrthoEditorStarted()
        {
            if ((OrthoView == null) || (OrthoView.OrthoCube == null)) return;

            AcadApp.Document acDoc = AcadApp.Core.Application.DocumentManager.MdiActiveDocument;
            if (acDoc == null) return;

            string sTempFileName = OrthoView.TempFileName;
            // The name match ignores case. For example, "C:\Temp\A.dwg" matches "c:\temp\a.dwg".
            // An empty TempFileName never matches.
            if (String.IsNullOrEmpty(sTempFileName) || (string.Compare(acDoc.Name, sTempFileName, StringComparison.OrdinalIgnoreCase) != 0)) return;

            // indicate we are about to edit the ortho view
            UIUtils.SetOrthoEditing(1);
        }


        /// <summary>
        /// Runs with the Session flag and reuses the static OrthoView from the last create or edit
        /// rather than building a new view.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("PLANT_INTERNAL_COMMANDS", "PlantOrthoCreatedFromRibbon", Autodesk.AutoCAD.Runtime.CommandFlags.Undefined | Autodesk.AutoCAD.Runtime.CommandFlags.Session | Autodesk.AutoCAD.Runtime.CommandFlags.NoHistory | Autodesk.AutoCAD.Runtime.CommandFlags.NoBlockEditor | Autodesk.AutoCAD.Runtime.CommandFlags.NoActionRecording)]
        public static void PlantOrthoCreatedFromRibbon()
        {
            // The pickfirst set is cleared on every call here, not only for a PM invoker.
            ClearPickfirst();

            PlantOrthoView orthoView = OrthoView;
            if (orthoView != null)
            {
                orthoView.CreateOrthoFromCube();
            }
        }

        /// <summary>
        /// Place and update each build a fresh PlantOrthoBOM and then set Invoker back to CLI.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("PnP3dOrthoDrawingsUI", "PlantOrthoPlaceBOM", "PlantOrthoPlaceBOM", Autodesk.AutoCAD.Runtime.CommandFlags.Modal | Autodesk.AutoCAD.Runtime.CommandFlags.NoHistory)]
        public static void PlantOrthoPlaceBOM()
        {
            PlantOrthoBOM plantOrthoBOM = new PlantOrthoBOM();
            plantOrthoBOM.PlaceBOM();

            // reset to CLI
            Invoker = InvokerSource.CLI;
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("PnP3dOrthoDrawingsUI", "PlantOrthoUpdateBOM", "PlantOrthoUpdateBOM", Autodesk.AutoCAD.Runtime.CommandFlags.Modal | Autodesk.AutoCAD.Runtime.CommandFlags.NoHistory)]
        public static void PlantOrthoUpdateBOM()
        {
            PlantOrthoBOM plantOrthoBOM = new PlantOrthoBOM();
            plantOrthoBOM.UpdateBOM();

            // reset to CLI
            Invoker = InvokerSource.CLI;
        }

        /// <summary>
        /// BOM template
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("PnP3dOrthoDrawingsUI", "PlantOrthoPlaceBOMTemplate", "PlantOrthoPlaceBOMTemplate", Autodesk.AutoCAD.Runtime.CommandFlags.Modal | Autodesk.AutoCAD.Runtime.CommandFlags.NoHistory)]
        public static void PlantOrthoPlaceBOMTemplate()
        {
            // The two template commands only forward to static methods on
            // PlantOrthoBOMTemplateCommand and leave Invoker unchanged.
            PlantOrthoBOMTemplateCommand.RunPlaceTemplate();
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("PnP3dOrthoDrawingsUI", "PlantOrthoUpdateBOMTemplate", CommandFlags.Undefined | CommandFlags.NoBlockEditor)]
        public static void PlantOrthoUpdateBOMTemplate()
        {
            PlantOrthoBOMTemplateCommand.RunUpdateTemplate();
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("PnP3dOrthoDrawingsUI", "PlantOrthoAnnotateBOM", "PlantOrthoAnnotateBOM", Autodesk.AutoCAD.Runtime.CommandFlags.Modal | Autodesk.AutoCAD.Runtime.CommandFlags.NoHistory)]
        public static void PlantOrthoAnnotateBOM()
        {
            PlantOrthoAnnotation plantOrthoBOMTag = new PlantOrthoAnnotation();
            plantOrthoBOMTag.CreateBOMAnnotation();

            // reset to CLI
            Invoker = InvokerSource.CLI;
        }

        /// <summary>
        /// Works on the active document's Database. Without an active document, nothing happens.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("PnP3dOrthoDrawingsUI", "PlantOrthoDeleteBOMSettings", "PlantOrthoDeleteBOMSettings", Autodesk.AutoCAD.Runtime.CommandFlags.Modal | Autodesk.AutoCAD.Runtime.CommandFlags.NoHistory)]
        public static void PlantOrthoDeleteBOMSettings()
        {
            // Get the current document and database
            AcadApp.Document acDoc = AcadApp.Core.Application.DocumentManager.MdiActiveDocument;
            if (acDoc != null)
            {
                PlantOrthoBOM.RemoveConfigFromDwg(acDoc.Database);
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("PnP3dOrthoDrawingsUI", "PlantOrthoSingleLinePiping", "", Autodesk.AutoCAD.Runtime.CommandFlags.Modal | Autodesk.AutoCAD.Runtime.CommandFlags.NoHistory)]
        public static void PlantOrthoSingleLinePiping()
        {
            PlantOrthoSingleLinePiping plantOrthoSingleLinePiping = new PlantOrthoSingleLinePiping();
            plantOrthoSingleLinePiping.SetupSingleLinePiping();

        }

        /// <summary>
        /// Builds a PlantOrthoRecover and calls RecoverDrawing, with no document check made here.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("PnP3dOrthoDrawingsUI", "PlantOrthoRecover", Autodesk.AutoCAD.Runtime.CommandFlags.Modal | Autodesk.AutoCAD.Runtime.CommandFlags.NoHistory)]
        public static void PlantOrthoRecover()
        {
            PlantOrthoRecover recover = new PlantOrthoRecover();
            recover.RecoverDrawing();
        }

        /// <summary>
        /// Writes a default config built in code to a file the user picks, then writes a second
        /// copy named OrthoConfigMetric.xml in the same folder.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        [Autodesk.AutoCAD.Runtime.CommandMethod("PnPOrthoTest", "PlantOrthoWriteConfig", Autodesk.AutoCAD.Runtime.CommandFlags.Modal)]
        public void WriteConfig()
        {
            // Set default USMetric config at the same level of the assembly location. 
            // Second config file will be generated with Metric symbology.

            Editor acDocEd = AcadApp.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // If the save prompt returns anything other than OK, the method returns before any
            // config is built or file is written.
            PromptSaveFileOptions proSaveOptions = new PromptSaveFileOptions("Save Plant Ortho Config File");

            proSaveOptions.Filter = "Config files (*.xml)|*.xml|All files (*.*)|*.*";
            proSaveOptions.InitialFileName = "OrthoConfig.xml";
            proSaveOptions.DisplaySaveOptionsMenuItem = true;

            PromptFileNameResult saveFileResult = acDocEd.GetFileNameForSave(proSaveOptions);

            if (saveFileResult.Status != PromptStatus.OK)
            {
                return;
            }


            // Layer schemes are appended to the symbols of the definition's DefaultTheme, so
            // serializing configDef below writes them out.
            OrthoConfigDefinition configDef = new OrthoConfigDefinition();
            OrthoConfig config = configDef.DefaultTheme;

            OrthoSymbolLayerScheme item;


            // One variable is reused for each scheme, and each scheme gets a new object before
            // being added. A reused object would make every list entry the same scheme.
            item = new OrthoSymbolLayerScheme();
            item.Name = "Centerlines";
            item.LocalDisplayName = item.Name;
            item.LayerName = "CENTER";
            item.ToolTip = "Piping centerlines";

            config.Symbols.LayerSchemes.Add(item);

            item = new OrthoSymbolLayerScheme();
            item.Name = "Equipment";
            item.LocalDisplayName = item.Name;
            item.LayerName = "EQUIP";
            item.ToolTip = "Equipment";
            config.Symbols.LayerSchemes.Add(item);

            item = new OrthoSymbolLayerScheme();
            item.Name = "Existing Centerlines";
            item.LocalDisplayName = item.Name;
            item.LayerName = "EXIST_CENTER";
            item.ToolTip = "Centerlines of existing piping";
            config.Symbols.LayerSchemes.Add(item);

            item = new OrthoSymbolLayerScheme();
            item.Name = "Existing Equipment";
            item.LocalDisplayName = item.Name;
            item.LayerName = "EXIST_EQUIP";
            item.ToolTip = "Existing Equipment";
            config.Symbols.LayerSchemes.Add(item);

            item = new OrthoSymbolLayerScheme();
            item.Name = "Existing Pipe Supports";
            item.LocalDisplayName = item.Name;
            item.LayerName = "EXIST_SUPPORTS";
            item.ToolTip = "Existing Pipe Supports";
            config.Symbols.LayerSchemes.Add(item);

            item = new OrthoSymbolLayerScheme();
            item.Name = "Existing Piping Components";
            item.LocalDisplayName = item.Name;
            item.LayerName = "EXIST_PIPING";
            item.ToolTip = "Existing Piping and components";
            config.Symbols.LayerSchemes.Add(item);

            item = new OrthoSymbolLayerScheme();
            item.Name = "Existing Steel";
            item.LocalDisplayName = item.Name;
            item.LayerName = "EXIST_STEEL";
            item.ToolTip = "Existing Structural Steel";
            config.Symbols.LayerSchemes.Add(item);

            item = new OrthoSymbolLayerScheme();
            item.Name = "Hatching";
            item.LocalDisplayName = item.Name;
            item.LayerName = "HATCH";
            item.ToolTip = "Hatching";
            config.Symbols.LayerSchemes.Add(item);

            item = new OrthoSymbolLayerScheme();
            item.Name = "Hidden Lines";
            item.LocalDisplayName = item.Name;
            item.LayerName = "HIDDEN";
            item.ToolTip = "Hidden Lines";
            config.Symbols.LayerSchemes.Add(item);

            item = new OrthoSymbolLayerScheme();
            item.Name = "Matchlines";
            item.LocalDisplayName = item.Name;
            item.LayerName = "MATCHLINES";
            item.ToolTip = "Matchlines";
            config.Symbols.LayerSchemes.Add(item);

            item = new OrthoSymbolLayerScheme();
            item.Name = "Misc";
            item.LocalDisplayName = item.Name;
            item.LayerName = "MISC";
            item.ToolTip = "General AutoCAD objects or miscellaneous model components that do not match any other mappings";
            config.Symbols.LayerSchemes.Add(item);

            item = new OrthoSymbolLayerScheme();
            item.Name = "Pipe Supports";
            item.LocalDisplayName = item.Name;
            item.LayerName = "SUPPORTS";
            item.ToolTip = "Pipe Supports";
            config.Symbols.LayerSchemes.Add(item);

            item = new OrthoSymbolLayerScheme();
            item.Name = "Piping";
            item.LocalDisplayName = item.Name;
            item.LayerName = "PIPING";
            item.ToolTip = "Piping and components";
            config.Symbols.LayerSchemes.Add(item);

            // Both small bore schemes set Size to "2". Pipe Supports and Small Bore Pipe Supports
            // share the SUPPORTS layer.
            item = new OrthoSymbolLayerScheme();
            item.Name = "Small Bore Pipe Supports";
            item.LocalDisplayName = item.Name;
            item.LayerName = "SUPPORTS";
            item.Size = "2";
            item.ToolTip = "Small Bore Pipe Supports";
            config.Symbols.LayerSchemes.Add(item);

            item = new OrthoSymbolLayerScheme();
            item.Name = "Small Bore Piping";
            item.LocalDisplayName = item.Name;
            item.LayerName = "SMALLBORE";
            item.Size = "2";
            item.ToolTip = "Small Bore piping and components";
            config.Symbols.LayerSchemes.Add(item);

            item = new OrthoSymbolLayerScheme();
            item.Name = "Structural Steel";
            item.LocalDisplayName = item.Name;
            item.LayerName = "STEEL";
            item.ToolTip = "Structural steel objects";
            config.Symbols.LayerSchemes.Add(item);

            // Gives the theme a new, default OrthoThemeContextStyle before serializing.
            config.ThemeContext = new OrthoThemeContextStyle();

            // Any IO or serialization exception is swallowed. If the first file fails, the second
            // is not attempted.
            try
            {
            using (FileStream fs = File.Create(saveFileResult.StringResult))
            {
                Autodesk.ProcessPower.Ortho.Util.Serialize(fs, configDef);
            }

            // The second file is serialized from the object read back from the first file, not
            // from configDef.
            OrthoConfigDefinition confDef = Autodesk.ProcessPower.Ortho.Util.Deserialize<OrthoConfigDefinition>(saveFileResult.StringResult);

            // The second file goes into the folder of the first. For example,
            // "D:\cfg\OrthoConfig.xml" gives "D:\cfg\OrthoConfigMetric.xml", and an existing file
            // there is replaced by File.Create.
            using (FileStream fs = File.Create(Path.Combine(Path.GetDirectoryName(saveFileResult.StringResult), "OrthoConfigMetric.xml")))
            {
                Autodesk.ProcessPower.Ortho.Util.Serialize(fs, confDef);
            }
            }
            catch
            {
            }
        }

        #region Utility Methods
        /// <summary>
        /// Empties the pickfirst selection of the active document, and swallows any exception so
        /// the caller's command goes on.
        /// </summary>
        private static void ClearPickfirst()
        {
            try
            {
                AcadApp.Document acDoc = AcadApp.Core.Application.DocumentManager.MdiActiveDocument;
                if (acDoc != null)
                {
                    // The typed local picks the ObjectId[] overload of SetImpliedSelection, since
                    // a bare null literal would fit more than one overload.
                    ObjectId[] noObjects = null;
                    acDoc.Editor.SetImpliedSelection(noObjects);
                }
            }
            catch
            {
            }
        }
        #endregion

        #region Nested Types
        /// <summary>
        /// CLI is the default. Only PM makes update and delete clear the pickfirst set.
        /// </summary>
        public enum InvokerSource
        {
            CLI,
            PM
        }

        /// <summary>
        /// Every field starts as an empty string or an empty list, so readers never see null unless
        /// a caller assigns it.
        /// </summary>
        public class CommandsSettings
        {
            public string dwgSheetName = string.Empty;

            public string dwgViewName = string.Empty;

            public string dwgTBName = string.Empty;

            public List<string> ViewNames = new List<string>();

            public CommandsSettings()
            {
            }
        }

        /// <summary>
        /// The View prefixed members are aliases, so ViewFront equals Front (3) and ViewNone equals
        /// Unknown (0). A switch on this enum cannot list an alias and its target as separate
        /// cases.
        /// </summary>
        public enum ViewType
        {
            Unknown = 0,
            Top = 1,
            Bottom = 2,
            Front = 3,
            Back = 4,
            Left = 5,
            Right = 6,
            NW = 7,
            NE = 8,
            SW = 9,
            SE = 10,
            // a view made beside another one (PLANTORTHOADJACENT)
            Adjacent = 11,
            // the drawing's current view (the ribbon's "Current" view type)
            View = 12,
            // the names PlantOrthoCube reads the side views by
            ViewNone = Unknown,
            ViewFront = Front,
            ViewBack = Back,
            ViewLeft = Left,
            ViewRight = Right
        }
        #endregion
    }
}

/*
 * Drives the Plant 3D orthographic view commands on an ortho sheet drawing: creating, editing,
 * adding adjacent, updating, validating, zooming, deleting and renaming views. The constructor
 * checks the active document and project parts, and can switch from a 3D model to a chosen or
 * newly created ortho drawing; the result is kept in m_bSuccess, which the command wrappers check
 * first. Creating or editing a view is split across commands. CreateView or
 * DisplayTempDwgDuringEditView builds a temporary selection drawing holding the models and a cube,
 * then posts PlantOrthoEditorStarted. PrepareViewInCubeDwg captures scale, layers and xrefs while
 * that drawing is active, and CreateOrthoFromCube closes it and runs CreateOrthos and
 * GenerateOrthos on the sheet. Layer and xref states, the model offset and rotation, and the temp
 * file name are fields shared along this path.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;   
using System.Collections.Specialized;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Interop;

using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Drawings2d;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.P3dParts;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.Ortho;
using Autodesk.ProcessPower.Ortho.Config;

using Autodesk.ProcessPower.PnPCommonUiUtils;

using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using AcadWpfApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using System.Windows;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    public partial class PlantOrthoView
    {
        /// <summary>
        /// Static, so the ortho view type, view name, scale and display toggles written by one
        /// command carry over to later PlantOrthoView instances. CreateView, CreateOrthos,
        /// CreateAdjacentOrthoView, DisplayTempDwgDuringEditView and the sys-var toggle pair all
        /// read or write it.
        /// </summary>
        private static Autodesk.ProcessPower.P3dUI.UISettings settings = new Autodesk.ProcessPower.P3dUI.UISettings();
        /// <summary>
        /// Sheet definition collection taken from UIUtils.OrthoDwgSheetDefs during initialization.
        /// When it is null, initialization reports the command as unavailable. GenerateOrthos,
        /// UpdateOrthos and DeleteView clear its save set before changing views, and GenerateOrthos
        /// adds the current sheet def to it.
        /// </summary>
        private IDwgSheetDefs dwgSheetDefs = null;
        /// <summary>
        /// Copied from dwgSheetDefs.ProjectDatabase when the sheet definitions exist; it stays null
        /// otherwise.
        /// </summary>
        private PnPDatabase projectDatabase = null;
        /// <summary>
        /// Project part looked up by the name "Piping". Reference models are chosen from it, and
        /// unloaded xref paths or GUIDs are resolved against it. If it is null, initialization
        /// fails.
        /// </summary>
        private ProjectManager.Project pipingProjectPart = null;
        /// <summary>
        /// Project part looked up by the name "Ortho". It supplies the drawing list for
        /// SelectOrthoDwg, the style config, project variables, the template file and the sheet
        /// version checks.
        /// </summary>
        private ProjectManager.Project orthoProjectpart = null;
        /// <summary>
        /// Captured when the instance is created. If no project is open it is null, and
        /// InitializeProjectData stops with m_bSuccess false.
        /// </summary>
        private PlantProject plantProject = PlantInstance.PlantApplication.CurrentProject;
        /// <summary>
        /// Editor of the document that is active once initialization finishes, which can be an
        /// ortho drawing opened or created by SelectOrthoDwg. It is used for jig and value prompts
        /// and for most messages.
        /// </summary>
        private Editor m_orthoDocEditor = null;
        /// <summary>
        /// True while an existing view is being edited. DisplayTempDwgDuringEditView sets it.
        /// PrepareViewInCubeDwg then reuses the edited view's name, CreateOrthos skips the
        /// placement jig, and GenerateOrthos skips creating a sheet view and recomputes the
        /// insertion point from the old viewport.
        /// </summary>
        private bool m_IsEditingView = false;
        /// <summary>
        /// View definition chosen in EditView. DisplayTempDwgDuringEditView and
        /// PrepareViewInCubeDwg read it to rebuild the cube and keep the view's name and type.
        /// </summary>
        private IDwgViewDef m_currentEditingViewDef = null;

        /// <summary>
        /// Database of the ortho sheet drawing. Initialization sets it from the starting document,
        /// and GenerateOrthos refreshes it from the active document. The sheet, view and viewport
        /// lookups in this class read it.
        /// </summary>
        private Autodesk.AutoCAD.DatabaseServices.Database m_dwgDatabase = null;
        public Autodesk.AutoCAD.DatabaseServices.Database OrthoDwgDatabase 
        {
            get { return m_dwgDatabase; }
        }

        /// <summary>
        /// Cube built around the models in the temporary selection drawing. CreateView and
        /// DisplayTempDwgDuringEditView create it, and CreateOrthoFromCube copies its solid to clip
        /// the generated view.
        /// </summary>
        private PlantOrthoCube m_plantOrthoCube = null;

        public Project OrthoProjectPart
        {
            get { return orthoProjectpart; }
        }
        
        public Project PipingProjectPart
        {
            get { return pipingProjectPart; }
        }
        
        public PlantOrthoCube OrthoCube
        {
            get { return m_plantOrthoCube; }
        }

        /// <summary>
        /// Path of the 3D model that the command was started from. IsValid3dDrawing fills it during
        /// initialization, and CreateView uses it as the only model when the 2D workflow is off.
        /// </summary>
        public string Model3DName
        {
            get { return strCurrent3DDwgName; }
        }
        
        /// <summary>
        /// Path of the temporary selection drawing, set by GenerateOrthoTemplateFile.
        /// CloseOrthoViewDoc finds the document to discard by comparing names with this value,
        /// ignoring case.
        /// </summary>
        public string TempFileName
        {
            get { return m_tempFileName; }
        }

        /// <summary>
        /// Base name for temporary selection drawings. GenerateOrthoTemplateFile appends a space
        /// and a counter and then ".dwg", giving for example "Orthographic View Selection 1.dwg" in
        /// the project's drawing directory.
        /// </summary>
        public const string ORTHOVIEWDWGNAME = "Orthographic View Selection";

        /// <summary>
        /// Path of the ortho sheet drawing. Commands invoked from the project manager overwrite it
        /// with Commands.Settings.dwgSheetName before the sheet def lookup. CreateOrthoFromCube
        /// reactivates the document whose name matches it.
        /// </summary>
        public string CurrentOrthoDwgName
        {
            get { return strCurrentDwgName; }
        }
        
        /// <summary>
        /// Model paths used for the current view. The reference model dialog, the launching 3D
        /// model, or an edited view's resolved models fill it.
        /// </summary>
        public StringCollection SelectedModels
        {
            get
            {
                return m_selectedModels;
            }
        }

        /// <summary>
        /// Width of the current layout's paper, filled by GetCurrentLayoutSize in run and
        /// EditOrthoView before the view commands run.
        /// </summary>
        public double PaperWidth
        {
            get
            {
                return m_paperWidth;
            }
        }

        /// <summary>
        /// Height of the current layout's paper, filled together with PaperWidth.
        /// </summary>
        public double PaperHeight
        {
            get
            {
                return m_paperHeight;
            }
        }

        /// <summary>
        /// True when the command starts inside an ortho drawing, so CreateView asks the user to
        /// pick reference models. SelectOrthoDwg sets it false after it switches from a 3D model,
        /// so that model alone is used.
        /// </summary>
        private bool m_2DWorkflow = true;

        public bool Is2DWorkflow
        {
            get { return m_2DWorkflow; }
            set { m_2DWorkflow = value; }
        }

        public bool IsEditingView
        {
            get { return m_IsEditingView; }
            set { m_IsEditingView = value; }
        }
        /// <summary>
        /// Reads the PlantOrthoKeepViewSize system variable: 0 gives false, any other value gives
        /// true. If reading or converting the variable throws, the result is false as well.
        /// </summary>
        public bool KeepViewSize
        {
            get
            {
                try
                {
                    object val = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PlantOrthoKeepViewSize");
                    if (Convert.ToInt16(val) == 0)
                    {
                        return false;
                    }
                    else
                        return true;
                }
                catch
                {
                    return false;
                }
            }

        }

        /// <summary>
        /// Names of plant display variables that TurnOffSysVars found nonzero and set to 0.
        /// ResetSysVars writes 1 to each name listed here and then clears the list.
        /// </summary>
        private StringCollection m_sysVars = null;
        /// <summary>
        /// Value of settings.DisplayInsulation saved by TurnOffSysVars. ResetSysVars writes it back
        /// if the setting has since changed.
        /// </summary>
        private bool m_insulationDisplay = false;
        /// <summary>
        /// True when TurnOffSysVars switched markers off, so that ResetSysVars turns them back on
        /// once and then clears this flag.
        /// </summary>
        private bool m_markerDisplay = false;
        /// <summary>
        /// True when TurnOffSysVars switched placeholders off, so that ResetSysVars turns them back
        /// on once and then clears this flag.
        /// </summary>
        private bool m_placeHolderDisplay = false;

        public IDwgViewDef CurrentEditingViewDef
        {
            get { return m_currentEditingViewDef; }
        }

        /// <summary>
        /// Ortho sheet path behind CurrentOrthoDwgName. It is set by initialization, by
        /// SelectOrthoDwg, and by the project-manager paths.
        /// </summary>
        private string strCurrentDwgName = string.Empty;
        private string strCurrent3DDwgName = string.Empty;
        /// <summary>
        /// Empty until GenerateOrthoTemplateFile runs. While it is empty, CloseOrthoViewDoc returns
        /// without doing anything.
        /// </summary>
        private string m_tempFileName = string.Empty;
        //
        // drag and drop globals
        private Point3d m_lowerLeftPt = Point3d.Origin;
        /// <summary>
        /// Upper corner of the model extents in the temporary drawing, stored by CreateView
        /// together with m_lowerLeftPt.
        /// </summary>
        private Point3d m_upperRightPt = Point3d.Origin;
        /// <summary>
        /// Cube extents captured by PrepareViewInCubeDwg while the cube drawing is still active.
        /// CreateOrthoFromCube passes them to CreateOrthos after that drawing is closed.
        /// </summary>
        private Point3d m_lowerLeftCubePt = Point3d.Origin;
        private Point3d m_upperRightCubePt = Point3d.Origin;
        /// <summary>
        /// View name chosen in PrepareViewInCubeDwg: a newly generated name when creating, or the
        /// edited view's name when editing.
        /// </summary>
        private string m_strViewName = null;
        /// <summary>
        /// Numeric scale parsed from the ribbon scale name. If the parse gives NaN, the viewport
        /// fields below stay at zero and the view type stays Unknown.
        /// </summary>
        private double m_dScale = 0.0;
        /// <summary>
        /// Viewport width, height and depth for the chosen scale, taken from
        /// GetViewportDataForRibbon in PrepareViewInCubeDwg.
        /// </summary>
        private double m_dViewportWidth = 0.0;
        private double m_dViewportHeight = 0.0;
        private double m_dViewportDepth = 0.0;
        /// <summary>
        /// View type, type name, view direction and up vector from the ribbon data. They are reset
        /// to Unknown, empty and Z before each read.
        /// </summary>
        private Commands.ViewType m_viewType;
        private string m_strViewType;
        private Vector3d m_viewDir;
        private Vector3d m_upVector;
        /// <summary>
        /// Frozen layer names passed to view generation. Null means the models' own layer states
        /// are used. Otherwise the list is read from the cube drawing on create, or from the saved
        /// view on edit, adjacent and update.
        /// </summary>
        private StringCollection m_FrozenDwgLayers = null;
        /// <summary>
        /// Off layer names, filled and cleared together with m_FrozenDwgLayers.
        /// </summary>
        private StringCollection m_OffDwgLayers = null;
        /// <summary>
        /// Xref drawings to keep unloaded in the generated view. Null means the models' own xref
        /// states are used. Otherwise it is filled from the cube drawing's xref graph or from the
        /// saved view.
        /// </summary>
        private List<PnPProjectFile> m_UnloadedXrefs = null;

        /// <summary>
        /// Set while CloseOrthoViewDoc runs, so that a nested call made during the close returns at
        /// once instead of closing the document again.
        /// </summary>
        private bool m_bClosing = false;
        /// <summary>
        /// Outcome of initialization. run, CreateAdjacentView, ZoomDwgView, ValidateDwgView,
        /// EditOrthoView, updateOrthoView and DeleteView return at once when it is false.
        /// SelectOrthoDwg also clears it when the user cancels.
        /// </summary>
        private bool m_bSuccess = true;

        private StringCollection m_selectedModels = null;
        private double m_paperWidth = 0.0;
        private double m_paperHeight = 0.0;

        /// <summary>
        /// Starts as Create. The adjacent, edit and update paths overwrite it, and GenerateOrthos
        /// picks its usage waypoint name from it; values other than Adjacent and Edit log as
        /// "Create".
        /// </summary>
        public UIUtils.EditType commandType = UIUtils.EditType.Create;

        /// <summary>
        /// When isUI is false, the ortho drawing is chosen through command-line keywords instead of
        /// the dialog. When bWritableDwg is false, the read-only check on the ortho drawing is
        /// skipped.
        /// </summary>
        public PlantOrthoView(bool isUI = true, bool bWritableDwg = true)
        {
            InitializeProjectData(isUI, bWritableDwg);
        }

        /// <summary>
        /// Decides whether the command can run in the active document, and sets the fields the
        /// commands share. Any exception ends with m_bSuccess false.
        /// </summary>
        private void InitializeProjectData(bool isUI = true, bool bWritableDwg = true)
        {
            try
            {
                // With no active document there is nothing to work on, so initialization fails
                // without a message.
                Document currentDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (currentDoc == null)
                {
                    m_bSuccess = false;
                    return;
                }

                // No open plant project. CommandNotAvailableMsg writes nothing here, because
                // m_orthoDocEditor has not been captured yet.
                if (null == plantProject)
                {
                    CommandNotAvailableMsg();
                    m_bSuccess = false;
                    return;
                }


                // ProjectParts is indexed by part name. Either lookup can be null, and both cases
                // are handled below.
                pipingProjectPart = plantProject.ProjectParts["Piping"];
                orthoProjectpart = plantProject.ProjectParts["Ortho"];


                // When the Ortho part is present, checks whether the active document is an ortho
                // drawing of this project. If it is, its path is written to strCurrentDwgName.
                bool isValidOrthoDrawing = (null == orthoProjectpart) ? false : OrthoDocUtils.IsValidOrthoDrawing(currentDoc.Name, orthoProjectpart, ref strCurrentDwgName);
                bool isValid3DDrawing = false;
                if (!isValidOrthoDrawing)
                {
                    // Otherwise checks whether the active document is a 3D model. If it is, its
                    // path is written to strCurrent3DDwgName.
                    isValid3DDrawing = OrthoDocUtils.IsValid3dDrawing(currentDoc.Name, orthoProjectpart, ref strCurrent3DDwgName);
                    if (isValid3DDrawing)
                    {
                        // A 3D model only counts when the running command is PLANTORTHOCREATE or
                        // -PLANTORTHOCREATE (case is ignored) and the model's save state
                        // validates. Otherwise it is treated as neither drawing type.
                        if ((string.Compare(currentDoc.CommandInProgress, "PLANTORTHOCREATE", StringComparison.OrdinalIgnoreCase) != 0
                            && string.Compare(currentDoc.CommandInProgress, "-PLANTORTHOCREATE", StringComparison.OrdinalIgnoreCase) != 0)
                            || !UIUtils.ValidateRefModelSaveState(currentDoc.Name))
                        {
                            isValid3DDrawing = false;
                        }
                    }
                }

                // Rejection message: with PLANTORTHOCREATE in progress the user is told the wrong
                // drawing is open; other commands, including the dash form, get the not-available
                // message.
                if ((null == pipingProjectPart) || (!isValidOrthoDrawing && !isValid3DDrawing))
                {
                    if (string.Compare(currentDoc.CommandInProgress, "PLANTORTHOCREATE", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (currentDoc.Editor != null)
                        {
                            currentDoc.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_WrongDwgSelection);
                        }
                    }
                    else
                    {
                        if (currentDoc.Editor != null)
                        {
                            currentDoc.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_CmdNotAvailableMsg);
                        }
                    }

                    m_bSuccess = false;
                    return;
                }

                
                
                // Starting from a 3D model: SelectOrthoDwg is shown again while it returns false.
                // It returns false when the chosen drawing cannot be found or a new drawing was
                // not created; it returns true after a switch or a cancel.
                if (isValid3DDrawing)
                {
                    try
                    {

                        bool done = false;
                        while (!done)
                        {
                            done = SelectOrthoDwg(ref currentDoc, isUI);
                        }

                        // Cancel in SelectOrthoDwg clears m_bSuccess, and that ends initialization
                        // here.
                        if (!m_bSuccess)
                            return;
                    }
                    catch (System.Exception)
                    {
                    }

                }

                // Second lookup of the Ortho part. If it is still null, the command stops with the
                // not-available message below.
                if (null == orthoProjectpart)
                {
                    orthoProjectpart = plantProject.ProjectParts["Ortho"];
                }
                

                if (null == orthoProjectpart)
                {
                    if (currentDoc.Editor != null)
                    {
                        currentDoc.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_CmdNotAvailableMsg);
                    }

                    m_bSuccess = false;
                    return;
                }



                // Taken from the active document, which SelectOrthoDwg may have replaced with the
                // ortho drawing it opened or created.
                m_orthoDocEditor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                if (null == m_orthoDocEditor)
                {
                    m_bSuccess = false;
                    return;
                }

                // Write access is checked on strCurrentDwgName. For the document service named
                // "Default" (case ignored), a read-only drawing is reported as locked by another
                // user; for other services it is reported as read-only.
                if (bWritableDwg)
                {
                    // Can only make edits to orthos on projects we own.
                    Document readonlyDoc = null;
                    if (Autodesk.ProcessPower.ProjectManager.PnPProjectUtils.IsDrawingReadOnly(strCurrentDwgName, out readonlyDoc))
                    {
                        if (currentDoc.Editor != null)
                        {
                            if (string.Compare(plantProject.DocumentService.Name, "Default", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                currentDoc.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_DwgLockedbyOtherUser);
                            }
                            else
                            {
                                currentDoc.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_ReadOnly_DWG);
                            }
                        }

                        m_bSuccess = false;
                        return;
                    }                    
                }

                // Sheet definitions and the sheet database are both needed, and views can only be
                // placed from paper space. If any of these is missing, the command is not
                // available.
                this.dwgSheetDefs = UIUtils.OrthoDwgSheetDefs;

                if (dwgSheetDefs != null)
                {
                    this.projectDatabase = dwgSheetDefs.ProjectDatabase;
                }

                // The database is kept even if the paper-space check fails, but m_bSuccess then
                // stops the command wrappers.
                this.m_dwgDatabase = currentDoc.Database;
                //
                // check to see if we are in paper space
                //
                if (((null == dwgSheetDefs) || (null == this.m_dwgDatabase)) || !UIUtils.IsPaperSpace(this.m_dwgDatabase))
                {
                    CommandNotAvailableMsg();
                    m_bSuccess = false;
                }
            }
            catch
            {
                m_bSuccess = false;
            }
        }

        /// <summary>
        /// Entry point for creating a view. Views are placed on the sheet layout, so paper space is
        /// forced, and model space is restored in finally if a viewport was active on entry.
        /// Exceptions from CreateView are swallowed here.
        /// </summary>
        public void run()
        {
            if (!m_bSuccess)
                return;

            bool bMspace = UIUtils.IsMSpaceActive();
            try
            {
                CommonUIUtils.acedPspace();

                // The paper size is captured before CreateView, so that the layout dimensions are
                // available to the view placement code.
                UIUtils.GetCurrentLayoutSize(out m_paperWidth, out m_paperHeight);

                CreateView();
            }
            catch
            {
            }
            finally
            {
                if (bMspace)
                {
                    CommonUIUtils.acedMspace();
                }
            }
        }

        /// <summary>
        /// Forwards the event to the static handler when one is registered; with no handler it does
        /// nothing.
        /// </summary>
        void NotifyProjectManger(NotifyPMEventArgs args)
        {
            if (UIUtils.s_NotifyPMHandler != null)
            {
                UIUtils.s_NotifyPMHandler(this, args);
            }
        }

        /// <summary>
        /// Picks the ortho drawing to work in after a command started in a 3D model, and opens or
        /// creates it. Returning true ends the caller's retry loop; false makes it ask again.
        /// </summary>
        bool SelectOrthoDwg(ref Document currentDoc, bool isUI = true)
        {
            frmSelectOrthoDwg currentDlg = new frmSelectOrthoDwg(orthoProjectpart);
            System.Windows.Forms.DialogResult dlgResult = System.Windows.Forms.DialogResult.None;
            // Interactive mode uses the selection dialog. Otherwise the same choice is made
            // through command-line keywords built below.
            if (isUI)
            {
                dlgResult = AcadApp.ShowModalDialog(currentDlg);
            }
            else
            {
                Editor edit = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                PnPProjectItem dwg3d;

                // Keyword "0" means create a new drawing; its display text is "0...CreateNew" once
                // the space is stripped.
                string strCommandDesc = "Create New";
                PromptKeywordOptions keywordOptSel = new PromptKeywordOptions("\nSelect Orthographic Drawings");
                keywordOptSel.Keywords.Add(0.ToString(), string.Format("0...{0}", strCommandDesc.Replace(" ", "").Replace("_", "")));

                // Keywords "1" to "N" stand for the ortho project items in order, with spaces and
                // underscores removed from the display text. For example, a first item named "Area
                // 1_A" shows as "1...Area1A".
                for (int nCnt = 0; nCnt < orthoProjectpart.ProjectItems.Count; nCnt++)
                {
                    dwg3d = orthoProjectpart.ProjectItems[nCnt];
                    string strEntry = string.Format("{0}...{1}", (nCnt + 1).ToString(), dwg3d.Name.ToString().Replace(" ", "").Replace("_", ""));
                    keywordOptSel.Keywords.Add((nCnt + 1).ToString(), strEntry);
                }


                PromptResult resultKwd = edit.GetKeywords(keywordOptSel);
                if (resultKwd.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                {
                    // Matches the returned global name to a keyword index. Index 0 creates a new
                    // drawing, and index n selects project item n-1. If nothing matches, the
                    // result stays None, so the method returns true and changes nothing.
                    for (int nCount = 0; nCount < keywordOptSel.Keywords.Count; nCount++)
                    {
                        if (resultKwd.StringResult == keywordOptSel.Keywords[nCount].GlobalName)
                        {
                            if (nCount > 0)
                            {
                                PnPProjectDrawing selFile = orthoProjectpart.ProjectItems[nCount - 1] as PnPProjectDrawing;
                                currentDlg.SelectedDwg_Set(selFile.ResolvedFilePath);
                            }
                            else
                            {                                
                                currentDlg.CreateNewDwg_Set();
                            }
                            dlgResult = System.Windows.Forms.DialogResult.OK;
                            break;
                        }
                    }
                }
                else
                {
                    // Any non-OK prompt status, including Esc, is treated as a dialog cancel.
                    dlgResult = System.Windows.Forms.DialogResult.Cancel;
                }
            }

            if (System.Windows.Forms.DialogResult.OK == dlgResult)
            {
                // Existing drawing: the GUID chosen in the dialog is looked up in the Ortho part.
                if (!currentDlg.IsNewDwg)
                {
                    PnPProjectFile orthoDrawingFile = orthoProjectpart.FindProjectItem(currentDlg.SelectedDwgGuid) as PnPProjectFile;
                    if (orthoDrawingFile == null)
                    {
                        // Weird reference, This ortho drawing should always be part of the project'
                        this.m_bSuccess = false;
                        return false;
                    }
                    Document openedDoc = null;

                    string dir = orthoProjectpart.GetLocalResolvedFilePath(orthoDrawingFile);
                    // A copy that is already open read-only is closed and its changes discarded,
                    // so that the drawing can be checked out, downloaded and reopened below.
                    if (UIUtils.IsDocOpen(dir, out openedDoc))
                    {
                        if (openedDoc.IsReadOnly)
                        {
                            // Instance is potentially opened after it had a save-conflict with another PC and resolution was to take remote

                            openedDoc.CloseAndDiscard();
                            openedDoc = null;
                        }
                    }

                    // When the drawing is not open and is under document control with a signed-in
                    // user, it is checked out if not already checked out by this user. Its head
                    // revision is downloaded if no local file exists. Failures in either step are
                    // ignored, and the open is still attempted.
                    if (openedDoc == null)
                    {
                        DocumentServer docSvr = plantProject.DocumentService;
                        if (docSvr != null && docSvr.SignedIn && docSvr.IsUnderDocumentControl(orthoDrawingFile))
                        {
                            if (!docSvr.CheckedOutByMe(orthoDrawingFile))
                            {
                                try
                                {
                                    PnPSyncConflicts checkOutConflict = new PnPSyncConflicts();

                                    docSvr.CheckOut(orthoDrawingFile, "", true, null, out checkOutConflict);
                                }
                                catch { }
                            }

                            if (!File.Exists(dir))
                            {
                                // Empty drawing- download head revision
                                try
                                {
                                    StringCollection orthoDrawingIds = new StringCollection();
                                    orthoDrawingIds.Add(currentDlg.SelectedDwgGuid);

                                    PnPSyncConflicts downloadConflict = new PnPSyncConflicts();
                                    docSvr.DownloadHeadRevision(orthoProjectpart, orthoDrawingIds, true, null, ref downloadConflict);
                                }
                                catch { }
                            }
                        }
                    }


                    // The drawing is opened read-only when the lock check says so. currentDoc is
                    // passed by ref, so the caller continues with the opened document.
                    bool isReadOnlyMode = PnPProjectUtils.IsDrawingReadOnly(dir, out openedDoc);

                    UIUtils.OpenDocument(dir, out openedDoc, isReadOnlyMode);
                    currentDoc = openedDoc;
                    strCurrentDwgName = dir;

                }
                else
                {
                    // New drawing: in interactive mode the project manager handler is asked to
                    // create it in the folder chosen in the dialog, and args.isSuccess is read
                    // after the handler returns.
                    NotifyPMEventArgs args = new NotifyPMEventArgs(currentDlg.SelectedFolderName, currentDlg.SelectedFolderGuid, NotifyReason.DwgCreation);
                    if (isUI)
                    {
                        NotifyProjectManger(args);
                    }
                    else
                    {
                        args.isSuccess = false;
                        // Non-interactive mode runs the new project drawing routine for the Ortho
                        // part itself. If the active drawing yields a sheet def, that sheet def is
                        // stamped as version 1.
                        if (Autodesk.ProcessPower.ProjectManager.PnPProjectUtils.cchNewProjectDwgRun("Ortho", false))
                        {
                            OrthoProject orthoProject = orthoProjectpart as OrthoProject;
                            if (orthoProject != null)
                            {
                                IDwgSheetDef currentDwgSheetDef = null;
                                if (UIUtils.GetDwgSheetFromOrthoDwg(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database, out currentDwgSheetDef))
                                {
                                    orthoProject.SetOrthoDwgVersion(currentDwgSheetDef, 1);
                                }

                            }
                            args.isSuccess = true;
                        }
                    }


                    // The newly active document becomes the working ortho drawing. On failure the
                    // method returns false, so the caller shows the choice again.
                    if (args.isSuccess)
                    {
                        currentDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                        strCurrentDwgName = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Name;
                    }
                    else
                    {
                        return false;
                    }
                }


                // An ortho drawing is now current, so the 2D workflow is turned off and CreateView
                // will use the launching 3D model instead of asking for reference models.
                m_2DWorkflow = false;
            }
            else if (System.Windows.Forms.DialogResult.Cancel == dlgResult)
            {
                // Cancel clears m_bSuccess, and the method still returns true so that the retry
                // loop ends.
                m_bSuccess = false;
            }

            return true;
        }


        /// <summary>
        /// Starts view creation. It checks the sheet, settles the model list, reads the default
        /// model offset and rotation, and builds a temporary selection drawing with a cube around
        /// the models. It then posts PlantOrthoEditorStarted so the cube can be edited; the view
        /// itself is produced later by CreateOrthoFromCube.
        /// </summary>
        public void CreateView()
        {
            Document currentDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            IDwgSheetDef currentDwgSheetDef;
            // Stops when the sheet def cannot be found or its version check against the Ortho part
            // fails.
            if (!UIUtils.GetDwgSheetFromOrthoView(this, out currentDwgSheetDef) || !UIUtils.ValidateOrthoDwgSheetVersion(orthoProjectpart, currentDwgSheetDef))
            {
                return;
            }
            Editor docEditor = currentDoc.Editor;
            ObjectId[] objIds = null;
            // A null id array clears the implied selection, so objects preselected on the sheet do
            // not carry into the later prompts.
            docEditor.SetImpliedSelection(objIds);

            // The previous selection is kept so that cancelling the dialog restores it.
            // m_selectedModels is rebuilt in every case.
            StringCollection previouslySelected = (null != this.m_selectedModels) ? this.m_selectedModels : new StringCollection();
            this.m_selectedModels = new StringCollection();

            // select the 3d models
            if (this.m_2DWorkflow)
            {
                try
                {
                    // 2D workflow: the user picks reference models from the Piping part, with the
                    // previous picks preselected.
                    frmSelectRefModels currentDlg = new frmSelectRefModels(pipingProjectPart, previouslySelected);
                    if (null == currentDlg)
                    {
                        return;
                    }

                    System.Windows.Forms.DialogResult dlgResult = AcadApp.ShowModalDialog(currentDlg);

                    if (System.Windows.Forms.DialogResult.OK == dlgResult)
                    {
                        this.m_selectedModels = currentDlg.SelectedModels;
                        UIUtils.SetOrthoEditing((short)0);
                    }
                    else if (System.Windows.Forms.DialogResult.Cancel == dlgResult)
                    {
                        // On cancel the previous models are copied back before returning, so a
                        // later CreateView still preselects them.
                        if (previouslySelected.Count > 0)
                        {
                            for (int n = 0; n < previouslySelected.Count; n++)
                            {
                                this.m_selectedModels.Add(previouslySelected[n]);
                            }
                        }

                        return;
                    }
                }
                catch
                {
                }
            }
            else
            {
                // 3D workflow: the launching model is the one and only model.
                this.m_selectedModels.Add(this.strCurrent3DDwgName);
            }

            // The dialog may have moved the focus to another document, so the starting document is
            // made active again.
            if (!currentDoc.IsActive)
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument = currentDoc;

            if (this.m_selectedModels.Count == 0)
            {
                return;
            }

            // The chosen reference drawings are fetched to the local workspace first; if that
            // fails, creation stops.
            if (!UIUtils.DownloadReferenceDwgsToLocalWorkspace(m_selectedModels))
            {
                return;
            }

            // The offset and rotation default to zero and are then replaced by the default theme
            // of the default ortho style. The theme rotation is in degrees and is stored in
            // radians, so 90 gives about 1.5708. A missing or unreadable config keeps the zeros.
            Offset = new Vector3d(0.0, 0.0, 0.0);
            Rotation = 0.0;

            if (null == orthoProjectpart)
            {
                orthoProjectpart = plantProject.ProjectParts["Ortho"];
            }

            var defFile = ((orthoProjectpart as OrthoProject).GetOrthoStyleConfigFile(OrthoProject.DefaultStyleName));
            if (File.Exists(defFile))
            {
                try
                {
                    var def = Autodesk.ProcessPower.Ortho.Util.Deserialize<OrthoConfigDefinition>(defFile);
                    var theme = def.DefaultTheme;
                    Offset = new Vector3d(theme.OffsetX, theme.OffsetY, theme.OffsetZ);
                    Rotation = theme.Rotation * Math.PI / 180;
                }
                catch
                {
                }
            }

            // The project variable SHOWHIDDENLINE sets PLANTORTHOHIDDENLINEMODE: "FALSE" in any
            // case gives 0, and any other value, including empty, gives 1.
            bool isViewCreationFailed = false;
            do
            {
                string val = string.Empty;
                orthoProjectpart.GetProjectVariable("SHOWHIDDENLINE", ref val);
                if (string.Compare(val, "FALSE", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("PLANTORTHOHIDDENLINEMODE", 0);
                }
                else
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("PLANTORTHOHIDDENLINEMODE", 1);
                }

                // Layer and xref states are cleared for each attempt; PrepareViewInCubeDwg reads
                // them again later from the cube drawing.
                m_FrozenDwgLayers = null;
                m_OffDwgLayers = null;
                m_UnloadedXrefs = null;

                // generate projects internal name
                GenerateOrthoTemplateFile();

                // A fresh temp file name is generated on each pass. If CreateTempDrawing returns
                // false without flagging isViewCreationFailed, the temp document is discarded and
                // creation stops. The loop repeats as long as isViewCreationFailed is reported.
                if (!CreateTempDrawing(this.m_selectedModels, this.m_tempFileName, Offset, Rotation, out isViewCreationFailed))
                {
                    if (!isViewCreationFailed)
                    {
                        CloseOrthoViewDoc();
                        return;
                    }
                }

            }
            while (isViewCreationFailed);

            // lock current document
            Autodesk.AutoCAD.ApplicationServices.DocumentLock docLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();

            // Any failure from here on sets bAbort, so that finally discards the temporary drawing
            // once the lock has been released.
            bool bAbort = false;
            try
            {
                // insert model into temp drawing
                Autodesk.AutoCAD.DatabaseServices.Extents3d ext = new Autodesk.AutoCAD.DatabaseServices.Extents3d();
                // The extents of the temp file's contents size the cube; an exception is thrown
                // when they are not available, which leads to the abort path.
                if (!UIUtils.GetExtents(m_tempFileName, out ext))
                {
                    throw new System.Exception();
                }

                // initialize cube and set the view
                m_plantOrthoCube = new PlantOrthoCube();
                // The cube starts out around the full model extents, and those corners are
                // remembered in m_lowerLeftPt and m_upperRightPt.
                m_plantOrthoCube.InitializeCube(ext);
                m_lowerLeftPt = ext.MinPoint;
                m_upperRightPt = ext.MaxPoint;

                // Opens the temp drawing on a diagonal view along (-1,-1,1) with Z as up, zoomed
                // to the model extents.
                SetView(ext, new Vector3d(-1, -1, 1), new Vector3d(0, 0, 1));

                // Set the ortho view type use 'Top' view if not specified
                if (string.IsNullOrEmpty(settings.OrthoView))
                    settings.OrthoView = UIUtils.s_TopView;

                // Top is the default view type. The cube face for the chosen type is colored so
                // that the user can see which side the view will be projected from.
                this.m_plantOrthoCube.SetOrthoViewFaceColor(UIUtils.GetViewTypeFromName(settings.OrthoView));

                // Passing false turns undo recording back on in the temp drawing.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.DisableUndoRecording(false);

                // post a command to this document. the posted command will execute
                // after all the current commands are completed in the document

                CommonUIUtils.acedPostCommandPrompt();
                // The posted command runs after the commands now in progress complete, starting
                // the cube editing session. The "_." prefix asks for the global, built-in command
                // name.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_.PlantOrthoEditorStarted\n", true, false, false);
            }
            catch
            {
                bAbort = true;
            }
            finally
            {
                // The lock is released before CloseOrthoViewDoc, because that method closes and
                // discards the same document.
                docLock.Dispose();
                if (bAbort)
                {
                    this.CloseOrthoViewDoc();
                }
            }
        }

        /// <summary>
        /// Lets the user change the reference models of the temporary drawing and applies only the
        /// differences. Models no longer selected are detached, and newly selected ones are
        /// attached at the origin with the given rotation. Names are compared ignoring case; for
        /// example, previous {A.dwg, B.dwg} and new {b.dwg, C.dwg} detaches A.dwg and attaches
        /// C.dwg.
        /// </summary>
        public void AddRefModels(Vector3d offset, double rotation)
        {
            StringCollection previouslySelected = (null != this.m_selectedModels) ? this.m_selectedModels : new StringCollection();

            try
            {
                // select the models
                frmSelectRefModels currentDlg = new frmSelectRefModels(pipingProjectPart, previouslySelected);
                if (null == currentDlg)
                {
                    return;
                }
                // Any result other than OK, or an exception while showing the dialog, leaves
                // m_selectedModels and the drawing unchanged.
                System.Windows.Forms.DialogResult dlgResult = AcadApp.ShowModalDialog(currentDlg);

                if (System.Windows.Forms.DialogResult.OK == dlgResult)
                {
                    this.m_selectedModels = currentDlg.SelectedModels;
                }
                else
                {
                    return;
                }
            }
            catch
            {
                return;
            }

            StringCollection modelToInsert = new StringCollection();
            StringCollection modelToRemove = new StringCollection();

            // make list of models to remove
            foreach (string prevModel in previouslySelected)
            {
                bool bFound = false;
                foreach (string newModel in m_selectedModels)
                {
                    if (String.Compare(prevModel, newModel, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        bFound = true;
                        break;
                    }
                }
                if (!bFound)
                {
                    modelToRemove.Add(prevModel);
                }
            }

            // make list of models to insert
            foreach (string newModel in m_selectedModels)
            {
                bool found = false;
                foreach (string prevModel in previouslySelected)
                {
                    if (String.Compare(newModel, prevModel, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    modelToInsert.Add(newModel);
                }
            }

            // If nothing was added or removed, the drawing is not touched.
            if (modelToInsert.Count == 0 && modelToRemove.Count == 0)
            {
                return;
            }

            // The whole new selection is downloaded, not just the added models. If this fails, the
            // selection already stored in m_selectedModels is kept.
            if (!UIUtils.DownloadReferenceDwgsToLocalWorkspace(m_selectedModels))
            {
                return;
            }

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.ApplicationServices.DocumentLock docLock = null;
            try
            {
                docLock = doc.LockDocument();
                using (Autodesk.AutoCAD.DatabaseServices.Database database = doc.Database)
                {
                    List<ObjectId> refModelObjIdList = new List<ObjectId>();
                    using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = database.TransactionManager.StartTransaction())
                    {
                        Autodesk.AutoCAD.DatabaseServices.LayerTable lt = (Autodesk.AutoCAD.DatabaseServices.LayerTable)trans.GetObject(database.LayerTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                        // New references are put on TempOrthoLayer when that layer exists in the
                        // drawing.
                        ObjectId layerId = lt["TempOrthoLayer"];

                        // remove unused Xrefs
                        foreach (string refModelPath in modelToRemove)
                        {
                            try
                            {
                                // For each removed model, the first block whose xref path matches
                                // is detached. Errors for one model are ignored, so the loop
                                // continues with the next.
                                BlockTable bt = (BlockTable)trans.GetObject(database.BlockTableId, OpenMode.ForRead);
                                foreach (ObjectId objId in bt)
                                {
                                    BlockTableRecord blockTableRecord = (BlockTableRecord)trans.GetObject(objId, OpenMode.ForRead);
                                    // Relative xref paths are resolved against the temp drawing's
                                    // folder. For example, with the temp file in D:\Proj\Ortho,
                                    // the path "..\Piping\A.dwg" becomes D:\Proj\Piping\A.dwg. A
                                    // match on either the stored path or the resolved path counts.
                                    string path = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(this.m_tempFileName), blockTableRecord.PathName));
                                    if (string.Compare(refModelPath, blockTableRecord.PathName, StringComparison.OrdinalIgnoreCase) == 0
                                        || string.Compare(refModelPath, path, StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        database.DetachXref(blockTableRecord.ObjectId);
                                        break;
                                    }
                                }
                            }
                            catch { }
                        }

                        // insert new Xrefs
                        foreach (string dwgFile in modelToInsert)
                        {
                            // Models whose file does not exist are skipped without a message.
                            if (System.IO.File.Exists(dwgFile))
                            {
                                string fileName = System.IO.Path.GetFileName(dwgFile);
                                // The xref block is named after the file name, for example
                                // "A.dwg".
                                ObjectId refId = database.AttachXref(dwgFile, fileName);
                                try
                                {
                                    Autodesk.AutoCAD.DatabaseServices.BlockTableRecord refTableRecord = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)trans.GetObject(refId, OpenMode.ForWrite);
                                    refTableRecord.Origin = Point3d.Origin;  // Change reference model origin to changed world outside of the insert
                                    refTableRecord.Dispose();
                                }
                                catch { }

                                // Each new reference is placed at the origin in model space,
                                // rotated by the angle in radians that the caller passes in, and
                                // its id is collected for the AEC xdata step.
                                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)trans.GetObject(database.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)trans.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                                using (Autodesk.AutoCAD.DatabaseServices.BlockReference blkRef = new Autodesk.AutoCAD.DatabaseServices.BlockReference(Point3d.Origin, refId))
                                {
                                    blkRef.Rotation = rotation;
                                    ObjectId objId = btr.AppendEntity(blkRef);
                                    refModelObjIdList.Add(objId);
                                    trans.AddNewlyCreatedDBObject(blkRef, true);

                                    if (!layerId.IsNull)
                                    {
                                        blkRef.LayerId = layerId;
                                    }
                                }
                            }
                        }
                        // Committed before AddAecXdata, which is given the new block reference
                        // ids.
                        trans.Commit();
                    }

                    // add aec xdata
                    UIUtils.AddAecXdata(database, refModelObjIdList);
                }
            }
            catch
            {
                // On any failure, the previous model list is restored in m_selectedModels.
                this.m_selectedModels = previouslySelected;
            }
            finally
            {
                if (docLock != null)
                {
                    docLock.Dispose();
                }
            }
        }

        /// <summary>
        /// Chooses the temporary selection drawing path. It tries "Orthographic View Selection
        /// n.dwg" in the project drawing directory for n = 1, 2 and so on, and keeps the first name
        /// that does not exist or can be deleted. An existing file is first closed if it is open,
        /// then made writable, then deleted. For example, if file 1 is locked and file 2 does not
        /// exist, m_tempFileName ends as "... 2.dwg".
        /// </summary>
        public void GenerateOrthoTemplateFile()
        {
            string projectDir = orthoProjectpart.ProjectDwgDirectory;
            string strVwName = string.Empty;
            strVwName = Path.Combine(projectDir, ORTHOVIEWDWGNAME);

            for (uint nCnt = 1; nCnt < UInt32.MaxValue; nCnt++)
            {
                bool bRet = false;
                try
                {
                    // m_tempFileName is set before the close, because CloseOrthoViewDoc finds the
                    // document to discard through TempFileName.
                    string strVwName2 = string.Format("{0} {1}", strVwName, nCnt);
                    m_tempFileName = strVwName2 + ".dwg";
                    if (File.Exists(m_tempFileName))
                    {
                        Document activeDoc = null;
                        // An open copy of this candidate is activated and then discarded by
                        // CloseOrthoViewDoc, which also resets the ortho sys vars.
                        if (UIUtils.IsDocOpen(m_tempFileName, out activeDoc))
                        {
                            if (null != activeDoc)
                            {
                                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument = activeDoc;
                                CloseOrthoViewDoc();
                            }
                        }
                        // check if file is readonly
                        if ((File.GetAttributes(m_tempFileName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            // The read-only attribute is cleared first so that File.Delete can
                            // remove the file.
                            File.SetAttributes(m_tempFileName, File.GetAttributes(m_tempFileName) & ~FileAttributes.ReadOnly);
                        }
                        File.Delete(m_tempFileName);
                        bRet = false;
                    }
                }
                catch (SystemException)
                {
                    // Any SystemException, such as a file still in use, moves on to the next
                    // counter.
                    bRet = true;
                }

                if (!bRet)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Discards the temporary selection drawing whose name matches TempFileName, then resets
        /// ortho editing and the plant display variables. If no open document matches, it returns
        /// before that reset.
        /// </summary>
        public void CloseOrthoViewDoc()
        {
            if (m_bClosing)
            {
                return;
            }

            // With no temp name there is no document to close.
            if (String.IsNullOrEmpty(TempFileName))
            {
                return;
            }

            try
            {
                // The guard is set before any work and cleared in finally, so a failed close still
                // releases it.
                m_bClosing = true;

                // The active document is checked first and its pickfirst selection is cleared.
                // Otherwise the open documents are searched by name, ignoring case.
                Document activeDoc = null;
                // check if the current is active 
                if ((null != Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument)
                    && (String.Compare(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Name, TempFileName, StringComparison.OrdinalIgnoreCase) == 0))
                {
                    ObjectId[] objIds = null;
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.SetImpliedSelection(objIds);
                    activeDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                }
                else
                {
                    activeDoc = null;
                    foreach (Autodesk.AutoCAD.ApplicationServices.Document doc in Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager)
                    {
                        if (string.Compare(doc.Name, TempFileName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            activeDoc = doc;
                            break;
                        }
                    }
                }

                if (activeDoc == null)
                {
                    return;
                }

                try
                {
                    //
                    // check to see if a command is running
                    //
                    if (DocumentLockMode.Write == activeDoc.LockMode())
                    {
                        // A write lock means a command is still running in the temp drawing, so a
                        // cancel is posted before the close.
                        CommonUIUtils.acedPostCommand("CANCELCMD");
                    }
                    // The temp drawing is closed without saving; errors here are ignored and the
                    // reset below still runs.
                    activeDoc.CloseAndDiscard();
                }
                catch { }

                UIUtils.SetOrthoEditing((short)0);
                ResetSysVars();
            }
            finally
            {
                m_bClosing = false;
            }
        }

        /// <summary>
        /// Records which xref layers and layer "0" are frozen or off in the active drawing, which
        /// is expected to be the cube drawing, so the generated view can copy those states.
        /// </summary>
        protected void ReadLayersInCubeDwg()
        {
            try
            {
                // check to see if we are using the support document's layers
                object val = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PlantOrthoUseModelLayerStates");
                // When PlantOrthoUseModelLayerStates is nonzero, both lists stay null and the
                // models' own layer states are used. If the variable cannot be read, the layers
                // are read anyway.
                if (Convert.ToInt16(val) != 0)
                {
                    m_FrozenDwgLayers = null;
                    m_OffDwgLayers = null;
                    return;
                }
            }
            catch
            {
            }

            // From this point the lists are empty rather than null, even when reading fails below.
            m_FrozenDwgLayers = new StringCollection();
            m_OffDwgLayers = new StringCollection();
            try
            {
                Document activeDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (null == activeDoc)
                {
                    return;
                }
                using (Autodesk.AutoCAD.ApplicationServices.DocumentLock docLock = activeDoc.LockDocument())
                {
                    Autodesk.AutoCAD.DatabaseServices.Database database = activeDoc.Database;
                    using (Autodesk.AutoCAD.DatabaseServices.OpenCloseTransaction trans = database.TransactionManager.StartOpenCloseTransaction())
                    {
                        Autodesk.AutoCAD.DatabaseServices.LayerTable lt = (Autodesk.AutoCAD.DatabaseServices.LayerTable)trans.GetObject(database.LayerTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                        foreach (ObjectId layerId in lt)
                        {
                            Autodesk.AutoCAD.DatabaseServices.LayerTableRecord layerRecord = (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord)trans.GetObject(layerId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);

                            // Only layers that are dependent and resolved (xref layers) and layer
                            // "0" are recorded.
                            if ((layerRecord.IsDependent && layerRecord.IsResolved)
                                || String.Compare(layerRecord.Name, "0", StringComparison.Ordinal) == 0)   // model file's layer 0 is the dependent layer of an XRef, so we need to check its status.
                            {
                                if (layerRecord.IsFrozen)
                                {
                                    m_FrozenDwgLayers.Add(layerRecord.Name);
                                }
                                if (layerRecord.IsOff)
                                {
                                    m_OffDwgLayers.Add(layerRecord.Name);
                                }
                            }
                        }
                        // The open-close transaction only reads, and committing it ends the read
                        // cleanly.
                        trans.Commit();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Loads the frozen and off layer lists saved with a view on the sheet. They stay null when
        /// PlantOrthoUseModelLayerStates is nonzero, or when the sheet or view cannot be found.
        /// Unlike ReadLayersInCubeDwg, the lists also stay null on those lookups.
        /// </summary>
        private void LoadLayerStatesFromView(string strViewName)
        {
            m_FrozenDwgLayers = null;
            m_OffDwgLayers = null;

            try
            {
                // check to see if we are using the support document's layers
                object val = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PlantOrthoUseModelLayerStates");
                // If the variable cannot be read, the saved lists are still loaded.
                if (Convert.ToInt16(val) != 0)
                {
                    return;
                }
            }
            catch
            {
            }

            IDwgSheet currentDwgSheet = Dwg2dDbx.GetSheet(m_dwgDatabase);
            if (currentDwgSheet != null)
            {
                IDwgView currentDwgViewInSheet = currentDwgSheet.GetView(strViewName);

                if (currentDwgViewInSheet != null)
                {
                    m_FrozenDwgLayers = currentDwgViewInSheet.FrozenLayers;
                    m_OffDwgLayers = currentDwgViewInSheet.OffLayers;
                }
            }
        }

        /// <summary>
        /// Collects the xref drawings that are unloaded in the active drawing, which is expected to
        /// be the cube drawing, so the generated view keeps them unloaded. It leaves null when
        /// PlantOrthoUseModelXrefStates is nonzero or cannot be read.
        /// </summary>
        protected void ReadXrefsInCubeDwg()
        {
            m_UnloadedXrefs = null;

            try
            {
                // check to see if we are using the support document's Xrefs
                object val = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PlantOrthoUseModelXrefStates");
                if (Convert.ToInt16(val) != 0)
                {
                    return;
                }
            }
            catch
            {
                return;
            }

            // From this point the list is empty rather than null, even if the xref walk below
            // fails.
            m_UnloadedXrefs = new List<PnPProjectFile>();

            try
            {
                Document activeDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (null == activeDoc)
                {
                    return;
                }

                // The host drawing's folder is used to resolve relative xref paths below.
                string hostDwgPath = activeDoc.Name;

                using (Autodesk.AutoCAD.ApplicationServices.DocumentLock docLock = activeDoc.LockDocument())
                {
                    Autodesk.AutoCAD.DatabaseServices.Database database = activeDoc.Database;
                    using (Autodesk.AutoCAD.DatabaseServices.OpenCloseTransaction trans = database.TransactionManager.StartOpenCloseTransaction())
                    {
                        try
                        {
                            // Nested xrefs can appear more than once in the graph, so block
                            // records already seen are skipped.
                            XrefGraph graph = database.GetHostDwgXrefGraph(false);

                            HashSet<ObjectId> processedRecords = new HashSet<ObjectId>();
                            for (int objId = 0; objId < graph.NumNodes; objId++)
                            {
                                XrefGraphNode node = graph.GetXrefNode(objId);
                                ObjectId btrId = node.BlockTableRecordId;
                                if (!btrId.IsNull && !processedRecords.Contains(btrId))
                                {
                                    processedRecords.Add(btrId);

                                    BlockTableRecord xRefBlkTableRecord = trans.GetObject(btrId, OpenMode.ForRead, false) as BlockTableRecord;
                                    // Only xrefs whose status is Unloaded are recorded; loaded or
                                    // unresolved ones are left out.
                                    if (xRefBlkTableRecord.XrefStatus == XrefStatus.Unloaded)
                                    {
                                        string xRefFileName = xRefBlkTableRecord.PathName;
                                        // A relative path is made absolute against the host
                                        // drawing's folder. For example, "..\Piping\A.dwg" with
                                        // the host in C:\P\Ortho gives C:\P\Piping\A.dwg.
                                        if (!System.IO.Path.IsPathRooted(xRefFileName))
                                        {
                                            xRefFileName = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(hostDwgPath), xRefFileName));
                                        }

                                        // check if this xRef dwg belongs to the active dwg's project
                                        // P3D can't get sibling projects' downloaded drawings for us
                                        string relativePath = null;
                                        // Paths under the project folder are reduced to a
                                        // project-relative path by removing the folder and one
                                        // separator. For example, C:\P\Piping\A.dwg under C:\P
                                        // gives "Piping\A.dwg".
                                        if (xRefFileName.StartsWith(plantProject.ProjectFolderPath, StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            relativePath = xRefFileName.Substring(plantProject.ProjectFolderPath.Length + 1);
                                        }
                                        
                                        // The Piping part is searched by the relative path when
                                        // there is one, and by the absolute path otherwise. The
                                        // drawing GUID is set only when a project file is found.
                                        PnPProjectFile pcFile = pipingProjectPart.FindProjectFileByPath(relativePath == null ? xRefFileName : relativePath);
                                        PnPProjectDrawing drawing = new PnPProjectDrawing();
                                        drawing.AbsoluteFileName = xRefFileName;
                                        drawing.RelativeFileName = relativePath;
                                        if (pcFile != null)
                                        {
                                            drawing.DrawingGuid = pcFile.Guid;
                                        }

                                        m_UnloadedXrefs.Add(drawing);
                                    }

                                }
                            }
                        }
                        catch { }
                        // Exceptions in the graph walk are swallowed, and the transaction is still
                        // committed.
                        trans.Commit();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Rebuilds the unloaded xref list from the strings saved with a view. It leaves null when
        /// PlantOrthoUseModelXrefStates is nonzero or cannot be read.
        /// </summary>
        private void LoadXrefStatesFromView(string strViewName)
        {
            m_UnloadedXrefs = null;

            try
            {
                // check to see if we are using the support document's Xrefs
                object val = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PlantOrthoUseModelXrefStates");
                if (Convert.ToInt16(val) != 0)
                {
                    return;
                }
            }
            catch
            {
                return;
            }

            m_UnloadedXrefs = new List<PnPProjectFile>();

            IDwgSheet currentDwgSheet = Dwg2dDbx.GetSheet(m_dwgDatabase);
            if (currentDwgSheet != null)
            {
                IDwgView currentDwgViewInSheet = currentDwgSheet.GetView(strViewName);
                if (currentDwgViewInSheet != null)
                {
                    // Each saved entry is either a drawing GUID or a file path.
                    StringCollection unloadedXrefs = currentDwgViewInSheet.UnloadedXrefs;
                    if (unloadedXrefs != null)
                    {
                        foreach (string xref in unloadedXrefs)
                        {
                            PnPProjectDrawing drawing = new PnPProjectDrawing();
                            Guid xrefGuid;
                            // A GUID is resolved through the Piping part to its relative path and
                            // local absolute path. GUIDs that are not found are skipped.
                            if (Guid.TryParse(xref, out xrefGuid))
                            {
                                PnPProjectFile pcFile = pipingProjectPart.GetDwgFile(xref);
                                if (pcFile == null)
                                {
                                    continue;
                                }
                                drawing.DrawingGuid = xref;
                                drawing.RelativeFileName = pcFile.RelativeFileName;
                                drawing.AbsoluteFileName = pipingProjectPart.GetLocalResolvedFilePath(pcFile);
                            }
                            else
                            {
                                // A rooted path is used as-is. A relative path is kept and also
                                // combined with the project folder; for example, "Piping\A.dwg"
                                // becomes C:\P\Piping\A.dwg for the project C:\P.
                                if (Path.IsPathRooted(xref))
                                {
                                    // it's definately not subproject
                                    drawing.AbsoluteFileName = xref;
                                }
                                else
                                {
                                    // it may be in other projects in the same solution but we can't recognize it a project files
                                    drawing.RelativeFileName = xref;
                                    drawing.AbsoluteFileName = Path.Combine(plantProject.ProjectFolderPath, xref);    
                                }
                            }
                            m_UnloadedXrefs.Add(drawing);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets Offset and Rotation from the saved view. Both are reset to zero first, so a missing
        /// sheet or view leaves zero values.
        /// </summary>
        private void LoadCoordinateSystemFromView(string strViewName)
        {
            Offset = new Vector3d(0.0, 0.0, 0.0);
            Rotation = 0.0;


            IDwgSheet currentDwgSheet = Dwg2dDbx.GetSheet(m_dwgDatabase);
            if (currentDwgSheet != null)
            {
                IDwgView currentDwgViewInSheet = currentDwgSheet.GetView(strViewName);

                if (currentDwgViewInSheet != null)
                {
                    Offset = currentDwgViewInSheet.Offset;
                    Rotation = currentDwgViewInSheet.Rotation;
                }
            }
        }

        /// <summary>
        /// Runs while the cube drawing is still active, before CreateOrthoFromCube closes it. It
        /// captures the cube extents, the view name, the scale and viewport data from the ribbon
        /// settings, and the cube drawing's layer and xref states into the drag-and-drop fields.
        /// </summary>
        public void PrepareViewInCubeDwg()
        {
            UISettings uiSettings = new UISettings();

            // With no cube, both corners stay at the origin.
            m_lowerLeftCubePt = m_upperRightCubePt = Point3d.Origin;

            PlantOrthoCube cube = OrthoCube;
            if (cube != null)
            {
                Extents3d extents = cube.Extents;
                m_lowerLeftCubePt = extents.MinPoint;
                m_upperRightCubePt = extents.MaxPoint;
            }

            // A new view gets a freshly generated name. An edited view keeps its own name, so
            // GenerateOrthos finds and updates the existing definition.
            if (!IsEditingView)
            {
                string viewName = UIUtils.GenerateViewName();
                uiSettings.OrthoViewName = viewName;
            }
            else
            {
                IDwgViewDef currentEditingViewDef = this.CurrentEditingViewDef;
                if (currentEditingViewDef != null)
                {
                    uiSettings.OrthoViewName = currentEditingViewDef.ViewName;
                }
            }
            m_strViewName = uiSettings.OrthoViewName;
            // The scale is parsed from the ribbon scale name. A NaN result skips the viewport data
            // step below.
            m_dScale = UIUtils.GetScaleFromName(uiSettings.OrthoScale);

            m_dViewportWidth = m_dViewportHeight = m_dViewportDepth = 0.0;
            m_strViewType = string.Empty;
            m_viewType = Commands.ViewType.Unknown;
            m_viewDir = Vector3d.ZAxis;
            m_upVector = Vector3d.ZAxis;
            if (!double.IsNaN(m_dScale))
            {
                UIUtils.GetViewportDataForRibbon(m_dScale, out m_dViewportWidth, out m_dViewportHeight, out m_dViewportDepth, out m_viewType, out m_strViewType, out m_viewDir, out m_upVector);
            }

            // Must run while the cube drawing is active, because both readers inspect the active
            // document.
            ReadLayersInCubeDwg();

            ReadXrefsInCubeDwg();
        }

        /// <summary>
        /// Finishes a create or edit session. It copies the cube solid while the cube drawing is
        /// still active, switches back to the ortho sheet, discards the temp drawing, and generates
        /// the view with the values captured by PrepareViewInCubeDwg.
        /// </summary>
        public void CreateOrthoFromCube()
        {
            m_plantOrthoCube.OnCloseDoc();

            Solid3d cubeSolid = null;
            // The copy is taken under a document lock before the close, because the cube's own
            // solid belongs to the temp drawing that is about to be discarded.
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                cubeSolid = m_plantOrthoCube.MakeCubeCopy();
            }

            // The sheet document is found by name and made active so that CreateOrthos works on
            // it.
            foreach (Autodesk.AutoCAD.ApplicationServices.Document doc in Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager)
            {
                if (string.Compare(doc.Name, CurrentOrthoDwgName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument = doc;
                    break;
                }
            }

            CloseOrthoViewDoc();

            CreateOrthos(SelectedModels, this.m_strViewName, this.m_dScale, this.m_dViewportWidth, this.m_dViewportHeight, this.m_dViewportDepth, this.m_viewType, this.m_strViewType, this.m_viewDir, this.m_upVector, this.m_lowerLeftCubePt, this.m_upperRightCubePt, cubeSolid);

            // The caller owns the copied solid and disposes of it once generation has finished.
            if (cubeSolid != null)
                cubeSolid.Dispose();
        }

        /// <summary>
        /// Places the viewport for a new view and then generates the view. Editing skips placement
        /// and keeps rotation 0 and the original size. The active document is locked throughout,
        /// and exceptions are swallowed after the lock is released.
        /// </summary>
        public void CreateOrthos(StringCollection selectedModels, string strViewName, double scale, double viewportWidth, double viewportHeight, double viewportDepth, Commands.ViewType viewType, string strViewType, Vector3d viewDir, Vector3d upVector, Point3d lowerLeftPt, Point3d upperRightPt, Solid3d cubeSolid)
        {
            // lock current document
            Autodesk.AutoCAD.ApplicationServices.DocumentLock docLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();
            try
            {
                Point3d ptIns = Point3d.Origin;
                // take this value and put in to the sheet's viewport
                ObjectId viewportId = ObjectId.Null;

                // newScale starts at 1.0 but is replaced by ProcessViewportPlacement before it is
                // read.
                double newScale = 1.0;

                // value returned from GetExistingViewport is ignored for regular create / update /
                // delete commands, so initialize it to zero to keep compiler happy
                double newVPWidth = 0.0;
                double newVPHeight = 0.0;
                double newVPScale = 0.0;

                // If the display scale lock cannot be released, the view is not created.
                bool isBreakDown = false;
                // Unlock display scale lock
                if (!UIUtils.UnlockViewportScale(true, out isBreakDown))
                {
                    return;
                }
                double rotationAngle = 0;
                if (!IsEditingView)
                {
                    // Placement jig; a cancel returns here without creating anything.
                    if (!ProcessViewportPlacement(viewportWidth, viewportHeight, scale, out newScale, out viewportId, out ptIns, out newVPWidth, out newVPHeight, out newVPScale, out rotationAngle))
                    {
                        return;
                    }
                    double padding = PnPDwg2dUtil.ViewportPadding();
                    // When an existing viewport with a positive size was picked, its size replaces
                    // the computed one. If its scale differs, that scale is used and stored in
                    // settings.OrthoScale: the annotation scale name when one matches, otherwise
                    // the number as text.
                    if ((!viewportId.IsNull) && (newVPWidth > 0.0) && (newVPHeight > 0.0))
                    {
                        viewportWidth = newVPWidth;
                        viewportHeight = newVPHeight;
                        if (scale != newVPScale)
                        {
                            scale = newVPScale;
                            //Get display scale from ribbon
                            AnnotationScale ribbonAnnotationScale = null;
                            UIUtils.GetAnnotationScaleFromScale(scale, this.OrthoProjectPart, out ribbonAnnotationScale);
                            if (null == ribbonAnnotationScale)
                            {
                                settings.OrthoScale = scale.ToString();
                            }
                            else
                            {
                                settings.OrthoScale = ribbonAnnotationScale.Name;
                            }
                        }
                    }

                    // A scale typed at the jig resizes the viewport. Padding is removed, the size
                    // is rescaled, and padding is added back. For example, with padding 0.1, width
                    // 11, scale 0.5 and newScale 0.25: 11/1.1 = 10, then 10/0.5*0.25 = 5, then
                    // 5*1.1 = 5.5. After an existing viewport is picked, both scales are equal, so
                    // this step is skipped.
                    if (scale != newScale)
                    {
                        viewportWidth = viewportWidth / (1 + padding);
                        viewportHeight = viewportHeight / (1 + padding);

                        // take off the padding, we have to get the viewport size without padding
                        viewportWidth = (viewportWidth / scale) * newScale;
                        viewportHeight = (viewportHeight / scale) * newScale;

                        // add back padding to the new viewport width and height
                        viewportWidth = viewportWidth * (1 + padding);
                        viewportHeight = viewportHeight * (1 + padding);

                        // set the new scale and convert to annotation scale 
                        scale = newScale;
                        AnnotationScale ribbonAnnotationScale = null;
                        UIUtils.GetAnnotationScaleFromScale(scale, this.OrthoProjectPart, out ribbonAnnotationScale);
                        if (null == ribbonAnnotationScale)
                        {
                            settings.OrthoScale = scale.ToString();
                        }
                        else
                        {
                            settings.OrthoScale = ribbonAnnotationScale.Name;
                        }
                    }
                }

                // generate ortho drawings
                GenerateOrthos(selectedModels, strViewName, strViewType, lowerLeftPt, upperRightPt, viewType, ptIns, viewDir, upVector, viewportId, viewportWidth, viewportHeight, viewportDepth, scale, rotationAngle, cubeSolid);

                // After generation a fresh command prompt is posted to the command line.
                CommonUIUtils.acedPostCommandPrompt();
            }
            catch
            {
            }
            finally
            {
                docLock.Dispose();
            }
        }

        /// <summary>
        /// Adds an unlocked layer named TempOrthoLayer to the given document's database, which is
        /// the layer AddRefModels looks for. It returns the new layer id, or ObjectId.Null if
        /// adding fails.
        /// </summary>
        private ObjectId CreateTempLockedLayer(Document modelDoc)
        {
            ObjectId layerId = ObjectId.Null;
            try
            {
                using (Autodesk.AutoCAD.DatabaseServices.Database database = modelDoc.Database)
                {
                    using (Autodesk.AutoCAD.DatabaseServices.OpenCloseTransaction trans = new OpenCloseTransaction())
                    {
                        LayerTable lt = (LayerTable)trans.GetObject(database.LayerTableId, OpenMode.ForWrite);
                        LayerTableRecord ltr = new LayerTableRecord();
                        ltr.IsLocked = false;
                        // Adding a second layer with this name fails inside the try, so the result
                        // is Null in that case.
                        ltr.Name = "TempOrthoLayer";
                        lt.Add(ltr);
                        layerId = ltr.ObjectId;
                        ltr.Dispose();
                        lt.Dispose();
                        trans.Commit();
                    }
                }
            }
            catch
            {
            }
            return layerId;
        }

        // sets the view for a given extent location
        private void SetView(Extents3d ext, Vector3d viewDir, Vector3d upVector)
        {
            // Turns the view to the given direction and zooms to the extents. The camera offset is
            // the view direction scaled to the largest extent size; for a 10 x 4 x 2 box this is
            // 10 times the unit direction.
            double dx = Math.Abs(ext.MaxPoint.X - ext.MinPoint.X);
            double dy = Math.Abs(ext.MaxPoint.Y - ext.MinPoint.Y);
            double dz = Math.Abs(ext.MaxPoint.Z - ext.MinPoint.Z);

            Vector3d tViewDir = Math.Max(Math.Max(dx, dy), dz) * viewDir.GetNormal();

            Vector3d ucsVA;
            {
                // Makes the up vector perpendicular to the view direction with (v x u) x v. For v
                // = (-1,-1,1) and u = (0,0,1), v x u = (-1,1,0) and (-1,1,0) x v = (1,1,2), which
                // normalizes to about (0.41,0.41,0.82).
                ucsVA = viewDir.CrossProduct(upVector);
                ucsVA = ucsVA.CrossProduct(viewDir);
                ucsVA = ucsVA.GetNormal();

                //Set the view based on the current viewpoint
                CommonUIUtils.acppSetViewDir(tViewDir, ucsVA);

                //Set the area to zoom into the drawing
                CommonUIUtils.acppZoomExtents(ext);
            }
        }

        /// <summary>
        /// Returns the first name of the form "&lt;strViewName&gt; n", with n counting from 1, that
        /// no view def in the sheet def already uses, comparing names case-insensitively. For
        /// example, if "Top 1" and "top 2" exist, the result is "Top 3".
        /// </summary>
        private string GenerateInternalViewName(string strViewName, IDwgSheetDef dwgSheetDef)
        {
            string strGeneratedName = string.Empty;

            for (uint nCnt = 1; nCnt < UInt32.MaxValue; nCnt++)
            {
                bool bAlreadyExists = false;
                string strValue = string.Format("{0} {1}", strViewName, nCnt);
                foreach (IDwgViewDef dwgViewDef in dwgSheetDef.DwgViewDefs)
                {
                    if (null != dwgViewDef)
                    {
                        if (String.Compare(dwgViewDef.ViewName, strValue, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            bAlreadyExists = true;
                            break;
                        }
                    }
                }
                if (!bAlreadyExists)
                {
                    strGeneratedName = strValue;
                    return strGeneratedName;
                }
            }
            return strGeneratedName;
        }

        /// <summary>
        /// Model coordinate offset applied when the view is generated. It is also stored with the
        /// view and read back by LoadCoordinateSystemFromView.
        /// </summary>
        public Autodesk.AutoCAD.Geometry.Vector3d Offset { get; set; }
        /// <summary>
        /// Model rotation in radians that goes with Offset.
        /// </summary>
        public double Rotation { get; set; }
        /// <summary>
        /// Owner window for failure and prompt dialogs. UpdateView creates a temporary one when it
        /// is null.
        /// </summary>
        public OrthoProgress ProgressDialog { get; set; }
        
        /// <summary>
        /// Builds or refreshes the sheet records for one view and then generates its 2D drawing. It
        /// ensures the sheet and its view exist, finds or creates the view def, stores the cube box
        /// and the scale, sets up the query box with the models and unloaded xrefs, chooses a
        /// clipper, and calls CreateOrUpdateOrthoView. On failure a new view's half-made records
        /// are removed.
        /// </summary>
        private void GenerateOrthos(StringCollection dwg3dFiles, string strViewName, string strViewType, Point3d lowerLeftPt, Point3d upperRightPt, Commands.ViewType viewType, Point3d ptIns, Vector3d viewDir, Vector3d upVector, ObjectId viewportId, double viewportWidth, double viewportHeight, double viewportDepth, double scale, double viewportRotation, Solid3d cubeSolid)
        {

            PnPCIPWayPoint way;
            IDwgSheetDef currentDwgSheetDef = null;
            IDwgViewDef dwgViewDef = null;
            IDwgSheet dwgSheet = null;
            // The usage waypoint is named after the command type: Adjacent, Edit, or otherwise
            // "Create". It records one view and the model count.
            switch (commandType)
            {
            case UIUtils.EditType.Adjacent:
                way = new PnPCIPWayPoint(PnPCIPWayPoint.s_Ortho, "Adjacent", true);
                break;
            case UIUtils.EditType.Edit:
                way = new PnPCIPWayPoint(PnPCIPWayPoint.s_Ortho, "Edit", true);
                break;
            default:
                way = new PnPCIPWayPoint(PnPCIPWayPoint.s_Ortho, "Create", true);
                break;
            }

            way.AddAttribute(PnPCIPWayPoint.s_OperationState, "VIEWCOUNT", 1);
            way.AddAttribute(PnPCIPWayPoint.s_OperationState, "MODELCOUNT", dwg3dFiles.Count);

            try
            {
                // The pending save set is cleared first, so that only the changes made by this
                // generation are saved.
                if (null != dwgSheetDefs)
                {
                    dwgSheetDefs.ClearSaveSet();
                }

                // check to see if we have a Dwg Sheet, and create one if we do not
                m_dwgDatabase = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

                // The sheet is read from the currently active document. If it has no sheet, one is
                // created.
                dwgSheet = Dwg2dDbx.GetSheet(m_dwgDatabase);
                if (null == dwgSheet)
                {
                    if (!UIUtils.CreateDwgSheet(m_dwgDatabase, out dwgSheet))
                    {
                        m_orthoDocEditor.WriteMessage("Error on creating dwg Sheet");
                        throw new System.Exception();
                    }
                }

                // A missing sheet def, view or view def throws, which leads to the cleanup in the
                // catch below.
                UIUtils.GetDwgSheetFromOrthoView(this, out currentDwgSheetDef);
                if (null == currentDwgSheetDef)
                {
                    m_orthoDocEditor.WriteMessage("Error on getting sheet def");
                    throw new System.Exception();
                }

                //
                // create the dwg sheet view (do not need to do for editing)
                IDwgView dwgView;
                // A sheet view and viewport link is created only for new views; an edited view
                // already has one.
                if (!IsEditingView)
                {
                    if (!UIUtils.CreateDwgView(dwgSheet, strViewName, viewportId, out dwgView))
                    {
                        m_orthoDocEditor.WriteMessage("Error on creating dwg view");
                        throw new System.Exception();
                    }
                }

                //
                // Take this opportunity to override the dwgSheetDef's ProjectDwtTemplateFile to point
                // at this project's template and not the ProjectServer's actual dwt template file.
                //
                string strDwtTemplateFile = (string)orthoProjectpart.DwtTemplateFile.Clone();

                if (String.IsNullOrEmpty(strDwtTemplateFile))
                {
                    System.IO.File.Copy(strCurrentDwgName, strDwtTemplateFile);
                }

                // If the template's folder does not exist, the path is treated as relative to the
                // project drawing directory. For example, "ortho.dwt" becomes
                // "<ProjectDwgDirectory>\ortho.dwt".
                string path = System.IO.Path.GetDirectoryName(strDwtTemplateFile);
                if (String.IsNullOrEmpty(path) || !System.IO.Directory.Exists(path))
                {
                    strDwtTemplateFile = string.Format("{0}\\{1}", orthoProjectpart.ProjectDwgDirectory, strDwtTemplateFile);
                }

                currentDwgSheetDef.DwgTemplateName = strDwtTemplateFile;

                IDwgQueryByBox dwgQueryByBox;

                //
                // set the current view in sheetdef
                //

                foreach (IDwgViewDef viewDef in currentDwgSheetDef.DwgViewDefs)
                {
                    // The existing view def is matched by exact, case-sensitive name. Creating a
                    // new view normally finds none.
                    if (string.Compare(viewDef.ViewName, strViewName, StringComparison.Ordinal) == 0)
                    {
                        dwgViewDef = viewDef;
                        break;
                    }
                }

                // When editing, the insertion point is moved so that the new viewport keeps the
                // old lower-left corner. For an old center (20,15) of size 10 x 6 and a new size
                // 12 x 8, ptIns = (20-5+6, 15-3+4) = (21,16), so the lower-left corner stays at
                // (15,12).
                if (IsEditingView && null != dwgViewDef)
                {
                    currentDwgSheetDef.CacheDwgQueryRelatedIds(dwgViewDef);
                    double width = 0, height = 0, scale1 = 0;
                    Point3d centerPoint = Point3d.Origin;
                    ObjectId vpId = dwgSheet.GetViewportId(strViewName);
                    // The view def's stored layout is the fallback when the viewport is missing or
                    // invalid.
                    if (!vpId.IsNull && UIUtils.IsValidViewpport(vpId, out width, out height, out scale1, out centerPoint))
                    {
                        ptIns = new Point3d(centerPoint.X - width / 2 + viewportWidth * 0.5, centerPoint.Y - height / 2 + viewportHeight * 0.5, 0);
                    }
                    else
                    {
                        double vWidth = dwgViewDef.ViewWidth * 0.5;
                        double vHeight = dwgViewDef.ViewHeight * 0.5;
                        Point3d center = dwgViewDef.CenterPoint;
                        ptIns = new Point3d(center.X - vWidth + viewportWidth * 0.5, center.Y - vHeight + viewportHeight * 0.5, 0);
                    }
                }
                // No view def exists yet, so one is created from the orientation, depth, insertion
                // point and viewport size.
                if (null == dwgViewDef)
                {
                    if (!UIUtils.CreateDwgViewDef(currentDwgSheetDef, strViewName, dwgSheetDefs, viewportDepth, viewDir, upVector, ptIns, viewportWidth, viewportHeight, out dwgViewDef))
                    {
                        m_orthoDocEditor.WriteMessage("Error on creating View Def");
                        throw new System.Exception();
                    }
                }

                if (null != dwgViewDef)
                {
                    // The cube box is stored as a center point plus sizes along X, Y and Z.
                    // Corners (0,0,0) and (10,4,2) give center (5,2,1), length 10, width 4 and
                    // height 2, which CreateAdjacentOrthoView and edit read back.
                    dwgViewDef.OCCenterPoint = (lowerLeftPt + upperRightPt.GetAsVector()) / 2;
                    dwgViewDef.OCHeight = Math.Abs(upperRightPt.Z - lowerLeftPt.Z);
                    dwgViewDef.OCLength = Math.Abs(upperRightPt.X - lowerLeftPt.X);
                    dwgViewDef.OCWidth = Math.Abs(upperRightPt.Y - lowerLeftPt.Y);
                    dwgViewDef.ViewScale = scale;
                    dwgViewDef.ViewType = strViewType;
                    // The creation time is stored as UTC, formatted with the current culture.
                    dwgViewDef.ViewCreationTime = DateTime.Now.ToUniversalTime().ToString();
                }

                // When editing, the orientation, clipping planes and layout are reapplied so that
                // the stored view follows the new cube and viewport.
                if (IsEditingView)
                {
                    IDwgViewDef.ViewParams viewParams;
                    UIUtils.CreateViewParams(viewDir, upVector, viewportDepth, ptIns, viewportWidth, viewportHeight, out viewParams);
                    dwgViewDef.SetOrientation(ref viewParams.m_eyePoint, ref viewParams.m_viewDirection, ref viewParams.m_upVector);
                    dwgViewDef.SetClippingPlanes(viewParams.m_frontClip, viewParams.m_backClip);
                    dwgViewDef.SetLayout(viewParams.m_width, viewParams.m_height, ref viewParams.m_centerPoint);
                }

                // The query box defines which model content goes into the view; if it cannot be
                // built, an exception is thrown.
                if (!UIUtils.CreateDwgQueryByBox(dwgViewDef, dwgSheetDefs, lowerLeftPt, upperRightPt, out dwgQueryByBox))
                {
                    m_orthoDocEditor.WriteMessage("Error on creating query box");
                    throw new System.Exception();
                }
                //
                // figure out which reference files need to be added
                //
                ArrayList refFileList = new ArrayList();
                Extents3d ext;
                // Merges the selected models with the unloaded xref list into ModelFile entries
                // and returns their combined extents.
                UIUtils.UpdateFileCollectionWithXrefs(
                    dwg3dFiles, 
                    m_UnloadedXrefs, 
                    ref refFileList, 
                    out ext);

                dwgQueryByBox.ModelFiles = (ModelFile[])refFileList.ToArray(typeof(ModelFile));

                // The edited cube solid is the clip shape when there is one; otherwise the view
                // def's box is used. Both are inflated by the amount UIUtils.GetClipInlateBy
                // returns.
                IDwgSetClipper dwgSetClipper = (null == cubeSolid) ? Dwg2dGen.NewDwgSetClipper(dwgViewDef, UIUtils.GetClipInlateBy()) : Dwg2dGen.NewDwgSetClipper(cubeSolid, UIUtils.GetClipInlateBy());

                bool bSilent = false;
                bool bExtsOverlap = false;
                // When ExtentsOverlap returns false but reports an overlap, generation runs in
                // silent mode.
                if (!dwgSetClipper.ExtentsOverlap(ext, ref bExtsOverlap))
                {
                    if (bExtsOverlap)
                    {
                        bSilent = true;
                    }
                }

                // add DwgSheet current DwgSheetDefs and save it.
                dwgSheetDefs.Add(currentDwgSheetDef);

                currentDwgSheetDef.DwgViewDefs.Add(dwgViewDef);

                // Main generation call. It passes the layer and xref states, the model offset and
                // rotation, and the waypoint, with the refresh flag false for a create.
                UIUtils.CreateOrUpdateOrthoView(this, currentDwgSheetDef, strViewName, orthoProjectpart, bSilent, false, dwgSetClipper, viewportRotation, m_FrozenDwgLayers, m_OffDwgLayers, m_UnloadedXrefs, this.Offset, Rotation, dwgViewDef.ViewDirection, way);

                NotifyPMEventArgs args = new NotifyPMEventArgs(dwgViewDef, NotifyReason.ViewCreation);
                NotifyProjectManger(args);

                // 1 marks a successful run in the usage log.
                way.LogCIP(1);
            }
            catch (OutOfMemoryException outex)
            {
                // Logged as a failure and rethrown with the same message to CreateOrthos.
                way.LogCIP(0);
                throw new OutOfMemoryException(outex.Message);
            }
            catch (SystemException)
            {
                // Other failures: for a new view the view def and sheet view are removed so that
                // no half-made view remains, while an edited view keeps its records. A failure
                // dialog is then shown, owned by the progress dialog when there is one.
                if (!IsEditingView)
                {
                    if (null != currentDwgSheetDef && null != dwgViewDef)
                    {
                        currentDwgSheetDef.DwgViewDefs.Remove(dwgViewDef);
                    }
                    if (null != dwgSheet)
                    {
                        dwgSheet.DeleteView(strViewName);
                    }
                }
                TaskDialogs.ShowOrthoViewGenerationFailedWarningDialog(this.ProgressDialog == null ? IntPtr.Zero : this.ProgressDialog.Handle);

                way.LogCIP(0);
            }
        }

        //
        // Create Adjacent Ortho View
        //
        public void CreateAdjacentView()
        {
            // Entry point for adding an adjacent view. It forces paper space, restores model space
            // if a viewport was active on entry, and swallows exceptions.
            if (!m_bSuccess)
                return;

            bool bMspace = UIUtils.IsMSpaceActive();
            try
            {
                CommonUIUtils.acedPspace();
            
                CreateAdjacentOrthoView();
            }
            catch (System.Exception)
            {
            }
            finally
            {
                if (bMspace)
                {
                    CommonUIUtils.acedMspace();
                }
            }

        }
        //
        // Zoom Ortho View
        //

        public void ZoomDwgView()
        {
            // Zooms the sheet to one view's viewport. From the project manager, the sheet and view
            // come from Commands.Settings; otherwise the user picks a viewport. The zoom is sent
            // as a ZOOM Window command string.
            if (!m_bSuccess)
                return;

            IDwgSheetDef currentDwgSheetDef = null;
            // The project manager names the sheet, so the sheet path is replaced before the sheet
            // def lookup.
            if (Commands.Invoker == Commands.InvokerSource.PM)
            {
                strCurrentDwgName = Commands.Settings.dwgSheetName;
            }
            UIUtils.GetDwgSheetFromOrthoView(this, out currentDwgSheetDef);
            if (null == currentDwgSheetDef)
            {
                return;
            }
            double dwidth = 0.0;
            double dheight = 0.0;
            Point3d center = Point3d.Origin;
            ObjectId vpId = ObjectId.Null;
            IDwgViewDef dwgViewDef = null;
            string viewname = string.Empty;
            double dscale = 1 / 8.0;

            // The view def is found by name from the settings, or by the picked viewport's view
            // name, ignoring case.
            if (Commands.Invoker == Commands.InvokerSource.PM)
            {
                UIUtils.GetViewDefByViewName(Commands.Settings.dwgViewName, currentDwgSheetDef, out dwgViewDef);
            }
            else if (UIUtils.GetExistingViewport(out vpId, out dwidth, out dheight, out dscale, out center, UIUtils.EditType.Zoom))
            {
                if (vpId != ObjectId.Null)
                {
                    IDwgSheet dwgSheet = Dwg2dDbx.GetSheet(m_dwgDatabase);
                    if (dwgSheet != null)
                    {
                        viewname = dwgSheet.GetViewName(vpId);
                        if (!string.IsNullOrEmpty(viewname))
                        {
                            foreach (IDwgViewDef viewDef in currentDwgSheetDef.DwgViewDefs)
                            {
                                if (viewDef != null && string.Compare(viewname, viewDef.ViewName, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    dwgViewDef = viewDef;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            if (null != dwgViewDef)
            {
                double width = 0.0;
                double height = 0.0;
                Point3d centerPoint = Point3d.Origin;
                // The project manager path has no picked viewport, so it is looked up by view
                // name. If that viewport is invalid, the half sizes and center stay at zero.
                if (vpId == ObjectId.Null)
                {
                    IDwgSheet dwgSheet = Dwg2dDbx.GetSheet(m_dwgDatabase);
                    if (dwgSheet != null)
                    {
                        viewname = Commands.Settings.dwgViewName;
                        vpId = dwgSheet.GetViewportId(viewname);
                        if (vpId != ObjectId.Null)
                        {
                            double scale = 0;
                            Point3d pt;
                            if (UIUtils.IsValidViewpport(vpId, out width, out height, out scale, out pt))
                            {
                                width = width * 0.5;
                                height = height * 0.5;
                                centerPoint = pt;
                            }
                        }
                    }
                }
                else
                {
                    // The picked viewport's size becomes half extents around its center.
                    width = dwidth * 0.5;
                    height = dheight * 0.5;
                    centerPoint = center;
                }

                // find the size of the viewport
                Point3d lowerLeft = new Point3d(centerPoint.X - width, centerPoint.Y - height, 0);
                // For a center (10,5) of size 8 x 4, the window runs from (6,3,0) to (14,7,0).
                Point3d upperRight = new Point3d(centerPoint.X + width, centerPoint.Y + height, 0);

                Document activeDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                // The viewport is highlighted so the user can see which view was zoomed to.
                if (!vpId.IsNull)
                {
                    UIUtils.HighlightViewport(vpId);
                }
                // Two Ctrl+C characters cancel pending commands first. Invariant formatting keeps
                // "." as the decimal separator in coordinates whatever the locale.
                activeDoc.SendStringToExecute("\u0003\u0003_.ZOOM _w " +
                                               lowerLeft.X.ToString(System.Globalization.NumberFormatInfo.InvariantInfo) + "," + lowerLeft.Y.ToString(System.Globalization.NumberFormatInfo.InvariantInfo) + "," + lowerLeft.Z.ToString(System.Globalization.NumberFormatInfo.InvariantInfo) + " " +
                                               upperRight.X.ToString(System.Globalization.NumberFormatInfo.InvariantInfo) + "," + upperRight.Y.ToString(System.Globalization.NumberFormatInfo.InvariantInfo) + "," + upperRight.Z.ToString(System.Globalization.NumberFormatInfo.InvariantInfo) + "\n", false, true, false);
            }
        }

        //
        // Validate Ortho View
        //

        public void ValidateDwgView()
        {
            // Checks whether a view's models or view settings have changed, and reports the result
            // through a ViewValidate notification to the project manager. A view that is up to
            // date also gets a message on the command line.
            if (!m_bSuccess)
                return;

            IDwgSheetDef currentDwgSheetDef = null;
            if (Commands.Invoker == Commands.InvokerSource.PM)
            {
                strCurrentDwgName = Commands.Settings.dwgSheetName;
            }
            UIUtils.GetDwgSheetFromOrthoView(this, out currentDwgSheetDef);
            if (null == currentDwgSheetDef)
            {
                return;
            }
            double dwidth, dheight;
            Point3d center;
            ObjectId vpId = ObjectId.Null;
            IDwgViewDef dwgViewDef = null;
            string viewname = string.Empty;
            double dscale = 1 / 8.0;
            if (Commands.Invoker == Commands.InvokerSource.PM)
            {
                UIUtils.GetViewDefByViewName(Commands.Settings.dwgViewName, currentDwgSheetDef, out dwgViewDef);
            }
            else if (UIUtils.GetExistingViewport(out vpId, out dwidth, out dheight, out dscale, out center, UIUtils.EditType.Validate))
            {
                if (vpId != ObjectId.Null)
                {
                    IDwgSheet dwgSheet = Dwg2dDbx.GetSheet(m_dwgDatabase);
                    if (dwgSheet != null)
                    {
                        viewname = dwgSheet.GetViewName(vpId);

                        if (!string.IsNullOrEmpty(viewname))
                        {
                            foreach (IDwgViewDef viewDef in currentDwgSheetDef.DwgViewDefs)
                            {
                                if (viewDef != null && string.Compare(viewname, viewDef.ViewName, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    dwgViewDef = viewDef;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // The sheet version check comes after the view lookup, and failing it stops without a
            // notification.
            if (!UIUtils.ValidateOrthoDwgSheetVersion(orthoProjectpart, currentDwgSheetDef))
            {
                return;
            }
            if (null != dwgViewDef)
            {
                bool hasModel = false, modelChanged = false, viewChanged = false;
                // DoesViewNeedUpdate reports whether the model exists and whether the model or the
                // view changed, and those flags go into the notification.
                if (UIUtils.DoesViewNeedUpdate(Dwg2dDbx.GetSheet(m_dwgDatabase), dwgViewDef, out hasModel, out modelChanged, out viewChanged))
                {
                    NotifyPMEventArgs args = new NotifyPMEventArgs(dwgViewDef, NotifyReason.ViewValidate);
                    args.NeedUpdate = true;
                    args.ModelExist = hasModel;
                    args.ModelChanged = modelChanged;
                    args.ViewChanged = viewChanged;
                    NotifyProjectManger(args);
                }
                else
                {
                    // Up to date: the event reports that the model exists and nothing changed.
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n" + LocalResources.IDS_ValidateView_Update_Msg);
                    NotifyPMEventArgs args = new NotifyPMEventArgs(dwgViewDef, NotifyReason.ViewValidate);
                    args.NeedUpdate = false;
                    args.ModelExist = true;
                    args.ModelChanged = false;
                    args.ViewChanged = false;
                    NotifyProjectManger(args);
                }
            }
        }


        /// <summary>
        /// Creates a new view that shares the cube box, scale, layer and xref states, and model
        /// coordinates of an existing view, looked along a standard direction the user chooses. The
        /// source view comes from the project manager settings or from a picked viewport. The new
        /// view is then placed and generated through CreateOrthos.
        /// </summary>
        private void CreateAdjacentOrthoView()
        {
            // Makes GenerateOrthos log the "Adjacent" waypoint.
            commandType = UIUtils.EditType.Adjacent;
            IDwgSheetDef currentDwgSheetDef = null;
            if (Commands.Invoker == Commands.InvokerSource.PM)
            {
                strCurrentDwgName = Commands.Settings.dwgSheetName;
            }
            UIUtils.GetDwgSheetFromOrthoView(this, out currentDwgSheetDef);
            if (null == currentDwgSheetDef)
            {
                return;
            }
            double dwidth, dheight, dscale;
            Point3d center;
            ObjectId vpId = ObjectId.Null;
            IDwgViewDef dwgViewDef = null;
            string strViewName = string.Empty;
            dscale = 1 / 8.0;
            // The project manager path takes the scale and name from the stored view def. The
            // picked-viewport path takes the scale from the viewport and the name from the sheet.
            if (Commands.Invoker == Commands.InvokerSource.PM)
            {
                UIUtils.GetViewDefByViewName(Commands.Settings.dwgViewName, currentDwgSheetDef, out dwgViewDef);
                dscale = dwgViewDef.ViewScale;
                strViewName = Commands.Settings.dwgViewName;
            }
            else if (UIUtils.GetExistingViewport(out vpId, out dwidth, out dheight, out dscale, out center, UIUtils.EditType.Adjacent))
            {
                if (vpId != ObjectId.Null)
                {
                    IDwgSheet dwgSheet = Dwg2dDbx.GetSheet(m_dwgDatabase);
                    if (dwgSheet != null)
                    {
                        strViewName = dwgSheet.GetViewName(vpId);
                        if (!string.IsNullOrEmpty(strViewName))
                        {
                            foreach (IDwgViewDef viewDef in currentDwgSheetDef.DwgViewDefs)
                            {
                                if (viewDef != null && string.Compare(strViewName, viewDef.ViewName, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    dwgViewDef = viewDef;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                return;
            }
            // The picked viewport must belong to an ortho view on this sheet.
            if (null == dwgViewDef)
            {
                m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Warning_InvalidViewPort_Selection);
                return;
            }

            if (!UIUtils.ValidateOrthoDwgSheetVersion(orthoProjectpart, currentDwgSheetDef))
            {
                return;
            }
            // The view name must exist in the sheet def, and the view must have a query. Views
            // without one, or whose resolved models are empty, end the command without a message.
            if (UIUtils.DoesViewNameExistInDwgSheet(currentDwgSheetDef, strViewName))
            {
                if (null != dwgViewDef)
                {
                    if (null == dwgViewDef.DwgQuery)
                    {
                        return;
                    }
                    ModelFile[] refModels = UIUtils.GetResolvedRefModels(dwgViewDef, true);
                    if (refModels == null || refModels.Length == 0)
                    {
                        return;
                    }

                    StringCollection all3DDwgFilesList = new StringCollection();
                    // Only models whose file exists and that are not flagged IsReferencedDwg are
                    // passed on to the new view.
                    for (int nCount = 0; nCount < refModels.Length; nCount++)
                    {
                        if (System.IO.File.Exists(refModels[nCount].ModelFileName) && !refModels[nCount].IsReferencedDwg)
                        {
                            all3DDwgFilesList.Add(refModels[nCount].ModelFileName);
                        }
                    }

                    // When models are missing, the user must choose the first option (continue) or
                    // the command stops.
                    string missingModels = UIUtils.GetMissingModels(dwgViewDef);
                    if (!string.IsNullOrEmpty(missingModels))
                    {
                        if (TaskDialogs.ShowMissing3DModelsDialog(IntPtr.Zero, strViewName, missingModels, LocalResources.IDS_Continue_With_Adjacent_View, LocalResources.IDS_Donot_Adjacent_View) != TaskDialogs.TaskDialogResult.First)
                        {
                            return;
                        }
                    }

                    string strAdjacentViewName = string.Empty;
                    string strViewType = string.Empty;
                    // A view type that cannot be read is left empty for the dialog.
                    try
                    {
                        strViewType = dwgViewDef.ViewType;
                    }
                    catch { }

                    // The dialog returns the new view's name and standard type, which are also
                    // stored in settings for later commands.
                    AdjacentViewDlg currentDlg = new AdjacentViewDlg(strViewType, strCurrentDwgName);
                    if (null == currentDlg)
                    {
                        return;
                    }
                    System.Drawing.Icon currentIcon = Autodesk.AutoCAD.Windows.Visuals.ApplicationIcon;
                    currentDlg.ShowInTaskbar = false;
                    AcadWpfApp.ShowModalWindow(AcadWpfApp.MainWindow.Handle, currentDlg, false);

                    // A null dialog result counts as cancel.
                    if (currentDlg.DialogResult.GetValueOrDefault())
                    {
                        strAdjacentViewName = currentDlg.AdjacentViewName;
                        strViewType = currentDlg.StandardViewType;

                        if (settings != null)
                        {
                            settings.OrthoViewName = currentDlg.AdjacentViewName;
                            settings.OrthoView = strViewType;
                        }
                    }
                    else
                    {
                        return;
                    }

                    // Lower left and upper right points
                    Point3d CenterPt = dwgViewDef.OCCenterPoint;
                    // The box is first rebuilt from the saved center and sizes. For example,
                    // center (5,2,1) with length 10, width 4 and height 2 gives corners (0,0,0)
                    // and (10,4,2).
                    double length = dwgViewDef.OCLength;
                    double width = dwgViewDef.OCWidth;
                    double height = dwgViewDef.OCHeight;
                    Point3d lowerLeft = new Point3d(CenterPt.X - length / 2, CenterPt.Y - width / 2, CenterPt.Z - height / 2);
                    Point3d upperRight = new Point3d(CenterPt.X + length / 2, CenterPt.Y + width / 2, CenterPt.Z + height / 2);

                    // The source view's saved clip solid, if any, overrides the box. Without one
                    // the cube matrix stays identity.
                    Solid3d cubeSolid = UIUtils.GetClipSolid(m_dwgDatabase, strViewName);

                    Matrix3d tempCubeToWCSMat = Matrix3d.Identity;
                    Point3d cubeOrigin;
                    double cubeLength, cubeWidth, cubeHeight;
                    if ((null != cubeSolid) && PlantOrthoCube.GetCubeProperties(cubeSolid, out cubeOrigin, out cubeLength, out cubeWidth, out cubeHeight, out tempCubeToWCSMat))
                    {
                        length = cubeLength;
                        width = cubeWidth;
                        height = cubeHeight;
                        // The cube origin is moved into the cube's own frame, where the center is
                        // half the sizes away, and the center is then mapped back to world
                        // coordinates. The extents of the solid replace the corners when they can
                        // be read.
                        cubeOrigin = cubeOrigin.TransformBy(tempCubeToWCSMat.Inverse());
                        CenterPt = new Point3d(cubeOrigin.X + cubeLength / 2, cubeOrigin.Y + cubeWidth / 2, cubeOrigin.Z + cubeHeight / 2);
                        CenterPt = CenterPt.TransformBy(tempCubeToWCSMat);

                        try
                        {
                            Extents3d ext = cubeSolid.GeometricExtents;
                            lowerLeft = ext.MinPoint;
                            upperRight = ext.MaxPoint;
                        }
                        catch
                        {
                        }
                    }

                    // Layer and xref states are copied from the source view so that the adjacent
                    // view matches it.
                    LoadLayerStatesFromView(strViewName);
                    LoadXrefStatesFromView(strViewName);

                    Commands.ViewType vwType = UIUtils.GetViewTypeFromName(strViewType);
                    Vector3d vwFaceDir = Vector3d.ZAxis;
                    Vector3d vwUp = Vector3d.ZAxis;
                    // The face and up vectors for the chosen type are taken relative to the cube's
                    // frame, then sized from the box dimensions at the source scale.
                    UIUtils.GetViewVectors(vwType, tempCubeToWCSMat, out vwFaceDir, out vwUp);

                    double viewportWidth = 0.0;
                    double viewportHeight = 0.0;
                    double viewportDepth = 0.0;
                    UIUtils.GetViewportData(vwType, tempCubeToWCSMat, vwFaceDir, vwUp, length, width, height, dscale, out viewportWidth, out viewportHeight, out viewportDepth);

                    // The viewport system variables are set from the source view before
                    // generation.
                    UIUtils.SetVportSysVars(m_dwgDatabase, strViewName);

                    // The model offset and rotation are taken from the source view.
                    LoadCoordinateSystemFromView(strViewName);

                    // The new view is created at the source view's scale under the name typed in
                    // the dialog. The copied clip solid is disposed of afterwards.
                    CreateOrthos(all3DDwgFilesList, strAdjacentViewName, dscale, viewportWidth, viewportHeight, viewportDepth, vwType, strViewType, vwFaceDir, vwUp, lowerLeft, upperRight, cubeSolid);

                    if (cubeSolid != null)
                        cubeSolid.Dispose();
                }
            }
            else
            {
                m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Warning_InvalidViewPort_Selection);
                return;
            }
        }

        /// <summary>
        /// Opens a temporary selection drawing for editing an existing view. The cube is rebuilt
        /// from the saved clip solid, from the saved cube box, or from the temp drawing's extents,
        /// in that order of preference. The view is oriented for the saved view type, and the cube
        /// editor command is posted as in CreateView.
        /// </summary>
        public void DisplayTempDwgDuringEditView(Solid3d cubeSolid, string strViewName)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // The document is made active if it is not; the saved model coordinates are then
            // loaded for the temp drawing.
            if (!doc.IsActive)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument = doc;
            }
            LoadCoordinateSystemFromView(strViewName);

            // Same retry loop as CreateView: a new temp name on each pass, repeated while
            // isViewCreationFailed is reported, and the temp drawing discarded on any other
            // failure.
            bool isViewCreationFailed = false;
            do
            {
                // generate projects internal name
                GenerateOrthoTemplateFile();

                if (!CreateTempDrawing(this.m_selectedModels, this.m_tempFileName, Offset, Rotation, out isViewCreationFailed))
                {
                    if (!isViewCreationFailed)
                    {
                        CloseOrthoViewDoc();
                        return;
                    }
                }

            }
            while (isViewCreationFailed);

            // lock current document
            Autodesk.AutoCAD.ApplicationServices.DocumentLock docLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();

            bool bAbort = false;
            try
            {
                // initialize cube and set the view
                m_plantOrthoCube = new PlantOrthoCube();

                Extents3d ext = new Extents3d();
                IDwgViewDef currentEditingViewDef = this.CurrentEditingViewDef;
                // A saved clip solid gives the cube its exact shape and extents.
                if (cubeSolid != null)
                {
                    m_plantOrthoCube.InitializeCube(cubeSolid);
                    ext = m_plantOrthoCube.Extents;
                }
                else
                {
                    // insert model into temp drawing
                    if (currentEditingViewDef != null)
                    {
                        // Without a solid, the saved center and sizes give the box. For example,
                        // center (5,2,1) with sizes 10, 4 and 2 gives (0,0,0) to (10,4,2).
                        double dx = currentEditingViewDef.OCLength;
                        double dy = currentEditingViewDef.OCWidth;
                        double dz = currentEditingViewDef.OCHeight;
                        Point3d center = currentEditingViewDef.OCCenterPoint;
                        ext.AddPoint(new Point3d(center.X - dx / 2, center.Y - dy / 2, center.Z - dz / 2));
                        ext.AddPoint(new Point3d(center.X + dx / 2, center.Y + dy / 2, center.Z + dz / 2));
                    }
                    else if (!UIUtils.GetExtents(this.m_tempFileName, out ext))
                    {
                        throw new System.Exception();
                    }
                    m_plantOrthoCube.InitializeCube(ext);
                }

                // The edited view's stored type decides the orientation and the colored face. Top
                // is the default when nothing is set.
                if (currentEditingViewDef != null)
                {
                    settings.OrthoView = UIUtils.GetGlobalViewName(currentEditingViewDef.ViewType);
                }
                else if (string.IsNullOrEmpty(settings.OrthoView)) // Set the ortho view type use 'Top' view if not specified
                {
                    settings.OrthoView = UIUtils.s_TopView;
                }
               
                Commands.ViewType viewType = UIUtils.GetViewTypeFromName(settings.OrthoView);
                Vector3d viewDir = new Vector3d(-1, -1, 1);
                Vector3d upVector = new Vector3d(0, 0, 1);
                // Adjacent views use their stored direction with the stored up vector negated;
                // other types keep the diagonal default.
                if (viewType == Commands.ViewType.Adjacent)
                {
                    viewDir = currentEditingViewDef.ViewDirection;
                    upVector = -currentEditingViewDef.UpVector;
                }
                SetView(ext, viewDir, upVector);

                this.m_plantOrthoCube.SetOrthoViewFaceColor(viewType);

                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.DisableUndoRecording(false);

                // Marked as editing before the cube editor starts, so that PrepareViewInCubeDwg
                // and GenerateOrthos take the edit path.
                m_IsEditingView = true;
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_.PlantOrthoEditorStarted\n", true, false, false);
            }
            catch
            {
                bAbort = true;
            }
            finally
            {
                docLock.Dispose();
                if (bAbort)
                {
                    this.CloseOrthoViewDoc();
                }
            }
        }

        /// <summary>
        /// Starts editing an existing view. It finds the view from the project manager settings or
        /// a picked viewport and gathers its models into m_selectedModels. It loads the saved
        /// viewport variables and layer and xref states, then opens the temporary cube drawing
        /// through DisplayTempDwgDuringEditView.
        /// </summary>
        private void EditView()
        {
            IDwgSheetDef currentDwgSheetDef = null;
            if (Commands.Invoker == Commands.InvokerSource.PM)
            {
                strCurrentDwgName = Commands.Settings.dwgSheetName;
            }
            UIUtils.GetDwgSheetFromOrthoView(this, out currentDwgSheetDef);
            if (null == currentDwgSheetDef)
            {
                return;
            }

            double dwidth, dheight;
            Point3d center;
            ObjectId vpId = ObjectId.Null;
            IDwgViewDef dwgViewDef = null;
            string strViewName = string.Empty;
            // The initial scale of 1 is replaced when a viewport is picked and is not read later.
            double dscale = 1;
            if (Commands.Invoker == Commands.InvokerSource.PM)
            {
                strViewName = Commands.Settings.dwgViewName;
                UIUtils.GetViewDefByViewName(strViewName, currentDwgSheetDef, out dwgViewDef);
            }
            else if (UIUtils.GetExistingViewport(out vpId, out dwidth, out dheight, out dscale, out center, UIUtils.EditType.Edit))
            {
                if (vpId != ObjectId.Null)
                {
                    IDwgSheet dwgSheet = Dwg2dDbx.GetSheet(m_dwgDatabase);
                    if (dwgSheet != null)
                    {
                        strViewName = dwgSheet.GetViewName(vpId);
                        if (!string.IsNullOrEmpty(strViewName))
                        {
                            foreach (IDwgViewDef viewDef in currentDwgSheetDef.DwgViewDefs)
                            {
                                if (viewDef != null && string.Compare(strViewName, viewDef.ViewName, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    dwgViewDef = viewDef;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                return;
            }
            if (null == dwgViewDef)
            {
                m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Warning_InvalidViewPort_Selection);
                return;
            }

            if (!UIUtils.ValidateOrthoDwgSheetVersion(orthoProjectpart, currentDwgSheetDef))
            {
                return;
            }
            if (UIUtils.DoesViewNameExistInDwgSheet(currentDwgSheetDef, strViewName))
            {
                if (null != dwgViewDef)
                {
                    // Stored before the checks below, so later steps can use the edited view's
                    // definition.
                    m_currentEditingViewDef = dwgViewDef;

                    if (null == dwgViewDef.DwgQuery)
                    {
                        return;
                    }

                    ModelFile[] refModels = UIUtils.GetResolvedRefModels(dwgViewDef, true);
                    if (refModels == null || refModels.Length == 0)
                    {
                        return;
                    }

                    string missingModels = UIUtils.GetMissingModels(dwgViewDef);
                    if (!string.IsNullOrEmpty(missingModels))
                    {
                        if (TaskDialogs.ShowMissing3DModelsDialog(IntPtr.Zero, strViewName, missingModels, LocalResources.IDS_Continue_With_Edit, LocalResources.IDS_Donot_Edit) != TaskDialogs.TaskDialogResult.First)
                        {
                            return;
                        }
                    }

                    // The model list is rebuilt from the view's resolved models, keeping only
                    // files that exist and are not flagged IsReferencedDwg.
                    m_selectedModels = new StringCollection();
                    for (int nCount = 0; nCount < refModels.Length; nCount++)
                    {
                        if (System.IO.File.Exists(refModels[nCount].ModelFileName) && !refModels[nCount].IsReferencedDwg)
                        {
                            m_selectedModels.Add(refModels[nCount].ModelFileName);
                        }
                    }

                    // The saved clip solid is disposed of once the temp drawing has been built
                    // from it.
                    Solid3d cubeSolid = UIUtils.GetClipSolid(m_dwgDatabase, strViewName);
                    UIUtils.SetVportSysVars(m_dwgDatabase, strViewName);

                    LoadLayerStatesFromView(strViewName);

                    LoadXrefStatesFromView(strViewName);

                    DisplayTempDwgDuringEditView(cubeSolid, strViewName);

                    if (cubeSolid != null)
                        cubeSolid.Dispose();

                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(LocalResources.IDS_PlantOrthoView_ProcessMsg_Update + "\n");

                    CommonUIUtils.acedPostCommandPrompt();
                }
            }
            else
            {
                m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Warning_InvalidViewPort_Selection);
                return;
            }
        }

        //
        // Edit Ortho View
        //

        public void EditOrthoView()
        {
            // Entry point for editing a view: it sets the command type to Edit, forces paper
            // space, records the paper size, and restores model space if a viewport was active on
            // entry.
            if (!m_bSuccess)
                return;

            commandType = UIUtils.EditType.Edit;

            bool bMspace = UIUtils.IsMSpaceActive();
            try
            {
                CommonUIUtils.acedPspace();

                UIUtils.GetCurrentLayoutSize(out m_paperWidth, out m_paperHeight);
                EditView();
            }
            catch (System.Exception)
            {
            }
            finally
            {
                if (bMspace)
                {
                    CommonUIUtils.acedMspace();
                }
            }

        }
        //
        // Update Ortho View
        //

        public bool UpdateOrthos(string strViewName, ObjectId vportId, bool bSilent, bool bShowDownloadProgress, Object wayPoint)
        {
            // lock current document
            Autodesk.AutoCAD.ApplicationServices.DocumentLock docLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();
            // Regenerates one existing view in place and returns true when that succeeds. It
            // returns false when the sheet def, view, query or models are missing, or when
            // generation throws. Failures are reported on the command line when bSilent is set,
            // and in a dialog otherwise.
            try
            {
                if (null != dwgSheetDefs)
                {
                    dwgSheetDefs.ClearSaveSet();
                }

                // check to see if we have a Dwg Sheet, and create one if we do not
                IDwgSheet dwgSheet = Dwg2dDbx.GetSheet(m_dwgDatabase);
                if (null == dwgSheet)
                {
                    if (!UIUtils.CreateDwgSheet(m_dwgDatabase, out dwgSheet))
                    {
                        m_orthoDocEditor.WriteMessage("Error on creating dwg Sheet");
                        throw new System.Exception();
                    }
                }
                IDwgSheetDef currentDwgSheetDef = null;
                UIUtils.GetDwgSheetFromOrthoView(this, out currentDwgSheetDef);
                if (null == currentDwgSheetDef)
                {
                    return false;
                }

                // The view def is matched by exact, case-sensitive name.
                IDwgViewDef dwgViewDef = null;
                foreach (IDwgViewDef viewDef in currentDwgSheetDef.DwgViewDefs)
                {
                    if (String.Compare(viewDef.ViewName, strViewName, StringComparison.Ordinal) == 0)
                    {
                        dwgViewDef = viewDef;
                        break;
                    }
                }

                if (null != dwgViewDef)
                {
                    IDwgQueryByBox dwgQueryByBox = (IDwgQueryByBox)dwgViewDef.DwgQuery;
                    if (null == dwgQueryByBox)
                    {
                        return false;
                    }

                    //
                    // figure out which reference files need to be added
                    //

                    ModelFile[] refModels = UIUtils.GetResolvedRefModels(dwgViewDef, bShowDownloadProgress);
                    // Models are resolved with a download progress display when requested; with
                    // none resolved the view is not updated.
                    if (refModels == null || refModels.Length == 0)
                    {
                        return false;
                    }
                    // The saved layer, xref and coordinate states are loaded so that the refreshed
                    // view keeps them.
                    LoadLayerStatesFromView(strViewName);

                    LoadXrefStatesFromView(strViewName);
                    LoadCoordinateSystemFromView(strViewName);

                    Solid3d cubeSolid = UIUtils.GetClipSolid(m_dwgDatabase, strViewName);

                    // The saved clip solid is the clip shape when there is one; otherwise the view
                    // def's box is used.
                    IDwgSetClipper dwgSetClipper = (null == cubeSolid) ? Dwg2dGen.NewDwgSetClipper(dwgViewDef, UIUtils.GetClipInlateBy()) : Dwg2dGen.NewDwgSetClipper(cubeSolid, UIUtils.GetClipInlateBy());

                    bool bSuppressWarnings = false;

                    ArrayList refFileList = new ArrayList();
                    Extents3d ext;

                    UIUtils.UpdateFileCollectionWithXrefs(
                        refModels, 
                        m_UnloadedXrefs, 
                        ref refFileList, 
                        out ext);

                    // A modeless operation is started for the update and ended in finally.
                    CommonUIUtils.startModelessOperation("PNP_ORTHOCMD", "Ortho Update");
                    // set the current view in sheetdef
                    //
                    currentDwgSheetDef.CacheDwgQueryRelatedIds(dwgViewDef);

                    // The query's model list is replaced with the current models plus the unloaded
                    // xrefs.
                    dwgQueryByBox.ModelFiles = (ModelFile[])refFileList.ToArray(typeof(ModelFile));
                    bool bExtsOverlap = false;
                    if (!dwgSetClipper.ExtentsOverlap(ext, ref bExtsOverlap))
                    {
                        if (bExtsOverlap)
                        {
                            bSuppressWarnings = true;
                        }
                    }

                    // Without an id from the caller, the viewport is found by view name. A valid
                    // viewport's current size, center and scale are written into the view def, so
                    // changes made to the viewport on the sheet are picked up.
                    if (vportId == ObjectId.Null)
                    {
                        vportId = dwgSheet.GetViewportId(strViewName);
                    }
                    double width = 0, height = 0, scale = 0;
                    Point3d centerPoint = Point3d.Origin;

                    if (vportId != ObjectId.Null && UIUtils.IsValidViewpport(vportId, out width, out height, out scale, out centerPoint))
                    {
                        dwgViewDef.SetLayout(width, height, ref centerPoint);
                        dwgViewDef.ViewScale = scale;
                    }
                    UIUtils.SetVportSysVars(m_dwgDatabase, strViewName);

                    dwgViewDef.ViewCreationTime = DateTime.Now.ToUniversalTime().ToString();
                    // Refresh flag true, viewport rotation 0; the caller's waypoint is passed
                    // through.
                    UIUtils.CreateOrUpdateOrthoView(this, currentDwgSheetDef, strViewName, orthoProjectpart, bSuppressWarnings, true, dwgSetClipper, 0, m_FrozenDwgLayers, m_OffDwgLayers, m_UnloadedXrefs, this.Offset, Rotation, dwgViewDef.ViewDirection, wayPoint);

                    NotifyPMEventArgs args = new NotifyPMEventArgs(dwgViewDef, NotifyReason.ViewUpdate);
                    args.NeedUpdate = true;
                    args.ModelExist = true;
                    args.ModelChanged = false;
                    args.ViewChanged = false;
                    NotifyProjectManger(args);

                    string msg = "\n\"" + strViewName + "\"" + LocalResources.IDS_UpdateView_Msg_Updated + "\n";
                    m_orthoDocEditor.WriteMessage(msg);

                    if (cubeSolid != null)
                        cubeSolid.Dispose();

                    // The clip solid is disposed of only on this success path.
                    return true;
                }
            }
            catch
            {
                // Silent updates write a formatted failure line; otherwise the failure dialog
                // opens over the progress dialog when there is one.
                if (bSilent)
                {
                    m_orthoDocEditor.WriteMessage(String.Format("\n" + LocalResources.IDS_UPDATE_VIEW_FAILED, strViewName));
                }
                else
                {
                    TaskDialogs.ShowOrthoViewGenerationFailedWarningDialog(ProgressDialog == null ? IntPtr.Zero : ProgressDialog.Handle);
                }
            }
            finally
            {
                CommonUIUtils.endModelessOperation("PNP_ORTHOCMD", "Ortho Update");
                docLock.Dispose();
            }
            return false;
        }

        /// <summary>
        /// Updates one or more views. It builds the list of viewports to update, switches layouts
        /// as needed, and shows progress. It asks about views that are already up to date or have
        /// missing models, calls UpdateOrthos for each remaining view, and logs counts and time.
        /// </summary>
        private void UpdateView()
        {
            commandType = UIUtils.EditType.Update;
            IDwgSheetDef currentDwgSheetDef = null;
            if (Commands.Invoker == Commands.InvokerSource.PM)
            {
                strCurrentDwgName = Commands.Settings.dwgSheetName;
            }
            UIUtils.GetDwgSheetFromOrthoView(this, out currentDwgSheetDef);
            if (null == currentDwgSheetDef)
            {
                return;
            }

            IDwgSheet currentDwgSheet = Dwg2dDbx.GetSheet(m_dwgDatabase);
            if (null == currentDwgSheet)
            {
                return;
            }

            if (!UIUtils.ValidateOrthoDwgSheetVersion(orthoProjectpart, currentDwgSheetDef))
            {
                return;
            }

            // Both maps are keyed by viewport id, so a viewport picked or named twice is updated
            // once.
            Dictionary<ObjectId, string> updateList = new Dictionary<ObjectId, string>();
            Dictionary<ObjectId, IDwgViewDef> viewDefList = new Dictionary<ObjectId, IDwgViewDef>();

            if (Commands.Invoker == Commands.InvokerSource.PM)
            {
                List<string> names = new List<string>();
                // The project manager can pass several view names, or a single name in
                // dwgViewName. Names without a viewport are dropped, and with none left nothing
                // happens. A name whose view def is not found stays in the list and is reported as
                // invalid in the loop.
                if (Commands.Settings.ViewNames != null && Commands.Settings.ViewNames.Count > 0)
                {
                    names = Commands.Settings.ViewNames;
                }
                else
                {
                    names = new List<string>();
                    names.Add(Commands.Settings.dwgViewName);
                }
                foreach (string viewName in names)
                {
                    IDwgViewDef dwgViewDef;
                    UIUtils.GetViewDefByViewName(viewName, currentDwgSheetDef, out dwgViewDef);
                    ObjectId vpid = currentDwgSheet.GetViewportId(viewName);
                    if (!vpid.IsNull)
                    {
                        updateList[vpid] = viewName;
                        viewDefList[vpid] = dwgViewDef;
                    }
                }
                if (updateList.Count == 0)
                {
                    return;
                }
            }
            else
            {
                // Interactive path: viewports are picked by the user. Ones without a matching view
                // def, compared ignoring case, are left out.
                HashSet<ObjectId> ids = UIUtils.SelectViewports(UIUtils.EditType.Update);
                if (ids == null)
                {
                    return;
                }

                foreach (ObjectId id in ids)
                {
                    string strViewName = currentDwgSheet.GetViewName(id);
                    if (!string.IsNullOrEmpty(strViewName))
                    {
                        foreach (IDwgViewDef viewDef in currentDwgSheetDef.DwgViewDefs)
                        {
                            if (viewDef != null && string.Compare(strViewName, viewDef.ViewName, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                updateList[id] = strViewName;
                                viewDefList[id] = viewDef;
                                break;
                            }
                        }
                    }
                }
            }

            //
            // check to see if we are suppressing warning messages
            //
            bool bSilent = false;
            try
            {
                // Only a value of exactly 1 turns on silent mode; a missing variable leaves it
                // off.
                object val = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PlantOrthoSilentUpdate");
                bSilent = (Convert.ToInt16(val) == 1);
            }
            catch
            {
            }

            // The current layout is remembered so that it can be restored after updates that
            // switch layouts.
            string previousLayout = null;
            bool layoutChanged = false;
            Autodesk.AutoCAD.DatabaseServices.LayoutManager layoutMgr = Autodesk.AutoCAD.DatabaseServices.LayoutManager.Current;
            if (null != layoutMgr)
            {
                previousLayout = layoutMgr.CurrentLayout;
            }


            int viewCount = 0;
            int modelCount = 0;
            int totalTime = 0;
            bool succeeded = true;
            // A progress dialog supplied by the caller is reused. Otherwise a temporary one is
            // created here and disposed of in finally.
            OrthoProgress progress = this.ProgressDialog;
            bool tempDialog = false;
            // Single waypoint for the whole run. It is handed only to the first updated view and
            // logged at the end.
            PnPCIPWayPoint way = new PnPCIPWayPoint(PnPCIPWayPoint.s_Ortho, "Update", false);
            try
            {
                if (progress == null)
                {
                    progress = new OrthoProgress(this);
                    tempDialog = true;
                }
                progress.Show();


                foreach (KeyValuePair<ObjectId, string> kv in updateList)
                {
                    ObjectId vportId = kv.Key;
                    string strViewName = kv.Value;
                    IDwgViewDef dwgViewDef = viewDefList[vportId];
                    // Entries without a view def are reported and skipped before the cancel check.
                    if (null == dwgViewDef)
                    {
                        m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Warning_InvalidViewPort_Selection);
                        continue;
                    }
                    if (progress.Cancelled)
                        break;//from foreach

                    progress.Start(strViewName, true);

                    if (UIUtils.DoesViewNameExistInDwgSheet(currentDwgSheetDef, strViewName))
                    {
                        string strLayoutName = null;
                        // The viewport's owner block record gives its layout. If it differs from
                        // the current layout, that layout is made current so that the view is
                        // generated on its own sheet layout.
                        using (OpenCloseTransaction trans = new OpenCloseTransaction())
                        {
                            try
                            {
                                DBObject dbobj = trans.GetObject(vportId, OpenMode.ForRead);
                                BlockTableRecord btr = trans.GetObject(dbobj.OwnerId, OpenMode.ForRead) as BlockTableRecord;
                                if (btr.IsLayout)
                                {
                                    strLayoutName = (trans.GetObject(btr.LayoutId, OpenMode.ForRead) as Layout).LayoutName;
                                }
                            }
                            catch { }
                            trans.Commit();
                        }
                        if (!string.IsNullOrEmpty(strLayoutName))
                        {
                            if (null != layoutMgr && string.Compare(strLayoutName, layoutMgr.CurrentLayout, StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                try
                                {
                                    using (Autodesk.AutoCAD.ApplicationServices.DocumentLock docLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                                    {
                                        layoutMgr.CurrentLayout = strLayoutName;
                                        layoutChanged = true;
                                    }
                                }
                                catch { }
                            }
                        }

                        bool hasModel = true;
                        bool modelChanged = false;
                        bool viewChanged = false;
                        // View already up to date, not silent: Second skips it with a
                        // notification, Cancel cancels progress and stops the loop, and any other
                        // choice updates it anyway. In silent mode the progress dialog decides,
                        // and false skips it.
                        if (!UIUtils.DoesViewNeedUpdate(Dwg2dDbx.GetSheet(m_dwgDatabase), dwgViewDef, out hasModel, out modelChanged, out viewChanged))
                        {
                            if (!bSilent)
                            {
                                var res = TaskDialogs.ShowViewUpToDateDialog(progress.Handle, strViewName);
                                
                                if (res == TaskDialogs.TaskDialogResult.Second)
                                {
                                    NotifyPMEventArgs args = new NotifyPMEventArgs(dwgViewDef, NotifyReason.ViewUpdate);
                                    args.ModelExist = true;
                                    args.NeedUpdate = false;
                                    args.ModelChanged = false;
                                    args.ViewChanged = false;
                                    NotifyProjectManger(args);

                                    continue;
                                }
                                else if (res == TaskDialogs.TaskDialogResult.Cancel)
                                {
                                    progress.Cancel();

                                    break;
                                }
                            }
                            else
                            {
                                if (!progress.OnViewUpToDate())
                                {
                                    NotifyPMEventArgs args = new NotifyPMEventArgs(dwgViewDef, NotifyReason.ViewUpdate);
                                    args.ModelExist = true;
                                    args.NeedUpdate = false;
                                    args.ModelChanged = false;
                                    args.ViewChanged = false;
                                    NotifyProjectManger(args);

                                    continue;
                                }
                            }
                        }

                        // Models are resolved, with download progress when the progress dialog
                        // asks for it.
                        ModelFile[] refModels = UIUtils.GetResolvedRefModels(dwgViewDef, progress.ShowDownloadProgress());

                        string missingModels = UIUtils.GetMissingModels(dwgViewDef);

                        // Missing models are always reported to the project manager. Silent mode
                        // logs them and lets the progress dialog decide whether to go on;
                        // otherwise the user must choose the first option to go on.
                        if (!string.IsNullOrEmpty(missingModels))
                        {
                            NotifyPMEventArgs args = new NotifyPMEventArgs(dwgViewDef, NotifyReason.ViewUpdate);
                            args.ModelExist = false;
                            args.NeedUpdate = false;
                            args.ModelChanged = false;
                            args.ViewChanged = false;
                            NotifyProjectManger(args);

                            if (bSilent)
                            {
                                m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_WARNING_MISSING_MODELS + missingModels);
                                if (!progress.OnMissingModels(missingModels.Split('\n')))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (TaskDialogs.ShowMissing3DModelsDialog(progress.Handle, strViewName, missingModels, LocalResources.IDS_Continue_With_Update, LocalResources.IDS_Donot_Update) != TaskDialogs.TaskDialogResult.First)
                                {
                                    continue;
                                }
                            }
                        }

                        // Only views with resolved models are updated and counted. Time is
                        // measured in TickCount milliseconds per view.
                        if (refModels != null && refModels.Length > 0)
                        {
                            viewCount++;
                            modelCount += refModels.Length;
                            int start = Environment.TickCount;

                            // The waypoint goes to the first counted view only. A failed view
                            // marks the whole run as not succeeded, but the loop continues.
                            if (!UpdateOrthos(strViewName, vportId, bSilent, progress.ShowDownloadProgress(), viewCount == 1 ? way : null))
                            {
                                succeeded = false;
                            }

                            totalTime += Environment.TickCount - start;
                        }
                    }
                    else
                    {
                        m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Warning_InvalidViewPort_Selection);
                    }
                }
            }
            finally
            {
                if (tempDialog)
                {
                    progress.Dispose();
                }
            }

            // The original layout is restored only when the loop switched layouts.
            if (layoutChanged && !string.IsNullOrEmpty(previousLayout))
            {
                try
                {
                    using (Autodesk.AutoCAD.ApplicationServices.DocumentLock docLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                    {
                        layoutMgr.CurrentLayout = previousLayout;
                    }
                }
                catch
                {
                }
            }

            // Nothing is logged when no view was updated. For example, two views with 3 and 2
            // models log VIEWCOUNT 2 and MODELCOUNT 5.
            if (viewCount > 0)
            {
                way.AddAttribute(PnPCIPWayPoint.s_OperationState, "VIEWCOUNT", viewCount);
                way.AddAttribute(PnPCIPWayPoint.s_OperationState, "MODELCOUNT", modelCount);
                way.AddAttribute(PnPCIPWayPoint.s_OperationState, PnPCIPWayPoint.s_OperationTimeAttr, totalTime);
                way.LogCIP(succeeded ? 1 : 0);
            }
        }

        /// <summary>
        /// Entry point for updating views: it forces paper space, runs UpdateView, and restores
        /// model space if a viewport was active on entry.
        /// </summary>
        public void updateOrthoView()
        {
            if (!m_bSuccess)
                return;

            bool bMspace = UIUtils.IsMSpaceActive();
            try
            {
                CommonUIUtils.acedPspace();

                UpdateView();
            }
            catch (System.Exception)
            {
            }
            finally
            {
                if (bMspace)
                {
                    CommonUIUtils.acedMspace();
                }
            }

        }
        //
        // delete an ortho view
        //
        public void DeleteView()
        {
            // Deletes one view from the sheet. The view comes from the project manager settings or
            // a picked viewport; its view def is removed from the sheet def and the view is
            // deleted from the sheet under a document lock.
            if (!m_bSuccess)
                return;

            IDwgSheetDef currentDwgSheetDef = null;
            if (Commands.Invoker == Commands.InvokerSource.PM)
            {
                strCurrentDwgName = Commands.Settings.dwgSheetName;
            }
            UIUtils.GetDwgSheetFromOrthoView(this, out currentDwgSheetDef);
            if (null == currentDwgSheetDef)
            {
                return;
            }
            double dwidth, dheight, dscale;
            Point3d center;
            ObjectId vpId = ObjectId.Null;
            IDwgViewDef dwgViewDef = null;
            string strViewName = string.Empty;
            dscale = 1;
            // The sheet is read up front because both the viewport lookup and the delete use it.
            IDwgSheet dwgSheet = Dwg2dDbx.GetSheet(m_dwgDatabase);
            if (Commands.Invoker == Commands.InvokerSource.PM)
            {
                strViewName = Commands.Settings.dwgViewName;
                UIUtils.GetViewDefByViewName(strViewName, currentDwgSheetDef, out dwgViewDef);
            }
            else if (UIUtils.GetExistingViewport(out vpId, out dwidth, out dheight, out dscale, out center, UIUtils.EditType.Delete))
            {
                if (vpId != ObjectId.Null && dwgSheet != null)
                {
                    strViewName = dwgSheet.GetViewName(vpId);
                    if (!string.IsNullOrEmpty(strViewName))
                    {
                        foreach (IDwgViewDef viewDef in currentDwgSheetDef.DwgViewDefs)
                        {
                            if (viewDef != null && string.Compare(strViewName, viewDef.ViewName, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                dwgViewDef = viewDef;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                return;
            }
            if (null == dwgViewDef)
            {
                m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Warning_InvalidViewPort_Selection);
                return;
            }

            // The name must exist in the sheet def. Otherwise nothing is removed and an invalid
            // selection message is shown.
            if (UIUtils.DoesViewNameExistInDwgSheet(currentDwgSheetDef, strViewName))
            {
                // lock current document
                Autodesk.AutoCAD.ApplicationServices.DocumentLock docLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();
                try
                {
                    // set the current view in sheetdef
                    if (null != dwgSheetDefs)
                    {
                        dwgSheetDefs.ClearSaveSet();
                    }
                    // The view def is removed from the sheet def first, then the sheet view.
                    currentDwgSheetDef.DwgViewDefs.Remove(dwgViewDef);

                    dwgSheet.DeleteView(strViewName);

                    string msg = string.Format(LocalResources.IDS_PlantOrthoView_ProcessMsg_Delete, strViewName);
                    m_orthoDocEditor.WriteMessage(msg + "\n");

                    // The project manager handler is notified with the removed view def.
                    NotifyPMEventArgs args = new NotifyPMEventArgs(dwgViewDef, NotifyReason.ViewCreation);
                    NotifyProjectManger(args);
                }
                catch (System.SystemException)
                {
                }
                finally
                {
                    docLock.Dispose();
                }
            }
            else
            {
                m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Warning_InvalidViewPort_Selection);
                return;
            }
        }
        //
        // warn indicating that this ortho view command is not available
        //
        private void CommandNotAvailableMsg()
        {
            // Writes nothing until m_orthoDocEditor has been captured in InitializeProjectData.
            if (null != m_orthoDocEditor)
            {
                m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Warning_CmdNotAvailableMsg);
            }
        }

        /// <summary>
        /// Interactive viewport placement. A rectangle of the viewport's size is dragged until the
        /// user clicks, with the keywords Scale, Rotate, Existing and Undo changing the size, angle
        /// or target viewport between drags. It returns true on a click. Esc or another non-keyword
        /// result shows the cancel warning, posts a prompt, and returns false.
        /// </summary>
        private bool ProcessViewportPlacement(double viewportWidth, double viewportHeight, double scale, out double newScale,
                out ObjectId viewportId, out Point3d ptIns, out double newVPWidth, out double newVPHeight, out double newVPScale, out double rotationAngle)
        {
            // The outputs start as the caller's size and scale. newVPScale stays 0 unless an
            // existing viewport is picked.
            newScale = scale;
            viewportId = ObjectId.Null;

            ptIns = Point3d.Origin;

            newVPWidth = viewportWidth;
            newVPHeight = viewportHeight;
            newVPScale = 0.0;
            rotationAngle = 0.0;
            double angle = 0.0;

            // Undo is offered only after a change has been recorded.
            bool bFirstTime = true;
            string keywordScale = "Scale";
            string keywordRotate = "Rotate";
            string keywordExisting = "Existing";
            string keywordUndo = "Undo";
            // Undo stack: each entry holds the keyword and the values before that change, which
            // are restored in last-in, first-out order.
            Stack<KeyValuePair<string, Dictionary<string, double>>> undoStack = new Stack<KeyValuePair<string, Dictionary<string, double>>>();
            ViewportJig jigUtility = null;
            PromptResult prRes;
            while (true)
            {
                using (Polyline ptRect = new Polyline(4))
                {
                    ptRect.Elevation = 0.0;
                    ptRect.Normal = new Vector3d(0.0, 0.0, 1.0);

                    // The rectangle is centered on ptIns, then rotated about the world origin by
                    // rotationAngle.
                    ptRect.AddVertexAt(0, new Point2d(ptIns.X - newVPWidth / 2, ptIns.Y - newVPHeight / 2), 0, 0, 0);
                    ptRect.AddVertexAt(1, new Point2d(ptIns.X + newVPWidth / 2, ptIns.Y - newVPHeight / 2), 0, 0, 0);
                    ptRect.AddVertexAt(2, new Point2d(ptIns.X + newVPWidth / 2, ptIns.Y + newVPHeight / 2), 0, 0, 0);
                    ptRect.AddVertexAt(3, new Point2d(ptIns.X - newVPWidth / 2, ptIns.Y + newVPHeight / 2), 0, 0, 0);
                    Matrix3d transform = Matrix3d.Rotation(rotationAngle, new Vector3d(0, 0, 1), Point3d.Origin);
                    ptRect.TransformBy(transform);
                    ptRect.Closed = true;

                    jigUtility = new ViewportJig(ptRect);
                    jigUtility.JigOptions.Keywords.Add(keywordScale, LocalResources.IDS_PlantOrthoView_ScaleOpts, LocalResources.IDS_PlantOrthoView_ScaleDisplayOpts);
                    jigUtility.JigOptions.Keywords.Add(keywordRotate, LocalResources.IDS_PlantOrthoView_RotateOpts, LocalResources.IDS_PlantOrthoView_RotateDisplayOpts);
                    jigUtility.JigOptions.Keywords.Add(keywordExisting, LocalResources.IDS_PlantOrthoView_ExistingOpts, LocalResources.IDS_PlantOrthoView_ExistingDisplayOpts);
                    if (!bFirstTime)
                    {
                        jigUtility.JigOptions.Keywords.Add(keywordUndo, LocalResources.IDS_PlantOrthoView_UndoOpts, LocalResources.IDS_PlantOrthoView_UndoDisplayOpts);
                    }
                    // After the drag, ptIns is set to the jig position plus half the width and
                    // height.
                    prRes = m_orthoDocEditor.Drag(jigUtility);

                    ptIns = new Point3d(jigUtility.Position.X + newVPWidth / 2, jigUtility.Position.Y + newVPHeight / 2, jigUtility.Position.Z);
                }
                if (PromptStatus.Keyword == prRes.Status)
                {
                    if (prRes.StringResult == keywordScale)
                    {
                        double prevScale = newScale;
                        if (this.GetScaleInput(prevScale, out newScale))
                        {
                            // Scale changes smaller than 1e-05 are ignored and not recorded.
                            // Otherwise the viewport size scales by new over old: 0.5 to 0.25
                            // turns a width of 10 into 5.
                            if (Math.Abs(prevScale - newScale) > 1e-05)
                            {
                                if (bFirstTime)
                                {
                                    bFirstTime = false;
                                }
                                Dictionary<string, double> viewportData = new Dictionary<string, double>();
                                viewportData["newScale"] = prevScale;
                                viewportData["newVPWidth"] = newVPWidth;
                                viewportData["newVPHeight"] = newVPHeight;
                                KeyValuePair<string, Dictionary<string, double>> undoKeyValue = new KeyValuePair<string, Dictionary<string, double>>(keywordScale, viewportData);
                                undoStack.Push(undoKeyValue);

                                newVPWidth = newVPWidth * (newScale / prevScale);
                                newVPHeight = newVPHeight * (newScale / prevScale);
                            }
                        }
                    }
                    else if (prRes.StringResult == keywordRotate)
                    {
                        double prevAngle = angle;
                        if (GetRotateInput(prevAngle, out angle))
                        {
                            // The angle is entered in degrees and stored in radians: 30 gives
                            // about 0.5236. Changes smaller than 1e-05 are ignored.
                            if (Math.Abs(prevAngle - angle) > 1e-05)
                            {
                                if (bFirstTime)
                                {
                                    bFirstTime = false;
                                }
                                Dictionary<string, double> viewportData = new Dictionary<string, double>();
                                viewportData["angleDegreeValue"] = prevAngle;
                                KeyValuePair<string, Dictionary<string, double>> undoKeyValue = new KeyValuePair<string, Dictionary<string, double>>(keywordRotate, viewportData);
                                undoStack.Push(undoKeyValue);

                                rotationAngle = angle / 180 * Math.PI;
                            }
                        }
                    }
                    else if (prRes.StringResult == keywordExisting)
                    {
                        // The previous id and size are saved because GetExistingViewport
                        // overwrites these out values even when it fails.
                        ObjectId prevVportId = viewportId;
                        double prevVportWidth = newVPWidth;
                        double prevVportHeight = newVPHeight;
                        double vpScaleLockValue = 0.0;
                        Point3d vpCenter;
                        // On success the picked viewport's size, id and scale are used, and its
                        // scale becomes both newScale and newVPScale.
                        if (UIUtils.GetExistingViewport(out viewportId, out newVPWidth, out newVPHeight, out vpScaleLockValue, out vpCenter, UIUtils.EditType.Unknown))
                        {
                            if (bFirstTime)
                            {
                                bFirstTime = false;
                            }
                            Dictionary<string, double> viewportData = new Dictionary<string, double>();
                            // Viewport ids are stored in the double-valued undo dictionary as
                            // their 64-bit pointer value, with 0 for a null id.
                            viewportData["viewportId"] = prevVportId == ObjectId.Null ? 0 : prevVportId.OldIdPtr.ToInt64();
                            viewportData["newVPWidth"] = prevVportWidth;
                            viewportData["newVPHeight"] = prevVportHeight;
                            viewportData["newScale"] = newScale;
                            viewportData["newVPScale"] = newVPScale;
                            KeyValuePair<string, Dictionary<string, double>> undoKeyValue = new KeyValuePair<string, Dictionary<string, double>>(keywordExisting, viewportData);
                            undoStack.Push(undoKeyValue);

                            newScale = vpScaleLockValue;
                            newVPScale = vpScaleLockValue;
                        }
                        else
                        {
                            // Failure restores the id and size saved above.
                            viewportId = prevVportId;
                            newVPWidth = prevVportWidth;
                            newVPHeight = prevVportHeight;
                        }
                    }
                    else if (prRes.StringResult == keywordUndo)
                    {
                        //
                        // undo - get previous values
                        //
                        if (undoStack.Count > 0)
                        {
                            // Each entry restores only the values its keyword changed. A non-zero
                            // stored pointer value is turned back into an ObjectId.
                            KeyValuePair<string, Dictionary<string, double>> undoKeyValue = undoStack.Pop();

                            if (undoKeyValue.Key == keywordScale)
                            {
                                newScale = undoKeyValue.Value["newScale"];
                                newVPWidth = undoKeyValue.Value["newVPWidth"];
                                newVPHeight = undoKeyValue.Value["newVPHeight"];
                            }
                            if (undoKeyValue.Key == keywordRotate)
                            {
                                angle = undoKeyValue.Value["angleDegreeValue"];
                                rotationAngle = angle / 180 * Math.PI;
                            }
                            if (undoKeyValue.Key == keywordExisting)
                            {
                                long vId = Convert.ToInt64(undoKeyValue.Value["viewportId"]);
                                if (vId != 0)
                                {
                                    IntPtr ptr = new IntPtr(vId);
                                    viewportId = new ObjectId(ptr);
                                }
                                else
                                {
                                    viewportId = ObjectId.Null;
                                }
                                newVPWidth = undoKeyValue.Value["newVPWidth"];
                                newVPHeight = undoKeyValue.Value["newVPHeight"];
                                newScale = undoKeyValue.Value["newScale"];
                                newVPScale = undoKeyValue.Value["newVPScale"];
                            }
                        }
                        // An empty stack hides the Undo keyword again on the next drag.
                        if (undoStack.Count < 1)
                        {
                            bFirstTime = true;
                        }
                    }
                }
                else
                {
                    // otherwise exit loop
                    break;
                }
            }

            // A click ends placement successfully; Esc and other statuses count as a cancel.
            if (PromptStatus.OK == prRes.Status)
            {
                return true;
            }
            else
            {
                UIUtils.ShowCancelWarningMsg();
            }
            CommonUIUtils.acedPostCommandPrompt();
            return false;
        }

        /// <summary>
        /// Asks for a new scale, with defaultValue as the default. Zero and an empty reply are not
        /// accepted. The "?" keyword opens a list of the drawing's annotation scales to choose
        /// from. It returns true with the value typed or chosen, and false on cancel or when the
        /// dialog is dismissed.
        /// </summary>
        bool GetScaleInput(double defaultValue, out double scaleValue)
        {
            scaleValue = defaultValue;
            PromptDoubleOptions doubOpts = new PromptDoubleOptions(LocalResources.IDS_PlantOrthoView_ScalePrompt);
            doubOpts.Keywords.Add(LocalResources.IDS_PlantOrthoView_QuesMark);
            doubOpts.DefaultValue = defaultValue;
            doubOpts.AllowNone = false;
            doubOpts.AllowZero = false;
            doubOpts.DefaultValue = defaultValue;
            PromptDoubleResult valueRes = m_orthoDocEditor.GetDouble(doubOpts);
            // Statuses other than Keyword and Cancel take valueRes.Value as the new scale.
            if (PromptStatus.Keyword != valueRes.Status && PromptStatus.Cancel != valueRes.Status)
            {
                scaleValue = valueRes.Value;
                return true;
            }
            else if (PromptStatus.Keyword == valueRes.Status)
            {
                //show up the list of annotation scale
                List<AnnotationScale> annotationScaleList = new List<AnnotationScale>();
                // The annotation scales of the sheet database fill the selection dialog.
                UIUtils.GetScaleList(m_dwgDatabase, out annotationScaleList);
                ViewScaleSelectionDialog dlg = new ViewScaleSelectionDialog(annotationScaleList, defaultValue);

                if (dlg == null)
                {
                    return false;
                }
                System.Drawing.Icon currentIcon = Autodesk.AutoCAD.Windows.Visuals.ApplicationIcon;
                dlg.ShowInTaskbar = false;
                AcadWpfApp.ShowModalWindow(AcadWpfApp.MainWindow.Handle, dlg, false);

                if (dlg.DialogResult.GetValueOrDefault())
                {
                    scaleValue = dlg.ScaleVlue;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Asks for a rotation in degrees, with zero allowed. Only an OK status gives true with the
        /// typed value; otherwise the default is left in place and false is returned.
        /// </summary>
        bool GetRotateInput(double defaultValue, out double rotateDegreeValue)
        {
            rotateDegreeValue = defaultValue;
            PromptDoubleOptions doubOpts = new PromptDoubleOptions(LocalResources.IDS_PlantOrthoView_RotatePrompt);
            doubOpts.AllowNone = false;
            doubOpts.AllowZero = true;
            doubOpts.DefaultValue = defaultValue;
            PromptDoubleResult valueRes = m_orthoDocEditor.GetDouble(doubOpts);
            if (PromptStatus.OK == valueRes.Status)
            {
                rotateDegreeValue = valueRes.Value;
                return true;
            }
            return false;
        }
        //
        // turn off certain system variables used in ortho renderings
        // this is kind of a cludge, but I have found that if the current drawing
        // is portraying the 3d info for the view you are looking at, and you
        // don't do this, you end up with incorrect visibility
        // OR - even more confusing, you sometimes see objects that are not there!
        //
        public void TurnOffSysVars()
        {
            // RegenDwgOnVarChange is switched off while the settings change and restored in
            // finally, so that flipping several display flags does not regenerate the drawing each
            // time.
            bool RegenDwgOnVarChange = settings.RegenDwgOnVarChange;
            try
            {
                // Each of PLANTPIPESILHDISPLAY, PLANTPROPMISMATCHDISPLAY, PLANTPORTDISPLAY and
                // PLANTWELDDISPLAY that is nonzero is recorded and set to 0; variables already at
                // 0 are not recorded.
                m_sysVars = new StringCollection();
                object val = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PLANTPIPESILHDISPLAY");
                if (Convert.ToInt16(val) != 0)
                {
                    m_sysVars.Add("PLANTPIPESILHDISPLAY");
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("PLANTPIPESILHDISPLAY", 0);
                }

                val = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PLANTPROPMISMATCHDISPLAY");
                if (Convert.ToInt16(val) != 0)
                {
                    m_sysVars.Add("PLANTPROPMISMATCHDISPLAY");
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("PLANTPROPMISMATCHDISPLAY", 0);
                }

                val = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PLANTPORTDISPLAY");
                if (Convert.ToInt16(val) != 0)
                {
                    m_sysVars.Add("PLANTPORTDISPLAY");
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("PLANTPORTDISPLAY", 0);
                }

                val = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PLANTWELDDISPLAY");
                if (Convert.ToInt16(val) != 0)
                {
                    m_sysVars.Add("PLANTWELDDISPLAY");
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("PLANTWELDDISPLAY", 0);
                }

                // The display flags are saved before markers and placeholders are turned off, so
                // that ResetSysVars can put them back.
                m_insulationDisplay =settings.DisplayInsulation;
                m_markerDisplay =settings.DisplayMarkers;
                m_placeHolderDisplay =settings.DisplayPlaceholder;

                settings.RegenDwgOnVarChange = false;

                if (m_markerDisplay)
                {
                    settings.DisplayMarkers = false;
                }

                if (m_placeHolderDisplay)
                {
                    settings.DisplayPlaceholder = false;
                }

                // Insulation that is hidden in the model is turned on when
                // PLANTORTHOINSULATIONMODE is greater than 0.
                if (!m_insulationDisplay)
                {
                    try
                    {
                        val = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PLANTORTHOINSULATIONMODE");
                        if (Convert.ToInt16(val) > 0)
                        {
                            settings.DisplayInsulation =true;
                        }
                    }
                    catch { }
                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                settings.RegenDwgOnVarChange = RegenDwgOnVarChange;
            }
        }
        //
        // Reset the system variables to what they were before
        // we turned them off
        //
        public void ResetSysVars()
        {
            // Undoes TurnOffSysVars, with regeneration on variable change suspended in the same
            // way. The recorded variables are written back as 1 and the saved flags are reapplied.
            bool RegenDwgOnVarChange = settings.RegenDwgOnVarChange;
            try
            {
                // Each variable recorded by TurnOffSysVars is written back as 1, and the list is
                // cleared so that a second call changes nothing.
                if ((null != m_sysVars))
                {
                    for (int nCount = 0; nCount < m_sysVars.Count; nCount++)
                    {
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable(m_sysVars[nCount], 1);
                    }
                    m_sysVars.Clear();
                }

                settings.RegenDwgOnVarChange = false;

                // The flags are cleared as they are restored, so a repeated call does not turn
                // markers or placeholders on again.
                if (m_markerDisplay)
                {
                    m_markerDisplay = false;
                    settings.DisplayMarkers = true;
                }

                if (m_placeHolderDisplay)
                {
                    m_placeHolderDisplay = false;
                    settings.DisplayPlaceholder = true;
                }

                // Insulation display goes back to the value saved by TurnOffSysVars if it has
                // changed since.
                if (m_insulationDisplay != settings.DisplayInsulation)
                {
                    settings.DisplayInsulation = m_insulationDisplay;
                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                settings.RegenDwgOnVarChange = RegenDwgOnVarChange;
            }

        }

        /// <summary>
        /// Renames a view named by the project manager settings. It returns false for other
        /// callers, on cancel, on an empty name, or when the rename fails. On success the stored
        /// view name in Commands.Settings is updated.
        /// </summary>
        public bool RenameView()
        {
            if (Commands.Invoker != Commands.InvokerSource.PM)
            {
                return false;
            }

            string sheetName = Commands.Settings.dwgSheetName;
            string viewName = Commands.Settings.dwgViewName;

            frmRenameOrthoView orthoViewRenameDlg = new frmRenameOrthoView(sheetName, viewName);
            if (null == orthoViewRenameDlg)
            {
                return false;
            }

            // set the icon
            orthoViewRenameDlg.Icon = Autodesk.AutoCAD.Windows.Visuals.ApplicationIcon;

            // just in case we are in blocked so that our dialog does not appear in the taskbar
            orthoViewRenameDlg.ShowInTaskbar = false;

            // Shown modally over the main window, without a taskbar entry.
            AcadApp.ShowModalDialog(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, (System.Windows.Forms.Form)orthoViewRenameDlg, false);

            if(orthoViewRenameDlg.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                string newName = orthoViewRenameDlg.ViewName;
                // The new name must be non-empty and accepted by RenameExistingView before the
                // settings are changed.
                if ((!string.IsNullOrEmpty(newName)) && UIUtils.RenameExistingView(sheetName, viewName, newName))
                {
                    Commands.Settings.dwgViewName = newName;
                    return true;
                }
            }
            return false;

        }
    }
}

/*
 * Decides whether the active drawing may run a plant command by asking PnPProjectUtils which
 * project the drawing belongs to, and turns the answer into 0 (continue), 1 (another project is
 * being opened) or -1 (stop). When the drawing is unsaved or outside the project, it loads the
 * right project part (PnId or Piping), asks where to save the drawing in that part's drawing
 * folder, and passes the result to HandleFileSaveAsAndAdd. If the part is not loaded, OpenProject
 * attaches a CommandEnded handler and queues OPENPROJECT. When OPENPROJECT ends, the handler
 * detaches and re-enters the save/add step, and the shared static isResume flag skips the repeat
 * Yes/No prompt. A separate routine checks pending cloud drawings against server-side additions: a
 * name clash throws, and a guid clash replaces the drawing.
 */
namespace Autodesk.ProcessPower.PnPUtilMgd
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.ApplicationServices.Core;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.ProcessPower.DataObjects.Synchronization;
    using Autodesk.ProcessPower.ProjectManager;
    using Autodesk.ProcessPower.PnPUtilMgd.Properties;

    using ProjectManager = Autodesk.ProcessPower.ProjectManager;
    using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

    public partial class CheckDwgInProject
    {
        /// <summary>
        /// Both out values start empty, so only the ortho branch (which sets sProjectPartName) and
        /// the helper calls can leave anything in them. Belongs gives 0. Other-project gives 1 only
        /// if the user agrees, the project file exists and the re-check then reports Belongs. Every
        /// other outcome, including no active document, is -1.
        /// </summary>
        public static int DoesCurrentDwgBelongtoCurrentProject(out string sProjectPartName, out string sOtherProject)
        {
            // The chained assignment clears both outs before the null-document return, which the
            // compiler requires for out parameters.
            sOtherProject = sProjectPartName = string.Empty;
            if (Application.DocumentManager.MdiActiveDocument == null)
                return -1;

            DwgProject result = PnPProjectUtils.DoesCurrentDwgBelongtoCurrentProject(out sProjectPartName, out sOtherProject);

            if (result == DwgProject.DrawingBelongsToOtherProject)
            {
                if (MessageBox.Show(string.Format(Resources.IDS_DwgBelongsToNonCurrentProject,
                    Path.GetFileName(Application.DocumentManager.MdiActiveDocument.Database.Filename), sOtherProject),
                    Resources.IDS_CHECKDWG_ALERT, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    // sOtherProject is used as a path to the other project's file, both for the
                    // existence test and as the argument to OPENPROJECT.
                    if (File.Exists(sOtherProject))
                    {
                        // The string is typed onto the command line: the command name, a newline,
                        // the project path and a newline to confirm it.
                        Application.DocumentManager.MdiActiveDocument.SendStringToExecute(
                            "_.-OPENPROJECT\n" + sOtherProject + "\n", true, false, false);

                        string sPartName, sOtherProjectFile;
                        DwgProject resultAfterSwitch = PnPProjectUtils.DoesCurrentDwgBelongtoCurrentProject(
                            out sOtherProjectFile, out sPartName);

                        // The membership check runs again right after the command is queued, and
                        // only a Belongs answer counts as a successful switch.
                        if (resultAfterSwitch != DwgProject.Belongs)
                            return -1;

                        return 1; // open another project
                    }
                    else
                    {
                        // The missing project path is appended to the message so the user sees
                        // which file could not be found.
                        MessageBox.Show(Resources.IDS_CHECKDWG_PROJECT_NOT_FOUND + sOtherProject,
                            Resources.IDS_CHECKDWG_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Resources.IDS_CHECKDWG_OPERATION_CALCELLED);
                }
                // Declining the switch, or a missing project file, ends here with -1 after the
                // message already shown.
                return -1;
            }
            else if (result == DwgProject.FileNotInProject || result == DwgProject.TemplateDrawingNotinProject)
            {
                // A temporary ortho drawing counts as belonging to the project. It reports the
                // part name "Ortho", which CommandChecking then handles in its misc/ortho/iso
                // branch.
                if (PnPProjectUtils.DoesCurrentDwgIsTempOrthoDwg())
                {
                    sProjectPartName = "Ortho";
                    return 0;
                }
                else if (PnPProjectUtils.IsCurrentDwgTemplate())
                {
                    // A template drawing that is not in the project stops the command without
                    // offering to add it.
                    return -1;
                }
                else
                {
                    // The command in progress is passed on so the handler can pick PnId or Piping
                    // when the drawing has no recorded part.
                    return HandleFileNotInProject(Application.DocumentManager.MdiActiveDocument,
                        Application.DocumentManager.MdiActiveDocument.CommandInProgress, result);
                }
            }
            else if (result == DwgProject.FileNotSaved)
            {
                return HandleFileNotSaved(Application.DocumentManager.MdiActiveDocument,
                    Application.DocumentManager.MdiActiveDocument.CommandInProgress);
            }
            else if (result == DwgProject.Belongs)
            {
                return 0;
            }
            else if (result == DwgProject.DwgBelongToCurrentProjectNotLoaded)
            {
                // The error text always cites the PnId part's project XML file, whichever part
                // failed to load.
                MessageBox.Show(Resources.IDS_CREATECONNECTION_FAILED_TO_LOAD_PROJECT_FILE +
                    PlantInstance.PlantApplication.ProjectPart("PnId").ProjectXmlFile,
                    Resources.IDS_CHECKDWG_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return -1;
            }

            // Any DwgProject value not handled above stops the command.
            return -1;
        }

        /// <summary>
        /// Decides whether a command name should route to the PnId part (true) or the Piping part
        /// (false). Matching ignores case, so "P3dAnything" and "PLANTPIPEADD" give false, while
        /// "SLINE" or an unknown name gives true.
        /// </summary>
        private static bool IsPnIDCommand(string sCommand)
        {
            // for empty command, return true
            if (string.IsNullOrEmpty(sCommand))
                return true;

            // exclude all pid/piping command
            if (sCommand.StartsWith("plant", StringComparison.OrdinalIgnoreCase) ||
                sCommand.StartsWith("p3d", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // EXECUTETOOL is tested as a prefix, so any name starting with it is routed to Piping.
            if (sCommand.StartsWith("EXECUTETOOL", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // exclude speceditor command and SDNFEXPORT
            if (string.Compare(sCommand, "specviewer", StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(sCommand, "SDNFEXPORT", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return false;
            }

            // exclude "INTEROPPLACEPIPE", "INTEROPPLACEPART"
            if (string.Compare(sCommand, "INTEROPPLACEPIPE", StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(sCommand, "INTEROPPLACEPART", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// These two delegate fields are shared by every document. oDoc_CommandEnded_Common removes
        /// exactly these instances once OPENPROJECT has ended.
        /// </summary>
        private static CommandEventHandler openProjectCallback_Pnid = new CommandEventHandler(oDoc_CommandEnded_Pnid);
        private static CommandEventHandler openProjectCallback_Piping = new CommandEventHandler(oDoc_CommandEnded_Piping);

        /// <summary>
        /// A null document is ignored, and then no handler is attached and no command is queued.
        /// </summary>
        private static void OpenProject(Document oDoc, bool bPnid)
        {
            if (oDoc == null)
                return;

            if (bPnid)
            {
                // common practice: register a target command ended event handler, then check to see wether or not user 
                // actually finish opening project, in the event handler, if the project has been opened, unregister
                // the event handler and handle drawing file not save / not in project
                oDoc.CommandEnded += openProjectCallback_Pnid;
            }
            else
            {
                // Piping mode uses its own handler, so the re-check after opening targets the
                // "Piping" part.
                oDoc.CommandEnded += openProjectCallback_Piping;
            }

            // The handler is attached before OPENPROJECT is queued so that the end of that command
            // is seen. This method returns before the user finishes, so callers return -1 and let
            // the handler carry on.
            oDoc.SendStringToExecute("_.OPENPROJECT\n", true, false, false);
        }

        // returns: 0, continue executing command; 1 -- need to resume call to this command after user has completed some activity, without executing
        // this current command; -1, don't execute current command, but also don't execute follow-up;
        private static volatile bool isResume = false;
        /// <summary>
        /// On a resumed pass, isResume is consumed and the answer counts as Yes. Otherwise the user
        /// is asked whether to save. A Yes runs through these steps: choose a part, make sure it is
        /// loaded, get a file name, force a .dwg extension, create the folder, reject a title
        /// already in use, drop any stale record, and hand off to HandleFileSaveAsAndAdd.
        /// </summary>
        private static int HandleFileNotSaved(Document oDoc, string sCmdName)
        {
            DialogResult userPressed;
            // The flag is cleared the moment it is read, so only one later call skips the prompt.
            if (isResume)
            {
                isResume = false;
                userPressed = DialogResult.Yes;
            }
            else
            {
                userPressed = MessageBox.Show(Resources.IDS_CHECKDWG_SAVE_DRAWING, Resources.IDS_CHECKDWG_ALERT,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            }

            if (userPressed == DialogResult.Yes)
            {
                bool bIsPnid = false;
                // A null or empty command name also counts as PnId here. The handler passes
                // "SLINE" for PnId and "PLANTPIPEADD" for Piping, so the part chosen on resume
                // matches the part just opened.
                if (IsPnIDCommand(sCmdName))
                    bIsPnid = true;

                // first, make sure part is loaded
                var proj = PlantInstance.PlantApplication.ProjectPart(bIsPnid ? "PnId" : "Piping");
                if (proj == null || !proj.Isloaded())
                {
                    // The project is opened asynchronously. Setting isResume right after lets the
                    // CommandEnded handler re-enter this method, or HandleFileNotInProject, which
                    // uses the same flag, without asking again.
                    OpenProject(oDoc, bIsPnid);
                    isResume = true; // make sure command resumes after opening project
                    return -1;
                }

                // second, make sure part is loaded after command(unavoidable)
                proj = PlantInstance.PlantApplication.ProjectPart(bIsPnid ? "PnId" : "Piping");
                if (!proj.Isloaded())
                {
                    oDoc.Editor.WriteMessage(Resources.IDS_CHECKDWG_OPERATION_CALCELLED_NONPROJECT);
                    return -1;
                }

                // third, prompt user to save file into project structure, with this three-step got part of project
                // strings
                string strFile;
                Editor oEd = oDoc.Editor;
                // Only PLANTSTEELSETREP uses the AutoCAD SaveFileDialog, which allows any
                // extension and no URLs or FTP sites. Every other command uses the editor's
                // save-file prompt, which starts in the project drawing folder.
                if (String.Compare(oEd.Document.CommandInProgress, "PLANTSTEELSETREP", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    Autodesk.AutoCAD.Windows.SaveFileDialog.SaveFileDialogFlags nFilter =
                        Autodesk.AutoCAD.Windows.SaveFileDialog.SaveFileDialogFlags.AllowAnyExtension |
                        Autodesk.AutoCAD.Windows.SaveFileDialog.SaveFileDialogFlags.NoUrls |
                        Autodesk.AutoCAD.Windows.SaveFileDialog.SaveFileDialogFlags.NoFtpSites;
                    // The initial file is the project drawing folder joined to the document name
                    // with a backslash.
                    string initialFile = proj.ProjectDwgDirectory + "\\" + oDoc.Name;
                    Autodesk.AutoCAD.Windows.SaveFileDialog fileDialog = new Autodesk.AutoCAD.Windows.SaveFileDialog("Save Drawing As", initialFile,
                        "dwg", "PnPProjectSetupSaveDWGDialog", nFilter);
                    if (fileDialog.ShowDialog() == DialogResult.OK)
                    {
                        strFile = fileDialog.Filename;
                    }
                    else
                    {
                        oDoc.Editor.WriteMessage(Resources.IDS_CHECKDWG_OPERATION_CALCELLED_NONPROJECT);
                        return -1;
                    }
                }
                else
                {
                    PromptSaveFileOptions opts = new PromptSaveFileOptions("Save Drawing As");
                    opts.DialogCaption = Resources.IDS_CHECKDWG_SAVE_DRAWING_AS;
                    opts.InitialDirectory = proj.ProjectDwgDirectory;
                    opts.InitialFileName = oDoc.Name;
                    opts.AllowUrls = false;
                    opts.Filter = Resources.IDS_SAVEDWG_FILTER;
                    opts.FilterIndex = 0;

                    PromptFileNameResult res = oEd.GetFileNameForSave(opts);

                    if (res.Status == PromptStatus.OK)
                    {
                        strFile = res.StringResult;
                    }
                    else
                    {
                        oDoc.Editor.WriteMessage(Resources.IDS_CHECKDWG_OPERATION_CALCELLED_NONPROJECT);
                        return -1;
                    }
                }

                // Forces a .dwg extension. For example, "Unit1.dxf" becomes "Unit1.dwg", "Unit1"
                // becomes "Unit1.dwg", and "Unit1.DWG" is kept because the comparison ignores
                // case.
                if (Path.HasExtension(strFile))
                {
                    if (String.Compare(Path.GetExtension(strFile), ".dwg", StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        strFile = Path.ChangeExtension(strFile, ".dwg");
                    }
                }
                else
                {
                    strFile += ".dwg";
                }

                // The chosen folder may lie outside the project drawing folder; it is created if
                // missing.
                string sSaveDwgPath = Path.GetDirectoryName(strFile);
                if (!Directory.Exists(sSaveDwgPath))
                {
                    try
                    {
                        Directory.CreateDirectory(sSaveDwgPath);
                    }
                    catch (Exception e)
                    {
                        // A failure to create the folder is shown with the exception message and
                        // stops the command.
                        MessageBox.Show(Resources.IDS_CHECKDWG_ERROR + ": " + e.Message, Resources.IDS_CHECKDWG_ERROR_FOLDER,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return -1;
                    }
                }

                // The drawing title is the file name without its extension, e.g. "Unit1" for
                // "...\\Unit1.dwg".
                string strDwgTitle = Path.GetFileNameWithoutExtension(strFile);
                string sDrawingAfile = null;
                if (PnPProjectUtils.DoesDwgTitleExistInProject(proj, strDwgTitle, ref sDrawingAfile))
                {
                    // A title already in the project is accepted only when the existing record
                    // points at this same path (ignoring case); otherwise the save is refused.
                    if (!String.Equals(strFile, sDrawingAfile, StringComparison.OrdinalIgnoreCase))
                    {
                        MessageBox.Show(string.Format(Resources.IDS_DwgTitleAlreadyExists, strDwgTitle), Resources.IDS_CHECKDWG_ERROR,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return -1;
                    }
                }

                try
                {
                    // Clears any existing project record for the target path before adding. An
                    // exception here is ignored so the save can still proceed.
                    PnPProjectUtils.RemoveDrawing(strFile);
                }
                catch
                {
                }
                // prompt user to save and add it to project
                return HandleFileSaveAsAndAdd(oDoc, strFile, string.Empty, proj);
            }
            else
            {
                oDoc.Editor.WriteMessage(Resources.IDS_CHECKDWG_OPERATION_CALCELLED_NONPROJECT);
                return -1;
            }
        }

        /// <summary>
        /// Works like HandleFileNotSaved with the same isResume rule. It differs in four ways: it
        /// refuses wblocked plant drawings, prefers the part last recorded for the document over
        /// the command name, takes the title from the project database when it can, and saves under
        /// the document's existing file name in the project drawing folder.
        /// </summary>
        private static int HandleFileNotInProject(Document oDoc, string sCmdName, DwgProject result)
        {
            DialogResult userPressed;
            if (isResume)
            {
                isResume = false;
                userPressed = DialogResult.Yes;
            }
            else
            {
                userPressed = MessageBox.Show(Resources.IDS_AddDrawingToCurrentProject, Resources.IDS_CHECKDWG_ALERT,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            }

            if (userPressed == DialogResult.Yes)
            {
                // A wblocked plant drawing cannot be added, so an error is shown and the command
                // stops before any project is touched.
                if (PnPProjectUtils.IsPlantDrawingWblocked(oDoc))
                {
                    userPressed = MessageBox.Show(string.Format(Resources.IDS_WblockedPlantDrawing, oDoc.Name),
                                        Resources.IDS_CHECKDWG_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return -1;
                }

                bool bIsPnid = false;
                Project proj = null;
                // prompt user to open project if part project is not loaded
                // first, let try lastActivedProjectPart
                string lastActivedPart = PnPProjectUtils.GetDocumentProjectPartType(oDoc);

                // The command name decides the part only when the document has no recorded part.
                if (string.IsNullOrEmpty(lastActivedPart))
                {
                    if (IsPnIDCommand(sCmdName))
                        bIsPnid = true;
                }
                else
                {
                    // When a recorded part exists, bIsPnid stays false. If this lookup returns
                    // null, the fallback below picks "Piping", and OpenProject is given the Piping
                    // handler.
                    proj = PlantInstance.PlantApplication.ProjectPart(lastActivedPart);
                }

                if (proj == null)
                {
                    proj = PlantInstance.PlantApplication.ProjectPart(bIsPnid ? "PnId" : "Piping");
                }

                // The part is not ready, so the project is opened and isResume is set. The
                // CommandEnded handler then repeats this method without the prompt.
                if (proj == null || !proj.Isloaded())
                {
                    OpenProject(oDoc, bIsPnid);
                    isResume = true; // make sure command resumes after opening project
                    return -1;
                }

                // use drawing title, if exists,
                Project drawingProj = null;

                // only use lastActivedPart, if it's not empty
                if (!string.IsNullOrEmpty(lastActivedPart))
                {
                    drawingProj = PlantInstance.PlantApplication.ProjectPart(lastActivedPart);
                }

                // A title stored in the recorded part's database is used first. If there is none,
                // or that part is not loaded, the file name without extension is used, e.g. "Pump"
                // for "Pump.dwg".
                string drawingTitle = string.Empty;
                if (drawingProj != null && drawingProj.Isloaded())
                {
                    drawingTitle = PnPProjectUtils.GetDwgTitleFromProjectDataBase(drawingProj, oDoc.Name);
                }
                if (string.IsNullOrEmpty(drawingTitle))
                {
                    drawingTitle = Path.GetFileNameWithoutExtension(oDoc.Name);
                }

                // second, prompt user to save file into project structure, with this three-step got part of project
                // string
                if (proj != null && proj.Isloaded())
                {
                    string sDrawingAfile = null;
                    if (PnPProjectUtils.DoesDwgTitleExistInProject(proj, drawingTitle, ref sDrawingAfile))
                    {
                        // The title may already belong to this same document (case-insensitive
                        // path match). Any other file holding it blocks the add.
                        if (!String.Equals(oDoc.Name, sDrawingAfile, StringComparison.OrdinalIgnoreCase))
                        {
                            MessageBox.Show(string.Format(Resources.IDS_DwgTitleAlreadyExists, drawingTitle), Resources.IDS_CHECKDWG_ERROR,
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return -1;
                        }
                    }

                    try
                    {
                        // Template drawings skip the removal of an existing record; other drawings
                        // have their current path cleared first, ignoring failures.
                        if (result != DwgProject.TemplateDrawingNotinProject)
                        {
                            PnPProjectUtils.RemoveDrawing(oDoc.Name);
                        }
                    }
                    catch
                    {
                    }

                    string savedDwg = string.Empty;
                    string name = Path.GetFileName(oDoc.Name);
                    // Only the file name is kept: a document Pump.dwg in any folder is targeted at
                    // Pump.dwg inside the project drawing folder.
                    savedDwg = Path.Combine(proj.ProjectDwgDirectory, name);

                    // prompt user to save and add it to project
                    return HandleFileSaveAsAndAdd(oDoc, savedDwg, drawingTitle, proj);
                }
                else
                {
                    oDoc.Editor.WriteMessage(Resources.IDS_CHECKDWG_OPERATION_CALCELLED_NONPROJECT);
                    return -1;
                }
            }
            else
            {
                oDoc.Editor.WriteMessage(Resources.IDS_CHECKDWG_OPERATION_CALCELLED_NONPROJECT);
                return -1;
            }
        }

        /// <summary>
        /// Runs after every command on the document but acts only when OPENPROJECT ends; the
        /// upper-cased global name is compared. The handler is then detached whether or not the
        /// project opened, so it fires once per OpenProject call.
        /// </summary>
        private static void oDoc_CommandEnded_Common(object sender, CommandEventArgs e, CommandEventHandler handler, string projectPartName, string handleFileCommandName)
        {
            if (e.GlobalCommandName.ToUpper() != "OPENPROJECT")
            {
                return;
            }

            ((Document)sender).CommandEnded -= handler;
            // The follow-up works on the active document rather than the sender.
            Autodesk.AutoCAD.ApplicationServices.Document oDoc = Application.DocumentManager.MdiActiveDocument;
            if (oDoc == null)
            {
                return;
            }

            Autodesk.ProcessPower.ProjectManager.Project proj = Autodesk.ProcessPower.PlantInstance.PlantApplication.ProjectPart(projectPartName);
            // If the user cancelled OPENPROJECT or the part is still not loaded, nothing more
            // happens, and isResume stays set for the next call.
            if (proj != null && proj.Isloaded())
            {
                string sProjectFile = string.Empty;
                string sProjectPartName = string.Empty;
                // Only FileNotSaved and FileNotInProject are re-handled. The representative
                // command name picks the part, and the return values are ignored because no
                // command is waiting on them.
                DwgProject result = PnPProjectUtils.DoesCurrentDwgBelongtoCurrentProject(out sProjectPartName, out sProjectFile);
                if (result == DwgProject.FileNotSaved)
                {
                    HandleFileNotSaved(oDoc, handleFileCommandName);
                }
                else if (result == DwgProject.FileNotInProject)
                {
                    HandleFileNotInProject(oDoc, handleFileCommandName, result);
                }
            }
        }

        private static void oDoc_CommandEnded_Piping(object sender, CommandEventArgs e)
        {
            // "PLANTPIPEADD" starts with "plant", so IsPnIDCommand gives false and the re-entered
            // handlers choose the Piping part.
            oDoc_CommandEnded_Common(sender, e, openProjectCallback_Piping, "Piping", "PLANTPIPEADD");
        }

        private static void oDoc_CommandEnded_Pnid(object sender, CommandEventArgs e)
        {
            // "SLINE" matches none of the exclusions, so IsPnIDCommand gives true and the
            // re-entered handlers choose the PnId part.
            oDoc_CommandEnded_Common(sender, e, openProjectCallback_Pnid, "PnId", "SLINE");
        }

        /// <summary>
        /// Update any drawing in the cloud project in case of same guids found.
        /// </summary>
        /// <param name="projectFiles">The project files.</param>
        public static void UpdateDuplicateGuidFilesForCloudProject(List<PnPProjectFile> projectFiles)
        {
            // A null or empty list is a no-op. The first file's owner supplies the document
            // service used for every file.
            if (projectFiles == null || projectFiles.Count == 0)
            {
                return;
            }

            var service = projectFiles[0].OwnerProject.OwnerPlantProject.DocumentService;
            // Update all new guids in local db.
            var updateProjectFiles = new Dictionary<Autodesk.ProcessPower.ProjectManager.Project, List<PnPProjectFile>>();
            // Only files not yet added to the server and owned by the PnId or Piping part are
            // grouped, keyed by their owning project.
            foreach (var file in projectFiles)
            {
                if (!service.WasAddedToServer(file))
                {
                    if (file.OwnerProject.PartName == "PnId" || file.OwnerProject.PartName == "Piping")
                    {
                        List<PnPProjectFile> projects = null;
                        if (!updateProjectFiles.TryGetValue(file.OwnerProject, out projects))
                        {
                            projects = new List<PnPProjectFile>();
                            updateProjectFiles[file.OwnerProject] = projects;
                        }

                        projects.Add(file);
                    }
                }
            }

            foreach (var keyValue in updateProjectFiles)
            {
                var project = keyValue.Key;
                var files = keyValue.Value;

                // Check again to update duplicates locally.
                HashSet<string> newGuids = new HashSet<string>();
                HashSet<string> newFiles = new HashSet<string>();
                try
                {
                    // Each added file in the project's diff is expected to carry a Tuple whose
                    // Item1 is collected as a guid and Item2 as a file name. If fetching the diff
                    // throws, both sets stay empty and this project causes no change.
                    service.GetToLocalDiffs(project).AddedFiles.ForEach(x =>
                    {
                        var resolver = x.Data as Tuple<string, string>;
                        if (resolver != null)
                        {
                            newGuids.Add(resolver.Item1);
                            newFiles.Add(resolver.Item2);
                        }
                    });
                }
                catch (Exception)
                {
                }

                // A pending file whose name matches a server-side addition aborts the whole call.
                // Projects not yet reached are skipped, and the exception lists each clashing name
                // under "DRAWING_NAME".
                var duplicateFiles = files.Where(file => newFiles.Contains(file.Name));
                if (duplicateFiles.Count() > 0)
                {
                    throw new DocumentServiceException(
                        ErrorCode.ConflictInProject,
                        duplicateFiles.Select(x => new Tuple<string, string>("DRAWING_NAME", x.Name)).ToList(),
                        null);
                }

                // Files whose guid already appears among the server-side additions are replaced:
                // their open documents are discarded, then their entries are updated.
                var actual = files.Where(file => newGuids.Contains(file.Guid));
                if (actual.Count() != 0)
                {
                    var dwgNamesToReplace = actual.Select(dFile => dFile.AbsoluteFileName);
                    foreach (Document oDoc in Application.DocumentManager)
                    {
                        // Open documents are matched by exact string equality between
                        // Document.Name and the file's absolute path, and closed without saving.
                        if (dwgNamesToReplace.Contains(oDoc.Name))
                        {
                            oDoc.CloseAndDiscard();
                        }
                    }

                    // Entries in the caller's list are replaced in place with the result of
                    // UpdateDrawing; a null result leaves the entry unchanged.
                    for (int i = 0; i < projectFiles.Count; i++)
                    {
                        if (actual.Contains(projectFiles[i]))
                        {
                            PnPProjectFile replacement;
                            if ((replacement = projectFiles[i].OwnerProject.UpdateDrawing(projectFiles[i])) != null)
                            {
                                projectFiles[i] = replacement;
                            }
                        }
                    }
                }
            }
        }
    }
}

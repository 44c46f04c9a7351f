/*
 * Adds the 3D piping, isometric and orthographic pages to the project settings dialog and
 * registers the isometric and orthographic setup commands. When the host loads the module,
 * Initialize subscribes to project-open, settings-dialog, setup-ended and drawing-sync events.
 * When the settings dialog is raised, CreateP3dSettings caches its panel, tree and help button and
 * hooks its events. PopulateP3dTree then adds the tree nodes, and P3dTreeView_AfterSelect builds
 * each settings page the first time its node is chosen. SaveP3dSettings and CancelP3dSettings
 * write or roll back those pages. The title block attribute command and AcadApp_Idle share static
 * fields, so the attribute dialog opens only after a queued BEDIT has run.
 */
namespace Autodesk.ProcessPower.ProjectManagerUI
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using System.Windows.Forms.Integration;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.AutoCAD.Plant3D;
    using Autodesk.AutoCAD.Runtime;
    using Autodesk.ProcessPower.PnPProjectSetup;
    using Autodesk.ProcessPower.ProjectManager;
    using Autodesk.ProcessPower.DataObjects;
    using DataLinksManager = Autodesk.ProcessPower.DataLinks.DataLinksManager;
    using Autodesk.ProcessPower.PlantInstance;
    using Autodesk.ProcessPower.P3dProjectParts;
    using PnPUtil = Autodesk.ProcessPower.PnIDGUIUtil.PnPUtilClass;
    using Autodesk.ProcessPower.P3dUI;
    using Autodesk.ProcessPower.PnP3dIsoUI;
    using Autodesk.AutoCAD.ApplicationServices.Core;
    using Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup;
    using PartsRepository = PartsRepository.PartsRepository;
    using Autodesk.ProcessPower.PnP3dOrthoDrawingsUI;
    using Autodesk.ProcessPower.PnIDGUIUtil;
    using Autodesk.ProcessPower.PnP3dDataLinks;
    using Autodesk.ProcessPower.PnP3dCommonUIMgd;
    using Application = Autodesk.AutoCAD.ApplicationServices.Application;
    using Exception = System.Exception;
    // PnPProjectSetup.Util takes PnIDGUIUtil.Util's members; both namespaces are imported here.
    using Util = Autodesk.ProcessPower.PnPProjectSetup.Util;

    /// <summary>
    /// The host creates one instance as the extension application. The instance fields describe
    /// only the most recent settings dialog passed to CreateP3dSettings. Each opening of the dialog
    /// replaces them, and InitP3dUserCtrls sets the cached pages back to null. The static fields
    /// are shared by the attribute setup command and the Idle handler.
    /// </summary>
    public class PnP3dCommands : IExtensionApplication
    {
        #region Constants/Statics////////////////////////////////////////////
        /// <summary>
        /// Starts with the title block name for an empty run type. IsoTitleBlockAttributeSetup
        /// recomputes it before each use, so this first value is read only if AcadApp_Idle fires
        /// before the command has ever run.
        /// </summary>
        static string m_tbBlockRecordName = Util.GetTitleBlockSymbolName("");
        /// <summary>
        /// Set just before BEDIT is queued and cleared by AcadApp_Idle once the block editor is
        /// open. This makes one run of the command open the attribute dialog at most once through
        /// the idle path.
        /// </summary>
        static bool m_bInvokedAtrDlg = false;
        /// <summary>
        /// Guards the Idle subscription so that repeated runs of the command attach AcadApp_Idle
        /// only once. No code here removes the handler, so after the first run it is called on
        /// every idle cycle and relies on m_bInvokedAtrDlg to do nothing.
        /// </summary>
        static bool m_bIsIdleEventAdded = false;
        #endregion

        /// <summary>
        /// Called by the host when the module loads. Project-manager events are wired only if
        /// GetProjectManager returns an object at this moment. If it returns null, the setup-ended
        /// and sync handlers are not attached by this class later.
        /// </summary>
        void IExtensionApplication.Initialize()
        {
            // Each opened project resets the cached isometric run type, settings and output folder
            // through PlantApplication_CurrentProjectOpenedEvent.
            PlantApplication.CurrentProjectOpenedEvent += PlantApplication_CurrentProjectOpenedEvent;
            EditProjectSettingsDlg.Invoked += CreateP3dSettings;
            
            // GetProjectManager is called again for each subscription line, so all three handlers
            // attach to whatever object it returns on each call.
            if(ProjectManagerUI.Commands.GetProjectManager()!=null)
            { 
                ProjectManagerUI.Commands.GetProjectManager().ProjectSetupEnded += ProjectSetupEnded;
                ProjectManagerUI.Commands.GetProjectManager().SyncDrawings += SyncP3dDrawings;
                ProjectManagerUI.Commands.GetProjectManager().SyncOrthoDrawings += SyncOrthoDrawings;
            }
        }
        #region AcadIExtensionApplication Method////
        /// <summary>
        /// Reverses Initialize by removing the same handlers. The project-manager handlers are
        /// removed only if GetProjectManager still returns an object when the module unloads.
        /// </summary>
        void IExtensionApplication.Terminate()
        {
            PlantApplication.CurrentProjectOpenedEvent -= PlantApplication_CurrentProjectOpenedEvent;
            EditProjectSettingsDlg.Invoked -= CreateP3dSettings;

            if(ProjectManagerUI.Commands.GetProjectManager()!=null)
            { 
                ProjectManagerUI.Commands.GetProjectManager().ProjectSetupEnded -= ProjectSetupEnded;
                ProjectManagerUI.Commands.GetProjectManager().SyncDrawings -= SyncP3dDrawings;
                ProjectManagerUI.Commands.GetProjectManager().SyncOrthoDrawings -= SyncOrthoDrawings;
            }
        }
        #endregion
        #region Commands////
        #region DWF Output Settings for 3D drawing
        /// <summary>
        /// Has no CommandMethod attribute, so it runs only when called directly.
        /// </summary>
        public static void DWFOutPutSettings3D()
        {
            // Opens the shared DWF output settings dialog for the Piping project part, passing
            // false as the first argument.
            PnPUtil.acppDWFOutputSettingsDlg(false, "Piping");
        }
        #endregion
        #region Ortho Commands

        /// <summary>
        /// With CommandFlags.NoBlockEditor, the host rejects the command while the block editor is
        /// open. The setup work itself lives in OrthoTableSetupCommand.
        /// </summary>
        [ Autodesk.AutoCAD.Runtime.CommandMethod("PLANTORTHODWGTABLESETUP", CommandFlags.NoBlockEditor)]
        public static void OrthoDwgTableSetup()
        {
            OrthoTableSetupCommand.RunDwgTableSetup();
        }

        /// <summary>
        /// Opens the modal title block table dialog for the current isometric type. Saved values
        /// are written and tables refreshed only when the user confirms with OK.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("PLANTISOTBTABLESETUP", CommandFlags.NoBlockEditor)]
        public static void IsoTitleBlockTableSetup()
        {
            // Ends quietly when the current isometric run type does not allow this command.
            if(!IsoOrthoUtils.CommandCanBeExecuted("Iso"))
            {
                return;
            }
            // An empty or null type means no isometric style is current, so nothing can be loaded
            // or edited.
            string iType = IsometricConfigureTitleBlockUserControl.GetCurrentIsotype();
            if(string.IsNullOrEmpty(iType))
            {
                return;
            }
            // Loads that type's settings before the dialog is built, so the dialog reads and edits
            // the settings of the chosen type.
            PnPIsoSettingsAccess.Load(iType);
            IsoTBTableSetupDlg objIsoTableSetup = new IsoTBTableSetupDlg(iType,false);
            // A modal dialog blocks until it closes. Any result other than OK, such as Cancel or
            // closing the window, drops the edits because SaveSettings is never reached.
            if(Application.ShowModalDialog(Application.MainWindow.Handle,objIsoTableSetup)!=System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            // Tables are updated from the template only after the settings are saved, so the
            // update works from the newly saved values.
            objIsoTableSetup.SaveSettings();
            ISOUIUtils.UpdateTablesFromTemplate(true);
        }

        /// <summary>
        /// Opens the themes dialog modelessly, so the command ends while the dialog stays open.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("PLANTISOTHEMESSETUP", CommandFlags.NoBlockEditor)]
        public static void IsoThemesSetup()
        {
            if(!IsoOrthoUtils.CommandCanBeExecuted("Iso"))
            {
                return;
            }
            // GetInstance supplies the dialog object. A null result ends the command without
            // showing anything.
            IsoThemesDlg objIsoThemesDlg=IsoThemesDlg.GetInstance();
            if(objIsoThemesDlg ==null)
            {
                return;
            }
            Application.ShowModelessDialog(Application.MainWindow.Handle, objIsoThemesDlg);
        }

        /// <summary>
        /// Unlike the other setup commands here, this one is flagged Modal instead of
        /// NoBlockEditor, so it can start inside the block editor. It gets the title block into the
        /// block editor and then shows the attribute setup form, either directly or through
        /// AcadApp_Idle.
        /// </summary>
        [CommandMethod("PLANTISOTBATTRIBUTESETUP", CommandFlags.Modal)]
        public static void IsoTitleBlockAttributeSetup()
        {
            // Return if the command is invoked by a non-supported Iso run type.
            if(!IsoOrthoUtils.CommandCanBeExecuted("Iso"))
            {
                // A non-isometric run type ends the command before any drawing state is touched.
                return;
            }

            // An open attribute form blocks a second one, so the form is never shown twice.
            if (IsometricTitleBlockAttributeSetupFrm.ATRDialogExist == true)
            {
                return;
            }

            // The command works on the active drawing. With no active drawing there is no editor
            // to prompt in and nowhere to send BEDIT.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (null == doc)
                return;

            Editor ed = doc.Editor;
            if (null == ed)
                return;
            // Sets the configuration iterators before the title block name is looked up.
            ISOUIUtils.SetConfigIterators();
            // Get the target TB block name for local b.e(blockeditor) and non-local b.e
            m_tbBlockRecordName = Util.GetTitleBlockSymbolName("Iso");

            // BLOCKEDITOR is read as a boxed short. A value of 1 means the block editor is open.
            // In that case the name check below decides whether the title block is already being
            // edited.
            if ((short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("BLOCKEDITOR") == (short)1)
            {
                // The block name comparison ignores case. A match means the title block is already
                // open for editing, so the form is shown at once and no BEDIT is queued.
                if (String.Compare(Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.BlockEditor.BlockName, m_tbBlockRecordName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // This direct path skips m_bInvokedAtrDlg, so AcadApp_Idle does not open a
                    // second form for this run.
                    IsometricTitleBlockAttributeSetupFrm objAtrSetupForm = new IsometricTitleBlockAttributeSetupFrm();
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, objAtrSetupForm);
                    return;
                }
                else
                {
                    // Another block is open in the editor. BCLOSE is queued first, and the BEDIT
                    // queued further down runs after it, so the title block opens once the current
                    // block is closed.
                    doc.SendStringToExecute("BCLOSE\r", true, false, false);
                }
            }
            else
            {
                // Check if the dwg has title block block record.
                if (!ISOUIUtils.DoesDwgContainsBR(doc, m_tbBlockRecordName))
                {
                    // Backup TB block name for non local block editor
                    m_tbBlockRecordName = "Title Block";

                    // Ask the user to insert.
                    ed.WriteMessage("\n" + Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_ISO_TB_ATR_CMD_MSG + "\n");
                    // Reached when the drawing has no block record with the title block name, so
                    // the name has already been replaced by the fallback "Title Block". The second
                    // argument adds "Insert" as a keyword, so the user can type it instead of
                    // picking an entity.
                    PromptEntityOptions promptEntOpt = new PromptEntityOptions(Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_ISO_TB_ATR_CMD_PROMPT, "Insert");
                    // The prompt result decides the next step. Cancel stops the command. The
                    // Insert keyword queues an insertion. A pick must be a block reference. Any
                    // other status, such as an error, falls through to BEDIT with the fallback
                    // name.
                    PromptEntityResult promptEntRes = ed.GetEntity(promptEntOpt);
                    if (promptEntRes.Status == PromptStatus.Cancel)
                    {
                        // Cancelling returns before m_bInvokedAtrDlg is set, so nothing is queued
                        // and the Idle handler stays inactive.
                        return;
                    }
                    if (promptEntRes.Status == PromptStatus.Keyword)
                    {
                        // Only the exact keyword "Insert" queues an insertion. Other keyword
                        // strings fall through to BEDIT with the fallback name.
                        if (promptEntRes.StringResult == "Insert")
                        {
                            // The leading underscore selects the global command name, the dot
                            // selects the built-in command, and the hyphen selects its
                            // command-line form. The INSERT string is queued before the BEDIT
                            // string below, so the block is inserted before it is opened for
                            // editing.
                            string insertTBCmd = "_.-Insert ";
                            // The name is wrapped in double quotes so that a name containing
                            // spaces, such as the fallback "Title Block", is passed as one
                            // argument.
                            insertTBCmd += "\"" + m_tbBlockRecordName + "\"";
                            insertTBCmd += "\r";
                            // SendStringToExecute only queues the text. It runs after this command
                            // returns, in order with the BEDIT string queued below.
                            doc.SendStringToExecute(insertTBCmd, true, false, false);
                        }
                    }
                    else if (promptEntRes.Status == PromptStatus.OK)
                    {
                        // Get the block name of the selected item.
                        ObjectId objId = promptEntRes.ObjectId;
                        // Receives the block name of the picked entity when it is a block
                        // reference.
                        string objBlockName = string.Empty;
                        // Picking anything that is not a block reference shows an access error and
                        // ends the command before BEDIT is queued.
                        if (ISOUIUtils.IsObjectBlockReference(doc, objId, out objBlockName) == false)
                        {
                            ISOUIUtils.ShowAccessErrorMessage(doc, "PlantIsoTBTBTitleBlockAttributeSetup", string.Empty);
                            return;
                        }
                        else if (string.IsNullOrEmpty(objBlockName) != true)
                        {
                            // The picked block becomes the block to edit. If the returned name is
                            // empty, the fallback "Title Block" is kept.
                            m_tbBlockRecordName = objBlockName;
                        }
                    }
                }
            }
            // Open BE.
            m_bInvokedAtrDlg = true;
            // Built the same way as the INSERT string: the global, built-in, command-line BEDIT
            // followed by the quoted block name and a return.
            string pCmd = "_.-BEDIT ";
            pCmd += "\"" + m_tbBlockRecordName + "\"";
            pCmd += "\r";
            // BEDIT runs only after this command ends, so the block editor is not open yet. For
            // that reason the form is opened from AcadApp_Idle and not here.
            doc.SendStringToExecute(pCmd, true, false, false);
            // Attaches the Idle handler the first time a BEDIT is queued. Later runs reuse it
            // through the m_bIsIdleEventAdded flag.
            if (m_bIsIdleEventAdded == false)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += new EventHandler(AcadApp_Idle);
                m_bIsIdleEventAdded = true;
            }
        }

        /// <summary>
        /// Also flagged NoBlockEditor. OrthoTableSetupCommand does the work for template tables.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("PLANTORTHOTEMPLATETABLESETUP", CommandFlags.NoBlockEditor)]
        public static void OrthoTemplateTableSetup()
        {
            OrthoTableSetupCommand.RunTemplateTableSetup();
        }

        /// <summary>
        /// Opens the orthographic generation settings modelessly, after the same run type check as
        /// the isometric commands.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("PLANTORTHOTEMPLATESETTINGS", CommandFlags.NoBlockEditor)]
        public static void OrthoTemplateSettings()
        {
            if(!IsoOrthoUtils.CommandCanBeExecuted("Ortho"))
            {
                return;
            }
            // GetInstance supplies the dialog. A null result ends the command without showing
            // anything.
            OrthoGenerationSettingsDlg objGenSettings = OrthoGenerationSettingsDlg.GetInstance();
            if(objGenSettings == null)
            {
                return;
            }
            Application.ShowModelessDialog(Application.MainWindow.Handle, objGenSettings);
        }
        #endregion
        #endregion
        /// <summary>
        ///Whenever the Iso title block is opened in the block editor, the Iso Title Block Attribute Setup Dialog has to be invoked automatically. 
        ///Hence the below code has been kept. 
        /// </summary>
        static void AcadApp_Idle(object sender, EventArgs e)
        {
            // Runs on every idle cycle once attached, so it does nothing unless m_bInvokedAtrDlg
            // is set and BLOCKEDITOR is above zero. If the queued BEDIT never opens the editor,
            // the flag stays set, and the form appears the next time the block editor opens for
            // any block.
            short editorStat = (short)Application.GetSystemVariable("BLOCKEDITOR");

            // Check if the block editor is open.
            if (m_bInvokedAtrDlg == true && editorStat > 0)
            {
                // Clears the flag before creating the form, so the following idle cycles do not
                // open more forms while this one is showing.
                m_bInvokedAtrDlg = false;
                // Unlike the command, this path does not check ATRDialogExist before creating the
                // form.
                IsometricTitleBlockAttributeSetupFrm objAtrSetupForm = new IsometricTitleBlockAttributeSetupFrm();
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, objAtrSetupForm);
            }
        }

        #region Project Settings////
        /// <summary>
        /// Handles EditProjectSettingsDlg.Invoked, where the sender is the dialog being opened. Any
        /// sender of another type is ignored. Each call overwrites the cached dialog and its parts,
        /// so only the latest dialog is tracked, and hooks a new set of handlers on that dialog.
        /// </summary>
        void CreateP3dSettings(object sender, EventArgs e)
        {
            m_prjSetupDlg = sender as EditProjectSettingsDlg;
            if(m_prjSetupDlg == null)
            {
                return;
            }
            // The panel receives every page built in P3dTreeView_AfterSelect. The tree and help
            // button drive page choice and help topics.
            m_userCtrlPanel = m_prjSetupDlg.UserCtrlPanel;
            m_dlgTreeView= m_prjSetupDlg.DlgTreeView;
            m_dlgHelpButton = m_prjSetupDlg.DlgHelpButton;
            //hooks
            m_prjSetupDlg.Load += P3dSettings_Load;
            m_dlgTreeView.AfterSelect += P3dTreeView_AfterSelect;
            m_dlgHelpButton.Click += P3dHelpButton_Click;
            m_prjSetupDlg.KeyDown += P3dSettings_KeyDown;
            m_prjSetupDlg.TreeViewPopulated += PopulateP3dTree;
            m_prjSetupDlg.Saved += SaveP3dSettings;
            m_prjSetupDlg.Cancelled += CancelP3dSettings;
            // Clears the page fields left by any earlier dialog, so P3dTreeView_AfterSelect builds
            // new pages inside this dialog's panel.
            InitP3dUserCtrls();
        }

        /// <summary>
        /// Raised by the project manager when project setup ends. It lets SynchDwg react to the
        /// changed project.
        /// </summary>
        private void ProjectSetupEnded(object sender)
        {
            SynchDwg.ProjectChanged();
        }

        /// <summary>
        /// Handles a drawing-sync request from the project manager. A null document is ignored.
        /// </summary>
        private void SyncP3dDrawings(object sender, SyncDwgsEventArgs e)
        {
            Document doc = e.DocumentToSync;
            if (doc == null)
            {
                return;
            }
            // The lock is held for the whole sync, because the handler writes to the drawing's
            // database from outside a command.
            using (doc.LockDocument())
            {
                SynchDwg.Execute(doc.Database);
            }

            return;
        }

        /// <summary>
        /// Synchronizes orthographic styles for one drawing. A null document is ignored.
        /// </summary>
        private void SyncOrthoDrawings(object sender, SyncDwgsEventArgs e)
        {
            Document doc = e.DocumentToSync;
            if (doc == null)
            {
                return;
            }
            // Makes the requested document active before locking it, if it is not active already.
            if (doc != Application.DocumentManager.MdiActiveDocument)
            {
                Application.DocumentManager.MdiActiveDocument = doc;
            }
            using (doc.LockDocument())
            {
                // The using block disposes the sync object even when a step throws. A database
                // that is out of date gets a full style sync, otherwise only its annotations are
                // refreshed.
                using (PlantOrthoSyncStyles syncStyles = new PlantOrthoSyncStyles(doc.Database))
                {
                    if (syncStyles.IsDatabaseOutOfDate())
                    {
                        syncStyles.ExecuteSyncStyles();
                    }
                    else
                    {
                        syncStyles.RefreshAnnotations();
                    }
                }
            }

            return;
        }

        private void P3dSettings_Load(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Save iso settings.
        /// </summary>
        void SaveIsoSettings(bool bCommit)
        {
            // If the paths page exists but has been disposed, nothing is saved, not even through
            // the settings manager. When bCommit is false, every branch below is skipped, so the
            // call does nothing.
            if(m_isometricPathsUserCtrl!= null && m_isometricPathsUserCtrl.IsDisposed)
            {
                return;
            }
            // The page saves run inside one try. A failure in one page skips the pages after it,
            // but the settings manager save in the second try is still attempted.
            try
            {
                // The paths page writes its attributes first, before the general, dimension,
                // annotation and theme pages.
                if (m_isometricPathsUserCtrl != null && bCommit == true)
                {
                    m_isometricPathsUserCtrl.SaveAttributes();
                }
                if (m_GeneralIsoSettingsUserCtrl != null && bCommit == true)
                {
                    m_GeneralIsoSettingsUserCtrl.SaveGeneralIsoSettings();
                }
                if (m_isometricDimensionsUserWPFCtrl != null && bCommit == true)
                {
                    // The first tab of the dimensions host holds the dimension settings page. Its
                    // text height is stored before the host's SaveIsoSettings is called with
                    // false.
                    IsometricDimensionSettingUserCtrl tmpDimSett = m_isometricDimensionsUserWPFCtrl.IsometricTabUserDataContent.Tabs[0] as IsometricDimensionSettingUserCtrl;
                    tmpDimSett.SaveDimensionTextHeight();
                    m_isometricDimensionsUserWPFCtrl.SaveIsoSettings(false);
                }
                if (m_isometricAnnotationUserCtrl != null && bCommit == true)
                {
                    // The annotations host keeps the piping labels at tab index 3 and the table ID
                    // labels at index 1. The as-casts skip a tab whose page is not of the expected
                    // type.
                    IsometricAnnotationPiping pipingAnnotation = m_isometricAnnotationUserCtrl.IsometricTabUserDataContent.Tabs[3] as IsometricAnnotationPiping;
                    if(pipingAnnotation != null)
                        pipingAnnotation.Save();


                    IsometricAnnotationTableID tableIDAnnotation = m_isometricAnnotationUserCtrl.IsometricTabUserDataContent.Tabs[1] as IsometricAnnotationTableID;
                    if(tableIDAnnotation !=null)
                        tableIDAnnotation.Save();


                    // The annotations host receives bCommit, which is true on this path. The
                    // dimensions and themes hosts are passed false instead.
                    m_isometricAnnotationUserCtrl.SaveIsoSettings(bCommit);
                }
                if (m_isometricThemesUserCtrl != null && bCommit == true)
                {
                    m_isometricThemesUserCtrl.SaveIsoSettings(false);
                }

            }
            catch(Exception ex)
            {
            }

            // Kept in its own try, so the collected isometric settings are still written through
            // the manager even if a page save above throws.
            try
            {
                //Save the ISO Settings
                if (PnPIsoSettingsAccess.IsoSettingsManager != null && bCommit == true)
                {
                    // Writes the isometric settings that the page saves above placed in the
                    // manager.
                    PnPIsoSettingsAccess.IsoSettingsManager.SaveIsoSettings();
                }

            }
            catch(Exception e)
            {
            }
        }

        /// <summary>
        /// Save the Ortho Settings
        /// </summary>
        void SaveOrthoSettings()
        {
            // Returns without saving if the orthographic title block page exists but has been
            // disposed. There is no commit flag. SaveP3dSettings calls this whenever the Ortho
            // part has a project file, including when e.Commit is false.
            if(m_orthographicConfigureTBUserCtrl != null && m_orthographicConfigureTBUserCtrl.IsDisposed)
            {
                return;
            }
            try
            {
                // The style defaults are saved before the title block and display settings. Either
                // page is skipped if it was never opened.
                if(m_orthoStyleDefaultSettingsUserCtrl != null)
                {
                    m_orthoStyleDefaultSettingsUserCtrl.SaveOrthoStyleDefaultSettings();
                }
                if(m_orthographicConfigureTBUserCtrl != null)
                {
                    m_orthographicConfigureTBUserCtrl.SaveOrthoTitleBlockAndDisplaySettings();
                }

            }
            catch(Exception e)
            {
            }
        }
        
        /// <summary>
        /// Handles the dialog's Saved event. First it merges the latest drawing nodes, saves the
        /// Ortho project and accepts data-link metadata. Then it saves the 3D pages, records the
        /// spec-update timestamp and saves the isometric settings. Several steps run only when
        /// e.Commit is true.
        /// </summary>
        private void SaveP3dSettings(object sender, SettingsSavedEventArgs e)
        {
            if (m_prjSetupDlg == null)
            {
                return;
            }
            try
            {
                // The Piping part gates the node merge, the Ortho save and the metadata step. If
                // that part is missing or not loaded, those steps are skipped but the page saves
                // below still run.
                ProjectManager.Project project = PlantApplication.ProjectPart("Piping");
                if (project != null && project.Isloaded() == true)
                {
                    // 060106: Synchronize Nodes from latest ProjectSetup file to avoid writing over the changes made
                    // by other dialog with the current latest ProjectSetup file
                    if (project.ProjectXmlFile != string.Empty)
                    {
                        // Skipped when the Piping project has an empty project file path.
                        Util.CopyDrawingNodesFromLatestXml(project);
                    }

                    // Also merge Ortho changes
                    Autodesk.ProcessPower.ProjectManager.Project OrthoProject = PlantApplication.ProjectPart("Ortho");
                    if (OrthoProject != null && OrthoProject.ProjectXmlFile != string.Empty)
                    {
                        // Save the Ortho Settings if any
                        SaveOrthoSettings();
                        OrthoProject.Save(OrthoProject.ProjectXmlFile);
                    }
                    // The data-link metadata is touched only when the save commits.
                    if (e.Commit == true)
                    {
                        // Save metadata changes in 3d Datalinks if any
                        DataLinksManager mgr = (DataLinksManager)(((ProjectManager.Project)project).DataLinksManager);
                        // Metadata changes are accepted only when the manager has a database and
                        // the dialog recorded a 3D database change. The flag is then cleared on
                        // every commit, even when the manager or database is missing.
                        if ((mgr != null) && (mgr.GetPnPDatabase() != null))
                        {
                            if (m_prjSetupDlg.m_bDatabase3dModified == true)
                            {
                                mgr.AcceptMetadataChanges();
                            }
                        }
                        m_prjSetupDlg.m_bDatabase3dModified = false;
                    }
                }

                // The connection, pipe bend and P&ID mapping pages are saved only on commit, and
                // only if they were opened in this dialog.
                if (m_jointsUserCtrl != null && e.Commit == true)
                {
                    m_jointsUserCtrl.SaveConfiguration();
                }

                if (m_pipeBendSettingsUserControl != null && e.Commit == true)
                {
                    m_pipeBendSettingsUserControl.SaveConfiguration();
                }

                if (m_pnidObjectMapping != null && e.Commit == true)
                {
                    m_pnidObjectMapping.SaveObjectMapping();
                }
                // The isometric title block page saves whether or not e.Commit is set.
                if (m_isometricConfigureTBUserCtrl != null)
                {
                    m_isometricConfigureTBUserCtrl.SaveSettings();
                }
                // This inner try lets a failure in the spec-update page still leave the timestamp
                // and isometric steps below running.
                try
                { 
                    if(m_specUpdateSettingsUserControl != null)
                    {
                        m_specUpdateSettingsUserControl.SaveSettings();
                    }
                }
                catch
                {
                }
                // Only a Piping part of type PipingProject with HasNewlyAddedProperty set records
                // a new spec-update timestamp. The flag is cleared right after, so one save
                // records it once.
                PipingProject pipingProject = project as PipingProject;
                if(pipingProject != null && pipingProject.HasNewlyAddedProperty)
                {
                    DateTime dateTime = DateTime.Now;
                    // The timestamp is the tick count of DateTime.Now, in 100-nanosecond units of
                    // local time, written as a decimal string.
                    string timeStamp = dateTime.Ticks.ToString();
                    pipingProject.SetProjectVariable("PnP3dSpecUpdateSettingTimeStamp", timeStamp);
                    pipingProject.HasNewlyAddedProperty = false;
                    // Once the timestamp is written, the parts repository held by the 3D
                    // data-links manager drops every cached part. Either object may be null, in
                    // which case this step is skipped.
                    DataLinksManager3d DataLinksmanager3d = pipingProject.DataLinksManager3d;
                    if(DataLinksmanager3d != null)
                    {
                        PartsRepository partsRepository = DataLinksmanager3d.ProjectPartsRepository;
                        if (partsRepository != null)
                        {
                            partsRepository.ClearAllPartsCache();
                        }
                    }
                }
                // Isometric settings are saved last, with the commit flag passed through.
                SaveIsoSettings(e.Commit);
            }
            catch(Exception ex)
            {
            }
        }

        /// <summary>
        /// F1 pressed anywhere in the dialog opens the same help topic as the Help button.
        /// </summary>
        void P3dSettings_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.KeyCode == Keys.F1)
            {
                P3dHelpButton_Click(sender, e);
            }
        }

        /// <summary>
        /// Picks a help topic from the selected node. Nodes outside the 3D, isometric and
        /// orthographic groups are left to other handlers, so nothing is shown for them. The topic
        /// falls back to "ProjectSetupDialog" when the node has no Name.
        /// </summary>
        void P3dHelpButton_Click(object sender, EventArgs e)
        {
            if (m_dlgTreeView == null)
            {
                return;
            }
            TreeNode m_currentNode = m_dlgTreeView.SelectedNode;
            if (m_currentNode == null)
            {
                return;
            }

            // Each grouping check walks from the node up to the root, so a child page is matched
            // through its group node.
            if (isUnderP3dGrouping(m_currentNode) == false && isUnderIsometricGrouping(m_currentNode) == false && isUnderOrthoGrouping(m_currentNode) == false)
            {
                return ;
            }
            string helpString = "ProjectSetupDialog";
            // The Name set when PopulateP3dTree adds a node doubles as the help topic key. For
            // example, a node added with key "ProjectSetupIsometricThemes" opens that topic.
            var nodeKey = m_currentNode.Name;
            if (!string.IsNullOrEmpty(nodeKey))
            {
                // Class definition item
                if(m_currentNode.Tag != null && m_currentNode.Tag is PnPTable)
                {
                    // If node key contains structure, then select "Steel Structure" help topic
                    if (nodeKey.StartsWith("structure", StringComparison.OrdinalIgnoreCase) || nodeKey.EndsWith("structure", StringComparison.OrdinalIgnoreCase))
                    {
                        // A class definition node tagged with a PnPTable whose Name starts or ends
                        // with "structure", in any case, gets the steel structure topic. For
                        // example, the Names "StructureMember" and "SteelStructure" both match.
                        helpString = "ProjectsetupDialogPlant3dDwgsettingsPlant3dClassdefinitionsSteelStructure";
                    }
                    // If node key is starting with "P3dLinegroup", then select Linegroup help topic instead of "Piping and Equipment" help topic
                    else if (nodeKey.StartsWith("p3dLinegroup", StringComparison.OrdinalIgnoreCase))
                    {
                        // The test ignores case, so a name such as "P3dLineGroupTable" picks the
                        // line group topic.
                        helpString = "ProjectsetupDialogPlant3dDwgsettingsPlant3dClassdefinitionsP3dlinegroup";
                    }
                    else
                    {
                        // Any other class definition table gets the piping and equipment topic.
                        helpString = "ProjectsetupDialogPlant3dDwgsettingsPlant3dClassdefinitionsPipingandequipment";
                    }
                }
                else
                {
                    // A node that is not a PnPTable class item uses its own Name as the topic.
                    helpString = nodeKey;
                }
            }
            
            HelpHookup.InvokeHelp(helpString);
            return;

        }

        /// <summary>
        /// Handles the dialog's Cancelled event. It rolls back the mapping and title block
        /// previews, deletes the folders of isometric styles created while the dialog was open, and
        /// clears the cached isometric settings.
        /// </summary>
        private void CancelP3dSettings(object sender, EventArgs e)
        {
            if (m_pnidObjectMapping != null)
            {
                m_pnidObjectMapping.CancelObjectMapping();
            }
            if (m_isometricConfigureTBUserCtrl != null)
            {
                m_isometricConfigureTBUserCtrl.ClearPreviewAndDb();
            }

            // Every known style is loaded to read IsNewCreated. Only styles created since the
            // settings were last loaded have their folders removed.
            foreach (string styleName in PnPIsoSettingsAccess.IsoSettingsManager.IsoStyleNames)
            {
                if (PnPIsoSettingsAccess.IsoSettingsManager.LoadIsoSettings(styleName).IsNewCreated == true)
                {
                    // The style folder is the isometric root path joined with the style name by a
                    // backslash.
                    DirectoryInfo isoPath = new DirectoryInfo(PnPIsoFilePathsManager.GetIsoPath() + "\\" + styleName);
                    try
                    {
                        // Deletes recursively. A failure on one folder is ignored, so the rest of
                        // the styles are still processed.
                        isoPath.Delete(true);
                    }
                    catch
                    {
                    }
                }
            }
            // Called after the loop, which needs the settings manager to list and load the styles.
            PnPIsoSettingsAccess.Clean();

            // The orthographic title block page clears its preview and database last, just like
            // the isometric one above.
            if (m_orthographicConfigureTBUserCtrl != null)
            {
                m_orthographicConfigureTBUserCtrl.ClearPreviewAndDb();
            }
        }

        /// <summary>
        /// Resets state when a new dialog is being set up. The page fields are set to null so new
        /// pages are built in the new panel, and the old pages stay with the panel of the old
        /// dialog. The three ElementHost fields are not reset here. Each is replaced when its
        /// hosted control is rebuilt.
        /// </summary>
        private void InitP3dUserCtrls()
        {
            if (m_userCtrlPanel == null)
            {
                return;
            }
            // The loaded isometric settings are cleared and the access cache cleaned, so the first
            // isometric page selected loads fresh settings.
            PnPIsoSettingsAccess.IsoSettingsManager.ClearIsoSettings();
            PnPIsoSettingsAccess.Clean();
            m_dm3dConfigUserControl= null;
            m_layerColorAssignmentUserCtrl = null;
            m_jointsUserCtrl = null;
            m_isometricConfigureTBUserCtrl = null;
            m_advanceDefaultsUserCtrl = null;
            m_GeneralIsoSettingsUserCtrl = null;
            m_isometricDimensionsUserWPFCtrl = null;
            m_isometricThemesUserCtrl = null;
            m_isometricAnnotationUserCtrl = null;
            m_isometricPathsUserCtrl = null;
            m_isometricSlopedDimensionsUserCtrl = null;
            m_isometricSetupPreviewUserCtrl = null;
            m_orthographicConfigureTBUserCtrl = null;
            m_orthoStyleDefaultSettingsUserCtrl = null;
            m_pnidObjectMapping = null;
            m_class3dPropertySettingsUserCtrl = null;
            m_pipeBendSettingsUserControl = null;
            m_specUpdateSettingsUserControl = null;
        }


        /// <summary>
        /// Handles TreeViewPopulated. It finds or creates the three group nodes by their localized
        /// text, then adds their child pages and the class definitions subtree. Returns without
        /// changes if no dialog or tree has been cached.
        /// </summary>
        private void PopulateP3dTree( object sender, EventArgs e)
        {
            if (m_prjSetupDlg == null || m_dlgTreeView == null)
            {
                return;
            }

            // BeginUpdate pauses redrawing while many nodes are added. EndUpdate below redraws the
            // tree once.
            m_dlgTreeView.BeginUpdate();

            // Look for the 3d top level node already exist or not
            TreeNode topNode3d = null, topNodeIso = null, topNodeOrtho = null;
            // Matches the group nodes by text, ignoring case. Existing group nodes are set to
            // black text.
            foreach (TreeNode m_uiNode in m_dlgTreeView.Nodes)
            {
                if (String.Compare(m_uiNode.Text, LocalResources.IDS_PS_TREENODE_PLANT3D_DWG_SETTINGS, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // 3d node exists
                    m_uiNode.ForeColor = System.Drawing.Color.Black;
                    topNode3d = m_uiNode;
                }

                if (String.Compare(m_uiNode.Text, LocalResources.IDS_PS_TREENODE_ISO_SETTINGS, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // ISO node exists
                    m_uiNode.ForeColor = System.Drawing.Color.Black;
                    topNodeIso = m_uiNode;
                }

                if (String.Compare(m_uiNode.Text, LocalResources.IDS_PS_TREENODE_ORTHO_SETTINGS, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Ortho node exists
                    m_uiNode.ForeColor = System.Drawing.Color.Black;
                    topNodeOrtho = m_uiNode;
                }

                // if all exists, no need to check the remaining nodes!
                if(topNode3d != null  && topNodeIso != null && topNodeOrtho != null)
                {
                    // Stops scanning once all three groups are found.
                    break;
                }
            }

            // Add nodes for top level if they do not exist already
            if (topNode3d == null)
            {
                // The first argument becomes the node's Name, which P3dHelpButton_Click uses as
                // its help topic. The second argument is the shown text, which
                // P3dTreeView_AfterSelect matches against.
                topNode3d = m_dlgTreeView.Nodes.Add("ProjectSetupDialogProjectSettingsPlant3DDWGSettings", LocalResources.IDS_PS_TREENODE_PLANT3D_DWG_SETTINGS);
            }
            if (topNodeIso == null)
            {
                // Added only if no top-level node already carries the isometric settings text.
                topNodeIso = m_dlgTreeView.Nodes.Add("ProjectSetupIsometricDwgSettings", LocalResources.IDS_PS_TREENODE_ISO_SETTINGS);
            }
            if (topNodeOrtho == null)
            {
                // Added only if no top-level node already carries the orthographic settings text.
                topNodeOrtho = m_dlgTreeView.Nodes.Add("ProjectSetupOrthographicDwgSettings", LocalResources.IDS_PS_TREENODE_ORTHO_SETTINGS);
            }

            // 3D'SETTINGS
            topNode3d.Nodes.Add("ProjectSetupDialogPlant3DDWGSettingsExportImportSettings", LocalResources.IDS_PS_TREENODE_EXIM_SETTINGS);
            // The child nodes are added in this order under the 3D group. The class definitions
            // node is kept in p3dClass so its subtree can be filled and sorted.
            topNode3d.Nodes.Add("ProjectSetupDialogPlant3DDWGDataManagerConfiguration", LocalResources.IDS_PS_TREENODE_PROJECT_DMCONFIG);
            topNode3d.Nodes.Add("ProjectSetupDialogPlant3DDWGSettingsLayerandColorSettings", LocalResources.IDS_PS_TREENODE_LAYER_COLOR_SETTINGS);
            topNode3d.Nodes.Add("ProjectSetupDialogPlant3DDWGSettingsPipingConnectionSettings", LocalResources.IDS_PS_TREENODE_PIPING_CONNECTION_SETTINGS);
            topNode3d.Nodes.Add("ProjectSetupDialogPlant3DDWGSettingsPipeBendSettings", LocalResources.IDS_PS_TREENODE_PLANT3D_PIPEBEND_SETTINGS);
            topNode3d.Nodes.Add("ProjectSetupDialogPlant3DDWGSettingsPIDObjectMapping", LocalResources.IDS_PNID_OBJECT_MAPPING);
            //CLASS DEFINITIONS TREEVIEW CODE CUSTOMIZATION
            TreeNode p3dClass = topNode3d.Nodes.Add("ProjectSetupDialogPlant3DDWGSettingsClassDefinitions", LocalResources.IDS_PS_TREENODE_PLANT3D_CLASS_DEFINITIONS);

            //To Enable the Spec Update Settings Node.
            topNode3d.Nodes.Add("ProjectSetupDialogPlant3DDWGSettingsSpecUpdateSettings", LocalResources.IDS_PS_TREENODE_PLANT3D_SPECUPDATE_SETTINGS);

            // ISO SETTINGS
            topNodeIso.Nodes.Add("ProjectSetupGeneralIsoSettings", LocalResources.IDS_PS_TREENODE_GENERAL_ISO_SETTINGS);
            // The isometric pages are added in this order. Their texts are the keys
            // P3dTreeView_AfterSelect uses to pick each page.
            topNodeIso.Nodes.Add("ProjectSetupIsometricIsoStyleSetup", LocalResources.IDS_PS_TREENODE_ISO_PATHS);
            topNodeIso.Nodes.Add("ProjectSetupIsometricAdvanced", LocalResources.IDS_PS_TREENODE_ISO_STYLE_DEFAULT_SETTINGS);
            topNodeIso.Nodes.Add("ProjectSetupIsometricThemes", LocalResources.IDS_PS_TREENODE_ISO_THEMES);
            topNodeIso.Nodes.Add("ProjectSetupIsometricAnnotations", LocalResources.IDS_PS_TREENODE_ISO_LABELS);
            topNodeIso.Nodes.Add("ProjectSetupIsometricDimensions", LocalResources.IDS_PS_TREENODE_ISO_DIMENSIONS);
            topNodeIso.Nodes.Add("ProjectSetupIsometricSlopesAndSkews", LocalResources.IDS_PS_TREENODE_ISO_SLOPED_LINES);
            topNodeIso.Nodes.Add("ProjectSetupIsometricTitleBlockAndDisplay", LocalResources.IDS_PS_TREENODE_ISO_CONFIGURE_TB);
            topNodeIso.Nodes.Add("ProjectSetupIsometricLivePreviewDialog", LocalResources.IDS_PS_TREENODE_ISO_PREVIEW);

            // ORTHO SETTINGS
            topNodeOrtho.Nodes.Add("ProjectSetupOrthoStyleDefaultSettings", LocalResources.IDS_PS_TREENODE_ORTHO_STYLE_DEFAULT_SETTINGS);
            // The orthographic group has two pages: style defaults and title block display.
            topNodeOrtho.Nodes.Add("ProjectSetupOrthoTitleBlockAndDisplay", LocalResources.IDS_PS_TREENODE_ORTHO_CONFIGURE_TB);

            // Class definitions subtree
            try
            {
                // Fills the class definitions subtree below p3dClass. Failures are swallowed, so
                // the tree keeps every other node even if the class list cannot be built.
                BaseUserControl.PopulateTreeViewForClass(ref m_dlgTreeView, ref p3dClass, false);
            }
            catch (Exception ex)
            {
            }
            // Only the class definitions subtree is sorted. The other children keep the order in
            // which they were added.
            m_prjSetupDlg.SortTreeView(p3dClass, true);
            m_dlgTreeView.EndUpdate();
        }

        /// <summary>
        /// Walks from the node up through its parents and returns true at the first one whose text
        /// equals the 3D group text exactly. Unlike the case-insensitive search in PopulateP3dTree,
        /// this comparison is case-sensitive. For example, a class node under Class Definitions
        /// under the 3D group returns true at its third step.
        /// </summary>
        bool isUnderP3dGrouping(TreeNode nodeSelected)
        {
            TreeNode m_currentNode = nodeSelected;
            while (m_currentNode != null)
            {
                if (m_currentNode.Text == LocalResources.IDS_PS_TREENODE_PLANT3D_DWG_SETTINGS)
                {
                    return true;
                }
                m_currentNode = m_currentNode.Parent;
            }
            return false;
        }
        /// <summary>
        /// The dialog's IsNamedTreeNode decides whether the node belongs to the 3D class
        /// definitions.
        /// </summary>
        bool Class3dTreeNode(TreeNode nodeSelected)
        {
            return EditProjectSettingsDlg.IsNamedTreeNode(nodeSelected, LocalResources.IDS_PS_TREENODE_PLANT3D_CLASS_DEFINITIONS);
        }

        /// <summary>
        /// Same parent walk as isUnderP3dGrouping, against the isometric group text.
        /// </summary>
        bool isUnderIsometricGrouping(TreeNode nodeSelected)
        {
            TreeNode m_currentNode = nodeSelected;
            while (m_currentNode != null)
            {
                if (m_currentNode.Text == LocalResources.IDS_PS_TREENODE_ISO_SETTINGS)
                {
                    return true;
                }
                m_currentNode = m_currentNode.Parent;
            }
            return false;
        }

        /// <summary>
        /// Same parent walk, against the orthographic group text.
        /// </summary>
        bool isUnderOrthoGrouping(TreeNode nodeSelected)
        {
            TreeNode m_currentNode = nodeSelected;
            while (m_currentNode != null)
            {
                if (m_currentNode.Text == LocalResources.IDS_PS_TREENODE_ORTHO_SETTINGS)
                {
                    return true;
                }
                m_currentNode = m_currentNode.Parent;
            }
            return false;
        }

        /// <summary>
        /// Hides every page this class may have created. The null-conditional calls skip pages not
        /// built yet. The WPF pages are hidden through their ElementHost containers. The dialog's
        /// own export/import page is not hidden here.
        /// </summary>
        private void HideControls()
        {
            m_pipeBendSettingsUserControl?.Hide();
            m_class3dPropertySettingsUserCtrl?.Hide();
            m_specUpdateSettingsUserControl?.Hide();
            m_dm3dConfigUserControl?.Hide();
            m_layerColorAssignmentUserCtrl?.Hide();
            m_jointsUserCtrl?.Hide();
            m_isometricConfigureTBUserCtrl?.Hide();
            m_advanceDefaultsUserCtrl?.Hide();
            m_GeneralIsoSettingsUserCtrl?.Hide();
            themeHost?.Hide();
            dimensionHost?.Hide();
            annotationHost?.Hide();
            m_isometricPathsUserCtrl?.Hide();
            m_isometricSlopedDimensionsUserCtrl?.Hide();
            m_isometricSetupPreviewUserCtrl?.Hide();
            m_orthographicConfigureTBUserCtrl?.Hide();
            m_orthoStyleDefaultSettingsUserCtrl?.Hide();
            m_pnidObjectMapping?.Hide();
        }

        /// <summary>
        /// Every selection first hides all pages, then shows at most one. Nodes outside the three
        /// groups, or selections made while the Piping part is not loaded, end with no page from
        /// this class shown.
        /// </summary>
        void P3dTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // hide all controls
            // then show based on node change
            // Purpose: before UC would never show once invoked via project setup.
            HideControls();

            // Requires the parts cached by CreateP3dSettings.
            if (m_dlgTreeView == null || m_prjSetupDlg == null || m_dlgHelpButton == null)
            {
                return;
            }

            if (isUnderP3dGrouping(e.Node) == false && isUnderIsometricGrouping(e.Node) == false && isUnderOrthoGrouping(e.Node) == false)
            {
                return;
            }

            // Opening any isometric node while no isometric type is current loads the style at the
            // index returned by FetchIsoStyleItems.
            if (PnPIsoSettingsAccess.CurrentIsoTypeSettings == null && isUnderIsometricGrouping(e.Node))
            {
                int isoStyleItemIndex;
                var isoStyleItems = IsometricPaths.FetchIsoStyleItems(out isoStyleItemIndex);
                PnPIsoSettingsAccess.Load(isoStyleItems[isoStyleItemIndex].IsoStyleName);
            }

            // A missing or unloaded Piping part ends the handler here, before the help button is
            // enabled and before any page is built.
            Autodesk.ProcessPower.ProjectManager.Project project = PlantApplication.ProjectPart("Piping");
            if(project == null || project.Isloaded() == false)
            {
                return;
            }
            m_dlgHelpButton.Enabled = true;
            
            // Nodes are matched by their text, ignoring case, and the first matching branch wins.
            // The title block and style-default branches also test the group, so each only matches
            // inside its own group. Each page is built on first selection and added to the panel
            // once. Later selections reuse it.
            if (String.Compare(e.Node.Text, LocalResources.IDS_PS_TREENODE_PROJECT_DMCONFIG, StringComparison.OrdinalIgnoreCase) == 0)//GROUP: Data Manager
            {
                // 3d datalinks data manager
                if (m_dm3dConfigUserControl == null)
                {
                    m_dm3dConfigUserControl = new DataManager3dConfigUserControl();
                    // Dock Fill makes the page fill the panel. The Size set below only holds until
                    // the panel lays the page out.
                    m_dm3dConfigUserControl.Dock = System.Windows.Forms.DockStyle.Fill;
                    m_dm3dConfigUserControl.Location = new System.Drawing.Point(0, 0);
                    m_dm3dConfigUserControl.Size = new System.Drawing.Size(679, 648);
                    m_dm3dConfigUserControl.TabIndex = 0;
                    m_dm3dConfigUserControl.Name = "m_dm3dConfigUserControl";
                    m_userCtrlPanel.Controls.Add(m_dm3dConfigUserControl);
                }
                m_dm3dConfigUserControl.BringToFront();
                // Initialize runs on every selection, not only on creation, so the page reloads
                // from the node, the project and the dialog each time it is shown.
                m_dm3dConfigUserControl.Initialize(e.Node, project, m_prjSetupDlg);
                m_dm3dConfigUserControl.Show();
            }
            else if (String.Compare(e.Node.Text, LocalResources.IDS_PS_TREENODE_LAYER_COLOR_SETTINGS, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (m_layerColorAssignmentUserCtrl == null)
                {
                    m_layerColorAssignmentUserCtrl = new LayerColorAssignmentUserCtrl();
                    m_layerColorAssignmentUserCtrl.AutoSize = true;
                    m_layerColorAssignmentUserCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
                    m_layerColorAssignmentUserCtrl.Location = new System.Drawing.Point(0, 0);
                    m_layerColorAssignmentUserCtrl.Size = new System.Drawing.Size(679, 648);
                    m_layerColorAssignmentUserCtrl.TabIndex = 16;
                    m_layerColorAssignmentUserCtrl.Name = "m_layerColorAssignmentUserCtrl";
                    m_userCtrlPanel.Controls.Add(m_layerColorAssignmentUserCtrl);
                }
                m_layerColorAssignmentUserCtrl.BringToFront();
                m_layerColorAssignmentUserCtrl.Initialize(e.Node, project);
                m_layerColorAssignmentUserCtrl.Show();
            }
            else if (String.Compare(e.Node.Text, LocalResources.IDS_PS_TREENODE_PLANT3D_PIPEBEND_SETTINGS, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (m_pipeBendSettingsUserControl == null)
                {
                    m_pipeBendSettingsUserControl = new PipeBendSettingsUserControl();
                    m_pipeBendSettingsUserControl.AutoSize = true;
                    m_pipeBendSettingsUserControl.Dock = System.Windows.Forms.DockStyle.Fill;
                    m_pipeBendSettingsUserControl.Location = new System.Drawing.Point(0, 0);
                    m_pipeBendSettingsUserControl.Size = new System.Drawing.Size(679, 648);
                    m_pipeBendSettingsUserControl.TabIndex = 0;
                    m_pipeBendSettingsUserControl.Name = "m_pipeBendSettingsUserControl";
                    m_userCtrlPanel.Controls.Add(m_pipeBendSettingsUserControl);
                }
                m_pipeBendSettingsUserControl.BringToFront();
                // The pipe bend page initializes without arguments on each selection.
                m_pipeBendSettingsUserControl.Initialize();
                m_pipeBendSettingsUserControl.Show();
            }
            else if(Class3dTreeNode(e.Node))
            {
                if (m_class3dPropertySettingsUserCtrl == null)
                {
                    m_class3dPropertySettingsUserCtrl = new Class3dPropertySettingsUserCtrl();
                    m_class3dPropertySettingsUserCtrl.AutoSize = true;
                    m_class3dPropertySettingsUserCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
                    m_class3dPropertySettingsUserCtrl.Location = new System.Drawing.Point(0, 0);
                    m_class3dPropertySettingsUserCtrl.Size = new System.Drawing.Size(679, 648);
                    m_class3dPropertySettingsUserCtrl.TabIndex = 30;
                    // Turns off validation for the class property page, so it does not take part
                    // in validation when focus moves.
                    m_class3dPropertySettingsUserCtrl.CausesValidation = false;
                    m_class3dPropertySettingsUserCtrl.Name = "m_class3dPropertySettingsUserCtrl";
                    m_userCtrlPanel.Controls.Add(m_class3dPropertySettingsUserCtrl);
                }
                m_class3dPropertySettingsUserCtrl.BringToFront();
                // The selected class node is passed in, so one page serves every class definition
                // node.
                m_class3dPropertySettingsUserCtrl.Initialize(e.Node);
                m_class3dPropertySettingsUserCtrl.Show();
                // The handler is removed before it is added, so repeated selections leave exactly
                // one EditBlockClick subscription.
                m_class3dPropertySettingsUserCtrl.EditBlockClick -= m_prjSetupDlg.m_class3dPropertySettingsUserCtrl_EditBlockClick;
                m_class3dPropertySettingsUserCtrl.EditBlockClick += m_prjSetupDlg.m_class3dPropertySettingsUserCtrl_EditBlockClick;
            } 
            else if (String.Compare(e.Node.Text, LocalResources.IDS_PS_TREENODE_PLANT3D_SPECUPDATE_SETTINGS, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (m_specUpdateSettingsUserControl == null)
                {
                    m_specUpdateSettingsUserControl = new SpecUpdateSettingsUserControl();
                    m_specUpdateSettingsUserControl.AutoSize = true;
                    m_specUpdateSettingsUserControl.Dock = System.Windows.Forms.DockStyle.Fill;
                    m_specUpdateSettingsUserControl.Location = new System.Drawing.Point(0, 0);
                    m_specUpdateSettingsUserControl.Size = new System.Drawing.Size(679, 648);
                    m_specUpdateSettingsUserControl.TabIndex = 0;
                    m_specUpdateSettingsUserControl.Name = "m_specUpdateSettingsUserControl ";
                    m_userCtrlPanel.Controls.Add(m_specUpdateSettingsUserControl);
                }
                else
                {
                    // On first creation the page is shown without a RefreshData call. Later
                    // selections reload its data here.
                    m_specUpdateSettingsUserControl.RefreshData();
                }
                m_specUpdateSettingsUserControl.BringToFront();
                m_specUpdateSettingsUserControl.Show();
            }
            else if (String.Compare(e.Node.Text, LocalResources.IDS_PS_TREENODE_PIPING_CONNECTION_SETTINGS, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (m_jointsUserCtrl == null)
                {
                    m_jointsUserCtrl = new JointsUserCtrl();
                    m_jointsUserCtrl.AutoSize = true;
                    m_jointsUserCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
                    m_jointsUserCtrl.Location = new System.Drawing.Point(0, 0);
                    m_jointsUserCtrl.Size = new System.Drawing.Size(679, 648);
                    m_jointsUserCtrl.TabIndex = 18;
                    m_jointsUserCtrl.Name = "m_jointsUserCtrl";
                    m_userCtrlPanel.Controls.Add(m_jointsUserCtrl);
                }
                m_jointsUserCtrl.BringToFront();
                m_jointsUserCtrl.Initialize(e.Node);
                m_jointsUserCtrl.Show();
            }
            else if (String.Compare(e.Node.Text, LocalResources.IDS_PS_TREENODE_ISO_PATHS, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (m_isometricPathsUserCtrl == null)
                {
                    m_isometricPathsUserCtrl = new IsometricPaths();
                    m_isometricPathsUserCtrl.AutoSize = true;
                    m_isometricPathsUserCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
                    m_isometricPathsUserCtrl.Location = new System.Drawing.Point(0, 0);
                    m_isometricPathsUserCtrl.Size = new System.Drawing.Size(679, 648);
                    m_isometricPathsUserCtrl.TabIndex = 22;
                    m_isometricPathsUserCtrl.Name = "m_isometricPathsUserCtrl";
                    m_userCtrlPanel.Controls.Add(m_isometricPathsUserCtrl);
                }
                m_isometricPathsUserCtrl.BringToFront();
                // InitializeForm and Refresh run each time the paths page is shown.
                m_isometricPathsUserCtrl.InitializeForm();
                m_isometricPathsUserCtrl.Refresh();
                m_isometricPathsUserCtrl.Show();
            }
            else if (String.Compare(e.Node.Text, LocalResources.IDS_PS_TREENODE_ISO_DIMENSIONS, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if( m_isometricDimensionsUserWPFCtrl == null)
                {
                    // The dimensions page is a WPF control hosted in an ElementHost. The panel
                    // holds the host, and that host is what is shown, hidden and brought to front.
                    m_isometricDimensionsUserWPFCtrl = new IsometricTabUserCtrl(IsometricTabTypes.Dimensions);
                    m_isometricDimensionsUserWPFCtrl.Name = "m_isometricDimensionsUserWPFCtrl";
                    dimensionHost = new ElementHost
                    {
                        Dock = System.Windows.Forms.DockStyle.Fill,
                        Child = m_isometricDimensionsUserWPFCtrl,
                        AutoSize = true,
                        Location = new System.Drawing.Point(0, 0)
                    };

                    m_userCtrlPanel.Controls.Add(dimensionHost);
                }
                // The isometric type combo box is rebuilt on each selection, so the page follows
                // the current isometric type.
                m_isometricDimensionsUserWPFCtrl.InitIsoTypeComboBox(); 
                m_isometricDimensionsUserWPFCtrl.Refresh();
                dimensionHost.Refresh();
                dimensionHost.BringToFront();
                dimensionHost.Show();
            }
            else if (String.Compare(e.Node.Text, LocalResources.IDS_PS_TREENODE_ISO_THEMES, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (m_isometricThemesUserCtrl == null)
                {
                    // The themes page uses the same WPF tab control as the dimensions page, built
                    // for the Themes tab type.
                    m_isometricThemesUserCtrl = new IsometricTabUserCtrl(IsometricTabTypes.Themes);
                    m_isometricThemesUserCtrl.Name = "m_isometricThemesUserCtrl";

                    themeHost = new ElementHost
                    {
                        Dock = System.Windows.Forms.DockStyle.Fill,
                        Child = m_isometricThemesUserCtrl,
                        AutoSize = true,
                        Location = new System.Drawing.Point(0, 0)
                    };
                    m_userCtrlPanel.Controls.Add(themeHost);
                }
                m_isometricThemesUserCtrl.InitIsoTypeComboBox();
                m_isometricThemesUserCtrl.Refresh();
                themeHost.BringToFront();
                themeHost.Show();
            }
            else if (String.Compare(e.Node.Text, LocalResources.IDS_PS_TREENODE_ISO_SLOPED_LINES, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (m_isometricSlopedDimensionsUserCtrl == null)
                {
                    m_isometricSlopedDimensionsUserCtrl = new IsometricSlopedDimensionsUserControl();
                    m_isometricSlopedDimensionsUserCtrl.AutoSize = true;
                    m_isometricSlopedDimensionsUserCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
                    m_isometricSlopedDimensionsUserCtrl.Location = new System.Drawing.Point(0, 0);
                    m_isometricSlopedDimensionsUserCtrl.Size = new System.Drawing.Size(679, 648);
                    m_isometricSlopedDimensionsUserCtrl.TabIndex = 23;
                    m_isometricSlopedDimensionsUserCtrl.MinimumSize = new System.Drawing.Size(655, 512);
                    m_isometricSlopedDimensionsUserCtrl.Name = "m_isometricSlopedDimensionsUserCtrl";
                    m_userCtrlPanel.Controls.Add(m_isometricSlopedDimensionsUserCtrl);
                }
                m_isometricSlopedDimensionsUserCtrl.BringToFront();
                m_isometricSlopedDimensionsUserCtrl.InitializeForm();
                m_isometricSlopedDimensionsUserCtrl.Show();
            }
            else if (String.Compare(e.Node.Text, LocalResources.IDS_PS_TREENODE_ISO_LABELS, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (m_isometricAnnotationUserCtrl == null)
                {
                    // Clears the annotation style blocks before the first annotations control is
                    // built for this dialog.
                    IsometricAnnotationStyleUserControl.ClearBlocks();
                    // The annotations tab layout fixes the tab indexes that SaveIsoSettings reads,
                    // 1 for table ID labels and 3 for piping labels.
                    m_isometricAnnotationUserCtrl = new IsometricTabUserCtrl(IsometricTabTypes.Annotations);
                    m_isometricAnnotationUserCtrl.Name = "m_isometricAnnotationUserCtrl";
                    
                    annotationHost = new ElementHost
                    {
                        Dock = System.Windows.Forms.DockStyle.Fill,
                        Child = m_isometricAnnotationUserCtrl,
                        AutoSize = true,
                        Location = new System.Drawing.Point(0, 0)
                    };
                    m_userCtrlPanel.Controls.Add(annotationHost);
                }
                m_isometricAnnotationUserCtrl.InitIsoTypeComboBox();
                m_isometricAnnotationUserCtrl.Refresh();
                annotationHost.BringToFront();
                annotationHost.Show();
            }
            else if(isUnderIsometricGrouping(e.Node) && String.Compare(e.Node.Text, LocalResources.IDS_PS_TREENODE_ISO_CONFIGURE_TB, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (m_isometricConfigureTBUserCtrl == null)
                {
                    m_isometricConfigureTBUserCtrl = new IsometricConfigureTitleBlockUserControl();
                    m_isometricConfigureTBUserCtrl.AutoSize = true;
                    m_isometricConfigureTBUserCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
                    m_isometricConfigureTBUserCtrl.Location = new System.Drawing.Point(0, 0);
                    m_isometricConfigureTBUserCtrl.Size = new System.Drawing.Size(679, 648);
                    m_isometricConfigureTBUserCtrl.TabIndex = 19;
                    m_isometricConfigureTBUserCtrl.MinimumSize = new System.Drawing.Size(614, 474);
                    m_isometricConfigureTBUserCtrl.Name = "m_isometricConfigureTBUserCtrl";
                    m_userCtrlPanel.Controls.Add(m_isometricConfigureTBUserCtrl);
                }
                m_isometricConfigureTBUserCtrl.BringToFront();
                m_isometricConfigureTBUserCtrl.Initialize();
                m_isometricConfigureTBUserCtrl.Show();
                // Removing then adding keeps exactly one EditBlockClick subscription to the
                // dialog's handler.
                m_isometricConfigureTBUserCtrl.EditBlockClick -= m_prjSetupDlg.m_isometricConfigureTBUserCtrl_EditBlockClick;
                m_isometricConfigureTBUserCtrl.EditBlockClick += m_prjSetupDlg.m_isometricConfigureTBUserCtrl_EditBlockClick;
            }
            else if (isUnderIsometricGrouping(e.Node) && String.Compare(e.Node.Text, LocalResources.IDS_PS_TREENODE_GENERAL_ISO_SETTINGS, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (m_GeneralIsoSettingsUserCtrl == null)
                {
                    m_GeneralIsoSettingsUserCtrl = new GeneralIsoSettingsUserControl();
                    m_GeneralIsoSettingsUserCtrl.AutoSize = true;
                    m_GeneralIsoSettingsUserCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
                    m_GeneralIsoSettingsUserCtrl.Location = new System.Drawing.Point(0, 0);
                    m_GeneralIsoSettingsUserCtrl.Size = new System.Drawing.Size(679, 648);
                    m_GeneralIsoSettingsUserCtrl.TabIndex = 30;
                    m_GeneralIsoSettingsUserCtrl.Name = "m_GeneralIsoSettingsUserCtrl";
                    m_userCtrlPanel.Controls.Add(m_GeneralIsoSettingsUserCtrl);
                }
                // The general page has no Initialize call here. It is only brought to front, shown
                // and wired for block edits.
                m_GeneralIsoSettingsUserCtrl.BringToFront();
                m_GeneralIsoSettingsUserCtrl.Show();
                m_GeneralIsoSettingsUserCtrl.EditBlockClick -= m_prjSetupDlg.m_GeneralIsoSettingsUserCtrl_EditBlockClick;
                m_GeneralIsoSettingsUserCtrl.EditBlockClick += m_prjSetupDlg.m_GeneralIsoSettingsUserCtrl_EditBlockClick;
            }
            else if (isUnderIsometricGrouping(e.Node) && String.Compare(e.Node.Text, LocalResources.IDS_PS_TREENODE_ISO_STYLE_DEFAULT_SETTINGS, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (m_advanceDefaultsUserCtrl == null)
                {
                    m_advanceDefaultsUserCtrl = new AdvanceDefaultsUserControl();
                    m_advanceDefaultsUserCtrl.AutoSize = true;
                    m_advanceDefaultsUserCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
                    m_advanceDefaultsUserCtrl.Location = new System.Drawing.Point(0, 0);
                    m_advanceDefaultsUserCtrl.Size = new System.Drawing.Size(679, 648);
                    m_advanceDefaultsUserCtrl.TabIndex = 19;
                    m_advanceDefaultsUserCtrl.MinimumSize = new System.Drawing.Size(614, 474);
                    m_advanceDefaultsUserCtrl.Name = "m_advanceDefaultsUserCtrl";
                    m_userCtrlPanel.Controls.Add(m_advanceDefaultsUserCtrl);
                }
                m_advanceDefaultsUserCtrl.BringToFront();
                // The isometric style defaults page initializes on each selection.
                m_advanceDefaultsUserCtrl.Initialize();
                m_advanceDefaultsUserCtrl.Show();
            }
            else if(String.Compare(e.Node.Text, LocalResources.IDS_PS_TREENODE_ISO_PREVIEW, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (m_isometricSetupPreviewUserCtrl == null)
                {
                    m_isometricSetupPreviewUserCtrl = new IsometricSetupPreviewUserControl();
                    m_isometricSetupPreviewUserCtrl.AutoSize = true;
                    m_isometricSetupPreviewUserCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
                    m_isometricSetupPreviewUserCtrl.Location = new System.Drawing.Point(0, 0);
                    m_isometricSetupPreviewUserCtrl.Size = new System.Drawing.Size(679, 648);
                    m_isometricSetupPreviewUserCtrl.TabIndex = 24;
                    m_isometricSetupPreviewUserCtrl.Name = "m_isometricSetupPreviewUserCtrl";
                    m_userCtrlPanel.Controls.Add(m_isometricSetupPreviewUserCtrl);
                }
                m_isometricSetupPreviewUserCtrl.BringToFront();
                // The preview page reinitializes on each selection.
                m_isometricSetupPreviewUserCtrl.InitializeForm();
                m_isometricSetupPreviewUserCtrl.Show();
            }
            else if (isUnderOrthoGrouping(e.Node) && String.Compare(e.Node.Text, LocalResources.IDS_PS_TREENODE_ORTHO_CONFIGURE_TB, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (m_orthographicConfigureTBUserCtrl == null)
                {
                    m_orthographicConfigureTBUserCtrl = new OrthographicConfigureTitleBlockUserControl();
                    m_orthographicConfigureTBUserCtrl.AutoSize = true;
                    m_orthographicConfigureTBUserCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
                    m_orthographicConfigureTBUserCtrl.Location = new System.Drawing.Point(0, 0);
                    m_orthographicConfigureTBUserCtrl.Size = new System.Drawing.Size(679, 648);
                    m_orthographicConfigureTBUserCtrl.TabIndex = 19;
                    m_orthographicConfigureTBUserCtrl.MinimumSize = new System.Drawing.Size(614, 474);
                    m_orthographicConfigureTBUserCtrl.Name = "m_orthographicsConfigureTBUserCtrl";
                    m_userCtrlPanel.Controls.Add(m_orthographicConfigureTBUserCtrl);
                }
                m_orthographicConfigureTBUserCtrl.BringToFront();
                // Rebuilt on each selection. The EditBlockClick wiring below uses the same
                // remove-then-add pattern as the other title block pages.
                m_orthographicConfigureTBUserCtrl.Initialize();
                m_orthographicConfigureTBUserCtrl.Show();
                m_orthographicConfigureTBUserCtrl.EditBlockClick -= m_prjSetupDlg.m_orthographicConfigureTBUserCtrl_EditBlockClick;
                m_orthographicConfigureTBUserCtrl.EditBlockClick += m_prjSetupDlg.m_orthographicConfigureTBUserCtrl_EditBlockClick;
            }
            else if (isUnderOrthoGrouping(e.Node) && String.Compare(e.Node.Text, LocalResources.IDS_PS_TREENODE_ORTHO_STYLE_DEFAULT_SETTINGS, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (m_orthoStyleDefaultSettingsUserCtrl == null)
                {
                    m_orthoStyleDefaultSettingsUserCtrl = new OrthoStyleDefaultSettingsUserControl();
                    m_orthoStyleDefaultSettingsUserCtrl.AutoSize = true;
                    m_orthoStyleDefaultSettingsUserCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
                    m_orthoStyleDefaultSettingsUserCtrl.Location = new System.Drawing.Point(0, 0);
                    m_orthoStyleDefaultSettingsUserCtrl.Size = new System.Drawing.Size(679, 648);
                    m_orthoStyleDefaultSettingsUserCtrl.TabIndex = 19;
                    m_orthoStyleDefaultSettingsUserCtrl.MinimumSize = new System.Drawing.Size(614, 474);
                    m_orthoStyleDefaultSettingsUserCtrl.Name = "m_orthoStyleDefaultSettingsUserCtrl";
                    m_userCtrlPanel.Controls.Add(m_orthoStyleDefaultSettingsUserCtrl);
                }
                m_orthoStyleDefaultSettingsUserCtrl.BringToFront();
                // The orthographic style defaults page initializes on each selection. Its values
                // are saved by SaveOrthoSettings.
                m_orthoStyleDefaultSettingsUserCtrl.Initialize();
                m_orthoStyleDefaultSettingsUserCtrl.Show();
            }
            else if (String.Compare(e.Node.Text, LocalResources.IDS_PNID_OBJECT_MAPPING, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (m_pnidObjectMapping == null)
                {
                    m_pnidObjectMapping = new PnIDObjectMapping();
                    m_pnidObjectMapping.AutoSize = true;
                    // GrowAndShrink lets the mapping page resize to its content, within the
                    // minimum size set below.
                    m_pnidObjectMapping.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    m_pnidObjectMapping.Dock = System.Windows.Forms.DockStyle.Fill;
                    m_pnidObjectMapping.Location = new System.Drawing.Point(0, 0);
                    m_pnidObjectMapping.Size = new System.Drawing.Size(679, 648);
                    m_pnidObjectMapping.TabIndex = 24;
                    m_pnidObjectMapping.MinimumSize = new System.Drawing.Size(655, 512);
                    m_pnidObjectMapping.Name = "m_pnidObjectMapping";
                    m_userCtrlPanel.Controls.Add(m_pnidObjectMapping);
                }
                m_pnidObjectMapping.BringToFront();
                // The mapping page initializes on each selection. CancelP3dSettings can roll back
                // its edits.
                m_pnidObjectMapping.Initialize();
                m_pnidObjectMapping.Show();

            }
            else if (String.Compare(e.Node.Text, LocalResources.IDS_PS_TREENODE_EXIM_SETTINGS, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The export/import page belongs to the dialog, not this class.
                // EnsureImpexPageLoaded builds it before it is used, and the page receives the
                // project and dialog on every selection.
                m_prjSetupDlg.EnsureImpexPageLoaded();
                m_prjSetupDlg.m_exportImportSettingsUserControl.BringToFront();
                m_prjSetupDlg.m_exportImportSettingsUserControl.Initialize(project, m_prjSetupDlg);
                m_prjSetupDlg.m_exportImportSettingsUserControl.Show();
            }

            return;
        }

        #endregion
        
        #region PlantApplication Events
        /// <summary>
        /// Each time a project opens, clears the isometric run type and output folder and loads
        /// settings for an empty type. Any exception is ignored, so opening the project goes on.
        /// </summary>
        private void PlantApplication_CurrentProjectOpenedEvent()
        {
            try
            {
                ISOUIUtils.CurrentIsoRunType = string.Empty;
                PnPIsoSettingsAccess.Load(string.Empty);
                IsoUserSettings.OutputDir = string.Empty;
            }
            catch
            {
            }
        }

        #endregion

        #region Variables

        /// <summary>
        /// Cached from the latest dialog by CreateP3dSettings: the panel that hosts the pages, the
        /// tree that selects them, and the help button.
        /// </summary>
        SplitterPanel m_userCtrlPanel = null;
        System.Windows.Forms.TreeView m_dlgTreeView = null;
        System.Windows.Forms.Button m_dlgHelpButton = null;

        //WPF UserControls
        private ElementHost themeHost = null;
        /// <summary>
        /// Hosts for the WPF dimension, theme and annotation pages. HideControls and the selection
        /// handler work on these hosts, not on the WPF controls inside them.
        /// </summary>
        private ElementHost dimensionHost = null;
        private ElementHost annotationHost = null;

        //3d configuration UI for datalinks
        private DataManager3dConfigUserControl m_dm3dConfigUserControl = null;

        //Joints
        private JointsUserCtrl m_jointsUserCtrl = null;

        //Configure Titleblock settings
        private IsometricConfigureTitleBlockUserControl m_isometricConfigureTBUserCtrl = null;

        //Advance Defaults
        private AdvanceDefaultsUserControl m_advanceDefaultsUserCtrl = null;

        //General Iso Settings
        private GeneralIsoSettingsUserControl m_GeneralIsoSettingsUserCtrl = null;


        //Dimensions Settings - now with WPF.
        private IsometricTabUserCtrl m_isometricDimensionsUserWPFCtrl = null;

        //Themes Settings - now with WPF.
        private IsometricTabUserCtrl m_isometricThemesUserCtrl = null;

        //Annotations Settings - now with WPF.
        private IsometricTabUserCtrl m_isometricAnnotationUserCtrl = null;

        //Sloped Dimensions Settings
        private IsometricSlopedDimensionsUserControl m_isometricSlopedDimensionsUserCtrl = null;

        //Paths Settings
        private IsometricPaths m_isometricPathsUserCtrl = null;

        //Preview Settings
        private IsometricSetupPreviewUserControl m_isometricSetupPreviewUserCtrl = null;

        //Configure Ortho Titleblock settings
        private OrthographicConfigureTitleBlockUserControl m_orthographicConfigureTBUserCtrl = null;

        //Ortho Style Default Settings
        private OrthoStyleDefaultSettingsUserControl m_orthoStyleDefaultSettingsUserCtrl = null;

        //Layer Color Assignments, 3dDataLinks
        private LayerColorAssignmentUserCtrl m_layerColorAssignmentUserCtrl = null;
        //Class3dProperty Settings, 3dDataLinks
        private Class3dPropertySettingsUserCtrl m_class3dPropertySettingsUserCtrl = null;
        
        //Pipe Bend Settings, 3dDataLinks
        PipeBendSettingsUserControl m_pipeBendSettingsUserControl = null;

        //Spec Update Settings
        private SpecUpdateSettingsUserControl m_specUpdateSettingsUserControl = null;
        
        //Pnid Object Mapping object
        private PnIDObjectMapping m_pnidObjectMapping = null;
        /// <summary>
        /// The settings dialog whose events are hooked. It stays null until CreateP3dSettings
        /// receives one, and until then the selection, save and tree handlers return early.
        /// </summary>
        private EditProjectSettingsDlg m_prjSetupDlg = null;

        #endregion
    }
}

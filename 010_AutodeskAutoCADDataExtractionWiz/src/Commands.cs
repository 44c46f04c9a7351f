/*
 * Registers AutoCAD commands that start data extraction and adds a routine that edits an existing
 * extraction table. The wizard command and its legacy alias build an eight-panel wizard chain and
 * finish the extraction only when the user completes it. The command-line command and its legacy
 * alias hand off to a command-line extractor. EditDataExtraction follows the data link of the
 * single implied-selected table to its DX file, resolves a relative path against the drawing's
 * folder, and loads that file's settings into an edit-mode wizard. After completion it applies the
 * table style and refreshes the linked cell. Exceptions are swallowed throughout, so a failure
 * ends with nothing done or with false.
 */
namespace Autodesk.AutoCAD.DataExtractionWizard
{
    using System;
    using System.Data;
    using System.IO;
    using System.Windows.Forms;
   
    using Autodesk.AutoCAD.Runtime;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.DataExtraction;

    /// <summary>
    /// The CommandMethod attributes can be applied to any public  member 
    /// function of any public class.
    /// The function should take no arguments and return nothing.
    /// If the method is an intance member then the enclosing class is 
    /// intantiated for each document. If the member is a static member then
    /// the enclosing class is NOT intantiated.
    /// 
    /// NOTE: CommandMethod has overloads where you can provide helpid and
    /// context menu.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// Windows shell path test; EditDataExtraction uses it to decide whether the link's
        /// connection string must be joined to the drawing's folder.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("shlwapi.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern bool PathIsRelative(string pszPath);

        /// <summary>
        /// Legacy command that redirects to the DataExtraction wizard,
        /// which extracts object data from one or more objects into a table
        /// in a drawing file
        /// </summary>
        [CommandMethod("AttributeExtractionCommands",
                       "EATTEXT", "EATTEXT",
                       CommandFlags.NoBlockEditor,
                       "DATAEXTRACTION")]
        public void LegacyRedirectGUI()
        {
            // The legacy GUI command does no work of its own; it runs exactly the same wizard as
            // DATAEXTRACTION.
            DoDataExtraction();
        }

        /// <summary>
        /// Legacy command-line alias of -DATAEXTRACTION, registered with the same group, flags and
        /// help topic as the other commands.
        /// </summary>
        [CommandMethod("AttributeExtractionCommands",
                       "-EATTEXT", "-EATTEXT",
                       CommandFlags.NoBlockEditor,
                       "DATAEXTRACTION")]
        public void LegacyRedirectCLI()
        {
            // Forwards to the -DATAEXTRACTION handler, so both command names behave identically.
            DoDxCommandLineExtraction();
        }

        /// <summary>
        /// The DataExtraction command is used to create an AcDxWizard wizard
        /// to extract object data from one or more objects into a table in a
        /// drawing file
        /// </summary>
        [CommandMethod("AttributeExtractionCommands",
                       "DATAEXTRACTION", "DATAEXTRACTION",
                       CommandFlags.NoBlockEditor,
                       "DATAEXTRACTION")]
        public static void DoDataExtraction()
        {
            // Any exception from the wizard or the extraction is swallowed, and the command ends
            // without a message.
            try
            {
                // The using block disposes the wizard manager on every exit path, including the
                // early return below.
                using (WizardManager wizardManager = new WizardManager())
                {
                    // When SaveCurrentDwgBeforeExtract returns false, the command ends before any
                    // dialog is set or any panel is built.
                    if (!wizardManager.SaveCurrentDwgBeforeExtract())
                        return;
                    
                    // The dialog is set before any panel is added, the same order used in
                    // EditDataExtraction.
                    wizardManager.SetDialog(new WizardBase());
                    // Each title is fetched once because it is used three times: as a panel's own
                    // title, as the next panel's back link, and as the previous panel's forward
                    // link.
                    string title0 = LocalResources.GetString("BeginPanel.Title");
                    string title1 = LocalResources.GetString("DefineSourcePanel.Title");
                    string title2 = LocalResources.GetString("SelectObjectPanel.Title");
                    string title3 = LocalResources.GetString("SelectPropertyPanel.Title");
                    string title4 = LocalResources.GetString("RefineDataPanel.Title");
                    string title5 = LocalResources.GetString("ChooseOutputPanel.Title");
                    string title6 = LocalResources.GetString("TableStylePanel.Title");
                    string title7 = LocalResources.GetString("FinishPanel.Title");

                    // Panels are chained by title, with arguments in the order own, previous and
                    // next. The begin panel has no previous, and the finish panel has no next and
                    // is the only one given true.
                    wizardManager.AddPanel(
                        new BeginPanel(wizardManager,
                                       title0, null, title1, false));
                    wizardManager.AddPanel(
                        new DefineSourcePanel(wizardManager,
                                              title1, title0, title2, false));
                    wizardManager.AddPanel(
                        new SelectObjectPanel(wizardManager,
                                              title2, title1, title3, false));
                    wizardManager.AddPanel(
                        new SelectPropertyPanel(wizardManager,
                                                title3, title2, title4, false));
                    wizardManager.AddPanel(
                        new RefineDataPanel(wizardManager,
                                            title4, title3, title5, false));
                    wizardManager.AddPanel(
                        new ChooseOutputPanel(wizardManager,
                                              title5, title4, title6, false));
                    wizardManager.AddPanel(
                        new TableStylePanel(wizardManager,
                                            title6, title5, title7, false));
                    wizardManager.AddPanel(
                        new FinishPanel(wizardManager,
                                        title7, title6, null, true));

                    // Finish(false) runs only when the wizard reports Complete; otherwise the
                    // manager is disposed with nothing extracted.
                    wizardManager.RunWizard();
                    if (wizardManager.Complete)
                        wizardManager.DataExtractionManager.Finish(false);
                }
            }
            catch
            {
            }
        }

        /// <summary> Implementation of the UI portion of Edit Link. 
        /// 
        /// </summary> 
        public static bool EditDataExtraction()
        {
            // The method returns true only after the table has been rewritten; every other exit,
            // including a swallowed exception, returns false.
            try
            {
                // Since we only extract one table at a time, we rely on the implied selection.

                // Not available while the block editor is open.
                bool bIsBlockEditor = Convert.ToBoolean(
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("BLOCKEDITOR"));
                // A nonzero BLOCKEDITOR value converts to true, and editing is refused while the
                // block editor is open.
                if (bIsBlockEditor)
                    return false;

                // Use the table the user has already selected.

                ObjectId tableId;
                Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                // SelectImplied reads the selection that already exists; when nothing is
                // preselected the status is not OK and the method returns false.
                PromptSelectionResult pr = ed.SelectImplied();

                if (pr.Status != PromptStatus.OK)
                    return false;

                SelectionSet sel = pr.Value;
                ObjectId[] aIds = sel.GetObjectIds();

                // Only process a single entity.
                if ((aIds.Length != 1) ||
                    (DxTableWrapper2.IsDxTable(aIds[0]) == false))
                {
                    // Two or more selected entities, or one that is not a DX table, end the edit.
                    return false;
                }
            
                tableId = aIds[0];

                // Row and column are kept outside the read transaction so the same cell can be
                // updated after the wizard closes.
                int row = 0;
                int col = 0;
                string strXLConnectionString = "";
                Database db = ExtractionManager.CurDb();
 
                // The table is only read here; it is opened for write later, in a separate
                // transaction that starts only after the wizard completes.
                using (ReadOnlyTransaction tr = new ReadOnlyTransaction(db))
                {
                    using (Table tblWrapper = (Table)tr.GetObject(tableId))
                    {
                        // The cell to follow comes from the cell sub-selection, so a table
                        // selected as a whole gives false.
                        if (tblWrapper.HasSubSelection == false)
                            return false;

                        // If the layer is locked, abort with an error
                        using (LayerTableRecord ltr = (LayerTableRecord) tr.GetObject(tblWrapper.LayerId))
                        {
                            if (ltr.IsLocked)
                            {
                                // On a locked layer the user gets a message, and the method
                                // returns before any file is opened.
                                ed.WriteMessage(
                                    LocalResources.GetString("IDS_LOCKED_LAYER_PROMPT_SINGLE"), 1);
                                return false;
                            }
                        }

                        // Read the Excel connection string from the first cell.
                        CellRange range = tblWrapper.SubSelection;
                        // Only the top-left cell of the sub-selection is used; for example,
                        // selecting rows 2–4 and columns 1–3 reads cell [2,1].
                        row = range.TopRow;
                        col = range.LeftColumn;
                        ObjectId id = tblWrapper.Cells[row, col].DataLink;
                        // A null, erased or effectively erased data link means there is nothing to
                        // edit.
                        if (id.IsNull || id.IsErased || id.IsEffectivelyErased)
                        {
                            return false;
                        }

                        using (DataLink dl = (DataLink)tr.GetObject(id))
                        {
                            // The data link's connection string is treated as the path of the DX
                            // file.
                            strXLConnectionString = dl.ConnectionString;
                            if (strXLConnectionString == null || strXLConnectionString.Length == 0)
                            {
                                return false;
                            }
                        }
                    }
                }

                // Determine the fully qualified DX File name.
                if (Commands.PathIsRelative(strXLConnectionString))
                {
                    // A relative name is joined to the drawing's folder; for example,
                    // "extract.dxe" with a drawing at C:\work\plan.dwg becomes
                    // C:\work\extract.dxe.
                    string dbFilename = DxUtil.GetDatabaseFilename(db);
                    strXLConnectionString = Path.Combine(Path.GetDirectoryName(dbFilename), 
                                                         strXLConnectionString);
                }

                // Verify that it still exists.
                FileInfo fi = new FileInfo(strXLConnectionString);
                // A missing file returns false with no message to the user.
                if (!fi.Exists) return false;

                // We must determine the settings and pass the correct parameters into the wizard manager.
                // The wizard manager will NOT do it for us.
                using (WizardManager wizardManager = new WizardManager())
                {
                    // Unlike DoDataExtraction, this path asks for no save before the wizard is set
                    // up.
                    wizardManager.SetDialog(new WizardBase());
                    ExtractionManager extract = wizardManager.DataExtractionManager;

                    // Parse the Xl Connection string. Get back DXSettings.
                    extract.ExtractionSettings = extract.LoadDxFile(strXLConnectionString);
                    // When the file cannot be turned into settings, the TemplateBad message is
                    // written to the command line and the edit stops.
                    if (null == extract.ExtractionSettings)
                    {
                        ed.WriteMessage(LocalResources.GetString("TemplateBad"));
                        return false;
                    }

                    // Each failure to open the stream closes the stream first. A file in use shows
                    // its IOException text in a dialog, an access failure shows that exception's
                    // text, and any other error ends silently.
                    try
                    {
                        extract.OpenStream(strXLConnectionString);
                    }
                    catch (IOException ioe)
                    {
                        // Cleanup state.
                        extract.CloseStream();
                        MessageBox.Show(string.Format(LocalResources.GetString("DxFileInUse"), ioe.Message),
                                        LocalResources.GetString("DxFileInUseTitle"),
                                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return false;
                    }
                    catch (UnauthorizedAccessException uae)
                    {
                        extract.CloseStream();
                        MessageBox.Show(uae.Message,
                                        LocalResources.GetString("ExtractAlert"),
                                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return false;
                    }
                    catch
                    {
                        // Cleanup state.
                        extract.CloseStream();
                        return false;
                    }

                    // These flags mark the wizard data as editing an existing file, with no new
                    // DXE file to create, before the loaded settings are applied.
                    extract.WizardData.IsEditMode = true;
                    extract.WizardData.IsCreateDxeFile = false;
                    extract.WizardData.IsUsingTemplate = true;

                    // Load the wizard from it
                    extract.WizardData.Load(extract.ExtractionSettings);

                    // No begin panel is added below, so its data is filled in here: both the DX
                    // file and the edit template point at the resolved path, and the
                    // create-template name is cleared.
                    extract.WizardData.BeginPanelData.DxFileName = strXLConnectionString;
                    extract.WizardData.BeginPanelData.CreateTemplateFileName = "";
                    extract.WizardData.BeginPanelData.EditTemplateFileName = strXLConnectionString;
                    extract.WizardData.BeginPanelData.IsUsingTemplate = false;
                    extract.WizardData.BeginPanelData.IsCreate = false;
                    // Every panel's data, from begin through table style, is flagged Dirty after
                    // loading.
                    extract.WizardData.BeginPanelData.Dirty = true;
                    extract.WizardData.SourcePanelData.Dirty = true;
                    extract.WizardData.ObjectPanelData.Dirty = true;
                    extract.WizardData.PropertyPanelData.Dirty = true;
                    extract.WizardData.RefinePanelData.Dirty = true;
                    extract.WizardData.OutputPanelData.Dirty = true;
                    extract.WizardData.TStylePanelData.Dirty = true;

                    // Add the panels
                    string title1 = LocalResources.GetString("DefineSourcePanel.Title");
                    string title2 = LocalResources.GetString("SelectObjectPanel.Title");
                    string title3 = LocalResources.GetString("SelectPropertyPanel.Title");
                    string title4 = LocalResources.GetString("RefineDataPanel.Title");
                    string title5 = LocalResources.GetString("ChooseOutputPanel.Title");
                    string title6 = LocalResources.GetString("TableStylePanel.Title");
                    string title7 = LocalResources.GetString("FinishPanel.Title");

                    // The panel list is cleared so that the seven edit panels added below are the
                    // only ones present.
                    wizardManager.Panels.Clear();

                    // Editing starts at the source panel; the output panel leads straight to the finish panel.
                    WizardPanel defineSourcePanel = new DefineSourcePanel(wizardManager, title1, null, title2, false);
                    WizardPanel selectObjectPanel = new SelectObjectPanel(wizardManager, title2, title1, title3, false);
                    WizardPanel selectPropertyPanel = new SelectPropertyPanel(wizardManager, title3, title2, title4, false);
                    WizardPanel refineDataPanel = new RefineDataPanel(wizardManager, title4, title3, title5, false);
                    WizardPanel chooseOutputPanel = new ChooseOutputPanel(wizardManager, title5, title4, title7, false);
                    // The table style panel is still added with its own links, but no panel in
                    // this chain names it as next, and the finish panel links back to the output
                    // panel.
                    WizardPanel tableStylePanel = new TableStylePanel(wizardManager, title6, title5, title7, false);
                    WizardPanel finishPanel = new FinishPanel(wizardManager, title7, title5, null, true);

                    wizardManager.AddPanel(defineSourcePanel);
                    wizardManager.AddPanel(selectObjectPanel);
                    wizardManager.AddPanel(selectPropertyPanel);
                    wizardManager.AddPanel(refineDataPanel);
                    wizardManager.AddPanel(chooseOutputPanel);
                    wizardManager.AddPanel(tableStylePanel);
                    wizardManager.AddPanel(finishPanel);

                    // Show the wizard
                    wizardManager.RunWizard();
                    // If the wizard is not completed, control leaves the using block and reaches
                    // the final return of false.
                    if (wizardManager.Complete)
                    {
                        // Apply the modifications
                        wizardManager.DataExtractionManager.Finish(false);

                        // Update the table from the wizard settings.
                        Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;
                        // A write transaction is opened on the same database that the table was
                        // read from.
                        using (Transaction tr = tm.StartTransaction())
                        {
                            // The table style is assigned only when it differs from the one in the
                            // extraction's output settings.
                            using (Table tableObj = (Table)
                                tr.GetObject(tableId, OpenMode.ForWrite))
                            {
                                // Update the default style if necessary.
                                if (tableObj.TableStyle != extract.ExtractionSettings.OutputSettings.TableStyleId)
                                    tableObj.TableStyle = extract.ExtractionSettings.OutputSettings.TableStyleId;

                                // Update the same cell.
                                tableObj.Cells[row, col].UpdateDataLink(UpdateDirection.SourceToData,
                                                                        UpdateOption.None);
                                // Without this commit, the new style and the refreshed cell would
                                // be rolled back when the transaction is disposed.
                                tr.Commit();
                            }
                        }

                        // True is returned only on this path, after the settings have been
                        // finished and the table has been committed.
                        return true;
                    }
                }
            }
            catch
            {
            }

            // Reached on an incomplete wizard or on any swallowed exception.
            return false;
        }

        // Enable command from external applications. 
        // Allow -EATTEXT to pass through to -DATAEXTRACTION.
        [CommandMethod("AttributeExtractionCommands",
                       "-DATAEXTRACTION", "-DATAEXTRACTION",
                       CommandFlags.NoBlockEditor,
                       "DATAEXTRACTION")]
        public void DoDxCommandLineExtraction()
        {
            try
            {
                // The command-line extractor runs its own prompts and extraction; any exception
                // from it is swallowed like those in the wizard commands.
                DXCommandLine dxCommandLine = new DXCommandLine();
                dxCommandLine.DoDxUiAndExtract();
            }
            catch
            {
            }
        }
    }
}

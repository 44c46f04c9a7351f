/*
 * Opening a file from the recent list, saving, Save As, exporting and closing are handled here for
 * both spec and catalog files. Handlers pick the spec or catalog path from m_ControlType, the type
 * of the active tab. The file being edited is found by asking m_TabContainer for the current path
 * and looking it up in SpecFileCollection or CatalogFileCollection. Save methods return a
 * FileSaveStatus. An eCancel from them stops close and close-all, while eSave and eNoSave let the
 * close go ahead. Migration menu handlers set this window as SpecMigration's parent and then hand
 * off with a use-case value.
 */
using Autodesk.Windows;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P3DEspecIOSpecsAndCatalogs;
using Autodesk.ProcessPower.P3DSpecAndCatalogHelper;
using Autodesk.ProcessPower.P3DStringTable;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.PartsRepository.GroupData;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.P3dContentImport;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dLines;
using P3dSpecAndCatalogEditor_INTERFACES;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TaskDialog = Autodesk.ProcessPower.PnP3dCustomControlLibrary.TaskDialog;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    #region Dialog

    /// <summary>
    /// Interaction logic for Window_SpecAndCatalogV2.xaml
    /// </summary>
    public partial class Window_SpecAndCatalogV2 : Window
    {
        #region Private Methods

        /// <summary>
        /// Handles opening a specific file from the RecentFiles
        /// </summary>
        /// <param name="FileName"></param>
        private void OpenRecentFile(string FileName)
        {
            // StartLoadFiles is paired with EndLoadFiles in the finally block, so the pair is kept
            // on every exit, including the early returns after the read-only prompt and any
            // exception.
            StartLoadFiles();

            try
            {
                // The file is classified once up front. If both flags are false, neither AddSpec
                // nor AddCatalog runs, and Status keeps its eSuccess default.
                bool bSpec = Helper.IsSpecFile(FileName);
                bool bCatalog = Helper.IsCatalogFile(FileName);

                // The read-only prompt runs before any load. eBreak abandons the open, and
                // eReOpenBrowse switches to a browse dialog filtered for the same kind of file.
                // Any other status goes on to load the recent path.
                OpenReadOnlyFile.OpenReadOnlyFileReturnStatus ReturnStatus = PromptToChangeReadOnlyStatus(FileName);
                if (ReturnStatus == OpenReadOnlyFile.OpenReadOnlyFileReturnStatus.eBreak) return;
                if (ReturnStatus == OpenReadOnlyFile.OpenReadOnlyFileReturnStatus.eReOpenBrowse)
                {
                    if (bSpec == true)
                    {
                        OpenFile(Properties.Resources.IDS_SPEC_FILE_FILTER);
                    }
                    else if (bCatalog == true)
                    {
                        OpenFile(Properties.Resources.IDS_CATALOG_FILE_FILTER);
                    }
                    return;
                }

                // The default of eSuccess means a file of neither type goes to the version check
                // branch rather than to the not-found dialog.
                FileLoadStatus Status = FileLoadStatus.eSuccess;

                if (bSpec == true)
                {
                    Status = AddSpec(FileName);
                }
                else if (bCatalog == true)
                {
                    Status = AddCatalog(FileName);
                }

                // Only eFileNotFound gets special handling here. Every other status returned by
                // AddSpec or AddCatalog goes to the version check in the else branch.
                if (Status == FileLoadStatus.eFileNotFound)
                {
                    if ((bSpec == false) && (bCatalog == false))
                    {
                        Helper.RemoveRecentFile(bSpec, FileName);
                    }
                    else
                    {
                        // The content list gets the type-specific not-found text first and the
                        // shared option text second. It is passed to the TaskDialog with no common
                        // buttons, and the result is compared against 1001 and 1002 below.
                        StringCollection ContentsCollection = new StringCollection();
                        string FilesFilter = string.Empty;
                        string Instruction = string.Empty;

                        if (bSpec == true)
                        {
                            FilesFilter = Properties.Resources.IDS_SPEC_FILE_FILTER;
                            Instruction = string.Format(Properties.Resources.IDS_SPEC_NOT_FOUND_MAIN_INSTRUCTION, FileName);

                            ContentsCollection.Add(Properties.Resources.IDS_SPEC_NOT_FOUND_MAIN_CONTENT);
                        }
                        else if (bCatalog == true)
                        {
                            FilesFilter = Properties.Resources.IDS_CATALOG_FILE_FILTER;
                            Instruction = string.Format(Properties.Resources.IDS_CATALOG_NOT_FOUND_MAIN_INSTRUCTION, FileName);

                            ContentsCollection.Add(Properties.Resources.IDS_CATALOG_NOT_FOUND_MAIN_CONTENT);
                        }

                        ContentsCollection.Add(Properties.Resources.IDS_MIGRATE_COMPLETE_OPT2);

                        TaskDialog dlg = new TaskDialog(Properties.Resources.IDS_FILE_NOT_FOUND,
                                                        Instruction,
                                                        String.Empty,
                                                        MessageBoxImage.Warning,
                                                        TaskDialogCommonButtons.None,
                                                        ContentsCollection);

                        int DlgResult = dlg.Show(this);
                        // A result of 1001 drops the stale entry from the recent list and then
                        // opens a browse dialog with the filter for the same kind of file, so a
                        // missing spec leads to the spec filter.
                        if (DlgResult == 1001)
                        {
                            Helper.RemoveRecentFile(bSpec, FileName);
                            OpenFile(FilesFilter);
                        }
                        // A result of 1002 only drops the stale entry. If no spec and no catalog
                        // are then loaded, the welcome screen is shown again. Any other result
                        // leaves the recent list unchanged.
                        if (DlgResult == 1002)
                        {
                            Helper.RemoveRecentFile(bSpec, FileName);

                            if ((SpecFileCollection.SpecFileDictionary.Count == 0) &&
                                (CatalogFileCollection.CatalogFileDictionary.Count == 0))
                            {
                                ShowWelcomeScreen(true);
                            }
                        }
                    }
                }
                else
                {
                    // Version checking runs over m_openedFiles after any load that was not
                    // reported as file-not-found.
                    VersionUtilities.CheckAndNotifyFileVersions(m_openedFiles);
                }
            }
            catch (Exception ex)
            {
                // The logger is disposed right after recording the exception because of the using
                // block. The user then sees an invalid-file error naming the path.
                using (var logger = new PnPLogging.UnifiedLogger())
                {
                    logger.Error = ex;
                }
                // An exception occured while trying to open following file
                TaskDialog dlg = new TaskDialog(Properties.Resources.IDS_INVALIDFILE, 
                                                string.Format(Properties.Resources.IDS_INVALIDFILE_MESSAGE, FileName), 
                                                String.Empty, 
                                                MessageBoxImage.Error);

                dlg.Show();
            }
            finally
            {
                EndLoadFiles();
            }
        }
        /// <summary>
        /// Clears recently viewed list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearRecentFileList_Click(object sender, RoutedEventArgs e)
        {
            ClearRecentFileList();
        }
        /// <summary>
        /// Clears recently viewed list
        /// </summary>
        private void ClearRecentFileList()
        {
            // This is a using declaration, so the logger lives until the method returns and is
            // disposed on both the normal and the exception path.
            using var logger = new PnPLogging.UnifiedLogger();
            try
            {
                WelcomeScreenSettings settings = null;

                // The settings are read into settings, cleared in memory, then written back. An
                // exception at any step is only logged, and nothing is shown to the user.
                XmlIO_Helper.ReadWelcomeScreenUserSettingsXML(ref settings);
                settings.ClearRecentFiles();
                XmlIO_Helper.WriteWelcomeScreenUserSettingsXML(settings);
            }
            catch (Exception e)
            {
                logger.Error = e;
                return;
            }
        }

        #endregion
        #region Migration

        /// <summary>
        /// Resolves the active tab's spec through its file path. It returns null when no spec path
        /// is current or when the lookup throws, because the empty catch swallows the error, so
        /// callers must cope with null.
        /// </summary>
        private SpecFileObject GetCurrentSpecFileObject()
        {
            SpecFileObject SFO = null;

            try
            {
                string FilePath = m_TabContainer.CurrentOpenSpec();
                if (string.IsNullOrEmpty(FilePath) == true)
                {
                    return SFO;
                }

                SFO = SpecFileCollection.GetSpecFileObject(FilePath);
            }
            catch
            {
            }

            return SFO;
        }
        /// <summary>
        /// Performs the same lookup for catalogs but without an empty-path check. Any exception
        /// from the tab container or the collection yields null.
        /// </summary>
        private CatalogFileObject GetCurrentCatalogFileObject()
        {
            CatalogFileObject CFO = null;

            try
            {
                CFO = CatalogFileCollection.GetCatalogFileObject(m_TabContainer.CurrentOpenCatalog());
            }
            catch
            {
            }

            return CFO;
        }

        private void MigrateSpecsCatalogs_Click(object sender, RoutedEventArgs e)
        {
            // Each migration handler assigns this window to SpecMigration.ParentWindow before
            // calling in. The use-case value selects the import source.
            SpecMigration.ParentWindow = this;
            SpecMigration.MigrateContent(SpecMigration_ConversionDialog_UseCase.eImportFromMDB);
        }
        private void MigrateSpecsCatalogsFromCW_Click(object sender, RoutedEventArgs e)
        {
            SpecMigration.ParentWindow = this;
            SpecMigration.MigrateContent(SpecMigration_ConversionDialog_UseCase.eImportFromTxt);
        }
        private void MigrateSpecsCatalogsFromCSV_Click(object sender, RoutedEventArgs e)
        {
            SpecMigration.ParentWindow = this;
            SpecMigration.MigrateContentFromCSV();
        }
        private void MigrateAPSettings_Click(object sender, RoutedEventArgs e)
        {
            SpecMigration.ParentWindow = this;
            // The settings handlers call EditMigrationMapping rather than MigrateContent. They
            // include a CSV case, which on the migrate side has its own method,
            // MigrateContentFromCSV.
            SpecMigration.EditMigrationMapping(SpecMigration_ConversionDialog_UseCase.eImportFromMDB);
        }
        private void MigrateCWSettings_Click(object sender, RoutedEventArgs e)
        {
            SpecMigration.ParentWindow = this;
            SpecMigration.EditMigrationMapping(SpecMigration_ConversionDialog_UseCase.eImportFromTxt);
        }
        private void MigrateCSVettings_Click(object sender, RoutedEventArgs e)
        {
            SpecMigration.ParentWindow = this;
            SpecMigration.EditMigrationMapping(SpecMigration_ConversionDialog_UseCase.eImportFromCSV);
        }

        #endregion
        #region File

        /// <summary>
        /// Spec and branch-table tabs both save through the spec path, and neither prompts. Any
        /// other tab type does nothing.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_ControlType == SnCTabType.eSpecEditor)
            {
                SaveSpecFile(GetCurrentSpecFileObject(), false);
            }
            else if (m_ControlType == SnCTabType.eBranchTableEditor)
            {
                SaveSpecFile(GetCurrentSpecFileObject(), false);
            }
            else if (m_ControlType == SnCTabType.eCatalogEditor)
            {
                SaveCatalogFile(GetCurrentCatalogFileObject(), false);
            }
        }
        private void SaveAllButton_Click(object sender, RoutedEventArgs e)
        {
            // Saves all specs, then all catalogs, without prompting.
            SaveAllSpecFiles(false);
            SaveAllCatalogFiles(false);
        }
        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            if (m_ControlType == SnCTabType.eSpecEditor)
            {
                SaveAsSpecFile(GetCurrentSpecFileObject());
            }
            else if (m_ControlType == SnCTabType.eBranchTableEditor)
            {
                SaveAsSpecFile(GetCurrentSpecFileObject());
            }
            else if (m_ControlType == SnCTabType.eCatalogEditor)
            {
                SaveAsCatalogFile();
            }
        }
        /// <summary>
        /// Returns eSave, eNoSave or eCancel. bCloseAction true marks a call made while closing,
        /// which skips the IsPropsValid check on an unmodified spec. A null SFO returns eSave.
        /// </summary>
        private FileSaveStatus SaveSpecFile(SpecFileObject SFO, bool bPrompt, bool bCloseAction = false)
        {
            var returnValue = FileSaveStatus.eSave;

            using var logger = new PnPLogging.UnifiedLogger();
            try
            {
                if (SFO == null)
                {
                    return returnValue;
                }

                #region Spec Not Modified

                // check if the Spec is not modified and is last opened spec then trigger the check for migration mappings
                if (SFO.SpecModified == false)
                {
                    // For an unmodified spec that is also the active tab, IsPropsValid(true)
                    // returning false makes the result eCancel on a plain save. On close, the
                    // check is skipped and eSave is returned.
                    if ((bCloseAction == false) &&
                        (GetCurrentSpecFileObject().FileName == SFO.FileName) &&
                        (m_TabContainer.IsPropsValid(true) == false))
                    {
                        return FileSaveStatus.eCancel;
                    }

                    return returnValue;
                }
                #endregion
                // Prompting may turn eSave into eNoSave or eCancel. Only eSave goes on to write
                // the file, and the prompt's result is what the method returns.
                if (bPrompt == true)
                {
                    returnValue = PromptToSave(SFO.FileName);
                }

                #region Prompt Save

                if (returnValue == FileSaveStatus.eSave)
                {
                    // A read-only spec is never written. The user sees the read-only dialog and
                    // may choose to browse for a Save As target. The result is eNoSave either way,
                    // so a close still proceeds.
                    if (Helper.IsFileReadOnly(SFO.FileName) == true)
                    {
                        SaveReadOnlyFile dlg = new SaveReadOnlyFile(SFO.FileName);

                        dlg.Owner = this;
                        dlg.ShowDialog();

                        if (dlg.ReturnStatus == SaveReadOnlyFile.SaveReadOnlyFileReturnStatus.eBrowse)
                        {
                            SaveAsSpecFile(SFO);
                        }

                        return FileSaveStatus.eNoSave;
                    }
                    else
                    {
                        #region Save Spec File

                        // The active tab's spec is saved through the tab container, which can
                        // refuse and so cancel. A spec that is open but not active only has its
                        // changes accepted and its modified flag cleared. The package part is then
                        // written with the shared catalog reference settings.
                        try
                        {
                            if (SFO.FileName == m_TabContainer.CurrentSpecPath)
                            {
                                if (m_TabContainer.SaveCurSpec() == false)
                                {
                                    return FileSaveStatus.eCancel;
                                }
                            }
                            else
                            {
                                // For case, if someone opens two same .pspx files.
                                SFO.PipePartSpecification.AcceptChanges();
                                SFO.SpecModified = false;
                            }

                            // Save the spec file
                            SFO.PipePartSpecification.SaveXPackagePart(Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.CatReferences,
                                Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.CatReferenceType,
                                Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.CatReferenceUri,
                                SFO.CatalogFileReferences);

                        }
                        catch (Exception ex)
                        {
                            // A failure while saving is logged and reported as eCancel. That also
                            // stops CloseAllSpecFiles from going on to the next spec.
                            logger.Error = ex;
                            return FileSaveStatus.eCancel;
                        }

                        // eSpecSaved is raised only after the write finished without an exception,
                        // and carries an empty RootEventArgsData payload.
                        RootEventArgsData data = new RootEventArgsData();

                        m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.eSpecSaved, data));

                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception escaping the outer block is logged, and the method returns whatever
                // returnValue held at that point.
                logger.Error = ex;
            }
            #endregion

            return returnValue;
        }
        private void SaveAllSpecFiles(bool bPrompt)
        {
            // Return statuses are discarded, so a cancel on one spec simply moves on to the next.
            foreach (KeyValuePair<string, SpecFileObject> item in SpecFileCollection.SpecFileDictionary)
            {
                SaveSpecFile(item.Value, bPrompt);
            }
        }
        private void SaveAsSpecFile(SpecFileObject SFO)
        {
            using var logger = new PnPLogging.UnifiedLogger();
            try
            {
                if (SFO == null)
                {
                    return;
                }

                PipePartSpecification PSP = null;

                PSP = SFO.PipePartSpecification;

                System.Windows.Forms.SaveFileDialog Dlg = new System.Windows.Forms.SaveFileDialog();
                Dlg.Filter = Properties.Resources.IDS_SPEC_FILE_FILTER;
                Dlg.FilterIndex = 1;
                Dlg.RestoreDirectory = true;
                // Pre-fills the save dialog with the current spec's file name.
                Dlg.FileName = SFO.FileName;
                
                if (Dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                // get the new Spec FileName
                string NewFileName = Dlg.FileName;

                // Copy from current file name to new file name

                string Name = Path.GetFileNameWithoutExtension(NewFileName);
                // The copy always gets the pspx extension, and its spec name is the bare file
                // name. For example, a chosen new.txt gives new.pspx with the spec name new.
                string FilePath = Path.ChangeExtension(NewFileName, "pspx");

                try
                {
                    // The copy is committed, closed and disposed before AddSpec opens the saved
                    // file in the editor. A failure is logged and shown in a message box naming
                    // FilePath.
                    PartsRepository.PartsRepository pr = PipePartSpecification.CreateCopy(Name, FilePath, PSP);
                    pr.Description = PSP.Description;
                    pr.AcceptChanges();
                    pr.Close();
                    pr.Dispose();
                    AddSpec(NewFileName);
                }
                catch (Exception ex)
                {
                    logger.Error = ex;
                    MessageBox.Show(string.Format(Properties.Resources.IDS_SPECSAVEASFAILED, FilePath), Properties.Resources.IDS_SAVEASERROR, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception e)
            {
                logger.Error = e;
            }
        }
        /// <summary>
        /// A null CFO returns eNoSave here. The unmodified check, the prompt and the read-only test
        /// then follow the same order as in SaveSpecFile.
        /// </summary>
        private FileSaveStatus SaveCatalogFile(CatalogFileObject CFO, bool bPrompt, bool bCloseAction = false)
        {
            if (CFO == null)
            {
                return FileSaveStatus.eNoSave;
            }

            var returnValue = FileSaveStatus.eSave;

            #region Catalog Not Modified

            // check if catalog is not modified and is last opened catalog then trigger check for migration mappings
            if (CFO.CatalogModified == false)
            {
                // The null-conditional covers the case of no open catalog. A null current name
                // does not match CFO.FileName, so the validation check is skipped and eSave is
                // returned.
                if ((bCloseAction == false) &&
                    (CFO.FileName == GetCurrentCatalogFileObject()?.FileName) &&
                    (m_TabContainer.IsPropsValid(false) == false))
                {
                    return FileSaveStatus.eCancel;
                }

                return returnValue;
            }
            #endregion
            if (bPrompt == true)
            {
                returnValue = PromptToSave(CFO.FileName);
            }

            using var logger = new PnPLogging.UnifiedLogger();
            #region Prompt Save

            if (returnValue == FileSaveStatus.eSave)
            {
                // A read-only catalog gets a plain error box and eNoSave, with no Save As offer.
                if (Helper.IsFileReadOnly(CFO.FileName) == true)
                {
                    PromptCannotSave(CFO.FileName);
                    return FileSaveStatus.eNoSave;
                }

                #region Save Catalog File
                try
                {
                    // The save goes through the tab container rather than through CFO, and a false
                    // result cancels.
                    if (m_TabContainer.SaveToCatalog() == false)
                    {
                        return FileSaveStatus.eCancel;
                    }

                    // Raise Cat Modified Event
                    StringData data = new StringData(CFO.ToString());
                    // After saving, eCatModified is raised with CFO's string form as the payload.
                    // An exception anywhere in this block is logged, and eSave is still returned.
                    m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.eCatModified, data));
                }
                catch (Exception ex)
                {
                    logger.Error = ex;
                }
                #endregion
            }

            #endregion

            return returnValue;
        }
        private void SaveAllCatalogFiles(bool bPrompt)
        {
            // As with specs, each catalog is saved in turn and the returned statuses are
            // discarded.
            foreach (KeyValuePair<string, CatalogFileObject> item in CatalogFileCollection.CatalogFileDictionary)
            {
                SaveCatalogFile(item.Value, bPrompt);
            }
        }
        private void SaveAsCatalogFile()
        {
            using var logger = new PnPLogging.UnifiedLogger();
            try
            {
                // get the current opened catalog file
                string FilePath = m_TabContainer.CurrentOpenCatalog();
                if (string.IsNullOrEmpty(FilePath) == true)
                {
                    return;
                }

                // get the PCO
                CatalogFileObject CFO = null;
                // Returns early when there is no current catalog path or no object is found for
                // it.
                CFO = CatalogFileCollection.GetCatalogFileObject(FilePath);
                if (CFO == null)
                {
                    return;
                }

                // get the PPO
                PipePartCatalog PPC = null;
                PPC = CFO.PipePartCatalog;

                // Browse for the new catalog file
                System.Windows.Forms.SaveFileDialog Dlg = new System.Windows.Forms.SaveFileDialog();
                Dlg.Filter = Properties.Resources.IDS_CATALOG_FILE_FILTER;
                Dlg.FilterIndex = 1;
                Dlg.RestoreDirectory = true;
                
                if (Dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                // Open the proress dialog.
                ProgressDialog Pdlg = new ProgressDialog(ref m_SnCManager);
                // The progress dialog is owned by this window and shown with Show rather than
                // ShowDialog. It is stepped to 20, 40 and 60, then completed.
                Pdlg.Owner = this;
                Pdlg.Show();

                // get the new path
                string NewFilePath = Dlg.FileName;

                // Get name
                string Name = Path.GetFileNameWithoutExtension(NewFilePath);

                // Display progress
                Pdlg.SetMainOperationText(Properties.Resources.IDS_PROGRESS_SAVINGCATALOGFILE);
                Pdlg.SetSubOperationText(NewFilePath);
                Pdlg.ProgressStepTo(20);

                // Create a database link
                PnPDatabaseLink DbLink = new PnPDatabaseLink();
                // The new catalog is a SQLite database whose data source is the chosen path
                // exactly as typed. Unlike spec Save As, no extension is forced.
                DbLink.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
                DbLink.Add("Data Source", NewFilePath);

                try
                {
                    // Copy current selected catalog to the location
                    Pdlg.ProgressStepTo(40);
                    PipePartCatalog newPPC = PipePartCatalog.CreateCopy(Name, DbLink, PPC);

                    Pdlg.ProgressStepTo(60);
                    // The description is copied over, then the new catalog is committed, closed
                    // and disposed so the file is released before it is reopened.
                    newPPC.Description = PPC.Description;
                    newPPC.AcceptChanges();
                    newPPC.Close();
                    newPPC.Dispose();
                }
                catch (Exception ex)
                {
                    logger.Error = ex;
                    MessageBox.Show(string.Format(Properties.Resources.IDS_CATALOGSAVEASFAILED, Name), Properties.Resources.IDS_SAVEASERROR, MessageBoxButton.OK, MessageBoxImage.Error);
                }


                // Open the file on the tree
                Pdlg.ProgressStepComplete();
                // The new catalog file is opened into the editor through AddCatalog.
                AddCatalog(NewFilePath);
            }
            catch (Exception e)
            {
                logger.Error = e;
            }
        }

        /// <summary>
        /// Maps Yes to eSave and No to eNoSave. Any other result, such as Cancel, maps to eCancel.
        /// </summary>
        private FileSaveStatus PromptToSave(string FileName)
        {
            string Title = Properties.Resources.IDS_SPECS_AND_CATALOGS_EDITOR;
            MessageBoxResult result = MessageBox.Show(String.Format(Properties.Resources.IDS_UNSAVED_PROMPT_TEXT, FileName),
                Title, MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);

            if (result == MessageBoxResult.Yes)
            {
                return FileSaveStatus.eSave;
            }
            else if (result == MessageBoxResult.No)
            {
                return FileSaveStatus.eNoSave;
            }

            return (FileSaveStatus.eCancel);
        }
        private void PromptCannotSave(string FileName)
        {
            string Title = Properties.Resources.IDS_FILE_READ_ONLY;
            MessageBox.Show(String.Format(Properties.Resources.IDS_FILE_READ_ONLY_CANNOT_SAVE, FileName),
                Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }
        /// <summary>
        /// The dialog is built here with a shared title and the first filter entry selected. The
        /// filter then depends on the tab type, and spec and branch-table tabs share the spec
        /// export filter.
        /// </summary>
        private void Export_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog Dlg = new System.Windows.Forms.SaveFileDialog();
            Dlg.FilterIndex = 1;
            Dlg.RestoreDirectory = true;
            Dlg.Title = Properties.Resources.IDS_EXPORT_TITLE;

            if ((m_ControlType == SnCTabType.eSpecEditor) ||
                (m_ControlType == SnCTabType.eBranchTableEditor))
            {
                Dlg.Filter = Properties.Resources.IDS_EXPORT_SPEC_FILE_FILTER;
                ExportSpecFileToExcelSheet(Dlg);
            }
            else if (m_ControlType == SnCTabType.eCatalogEditor)
            {
                Dlg.Filter = Properties.Resources.IDS_EXCEL_FILE_FILTER;
                ExportCatalogFileToExcelSheet(Dlg);
            }
        }
        private void ExportSpecFileToExcelSheet(System.Windows.Forms.SaveFileDialog Dlg)
        {
            SpecFileObject SFO = GetCurrentSpecFileObject();
            if (SFO == null)
            {
                return;
            }

            // Get the Current spec
            PipePartSpecification PSP = SFO.PipePartSpecification;

            // Get its name
            Dlg.FileName = PSP.Name;

            // let the user choose a new file
            if (Dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // get the filename
            string NewFilePath = Dlg.FileName;

            // check that the new file name is valid
            if (Helper.IsNewFileNameValid(NewFilePath) == false)
            {
                return;
            }

            // Export to the file
            try
            {
                // The third entry of the spec export filter builds a catalog from the current spec
                // instead of writing an Excel file. Every other entry goes to
                // G2FormatExcelExporter.
                if (Dlg.FilterIndex == 3)
                {
                    CreateCatalog(NewFilePath, string.Empty, CreateCatalogFrom.eFromSpec, GetCurrentSpecFileObject().FileName);
                }
                else
                {
                    // The exporter gets true for both flags here. The catalog export passes false
                    // for the first flag.
                    G2FormatExcelExporter.ExportToXlsFile(PSP, NewFilePath, true, true);
                }
            }
            catch (Exception)
            {
            }

        }
        private void ExportCatalogFileToExcelSheet(System.Windows.Forms.SaveFileDialog Dlg)
        {
            // get the current opened catalog file
            string FilePath = m_TabContainer.CurrentOpenCatalog();
            if (string.IsNullOrEmpty(FilePath) == true)
            {
                return;
            }

            // get the PCO
            CatalogFileObject CFO = null;
            CFO = CatalogFileCollection.GetCatalogFileObject(FilePath);
            if (CFO == null)
            {
                return;
            }

            // get the PPO
            PipePartCatalog PPC = null;
            PPC = CFO.PipePartCatalog;

            // Get its name
            Dlg.FileName = PPC.Name;

            // let the user choose a new file
            if (Dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // Do the Export to Excel
            try
            {
                // Export failures are swallowed without logging or a message, the same as in the
                // spec export.
                G2FormatExcelExporter.ExportToXlsFile(PPC, Dlg.FileName, false, true);
            }
            catch (Exception)
            {
            }
        }

        #endregion
        #region Close
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Spec and branch-table tabs close through the spec path with prompting. Catalog tabs
            // close through the catalog path.
            if (m_ControlType == SnCTabType.eSpecEditor)
            {
                CloseSpecFile(GetCurrentSpecFileObject(), true);
            }
            else if (m_ControlType == SnCTabType.eBranchTableEditor)
            {
                CloseSpecFile(GetCurrentSpecFileObject(), true);
            }
            else if (m_ControlType == SnCTabType.eCatalogEditor)
            {
                CloseCatalogFile(GetCurrentCatalogFileObject(), true);
            }

            // This check runs after the close attempt, so a cancelled close leaves the files
            // loaded and the welcome screen hidden.
            if ((SpecFileCollection.SpecFileDictionary.Count == 0) &&
                (CatalogFileCollection.CatalogFileDictionary.Count == 0))
            {
                ShowWelcomeScreen(true);
            }
        }
        private void CloseAll_Click(object sender, RoutedEventArgs e)
        {
            // The && short-circuits: if closing specs is cancelled, the catalogs are not touched.
            // The welcome screen appears only when neither call returns eCancel, even if some
            // files were already closed.
            if ((CloseAllSpecFiles(true) != FileSaveStatus.eCancel) &&
                (CloseAllCatalogFiles(true) != FileSaveStatus.eCancel))
            {
                ShowWelcomeScreen(true);
            }
        }
        private FileSaveStatus CloseAllSpecFiles(bool bPrompt)
        {
            FileSaveStatus returnValue = FileSaveStatus.eSave;

            using var logger = new PnPLogging.UnifiedLogger();
            try
            {
            // Removal is deferred to a second loop, so RemoveSpec never runs while
            // SpecFileDictionary is being enumerated.
            List<KeyValuePair<string, SpecFileObject>> dummyList = [];

                foreach (KeyValuePair<string, SpecFileObject> item in SpecFileCollection.SpecFileDictionary)
                {
                    // On eCancel the loop stops. Specs handled before it are still closed below,
                    // so only the cancelled spec and those after it stay open.
                    if (SaveSpecFile(item.Value, bPrompt, true) == FileSaveStatus.eCancel)
                    {
                        returnValue = FileSaveStatus.eCancel;
                        break;
                    }

                    dummyList.Add(item);
                }

                foreach (KeyValuePair<string, SpecFileObject> entry in dummyList)
                {
                    RemoveSpec(entry.Key);
                    // The spec is removed first, and then its parts repository is closed.
                    entry.Value.PartsRepository.Close();
                }
            }
            catch (Exception ex)
            {
                logger.Error = ex;
            }

            return returnValue;
        }
        private FileSaveStatus CloseAllCatalogFiles(bool bPrompt)
        {
            FileSaveStatus returnValue = FileSaveStatus.eSave;
            // This follows the same two-pass approach as specs, but without a try block, so an
            // exception reaches the caller instead of being logged.
            var dummyList = new List<KeyValuePair<string, CatalogFileObject>>();

            foreach (KeyValuePair<string, CatalogFileObject> item in CatalogFileCollection.CatalogFileDictionary)
            {
                if (SaveCatalogFile(item.Value, bPrompt, true) == FileSaveStatus.eCancel)
                {
                    returnValue = FileSaveStatus.eCancel;
                    break;
                }

                dummyList.Add(item);
            }

            foreach (KeyValuePair<string, CatalogFileObject> item in dummyList)
            {
                RemoveCatalog(item.Key, true);
                item.Value.PartsRepository.Close();
            }

            return returnValue;
        }
        private void CloseSpecFile(SpecFileObject SFO, bool bPrompt)
        {

            using var logger = new PnPLogging.UnifiedLogger();
            try
            {
                // A cancelled save keeps the spec open. eSave and eNoSave both go on to remove the
                // spec and close its specification.
                if (SaveSpecFile(SFO, bPrompt, true) == FileSaveStatus.eCancel)
                {
                    return;
                }

                RemoveSpec(SFO.FileName);
                SFO.PipePartSpecification.Close();
            }
            catch (Exception ex)
            {
                logger.Error = ex;
            }
        }

        #endregion
    }
    #endregion
}

/*
 * Opens, creates and imports spec and catalog files for the editor window, and enables toolbar
 * buttons to match. Excel import picks the current spec or catalog object by m_ControlType, reads
 * the workbook's sheet names, and hands the object, the progress dialog and the open workbook to
 * ResolveExcelImportChangesV2; the workbook is disposed however the import ends. OpenFile resets
 * m_openedFiles through StartLoadFiles, runs the file dialog with a read-only prompt loop, adds
 * each chosen file through AddSpec or AddCatalog, then passes m_openedFiles to the version check,
 * with EndLoadFiles always run last. NewFile gathers the new-file dialog's values and hands them
 * to CreateSpec or CreateCatalog, which write and close the new file before adding it. The shared
 * state is m_ControlType, m_TabContainer, m_SnCManager and m_openedFiles.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Media;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dPartsRepository;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.MigrationUpgrade;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;
using PnPLogging;
using ClosedXML.Excel;
using PnPCommonMgd;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorMgd;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Helpers;
using PnPAssemblyLoader;
using Color = System.Windows.Media.Color;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using Control = System.Windows.Controls.Control;
using DialogResult = System.Windows.Forms.DialogResult;
using File = System.IO.File;
using FontFamily = System.Windows.Media.FontFamily;
using FontStyle = System.Windows.FontStyle;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Point = System.Windows.Point;
using Encoding = System.Text.Encoding;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBox = System.Windows.Controls.ComboBox;
using DataGrid = System.Windows.Controls.DataGrid;
using ListBoxItem = System.Windows.Controls.ListBoxItem;
using ListBox = System.Windows.Controls.ListBox;
using PnPCommonUIMgdCs.ContentPackage;
using PnPCommonUIMgdCs.CatalogMigration;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Spec and Catalogs UI
    /// </summary>
    public partial class Window_SpecAndCatalogV2 : System.Windows.Window
    {
        #region Button Event Handler

        /// <summary>
        /// Spec and branch table editors import into the current SpecFileObject and the catalog
        /// editor into the current CatalogFileObject; any other tab type does nothing. The import
        /// returns with no message when no file object is current or the user cancels the file
        /// dialog.
        /// </summary>
        private void HandleImportFromExcel()
        {
            // Declared outside the try so the finally block can dispose the workbook on every
            // exit, including the early returns and rethrows below.
            XLWorkbook wb = null;
            try
            {
                if (m_ControlType == SnCTabType.eSpecEditor || m_ControlType == SnCTabType.eBranchTableEditor)
                {
                    SpecFileObject ExcelImportInSpec = GetCurrentSpecFileObject();
                    if (ExcelImportInSpec == null)
                    {
                        return;
                    }

                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Title = Properties.Resources.IDS_IMPORT_FROM;
                    openFileDialog.Filter = "*.xlsx|*.xlsx";
                    DialogResult importResult = openFileDialog.ShowDialog();
                    if (importResult == System.Windows.Forms.DialogResult.OK)
                    {
                        StringCollection partTypes = ExcelImportInSpec.PipePartSpecification.GetAvailablePartTypes();
                        ProgressDialog progressDialog = new ProgressDialog();
                        // One progress step per available part type plus four more, e.g. 16 part
                        // types gives 100 / 20 = 5 percent per step; the dialog is handed on by
                        // ref so the import view can keep stepping it.
                        progressDialog.ProgressIncrement = 100.0 / (partTypes.Count + 4);
                        progressDialog.SetMainOperationText(Properties.Resources.IDS_IMPORT_FROM_EXCEL_CHECK_EXCEL);
                        progressDialog.Show();
                        List<string> sheetnames;
                        // If the workbook can't be opened or read, the progress dialog is closed
                        // before the rethrow so it doesn't stay on screen; the outer catch then
                        // shows the failure message.
                        try
                        {
                            wb = ExcelUtils.GetWorkbook(openFileDialog.FileName, false);
                            sheetnames = ExcelUtils.GetSheets(wb);
                        }
                        catch
                        {
                            progressDialog.Close();
                            throw;
                        }
                        // The workbook counts as spec data if it has either the flag sheet or the
                        // data sheet.
                        bool hasSpecsData = ExcelUtils.HasSheet(sheetnames, PnP3dExportManager.SpecDataFlag) || ExcelUtils.HasSheet(sheetnames, PnP3dExportManager.SpecData);
                        progressDialog.ProgressStep();

                        if (hasSpecsData)
                        {
                            // The progress dialog is marked complete and closed right after the
                            // view is built, before Prepare runs and before the view is shown.
                            ResolveExcelImportChangesV2 issueView = new ResolveExcelImportChangesV2(ref ExcelImportInSpec, ref progressDialog, openFileDialog.FileName, sheetnames, wb);

                            progressDialog.ProgressStepComplete();
                            progressDialog.Close();
                            // A false Prepare, or declining the prompt about extra data in the
                            // workbook, ends the import here. These returns also skip the
                            // SpecModified check below, so no RULES_CHANGED event is raised on
                            // these paths.
                            if (!issueView.Prepare())
                            {
                                return;
                            }
                            if (issueView.MoreDateFromExcel && !ContinueForMoreDataFromExcel())
                            {
                                return;
                            }
                            issueView.Owner = m_SnCManager.MainWindow;
                            issueView.ShowDialog();
                        }
                        else if (ExcelUtils.HasSheet(sheetnames, Properties.Resources.IDS_EXPORT_SPECSHEET))
                        {
                            progressDialog.ProgressStepComplete();
                            progressDialog.Close();
                            MessageBox.Show(Properties.Resources.IDS_IMPORT_ERROR_NOTIMPORTABLESPECDATA, Properties.Resources.IDS_IMPORT_FAILD, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        else
                        {
                            progressDialog.ProgressStepComplete();
                            progressDialog.Close();
                            MessageBox.Show(Properties.Resources.IDS_IMPORT_ERROR_NOTSPECDATA, Properties.Resources.IDS_IMPORT_FAILD, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        // Reached after the issue view closes and after both error branches, so
                        // RULES_CHANGED is raised whenever the spec object reports a change,
                        // provided a manager exists.
                        if (ExcelImportInSpec.SpecModified)
                        {
                            if (m_SnCManager is not null)
                            {
                                m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.RULES_CHANGED, new RootEventArgsData()));
                            }
                        }
                    }
                }
                else if (m_ControlType == SnCTabType.eCatalogEditor)
                {
                    // The catalog branch follows the spec branch step for step. It differs in
                    // having no dialog title, counting part types from the PartsRepository, having
                    // a single error message and raising CATALOG_MODIFIED.
                    CatalogFileObject s_ExcelImportInCatalog = GetCurrentCatalogFileObject();
                    if (s_ExcelImportInCatalog == null)
                    {
                        return;
                    }
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Filter = "*.xlsx|*.xlsx";
                    DialogResult importResult = openFileDialog.ShowDialog();
                    if (importResult == System.Windows.Forms.DialogResult.OK)
                    {

                        StringCollection partTypes = s_ExcelImportInCatalog.PartsRepository.GetAvailablePartTypes();
                        ProgressDialog progressDialog = new ProgressDialog();
                        progressDialog.ProgressIncrement = 100.0 / (partTypes.Count + 4);
                        progressDialog.SetMainOperationText(Properties.Resources.IDS_IMPORT_FROM_EXCEL_CHECK_EXCEL);
                        progressDialog.Show();

                        List<string> sheetnames;
                        try
                        {
                            wb = ExcelUtils.GetWorkbook(openFileDialog.FileName, false);
                            sheetnames = ExcelUtils.GetSheets(wb);
                        }
                        catch
                        {
                            progressDialog.Close();
                            throw;
                        }
                        // Same either-sheet rule as the spec branch, using the catalog flag and
                        // data sheet names.
                        bool hasCatalogData =
                            ExcelUtils.HasSheet(sheetnames, PnP3dExportManager.CatalogDataFlag) ||
                            ExcelUtils.HasSheet(sheetnames, PnP3dExportManager.CatalogData);

                        progressDialog.ProgressStep();

                        if (hasCatalogData)
                        {
                            ResolveExcelImportChangesV2 issueView = new ResolveExcelImportChangesV2(ref s_ExcelImportInCatalog, ref progressDialog, openFileDialog.FileName, sheetnames, wb);

                            progressDialog.ProgressStepComplete();
                            progressDialog.Close();
                            // As in the spec branch, these returns leave out the CatalogModified
                            // check.
                            if (!issueView.Prepare())
                            {
                                return;
                            }
                            if (issueView.MoreDateFromExcel && !ContinueForMoreDataFromExcel())
                            {
                                return;
                            }
                            issueView.Owner = m_SnCManager.MainWindow;
                            issueView.ShowDialog();
                        }
                        else
                        {
                            progressDialog.ProgressStepComplete();
                            progressDialog.Close();
                            MessageBox.Show(Properties.Resources.IDS_IMPORT_FAILD_MESSAGE, Properties.Resources.IDS_IMPORT_FAILD, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        // CATALOG_MODIFIED goes out only when the catalog object reports a change
                        // and a manager is present.
                        if (s_ExcelImportInCatalog.CatalogModified)
                        {
                            if (m_SnCManager is not null)
                            {
                                m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.CATALOG_MODIFIED, new RootEventArgsData()));
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure ends the import with an error message. The finally block still disposes
                // the workbook.
                MessageBox.Show(Properties.Resources.IDS_IMPORT_FAILD_MESSAGE, Properties.Resources.IDS_IMPORT_FAILD, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            finally
            {
                // Runs on every exit once the workbook is open, including the returns inside the
                // try; the explicit GC.Collect follows each disposal.
                if (wb != null)
                {
                    wb.Dispose();
                    GC.Collect();
                }
            }
        }

        /// <summary>
        /// Shows a warning TaskDialog with two custom options, ignore and cancel, plus a Close
        /// button. It returns true only when Show returns 1001; any other result gives false, and
        /// the import then stops.
        /// </summary>
        private bool ContinueForMoreDataFromExcel()
        {
            StringCollection btnOptions = new StringCollection()
            {
                Properties.Resources.IDS_IMPORT_MORE_PARTS_OPTION_IGNORE,
                Properties.Resources.IDS_IMPORT_MORE_PARTS_OPTION_CANCLE
            };
            TaskDialog view = new TaskDialog(
                Properties.Resources.IDS_IMPORT_MORE_PARTS_TITLE,
                Properties.Resources.IDS_IMPORT_MORE_PARTS_MAININSTRUCTION,
                "",
                MessageBoxImage.Warning,
                Autodesk.Windows.TaskDialogCommonButtons.Close,
                btnOptions
            );
            return view.Show(this) == 1001;

        }
        #endregion

        #region ToolBar
        /// <summary>
        /// A document counts as open when the tab container reports a non-empty current spec (spec
        /// and branch table editors) or current catalog (catalog editor). Any other tab type leaves
        /// all five buttons disabled.
        /// </summary>
        private void UpdateToolBarButtons()
        {
            bool docmentOpened = false;
            if (m_ControlType == SnCTabType.eSpecEditor && !string.IsNullOrEmpty(m_TabContainer.CurrentOpenSpec())) docmentOpened = true;
            else if (m_ControlType == SnCTabType.eBranchTableEditor && !string.IsNullOrEmpty(m_TabContainer.CurrentOpenSpec())) docmentOpened = true;
            else if (m_ControlType == SnCTabType.eCatalogEditor && !string.IsNullOrEmpty(m_TabContainer.CurrentOpenCatalog())) docmentOpened = true;


            SaveButton.IsEnabled = docmentOpened;
            SaveAllButton.IsEnabled = docmentOpened;
            PrintButton.IsEnabled = docmentOpened;
            ExportToExcel.IsEnabled = docmentOpened;
            ImportFromExcel.IsEnabled = docmentOpened;
        }
        #endregion

        #region extenal interface
        /// <summary>
        /// Does nothing for an empty path or one that CatalogFileCollection can't resolve;
        /// otherwise the resolved object is passed by ref to the tab container.
        /// </summary>
        public void SetCatalog(string CatalogPath)
        {
            if (string.IsNullOrEmpty(CatalogPath)) return;
            CatalogFileObject catalogFileObject = null;

            catalogFileObject = (CatalogFileObject)CatalogFileCollection.GetCatalogFileObject(CatalogPath);
            if (catalogFileObject == null) return;

            m_TabContainer.SetCatalog(ref catalogFileObject);

        }
        #endregion

        #region File loader
        /// <summary>
        /// The filter string chooses the dialog. The catalog filter gets a fresh dialog that
        /// restores the working directory; any other filter reuses m_OpenFile_Dialog with
        /// RestoreDirectory off. All filter comparisons ignore case.
        /// </summary>
        private void OpenFile(string FileTypeFilter)
        {
            StartLoadFiles();
            try
            {
                OpenFileDialog fileDialog = null;
                if (string.Compare(FileTypeFilter, Properties.Resources.IDS_CATALOG_FILE_FILTER, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    fileDialog = new OpenFileDialog();
                    fileDialog.RestoreDirectory = true;
                }
                else
                {
                    fileDialog = m_OpenFile_Dialog;
                    fileDialog.RestoreDirectory = false;
                }
                fileDialog.Filter = FileTypeFilter;
                fileDialog.FilterIndex = 1;
                fileDialog.CheckFileExists = true;
                fileDialog.Multiselect = true;
                if (string.Compare(FileTypeFilter, Properties.Resources.IDS_SPEC_FILE_FILTER, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // The last folder a spec was opened from is used, falling back to the default
                    // spec path when that setting is empty, such as on first use.
                    fileDialog.InitialDirectory = string.IsNullOrEmpty(Settings.Default.SpecFileOpenPath) ? Helper.GetDefaultSpecPath() : Settings.Default.SpecFileOpenPath;
                }
                else if (string.Compare(FileTypeFilter, Properties.Resources.IDS_CATALOG_FILE_FILTER, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    fileDialog.InitialDirectory = string.IsNullOrEmpty(Settings.Default.CatalogFileOpenPath) ? Helper.GetDefaultCatalogPath() : Settings.Default.CatalogFileOpenPath;
                }
                else
                {
                    fileDialog.InitialDirectory = Helper.GetDefaultContentPath();
                }

                // Only a single-file selection is validated, remembered and checked for read-only
                // status; a multi-file selection breaks out at once and skips those checks. The
                // loop shows the dialog again only while the read-only status is
                // ePickFromAnotherStart.
                bool isSpec = false;
                bool isCatalog = false;
                OpenReadOnlyFile.OpenReadOnlyFileReturnStatus readOnlyStatus = OpenReadOnlyFile.OpenReadOnlyFileReturnStatus.eContinue;
                do
                {
                    // Cancelling returns at once, but the finally block still calls EndLoadFiles.
                    if (fileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
                    if (fileDialog.FileNames.Length > 1) break;

                    isSpec = Helper.IsSpecFile(fileDialog.FileName);
                    isCatalog = Helper.IsCatalogFile(fileDialog.FileName);

                    if (!isSpec && !isCatalog)
                    {
                        MessageBox.Show(Properties.Resources.IDS_ERR_INVALID_FILE_TYPE, Properties.Resources.IDS_DLG_TITLE_ERROR);
                        return;
                    }

                    // Stores the chosen file's folder in settings so the next dialog of that type
                    // starts there.
                    if (isSpec) Settings.Default.SpecFileOpenPath = System.IO.Path.GetDirectoryName(fileDialog.FileName);
                    if (isCatalog) Settings.Default.CatalogFileOpenPath = System.IO.Path.GetDirectoryName(fileDialog.FileName);

                    readOnlyStatus = PromptToChangeReadOnlyStatus(fileDialog.FileName);
                    // eBreak abandons the open. Every status other than ePickFromAnotherStart
                    // leaves the loop and goes on to open the file.
                    if (readOnlyStatus == OpenReadOnlyFile.OpenReadOnlyFileReturnStatus.eBreak) return;
                    // try again
                } while ((readOnlyStatus != OpenReadOnlyFile.OpenReadOnlyFileReturnStatus.eContinue) && (readOnlyStatus == OpenReadOnlyFile.OpenReadOnlyFileReturnStatus.ePickFromAnotherStart));


                // Each selected file is classified again, because a multi-selection never went
                // through the checks above; files that are neither spec nor catalog are skipped
                // with no message. The per-file try lets one bad file show an invalid-file dialog
                // while the remaining files still open.
                foreach (var s in fileDialog.FileNames)
                {
                    isSpec = Helper.IsSpecFile(s);
                    isCatalog = Helper.IsCatalogFile(s);
                    if (!isSpec && !isCatalog) continue;
                    try
                    {
                        if (isCatalog)
                        {
                            bool skipOpenIfError = false;
                            // The catalog is opened briefly to read its ContentType, and
                            // "Structural" catalogs are skipped with no message. The temporary
                            // catalog is disposed before AddCatalog. If OpenCatalogCheckStatus
                            // returns null, the file still goes to AddCatalog.
                            var catalogFile = OpenCatalogCheckStatus(s);
                            if (catalogFile != null)
                            {
                                if (string.Compare(catalogFile.ContentType, "Structural", StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    skipOpenIfError = true;
                                }
                                catalogFile.Dispose();
                                if (skipOpenIfError == true)
                                {
                                    continue;
                                }
                            }
                        }

                        // A file that tested as both types is added as a spec.
                        if (isSpec)
                            AddSpec(s);
                        else if (isCatalog)
                            AddCatalog(s);

                        // Hides the welcome screen after each file that is added without an
                        // exception.
                        ShowWelcomeScreen(false);
                    }
                    catch (Exception)
                    {
                        TaskDialog vTaskDialog = new TaskDialog(Properties.Resources.IDS_INVALIDFILE, Properties.Resources.IDS_INVALIDFILE, 
                            string.Format(Properties.Resources.IDS_INVALIDFILE_MESSAGE, s), MessageBoxImage.Error);
                        vTaskDialog.Show(this);
                    }
                }

                // The dictionary reset at the start of this call goes to the version check once
                // every selected file has been processed.
                VersionUtilities.CheckAndNotifyFileVersions(m_openedFiles);
            }
            catch (Exception ex)
            {
                // Failures outside the per-file loop, such as in dialog setup, are reported here.
                HelperUtils.PrintException(ex, true);
            }
            finally
            {
                EndLoadFiles();
            }
            return;
        }

        /// <summary>
        /// Cancelling the dialog or giving a name that Helper.IsNewFileNameValid rejects ends the
        /// call without creating anything. Specs go to CreateSpec; catalogs go to CreateCatalog as
        /// eFromCatalog when built from an existing file and as eEmpty otherwise.
        /// </summary>
        private void NewFile(bool bFromExisting, bool bCatalog)
        {
            try
            {
                NewFileDialog newFileDlg = new NewFileDialog(bCatalog, bFromExisting);
                newFileDlg.Owner = this;
                if (newFileDlg.ShowDialog() == false) return;

                string NewFileName = newFileDlg.NewFile;
                string TemplateFile = newFileDlg.TemplateFile;
                string ExistingFile = newFileDlg.ExistingFile;
                string description = newFileDlg.RepositoryDescription;
                string ReferencedCatalog = newFileDlg.ReferencedCatalog;

                if (!Helper.IsNewFileNameValid(NewFileName)) return;

                if (!bCatalog) CreateSpec(NewFileName, description, TemplateFile, ReferencedCatalog, bFromExisting, ExistingFile);
                else
                {
                    CreateCatalogFrom pt = CreateCatalogFrom.eEmpty;
                    if (bFromExisting) pt = CreateCatalogFrom.eFromCatalog;
                    CreateCatalog(NewFileName, description, pt, ExistingFile);
                }
                ShowWelcomeScreen(false);

            }
            catch (Autodesk.ProcessPower.PartsRepository.PartRepositoryException prex)
            {
                string strErrorMsg = string.Empty;

                // An INCORRECT_FILE_TYPE code gets the wrong-template message; any other
                // repository error code gets the failed-to-create message. Each message matches
                // the file kind. Non-repository exceptions fall through to PrintException.
                if (prex.ErrorCode == (ErrorStatus)ERROR_STATUS.INCORRECT_FILE_TYPE) //ERROR_STATUS.INCORRECT_FILE_TYPE
                {
                    if (bCatalog)
                        strErrorMsg = Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_WRONG_CAT_TEMPLATE;
                    else
                        strErrorMsg = Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_WRONG_SPEC_TEMPLATE;
                }
                else
                {
                    if (bCatalog)
                        strErrorMsg = Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_FAILED_TO_CREATE_CAT;
                    else
                        strErrorMsg = Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_FAILED_TO_CREATE_SPEC;
                }
                System.Windows.MessageBox.Show(strErrorMsg, Properties.Resources.IDS_ERROR, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                HelperUtils.PrintException(ex, true);
            }
        }

        /// <summary>
        /// Builds a SQLite database link whose Data Source is the new catalog path. It then creates
        /// either a copy of an existing catalog or an empty catalog from the schema file, saves the
        /// description, and copies the support folder. A spec source is also converted into the new
        /// catalog, and the result is opened with AddCatalog.
        /// </summary>
        private void CreateCatalog(string NewCatalogName, string Desc, CreateCatalogFrom srctype, string srcFileName)
        {
            try
            {
                PnPDatabaseLink dbLink = new PnPDatabaseLink();
                dbLink.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
                dbLink.Add("Data Source", NewCatalogName);

                PipePartCatalog dbPC;
                if (srctype == CreateCatalogFrom.eFromCatalog)
                {
                    // An empty source name, or a source that can't be opened, returns without
                    // creating a catalog and without showing an error.
                    if (string.IsNullOrEmpty(srcFileName)) return;
                    using (PipePartCatalog srcCat = OpenCatalogCheckStatus(srcFileName))
                    {
                        if (srcCat == null) return;

                        dbPC = PipePartCatalog.CreateCopy(Name, dbLink, srcCat);
                    }
                }
                else
                {
                    // An empty catalog takes its schema from Pn3DCatalogSchema.dcfx in the local
                    // machine's vertical environment path.
                    string schemaFile = System.IO.Path.Combine(Common.RegUtils.GetLocalMachineVerticalEnvPath(), "Pn3DCatalogSchema.dcfx");
                    dbPC = PipePartCatalog.CreateCatalog(NewCatalogName, dbLink, schemaFile);
                }
                // Disposing the new catalog after AcceptChanges means it is closed before the
                // support-folder copy and AddCatalog.
                using (dbPC)
                {
                    dbPC.Description = Desc;
                    dbPC.AcceptChanges();
                }

                // The source support directory's contents are copied only when the new support
                // folder is created and both the source and destination directories resolve.
                if (Helper.CreateCatalogSupportFolder(srcFileName, NewCatalogName))
                {
                    string srcsupportdir = string.Empty;
                    bool srchassupport = Helper.GetCatalogSupportDirectory(srcFileName, ref srcsupportdir);
                    string destsupportdir = string.Empty;
                    bool destHasSupport = Helper.GetCatalogSupportDirectory(NewCatalogName, ref destsupportdir);
                    if (srchassupport && destHasSupport)
                    {
                        Helper.copyDirectory(srcsupportdir, destsupportdir);
                    }
                }

                // Only the eFromSpec source type converts spec content into the new catalog.
                if (srctype == CreateCatalogFrom.eFromSpec)
                {
                    Helper.CovertSpec2Catalog(srcFileName, NewCatalogName, ref m_SnCManager);
                }

                AddCatalog(NewCatalogName);
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// A spec built from an existing one is a copy of the opened source saved under a pspx
        /// name, and the source's catalog references part is copied across. A spec built from a
        /// template is a new package, given one catalog reference when a referenced catalog is
        /// supplied. Either way the description is saved, the specification is closed and disposed,
        /// and the new path goes to AddSpec.
        /// </summary>
        private void CreateSpec(string NewSpecName, string Desc, string TemplateFileName, string ReferencedCatalog, bool bFromExisting, string ExistingSpecName)
        {
            Autodesk.ProcessPower.PartsRepository.Specification.PipePartSpecification pps = null;
            EditorCatalogFileReferences references = new EditorCatalogFileReferences();

            if (bFromExisting)
            {

                using (Autodesk.ProcessPower.PartsRepository.Specification.PipePartSpecification srcSpec = Autodesk.ProcessPower.PartsRepository.Specification.PipePartSpecification.OpenSpecification(ExistingSpecName))
                {
                    srcSpec.StringTable = DisplayNamesReader;
            
                    // For example, "Pipe.xml" becomes "Pipe.pspx". AddSpec below still receives
                    // NewSpecName.
                    string pspFileName = Path.ChangeExtension(NewSpecName, "pspx");  // Convert existing spec to new spec (pspx).
                    pps = Autodesk.ProcessPower.PartsRepository.Specification.PipePartSpecification.CreateCopy(Name, pspFileName, srcSpec);

                    // spec reference
                    srcSpec.LoadXPackagePart(HelperUtils.CatReferences, HelperUtils.CatReferenceType, 
                        HelperUtils.CatReferenceUri, references);
                    pps.SaveXPackagePart(HelperUtils.CatReferences, HelperUtils.CatReferenceType, HelperUtils.CatReferenceUri, 
                        references);
                }
            }
            else
            {
                pps = Autodesk.ProcessPower.PartsRepository.Specification.PipePartSpecification.CreateSpecificationPackage(Name, NewSpecName, TemplateFileName);
                // spec reference
                if (!string.IsNullOrEmpty(ReferencedCatalog))
                {
                    // The reference name is the catalog file name without its extension, e.g.
                    // "C:\Cat\Pipe.pcat" gives "Pipe". With no referenced catalog, no references
                    // part is written.
                    EditorCatalogFileReference reference = new EditorCatalogFileReference(Path.GetFileNameWithoutExtension(ReferencedCatalog), ReferencedCatalog);
                    references.Add(reference);
                    pps.SaveXPackagePart(HelperUtils.CatReferences, HelperUtils.CatReferenceType, HelperUtils.CatReferenceUri, references);
                }
            }

            // The file is saved, closed and disposed before AddSpec gets its path.
            pps.Description = Desc;
            pps.AcceptChanges();
            pps.Close();
            pps.Dispose();

            try
            {
                // Failures in AddSpec are swallowed, so the new spec file stays on disk even if it
                // isn't added.
                AddSpec(NewSpecName);
            }
            catch { }           
        }

        /// <summary>
        /// Inialize the file loading check
        /// </summary>
        private void StartLoadFiles()
        {
            // Each load starts a new dictionary, and its keys ignore case, so "A.pspx" and
            // "a.PSPX" are one key.
            m_openedFiles = new Dictionary<string, int[]>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Check and prompt for read-only file solution
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        private OpenReadOnlyFile.OpenReadOnlyFileReturnStatus PromptToChangeReadOnlyStatus(string FileName)
        {
            // A writable file returns eContinue with no dialog. A read-only file shows the modal
            // OpenReadOnlyFile dialog and returns the status the user picked there.
            if (Helper.IsFileReadOnly(FileName))
            {
                OpenReadOnlyFile view = new OpenReadOnlyFile(FileName); // the dialog for the read-only solution
                view.Owner = this;
                view.ShowDialog();
                return view.ReturnStatus;
            }
            else
            {
                return OpenReadOnlyFile.OpenReadOnlyFileReturnStatus.eContinue;
            }
        }

        /// <summary>
        /// Returns null when the file doesn't exist or OpenCatalog returns null; otherwise it
        /// returns the open catalog with its string table set. The caller owns the result and must
        /// dispose it, as OpenFile and CreateCatalog do.
        /// </summary>
        public PipePartCatalog OpenCatalogCheckStatus(string catfile)
        {
            if (!File.Exists(catfile)) return null;

            PipePartCatalog opendCatalog = PipePartCatalog.OpenCatalog(catfile);
            if (opendCatalog == null) return null;

            opendCatalog.StringTable = DisplayNamesReader;
            return opendCatalog;
        }

        #endregion
    }
}

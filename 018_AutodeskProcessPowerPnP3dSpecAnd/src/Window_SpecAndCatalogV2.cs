/*
 * Handles closing spec and catalog files, printing the active editor tab, leaving the window, and
 * bringing spec files in line with the catalogs they reference. All of it shares the window's
 * open-file state: SpecFileCollection and CatalogFileCollection, the tab container m_TabContainer
 * that shows them, and m_ControlType, which picks what gets printed. Print and preview turn the
 * tab's print elements into one fixed page each, write them into an in-memory XPS package, and
 * hand that package to a preview window or a print dialog. Synchronization opens the chosen specs
 * itself and compares each referenced catalog's part tables with the spec's tables using
 * PartsMerger. It merges the catalog values into the spec, then closes the repositories it opened.
 */
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using PnPLogging;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.DataObjects;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Documents;
using System.Globalization;
using IoPath = System.IO.Path;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditor;
using System.Windows.Markup;
using Autodesk.ProcessPower.Common;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Interaction logic for Window_SpecAndCatalogV2.xaml
    /// </summary>
    public partial class Window_SpecAndCatalogV2 : Window
    {
        /// <summary>
        /// Returns the Reference of each entry in ECFRs whose Name no open spec lists among its
        /// referenced catalogs. It only collects these references and does not close anything
        /// itself.
        /// </summary>
        private StringCollection CloseNoneReferencedCatalogs(EditorCatalogFileReferences ECFRs)
        {
            StringCollection ClosedFiles = new StringCollection();

            // A null or empty reference list gives back an empty collection, never null, so
            // callers can iterate the result directly.
            if (ECFRs == null || ECFRs.Count == 0)
            {
                return ClosedFiles;
            }

            foreach (EditorCatalogFileReference ecfr in ECFRs)
            {
                if (IsCatalogReferenced(ecfr.Name) == false)
                {
                    // The test uses the entry's Name, but the value returned is its Reference, so
                    // callers receive whatever the reference field holds rather than the catalog
                    // name.
                    ClosedFiles.Add(ecfr.Reference);
                }
            }
            return ClosedFiles;
        }
        //True if catalog referenced by any within the collection of spec files
        private bool IsCatalogReferenced(string catalog)
        {
            // With no spec files open, no catalog can be referenced. Otherwise the loop returns
            // true at the first spec whose ReferencedCatalogs contains the name.
            if (SpecFileCollection.Count == 0)
            {
                return false;
            }
            foreach (SpecFileObject sfo in SpecFileCollection.Values)
            {
                if (sfo.PipePartSpecification.ReferencedCatalogs.Contains(catalog))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Drops a spec from the window by its path. A null or empty path does nothing, and any
        /// exception is assigned to the logger instead of propagating.
        /// </summary>
        private void RemoveSpec(string SpecPath)
        {
            using (UnifiedLogger logger = new UnifiedLogger())
            {
                try
                {
                    if (String.IsNullOrEmpty(SpecPath))
                    {
                        return;
                    }
                    // The collection entry is removed before the tab. If the tab removal throws,
                    // the spec is already gone from SpecFileCollection and the error is only
                    // logged.
                    SpecFileCollection.Remove(SpecPath);
                    m_TabContainer.RemoveSpec(SpecPath);
                }
                catch (Exception excep)
                {
                    logger.Error = excep;
                }
            }
        }
        /// <summary>
        /// Resolves a catalog path to its open CatalogFileObject and closes it with a save prompt.
        /// Paths that are empty or not open are ignored.
        /// </summary>
        private void CloseCatalogFile(string catalogPath)
        {
            if (String.IsNullOrEmpty(catalogPath))
            {
                return;
            }
            CatalogFileObject cfo = CatalogFileCollection.GetCatalogFileObject(catalogPath);
            if (cfo == null)
            {
                return;
            }
            CloseCatalogFile(cfo, true);
        }
        /// <summary>
        /// Closes one open catalog. It offers to save first when bPrompt is true, then removes the
        /// catalog from the window and closes its repository.
        /// </summary>
        private void CloseCatalogFile(CatalogFileObject CFO, bool bPrompt)
        {
            // Cancelling the save leaves the catalog open and listed, so nothing further happens.
            if (SaveCatalogFile(CFO, bPrompt, true) == FileSaveStatus.eCancel)
            {
                return;
            }
            // The catalog is taken out of the collection and the tabs before its repository is
            // closed. This way no tab is still showing data from a closed repository.
            RemoveCatalog(CFO.FileName);
            CFO.PartsRepository.Close();
        }
        /// <summary>
        /// Removes the catalog from CatalogFileCollection and from the tab container. The removeall
        /// flag is passed unchanged to the tab container. An empty path is ignored.
        /// </summary>
        private void RemoveCatalog(string CatalogPath, Boolean removeall = false)
        {
            if (String.IsNullOrEmpty(CatalogPath))
            {
                return;
            }
            CatalogFileCollection.Remove(CatalogPath);
            m_TabContainer.RemoveCatalog(CatalogPath, removeall);
        }

        private void PrintPreview_Click(object sender, RoutedEventArgs e)
        {
            HandlePrintPreview();
        }
        private void Print_Click(object sender, RoutedEventArgs e)
        {
            HandlePrint();
        }

        /// <summary>
        /// Builds the pages for the current editor tab and shows them in a modal PrintPreview
        /// window. Any exception ends the preview silently.
        /// </summary>
        private void HandlePrintPreview()
        {
            try
            {
                PageSetupSettings UserSettingsReader = null;
                XmlIO_Helper.ReadPageSetupUserSettingsXML(ref UserSettingsReader);

                //Default is letter format
                double pageWidth = 816;
                // Sizes are in WPF device-independent units of 1/96 inch. 816 = 8.5 × 96 and 1056
                // = 11 × 96, which gives an 8.5 × 11 inch letter page.
                double pageHeight = 1056;

                ArrayList printElements = null;
                // The editor type picks the print source: spec sheet, branch table, or catalog for
                // every other tab type.
                if (m_ControlType == SnCTabType.eSpecEditor)
                {
                    printElements = m_TabContainer.GetSpecSheetPrintElement(pageWidth, pageHeight);
                }
                else if (m_ControlType == SnCTabType.eBranchTableEditor)
                {
                    printElements = m_TabContainer.GetBranchPrintElement(pageWidth, pageHeight);
                }
                else
                {
                    printElements = m_TabContainer.GetCatalogPrintElement(pageWidth, pageHeight);
                }
                // When there are no elements, no document is built and no preview is shown.
                if (printElements.Count == 0)
                {
                    return;
                }
                FixedDocument fixedDoc = new FixedDocument();

                // Each element becomes its own FixedPage inside its own PageContent, so the
                // preview shows one page per element, in list order.
                foreach (UIElement element in printElements)
                {
                    PageContent pageContent = new PageContent();
                    fixedDoc.Pages.Add(pageContent);

                    FixedPage fixedPage = new FixedPage();
                    ((IAddChild)pageContent).AddChild(fixedPage);

                    fixedPage.Children.Add(element);
                }
                // The XPS package lives only in memory and is registered with PackageStore under a
                // pack URI, so XpsDocument can resolve it by that URI.
                Package package = Package.Open(new MemoryStream(), FileMode.Create, FileAccess.ReadWrite);
                Uri documentUri = new Uri("pack://document.xps");
                // PackageStore.AddPackage throws if the URI is already registered. Removing any
                // earlier registration first lets the fixed URI be reused on every preview.
                PackageStore.RemovePackage(documentUri);
                PackageStore.AddPackage(documentUri, package);
                XpsDocument xpsDocument = new XpsDocument(package, CompressionOption.NotCompressed, documentUri.AbsoluteUri);
                (XpsDocument.CreateXpsDocumentWriter(xpsDocument) as XpsDocumentWriter).Write(fixedDoc);
                 
                // ShowDialog blocks until the preview closes, so unregistering the package
                // afterwards does not pull it away from an open preview.
                PrintPreview PP = new PrintPreview(xpsDocument);
                PP.Owner = this;
                PP.ShowDialog();
                PackageStore.RemovePackage(documentUri);

            }
            catch (Exception)
            {
                return;
            }
        }
        /// <summary>
        /// Asks the user for a printer and page range, builds pages sized to that printer's
        /// printable area, and prints them. Exceptions end the operation silently.
        /// </summary>
        private void HandlePrint()
        {
            try
            {
                PageSetupSettings UserSettingsReader = null;
                // The page setup settings are read and then written straight back unchanged.
                XmlIO_Helper.ReadPageSetupUserSettingsXML(ref UserSettingsReader);
                XmlIO_Helper.WritePageSetupUserSettingsXML(UserSettingsReader);

                System.Windows.Controls.PrintDialog PD = new PrintDialog();
                PD.PageRangeSelection = PageRangeSelection.AllPages;
                // All pages is preselected, but the user may still enter a page range in the
                // dialog.
                PD.UserPageRangeEnabled = true;

                bool? printed = PD.ShowDialog();
                // Letter size at 96 units per inch is the fallback. It is replaced by the
                // printer's printable area when that can be read, and a failure there keeps the
                // letter size.
                double pageWidth = 816;
                double pageHeight = 1056;
                try
                {
                    pageWidth = PD.PrintableAreaWidth;
                    pageHeight = PD.PrintableAreaHeight;
                }
                catch (Exception)
                { 
                }
                // The dialog result is nullable. Only an explicit true prints; false or null, such
                // as when the dialog is cancelled, skips everything.
                if (printed == true)
                {
                    FixedDocument fixedDoc = new FixedDocument();

                    ArrayList printElements = null;
                    if (m_ControlType == SnCTabType.eSpecEditor)
                    {
                        printElements = m_TabContainer.GetSpecSheetPrintElement(pageWidth, pageHeight);
                    }
                    else if (m_ControlType == SnCTabType.eBranchTableEditor)
                    {
                        printElements = m_TabContainer.GetBranchPrintElement(pageWidth, pageHeight);
                    }
                    else
                    {
                        printElements = m_TabContainer.GetCatalogPrintElement(pageWidth, pageHeight);
                    }
    
                    // As in the preview, each print element becomes one fixed page, in the order
                    // the tab container returned them.
                    foreach (UIElement element in printElements)
                    {
                        PageContent pageContent = new PageContent();
                        fixedDoc.Pages.Add(pageContent);

                        FixedPage fixedPage = new FixedPage();
                        ((IAddChild)pageContent).AddChild(fixedPage);
                        fixedPage.Children.Add(element);
                    }
                    // Unlike the preview path, the URI is added without removing an earlier
                    // registration first.
                    Package package = Package.Open(new MemoryStream(), FileMode.Create, FileAccess.ReadWrite);
                    Uri documentUri = new Uri("pack://document.xps");
                    PackageStore.AddPackage(documentUri, package);
                    XpsDocument xpsDocument = new XpsDocument(package, CompressionOption.NotCompressed,
                                                                         documentUri.AbsoluteUri);
                    (XpsDocument.CreateXpsDocumentWriter(xpsDocument) as XpsDocumentWriter).Write(fixedDoc);

                    var documentSequence = xpsDocument.GetFixedDocumentSequence();
                    // Printing goes through the document sequence's paginator, with the job
                    // described by a resource string. The package is unregistered only after
                    // PrintDocument returns.
                    PD.PrintDocument(documentSequence.DocumentPaginator, Properties.Resources.IDS_PRINT_PRINTJOBDESC);
                    PackageStore.RemovePackage(documentUri);
                                       
                }
                
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Offers to save and closes all spec files first, then all catalog files. The window
        /// closes only if neither step was cancelled.
        /// </summary>
        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            FileSaveStatus SpecSave = CloseAllSpecFiles(true);
            FileSaveStatus CatSave = CloseAllCatalogFiles(true);

            // Both close calls have already run when this check happens. Cancelling the catalog
            // prompt still leaves the specs closed, and the window stays open.
            if (SpecSave == FileSaveStatus.eCancel ||
                CatSave == FileSaveStatus.eCancel)
            {
                return;
            }
            this.Close();

        }
        private void EditValveOperators_Click(object sender, RoutedEventArgs e)
        {
            m_TabContainer.HandleEditValveOperators();
        }
        private void AssignWallThickness_Click(object sender, RoutedEventArgs e)
        {
            HandleAssignWallThickness();

        }
        private void SynchronizeSpecsWithCatalogs_Click(object sender, RoutedEventArgs e)
        {
            HandleSynchronizeSpecsWithCatalogs();
        }

        /// <summary>
        /// Opens the wall-thickness mapping dialog for the current spec, the currently open
        /// catalog, and a dictionary of all open catalogs. Errors are logged rather than thrown.
        /// </summary>
        private void HandleAssignWallThickness()
        {
            using (UnifiedLogger logger = new UnifiedLogger())
            {
                try
                {
                    string CurrentCat = m_TabContainer.CurrentOpenCatalog();
                    SpecFileObject SFO = GetCurrentSpecFileObject();
                    Dictionary<string, CatalogFileObject> CFOList = CatalogFileCollection.GetCatalogFileDictionary();
                    WallThicknessAssignMapping MapPage = new WallThicknessAssignMapping(SFO, CurrentCat, CFOList);
                    MapPage.Owner = this;
                    MapPage.ShowDialog();

                    SFO = null;
                    CFOList = null;
                }
                catch (Exception excep)
                {
                    logger.Error = excep;
                }
            }
        }

        /// <summary>
        /// Lets the user pick spec files on disk, synchronizes each with its referenced catalogs
        /// without per-spec prompts, then reports which specs succeeded and which failed.
        /// </summary>
        private void HandleSynchronizeSpecsWithCatalogs()
        {
            // We need two groups of lists, what we did with the referenced catalogs, and what we need to open, to update parts, because the
            // later might not be inside the spec
            // 1. Get Specs to match, only add a spec if it does not exist currently(table readonly error)
            try
            {
                System.Windows.Forms.OpenFileDialog openSpecDlg = new System.Windows.Forms.OpenFileDialog();
                openSpecDlg.Filter = Properties.Resources.IDS_SPEC_FILE_FILTER;
                openSpecDlg.FilterIndex = 1;
                openSpecDlg.RestoreDirectory = true;
                openSpecDlg.CheckFileExists = true;
                // Several specs can be chosen at once, and only files that exist are accepted.
                openSpecDlg.Multiselect = true;


                if (openSpecDlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                string[] specFiles = openSpecDlg.FileNames;

                Dictionary<string, SpecFileObject> newSpecFiles = new Dictionary<string, SpecFileObject>();

                // The progress dialog is modeless, so the loop below can update it while it is
                // shown. It receives the shared m_SnCManager by reference.
                ProgressDialog PD = new ProgressDialog(ref m_SnCManager);
                PD.Owner = this;
                PD.SetMainOperationText(Properties.Resources.IDS_SYNC_INITIALIZING);
                PD.Show();

                StringCollection SpecSuccessUpdateFilePaths = new StringCollection();
                StringCollection SpecFailUpdateFilePaths = new StringCollection();
                foreach (string SpecFile in specFiles)
                {
                    try
                    {
                        // Files not recognized as spec files are skipped without being listed as
                        // failures.
                        if (!Helper.IsSpecFile(SpecFile))
                        {
                            continue;
                        }

                        // A spec already open in this window is not reopened here and is reported
                        // as failed.
                        if (SpecFileCollection.Contains(SpecFile))
                        {
                            SpecFailUpdateFilePaths.Add(SpecFile);
                            continue;
                        }

                        // Read-only specs cannot take merged values, so they are reported as
                        // failed before being opened.
                        if (Helper.IsFileReadOnly(SpecFile))
                        {
                            SpecFailUpdateFilePaths.Add(SpecFile);
                            continue;
                        }

                        PipePartSpecification PPS = PipePartSpecification.OpenSpecification(SpecFile);
                        PPS.StringTable = DisplayNamesReader;
                        // AutoAccept is turned on for these specs, and DisplayNamesReader is
                        // assigned as the string table before any parts are read.
                        PPS.AutoAccept = true;

                        EditorCatalogFileReferences ECFRs = new EditorCatalogFileReferences();

                        // The catalog file references stored in the spec package are loaded into
                        // ECFRs. This is what lets SynchorizeSpecWithCatalogs find each catalog's
                        // file path.
                        PPS.LoadXPackagePart(HelperUtils.CatReferences,
                                               HelperUtils.CatReferenceType,
                                               HelperUtils.CatReferenceUri,
                                               ECFRs);

                        SpecFileObject SFO = new SpecFileObject(PPS, SpecFile);
                        SFO.CatalogFileReferences = ECFRs;
                        newSpecFiles.Add(SpecFile, SFO);
                    }
                    catch (Exception)
                    {
                        // Any failure while opening a spec records it as failed and moves on to
                        // the next file.
                        SpecFailUpdateFilePaths.Add(SpecFile);
                        continue;
                    }
                }

                PD.SetMainOperationText(Properties.Resources.IDS_SYNC_PROGRESS);
                // Progress here advances once per opened spec. For example, with 3 specs it goes
                // to 33.3, 66.7, then 100 percent.
                double StepsCompleted = 0;

                StringCollection SuccessSpecs = new StringCollection();
                foreach (KeyValuePair<string, SpecFileObject> KP in newSpecFiles)
                {
                    try
                    {
                        // Passing false suppresses message boxes and the per-class progress steps,
                        // so only the per-spec step below moves the bar.
                        bool? Result = SynchorizeSpecWithCatalogs(KP.Value, false, PD);
                        if (Result == true)
                        {
                            SuccessSpecs.Add(KP.Key);
                            // A true result means differences were merged, so the spec's changes
                            // are accepted and saved into its repository.
                            KP.Value.PipePartSpecification.AcceptChanges();
                        }
                        else if (Result == false)
                        {
                            SpecFailUpdateFilePaths.Add(KP.Key);
                        }
                        else
                        {
                            // A null result means no differences were found. The spec is already
                            // in line with its catalogs and counts as a success.
                            SuccessSpecs.Add(KP.Key);
                        }
                    }
                    catch
                    {
                        SpecFailUpdateFilePaths.Add(KP.Key);
                    }
                    StepsCompleted++;
                    PD.ProgressStepTo((double)(StepsCompleted * 100) / (double)(newSpecFiles.Count));
                }
                PD.ProgressStepComplete();

                // The completion dialog lists successful and failed spec paths.
                SynchronizationCompleteDialog ScD = new SynchronizationCompleteDialog(SuccessSpecs, SpecSuccessUpdateFilePaths, SpecFailUpdateFilePaths);
                ScD.Owner = this;
                ScD.ShowDialog();

                // Repositories of specs opened for this run are closed after the report, including
                // those that failed to synchronize.
                foreach (KeyValuePair<string, SpecFileObject> KP in newSpecFiles)
                {
                    KP.Value.PartsRepository.Close();
                }
            }
            catch (Exception)
            {
                return;
            }
        }
        /// <summary>
        /// Compares one spec with each catalog it references and optionally merges catalog values
        /// into it. Returns false when nothing can be done, a catalog file is missing, or the user
        /// declines. Returns null when no differences exist. Returns true once at least one merger
        /// has been applied.
        /// </summary>
        private bool? SynchorizeSpecWithCatalogs(SpecFileObject SFO, bool bPromptMessages, ProgressDialog PD)
        {
            // The result starts as false, so every early return below reports a failed or declined
            // update.
            bool? Updated = false;
            if (SFO == null)
            {
                return Updated;
            }

            StringCollection RefCatalogs = SFO.PipePartSpecification.ReferencedCatalogs;
            // A spec with no catalog references has nothing to compare against, and the result
            // stays false.
            if (RefCatalogs == null || RefCatalogs.Count == 0)
            {
                if (bPromptMessages)
                {
                    MessageBox.Show(Properties.Resources.IDS_SYNC_NOREFERENCESTEXT,
                                   Properties.Resources.IDS_SYNC_NOREFERENCES,
                                   MessageBoxButton.OK,
                                   MessageBoxImage.Warning);
                }
                return Updated;
            }
            Dictionary<PartsMerger, ColumnValueDifference[]> mergers = new Dictionary<PartsMerger, ColumnValueDifference[]>();
            ArrayList UpdateIndexes = new ArrayList();

            List<CatalogFileObject> CatalogList = new List<CatalogFileObject>();
            List<CatalogFileObject> OpenedCatalogs = new List<CatalogFileObject>();
            // Mergers and differing part ids are gathered across all referenced catalogs before
            // any change is made. The spec is then updated in one pass.
            foreach (string referencedCatalog in RefCatalogs)
            {
                // Get reference from spec file because could not use spec filters
                if (PD != null)
                {
                    PD.SetSubOperationText(String.Format(CultureInfo.CurrentCulture, Properties.Resources.IDS_SYNC_SYNCING, SFO.PipePartSpecification.Name, referencedCatalog));
                }

                string Path = string.Empty;
                // The stored file reference is tried first. If it is empty, a default catalog
                // location is derived from the catalog name and the spec's original repository
                // version.
                Path = SFO.CatalogFileReferences.GetCatalogFileReference(referencedCatalog);
                if (String.IsNullOrEmpty(Path))
                {
                    FindDefaultCatalogPath(ref Path, referencedCatalog, SFO.PartsRepository.OriginalVersion);
                    if (File.Exists(Path))
                    {
                        if (!Helper.IsFileReadOnly(SFO.FileName))
                        {
                            // A default path that exists is written back into the spec's
                            // references, unless the spec file is read-only. Later runs then find
                            // it directly.
                            SFO.CatalogFileReferences.Add(new EditorCatalogFileReference(referencedCatalog, Path));
                            SFO.PipePartSpecification.AcceptChanges();
                        }
                    }
                    else
                    {
                        if (bPromptMessages)
                        {
                            MessageBox.Show(string.Format(CultureInfo.CurrentCulture, Properties.Resources.IDS_SYNC_CANNOTOPENREFERENCE, referencedCatalog),
                                   Properties.Resources.IDS_SYNC_MISSINGREFERENCE,
                                   MessageBoxButton.OK,
                                   MessageBoxImage.Warning);
                        }
                        // A referenced catalog that cannot be located aborts the whole
                        // synchronization. Catalogs opened so far are closed first, so no
                        // repositories are left open.
                        CloseOpenedCatalogs(OpenedCatalogs);
                        return Updated;
                    }
                }
                CatalogFileObject CFO = null;
                // A catalog already open in the window is reused. Otherwise it is opened here, and
                // a catalog that fails to open is skipped rather than aborting.
                CFO = CatalogFileCollection.GetCatalogFileObject(Path);
                if (CFO == null)
                {
                    PipePartCatalog PPC = OpenCatalogCheckStatus(Path);
                    if (PPC == null)
                    {
                        continue;
                    }
                    // AutoAccept is off for the catalog, so reading it during the comparison does
                    // not accept any pending changes in it.
                    PPC.AutoAccept = false;
                    CFO = new CatalogFileObject(PPC, Path);
                    if (CFO == null)
                    {
                        continue;
                    }
                }

                StringCollection PnPValues = new StringCollection();
                PnPValues.Add(HelperUtils.PnPClassName);

                // The distinct part class names used by the spec's engineering items decide which
                // catalog tables are compared.
                DataTable ClassTable = SFO.PartsRepository.Database.Tables[HelperUtils.EngineeringItems].SelectDistinct(PnPValues, string.Empty, null);
                foreach (DataRow row in ClassTable.Rows)
                {
                    if (PD != null & bPromptMessages)
                    {
                        // The increment splits 100 across every catalog-class pair. For example, 2
                        // catalogs and 5 classes give 100 / (2 × 5) = 10 per class. It is used
                        // only when prompting.
                        PD.ProgressIncrement = (100d / ((RefCatalogs.Count) * (ClassTable.Rows.Count)));
                        PD.ProgressStep();
                    }
                    if (!row.IsNull(HelperUtils.PnPClassName) && !String.IsNullOrEmpty(row[HelperUtils.PnPClassName].ToString()))
                    {
                        try
                        {
                            string ClassName = row[HelperUtils.PnPClassName].ToString();
                            // Equipment and nozzle classes are never synchronized from catalogs.
                            if (String.Compare(HelperUtils.Equipment, ClassName, StringComparison.OrdinalIgnoreCase) == 0 ||
                                (String.Compare(HelperUtils.Nozzle, ClassName, StringComparison.OrdinalIgnoreCase) == 0))
                            {
                                continue;
                            }
                            bool IsValve = false;
                            if (String.Compare(HelperUtils.Valve, ClassName, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                IsValve = true;
                            }
                            // A class missing from either the catalog or the spec is skipped,
                            // since there is nothing to compare.
                            PnPTable Catalogtable = CFO.PipePartCatalog.GetPartTable(ClassName);
                            if (Catalogtable == null)
                            {
                                continue;
                            }
                            StringCollection Cataloguecolumns = new StringCollection();
                            foreach (PnPColumn Column in Catalogtable.AllColumns)
                            {
                                Cataloguecolumns.Add(Column.Name);
                            }

                            PnPTable SpecTable = SFO.PipePartSpecification.GetPartTable(ClassName);
                            if (SpecTable == null)
                            {
                                continue;
                            }

                            StringCollection Specdcolumns = new StringCollection();
                            foreach (PnPColumn Column in SpecTable.AllColumns)
                            {
                                Specdcolumns.Add(Column.Name);
                            }

                            // The user's update settings decide which properties of each class are
                            // refreshed, and whether user-added properties are included.
                            PnPCommonUIMgdCs.SpecUpdateSettings UpdateSettings = Helper.GetSpecEditorUpdateSetting();
                            bool BeIncludeCustomProperty = UpdateSettings.BeUpdateUserAddedProperty;
                            StringCollection UpdateCatalogProps = UpdateSettings.getPartClassUpdateProps(ClassName, CFO.PartsRepository, BeIncludeCustomProperty);

                            // For valves with custom properties included, the ValveBody table's
                            // columns are added to the candidate columns. If the catalog has no
                            // ValveBody table, the whole class is skipped.
                            if (IsValve && BeIncludeCustomProperty)
                            {
                                Catalogtable = CFO.PipePartCatalog.GetPartTable(HelperUtils.ValveBody);
                                if (Catalogtable == null)
                                {
                                    continue;
                                }
                                foreach (PnPColumn Column in Catalogtable.AllColumns)
                                {
                                    if (!Cataloguecolumns.Contains(Column.Name))
                                    {
                                        Cataloguecolumns.Add(Column.Name);
                                    }
                                }
                            }

                            // Only columns present in the catalog, present in the spec, and chosen
                            // in the settings are compared. For example, catalog {A, B, C}, spec
                            // {B, C, D} and settings {C, D} give {C}.
                            StringCollection UpdatedColumn = new StringCollection();
                            foreach (string Column in Cataloguecolumns)
                            {
                                if (UpdateCatalogProps.Contains(Column) && Specdcolumns.Contains(Column))
                                {
                                    UpdatedColumn.Add(Column);
                                }
                            }

                            string catalogFilter = string.Empty;
                            PnPRowIdArray catalogIds = new PnPRowIdArray();

                            if (IsValve)
                            {
                                string strValveSizeFilter = string.Empty;
                                // For valves, this call fills in the spec valve ids plus a valve
                                // size filter and a catalog filter, through its ref and array
                                // arguments.
                                PnPRowIdArray ValveResult = SFO.PipePartSpecification.SelectValveIdsByCatalogName(referencedCatalog, ref strValveSizeFilter, catalogIds, ref catalogFilter);
                                RepositoryPartsSource SpecValvebody = new RepositoryPartsSource(SFO.PipePartSpecification, ClassName, HelperUtils.ValveBodyPartSizeId, false, UpdatedColumn);
                                SpecValvebody.PartIds = ValveResult;
                                // The spec's valve body rows, keyed by ValveBodyPartSizeId, are
                                // matched against the catalog's ValveBody table, keyed by
                                // SizeRecordId and limited by the size filter.
                                RepositoryPartsSource CatalogValveBody = new RepositoryPartsSource(CFO.PipePartCatalog, HelperUtils.ValveBody, HelperUtils.SizeRecordId, true, UpdatedColumn);
                                CatalogValveBody.PartsFilter = strValveSizeFilter;
                                PartsMerger pm = new PartsMerger(SpecValvebody, CatalogValveBody);

                                ColumnValueDifference[] result = pm.ComparePartsDeep();
                                mergers.Add(pm, result);
                                // When DefaultOperator is among the updated properties, the
                                // catalog is remembered so that valve actuators and mappings are
                                // rebuilt from it later.
                                if (UpdateCatalogProps.Contains("DefaultOperator"))
                                {
                                    CatalogList.Add(CFO);
                                }
                            }
                            else
                            {
                                // For other classes, this selects the ids of spec parts taken from
                                // this catalog, together with the matching catalog filter.
                                catalogIds = SFO.PipePartSpecification.SelectPartIdsByCatalogName(ClassName, referencedCatalog, ref catalogFilter);
                            }
                            // Both sides are keyed by SizeRecordId. The spec side is limited to
                            // the selected ids, and the catalog side to the returned filter.
                            RepositoryPartsSource SpecPart = new RepositoryPartsSource(SFO.PipePartSpecification, ClassName, HelperUtils.SizeRecordId, false, UpdatedColumn);
                            SpecPart.PartIds = catalogIds;
                            RepositoryPartsSource CatalogPart = new RepositoryPartsSource(CFO.PipePartCatalog, ClassName, HelperUtils.SizeRecordId, true, UpdatedColumn);
                            CatalogPart.PartsFilter = catalogFilter;
                            PartsMerger pms = new PartsMerger(SpecPart, CatalogPart);
                            ColumnValueDifference[] results = pms.ComparePartsDeep();
                            // Deep comparison results are stored with their merger, so they can be
                            // merged later without comparing again.
                            mergers.Add(pms, results);

                        }
                        catch (Exception)
                        {
                            // An error in one class skips only that class; the other classes and
                            // catalogs are still compared.
                            continue;
                        }
                    }

                }
                // This collects each spec part id (PartId1) that has a difference, without
                // duplicates. These ids decide whether an update happens and which rows the user
                // sees.
                foreach (KeyValuePair<PartsMerger, ColumnValueDifference[]> kvp in mergers)
                {
                    foreach (ColumnValueDifference cvd in kvp.Value)
                    {
                        //If the same index is already marked for update, skip checking this
                        if (!UpdateIndexes.Contains(cvd.PartId1))
                        {
                            UpdateIndexes.Add(cvd.PartId1);
                        }
                    }
                }
                if (CatalogList.Count > 0)
                {
                    // The -1 id keeps the list non-empty, so the actuator update path still runs
                    // when only DefaultOperator needs refreshing. It also adds a PnPID = -1 term
                    // to the filter.
                    UpdateIndexes.Insert(0, -1);
                }
                // Only catalogs opened by this method are tracked for closing. Catalogs the user
                // already has open stay open.
                if (!CatalogFileCollection.Contains(CFO.FileName))
                {
                    OpenedCatalogs.Add(CFO);
                }
            }

            if (bPromptMessages && PD != null)
            {
                PD.ProgressStepComplete();
            }
            // No differing ids means the spec already matches. The result becomes null, and when
            // prompting an empty notification is shown.
            if (UpdateIndexes.Count == 0)
            {
                Updated = null;
                if (bPromptMessages)
                {
                    SpecUpdateNotification SpecPage = new SpecUpdateNotification(null);
                    SpecPage.Owner = this;
                    SpecPage.ShowDialog();
                }
                CloseOpenedCatalogs(OpenedCatalogs);
                return Updated;
            }
            else
            {
                // This builds a row filter over the spec's ids. For example, ids 12 and 40 give
                // "<PnPID> = 12 OR <PnPID> = 40".
                bool Firstrun = true;
                string Filter = string.Empty;
                foreach (int Index in UpdateIndexes)
                {
                    if (!Firstrun)
                    {
                        Filter = Filter + " OR ";
                    }
                    Firstrun = false;
                    Filter = Filter + PnPDatabase.PnPID + " = " + Index.ToString();
                }

                bool bModify = false;
                // When prompting, the modified rows are shown, and the merge happens only if the
                // dialog returns true. Without prompting, the merge always proceeds.
                if(bPromptMessages)
                {
                    ArrayList UpdateType = new ArrayList();
                    UpdateType.Add(SpecialRowType.MODIFIED);
                    SpecUpdateNotification SpecPage = new SpecUpdateNotification(SpecHelper.FetchSpecRows(SFO.FileName, SFO.PipePartSpecification, Filter, UpdateType, false, false));
                    SpecPage.Owner = this;
                    if (SpecPage.ShowDialog() == true)
                    {
                        bModify = true;
                    }
                }
                else
                {
                    bModify = true;
                }

                if (bModify)
                {
                    foreach (KeyValuePair<PartsMerger, ColumnValueDifference[]> kvp in mergers)
                    {
                        PartsMerger pm = kvp.Key;
                        ColumnValueDifference[] result = kvp.Value;
                        try
                        {
                            // Differences are written into part source one, which is the spec side
                            // in every merger built above.
                            pm.MergeDifferences(result, CompareTarget.PARTSOURCE_ONE);
                        }
                        catch
                        {
                            // Just don't update for this merger
                        }
                        // The result is set to true for each merger reached, even when that
                        // merger's merge threw and was ignored.
                        Updated = true;
                    }
                    try
                    {
                        // Valve actuators and mappings are rebuilt after the part merge. Failures
                        // here are ignored and do not change the result.
                        UpdateValveActuatorAndMapping(SFO, CatalogList);
                    }
                    catch
                    {
                    }
                }

            }
            // Catalogs opened only for this comparison are closed on the normal path as well.
            CloseOpenedCatalogs(OpenedCatalogs);
            return Updated;
        }

        /// <summary>
        /// Closes the repository of each listed catalog. It is used only for catalogs that
        /// synchronization opened itself.
        /// </summary>
        private void CloseOpenedCatalogs(List<CatalogFileObject> cfos)
        {
            foreach (CatalogFileObject cfo in cfos)
            {
                cfo.PartsRepository.Close();
            }
        }

        /// <summary>
        /// Rebuilds valve actuator data in the spec for each catalog valve family it contains. It
        /// does nothing when there are no catalogs to import from.
        /// </summary>
        private void UpdateValveActuatorAndMapping(SpecFileObject SFO, List<CatalogFileObject> cfos)
        {
            if (SFO == null || cfos == null || cfos.Count <= 0)
            {
                return;
            }
            // For each family, the order is fixed: existing mappings are deleted, catalog mappings
            // are imported, then each valve's default actuator size is set from the new mappings.
            foreach (Guid FamilyId in GetSpecValveCatalogPartFamilyIds(SFO))
            {
                DeleteValveActuatorMappings(SFO, FamilyId);
                ImportCatalogActuatorMappings(SFO, cfos, FamilyId);
                // Selects the spec's valves whose ValveBodyFamilyId equals the family. The
                // identifier and the Guid literal are both passed through PnPDatabase's SQL
                // quoting helpers.
                string Filter = string.Format("{0}={1}", PnPDatabase.ToSQLIdentifier(HelperUtils.ValveBodyFamilyId), PnPDatabase.ToSQLLiteral(FamilyId));
                PartQueryResults Valves = SFO.PartsRepository.SelectParts(HelperUtils.Valve, Filter);
                if (Valves != null)
                {
                    Part ValvePart = null;
                    while ((ValvePart = Valves.NextPart()) != null)
                    {
                        SetDefaultValveActuatorPartSizeId(ValvePart, SFO);
                    }
                    Valves.Dispose();
                }
            }
        }

        /// <summary>
        /// Collects the distinct catalog part family ids of every valve in the spec. A failed query
        /// yields an empty list.
        /// </summary>
        private List<Guid> GetSpecValveCatalogPartFamilyIds(SpecFileObject sfo)
        {
            List<Guid> FamilyIds = new List<Guid>();
            PartQueryResults Valves = sfo.PartsRepository.SelectParts("Valve", null);
            if (Valves == null)
            {
                return FamilyIds;
            }
            Part ValvePart = null;
            while ((ValvePart = Valves.NextPart()) != null)
            {
                object Value = ValvePart[HelperUtils.CatalogPartFamilyId];
                Guid FamilyId;
                // Valves whose family id is missing or not a valid Guid are skipped, and repeated
                // ids are added only once.
                if (Value != null && Guid.TryParse(Value.ToString(), out FamilyId) && !FamilyIds.Contains(FamilyId))
                {
                    FamilyIds.Add(FamilyId);
                }
            }
            // The query results are disposed once every valve has been read.
            Valves.Dispose();
            return FamilyIds;
        }
    }
}

/*
 * Hosts the spec and catalog editor window: it builds two event managers and a tab container, then
 * routes manager events, menu openings and menu clicks to file operations and editor actions. The
 * main editor's events go to SpecEditorV2_Handler and the welcome screen's events go to
 * WelcomeScreen_Handler; both end in shared helpers such as OpenFile, NewFile and OpenRecentFile.
 * m_ControlType records which editor tab is active, and each submenu-opened handler reads it along
 * with the tab container's current spec and catalog to enable or disable its items. Every menu
 * starts fully enabled and then has items switched off, so the last assignment decides each state.
 */
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dPlantContentUpgrade;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;
using Autodesk.ProcessPower.PnPAcExeBrandRes;
using Autodesk.ProcessPower.PnPAssemblyLoader;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorMgd;
using Autodesk.ProcessPower.PnPCommonArxMgd;
using Autodesk.ProcessPower.PnPCommonMgd;
using PnPLogging;
using ClosedXML.Excel;
using Jot;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Shapes;
using PartFamilyType = Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.PartFamilyMultiSelectType;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Interaction logic for Window_SpecAndCatalogV2.xaml
    /// </summary>
    public partial class Window_SpecAndCatalogV2 : Window
    {
        /// <summary>
        /// Read-only access to the display-string reader that ExtraInitializeComponent builds from
        /// the executable path.
        /// </summary>
        AppStringTableReader DisplayNamesReader { get { return m_dnreader; } }
        #region " Fields "

        /// <summary>
        /// Owns the editor tabs; menu handlers ask it for the current spec, the current catalog and
        /// the selected parts.
        /// </summary>
        private TabContainer m_TabContainer;
        /// <summary>
        /// Manager for events raised by the main editor UI; its handler is SpecEditorV2_Handler.
        /// </summary>
        private SnCManager m_SnCManager;
        /// <summary>
        /// Separate manager for welcome-screen events, so those are handled by
        /// WelcomeScreen_Handler instead of the main editor handler.
        /// </summary>
        private SnCManager m_WelcomeScreenManager;
        /// <summary>
        /// Mirrors the last enable state passed to UpdateAllSpecMenuItems.
        /// </summary>
        private bool m_bCheckForCatalogMenuEnabled;

        private Dictionary<string, int[]> m_openedFiles;
        /// <summary>
        /// Catalog entries paired with a DateTime; created empty in ExtraInitializeComponent.
        /// </summary>
        private Dictionary<string, DateTime> m_openedCatalogsAndModifiedTime;

        /// <summary>
        /// Active editor tab, starting as the spec editor; the File, Specs and Catalogs menus use
        /// it to decide which items apply.
        /// </summary>
        private SnCTabType m_ControlType = SnCTabType.eSpecEditor;
        private OpenFileDialog m_OpenFile_Dialog = new OpenFileDialog();
        /// <summary>
        /// The interval is 30 * 1000 milliseconds, i.e. 30 seconds.
        /// </summary>
        private System.Timers.Timer m_timer = new System.Timers.Timer(30 * 1000);
        private AppStringTableReader m_dnreader;

        #endregion

        #region " Constructors "

        /// <summary>
        /// Settings managers are registered before InitializeComponent, so they exist while the
        /// XAML-built controls and ExtraInitializeComponent are set up.
        /// </summary>
        public Window_SpecAndCatalogV2()
        {
            // Register Settings Managers
            SettingManagerHelper.Register("PnP3dCustomControlLibrary", null);
            SettingManagerHelper.Register(AppDomain.CurrentDomain.FriendlyName, Settings.Default);

            // Builds the XAML-declared controls; ExtraInitializeComponent then uses named elements
            // and creates the managers.
            InitializeComponent();
            ExtraInitializeComponent();

            // Track the application settings and this instance's properties
            Services.Tracker.Track(App.Settings);
            // Tracking starts only after all initialization, so values the tracker applies land on
            // a fully built window.
            Services.Tracker.Track(this);
        }

        /// <summary>
        /// Sets the icon and title, then creates both managers. The tab container must exist before
        /// SetCustomControlForTab shows the starting tab. Handlers are attached after the tabs are
        /// set up, and the display-string reader is taken from the executable path, which
        /// GetCommandLineArgs returns as element 0.
        /// </summary>
        private void ExtraInitializeComponent()
        {
            // Some ExtraInitializeComponent jazz
            this.Icon = PnP3dCustomControlLibrary.HelperUtils.loadIcon(PnPAcExeBrandRes.Resourses.SEAppIco);
            this.Title = PnPAcExeBrandRes.Helper.GetSpecCatalogName();

            //Initialize the Custom OBJECT
            m_SnCManager = new PnP3dCustomControlLibrary.SpecAndCatalogManager(this);
            m_WelcomeScreenManager = new PnP3dCustomControlLibrary.SpecAndCatalogManager(this);

            m_TabContainer = new TabContainer(ref m_SnCManager);
            this.SetCustomControlForTab(m_ControlType);

            //Attach to a handler to recieve events from same
            m_SnCManager.AddHandler(new SpecAndCatalog_EventHandler(SpecEditorV2_Handler));
            m_WelcomeScreenManager.AddHandler(new SpecAndCatalog_EventHandler(WelcomeScreen_Handler));
            m_openedCatalogsAndModifiedTime = new Dictionary<string, DateTime>();
            string[] args = Environment.GetCommandLineArgs();
            if(args!=null) m_dnreader = HelperUtils.GetDisplayStringReader(args[0], false);
        }

        #endregion

        #region " SNC event to होनाहार fires "

        /// <summary>
        /// main destination for events
        /// </summary>
        /// <param name="sender">TabContainer</param>
        /// <param name="e">event passed from SNC for の</param>
        public void SpecEditorV2_Handler(object sender, SpecAndCatalog_EventArgs e)
        {
            // Payload whose concrete type depends on the event: StringData, PartData or
            // BooleanData, cast per case below.
            RootEventArgsData READ = e.Data;

            // Dispatches on the event type; events not listed here are ignored.
            switch (e.EventType)
            {
                case SnCEventType.eShowCatalogs:
                    OpenFile(PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_SPEC_FILE_FILTER);
                    break;

                case SnCEventType.eCreateNewSpecFile:
                    NewFile(false, false);
                    break;

                case SnCEventType.eCatalogShowSpec:
                    OpenFile(PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_CATALOG_FILE_FILTER);
                    break;

                case SnCEventType.eCatalogNameModified:
                    // The new catalog name arrives as StringData and is applied through
                    // SetCatalog.
                    string newCatalogName = (READ as StringData).String;
                    SetCatalog(newCatalogName);
                    break;

                case SnCEventType.eSpecEditor_ShowPartInCatalog:
                    // Shows a wait cursor while the part is selected in the catalog and the view
                    // switches to the catalog editor, then restores the arrow.
                    this.Cursor = System.Windows.Input.Cursors.Wait;
                    Autodesk.ProcessPower.PartsRepository.Part partToSelect = (READ as PartData).Part;
                    SelectPartsInCatalog(partToSelect);
                    this.SetCustomControlForTab(SnCTabType.eCatalogEditor);
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                    break;

                case SnCEventType.eIsMainUISpecEditor:
                    // READ is passed by ref so IsMainUISpecEditor can set the flag the raiser
                    // reads back.
                    this.IsMainUISpecEditor(ref READ);
                    break;

                case SnCEventType.eCloseFile:
                    StringData sData = READ as StringData;
                    // Closes the named catalog file. With no catalogs left, the tab container
                    // drops its catalog; if no specs are open either, the welcome screen replaces
                    // the main UI.
                    CloseCatalogFile(sData.String);
                    if (CatalogFileCollection.CatalogFileDictionary.Count == 0)
                    {
                        m_TabContainer.SetCatalogToNull();
                        if(SpecFileCollection.SpecFileDictionary.Count == 0)
                        ShowWelcomeScreen(true);
                    }
                    break;

                case SnCEventType.eCheckForCatalogUpdates:
                    this.HandleCheckForCatalogUpdates();
                    break;

                case SnCEventType.eSpecEditor_EditValveOperators:
                    m_TabContainer.HandleEditValveOperators();
                    break;

                case SnCEventType.eAddToSpec:
                    this.HandleAddToSpec();
                    break;
                case SnCEventType.eSave:
                    // Saves the spec object currently shown, with both options false.
                    SaveSpecFile(GetCurrentSpecFileObject(), false, false);
                    break;
            }
        }

        /// <summary>
        /// Adds the selected catalog parts to specs. In the spec editor the tab container does all
        /// the work. Otherwise the user picks specs in a dialog, the parts go into each chosen
        /// spec, and the open spec's sheet is refreshed. Any exception is caught and given to the
        /// logger before it is disposed.
        /// </summary>
        private void HandleAddToSpec()
        {
            using (var logger = new UnifiedLogger())
            {
                try
                {
                    if (m_ControlType == SnCTabType.eSpecEditor)
                    {
                        if (m_TabContainer != null)
                            m_TabContainer.HandleAddToSpecClicked();
                    }
                    else
                    {
                        // Offers every loaded spec by its dictionary key; the dialog reports the
                        // chosen ones in IncludedSpecs.
                        StringCollection specCollection = new StringCollection();
                        foreach (KeyValuePair<string, SpecFileObject> objStr in SpecFileCollection.SpecFileDictionary)
                        {
                            specCollection.Add(objStr.Key);
                        }
                        AddPartsToSpec addToSpec = new AddPartsToSpec(specCollection);
                        addToSpec.Owner = this;
                        addToSpec.ShowDialog();
                        // Cancelling or closing the dialog (result false or null) adds nothing.
                        if (addToSpec.DialogResult != true)
                            return;
                        ArrayList alPartsToAdd = m_TabContainer.GetCatalogComponentSelectedParts();
                        // A null or empty selection leaves every spec unchanged.
                        if (alPartsToAdd == null)
                            return;
                        if (alPartsToAdd.Count <= 0)
                            return;

                        string curOpenSpec = m_TabContainer.CurrentOpenSpec();
                        ArrayList CurSpecAListPn2K = null;
                        // Specs are processed in order; if one cannot be resolved the method
                        // returns there, and specs already processed keep their added parts.
                        foreach (string itemSpec in addToSpec.IncludedSpecs)
                        {
                            SpecFileObject SPSPEC = null;
                            SPSPEC = SpecFileCollection.GetSpecFileObject(itemSpec);
                            if (SPSPEC == null)
                                return;
                            ArrayList AListPn2K = null;
                            // Adds the parts from the current catalog to this spec; AListPn2K
                            // receives the resulting list for that spec.
                            Helper.AddCatalogPartsToSpec(ref SPSPEC, alPartsToAdd, m_TabContainer.CurrentOpenCatalog(), out AListPn2K);
                            if (itemSpec == curOpenSpec)
                            {
                                // Only the open spec's result is kept, because only its sheet is
                                // on screen to refresh.
                                CurSpecAListPn2K = AListPn2K;
                            }
                        }
                        if (addToSpec.IncludedSpecs.Contains(m_TabContainer.CurrentOpenSpec()))
                        {
                            // Refreshes the visible spec sheet only when the open spec was among
                            // the chosen specs; otherwise CurSpecAListPn2K stays unused.
                            m_TabContainer.FulFillSpecSheetListForAddToSpec(CurSpecAListPn2K);
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error = ex;
                }
            }
        }

        /// <summary>
        /// Exactly one of the welcome screen and the main UI is visible after each call.
        /// </summary>
        void ShowWelcomeScreen(bool bShow)
        {
            if (bShow)
            {
                WelcommonScreen.Visibility = System.Windows.Visibility.Visible;
                mainUI.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                WelcommonScreen.Visibility = System.Windows.Visibility.Collapsed;
                mainUI.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Answers a query from the raiser: the flag is set to true only in the spec editor and is
        /// never set to false, so in other tabs it keeps the value the raiser gave. A payload that
        /// is not BooleanData is ignored, and any exception is swallowed.
        /// </summary>
        private void IsMainUISpecEditor( ref RootEventArgsData READ)
        {
            try
            {
                BooleanData bData = READ as BooleanData;
                if (bData != null)
                {
                    if (m_ControlType == SnCTabType.eSpecEditor)
                    {
                        bData.Flag = true;
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Welcome Screen events
        /// </summary>
        /// <param name="sender">WelcomeScreen</param>
        /// <param name="e">Event passed with Arguemnt data</param>
        public void WelcomeScreen_Handler(object sender, SpecAndCatalog_EventArgs e)
        {
            RootEventArgsData READ = e.Data;

            // The welcome-screen events map to the same helpers as the menus; the second NewFile
            // argument is true only for the catalog variant.
            switch (e.EventType)
            {
                case SnCEventType.eShowCatalogsWS:
                    OpenFile(PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_SPEC_FILE_FILTER);
                    break;

                case SnCEventType.eIHSWS:
                    // Opens the content-pack web page with the shell's default handler.
                    Process.Start(new ProcessStartInfo("http://www.contentvendor.example/plnt3d-content-packs ") { UseShellExecute = true });
                    break;

                case SnCEventType.eCreateNewSpecFileWS:
                    NewFile(false, false);
                    break;

                case SnCEventType.eCreateNewSpecWizardWS:
                    NewFile(true, false);
                    break;

                case SnCEventType.eHelpWS:
                    // Opens help at the editor's topic key.
                    HelpHookup.InvokeHelp("SpecsAndCatalogsEditor");
                    break;

                case SnCEventType.eCatalogShowSpecWS:
                    OpenFile(PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_FILE_FILTER);
                    break;

                case SnCEventType.eCatalogShowCatalogWS:
                    OpenFile(PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_CATALOG_FILE_FILTER);
                    break;

                case SnCEventType.eCreateNewCatalogWizardWS:
                    NewFile(true, true);
                    break;

                case SnCEventType.eSpecOpenRecentWS:
                    // Hides the welcome screen first, so the main UI is showing when the recent
                    // file opens.
                    ShowWelcomeScreen(false);
                    String fileGUID = (READ as StringData).String;
                    // The payload string is handed to OpenRecentFile unchanged, as the
                    // recent-files menu does with its tooltip value.
                    OpenRecentFile(fileGUID);
                    break;
            }
        }

        #endregion

        #region " Master File Dropdown- Sub Menu Events "

        /// <summary>
        /// Recomputes the File menu each time it opens. With neither a spec nor a catalog open,
        /// every item is disabled. In the spec or branch-table editor with no spec open, only
        /// SaveAll and CloseAll stay enabled; for example, a catalog open while the spec tab is
        /// active still allows Save All. In the catalog editor with no catalog open, every item is
        /// disabled.
        /// </summary>
        private void FileMenu_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            // BY Default Enabled as available no need to change
            Save.IsEnabled = true;
            SaveAs.IsEnabled = true;
            SaveAll.IsEnabled = true;
            Export.IsEnabled = true;
            CloseMenu.IsEnabled = true;
            CloseAll.IsEnabled = true;
            PrintPreview.IsEnabled = true;
            Print.IsEnabled = true;

            if (string.IsNullOrEmpty(m_TabContainer.CurrentOpenSpec()) && string.IsNullOrEmpty(m_TabContainer.CurrentOpenCatalog()))
            {
                Save.IsEnabled = false;
                SaveAs.IsEnabled = false;
                SaveAll.IsEnabled = false;
                Export.IsEnabled = false;
                CloseMenu.IsEnabled = false;
                CloseAll.IsEnabled = false;
                PrintPreview.IsEnabled = false;
                Print.IsEnabled = false;
            }
            else if (m_ControlType == SnCTabType.eSpecEditor ||m_ControlType == SnCTabType.eBranchTableEditor)
            {
                if(string.IsNullOrEmpty(m_TabContainer.CurrentOpenSpec()))
                {
                    Save.IsEnabled = false;
                    SaveAs.IsEnabled = false;
                    Export.IsEnabled = false;
                    CloseMenu.IsEnabled = false;
                    PrintPreview.IsEnabled = false;
                    Print.IsEnabled = false;
                }
            }
            else if (m_ControlType == SnCTabType.eCatalogEditor)
            {
                if (string.IsNullOrEmpty(m_TabContainer.CurrentOpenCatalog()))
                {
                    Save.IsEnabled = false;
                    SaveAs.IsEnabled = false;
                    SaveAll.IsEnabled = false;
                    Export.IsEnabled = false;
                    CloseMenu.IsEnabled = false;
                    CloseAll.IsEnabled = false;
                    PrintPreview.IsEnabled = false;
                    Print.IsEnabled = false;
                }

                // Disable export for pre-A2015 formatted acat - DefectID 12889 - the fact we are in SpecsAndCatalog code - means this is pre-A2015 file only
                if (m_TabContainer.CurrentOpenCatalog() != null && m_TabContainer.CurrentOpenCatalog().ToLower().EndsWith(".acat", StringComparison.Ordinal))
                {
                    Export.IsEnabled = false;
                }
            }
        }

        #endregion

        #region " Spec Dropdown- Sub Menu Events "

        /// <summary>
        /// Enables every spec item first, which also runs the valve-actuator and wall-thickness
        /// checks, then disables all of them outside the spec editor or when no spec is open.
        /// </summary>
        private void Specs_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            UpdateAllSpecMenuItems(true);

            if (m_ControlType != SnCTabType.eSpecEditor)
            {
                UpdateAllSpecMenuItems(false);
            }
            else
            {
                if (string.IsNullOrEmpty(m_TabContainer.CurrentOpenSpec()))
                {
                    UpdateAllSpecMenuItems(false);
                }
            }
        }

        /// <summary>
        /// Catalog items start enabled and are all disabled unless the catalog editor is active
        /// with a catalog open. Duplicate then depends on the tab container's duplicate check. For
        /// a part-family selection (type not Unknown), modify-properties and operator assignments
        /// are off; otherwise operator assignments need the first current part to have an actuator.
        /// Bolt-length mapping is never narrowed further.
        /// </summary>
        private void Catalogs_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            ModifyCatalogProperties.IsEnabled = true;
            DuplicateComponent.IsEnabled = true;
            EditBoltLengthMapping.IsEnabled = true;
            EditOperatorsAssignments.IsEnabled = true;

            if (m_ControlType != SnCTabType.eCatalogEditor || String.IsNullOrEmpty(m_TabContainer.CurrentOpenCatalog()))
            {
                ModifyCatalogProperties.IsEnabled = false;
                DuplicateComponent.IsEnabled = false;
                EditBoltLengthMapping.IsEnabled = false;
                EditOperatorsAssignments.IsEnabled = false;
            }
            else
            {
                if (!m_TabContainer.IsDuplicateSelectedPartFamilyActive()) DuplicateComponent.IsEnabled = false;

                if (m_ControlType == SnCTabType.eCatalogEditor)
                {
                    if(m_TabContainer.GetPartFamilyType() != PartFamilyType.Unknown)
                    {
                        ModifyCatalogProperties.IsEnabled = false;
                        EditOperatorsAssignments.IsEnabled = false;
                    }
                    else
                    {
                        List<Part> partLst = m_TabContainer.CurrentCatalogPart();
                        // Enabled only for a non-empty part list whose first part has an actuator
                        // according to HaveActuator.
                        EditOperatorsAssignments.IsEnabled = (partLst != null
                            && partLst.Count > 0 && Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.HaveActuator(partLst[0], false));
                    }
                }
            }
            // Runs on every opening, whatever the branches above chose, so the unit checkmarks
            // always match the current catalog.
            this.InitEditUnit();
        }

        /// <summary>
        /// Sets the edit-unit checkmarks from the current catalog's edit unit. Metric or Imperial
        /// checks that item and unchecks the other; any other unit clears both. Does nothing if the
        /// tab container does not exist yet.
        /// </summary>
        private void InitEditUnit()
        {
            if(m_TabContainer == null)
            {
                return;
            }
            Autodesk.ProcessPower.PartsRepository.Units editUnit = Helper.GetEditUnit(m_TabContainer.CurrentOpenCatalog());
            switch(editUnit)
            {
                case Units.Metric:
                    MetricUnitsEdit.IsChecked = true;
                    ImperialUnitsEdit.IsChecked = false;
                    return;
                case Units.Imperial:
                    ImperialUnitsEdit.IsChecked = true;
                    MetricUnitsEdit.IsChecked = false;
                    return;
            }
            MetricUnitsEdit.IsChecked = false;
            ImperialUnitsEdit.IsChecked = false;
        }

        /// <summary>
        /// Sets the spec menu items to bEnable, then narrows two of them when enabling. Edit Valve
        /// Operators stays on only if the current spec's repository yields at least one
        /// ValveActuator part. Assign Wall Thickness stays on only if one of the spec's referenced
        /// catalogs is open, matched by repository name ignoring case, and passes the DIN-catalog
        /// check.
        /// </summary>
        private void UpdateAllSpecMenuItems(Boolean bEnable)
        {
            LayoutAndSettings.IsEnabled = bEnable;
            m_bCheckForCatalogMenuEnabled = bEnable;

            AssignWallThickness.IsEnabled = bEnable;
            EditValveOperators.IsEnabled = bEnable;
            SpecFileObject SPSPEC = GetCurrentSpecFileObject();
            if (EditValveOperators.IsEnabled == true)
            {
                if (SPSPEC != null)
                {
                    PartQueryResults pqrParts = SPSPEC.PartsRepository.SelectParts("ValveActuator", null);
                    // NextPart returning null on the first call means the query found no actuator
                    // parts.
                    if (pqrParts == null || pqrParts.NextPart() == null)
                    {
                        EditValveOperators.IsEnabled = false;
                    }
                }
                else
                {
                    EditValveOperators.IsEnabled = false;
                }
            }

            if (AssignWallThickness.IsEnabled == true)
            {
                if (SPSPEC == null)
                    return;

                foreach (string catalog in SPSPEC.PipePartSpecification.ReferencedCatalogs)
                {
                    foreach (KeyValuePair<String, CatalogFileObject> catalogFilePair in CatalogFileCollection.CatalogFileDictionary)
                    {
                        if (string.Compare(catalogFilePair.Value.PartsRepository.Name, catalog, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            if (Helper.IsValidDINCatalog(catalogFilePair.Value.PartsRepository))
                            {
                                // Returning here leaves Assign Wall Thickness enabled; reaching
                                // the line after the loops means no open referenced catalog
                                // qualified.
                                return;
                            }
                        }
                    }
                }
                AssignWallThickness.IsEnabled = false;
            }
        }

        /// <summary>
        /// The NewFile arguments across these three handlers are (false, false) for a new spec,
        /// (true, false) for a spec from an existing one and (true, true) for a catalog from an
        /// existing one.
        /// </summary>
        private void NewSpec_Click(object sender, RoutedEventArgs e)
        {
            NewFile(false, false);
        }

        private void NewSpecFromExisting_Click(object sender, RoutedEventArgs e)
        {
            NewFile(true, false);
        }

        private void NewCatalogFromExisting_Click(object sender, RoutedEventArgs e)
        {
            NewFile(true, true);
        }

        private void OpenSpec_Click(object sender, RoutedEventArgs e)
        {
            OpenFile(PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_SPEC_FILE_FILTER);
        }

        private void OpenCatalog_Click(object sender, RoutedEventArgs e)
        {
            OpenFile(PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_CATALOG_FILE_FILTER);
        }

        /// <summary>
        /// The recent list is rebuilt on each hover, so it always reflects the current recent-file
        /// lists.
        /// </summary>
        private void OpenRecent_MouseEnter(object sender, RoutedEventArgs e)
        {
            PopulateRecentFilesMenu();
        }

        /// <summary>
        /// Rebuilds the Open Recent submenu: a disabled spec header with its entries, a disabled
        /// catalog header with its entries, a separator, then Clear List.
        /// </summary>
        private void PopulateRecentFilesMenu()
        {
            OpenRecent.Items.Clear();

            #region " Spec "

            TextBlock specName = new TextBlock();
            specName.Text = PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_SPECS;
            TextDecorationCollection specDecs = new TextDecorationCollection();
            specDecs.Add(TextDecorations.Underline);
            specName.TextDecorations = specDecs;
            specName.FontWeight = FontWeights.Bold;
            specName.IsEnabled = false;

            System.Windows.Controls.MenuItem specItem = new System.Windows.Controls.MenuItem();
            specItem.Header = specName;
            specItem.IsEnabled = false;
            OpenRecent.Items.Add(specItem);

            StringCollection MRUList_specs = null;
            StringCollection MRUList_spec_guids = null;
            // Spec entries come paired with GUIDs; the second list is stored in each item's
            // tooltip and is what a click opens.
            Helper.GetRecentFiles(true, ref MRUList_specs, ref MRUList_spec_guids);
            for (int i = 0; i < MRUList_specs.Count; i++)
            {
                AddRecentMenuItem(MRUList_specs[i], MRUList_spec_guids[i]);
            }

            #endregion

            #region " Catalog "

            TextBlock catalogName = new TextBlock();
            catalogName.Text = PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_CATALOGS;
            TextDecorationCollection catalogDecs = new TextDecorationCollection();
            catalogDecs.Add(TextDecorations.Underline);
            catalogName.TextDecorations = catalogDecs;
            catalogName.FontWeight = FontWeights.Bold;

            System.Windows.Controls.MenuItem catalogItem = new System.Windows.Controls.MenuItem();
            catalogItem.Header = catalogName;
            catalogItem.IsEnabled = false;
            OpenRecent.Items.Add(catalogItem);

            StringCollection MRUList_catalogs = null;
            StringCollection MRUList_catalog_paths = null;
            // Catalog entries come paired with paths, stored in the tooltip the same way as the
            // spec GUIDs.
            Helper.GetRecentFiles(false, ref MRUList_catalogs, ref MRUList_catalog_paths);
            for (int i = 0; i < MRUList_catalogs.Count; i++)
            {
                AddRecentMenuItem(MRUList_catalogs[i], MRUList_catalog_paths[i]);
            }

            #endregion

            OpenRecent.Items.Add(new Separator());

            #region " Clear List "

            System.Windows.Controls.MenuItem clearListItem = new System.Windows.Controls.MenuItem();
            clearListItem.Header = PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_MI_CLEARLIST;
            clearListItem.Click += new RoutedEventHandler(ClearRecentFileList_Click);
            // The two headers and the separator make three items, so a count below 4 means no
            // recent entry was added; for example, empty lists give 3 items and Clear List is
            // disabled.
            if (OpenRecent.Items.Count < 4)
            {
                clearListItem.IsEnabled = false;
            }
            OpenRecent.Items.Add(clearListItem);

            #endregion
        }

        /// <summary>
        /// Entries with an empty name or an empty second value are skipped, so they do not count
        /// toward the Clear List check. The tooltip carries the value OpenRecentFile_Click later
        /// opens.
        /// </summary>
        private void AddRecentMenuItem(string Name, string Path)
        {
            if (string.IsNullOrEmpty(Name) || string.IsNullOrEmpty(Path))
            {
                return;
            }

            System.Windows.Controls.MenuItem item = new System.Windows.Controls.MenuItem();
            item.Header = Name;
            item.ToolTip = Path;
            item.Click += new RoutedEventHandler(OpenRecentFile_Click);
            OpenRecent.Items.Add(item);
        }

        private void OpenRecentFile_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.MenuItem item = (System.Windows.Controls.MenuItem)sender;
            if (item == null)
            {
                return;
            }

            // The tooltip holds the GUID or path given to AddRecentMenuItem, which is passed on as
            // the file identifier.
            string filePath = item.ToolTip.ToString();
            OpenRecentFile(filePath);
        }

        #endregion

    }
}

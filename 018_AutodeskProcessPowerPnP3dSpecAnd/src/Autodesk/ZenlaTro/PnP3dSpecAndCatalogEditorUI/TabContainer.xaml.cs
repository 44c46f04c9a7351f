/*
 * Hosts the spec sheet, branch table, catalog property and catalog component editors in one WPF
 * user control and coordinates them. The constructor builds all four child editors around one
 * shared SnCManager and subscribes SnCEditorV2_Handler to it, so most cross-editor updates arrive
 * as SnCEventType values and are sent on to the matching editor. The spec combo box tracks opened
 * spec files, and selecting an item loads that spec through SetSpec. On the catalog side,
 * m_CurCatalogFile is read by delete, paste, duplicate, save and export. The Show*EditorTab
 * methods switch panels by setting the Visibility dependency properties, and undo, copy and paste
 * commands are forwarded by SnCTabType.
 */
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;
using ClosedXML.Excel;
using Microsoft.Win32;
using PnPLogging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;
using System.Collections.Generic;
using Autodesk.ProcessPower.DataObjects;
using System.Linq.Expressions;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Interaction logic for TabContainer.xaml
    /// </summary>
    public partial class TabContainer : UserControl
    {
        #region Private fields
        /// <summary>
        /// Static, so one value is shared by every TabContainer instance. When it is set, the next
        /// SpecSelect event is skipped once and the flag is cleared. The handler sets it after the
        /// user cancels the save prompt and the previous part family selection is restored.
        /// SaveSpecForcefully also sets it before refreshing the catalog list.
        /// </summary>
        private static bool m_rejectCatalogListSelectionChange = false;
        #endregion

        /// <summary>
        /// Shared event hub and owner of MainWindow. Assigned in ExtraInitializeComponent, and also
        /// passed by ref to every child editor and progress dialog created here.
        /// </summary>
        private SnCManager m_SnCManager = null;
        /// <summary>
        /// Spec file currently loaded in the editors. SetSpec assigns it; ClearAllSpecFields and
        /// the combo box handler set it back to null. Layout settings, add-to-spec and the
        /// description box all read it.
        /// </summary>
        private SpecFileObject m_CurSpecFile = null;
        /// <summary>
        /// Catalog currently shown in the catalog editors. SetCatalog compares references against
        /// it to skip reloading the same catalog. CatalogClosed and SetCatalogToNull reset it to
        /// null.
        /// </summary>
        private CatalogFileObject m_CurCatalogFile = null; //current opened catalog
        /// <summary>
        /// Spec sheet editor, created in ExtraInitializeComponent and placed in SpecSheetGrid.
        /// Receives the spec, refresh, undo, copy and export calls made on this control.
        /// </summary>
        private SpecSheetV2 m_SpecSheetEditor = null;
        
        /// <summary>
        /// Branch table editor, placed in BranchTableGrid's sibling BranchGrid. Refreshed together
        /// with the spec sheet and cleared when no spec is selected.
        /// </summary>
        private BranchTableEditorV2 m_BranchTableEdior = null;
        /// <summary>
        /// Catalog list editor, created with this control as its owner. It supplies selected rows,
        /// family ids and filter state to the handler and to the delete, paste, duplicate and
        /// export code.
        /// </summary>
        private CatalogComponents m_CatalogComponents = null;
        /// <summary>
        /// Catalog property editor. It holds the part families currently being edited
        /// (CurrentPartFamilyWrapperDic), the unsaved-change state and the save dialog that several
        /// commands check first.
        /// </summary>
        private CatalogPropsV2 m_CatalogProps = null;
        /// <summary>
        /// Whether the catalog browser list should show on the spec and catalog tabs.
        /// Minimize_Btn_Clicked toggles it, and ExtraInitializeComponent starts it as true.
        /// </summary>
        private bool m_bShowCatalogBrowser = false;
        /// <summary>
        /// Initial count 1, so only one SpecSelect handling runs at a time. The handler is async
        /// void and can be entered again while a save dialog is open; a second entry awaits here
        /// until the first releases.
        /// </summary>
        private System.Threading.SemaphoreSlim m_semaphore = new System.Threading.SemaphoreSlim(1);
        /// <summary>
        /// Path of the selected spec, empty by default. SetSpec fills it from the combo item's
        /// FilePath and passes it to both spec editors.
        /// </summary>
        public static readonly DependencyProperty CurrentSpecPathProperty = DependencyProperty.Register("CurrentSpecPath", typeof(string), typeof(TabContainer), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Private visibility switch for the spec sheet panel, Collapsed by default. The
        /// constructor makes it Visible, and the tab methods toggle it.
        /// </summary>
        static readonly DependencyProperty ShowSpecSheetProperty = DependencyProperty.Register("ShowSpecSheet", typeof(Visibility), typeof(TabContainer), new PropertyMetadata(Visibility.Collapsed));
        /// <summary>
        /// Visibility of the catalog browser list. Only SetCatalogVisibily and ShowBranchEditorTab
        /// set it.
        /// </summary>
        static readonly DependencyProperty ShowCatalogListProperty = DependencyProperty.Register("ShowCatalogList", typeof(Visibility), typeof(TabContainer), new PropertyMetadata(Visibility.Collapsed));
        /// <summary>
        /// Visibility of the catalog property panel. It is Visible only while the catalog tab is
        /// shown, and the placeholder logic checks it to detect that tab.
        /// </summary>
        static readonly DependencyProperty ShowCatalogPropsProperty = DependencyProperty.Register("ShowCatalogProps", typeof(Visibility), typeof(TabContainer), new PropertyMetadata(Visibility.Collapsed));
        /// <summary>
        /// Visibility of the branch table panel, Visible only after ShowBranchEditorTab.
        /// </summary>
        static readonly DependencyProperty ShowBranchTabProperty = DependencyProperty.Register("ShowBranchTab", typeof(Visibility), typeof(TabContainer), new PropertyMetadata(Visibility.Collapsed));
        private GridLength m_catalogrow_height;
        private GridLength m_propertyrow_height;
        /// <summary>
        /// Remembers the "open a spec" placeholder visibility on the spec and branch tabs. The
        /// catalog tab saves the current value here before forcing the placeholder hidden, and the
        /// other tabs restore it from here.
        /// </summary>
        private System.Windows.Visibility m_placeholderVis = System.Windows.Visibility.Collapsed;
        #region property

        /// <summary>
        /// Public CLR wrapper over CurrentSpecPathProperty, so bindings and code see the same
        /// value.
        /// </summary>
        public string CurrentSpecPath
        {
            get { return (string)GetValue(CurrentSpecPathProperty); }
            set { SetValue(CurrentSpecPathProperty, value); }
        }

        /// <summary>
        /// Private wrappers like this one let the tab methods set visibility with plain
        /// assignments.
        /// </summary>
        Visibility ShowSpecSheet
        {
            get { return (Visibility)GetValue(ShowSpecSheetProperty); }
            set { SetValue(ShowSpecSheetProperty, value); }
        }

        Visibility ShowCatalogList
        {
            get { return (Visibility)GetValue(ShowCatalogListProperty); }
            set { SetValue(ShowCatalogListProperty, value); }
        }

        Visibility ShowCatalogProps
        {
            get { return (Visibility)GetValue(ShowCatalogPropsProperty); }
            set { SetValue(ShowCatalogPropsProperty, value); }
        }

        Visibility ShowBranchTab
        {
            get { return (Visibility)GetValue(ShowBranchTabProperty); }
            set { SetValue(ShowBranchTabProperty, value); }
        }
        #endregion

        /// <summary>
        /// InitializeComponent must run first, because ExtraInitializeComponent adds the child
        /// editors to grids defined in the XAML. The control then opens on the spec tab with the
        /// branch panel hidden.
        /// </summary>
        public TabContainer(ref SnCManager sncManager)
        {
            InitializeComponent();
            ExtraInitializeComponent(ref sncManager);

            ShowSpecSheet = Visibility.Visible;
            ShowBranchTab = Visibility.Collapsed;
        }

        #region initialize
        /// <summary>
        /// All four editors share the same SnCManager by ref, and SpecSheetV2 and CatalogComponents
        /// also get this control. The event handler is added only after every editor exists,
        /// because the handler uses them without null checks. InitializeSpecSelectCombox needs the
        /// XAML PlaceholderText. Calling this method a second time would add another set of editors
        /// and a second handler registration.
        /// </summary>
        public void ExtraInitializeComponent(ref SnCManager sncManager)
        {
            this.m_SnCManager = sncManager;

            m_SpecSheetEditor = new SpecSheetV2(this, ref sncManager);
            this.SpecSheetGrid.Children.Add(m_SpecSheetEditor);

            m_BranchTableEdior = new BranchTableEditorV2(ref sncManager);
            this.BranchGrid.Children.Add(m_BranchTableEdior);

            m_CatalogProps = new CatalogPropsV2(ref sncManager);
            this.CatalogPropsGrid.Children.Add(m_CatalogProps);

            m_CatalogComponents = new CatalogComponents(this, ref sncManager);
            this.CatalogComponentsGrid.Children.Add(m_CatalogComponents);

            // 注册 SpecAndCatalog_Event listener
            m_SnCManager.AddHandler(SnCEditorV2_Handler);

            InitializeSpecSelectCombox();

            m_bShowCatalogBrowser =true;
        }

        #endregion

        #region event handler

        /// <summary>
        /// this will deal with
        ///    SpecSelect_Event,
        ///    CatalogSelect_Event,
        ///    DeleteArea_Event,
        ///    DuplicateArea_Event,
        /// etc
        /// </summary>
        /// <param name="e"></param>
        public async void SnCEditorV2_Handler(Object sender, SpecAndCatalog_EventArgs e)
        {
            // The payload is only used by RefreshPartFamilyChanged, which expects an ObjectData.
            RootEventArgsData args = e.Data;
            SnCEventType eventType = e.EventType;

            // Several event types are accepted but do nothing here: RefreshSpecGrid,
            // CircularCopySize, CircularPasteSize and any unlisted type.
            switch (eventType)
            {
                // Pushes the catalog list selection into the property editor. It first checks for
                // unsaved edits, because loading new rows would replace the families being edited.
                case SnCEventType.SpecSelect:
                    // One-shot skip: a flagged SpecSelect clears the flag and is ignored without
                    // taking the semaphore.
                    if (m_rejectCatalogListSelectionChange)
                    {
                        m_rejectCatalogListSelectionChange = false;
                        break;
                    }

                    // Awaiting here instead of blocking keeps the UI thread running while an
                    // earlier SpecSelect is still inside its save dialog.
                    await m_semaphore.WaitAsync();

                    try
                    {
                        // Only asks to save when the property editor reports pending changes;
                        // otherwise goes straight to loading the new rows.
                        if (m_CatalogProps.NeedSavingChanges())
                        {
                            bool? result = m_CatalogProps.ShowSavingDlg();
                            // The operator order is (!result) ?? false. For false the result is
                            // true, and the selection change is rejected. For true or null it is
                            // false, and loading continues, so closing the dialog without an
                            // answer does not block.
                            if (!result ?? false)
                            {
                                // Re-selects the families still held in the property editor so the
                                // list matches what is being edited. The flag makes the next
                                // SpecSelect be ignored. The return still passes through finally,
                                // so the semaphore is released.
                                m_rejectCatalogListSelectionChange = true;
                                var selectedFamilyIds = m_CatalogProps.CurrentPartFamilyWrapperDic.Keys.ToArray();
                                m_CatalogComponents.SetSelectedPartFamily(selectedFamilyIds);
                                return;
                            }
                        }

                        // The tab type is copied first, so it is already current when
                        // CurrentSelectedRows is assigned below.
                        m_CatalogProps.CatalogTabType = m_CatalogComponents.CatalogTabType;

                        // With nothing selected, the old rows are cleared and the first listed
                        // item is shown instead. For example, 3 listed rows and no selection show
                        // row 0. An empty list leaves the editor cleared.
                        var list = m_CatalogComponents.GetSelectedList();
                        if (list != null && list.Count > 0)
                        {
                            m_CatalogProps.CurrentSelectedRows = list;

                        }
                        else
                        {
                            m_CatalogProps.CurrentSelectedRows?.Clear();
                            var datumList = m_CatalogComponents.GetAllListItems();
                            if (datumList != null && datumList.Count > 0)
                            {
                                m_CatalogProps.CurrentSelectedRows = new ArrayList() { datumList[0] };
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                    }
                    finally
                    {
                        // Released in finally so that the early return, an exception or normal
                        // completion all free the single slot. Otherwise every later SpecSelect
                        // would wait forever.
                        m_semaphore.Release();
                    }

                    break;
                // Deletion and duplication run on the catalog in m_CurCatalogFile; see the methods
                // below.
                case SnCEventType.CatalogDeleteComponents:
                    HandleDeleteComponent();
                    break;
                case SnCEventType.CatalogDuplicateComponent:
                    DuplicateDuplicateComponent();
                    break;
                // Unlike SpecSelect, an empty selection here leaves the property editor's current
                // rows in place instead of clearing them.
                case SnCEventType.CatalogSelect:
                    var selectedRows = m_CatalogComponents.GetSelectedList();
                    if (selectedRows == null || selectedRows.Count == 0) break;
                    m_CatalogProps.CurrentSelectedRows = selectedRows;
                    break;
                case SnCEventType.SaveSpec:
                    m_CatalogComponents.RefreshView();
                    break;
                // Same refresh as SaveSpec, but the next SpecSelect event is also skipped.
                case SnCEventType.SaveSpecForcefully:
                    m_rejectCatalogListSelectionChange = true;
                    m_CatalogComponents.RefreshView();
                    break;
                case SnCEventType.SpecEditorLayoutAndSettings:
                    OpenLayoutAndSettingsDialog();
                    break;
                // Clears both repository caches of the open spec before refreshing, so the spec
                // sheet and branch table reload from the repository. With no spec open, the ?.
                // chain skips the clearing and only the refreshes run.
                case SnCEventType.RefreshSpecAndBranch:
                    m_CurSpecFile?.PartsRepository?.ClearAllPartsCache();
                    m_CurSpecFile?.PartsRepository?.ClearAllFilterCache();
                    m_SpecSheetEditor.RefreshSpecList(null);
                    m_BranchTableEdior.RefreshWindow(true);
                    break;
                // A null id list makes RefreshPartFamily use the families currently in the
                // property editor. An exception from the refresh is caught here and does not leave
                // the handler.
                case SnCEventType.RefreshCatalogPartFamily:
                    try
                    {
                        RefreshPartFamily(null);
                    }
                    catch (Exception)
                    {
                    }
                    break;
                case SnCEventType.RefreshSpecGrid:
                    break;
                case SnCEventType.LayoutAndSettings:
                    OpenLayoutAndSettingsDialog();
                    break;
                case SnCEventType.CircularCopySize:
                    break;
                case SnCEventType.CircularPasteSize:
                    break;
                // The payload is read in two forms: for "PartFamilyId", obj.O is cast to a string
                // array; for "PartFamilyIdCreateEdit", it is a single id wrapped in a one-item
                // array. Any other obj.US leaves familyIds null.
                case SnCEventType.RefreshPartFamilyChanged:
                    var obj = args as ObjectData;
                    if (obj == null) break;
                    String[]? familyIds = null;
                    if (obj.US == "PartFamilyId")
                    {
                        familyIds = (string[])(obj.O);
                    }
                    else if (obj.US == "PartFamilyIdCreateEdit")
                    {
                        string familyId = (obj.O as string);
                        familyIds = new String[1] { familyId };
                    }
                    // The family combo sources are refreshed even when no ids came with the event;
                    // only the list refresh below needs ids.
                    m_CatalogProps.SetPartFamilyComboxItemSources();

                    // Empty or missing ids stop here, so RefreshPartFamily is not given null from
                    // this path and does not fall back to the editor's families.
                    if (familyIds == null || familyIds.Count() <= 0) break;
                    RefreshPartFamily(familyIds);

                    break;

                case SnCEventType.CatalogListClear:
                    m_CatalogComponents.ClearAllFilters();
                    break;
                // Drops the closed catalog and the edited rows, then passes null to the list
                // editor. The property editor's SetCatalog is not called here, unlike in
                // SetCatalogToNull.
                case SnCEventType.CatalogClosed:
                    m_CurCatalogFile = null;
                    m_CatalogProps.CurrentSelectedRows = null;
                    m_CatalogComponents.SetCatalog(m_CurCatalogFile);
                    break;
                // Paste into the catalog list is carried out here, not in CatalogComponents.
                case SnCEventType.CircularPasteComponents:
                    HandlePasteCatalogParts();
                    break;
                // Clears the id remembered from the last duplicate or paste before rebuilding the
                // family choices and properties.
                case SnCEventType.CatalogTabGroupEdited:
                    m_CatalogProps.ClearNewCreatedFamilyID();
                    m_CatalogProps.SetPartFamilyComboxItemSources();
                    m_CatalogProps.RefreshProps();
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region public function
        /// <summary>
        /// Does nothing before the property editor exists; otherwise opens the editor dialog with
        /// argument 0.
        /// </summary>
        public void ShowCatalogPropertyEditor()
        {
            if (m_CatalogProps == null)
                return;
            m_CatalogProps.ShowCatalogPropertyEditorDialog(0);
        }
        /// <summary>
        /// Shows the spec sheet, splitter and catalog browser label. The catalog list follows
        /// m_bShowCatalogBrowser, and the placeholder is restored from m_placeholderVis, which the
        /// catalog tab saved. Size filtering and spec override columns are turned back on for the
        /// list.
        /// </summary>
        public void ShowSpecEditorTab()
        {
            this.ShowSpecSheet = Visibility.Visible;
            this.MainGridSplitter.Visibility = Visibility.Visible;
            this.CatalogBrowser_Lable.Visibility = Visibility.Visible;
            this.SetCatalogVisibily(m_bShowCatalogBrowser);
            this.ShowBranchTab = Visibility.Collapsed;
            this.ShowCatalogProps = Visibility.Collapsed;
            this.SpecSelectGrid.Visibility = Visibility.Visible;
            this.PlaceholderText.Visibility = m_placeholderVis;

            m_CatalogComponents.SetSizeFilterEnabled(true);
            m_CatalogComponents.SetSpecOverridesVisibility(true);
        }
        /// <summary>
        /// The catalog list is hidden regardless of m_bShowCatalogBrowser, and the catalog list
        /// editor's filters are left unchanged. The spec selector stays visible, and the
        /// placeholder is restored from m_placeholderVis.
        /// </summary>
        public void ShowBranchEditorTab()
        {
            this.ShowSpecSheet = Visibility.Collapsed;
            this.MainGridSplitter.Visibility = Visibility.Collapsed;

            this.CatalogBrowser_Lable.Visibility = Visibility.Collapsed;
            this.ShowCatalogList = Visibility.Collapsed;
            this.ShowBranchTab = Visibility.Visible;
            this.ShowCatalogProps = Visibility.Collapsed;

            this.SpecSelectGrid.Visibility = Visibility.Visible;
            this.PlaceholderText.Visibility = m_placeholderVis;
        }
        /// <summary>
        /// The spec selector is hidden on this tab, so the placeholder is forced hidden. Size
        /// filtering and spec override columns are turned off in the catalog list.
        /// </summary>
        public void ShowCatalogEditorTab()
        {
            this.ShowSpecSheet = Visibility.Collapsed;
            this.MainGridSplitter.Visibility = Visibility.Visible;
            this.CatalogBrowser_Lable.Visibility = Visibility.Visible;
            this.SetCatalogVisibily(m_bShowCatalogBrowser);

            this.ShowBranchTab = Visibility.Collapsed;
            this.ShowCatalogProps = Visibility.Visible;
            this.SpecSelectGrid.Visibility = Visibility.Collapsed;

            // Saved before collapsing; swapping these two lines would always store Collapsed and
            // the placeholder would not come back on the spec tab.
            m_placeholderVis = this.PlaceholderText.Visibility;
            this.PlaceholderText.Visibility = Visibility.Collapsed;
            m_CatalogComponents.SetSizeFilterEnabled(false);
            m_CatalogComponents.SetSpecOverridesVisibility(false);
        }
        /// <summary>
        /// Sizes the placeholder to fit its resource text. The width is measured with FormattedText
        /// in the placeholder's own font, size and DPI, and 20 px of padding is added; text
        /// measuring 130 px gives a width of 150.
        /// </summary>
        public void InitializeSpecSelectCombox()
        {
            // The same resource string is matched in SpecSelectCombobox_SelectionChanged to
            // recognise the "open spec" entry.
            PlaceholderText.Text = Properties.Resources.IDS_SPECSELECTOR_OPEN_SPEC; ;

            FormattedText formattedText = new FormattedText(
                            PlaceholderText.Text,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface(PlaceholderText.FontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                            PlaceholderText.FontSize,
                            Brushes.Black,
                            VisualTreeHelper.GetDpi(PlaceholderText).PixelsPerDip);
            PlaceholderText.Width = formattedText.Width + 20;
        }
        /// <summary>
        /// Makes SpecObject current, then reads FilePath and ToolTip from the selected item
        /// directly, so AddSpecToCombox is expected to leave a SpecComboBoxItem selected. When
        /// called from the combo box handler, the item is already selected, so AddSpecToCombox
        /// changes nothing and no second selection event follows.
        /// </summary>
        public void SetSpec(ref SpecFileObject SpecObject)
        {
            this.m_CurSpecFile = SpecObject;
            AddSpecToCombox(SpecObject);
            SpecComboBoxItem selectedItem = SpecSelectCombobox.SelectedItem as SpecComboBoxItem;
            CurrentSpecPath = selectedItem.FilePath.ToString();
            SpecSelectCombobox.ToolTip = selectedItem.ToolTip;
            m_SpecSheetEditor.CurrentSelectSpec = CurrentSpecPath;
            m_BranchTableEdior.CurrentSelectSpec = CurrentSpecPath;
            // Shows the spec's description, or clears it when the spec has no repository.
            DisplaySpecInfo(SpecObject);

        }
        /// <summary>
        /// Looks for an enabled item with a non-empty tooltip and a FilePath equal to
        /// SpecObject.FileName, ignoring case. Entries without a path, such as the open and new
        /// commands, never match. A match that is not yet selected is selected, which raises
        /// SelectionChanged; a match already selected changes nothing. With no match, a new item is
        /// created. Every item must be a Control, or the foreach cast throws.
        /// </summary>
        public void AddSpecToCombox(SpecFileObject SpecObject)
        {
            bool found = false;
            foreach (Control item in this.SpecSelectCombobox.Items)
            {
                if (item.IsEnabled == true)
                {
                    SpecComboBoxItem specItem = item as SpecComboBoxItem;

                    if (specItem != null)
                    {
                        if (specItem.ToolTip != null)
                        {
                            if (specItem.ToolTip.ToString() != string.Empty)
                            {
                                if (!string.IsNullOrEmpty(specItem.FilePath))
                                {
                                    if (string.Compare(specItem.FilePath.ToString(), SpecObject.FileName, StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        if (SpecSelectCombobox.SelectedItem != specItem)
                                        {
                                            SpecSelectCombobox.SelectedItem = specItem;
                                            return;
                                        }
                                        found = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (!found)
            {
                SpecComboBoxItem selectedItem = new SpecComboBoxItem();
                selectedItem.Content = SpecObject.ToString();
                // The tooltip is filled from the file info; RemoveSpec and the selection handler
                // treat items with a tooltip as real spec entries.
                selectedItem.ToolTip = Helper.GetFileInfo(SpecObject.FileName);
                selectedItem.FilePath = SpecObject.FileName;
                int index = 0;
                // New specs go to the top of the list, and selecting index 0 raises
                // SelectionChanged for the new entry.
                SpecSelectCombobox.Items.Insert(0, selectedItem);
                SpecSelectCombobox.SelectedIndex = index;
            }
            else { return; }
        }
        /// <summary>
        /// Finds the item whose FilePath equals SpecPath exactly; this comparison is
        /// case-sensitive, unlike the one in AddSpecToCombox. After removal, the first item is
        /// selected if it has content and a tooltip. Otherwise the index becomes -1, and the
        /// selection handler then clears the spec fields.
        /// </summary>
        public void RemoveSpec(string SpecPath)
        {
            //cur closed spec
            SpecComboBoxItem toBeRemoveFromComboBox = null;
            // The foreach casts every item to SpecComboBoxItem, so the list is assumed to hold
            // only that item type.
            foreach (SpecComboBoxItem item in this.SpecSelectCombobox.Items)
            {
                if (item != null)
                {
                    if (item.ToolTip != null)
                    {
                        if (item.FilePath != null)
                        {
                            if (item.FilePath.ToString() == SpecPath)
                            {
                                toBeRemoveFromComboBox = item;
                                break;
                            }
                        }
                    }
                }
            }
            if (toBeRemoveFromComboBox != null)
            {
                SpecSelectCombobox.Items.Remove(toBeRemoveFromComboBox);
                if (SpecSelectCombobox.Items.Count > 0)
                {
                    ComboBoxItem item = SpecSelectCombobox.Items[0] as ComboBoxItem;
                    if (item != null)
                    {
                        if (item.Content != null)
                        {
                            if (item.ToolTip != null)
                            {
                                SpecSelectCombobox.SelectedIndex = 0;
                                return;
                            }
                        }
                    }
                }
                // Also reached when the list is now empty, or when its first item is a command
                // entry without a tooltip.
                SpecSelectCombobox.SelectedIndex = -1;
                return;
            }
        }

        /// <summary>
        /// Returns the spec sheet editor's own save result.
        /// </summary>
        public bool SaveCurSpec()
        {
            return m_SpecSheetEditor.Save();
        }

        /// <summary>
        /// Saves the spec sheet settings first, then the catalog list's column filters.
        /// </summary>
        public void SaveSettings()
        {
            m_SpecSheetEditor.SaveSettings();
            m_CatalogComponents.SaveSettings(); //save column filters
        }

        /// <summary>
        /// Reference comparison: passing the already-current object returns early, so neither
        /// editor reloads it.
        /// </summary>
        public void SetCatalog(ref CatalogFileObject CatalogObject)
        {
            if (m_CurCatalogFile == CatalogObject)
                return;
            m_CurCatalogFile = CatalogObject;
            m_CatalogProps.SetCatalog(CatalogObject);
            m_CatalogComponents.SetCatalog(CatalogObject);
        }

        /// <summary>
        /// Always pushes null to both catalog editors, even when no catalog was set.
        /// </summary>
        public void SetCatalogToNull()
        {
            m_CurCatalogFile = null;
            m_CatalogProps.SetCatalog(null);
            m_CatalogComponents.SetCatalog(null);
        }

        /// <summary>
        /// Filters are cleared first so a row hidden by a filter can still be found. On the
        /// part-family tab the id selects a family. On other tabs the same string is passed to
        /// SetSelectedPartSize. A warning box appears when nothing matches; an empty id returns
        /// without clearing filters.
        /// </summary>
        public void SelectPFInCatalog(string catalogPartFamilyId)
        {
            if (string.IsNullOrEmpty(catalogPartFamilyId))
                return;

            m_CatalogComponents.ClearAllFilters();
            bool found = false;
            if (m_CatalogComponents.CatalogTabType == CatalogTabType.PartFamiliesGroup)
            {
                found = m_CatalogComponents.SetSelectedPartFamily(new String[] { catalogPartFamilyId });
            }
            else
            {
                found = m_CatalogComponents.SetSelectedPartSize(catalogPartFamilyId);
            }

            if (!found)
            {
                MessageBox.Show(Properties.Resources.IDS_WRNG_CATALOG_NOT_FOUND_CAPTION, Properties.Resources.IDS_WARNING, MessageBoxButton.OK, MessageBoxImage.Warning); //Warning
            }
        }

        /// <summary>
        /// Returns an empty string, not null, when no spec is open.
        /// </summary>
        public String CurrentOpenSpec()
        {
            string CurrentOpenSpecPath = string.Empty;
            if (m_CurSpecFile != null)
            {
                CurrentOpenSpecPath = m_CurSpecFile.FileName;
            }

            return CurrentOpenSpecPath;
        }

        /// <summary>
        /// Returns an empty string when no catalog is open; HandleAddToSpecClicked passes this
        /// value on as the catalog path.
        /// </summary>
        public String CurrentOpenCatalog()
        {
            string CurrentOpenCatalogPath = string.Empty;
            if (m_CurCatalogFile != null)
            {
                CurrentOpenCatalogPath = m_CurCatalogFile.FileName;
            }
            return CurrentOpenCatalogPath;
        }


        /// <summary>
        /// Returns the property editor's part list as is.
        /// </summary>
        public List<Part> CurrentCatalogPart()
        {
            return m_CatalogProps.CurrentPartList;
        }

        /// <summary>
        /// Only the list editor is told; m_CurCatalogFile is left unchanged.
        /// </summary>
        public void RemoveCatalog(string CatalogPath, bool removeall = false)
        {
            m_CatalogComponents.RemoveCatalog(CatalogPath, removeall);
        }

        public void HandleEditValveOperators()
        {
            if (m_SpecSheetEditor != null)
            {
                m_SpecSheetEditor.HandleEditValveOperators();
            }
        }

        /// <summary>
        /// Does nothing unless all three editors exist. The branch table tab has no undo, so
        /// eBranchTableEditor is ignored.
        /// </summary>
        public void Undo(SnCTabType type)
        {
            if (m_SpecSheetEditor == null || m_CatalogProps == null || m_BranchTableEdior == null)
                return;

            switch (type)
            {
                case SnCTabType.eSpecEditor:
                    m_SpecSheetEditor.Undo();
                    break;
                case SnCTabType.eCatalogEditor:
                    m_CatalogProps.Undo();
                    break;
                case SnCTabType.eBranchTableEditor:
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Mirrors Undo: the branch table tab and unknown types always report false.
        /// </summary>
        public bool CanUndo(SnCTabType type)
        {
            if (m_SpecSheetEditor == null || m_CatalogProps == null || m_BranchTableEdior == null)
                return false;

            switch (type)
            {
                case SnCTabType.eSpecEditor:
                    return m_SpecSheetEditor.CanUndo();
                case SnCTabType.eCatalogEditor:
                    return m_CatalogProps.CanUndo();
                case SnCTabType.eBranchTableEditor:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Same routing as Undo: spec sheet or catalog properties, nothing for the branch table.
        /// </summary>
        public void Redo(SnCTabType type)
        {
            if (m_SpecSheetEditor == null || m_CatalogProps == null || m_BranchTableEdior == null)
                return;

            switch (type)
            {
                case SnCTabType.eSpecEditor:
                    m_SpecSheetEditor.Redo();
                    break;
                case SnCTabType.eCatalogEditor:
                    m_CatalogProps.Redo();
                    break;
                case SnCTabType.eBranchTableEditor:
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Same null guard as CanUndo; false whenever any editor is missing.
        /// </summary>
        public bool CanRedo(SnCTabType type)
        {
            if (m_SpecSheetEditor == null || m_CatalogProps == null || m_BranchTableEdior == null)
                return false;

            switch (type)
            {
                case SnCTabType.eSpecEditor:
                    return m_SpecSheetEditor.CanRedo();
                case SnCTabType.eCatalogEditor:
                    return m_CatalogProps.CanRedo();
                case SnCTabType.eBranchTableEditor:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Asks the spec sheet editor; no null check, so this expects the control to be fully
        /// built.
        /// </summary>
        public bool CanUseAsBranch()
        {
            return m_SpecSheetEditor.CanUseAsBranch();
        }
        public void UseAsBranch()
        {
            m_SpecSheetEditor.UseAsBranch();
        }

        /// <summary>
        /// For the branch table tab the static BranchTableControls.AllowCopy is asked, not the
        /// branch editor instance. On the catalog tab the list editor decides.
        /// </summary>
        public bool CanCopy(SnCTabType type)
        {
            switch (type)
            {
                case SnCTabType.eSpecEditor:
                    return m_SpecSheetEditor.CanCopy();
                case SnCTabType.eBranchTableEditor:
                    return BranchTableControls.AllowCopy();
                case SnCTabType.eCatalogEditor:
                    return m_CatalogComponents.CanCopy();
                default:
                    return false;
            }
        }

        /// <summary>
        /// For the branch table the instance's AllowPaste decides; the catalog tab goes to the list
        /// editor, not to HandlePasteCatalogParts.
        /// </summary>
        public bool CanPaste(SnCTabType type)
        {
            switch (type)
            {
                case SnCTabType.eSpecEditor:
                    return m_SpecSheetEditor.CanPaste();
                case SnCTabType.eBranchTableEditor:
                    return m_BranchTableEdior.AllowPaste();
                case SnCTabType.eCatalogEditor:
                    return m_CatalogComponents.CanPaste();
                default:
                    return false;
            }
        }

        public void PerformCopy(SnCTabType type)
        {
            switch (type)
            {
                case SnCTabType.eSpecEditor:
                    m_SpecSheetEditor.PerformCopy();
                    break;
                case SnCTabType.eBranchTableEditor:
                    m_BranchTableEdior.PerformCopy();
                    break;
                case SnCTabType.eCatalogEditor:
                    m_CatalogComponents.PerformCopy();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Catalog paste here goes through the list editor; the CircularPasteComponents event leads
        /// to HandlePasteCatalogParts instead.
        /// </summary>
        public void PerformPaste(SnCTabType type)
        {
            switch (type)
            {
                case SnCTabType.eSpecEditor:
                    m_SpecSheetEditor.PerformPaste();
                    break;
                case SnCTabType.eBranchTableEditor:
                    m_BranchTableEdior.PerformPaste();
                    break;
                case SnCTabType.eCatalogEditor:
                    m_CatalogComponents.PerformPaste();
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Cut is supported only on the branch table tab; other tab types are ignored.
        /// </summary>
        public void PerformCut(SnCTabType type)
        {
            switch (type)
            {
                case SnCTabType.eBranchTableEditor:
                    m_BranchTableEdior.PerformCut();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Refreshes all three views; bClearViewCache only affects the catalog list.
        /// </summary>
        public void RefreshView(bool bClearViewCache = false)
        {
            m_SpecSheetEditor.RefreshSpecList(null);
            m_BranchTableEdior.RefreshWindow(true);
            m_CatalogComponents.RefreshView(bClearViewCache);
        }
        /// <summary>
        /// Unlike RefreshView, passes the current spec to the spec sheet and refreshes nothing
        /// else.
        /// </summary>
        public void RefreshViewSpecList()
        {
            m_SpecSheetEditor.RefreshSpecList(m_CurSpecFile);
        }
        /// <summary>
        /// Resets the spec side without changing the combo box selection; callers that need an
        /// empty selection set SelectedIndex themselves.
        /// </summary>
        private void ClearAllSpecFields()
        {
            m_CurSpecFile = null;
            m_SpecSheetEditor.ClearSpecFields();
            m_BranchTableEdior.ClearView();
            SpecSelectCombobox.ToolTip = null;
            DisplaySpecInfo(null);
        }
        /// <summary>
        /// Exact, case-sensitive path match. Setting SelectedItem raises SelectionChanged, which
        /// loads the spec; an unknown path changes nothing.
        /// </summary>
        public void SelectSpec(string path)
        {
            foreach (var item in this.SpecSelectCombobox.Items)
            {
                if((item as SpecComboBoxItem).FilePath == path)
                {
                    SpecSelectCombobox.SelectedItem = item;
                    return;
                }
            }
        }

        #endregion
        #region control Event
        /// <summary>
        /// The branch slider is reset on every selection change. A null selection clears the spec
        /// and shows the placeholder unless the catalog tab is visible. Items without a path are
        /// command entries that raise an event and then reselect the spec that was loaded. Items
        /// with a path are loaded from SpecFileCollection.
        /// </summary>
        private void SpecSelectCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_BranchTableEdior.ResetSlider();
            SpecComboBoxItem selectedItem = SpecSelectCombobox.SelectedItem as SpecComboBoxItem;

            if(null == selectedItem)
            {
                ClearAllSpecFields();
                if ((this.ShowCatalogProps != Visibility.Visible))
                {
                    this.PlaceholderText.Visibility = System.Windows.Visibility.Visible;
                    m_placeholderVis = this.PlaceholderText.Visibility;
                }
                return;
            }
            this.PlaceholderText.Visibility = System.Windows.Visibility.Collapsed;
            m_placeholderVis = this.PlaceholderText.Visibility;
            string Value;
            string path;
            // No FilePath marks a command entry; its text is compared with the resource strings to
            // choose between the open and new events.
            if (string.IsNullOrEmpty(selectedItem.FilePath))
            {
                RootEventArgsData eventArgData = new RootEventArgsData();
                if ((selectedItem.Content as string) == Properties.Resources.IDS_SPECSELECTOR_OPEN_SPEC)
                {
                    m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.SpecCommandLaunched, eventArgData));
                }
                if ((selectedItem.Content as string) == Properties.Resources.IDS_SPECSELECTOR_NEW_SPEC)
                {
                    m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.SpecEditorCreateNewSpec, eventArgData));
                }
                // Only reverts the selection when the raised event left this command item still
                // selected.
                if (SpecSelectCombobox.SelectedItem == selectedItem)
                {
                    foreach (var comboBox in this.SpecSelectCombobox.Items)
                    {
                        SpecComboBoxItem item = comboBox as SpecComboBoxItem;

                        if (item != null)
                        {
                            if (item.Content != null)
                            {
                                if (item.ToolTip != null)
                                {
                                    if (!string.IsNullOrEmpty(item.FilePath))
                                    {
                                        // A spec entry matches only if both its text equals the
                                        // loaded spec's name and its path equals the loaded file.
                                        if (item.Content.ToString() == m_CurSpecFile.PipePartSpecification.Name && item.FilePath == m_CurSpecFile.FileName)
                                        {
                                            // Reselecting raises SelectionChanged again for a spec
                                            // entry, which takes the load path below.
                                            SpecSelectCombobox.SelectedItem = item;
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // No entry matches the loaded spec, so the spec side is cleared and the box is
                    // left with no selection, which shows the placeholder on the next pass.
                    m_CurSpecFile = null;
                    ClearAllSpecFields();
                    SpecSelectCombobox.SelectedIndex = -1;
                }
            }
            else
            {
                Value = selectedItem.Content.ToString();
                path = selectedItem.FilePath;
                // An entry with a path but empty text is treated like no spec and clears the
                // fields.
                if (string.IsNullOrEmpty(Value) || string.IsNullOrEmpty(path))
                {
                    m_CurSpecFile = null;
                    ClearAllSpecFields();
                }
                else
                {
                    SpecFileObject SpecObject = null;

                    // If the collection has no object for the path, nothing changes and the
                    // previously loaded spec stays on screen.
                    SpecObject = SpecFileCollection.GetSpecFileObject(path);

                    if (SpecObject != null)
                    {
                        // SetSpec updates the path, tooltip and description; the list refresh
                        // follows with the same object.
                        SetSpec(ref SpecObject);
                        m_SpecSheetEditor.RefreshSpecList(SpecObject);
                    }
                }
            }
        }

        #endregion
        #region control methods

        /// <summary>
        /// Deletes the selected catalog rows after the user confirms. AutoAccept is turned off and
        /// an undo start mark is written, so the deletions are recorded as one undoable step. Each
        /// row is looked up again in its class table by PnPID before deleting. Valve bodies also
        /// lose their ValveActuatorMap rows. The list cache refresh event is raised afterwards,
        /// even if an error was logged.
        /// </summary>
        private void HandleDeleteComponent()
        {
            if (m_CurCatalogFile == null) return;

            if (!Helper.ShowPartsRemoveWarning(m_CurCatalogFile.ToString(), m_SnCManager.MainWindow)) return;

            List<Part> objectRemove = m_CatalogComponents.GetSelectedPartsToRemove();
            if (objectRemove == null) return;
            if (objectRemove.Count == 0) return;

            ///progress dialog
            ProgressDialog progressDialog = null;
            // A progress dialog appears only for more than 10 parts; smaller deletions run without
            // one.
            if (objectRemove.Count > 10)
            {
                // The step is whole-number division: 25 parts give 100 / 25 = 4 per step.
                progressDialog = new ProgressDialog(ref m_SnCManager, 100 / objectRemove.Count);
                progressDialog.SetMainOperationText(Properties.Resources.IDS_PROGRESS_DELETINGSELECTEDOBJECTS);
                progressDialog.Owner = this.m_SnCManager.MainWindow;
                progressDialog.Show();
            }

            //refresh ui
            bool autoAccept = m_CurCatalogFile.PartsRepository.AutoAccept;
            // The original value, read just above, is put back in finally whatever happens.
            m_CurCatalogFile.PartsRepository.AutoAccept = false;
            m_CurCatalogFile.UndoRecorder.WriteStartMark("Remove parts from catalog");

            using (var unifiedLogger = new UnifiedLogger())
            {


                try
                {
                    #region delete

                    Part part = null;
                    // Every element is cast to CatalogPart, so the list from
                    // GetSelectedPartsToRemove must hold only that type.
                    foreach (CatalogPart item in objectRemove)
                    {
                        if(progressDialog != null)
                        {
                            progressDialog.SetSubOperationText(Properties.Resources.IDS_PROGRESS_NOWDELETING + item[HelperUtils.PartSizeLongDesc]?.ToString());
                            progressDialog.ProgressStep();
                        }

                        // Builds "<id column> = <value>" for the row's class, so the query returns
                        // that one row; for example an id of 42 gives "PnPID column = 42".
                        var className = item[HelperUtils.PnPClassName].ToString();
                        string idValue = item[PnPDatabase.PnPID].ToString();
                        var whereClause = string.Format("{0} = {1}", PnPDatabase.PnPID, idValue);
                        var partQuerys = m_CurCatalogFile.PartsRepository.SelectParts(className, whereClause);

                        while ((part = partQuerys.NextPart()) != null)
                        {
                            ///also delete the valvedefaults from ValveActuatorMap
                            if (part.PartType == HelperUtils.ValveBody)
                            {
                                Part defaultRow = null;
                                // Matches map rows whose ValvePartFamilyId equals the body's
                                // family id; the id is parsed as a Guid, so a family id that is
                                // not a GUID throws and goes to the catch below.
                                string whereClause2 = string.Format("{0}={1}", PnPDatabase.ToSQLIdentifier("ValvePartFamilyId"), PnPDatabase.ToSQLLiteral(new Guid(part.PartFamilyID)));
                                var valveQueryResult = m_CurCatalogFile.PartsRepository.SelectParts("ValveActuatorMap", whereClause2);
                                while ((defaultRow = valveQueryResult.NextPart()) != null)
                                {
                                    defaultRow.Delete();
                                }
                            }


                            // Map rows are removed before the valve body itself.
                            part.Delete();
                            // Set inside the loop, so CatalogModified becomes true only if at
                            // least one part was actually deleted.
                            m_CurCatalogFile.CatalogModified = true;
                        }
                        // Disposed here rather than in a using block, so an exception in the loop
                        // skips this call for the current query.
                        partQuerys.Dispose();
                    }

                    #endregion
                }
                catch (Exception ex)
                {
                    unifiedLogger.Error = ex;
                    HelperUtils.PrintException(ex, true);
                }
                finally
                {
                    // Restoring AutoAccept and closing the progress display both happen here, so
                    // an exception still leaves the repository in its earlier mode.
                    m_CurCatalogFile.PartsRepository.AutoAccept = autoAccept;
                    if (progressDialog != null)
                    {
                        progressDialog.ProgressStepComplete();
                    }
                }
            }

            // Tells listeners which catalog file to reload its part list cache for.
            m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.CatalogRefreshPartListCache, new StringData(m_CurCatalogFile.FileName)));
        }

        /// <summary>
        /// Continues only when exactly one family is selected (IsMultiPartFamiliesSelected returns
        /// false). Then unsaved property edits are offered for saving, and only an explicit "false"
        /// from that dialog stops the duplicate.
        /// </summary>
        public void DuplicateDuplicateComponent()
        {
            bool? result = m_CatalogComponents.IsMultiPartFamiliesSelected();

            if (result != false)
                return;

            if (m_CatalogProps.NeedSavingChanges())
            {
                result = m_CatalogProps.ShowSavingDlg();
                if (result == false)
                    return;
            }

            ShowDuplicatePartFamilyDlg();
        }

        /// <summary>
        /// Duplicates the selected family inside the same catalog under a name taken from the
        /// dialog. Both name and GUID must be non-empty before the dialog opens. On success the
        /// catalog is marked modified, the list filter is adjusted, only the new family is
        /// refreshed and its id is stored for the property editor.
        /// </summary>
        private void ShowDuplicatePartFamilyDlg()
        {
            string familyName = m_CatalogComponents.GetSelectedPartFamilyName();
            string guid = m_CatalogComponents.GetSelectedPartFamilyGUID();
            if (string.IsNullOrEmpty(familyName) || string.IsNullOrEmpty(guid)) return;

            DuplicatePartFamily duplicatePartFamilyDlg = new DuplicatePartFamily(familyName);
            duplicatePartFamilyDlg.Owner = m_SnCManager.MainWindow;

            var ret = duplicatePartFamilyDlg.ShowDialog();
            // ShowDialog returns a nullable bool; .Value is read directly.
            if (ret.Value)
            {
                var retId = PartFamilyHelper.CopyPartFamilyTo(m_CurCatalogFile, m_CurCatalogFile, guid, duplicatePartFamilyDlg.PartFamilyName);
                // An empty id from the copy means nothing was created, and the view is left as is.
                if (!string.IsNullOrEmpty(retId))
                {
                    m_CurCatalogFile.CatalogModified = true;
                    m_CatalogComponents.SetPropertyFilterByDuplicate();
                    RefreshPartFamily(new string[] { retId });
                    m_CatalogProps.NewDuplicatedFamilyID = retId;
                }
            }
        }


        /// <summary>
        /// Forwards valve mapping to the catalog property editor.
        /// </summary>
        public void ValveMapping()
        {
            m_CatalogProps.ValveMapping();
            return;
        }

        /// <summary>
        /// Pastes catalog rows from the clipboard into the open catalog. The clipboard must hold a
        /// ClipboardPartBlock of type tCatalogRows whose content is a JSON list of
        /// PartFamilyIdDesc, and whose owner names a catalog in CatalogFileCollection. Groups copy
        /// a whole family; other entries copy one size record. Name clashes get the copy suffix.
        /// Any exception is logged and the paste stops.
        /// </summary>
        void HandlePasteCatalogParts()
        {
            using (var unifiedLogger = new UnifiedLogger())
            {
                try
                {
                    if (m_CurCatalogFile == null)
                        return;

                    // A quick check that the clipboard holds anything before ClipboardHelper reads
                    // the typed block.
                    IDataObject dataObj = System.Windows.Clipboard.GetDataObject();
                    if (dataObj == null)
                        return;

                    ClipboardPartBlock partBlock;
                    if (!ClipboardHelper.GetDataObject(out partBlock))
                        return;
                    if (partBlock == null || partBlock.BlockType != ClipboardPartBlock.PartBlockType.tCatalogRows)
                        return;

                    // The block content is deserialized with System.Text.Json; a null result ends
                    // the paste before any undo mark is written.
                    var content = System.Text.Json.JsonSerializer.Deserialize<List<PartFamilyIdDesc>>(partBlock.DataContent.ToString());
                    if (content == null)
                        return;

                    // The source catalog is looked up by the block's OwnerName; it can be the open
                    // catalog itself.
                    var srcCat = CatalogFileCollection.GetCatalogFileObject(partBlock.OwnerName);
                    if (srcCat == null)
                    {
                        return;
                    }

                    // Written only after all checks pass, so an aborted paste leaves no empty undo
                    // step.
                    m_CurCatalogFile.UndoRecorder.WriteStartMark("Paste catalog parts");

                    var actionList = new List<PartFamilyIdDesc>();
                    foreach (PartFamilyIdDesc item in content)
                    {
                        bool existed = false;

                        // Group entries are matched by family name in the target. Size entries are
                        // matched by their size record GUID inside the same family.
                        if (item.IsGroup)
                        {
                            using (PartQueryResults result = m_CurCatalogFile.PartsRepository.SelectPartsByFamilyName(item.PartType, item.LongDescription))
                            {
                                // Any returned part means the target already has a family with
                                // this long description.
                                existed = result.NextPart() != null ? true : false;
                            }

                            var longdesc = item.LongDescription;
                            if (existed)
                            {
                                // For example, an existing "Gate Valve" family makes the copy
                                // "Gate Valve" followed by the duplicate-copy resource text.
                                longdesc = item.LongDescription + Properties.Resources.IDS_DUPLICATE_PARTFAMILY_COPY;
                            }

                            // The whole family is copied from the source catalog; the returned id
                            // is used even if it is empty.
                            var retid = PartFamilyHelper.CopyPartFamilyTo(srcCat, m_CurCatalogFile, item.FamilyId, longdesc);
                            actionList.Add(new PartFamilyIdDesc(retid, longdesc, item.PartType));
                            continue;
                        }
                        
                        {
                            // Scans the target family with the same family id for a part whose
                            // PartGuid equals the copied size record.
                            using (PartQueryResults results = m_CurCatalogFile.PartsRepository.SelectPartsByFamilyGuid(item.PartType, item.FamilyId))
                            {
                                Part curPart = null;
                                while ((curPart = results.NextPart()) != null)
                                {
                                    if (curPart.PartGuid == item.SizeRecordId)
                                    {
                                        existed = true;
                                        break;
                                    }
                                }
                            }

                            var longdesc = item.LongDescription;
                            if (existed)
                            {
                                longdesc = item.LongDescription + Properties.Resources.IDS_DUPLICATE_PARTFAMILY_COPY;
                            }

                            // If the size record is missing in the source, this entry is skipped
                            // and nothing is added to actionList.
                            var part = srcCat.PartsRepository?.FindPart(item.SizeRecordId);
                            if (part != null)
                            {
                                // The new part is created from the source part in the same family
                                // id, and its size description is replaced by longdesc before it
                                // is added.
                                var newpart = m_CurCatalogFile.PartsRepository.NewPart(part, item.FamilyId, true);
                                newpart["PartSizeLongDesc"] = longdesc;
                                m_CurCatalogFile.PartsRepository.AddPart(newpart);

                                var actionItem = new PartFamilyIdDesc(item.FamilyId, longdesc, item.PartType);

                                actionItem.IsGroup = false;
                                // The list view needs the new part's own GUID, not the source
                                // record's, to add the row.
                                actionItem.SizeRecordId = newpart.PartGuid;
                                actionList.Add(actionItem);
                            }

                            continue;
                        }
                    }

                    // Nothing is marked modified or refreshed when every entry was skipped.
                    if (actionList.Count > 0)
                    {
                        m_CurCatalogFile.CatalogModified = true;

                        // The family of the last pasted entry becomes the one the property editor
                        // treats as newly created.
                        var lastId = actionList[actionList.Count - 1].FamilyId;
                        m_CatalogComponents.UpdateView(actionList, CatalogViewUpdateActionType.Add);

                        m_CatalogProps.NewDuplicatedFamilyID = lastId!;
                    }

                    return;
                }
                catch (Exception ex)
                {
                    unifiedLogger.Error = ex;
                    return;
                }
            }
        }


        /// <summary>
        /// With null ids it falls back to the families open in the property editor; if that
        /// dictionary is also null, null is passed on.
        /// </summary>
        private void RefreshPartFamily(string[] familyIds)
        {
            var ids = familyIds ?? m_CatalogProps.CurrentPartFamilyWrapperDic?.Keys.ToArray();
            m_CatalogComponents.RefreshPartFamilyInCatalogListView(m_CurCatalogFile, null, ids);
    }

    #region add to spec
    /// <summary>
    /// Adds the selected catalog parts to the open spec. First every family in the property editor
    /// must pass Check against the main window, and All stops at the first failure. Then unsaved
    /// edits can be saved, and only an explicit "false" aborts. Selected rows are added through
    /// Helper.AddCatalogPartsToSpec with the spec override properties. Finally the spec sheet shows
    /// the new rows.
    /// </summary>
    public void HandleAddToSpecClicked()
        {
            if (m_CurCatalogFile == null)
                return;

            using (var unifiedLogger = new UnifiedLogger())
            {
                try
                {
                    #region handle catalog properties changed firstly
                    //firstly  check spec and catalog all selected part family members' group properties are valid
                    if (m_CatalogProps.CurrentPartFamilyWrapperDic != null && m_CatalogProps.CurrentPartFamilyWrapperDic.Count > 0)
                    {
                        // Validation only runs when families are loaded; with none, the method
                        // goes straight to the save check.
                        if (!m_CatalogProps.CurrentPartFamilyWrapperDic.Values.All(p => p.Check(m_SnCManager.MainWindow)))
                            return;
                    }

                    //secondrly check and handle changed modifying
                    if (m_CatalogProps.NeedSavingChanges())
                    {
                        var saveResult = m_CatalogProps.ShowSavingDlg();
                        if (saveResult == false)
                            return;
                    }

                    #endregion

                    // Null or empty selections end the method before any progress dialog is shown.
                    var selectedRows = GetCatalogComponentSelectedParts();
                    if (selectedRows == null)
                        return;
                    if (selectedRows.Count <= 0)
                        return;

                    ProgressDialog progressDialog = new ProgressDialog();
                    progressDialog.Owner = this.m_SnCManager.MainWindow;
                    progressDialog.Show();
                    // The increment spreads 100 over the list's selected rows; 4 selected rows
                    // give 25 per item.
                    if (m_CatalogComponents.GetSelectedList() != null && m_CatalogComponents.GetSelectedList().Count > 0)
                    {
                        progressDialog.ProgressIncrement = 100d / (m_CatalogComponents.GetSelectedList().Count);
                    }

                    var specOverrideProps = m_CatalogComponents?.GetValidSpecOverrideProps();

                    #region add to spec
                    // add the row to the spec sheet
                    ArrayList newAddedRows = null;
                    // m_CurSpecFile is passed by ref, so the helper can replace the current spec
                    // object; the refresh below reads it after this call.
                    Helper.AddCatalogPartsToSpec(ref m_CurSpecFile, selectedRows, CurrentOpenCatalog(), out newAddedRows, specOverrideProps);
                    #endregion

                    progressDialog.SetSubOperationText(string.Empty);
                    progressDialog.SetMainOperationText(Properties.Resources.IDS_PROGRES_REFRESHSPECVIEW); //Generating spec sheet view
                    // Jumps the bar to 100 before the final spec sheet rebuild.
                    progressDialog.ProgressStepTo(100);
                    m_SpecSheetEditor.FulFillSpecSheetListForAddToSpec(newAddedRows, m_CurSpecFile);

                    progressDialog.ProgressStepComplete();
                }
                catch (Exception ex)
                {
                    unifiedLogger.Error = ex;
                    return;
                }
            }
        }

        /// <summary>
        /// Lets other editors refresh the spec sheet with newly added rows for the current spec.
        /// </summary>
        public void FulFillSpecSheetListForAddToSpec(ArrayList newAddedRows)
        {
            m_SpecSheetEditor.FulFillSpecSheetListForAddToSpec(newAddedRows, m_CurSpecFile);
        }

        /// <summary>
        /// Asks CatalogHelper, based only on the list's current selection.
        /// </summary>
        public bool IsDuplicateSelectedPartFamilyActive()
        {
            return CatalogHelper.CanDuplicateSelectedPartFamily(m_CatalogComponents.GetSelectedList());
        }

        #endregion
        /// <summary>
        /// The print and export getters below each forward to the editor that owns the data.
        /// </summary>
        public ArrayList GetSpecSheetPrintElement(double Width, double Height)
        {
            return m_SpecSheetEditor.GetPrintElement(Width, Height);
        }

        public PnP3dSpecSheetExportSource GetSpecSheetExportElement()
        {
            return m_SpecSheetEditor.GetSpecSheetExportElement();
        }

        public PnP3dSpecDataExportSource GetSpecDataExportElement()
        {
            return m_SpecSheetEditor.GetSpecDataExportElement();
        }

        public ArrayList GetBranchPrintElement(double Width, double Height)
        {
            return m_BranchTableEdior.GetPrintElement(Width, Height);
        }

        public PnP3dBrachTableExportSource GetBranchTableExportElement()
        {
            return m_BranchTableEdior.GetBranchTableExportElement();
        }

        /// <summary>
        /// Returns the rows used by HandleAddToSpecClicked; this is a separate list from
        /// GetSelectedList.
        /// </summary>
        public ArrayList GetCatalogComponentSelectedParts()
        {
            return m_CatalogComponents.GetSelectedPartsToAddToSpec();
        }

        public ArrayList GetCatalogPrintElement(double Width, double Height)
        {
            return m_CatalogComponents.GetPrintElement(Width, Height);
        }

        /// <summary>
        /// Exports the catalog to an Excel file. Rows come from the visible list, or from the full
        /// list when bFilteredList is false and a full list exists. Two maps are built from the
        /// rows' PartFamilyId values: class name to family ids, and family id to row ids. Returns
        /// false when no catalog is open or the export throws; the exception is also shown in a
        /// message box.
        /// </summary>
        public bool GetCatalogDataExportElement(bool bFilteredList, String ExcelFileName)
        {
            if (m_CurCatalogFile == null) return false;

            var catalog = m_CurCatalogFile.PipePartCatalog;

            Dictionary<string, StringCollection> catalogClassNameToPartFamilyNames = new Dictionary<string, StringCollection>();

            Dictionary<string, PnPRowIdArray> partFamilyNamesToRows = new Dictionary<string, PnPRowIdArray>();

            var catalogRows = m_CatalogComponents.GetAllListItems();
            // If the full list is null or empty, the filtered rows are exported instead.
            if (!bFilteredList)
            {
                var fullList = m_CatalogComponents.GetFullListItems(m_CurCatalogFile.FileName);
                if (fullList != null && fullList.Count > 0)
                {
                    catalogRows = fullList;
                }
            }

            // Every row is cast to CatalogPartRow; rows without a family id or class name are
            // skipped.
            foreach (CatalogPartRow row in catalogRows)
            {
                var familyName = row.PropertyValueAsString(HelperUtils.PartFamilyId);
                if (string.IsNullOrEmpty(familyName))
                {
                    continue;
                }

                var ClassName = row.ClassName();
                if (string.IsNullOrEmpty(ClassName))
                {
                    continue;
                }

                if (!catalogClassNameToPartFamilyNames.ContainsKey(ClassName))
                    catalogClassNameToPartFamilyNames.Add(ClassName, new StringCollection());
                // One entry is added per row, and StringCollection keeps duplicates, so a family
                // with 3 size rows appears 3 times under its class.
                catalogClassNameToPartFamilyNames[ClassName].Add(familyName);

                // Row ids are collected only for rows without a Quantity field and with a positive
                // row id; other rows still count in the class map above.
                if (!row.Contains(HelperUtils.Quantity))
                {
                    var rowId = row.RowId();
                    if (rowId > 0)
                    {
                        if (!partFamilyNamesToRows.ContainsKey(familyName))
                            partFamilyNamesToRows.Add(familyName, new PnPRowIdArray());
                        partFamilyNamesToRows[familyName].AddLast(rowId);
                    }
                }
            }

            using (var unifiedLogger = new UnifiedLogger())
            {
                try
                {
                    // Exports from the catalog object itself, with the two maps passed alongside
                    // it.
                    G2FormatExcelExporter.ExportToXlsFile(catalog, ExcelFileName, false, false, catalogClassNameToPartFamilyNames, partFamilyNamesToRows);
                    return true;
                }
                catch (Exception ex)
                {
                    unifiedLogger.Error = ex;

                    MessageBox.Show(ex.ToString());
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Shows the layout dialog for the open spec and applies its result; a spec must be open,
        /// since its settings are read straight away. User-level prompt and print options are saved
        /// to the settings XML and announced only if they changed. Grouping, units or
        /// long-description style changes are written back to the spec's settings and repository,
        /// and mark the spec modified.
        /// </summary>
        private void OpenLayoutAndSettingsDialog()
        {
            SpecSheetSettings specSheetSettings = m_CurSpecFile.PipePartSpecification.SpecSettings;
            var oriAllowMultiRows = specSheetSettings.RangeDelimiter;
            var oriGrouping = specSheetSettings.SpecSheetGrouping;
            var oriUnits = specSheetSettings.SpecSheetUnits;
            var oriPartSizeStyle = specSheetSettings.LongDescPartSizeStyle;
            var oriPartFamilyStyle = specSheetSettings.LongDescPartFamilyStyle;

            SpecEditorSettings settingsForSaving = null;
            // Missing user settings fall back to a new SpecEditorSettings.
            XmlIO_Helper.ReadSpecEditorUserSettingsXML(ref settingsForSaving);
            if (settingsForSaving == null)
                settingsForSaving = new SpecEditorSettings(); //defalut is false

            bool oriPromptWhenSave = settingsForSaving.PromptForSave;
            bool oriPrintDetails = settingsForSaving.PrintFileDetails;
            bool oriPrintHeaders = settingsForSaving.PrintColumnHeaders;

            LayoutAndSettings layoutDlg = new LayoutAndSettings(m_CurSpecFile);
            layoutDlg.SheetGrouping = oriGrouping;
            layoutDlg.Units = oriUnits;

            layoutDlg.PromptForSave = oriPromptWhenSave;
            layoutDlg.PrintFileDetails = oriPrintDetails;
            layoutDlg.PrintColumnsHeaders = oriPrintHeaders;

            layoutDlg.LongDescPartSizeStyle = oriPartSizeStyle;
            layoutDlg.LongDescPartFamilyStyle = oriPartFamilyStyle;

            layoutDlg.Owner = m_SnCManager.MainWindow;
            layoutDlg.ShowInTaskbar = false;

            // Modal; the changes below are applied only when DialogResult is true.
            layoutDlg.ShowDialog();
            bool refreshPartCache = false;

            if (layoutDlg.DialogResult == true)
            {
                bool bValidSettingsSaving = false;
                // Any one of the three user options changing writes all three to the XML file.
                if (layoutDlg.PromptForSave != oriPromptWhenSave
                 || layoutDlg.PrintFileDetails != oriPrintDetails
                 || layoutDlg.PrintColumnsHeaders != oriPrintHeaders)
                {
                    bValidSettingsSaving = true;
                }
      
                if(bValidSettingsSaving)
                { 
                    settingsForSaving.PromptForSave = layoutDlg.PromptForSave;
                    settingsForSaving.PrintFileDetails = layoutDlg.PrintFileDetails;
                    settingsForSaving.PrintColumnHeaders = layoutDlg.PrintColumnsHeaders;

                    XmlIO_Helper.WriteSpecEditorUserSettingsXML(settingsForSaving);

                    RootEventArgsData eventArgData = new RootEventArgsData();
                    // Listeners are told only when the user-level settings actually changed.
                    m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.SpecEditorSettingsChanged, eventArgData));
                }
                // Grouping or unit changes only set the flag here; the values are written in the
                // block at the end.
                if (layoutDlg.SheetGrouping != oriGrouping || layoutDlg.Units != oriUnits)
                {
                    refreshPartCache = true;
                }

                // Style names are compared ignoring case, and a changed style rewrites that
                // description field in the spec repository at once.
                if (string.Compare(layoutDlg.LongDescPartFamilyStyle, oriPartFamilyStyle, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    refreshPartCache = true;
                    Helper.UpdateLongDescriptions(m_CurSpecFile.PartsRepository, layoutDlg.LongDescPartFamilyStyle, HelperUtils.PartFamilyLongDesc);
                }

                if (string.Compare(layoutDlg.LongDescPartSizeStyle, oriPartSizeStyle, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    refreshPartCache = true;
                    Helper.UpdateLongDescriptions(m_CurSpecFile.PartsRepository, layoutDlg.LongDescPartSizeStyle, HelperUtils.PartSizeLongDesc);
                }

                // An edited style rewrites both description fields even when the style names did
                // not change; this does not mark the spec for a sheet refresh.
                if (layoutDlg.LongDescStyleEdited == true)
                {
                    Helper.UpdateLongDescriptions(m_CurSpecFile.PartsRepository, layoutDlg.LongDescPartFamilyStyle, HelperUtils.PartFamilyLongDesc);
                    Helper.UpdateLongDescriptions(m_CurSpecFile.PartsRepository, layoutDlg.LongDescPartSizeStyle, HelperUtils.PartSizeLongDesc);
                }

                if (refreshPartCache == true)
                {
                    // Compared before the assignment below, so ClassOrder is cleared only when the
                    // grouping really changes.
                    if (specSheetSettings.SpecSheetGrouping != layoutDlg.SheetGrouping)
                    {
                        specSheetSettings.ClassOrder.Clear();
                    }
                    specSheetSettings.SpecSheetGrouping = layoutDlg.SheetGrouping;
                    specSheetSettings.SpecSheetUnits = layoutDlg.Units;
                    // Units go to both the saved settings and the live repository, so sizes are
                    // shown in the new units.
                    m_CurSpecFile.PartsRepository.SizeUnits = layoutDlg.Units;
                    specSheetSettings.LongDescPartFamilyStyle = layoutDlg.LongDescPartFamilyStyle;
                    specSheetSettings.LongDescPartSizeStyle = layoutDlg.LongDescPartSizeStyle;

                    // after set Units of PartsRepository, you must set SpecModified to true to force repartition of all rows 
                    m_CurSpecFile.SpecModified = true;

                    m_SpecSheetEditor.RefreshSpecList(null);
                }
            }
        }
        #region getset
        /// <summary>
        /// Returns the property editor's multi-select type as is.
        /// </summary>
        public PartFamilyMultiSelectType GetPartFamilyType()
        {
            return m_CatalogProps.PartFamilyMultiSelectType;
        }

        #endregion

        // The catalog browser's minimize button: hides the browser, or shows it again.
        private void Minimize_Btn_Clicked(object sender, RoutedEventArgs e)
        {
            // Toggles the flag first so the next tab switch also keeps the new state.
            m_bShowCatalogBrowser = !m_bShowCatalogBrowser;
            this.SetCatalogVisibily(m_bShowCatalogBrowser);
        }

        /// <summary>
        /// Only this method and ShowBranchEditorTab change ShowCatalogList.
        /// </summary>
        private void SetCatalogVisibily(bool visible)
        {
            if (visible)
                this.ShowCatalogList = Visibility.Visible;
            else
                this.ShowCatalogList = Visibility.Collapsed;
        }

        /// <summary>
        /// Sets the starting placeholder state once the box exists: shown when nothing is selected
        /// and the catalog tab is not active, hidden otherwise. Either way m_placeholderVis is
        /// updated to match.
        /// </summary>
        private void SpecSelectCombobox_Loaded(object sender, RoutedEventArgs e)
        {
            if (SpecSelectCombobox.SelectedIndex == -1)
            {
                if ((this.ShowCatalogProps != Visibility.Visible))
                {
                    this.PlaceholderText.Visibility = System.Windows.Visibility.Visible;
                    m_placeholderVis = this.PlaceholderText.Visibility;
                }
            }
            else
            {
                this.PlaceholderText.Visibility = System.Windows.Visibility.Collapsed;
                m_placeholderVis = this.PlaceholderText.Visibility;
            }
        }

        /// <summary>
        /// Raises the same event as choosing the open command in the combo box.
        /// </summary>
        private void OpenSpec_Click(object sender, RoutedEventArgs e)
        {
            RootEventArgsData eventArgData = new RootEventArgsData();
            m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.SpecCommandLaunched, eventArgData));
        }

        /// <summary>
        /// Same event as the "new spec" combo entry.
        /// </summary>
        private void NewSpec_Click(object sender, RoutedEventArgs e)
        {
            RootEventArgsData eventArgData = new RootEventArgsData();
            m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.SpecEditorCreateNewSpec, eventArgData));
        }

        /// <summary>
        /// Saves catalog property edits first. If nothing was saved, no families are being edited
        /// and the catalog is marked modified (as after delete, paste or duplicate), the repository
        /// changes are committed directly and true is returned. A failed commit is reported and the
        /// property editor's result, false, is returned.
        /// </summary>
        public bool SaveToCatalog()
        {
            bool bSaveChanged = m_CatalogProps.SaveToCatalog(true);
            if (!bSaveChanged)
            {
                if (m_CatalogProps.CurrentPartFamilyWrapperDic == null || m_CatalogProps.CurrentPartFamilyWrapperDic.Count == 0)
                {
                    if (m_CurCatalogFile != null && m_CurCatalogFile.CatalogModified == true)
                    {
                        try
                        {
                            // AutoAccept is read and re-assigned around AcceptChanges, so the
                            // repository mode is the same afterwards.
                            var autoAccept = m_CurCatalogFile.PartsRepository.AutoAccept;
                            m_CurCatalogFile.PartsRepository.AcceptChanges();
                            m_CurCatalogFile.PartsRepository.AutoAccept = autoAccept;
                            return true;
                        }
                        catch (Exception ex)
                        {
                            HelperUtils.PrintException(ex, true);
                        }
                    }
                }
            }

            return bSaveChanged;
        }

        /// <summary>
        /// Returns true when nothing needs saving. Otherwise the save dialog decides, and a null
        /// answer counts as false, which stops the catalog switch.
        /// </summary>
        public bool CheckBeforeSwichingCatalog()
        {
            if (m_CatalogProps.NeedSavingChanges() == true)
            {
                bool? result = m_CatalogProps.ShowSavingDlg();
                return result ?? false;
            }

            return true;
        }

        /// <summary>
        /// Repository of the open spec, or null when no spec is loaded; the description handlers
        /// use it.
        /// </summary>
        private Autodesk.ProcessPower.PartsRepository.PartsRepository? m_PartsRepository
        {
            get
            {
                return m_CurSpecFile?.PartsRepository;
            }
        }

        /// <summary>
        /// Shows the spec's description and the empty-text prompt. The TextChanged handler is
        /// detached while the text is set, so loading a spec does not write the same text back and
        /// mark the spec modified.
        /// </summary>
        private void DisplaySpecInfo(SpecFileObject? sfo)
        {
            if (sfo == null || sfo.PartsRepository == null)
            {
                SpecDescrip_Value.Text = null;
                return;
            }

            SpecDescrip_Value.TextChanged -= SpecDescrip_TextChanged;
            SpecDescrip_Value.Text = sfo.PartsRepository.Description;
            if (!string.IsNullOrEmpty(SpecDescrip_Value.Text))
            {
                DescriptionPromptMSG.Visibility = Visibility.Collapsed;
            }
            else
            {
                DescriptionPromptMSG.Visibility = Visibility.Visible;
            }

            SpecDescrip_Value.TextChanged += SpecDescrip_TextChanged;
        }

        /// <summary>
        /// Writes edited description text into the spec repository with AutoAccept off, and marks
        /// the spec modified. Text that differs only in letter case, such as "Pipe" to "PIPE", is
        /// treated as unchanged and not written.
        /// </summary>
        private void SpecDescrip_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox? textBox = sender as TextBox;
            if (textBox == null)
                return;

            string newValue = textBox.Text; // at this point the text has been updated already

            if (m_PartsRepository == null)
                return;

            if (string.Compare(m_PartsRepository.Description, newValue, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return;
            }

            // The previous AutoAccept value is restored in finally, even if the assignment throws.
            bool autoAccept = m_PartsRepository.AutoAccept;
            m_PartsRepository.AutoAccept = false;

            try
            {
                m_PartsRepository.Description = newValue;
                m_CurSpecFile.SpecModified = true;
            }
            catch (Exception exception)
            {
                HelperUtils.PrintException(exception, true);
            }
            finally
            {
                m_PartsRepository.AutoAccept = autoAccept;
            }
        }

        /// <summary>
        /// Hides the prompt while the box has focus.
        /// </summary>
        private void SpecDescrip_GotFocus(object sender, RoutedEventArgs e)
        {
            DescriptionPromptMSG.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// The prompt returns only when focus leaves an empty box.
        /// </summary>
        private void SpecDescrip_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox? textBox = sender as TextBox;
            if (textBox == null)
                return;

            if (string.IsNullOrEmpty(textBox.Text))
            {
                DescriptionPromptMSG.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Recomputes the description and combo box widths on every size change.
        /// </summary>
        private void UCSizeChanged(object sender, SizeChangedEventArgs e)
        {
            CalculateSpecDescriptionWidth();
        }

        /// <summary>
        /// On the spec tab the description and combo box are fitted to the spec sheet grid minus 5
        /// px, and nothing changes until that grid has a positive width. On other tabs they use
        /// this control's width minus 55; 800 gives 745.
        /// </summary>
        public void CalculateSpecDescriptionWidth()
        {
            if (this.ShowSpecSheet == Visibility.Visible)
            {
                double width = this.m_SpecSheetEditor.SpecSheetGrid.ActualWidth;
                if (width <= 0)
                {
                    return;
                }
                this.SpecDescrip_Value.Width = width - 5;
                this.SpecSelectCombobox.MaxWidth = width - 5;
                return;
            }

            var maxwidth = this.ActualWidth - 55;
            this.SpecDescrip_Value.Width = maxwidth;
            this.SpecSelectCombobox.MaxWidth = maxwidth;
        }

        /// <summary>
        /// Checks the spec sheet when isSpec is true, otherwise the catalog properties. A failed
        /// check shows the warning before false is returned.
        /// </summary>
        public bool IsPropsValid(bool isSpec)
        {
            bool valid = true;
            if (isSpec == true)
                valid = m_SpecSheetEditor.IsPropsValid();
            else
                valid = m_CatalogProps.IsPropsValid();

            if (!valid)
                Helper.ShowPropertyInvalidWarning(m_SnCManager.MainWindow);

            return valid;
        }

        /// <summary>
        /// Handles the mouse wheel to scroll vertically inside multi-line TextBox.
        /// </summary>
        private void SpecDescrip_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Get the TextBox that raised the Event
            TextBox? textBox = sender as TextBox;
            if (textBox == null)
                return;

            // Find the ScrollViewer inside the TextBox's VisualTree
            ScrollViewer scrollViewer = null;
            // Walks down the visual tree through child 0 at each level until it finds a
            // ScrollViewer, and stops at a node with no children.
            for (DependencyObject visual = textBox;
                visual != null;
                visual = VisualTreeHelper.GetChild(visual, 0))
            {
                if (visual is ScrollViewer)
                {
                    scrollViewer = (ScrollViewer)visual;
                    break;
                }

                if (VisualTreeHelper.GetChildrenCount(visual) == 0)
                    break; // exit loop if this visual has no children
            }
            // Without a ScrollViewer the event is left unhandled, so normal wheel handling
            // continues.
            if (scrollViewer == null)
                return;

            // Scroll the TextBox manually, since the call to e.Handled below will
            // cause TextBox's internal ScrollViewer to skip over this event.
            if (e.Delta > 0)
            {
                scrollViewer.LineUp();
            }
            else
            {
                scrollViewer.LineDown();
            }

            // Don't let parents (i.e.outer ScrollViewer control) handle 
            // mouse wheel events now that TextBox has done some scrolling
            e.Handled = true;
        }

        /// <summary>
        /// Overrides the default TextBox keyboard behavior:
        ///   1. Make "Enter" key move focus to next control
        ///   2. Add "Shift+Enter" or "Ctrl+Enter" to insert a new line
        /// </summary>
        private void SpecDescrip_TextBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter is changed; other keys keep the TextBox's normal behaviour.
            if (e.Key == Key.Enter)
            {
                if (Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) ||
                    Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift) ||
                    Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) ||
                    Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    TextBox? txt = sender as TextBox;
                    if (txt == null) return;
                    {
                        // The new line is inserted at the caret, and the caret moves past it; with
                        // a caret at 5 and a two-character Environment.NewLine, the caret ends at
                        // 7.
                        int caret = txt.CaretIndex;
                        txt.Text = txt.Text.Insert(caret, Environment.NewLine);
                        txt.CaretIndex = caret + Environment.NewLine.Length;
                    }

                    e.Handled = true;
                    return;
                }

                TextBox? textBox = sender as TextBox;
                // Plain Enter moves focus to the next control and is marked handled, so no line
                // break is inserted.
                textBox?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }

        #endregion
    }
}

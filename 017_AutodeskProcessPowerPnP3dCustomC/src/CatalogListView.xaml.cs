using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary.Properties;
using Autodesk.ProcessPower.PnPHIGControls;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public partial class CatalogListView : UserControl
    {
        // Dependency properties for binding UI states
        public static readonly DependencyProperty ColumnHeaderTagProperty =
            DependencyProperty.Register("ColumnHeaderTag", typeof(string), typeof(CatalogListView), new PropertyMetadata(String.Empty));
        public static readonly DependencyProperty CurrentSortColumnProperty =
            DependencyProperty.Register("CurrentSortColumn", typeof(string), typeof(CatalogListView), new PropertyMetadata(String.Empty));
        public static readonly DependencyProperty ColumnCtrlsVisibilityProperty =
            DependencyProperty.Register("ColumnCtrlsVisibility", typeof(Visibility), typeof(CatalogListView), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty FilterButtonStatusProperty =
            DependencyProperty.Register("FilterButtonStatus", typeof(FilterButtonStatus), typeof(CatalogListView),
            new PropertyMetadata(FilterButtonStatus.Default, (obj, env) =>
            {
                // Turning the filter button back to Default clears every column filter and
                // rebuilds the rows, so hiding the header combos never leaves an invisible filter
                // in force.
                if ((FilterButtonStatus)env.NewValue == FilterButtonStatus.Default && obj is CatalogListView catalog)
                {
                    catalog.ResetColumnHeaderFilters();
                    catalog.RefreshListView();
                }
            }));

        /// <summary>
        /// Raised when the source of the column filter dropdowns has changed.
        /// </summary>
        public event Action<string> ColumnFilterSourceChangedEvent;

        /// <summary>
        /// Gets the name of the catalog associated with the class instance.
        /// </summary>
        /// <remarks>Use this property to retrieve or set the catalog name as a string. Setting the
        /// property updates the catalog identification for the instance.</remarks>
        public string CatalogName { get; set; }
        /// <summary>
        /// Gets the data used to initialize or configure the catalog list view.
        /// </summary>
        public CatalogListViewData Data { get { return m_CatalogListViewData; } }
        /// <summary>
        /// Gets or sets the tag value associated with the column header.
        /// </summary>
        public string ColumnHeaderTag
        {
            get { return (string)GetValue(ColumnHeaderTagProperty); }
            set { SetValue(ColumnHeaderTagProperty, value); }
        }
        /// <summary>
        /// Gets or sets the name of the column currently used for sorting a data grid.
        /// </summary>
        /// <remarks>The value should match the header or property name of a column in the data grid.
        /// Setting this property updates the grid's sorting order accordingly. If the specified column does not exist,
        /// the grid may revert to its default sorting behavior.</remarks>
        public string CurrentSortColumn
        {
            get { return (string)GetValue(CurrentSortColumnProperty); }
            set { SetValue(CurrentSortColumnProperty, value); }
        }
        /// <summary>
        /// Gets or sets the visibility state of the column controls.
        /// </summary>
        /// <remarks>Set this property to control whether the column controls are visible, hidden, or
        /// collapsed in the parent container. This can be useful for toggling the display of additional configuration
        /// options related to columns.</remarks>
        public Visibility ColumnCtrlsVisibility
        {
            get { return (Visibility)GetValue(ColumnCtrlsVisibilityProperty); }
            set { SetValue(ColumnCtrlsVisibilityProperty, value); }
        }
        /// <summary>
        /// Gets or sets the current status of the filter button.
        /// </summary>
        public FilterButtonStatus FilterButtonStatus
        {
            get { return (FilterButtonStatus)GetValue(FilterButtonStatusProperty); }
            set { SetValue(FilterButtonStatusProperty, value); }
        }

        /// <summary>
        /// Represents the dropdown filter data source, mapping filter property names to their possible values with
        /// selection state.
        /// </summary>
        /// <remarks>Each key corresponds to a filter property, and its associated value is a HashSet of
        /// items that indicate both the item name and whether the item is currently selected. This structure enables
        /// efficient membership checks and preserves selection status for dropdown controls.</remarks>
        public Dictionary<string, HashSet<ColumnFilterItem>> FilterdropSource { get; set; } = new Dictionary<string, HashSet<ColumnFilterItem>>();
        char[] WILDCHARS = { '*' };
        // The searchbox filter will filter the rows on Catalog Control.
        // We need to record the filtered rows to keep the candidate filter structure in order of the rows which is filtered by searchbox.
        public List<CatalogPartRow> m_pre_searchbox_flited_list = new List<CatalogPartRow>();
        // Candidate filter use
        private Dictionary<string, List<Regex>> m_columnRegexes = new Dictionary<string, List<Regex>>();
        private SearchRegex m_searchBoxRegex = new SearchRegex(Properties.Resources.IDS_ALL, null);
        // Common system properties
        private List<string> m_systemPropertyNames = new List<string>()
        {
            PnPDatabase.PnPID, "PartFamilyId", HelperUtils.PnPClassName, HelperUtils.SizeRecordId, "SizeMax", "SizeMin", "SizeUnit",
            "CatalogPartFamilyId", "CustomizerColumn", "EmptyFilterColumn"
        };
        // Command initial
        private Dictionary<string, bool> m_all_columFilter_initial = new Dictionary<string, bool>();
        private Dictionary<string, string> m_columnFilters_init;
        private ListViewCustomComparer m_Sorter = new ListViewCustomComparer();
        private ListViewCustomComparer m_Sorter_init;
        // Description about PartSize&ShortDescription
        private string m_longDesc = HelperUtils.PartSizeLongDesc;
        private string m_shortDesc = HelperUtils.ShortDescription;
        // State about this catalog list view
        private SnCManager m_SnCManager;
        private CatalogListViewData m_CatalogListViewData;
        private bool m_bLoading = false;
        private ParentType m_ParentType;
        private bool m_isFromSize;
        private bool m_isMetric = true;
        private ObservableCollection<MenuItem> m_MenuItemObjects = new ObservableCollection<MenuItem>();
        private Dictionary<string, string> m_resourceKeys = new Dictionary<string, string>();
        private List<object> selItems = new List<object>();
        // drag flag
        private bool m_allowDrag = true;
        private string m_previousComboText = String.Empty;

        /// <summary>
        /// Initializes a new instance of the CatalogListView class for the specified catalog and synchronization
        /// context.
        /// </summary>
        /// <remarks>This constructor sets up the component and any required synchronization or extra
        /// initialization. Use this to ensure the catalog list is properly configured for use with the provided
        /// SnCManager.</remarks>
        /// <param name="catalogName">The name of the catalog to display in the list view. Cannot be null or empty.</param>
        /// <param name="sncManager">The SnCManager instance responsible for managing synchronization and lifecycle events for the catalog list
        /// view. Cannot be null.</param>
        /// <param name="Parent">The kind of UI that hosts the list view.</param>
        /// <param name="isSize">A value indicating whether the catalog list view is for size selection. Set to <see langword="true"/> to
        /// enable size selection options; otherwise, <see langword="false"/>.</param>
        public CatalogListView(string catalogName, SnCManager sncManager, ParentType Parent, bool isSize)
        {
            CatalogName = catalogName;

            InitializeComponent();
            SetLocalFont();

            ExtraInitializeComponent(sncManager, Parent, isSize);
        }

        /// <summary>
        /// Configures the visual font resource for the container to use a locale-specific font family, if available.
        /// </summary>
        /// <remarks>If the resource does not define the 'ChineseFontFamily' resource key, the local font
        /// setting is not applied and the original visual font resource remains unchanged.</remarks>
        private void SetLocalFont()
        {
            // If the resource does not have the ChineseFontFamily resource,
            // The original font resource will not be changed.
            if (TryFindResource("ChineseFontFamily") is FontFamily fontFamily)
            {
                Resources["FontFamilyToLocalize"] = fontFamily;
            }
        }
        #region Public function
        /// <summary>
        /// Sets the data context and updates the user interface with the provided catalog list view data and filter
        /// configuration.
        /// </summary>
        /// <remarks>If CLVD is null or contains no rows, the method clears the items source and returns.
        /// If the parent is the main UI, the column settings are saved before updating. The method ensures filters
        /// and columns are updated to match the provided data and configuration.
        /// Measurement system detection may update the unit mode based on property values in the data.</remarks>
        /// <param name="CLVD">An object containing the catalog data, property names, row data, and grouping information to display. Cannot be null.</param>
        /// <param name="bSpecSwitched">Indicates whether the operation is being performed in the context of a specification switch. Set to <see
        /// langword="true"/> to fetch filter data; otherwise, <see langword="false"/>.</param>
        /// <param name="bSetSelection">Specifies whether to automatically set the selection event after updating the data context. Set to <see
        /// langword="true"/> to raise a selection change event; otherwise, <see langword="false"/>.</param>
        /// <param name="bClearColumn">Optional. Specifies whether to clear the existing columns before setting the new data context. Set to
        /// <see langword="true"/> to remove existing columns; otherwise, <see langword="false"/>.</param>
        public void SetDataContext(CatalogListViewData CLVD, bool bSpecSwitched, bool bSetSelection = true, bool bClearColumn = false)
        {
            if (CLVD == null || CLVD.CatalogPartRows.Count == 0)
            {
                CatalogPartListView.ItemsSource = null;
                return;
            }

            // Column layout is saved before the columns are rebuilt so the last user layout is
            // kept.
            if (m_ParentType == ParentType.eMainUIV2)
            {
                // We save the column setting at the start, make sure the column types do not changed in the filtering process.
                SaveColumnSetting();
            }

            // m_bLoading suppresses selection events and column filter updates while the data is
            // swapped.
            m_bLoading = true;

            m_CatalogListViewData = CLVD;

            var filterData = new Dictionary<string, string>();
            if (bSpecSwitched)
            {
                filterData = FetchFilterData();
            }

            MakeColumns(CLVD.PropertyNames, CLVD.PortPropertyNames, CLVD.PortCount, bClearColumn);
            UpdateFilters(CLVD.CatalogPartRows, bSpecSwitched, filterData);
            // Check if the catalog is in mm or in inch. 
            //We need to display fractions in the search combo box when it is in inch unit.
            if (CLVD.CatalogPartRows != null
                && CLVD.CatalogPartRows.Count == 1 && (CLVD.CatalogPartRows[0] as CatalogPartRow).SpecialRowType == SpecialRowType.eInvalidFilters)
            {
                UpdateDataContext(CLVD.CatalogPartRows);
            }
            else
            {
                var firstval = CLVD.CatalogPartRows[0] as CatalogPartRowGeneral;
                if (firstval != null)
                {
                    string NDUnitsValue = String.Empty;
                    if (firstval.PropertyNames.Contains(HelperUtils.NominalUnit)) //S.NominalUnit
                        NDUnitsValue = firstval.PropertyNameValues[HelperUtils.NominalUnit].ToString();
                    else if (firstval.PropertyNames.Contains("S1." + HelperUtils.NominalUnit))
                        NDUnitsValue = firstval.PropertyNameValues["S1." + HelperUtils.NominalUnit].ToString();
                    // Imperial nominal units switch nominal diameter parsing to inch mode; this
                    // method only ever sets the flag to false.
                    if (String.Compare(NDUnitsValue, NominalDiameter.Imperial, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        m_isMetric = false;
                    }
                }
            }

            if (bSetSelection)
            {
                RootEventArgsData data = new RootEventArgsData();
                m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.eCatalogListSelectionChanged_CatalogListView, data));
            }

            m_bLoading = false;
        }
        /// <summary>
        /// Gets the localized display value for the specified column key, or the key itself if no localized value is
        /// available.
        /// </summary>
        /// <remarks>The returned value is retrieved from the application's resource files and is
        /// localized according to the current UI culture. If the key does not correspond to a known column, the original
        /// key is returned.</remarks>
        /// <param name="key">The identifier for the column whose resource value is to be retrieved. Supported keys include "Quantity" and
        /// "WallThickness". All other keys are treated as column names.</param>
        /// <returns>A string containing the localized value of the specified column. Returns the key itself if no
        /// corresponding localized value is found.</returns>
        public string GetResourceColumnValue(string key)
        {
            if (m_resourceKeys.ContainsKey(key))
            {
                return m_resourceKeys[key];
            }
            string columnname = null;
            if (key == HelperUtils.Quantity)
            {
                columnname = Properties.Resources.ResourceManager.GetString("IDS_PROPERTY_SIZERANGE", Properties.Resources.Culture);
            }
            else
            {
                // Resource keys follow "IDS_COLUMN_" plus the upper-cased name, e.g.
                // "IDS_COLUMN_WALLTHICKNESS".
                columnname = Properties.Resources.ResourceManager.GetString("IDS_COLUMN_" + key.ToUpper(), Properties.Resources.Culture);
            }
            // Results are cached; a key without a resource maps to itself.
            m_resourceKeys[key] = string.IsNullOrEmpty(columnname) ? key : columnname;
            return m_resourceKeys[key];
        }
        /// <summary>
        /// Saves the current column setting for the selected catalog list view. The setting is stored for either group
        /// or size views.
        /// </summary>
        public void SaveColumnSetting()
        {
            if (m_CatalogListViewData == null || CatalogPartListViewGrid.Columns.Count <= 0)
            {
                return;
            }
            // Aggregate starts from an empty seed, so the stored string begins with a separator,
            // e.g. two columns of widths 120 and 80 give "|PartFamilyLongDesc,120|Size,80". Widths
            // use the invariant culture so the saved value reads back the same under any locale.
            string newSetting = CatalogPartListViewGrid.Columns.Select(c => CatalogHelper.GetColumnName(c) + "," + c.ActualWidth.ToString(CultureInfo.InvariantCulture)).Aggregate(String.Empty, (a, b) => a + "|" + b);

            if (m_CatalogListViewData.bGroup)
            {
                Settings.Default.LastTimeCatalogColumnSettingForFamily = newSetting;
            }
            else
            {
                Settings.Default.LastTimeCatalogColumnSettingForSize = newSetting;
            }
            Settings.Default.Save();
        }
        /// <summary>
        /// Resets all active filters in the filter collection, restoring the d ata source to its original state.
        /// </summary>
        /// <remarks>Use this method to clear all current filter criteria, allowing all items in the data
        /// source to be displayed. This is typically used when resetting a search or filter operation in user
        /// interfaces.</remarks>
        public void ResetAllFilters()
        {
            ResetSearchBoxFilters();
            ResetColumnHeaderFilters();
            if (!m_bLoading)
            {
                FilterDataContext(true);
            }
        }
        /// <summary>
        /// Clears all filter settings applied to the search box, allowing all items to match subsequent searches.
        /// </summary>
        public void ResetSearchBoxFilters()
        {
            m_searchBoxRegex = new SearchRegex(Properties.Resources.IDS_ALL, null);
        }
        /// <summary>
        /// Gets all items currently in the data container.
        /// </summary>
        /// <returns>An <see cref="ArrayList"/> containing all items from the data container. If the data container is
        /// empty, an empty <see cref="ArrayList"/> is returned.</returns>
        public ArrayList GetAllListItems()
        {
            ArrayList listitems = new ArrayList();
            var items = CatalogPartListView.Items;
            if (items == null)
                return listitems;
            if (items.Count == 0)
                return listitems;
            foreach (CatalogPartRow row in items)
            {
                listitems.Add(row);
            }
            return listitems;
        }
        /// <summary>
        /// Gets the currently selected rows as a collection.
        /// </summary>
        /// <remarks>The returned collection contains references to the actual selected row objects. If
        /// you modify the properties of these objects, the changes will be reflected in the data source. The collection
        /// is not updated automatically if the selection changes later; you must call this method again to retrieve
        /// updated selections.</remarks>
        /// <returns>An ArrayList containing the selected items in the list view. The collection will be empty if no items are
        /// selected.</returns>
        public ArrayList GetSelectedList()
        {
            var indexes = CatalogPartListView.SelectedItems;
            ArrayList listitems = new ArrayList();
            foreach (CatalogPartRow item in indexes)
            {
                listitems.Add(item);
            }
            return listitems;
        }

        /// <summary>
        /// Sets the selected item in the catalog list view based on the specified index, if that index is valid.
        /// </summary>
        /// <param name="iIndex">The zero-based index of the item to select. Must be less than the total
        /// number of items in the list view.</param>
        public void SetSelectedItemIndex(int iIndex)
        {
            if (CatalogPartListView.Items.Count > iIndex)
                CatalogPartListView.SelectedIndex = iIndex;
        }
        /// <summary>
        /// Selects items in the list view that have the specified property values.
        /// </summary>
        /// <remarks>The selection is cleared before applying the new selection. Raises a selection
        /// changed event if any items are selected.</remarks>
        /// <param name="PropertyName">The name of the property to match against when selecting items. Cannot be null or empty.</param>
        /// <param name="Values">A collection of values to compare with the specified property. An item is selected if its property value
        /// matches any value in this collection, either by object equality or string comparison.</param>
        /// <returns>true if one or more items were selected; otherwise, false.</returns>
        public bool SetSelectedItem(string PropertyName, ArrayList Values)
        {
            m_bLoading = true;
            CatalogPartListView.SelectedItems.Clear();
            var toSel = false;
            List<CatalogPartRow> toSels = new List<CatalogPartRow>();
            foreach (CatalogPartRow row in CatalogPartListView.Items)
            {
                if (row.SpecialRowType != SpecialRowType.eInvalidFilters)
                {
                    var propval = row.PropertyValue(PropertyName);
                    foreach (var v in Values)
                    {
                        if (propval.Equals(v) || propval.ToString().Equals(v.ToString()))
                        {
                            toSels.Add(row);
                            toSel = true;
                            break;
                        }
                    }
                }
            }
            if (toSel)
            {
                SortCatalogPartRow(toSels);
                CatalogPartListView.SelectedItems.Add(toSels.FirstOrDefault());
                CatalogPartListView.ScrollIntoView(toSels.FirstOrDefault());
            }
            if (toSel)
            {
                RootEventArgsData data = new RootEventArgsData();
                m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.eCatalogListSelectionChanged_CatalogListView, data));
            }
            m_bLoading = false;
            return toSel;
        }

        /// <summary>
        /// Clears all column filters and resets the combo box controls in the column header area to their default state.
        /// </summary>
        /// <remarks>This method is typically used when resetting the data grid to its default
        /// filtering state. It iterates through all visible combo box controls within the column headers, clearing any
        /// filters and reinitializing their items. Exceptions during this process are ignored to ensure that the reset
        /// operation does not interrupt the application.</remarks>
        public void ResetColumnHeaderFilters()
        {
            m_columnRegexes.Clear();
            var headers = CatalogPartListView.FindVisualChilds<ComboBox>();
            try
            {
                foreach (var header in headers)
                {
                    dynamic model = header.DataContext;
                    if (model == null || model.ComboModel == null || model.ComboModel.Tag == null)
                    {
                        continue;
                    }
                    header.SelectedIndex = 0;
                    header.Text = String.Empty;
                    ((ColumnFilterModel)model.ComboModel)?.ResetAllItems();
                }
            }
            catch { }
        }
        /// <summary>
        /// Refreshes the list view with the current catalog data, optionally applying sorting to the displayed items.
        /// </summary>
        /// <remarks>Call this method to update the list view to reflect any changes in the underlying
        /// data or to re-display items according to the current filter and sort settings. If sorting is enabled and no
        /// custom sort property is set, the default sorting order is applied.</remarks>
        /// <param name="sort">true to apply sorting to the list view items; otherwise, false.</param>
        public void RefreshListView(bool sort = false)
        {
            UpdateDataContext(m_CatalogListViewData.CatalogPartRows);
            FilterDataContext(columnfilterChanged: true, searchboxfilterChanged: true, sort: sort);
            if (sort && !string.IsNullOrWhiteSpace(m_Sorter.SortBy))
            {
                Sort(m_Sorter.SortBy, m_Sorter.SortDirection);
            }
        }
        /// <summary>
        /// Generates a sequence of print elements representing the visible data in the catalog list view, arranged to fit
        /// within the specified page dimensions.
        /// </summary>
        /// <remarks>The returned elements are suitable for printing or exporting catalog data to
        /// formats such as PDF. The method automatically paginates the data based on the provided page size and margin
        /// settings. If the catalog list view does not contain any data, the returned collection will be empty. This
        /// method does not modify the original data source.</remarks>
        /// <param name="Width">The width, in device-independent pixels, of the page area to render each print element. Must be greater than
        /// zero.</param>
        /// <param name="Height">The height, in device-independent pixels, of the page area to render each print element. Must be greater than
        /// zero.</param>
        /// <returns>An ArrayList containing one or more print element objects representing the paginated content of the catalog
        /// list view. Returns an empty collection if the list view contains no data.</returns>
        public ArrayList GetPrintElement(double Width, double Height)
        {
            ArrayList PrintElements = new ArrayList();
            var items = CatalogPartListView.Items;
            if (items == null)
                return PrintElements;
            if (items.Count == 0)
                return PrintElements;
            StringCollection HeaderCols = new StringCollection();
            StringCollection DisplayNameCol = new StringCollection();
            ArrayList ColumnWidths = new ArrayList();
            double dAllowedWidthInTotal = 0;
            foreach (GridViewColumn Col in CatalogPartListViewGrid.Columns)
            {
                var colheader = CatalogHelper.getColumnHeaderGrid(Col);
                if (colheader != null && colheader.Tag != null)
                {
                    var tb = colheader.Children[0] as TextBlock;
                    if (tb != null)
                    {
                        // Columns with zero width are hidden on screen and are left out of the
                        // printout as well.
                        if (Col.ActualWidth == 0)
                        {
                            continue;
                        }
                        HeaderCols.Add(colheader.Tag.ToString());
                        DisplayNameCol.Add(tb.Text);
                        ColumnWidths.Add(Col.ActualWidth);
                        dAllowedWidthInTotal = dAllowedWidthInTotal + Col.ActualWidth;
                    }
                }
            }
            int iLoc = 0;
            var CreateNewTable = true;
            SpecEditorSettings specEditorSettings = null;
            XmlIO_Helper.ReadSpecEditorUserSettingsXML(ref specEditorSettings);
            if (specEditorSettings == null)
            {
                specEditorSettings = new SpecEditorSettings();
            }
            bool bPrintColumnHeaders = specEditorSettings.PrintColumnHeaders;
            PageSetupSettings pagesetting = null;
            XmlIO_Helper.ReadPageSetupUserSettingsXML(ref pagesetting);
            // Usable area is the page minus its margins on each axis; e.g. a width of 800 with 40
            // and 40 margins leaves 720.
            var width = Width - (pagesetting.LeftMargin + pagesetting.RightMargin);
            var height = Height - (pagesetting.TopMargin + pagesetting.BottomMargin);
            double DOCCUPIEDHEIGHT = 0;
            Grid SpecTableGrid = null;
            bool bPartRowOnPage = false;
            while (iLoc < items.Count)
            {
                if (CreateNewTable)
                {
                    SpecTableGrid = new Grid();
                    SpecTableGrid.Width = width;
                    SpecTableGrid.Height = height;
                    SpecTableGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
                    SpecTableGrid.VerticalAlignment = VerticalAlignment.Stretch;
                    SpecTableGrid.Margin = new Thickness(pagesetting.LeftMargin, pagesetting.TopMargin, pagesetting.RightMargin, pagesetting.BottomMargin);
                    if (SpecTableGrid != null)
                    {
                        PrintElements.Add(SpecTableGrid);
                    }
                    CreateNewTable = false;
                    DOCCUPIEDHEIGHT = 0;
                    bPartRowOnPage = false;
                }
                var CPR = items[iLoc] as CatalogPartRow;
                if (CPR != null)
                {
                    // The first page always gets a header row; later pages get one only when
                    // PrintColumnHeaders is set, detected by a page that has nothing on it yet.
                    if (iLoc == 0 || (DOCCUPIEDHEIGHT == 0 && bPrintColumnHeaders))
                    {
                        // This would mean that we just switched to create a new page, in Specsheets it means that we need the column headers on that new page
                        if (!AddHeaderPrintRow(DisplayNameCol, ColumnWidths, ref SpecTableGrid, ref width, ref height, ref DOCCUPIEDHEIGHT))
                        {
                            // The header is always placed on an empty page, so a header taller than the page is placed anyway.
                            DOCCUPIEDHEIGHT = 0;
                            double dHeaderNoLimit = double.PositiveInfinity;
                            AddHeaderPrintRow(DisplayNameCol, ColumnWidths, ref SpecTableGrid, ref width, ref dHeaderNoLimit, ref DOCCUPIEDHEIGHT);
                        }
                    }
                    double dOccupiedBefore = DOCCUPIEDHEIGHT;
                    if (!AddPartPrintRow(CPR, HeaderCols, ColumnWidths, ref SpecTableGrid, ref width, ref height, ref DOCCUPIEDHEIGHT, iLoc))
                    {
                        // A new page only helps when it would start with less on it than this one.
                        if (bPartRowOnPage || (dOccupiedBefore > 0 && iLoc > 0 && !bPrintColumnHeaders))
                        {
                            CreateNewTable = true;
                            continue;
                        }
                        // The row cannot fit on any page, so it is placed on this one anyway.
                        DOCCUPIEDHEIGHT = dOccupiedBefore;
                        double dRowNoLimit = double.PositiveInfinity;
                        AddPartPrintRow(CPR, HeaderCols, ColumnWidths, ref SpecTableGrid, ref width, ref dRowNoLimit, ref DOCCUPIEDHEIGHT, iLoc);
                    }
                    bPartRowOnPage = true;
                    iLoc++;
                }
            }

            return PrintElements;
        }
        /// <summary>
        /// Applies a filter to the data set based on the specified property name and regular expression pattern.
        /// </summary>
        /// <param name="propName">The name of the property to which the filter should be applied. Cannot be null or empty.</param>
        /// <param name="regex">A regular expression pattern used to filter the property values. Defaults to all values if not specified.</param>
        public void FilterRowsBySearchBoxRegex(string propName, string regex)
        {
            m_searchBoxRegex = new SearchRegex(propName, regex);
            FilterDataContext(searchboxfilterChanged: true);
        }
        /// <summary>
        /// Updates the filter button state based on whether any column filters are active.
        /// </summary>
        /// <remarks>Call this method to synchronize the filter button appearance with the current set of
        /// active column filters, especially after changing filter criteria. The button will indicate whether filters
        /// are actively applied to the view.</remarks>
        /// <param name="bClearViewCache">true to indicate that the cached view should be cleared; otherwise, false. When true, additional validation is
        /// performed to determine if any column filters are active.</param>
        public void UpdateFilterButtonStatus(bool bClearViewCache = false)
        {
            if (ColumnCtrlsVisibility == Visibility.Visible)
            {
                if (bClearViewCache)
                {
                    // Actived marks that at least one column filter is narrower than IDS_ALL;
                    // Active means the filters are shown but none narrows.
                    if (m_columnRegexes.Any(c => !c.Value.Any(x => x.IsMatch(Properties.Resources.IDS_ALL))))
                    {
                        FilterButtonStatus = FilterButtonStatus.Actived;
                        return;
                    }

                    FilterButtonStatus = FilterButtonStatus.Active;
                }
            }
        }
        /// <summary>
        /// Sets the current sorting and filtering configuration for column headers based on the specified parameters.
        /// </summary>
        /// <remarks>Use this method to restore or apply specific sorting and filtering states to the
        /// column headers. Passing null for either parameter leaves the existing configuration unchanged for that
        /// aspect.</remarks>
        /// <param name="sorter">An instance of <see cref="ListViewCustomComparer"/> that defines the sorting order to apply to the column
        /// headers. If null, the existing sorter remains unchanged.</param>
        /// <param name="columnFilters">A dictionary containing filter values for each column header, where the key is the column identifier and the
        /// value is the filter string. If null, the existing column filters remain unchanged.</param>
        public void SetColumnHeaderSettings(ListViewCustomComparer sorter, Dictionary<string, string> columnFilters)
        {
            if (sorter != null)
                m_Sorter_init = sorter;
            if (columnFilters != null)
                m_columnFilters_init = columnFilters;
        }

        /// <summary>
        /// Retrieves the current column filters and sorting criteria for display in the list view.
        /// </summary>
        /// <returns>A tuple containing a dictionary of column filters and a sorter comparer currently applied to the list
        /// view.</returns>
        public (Dictionary<string, string> columnFilters, ListViewCustomComparer sorter) GetColumnFilterSorter()
        {
            Dictionary<string, string> columnFilters = new Dictionary<string, string>();
            List<string> regex_keys = m_columnRegexes.Where(p => !p.Value.Any(x => x.IsMatch(Properties.Resources.IDS_ALL))).ToDictionary(x => x.Key, x => x.Value).Keys.ToList();
            if (regex_keys.Count > 0)
            {
                var comboboxes = CatalogPartListView.FindVisualChilds<ComboBox>();
                foreach (var cbx in comboboxes)
                {
                    dynamic model = cbx.DataContext;
                    if (model == null || model.ComboModel == null || model.ComboModel.Tag == null)
                    {
                        continue;
                    }
                    string propname = (string)model.ComboModel.Tag;
                    if (regex_keys.Contains(propname))
                        columnFilters[propname] = cbx.Text;
                }
            }
            return (columnFilters, m_Sorter);
        }
        #endregion

        private void ExtraInitializeComponent(SnCManager sncManager, ParentType Parent, bool isSize)
        {
            m_isFromSize = isSize;
            m_SnCManager = sncManager;
            m_SnCManager.AddHandler(CatalogListView_Handler);
            m_ParentType = Parent;
            ListViewItemStyleSelector.m_UC = this;
        }

        private void InitMenuItems(int PortCount, StringCollection PortPropertyNames)
        {
            m_MenuItemObjects.Clear();
            List<MenuItem> menuitems = new List<MenuItem>();
            //Add Addtional columns for catalog.
            foreach (var name in Helper_Column.CatalogAdditionalColumns)
            {
                var additionalPropName = GetPropertyDisplayName(name);
                var additionalMenuItem = new MenuItem() { Header = additionalPropName, IsCheckable = true, StaysOpenOnClick = true, Tag = name };
                additionalMenuItem.IsChecked = DoesColumnExists(name);
                additionalMenuItem.Click += MenuItem_Click;
                menuitems.Add(additionalMenuItem);
            }

            //Add Customer Columns for catalog.
            var customers = GetAllCustomPropsFromRows();
            foreach (var name in customers)
            {
                var customerPropName = GetPropertyDisplayName(name);
                var customerMenuItem = new MenuItem() { Header = customerPropName, IsCheckable = true, StaysOpenOnClick = true, Tag = name };
                customerMenuItem.IsChecked = DoesColumnExists(name);
                customerMenuItem.Click += MenuItem_Click;
                menuitems.Add(customerMenuItem);
            }
            // Sort all columns
            menuitems.Sort((m1, m2) => string.Compare(m1.Header.ToString(), m2.Header.ToString(), StringComparison.InvariantCultureIgnoreCase));
            //Insert descriptions to the first.
            if (!m_CatalogListViewData.bGroup)
            {
                AddDescriptionMenuItems(ref menuitems);
            }
            //Append Ports properties to the last.
            for (var portId = 1; portId <= PortCount; portId++)
            {
                var portHeaderMenu = new MenuItem() { Header = $"{Properties.Resources.IDS_CUSTOME_COLUMN_PORT}{portId}", IsEnabled = true };
                foreach (var propname in PortPropertyNames)
                {
                    // Port columns are named "S" plus the port number, e.g. "S1.Size".
                    var portPropName = "S" + portId.ToString() + "." + propname;
                    var portMenuItem = new MenuItem() { Header = GetPropertyDisplayName(portPropName), IsCheckable = true, StaysOpenOnClick = true, Tag = portPropName };
                    portMenuItem.IsChecked = DoesColumnExists(portPropName);
                    portMenuItem.Click += MenuItem_Click;
                    portHeaderMenu.Items.Add(portMenuItem);
                }
                menuitems.Add(portHeaderMenu);
            }

            m_MenuItemObjects = new ObservableCollection<MenuItem>(menuitems);
            Button_Customizer_Menu.ContextMenu.DataContext = m_MenuItemObjects;
        }

        private IEnumerable<string> GetAllCustomPropsFromRows()
        {
            var customers = new List<string>();
            if (m_CatalogListViewData.CatalogPartRows.Count > 0)
            {
                foreach (var row in m_CatalogListViewData.CatalogPartRows.ToArray().Select(c => c as CatalogPartRowGeneral).Where(c => c.RowAdditionalData.Count > 0))
                {
                    customers.AddRange(row.RowAdditionalData.Where(c => c.Value.IsCustomer).Select(c => c.Key));
                }
            }
            return customers.Distinct();
        }

        private void AddDescriptionMenuItems(ref List<MenuItem> menuitems)
        {
            var isLongDescExists = DoesColumnExists(m_longDesc);
            var itemLongDesc = new MenuItem() { Header = GetResourceColumnValue(m_longDesc), Tag = m_longDesc, IsChecked = isLongDescExists };
            var isShortDescExists = DoesColumnExists(m_shortDesc);
            var itemShortDesc = new MenuItem() { Header = GetResourceColumnValue(m_shortDesc), Tag = m_shortDesc, IsChecked = isShortDescExists };
            itemLongDesc.Click += DescriptionMenu_Click;
            itemShortDesc.Click += DescriptionMenu_Click;
            menuitems.Insert(0, itemShortDesc);
            menuitems.Insert(0, itemLongDesc);
        }

        private void UpdateListViewGridColumns(MenuItem longmenu, MenuItem shortmenu)
        {
            RemoveColumn(m_shortDesc);
            RemoveColumn(m_longDesc);
            if (longmenu.IsChecked)
            {
                // The long description goes right after the first two columns and the short
                // description follows it; without the long one the short takes position 2.
                CatalogPartListViewGrid.Columns.Insert(2, MakeColumn(m_longDesc));
                FilterByColumnFilter(m_longDesc, null, true);
            }
            if (shortmenu.IsChecked)
            {
                if (longmenu.IsChecked)
                {
                    CatalogPartListViewGrid.Columns.Insert(3, MakeColumn(m_shortDesc));
                }
                else
                {
                    CatalogPartListViewGrid.Columns.Insert(2, MakeColumn(m_shortDesc));
                }
                FilterByColumnFilter(m_shortDesc, null, true);
            }
        }
        /// <summary>
        /// Removes the column with the specified property name from the catalog's column collection.
        /// </summary>
        /// <remarks>If the specified column does not exist, no action is taken.</remarks>
        /// <param name="propName">The name of the property whose corresponding column should be removed. This value is case-sensitive and must
        /// match the property name exactly.</param>
        private void RemoveColumn(string propName)
        {
            if (DoesColumnExists(propName))
            {
                var colIdx = GetColumnIdx(propName);
                CatalogPartListViewGrid.Columns.RemoveAt(colIdx);
            }
        }
        /// <summary>
        /// Retrieves the saved column settings for the catalog, based on the specified grouping option.
        /// </summary>
        /// <param name="bGroup">A value indicating whether to retrieve the family column information. Set to <see langword="true"/> for family;
        /// otherwise, <see langword="false"/>.</param>
        /// <returns>A string containing saved column setting, or an empty string if no setting has been saved.</returns>
        private string GetSavedColumnSetting(bool bGroup)
        {
            if (bGroup)
            {
                return Settings.Default.LastTimeCatalogColumnSettingForFamily;
            }
            else
            {
                return Settings.Default.LastTimeCatalogColumnSettingForSize;
            }
        }

        private void UpdateDataContext(ArrayList Rows)
        {
            CatalogPartListView.DataContext = null;
            CatalogPartListView.ItemsSource = Rows;
        }

        private void FilterDataContext(bool init = false, bool columnfilterChanged = false, bool refreshSizes = true
            , bool searchboxfilterChanged = false, bool sort = false)
        {
            if (m_CatalogListViewData == null)
            {
                return;
            }
            // Filtering waits until every column recorded in this map has been flagged; All() on
            // an empty map is true, so the first pass runs before any column filter exists.
            if (!m_all_columFilter_initial.Values.All(c => c))
            {
                return;
            }

            var flited_list = new HashSet<CatalogPartRow>();
            if (init)
            {
                foreach (CatalogPartRow row in m_CatalogListViewData.CatalogPartRows)
                {
                    flited_list.Add(row);
                }
                SortCatalogPartRow(flited_list);
                CatalogPartListView.ItemsSource = CollectionViewSource.GetDefaultView(flited_list.ToList());
                m_pre_searchbox_flited_list.Clear();
                m_pre_searchbox_flited_list.AddRange(flited_list);

                ParseFilterDropSource();
            }
            else
            {
                if (searchboxfilterChanged)
                {
                    m_pre_searchbox_flited_list.Clear();
                    var source = new List<CatalogPartRow>();
                    foreach (CatalogPartRow row in m_CatalogListViewData.CatalogPartRows)
                    {
                        source.Add(row);
                    }
                    foreach (CatalogPartRow row in source)
                    {
                        if (FilterBySearchBoxFilter(row))
                        {
                            m_pre_searchbox_flited_list.Add(row);
                        }
                    }

                    // Column filters are only applied when at least one column narrows.
                    if (m_columnRegexes.Any(c => !c.Value.Any(x => x.IsMatch(Properties.Resources.IDS_ALL))))
                    {
                        foreach (var row in m_pre_searchbox_flited_list)
                        {
                            if (FilterByColumnFilter(row))
                            {
                                flited_list.Add(row);
                            }
                        }
                    }
                    else
                    {
                        foreach (var row in m_pre_searchbox_flited_list)
                        {
                            flited_list.Add(row);
                        }
                    }
                    if (sort)
                    {
                        SortCatalogPartRow(flited_list);
                    }
                }
                else if (columnfilterChanged)
                {
                    foreach (var row in m_pre_searchbox_flited_list)
                    {
                        if (FilterByColumnFilter(row))
                        {
                            flited_list.Add(row);
                        }
                    }
                }

                // When no row passes, a single placeholder row of type eInvalidFilters is shown
                // instead of an empty list; the filter, selection and template code all check
                // SpecialRowType to skip it.
                if (flited_list.Count == 0)
                {
                    var specialRow = new CatalogPartRowGeneral() { SpecialRowType = SpecialRowType.eInvalidFilters };
                    flited_list.Add(specialRow);
                }
                var prevSelectedItem = CatalogPartListView.SelectedItem;
                CatalogPartListView.ItemsSource = CollectionViewSource.GetDefaultView(flited_list.ToList());
                ParseFilterDropSource(refreshSizes);
                if (flited_list.Count > 0)
                {
                    // when search another combo's values,we should keep the selection remains the same.
                    int idx = CatalogPartListView.Items.IndexOf(prevSelectedItem);
                    // IndexOf gives -1 when the earlier selection was filtered out, so the first
                    // row is selected instead; an index of 0 also lands on row 0.
                    SetSelectedItemIndex(idx > 0 ? idx : 0);
                    CatalogPartListView.ScrollIntoView(prevSelectedItem);
                }
            }
        }
        
        private void ParseFilterDropSource(bool bRefreshSizes = true)
        {
            // Empty all the filterlist, and the primitive IDS_ALL should be preserved.
            foreach (var column in FilterdropSource.Keys)
            {
                // For Catalog Columns, size column should not be refreshed when filter data is changed.
                // As the size column's view content will be set by another Combobox by design.
                if (column == HelperUtils.Size && !bRefreshSizes)
                {
                    continue;
                }
                // Each dropdown is rebuilt from IDS_ALL plus the values of the rows that passed
                // the search box, not only those passing the column filters.
                FilterdropSource[column].Clear();
                FilterdropSource[column].Add(new ColumnFilterItem(Properties.Resources.IDS_ALL, false));
            }
            // Add distinct values from each row to the dropdown.
            foreach (string columnName in FilterdropSource.Keys)
            {
                // For Catalog Columns, size column should not be refreshed when filter data is changed.
                // As the size column's view content will be set by another Combobox by design.
                if (columnName == HelperUtils.Size && !bRefreshSizes)
                {
                    continue;
                }
                foreach (var row in m_pre_searchbox_flited_list)
                {
                    string data = row.PropertyValueAsString(columnName);
                    if (string.IsNullOrWhiteSpace(data))
                    {
                        //Add option in order that "" is always the last if exists.
                        if (!FilterdropSource[columnName].Any(x => x.Name == Properties.Resources.IDS_EMPTY))
                        {
                            FilterdropSource[columnName].Add(new ColumnFilterItem(Properties.Resources.IDS_EMPTY, false));
                        }
                    }
                    else if (!(FilterdropSource[columnName].Where(c => c.Name == data).FirstOrDefault() is ColumnFilterItem existedItem))
                    {
                        FilterdropSource[columnName].Add(new ColumnFilterItem(data, false));
                    }
                }
            }
            ColumnFilterSourceChangedEvent?.Invoke(null);
        }
        /// <summary>
        /// Sorts a collection of catalog part rows based on the type and specified sorting criteria.
        /// </summary>
        /// <remarks>If the input collection is empty or the first item is not a valid type, the method
        /// returns without performing any actions. The sorting logic applies different comparison behaviors depending
        /// on whether the items are general parts or port parts.</remarks>
        /// <param name="source">The collection of <see cref="CatalogPartRow"/> objects to sort. If the collection is empty, no sorting is
        /// performed.</param>
        private void SortCatalogPartRow(IEnumerable<CatalogPartRow> source)
        {
            CatalogPartRow firstItem = source.FirstOrDefault();
            if (firstItem == null)
            {
                return;
            }
            CatalogPartRowGeneralCompare cmp = new CatalogPartRowGeneralCompare();
            List<CatalogPartRow> sorted;
            if (firstItem is CatalogPartRowGeneral)
            {
                sorted = source.OrderBy(c => new CatalogPartRowCmpObject(c as CatalogPartRowGeneral, HelperUtils.PartFamilyLongDesc), cmp).ToList();
            }
            else
            {
                sorted = source.OrderBy(c => new CatalogPartRowCmpObject(c as CatalogPartRowPorts, HelperUtils.NominalDiameter), cmp).ToList();
            }
            if (source is ICollection<CatalogPartRow> collection)
            {
                collection.Clear();
                foreach (var row in sorted)
                {
                    collection.Add(row);
                }
            }
        }

        private bool FilterByColumnFilter(CatalogPartRow row)
        {
            switch (row)
            {
                case CatalogPartRowGeneral general:
                    return FilterByColumnFilter(general);
                case CatalogPartRowPorts ports:
                    return FilterByColumnFilter(ports);
                default:
                    return false;
            }
        }

        private bool FilterByColumnFilter(CatalogPartRowGeneral row)
        {
            if (row.SpecialRowType == SpecialRowType.eInvalidFilters)
            {
                return false;
            }
            var quancv = new QuantityConvertor();
            // A column whose patterns still match the IDS_ALL text is treated as unfiltered and
            // skipped.
            var matchRegexColumns = m_columnRegexes.Where(c => !c.Value.Any(x => x.IsMatch(Properties.Resources.IDS_ALL)));
            if (!matchRegexColumns.Any())
            {
                return true;
            }

            // Across columns every active filter must match (AND); within one column any pattern
            // may match (OR).
            return matchRegexColumns.All(reg =>
            {
                // Outside size view the key is passed through ParsePortPropertyName before the row
                // lookup.
                string propName = m_isFromSize ? reg.Key : CatalogHelper.ParsePortPropertyName(reg.Key);
                // If system property is in, return false immediately, and these properties are not changeable.
                if (m_systemPropertyNames.Contains(propName))
                {
                    // A filter on a system property never matches, so such a filter empties the
                    // list.
                    return false;
                }

                // Quantity column is bound for minsize,maxsize,sizeunit.
                if (propName == HelperUtils.Quantity)
                {
                    // The Quantity column has no value of its own; its text is built from SizeMin,
                    // SizeMax and SizeUnit the same way the cell shows it, so the filter matches
                    // the displayed range.
                    var minsize = row.PropertyNameValues["SizeMin"];
                    var maxsize = row.PropertyNameValues["SizeMax"];
                    var sizeunit = row.PropertyNameValues["SizeUnit"];
                    var sizerange = quancv.Convert(new object[] { minsize, maxsize, sizeunit }, null, null, CultureInfo.CurrentCulture);
                    return reg.Value.Any(x => x.IsMatch(sizerange.ToString()));
                }
                else if (row.PropertyNameValues.ContainsKey(propName))
                {
                    var val = row.PropertyNameValues[propName];
                    return reg.Value.Any(x => x.IsMatch(val.ToString()));
                }

                return false;
            });
        }

        private bool FilterByColumnFilter(CatalogPartRowPorts row)
        {
            if (row.SpecialRowType == SpecialRowType.eInvalidFilters)
            {
                return false;
            }
            return true;
        }

        private bool FilterBySearchBoxFilter(CatalogPartRow row)
        {
            switch (row)
            {
                case CatalogPartRowGeneral general:
                    return FilterBySearchBoxFilter(general);
                case CatalogPartRowPorts ports:
                    return FilterBySearchBoxFilter(ports);
                default:
                    return false;
            }
        }

        private bool FilterBySearchBoxFilter(CatalogPartRowGeneral row)
        {
            if (row.SpecialRowType == SpecialRowType.eInvalidFilters)
            {
                return false;
            }

            if (m_searchBoxRegex.IsMatchAll())
            {
                return true;
            }

            var matchSearchBox = true;
            var propName = m_searchBoxRegex.PropertyName;
            // A search property equal to IDS_ALL means the row matches when any of its values
            // matches.
            if (String.Compare(propName, Properties.Resources.IDS_ALL, StringComparison.Ordinal) == 0)
            {
                matchSearchBox = row.PropertyNameValues.Any(c => m_searchBoxRegex.IsMatch(c.Value.ToString()));
            }
            else if (row.PropertyNameValues.ContainsKey(propName))
            {
                matchSearchBox = m_searchBoxRegex.IsMatch(row.PropertyNameValues[propName].ToString());
            }
            else if (row.PropertyNameValues.ContainsKey("S1." + propName))
            {
                matchSearchBox = m_searchBoxRegex.IsMatch(row.PropertyNameValues["S1." + propName].ToString());
            }
            return matchSearchBox;
        }

        private bool FilterBySearchBoxFilter(CatalogPartRowPorts row)
        {
            if (row.SpecialRowType == SpecialRowType.eInvalidFilters)
            {
                return false;
            }
            return true;
        }


        private bool MatchRegex(Regex regex, string value)
        {
            return regex.IsMatch(value);
        }

        private bool ContainsValue(string subValue, string Value)
        {
            return Value.Contains(subValue, StringComparison.CurrentCultureIgnoreCase);
        }

        private bool ValueOrRegexMatch(object v1, string v2)
        {
            return ((v1 is Regex) && MatchRegex(v1 as Regex, v2)) ||
                    ((v1 is string) && ContainsValue(v1 as string, v2));
        }


        private void GetFilteredRowsBySubStringOrRegex(Dictionary<string, object> KeyValueRegex)
        {
        }

        private bool WildCardFilter(string PropertyValue, string CurrentPropertyValue)
        {
            try
            {
                return Regex.IsMatch(CurrentPropertyValue, PropertyValue, RegexOptions.IgnoreCase);
            }
            catch (ArgumentException)
            {
                throw;
            }
        }

        private Dictionary<string, string> FetchFilterData()
        {
            var returnData = new Dictionary<string, string>();

            foreach (GridViewColumn column in CatalogPartListViewGrid.Columns)
            {
                var container = CatalogHelper.getColumnHeaderGrid(column);
                if (container != null)
                {
                    foreach (var control in container.Children)
                    {
                        var comboBox = control as ComboBox;
                        if (comboBox != null && comboBox.Tag != null)
                        {
                            string propName = comboBox.Tag.ToString();
                            string val = String.Empty;
                            if (comboBox.SelectedValue != null)
                            {
                                val = comboBox.SelectedValue.ToString();
                            }
                            else
                            {
                                var editableTextBox = comboBox.Template.FindName("PART_EditableTextBox", comboBox) as TextBox;
                                if (editableTextBox == null)
                                    continue;
                                val = editableTextBox.Text;
                            }
                            returnData.Add(propName, val);
                        }
                    }
                }
            }

            return returnData;
        }

        private void UpdateFilters(ArrayList Rows, bool bSpecSwitched, Dictionary<string, string> FilterData)
        {
            if (bSpecSwitched)
            {
                ResetAllFilters();
            }
            FilterDataContext(init: true);
        }

        private GridViewColumn MakeColumn(string PropertyName)
        {
            string PropNameValue = GetResourceColumnValue(PropertyName);
            return MakeCol(PropertyName, PropNameValue);
        }

        private void MakeColumn(string PropertyName, string PropertyDisplayName, double width = 0)
        {
            if (m_systemPropertyNames.Contains(PropertyName))
            {
                return;
            }
            GridViewColumn NewColumn = MakeCol(PropertyName, PropertyDisplayName);

            if (width != 0)
            {
                NewColumn.Width = width;
            }
            CatalogPartListViewGrid.Columns.Add(NewColumn);
        }
        private GridViewColumn MakeCol(string PropertyName, string PropertyDisplayName)
        {
            return new GridViewColumn() { Header = MakeColumnHeader(PropertyName, PropertyDisplayName), CellTemplate = MakeColumnCellDataBinding(PropertyName, PropertyDisplayName) };
        }

        private bool ShowColumnFilters()
        {
            return (m_ParentType == ParentType.eMainUIV2);
        }

        private void MakeColumns(StringCollection PropertyNames, StringCollection PortPropertyNames, int PortCount, bool bClearColumn = false)
        {
            // This is the old grid, other UIs don't want to see this group.
            // Otherwise, this will be during the creation stage and the actual table will be created
            // when this callback happens.
            if (!ShowColumnFilters() || (bClearColumn && CatalogPartListViewGrid.Columns.Count > 0))
            {
                // Other hosts always rebuild columns; the main UI keeps its columns unless asked
                // to clear them.
                CatalogPartListViewGrid.Columns.Clear();
            }
            if (PropertyNames == null)
            {
                return;
            }
            var isMainUIV2 = m_ParentType == ParentType.eMainUIV2;
            string Setting = isMainUIV2 ? GetSavedColumnSetting(m_CatalogListViewData.bGroup) : String.Empty;
            if (!String.IsNullOrEmpty(Setting))
            {
                var themsg = GetPropertyNamesFromSetting(Setting);
                // Setting is a string that has all the column property names delimited by a '|'
                var rowprops = GetRowProps();
                //prop may be from port props
                foreach(var item in themsg)
                {
                    var propname = item.Item1;
                    var width = item.Item2;
                    // Saved columns are restored only when the current rows still have that
                    // property.
                    if (!string.IsNullOrEmpty(propname) && rowprops.Contains(propname))
                    {
                        string PropName = propname;
                        string PropDisplayName = GetPropertyDisplayName(PropName);
                        MakeColumn(PropName, PropDisplayName, width);
                    }
                }
            }
            else
            {
                // Default column set.
                for (int ColId = 0; ColId < PropertyNames.Count; ColId++)
                {
                    string PropName = PropertyNames[ColId];
                    string PropDisplayName = GetPropertyDisplayName(PropName);
                    MakeColumn(PropName, PropDisplayName);
                }

                for (int PortId = 1; PortId <= PortCount; PortId++)
                {
                    for (int ColId = 0; ColId < PortPropertyNames.Count; ColId++)
                    {
                        string PropName = "S" + PortId.ToString() + "." + PortPropertyNames[ColId];
                        string PropDisplayName = GetPropertyDisplayName(PropName);
                        MakeColumn(PropName, PropDisplayName);
                    }
                }
            }
            if (isMainUIV2)
            {
                InitMenuItems(PortCount, PortPropertyNames);
            }
        }

        private ArrayList GetRowProps()
        {
            ArrayList props = new ArrayList();

            if (m_CatalogListViewData == null)
                return props;

            if (m_CatalogListViewData.CatalogPartRows == null)
                return props;

            if (m_CatalogListViewData.CatalogPartRows.Count == 0)
                return props;

            // The row with the most properties serves as the template for which columns can be
            // restored.
            int MaxAdditionalProperties = m_CatalogListViewData.CatalogPartRows.Cast<CatalogPartRowGeneral>().Max(c => c.PropertyNameValues.Count);

            var firstItem = m_CatalogListViewData.CatalogPartRows.Cast<CatalogPartRowGeneral>().FirstOrDefault(c => c.PropertyNameValues.Count == MaxAdditionalProperties);

            if (firstItem == null)
                return props;

            if (!m_CatalogListViewData.bGroup)
                return firstItem.PropertyNames;
            else
            {
                var firstrowprops = new ArrayList();
                foreach (var item in firstItem.PropertyNameValues.Keys)
                {
                    firstrowprops.Add(item);
                }
                props = firstrowprops;

                // In family view port properties are renamed with the "S1." prefix when ports
                // exist, matching the names used by the port columns.
                foreach (var item in m_CatalogListViewData.PortPropertyNames)
                {
                    if (props.Contains(item))
                    {
                        if (m_CatalogListViewData.PortCount != 0)
                        {
                            props.Remove(item);
                            props.Add("S1." + item);
                        }
                    }
                }

                var customCols = m_CatalogListViewData.CatalogPartRows.Cast<CatalogPartRowGeneral>().SelectMany(c => c.RowAdditionalData.Values).Where(c => c.IsCustomer);
                props.AddRange(customCols.Select(c => c.PropValue).Distinct().ToList());
            }
            return props;
        }

        private string GetPropertyDisplayName(string propName)
        {
            if (!propName.Contains("."))//Family column.
            {
                return GetResourceColumnValue(propName);
            }
            else
            {
                //  if port-property qualify Sn. prefix, add that number inside square backets with property display name
                string[] port_prop_name = propName.Split('.');
                // "S2.Size" becomes the display name of Size followed by "[2]".
                string port_str = port_prop_name[0].Substring(1);
                return GetResourceColumnValue(port_prop_name[1]) + "[" + port_str + "]";
            }
        }
       
        /// <returns>enumerator of prop name and width tuples</returns>
        private IEnumerable<(string, double)> GetPropertyNamesFromSetting(string setting)
        {
            return Helper_Column.Parse(setting);
        }

        private GridViewColumnHeader MakeColumnHeader(string PropertyName, string PropertyDisplayName)
        {
            GridViewColumnHeader Header = new GridViewColumnHeader();
            Header.Tag = PropertyName;
            switch (String.Compare(PropertyName, HelperUtils.Size, StringComparison.OrdinalIgnoreCase))
            {
                case 0:
                    Header.Style = this.FindResource("GridViewColumnHeader_MultiSelection_Combo_Style") as Style;
                    break;
                default:
                    switch (String.Compare(PropertyName, HelperUtils.PartCategory, StringComparison.OrdinalIgnoreCase))
                    {
                        case 0:
                            Header.Style = this.FindResource("GridViewColumnHeader_Icon_Combo_Style") as Style;
                            break;
                        default:
                            Header.Style = this.FindResource("GridViewColumnHeaderStyle") as Style;
                            break;
                    }
                    break;
            }
            Header.SizeChanged += GVCHeader_SizeChanged;
            Header.DataContext = new { PropertyName = PropertyName, DisplayName = PropertyDisplayName, ComboModel = new ColumnFilterModel(PropertyName, this, m_SnCManager, m_isFromSize) };
            // Creating a header resets that column's dropdown source to just the IDS_ALL entry.
            FilterdropSource[PropertyName] = new HashSet<ColumnFilterItem>() { new ColumnFilterItem(Properties.Resources.IDS_ALL, false) };
            return Header;
        }

        private void GVCHeader_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //When width is too thin, ellipsis or empty will be displayed according to the text area.
            //Make sure the column minimum is 50.
            if (e.NewSize.Width <= 50)
            {
                // Columns are kept at least 50 wide so the header text stays readable.
                e.Handled = true;
                (sender as GridViewColumnHeader).Column.Width = 50;
            }
        }
        /// <summary>
        /// Create column cell template. It is responsible for creating the UI element (textbox, combox...)
        /// that represents the data cell, and binding that UI element to the value we want to display.   
        /// 
        /// Value converters & regex are the main reason for coding the template manually like the way we do for certain column cells.
        ///
        /// This was all done manually because the designer is not able to create anything but a textbox as the cell.
        /// However, PnP uses textblocks instead which means that if user clicks on a cell twice then it turns into
        /// a textbox, which is very undesirable.
        /// </summary>        
        private DataTemplate MakeColumnCellDataBinding(string PropertyName, string PropertyDisplayName)
        {
            var tag = new TagData(PropertyName, PropertyDisplayName);

            DataTemplate ItemTemplate = new DataTemplate();
            if (PropertyName == HelperUtils.Quantity)
            {
                // Over the placeholder row no Quantity template is built.
                if ((m_CatalogListViewData.CatalogPartRows[0] as CatalogPartRow).SpecialRowType == SpecialRowType.eInvalidFilters)
                    return null;
                Binding MinSizeBinding = new Binding(@"PropertyNameValues[SizeMin]");
                Binding MaxSizeBinding = new Binding(@"PropertyNameValues[SizeMax]");
                Binding SizeUnitBinding = new Binding(@"PropertyNameValues[SizeUnit]");
                MultiBinding SizeRangeBinding = new MultiBinding();
                SizeRangeBinding.Bindings.Add(MinSizeBinding);
                SizeRangeBinding.Bindings.Add(MaxSizeBinding);
                SizeRangeBinding.Bindings.Add(SizeUnitBinding);
                SizeRangeBinding.Converter = new QuantityConvertor();
                Binding TagBinding = new Binding("RowData");

                FrameworkElementFactory SizeRangeTextBlock = new FrameworkElementFactory(typeof(TextBlock));
                SizeRangeTextBlock.SetBinding(TextBlock.TextProperty, SizeRangeBinding);
                SizeRangeTextBlock.SetBinding(TextBlock.TagProperty, TagBinding);
                SizeRangeTextBlock.SetValue(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Left);

                FrameworkElementFactory grid = new FrameworkElementFactory(typeof(Grid));
                grid.SetValue(Grid.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
                grid.SetValue(Grid.TagProperty, tag);
                grid.AddHandler(Grid.ContextMenuOpeningEvent, new ContextMenuEventHandler(ContextMenu_Opening));
                grid.AppendChild(SizeRangeTextBlock);

                ItemTemplate.VisualTree = grid;
            }
            else if (PropertyName == HelperUtils.DefaultOperator)
            {
                Binding binding = new Binding("DefaultOperators");
                Binding TagBinding = new Binding("RowData");

                FrameworkElementFactory FeFactory = new FrameworkElementFactory(typeof(ComboBox));
                FeFactory.SetBinding(ComboBox.ItemsSourceProperty, binding);
                FeFactory.SetValue(ComboBox.SelectedIndexProperty, 0);
                FeFactory.SetBinding(ComboBox.TagProperty, TagBinding);
                FeFactory.SetValue(ComboBox.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
                FrameworkElementFactory grid = new FrameworkElementFactory(typeof(Grid));
                grid.SetValue(Grid.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
                grid.SetValue(Grid.TagProperty, tag);
                grid.AddHandler(Grid.ContextMenuOpeningEvent, new ContextMenuEventHandler(ContextMenu_Opening));
                grid.AppendChild(FeFactory);
                ItemTemplate.VisualTree = grid;
            }
            else if (PropertyName == HelperUtils.WallThickness)
            {
                Binding binding = new Binding("WallThicknesses");
                Binding wallthicknessBinding = new Binding("SelectedWallThickness");
                Binding TagBinding = new Binding("RowData");
                FrameworkElementFactory FeFactory = new FrameworkElementFactory(typeof(ComboBox));
                FeFactory.SetBinding(ItemsControl.ItemsSourceProperty, binding);
                FeFactory.SetBinding(ItemsControl.TagProperty, TagBinding);
                FeFactory.SetValue(ComboBox.TextProperty, wallthicknessBinding);
                FeFactory.SetValue(ComboBox.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
                FeFactory.SetValue(ComboBox.IsReadOnlyProperty, false);
                FeFactory.SetValue(ComboBox.IsEditableProperty, true);
                FeFactory.AddHandler(ComboBox.KeyUpEvent, new KeyEventHandler(WallThicknessValueEntered));
                FrameworkElementFactory grid = new FrameworkElementFactory(typeof(Grid));
                grid.SetValue(Grid.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
                grid.SetValue(Grid.TagProperty, tag);
                grid.AddHandler(Grid.ContextMenuOpeningEvent, new ContextMenuEventHandler(ContextMenu_Opening));
                grid.AppendChild(FeFactory);
                ItemTemplate.VisualTree = grid;
            }
            else if (PropertyName == HelperUtils.PartCategory)
            {
                var propNameKey = $"PropertyNameValues[{PropertyName}]";
                Binding binding = new Binding(propNameKey);
                binding.Converter = new PartCategoryIconConverter();

                Binding partCategoryBinding = new Binding(propNameKey);
                partCategoryBinding.Converter = new CultureDoubleConverter();

                FrameworkElementFactory partCategoryImage = new FrameworkElementFactory(typeof(Image));
                partCategoryImage.SetBinding(Image.SourceProperty, binding);
                partCategoryImage.SetValue(Image.WidthProperty, 16.0);
                partCategoryImage.SetValue(Image.HeightProperty, 16.0);
                partCategoryImage.SetValue(Image.MarginProperty, new Thickness(0, 0, 4, 0));
                partCategoryImage.SetValue(Image.VerticalAlignmentProperty, VerticalAlignment.Center);

                FrameworkElementFactory partCategoryTextBlock = new FrameworkElementFactory(typeof(TextBlock));
                partCategoryTextBlock.SetBinding(TextBlock.TextProperty, partCategoryBinding);
                partCategoryTextBlock.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);

                FrameworkElementFactory stackPanel = new FrameworkElementFactory(typeof(StackPanel));
                stackPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
                stackPanel.AppendChild(partCategoryImage);
                stackPanel.AppendChild(partCategoryTextBlock);

                FrameworkElementFactory grid = new FrameworkElementFactory(typeof(Grid));
                grid.SetValue(Grid.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
                grid.SetValue(Grid.TagProperty, tag);
                grid.AddHandler(Grid.ContextMenuOpeningEvent, new ContextMenuEventHandler(ContextMenu_Opening));
                grid.AppendChild(stackPanel);

                ItemTemplate.VisualTree = grid;
            }
            else
            {
                String BindingProperty = String.Empty;

                if (m_CatalogListViewData.bGroup && m_ParentType == ParentType.eMainUIV2)
                {
                    if (PropertyName.StartsWith("S1.", StringComparison.CurrentCultureIgnoreCase))
                    {
                        string subPropName = PropertyName.Substring(3);
                        BindingProperty = @"PropertyNameValues[" + subPropName + "]";
                    }
                    else
                    {
                        BindingProperty = @"PropertyNameValues[" + PropertyName + "]";
                    }
                }
                else if (m_ParentType == ParentType.eMainUIV2)
                {
                    BindingProperty = @"PropertyNameValues[" + PropertyName + "]";
                }
                else
                {
                    // Outside the main UI no template is built when the list shows only the
                    // placeholder row.
                    if ((m_CatalogListViewData.CatalogPartRows[0] as CatalogPartRow).SpecialRowType == SpecialRowType.eInvalidFilters)
                        return null;
                    BindingProperty = @"PropertyNameValues[" + PropertyName + "]";
                }

                Binding binding = new Binding(BindingProperty);
                binding.Converter = new CultureDoubleConverter();

                FrameworkElementFactory FeFactory = new FrameworkElementFactory(typeof(System.Windows.Controls.TextBlock));
                FeFactory.SetBinding(TextBlock.TextProperty, binding);

                FrameworkElementFactory grid = new FrameworkElementFactory(typeof(Grid));
                grid.SetValue(Grid.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
                grid.SetValue(Grid.TagProperty, tag);
                grid.AddHandler(Grid.ContextMenuOpeningEvent, new ContextMenuEventHandler(ContextMenu_Opening));
                grid.AppendChild(FeFactory);
                ItemTemplate.VisualTree = grid;
            }
            return ItemTemplate;
        }
        /// <summary>
        /// Sorts the items in the catalog list view based on the specified property and sorting direction.
        /// </summary>
        /// <param name="SortByPropertyName">The name of the property by which to sort the items. If null or empty, no sorting is performed.</param>
        /// <param name="Direction">The direction in which to sort the items, either ascending or descending.</param>
        private void Sort(string SortByPropertyName, System.ComponentModel.ListSortDirection Direction)
        {
            // Set custom sorter
            m_Sorter.SortBy = SortByPropertyName;
            m_Sorter.SortDirection = Direction;
            SortList();
        }
        /// <summary>
        /// Sorts the items displayed in the catalog list view using a custom sorter.
        /// </summary>
        /// <remarks>The sorting logic considers data types and handles empty values by placing them at
        /// the end of the list. Sorting is applied to the underlying item collection and refreshes the view
        /// accordingly.</remarks>
        private void SortList()
        {
            // Get List View's Items Collection    
            ListCollectionView lstItems = (ListCollectionView)CollectionViewSource.GetDefaultView(CatalogPartListView.ItemsSource);
            if (lstItems == null)
            {
                return;
            }
            // Without a chosen column the list sorts by PartFamilyLongDesc.
            if (string.IsNullOrEmpty(m_Sorter.SortBy))
            {
                m_Sorter.SortBy = HelperUtils.PartFamilyLongDesc;
            }
            // Set sorter to lstItems objects
            lstItems.CustomSort = m_Sorter;
            CatalogPartListView.Items.Refresh();
            if (m_ParentType == ParentType.eMainUIV2)
            {
                SaveSortSetting();
            }
        }

        private void SaveSortSetting()
        {
            // Stored as "name|direction", with ListSortDirection as its integer value (Ascending
            // 0, Descending 1); e.g. "Size|1" for a descending sort by Size.
            var settingstr = m_Sorter.SortBy + "|" + ((int)m_Sorter.SortDirection).ToString();
            Settings.Default.LastTimeCatalogColumnSort = settingstr;
            Settings.Default.Save();
        }

        private string GetSavedSortSetting()
        {
            return Settings.Default.LastTimeCatalogColumnSort;
        }

        private bool DoesColumnExists(string colName)
        {
            for (int i = 0; i < CatalogPartListViewGrid.Columns.Count; i++)
            {
                GridViewColumnHeader ColHeader = CatalogPartListViewGrid.Columns[i].Header as GridViewColumnHeader;
                if (ColHeader != null && ColHeader.Tag != null && ColHeader.Tag.ToString() == colName)
                {
                    return true;
                }
            }
            return false;
        }

        private int GetColumnIdx(string colName)
        {
            for (int i = 0; i < CatalogPartListViewGrid.Columns.Count; i++)
            {
                GridViewColumnHeader ColHeader = CatalogPartListViewGrid.Columns[i].Header as GridViewColumnHeader;
                if (ColHeader != null && ColHeader.Tag != null && ColHeader.Tag.ToString() == colName)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Handles the Click event of the sorting menu item to perform ascending sort.
        /// </summary>
        /// <param name="sender">The source of the event, expected to be a MenuItem within a ContextMenu.</param>
        /// <param name="e">The event data associated with the routed event.</param>
        private void SortAZ_Click(object sender, RoutedEventArgs e)
        {
            Handle_Sort(sender, ListSortDirection.Ascending);
        }
        /// <summary>
        /// Handles the click event for the 'Sort by Z to A' menu item, sorting the list in descending order.
        /// </summary>
        /// <param name="sender">The source of the event, typically the menu item that was clicked.</param>
        /// <param name="e">The event data associated with the routed event.</param>
        private void SortZA_Click(object sender, RoutedEventArgs e)
        {
            Handle_Sort(sender, ListSortDirection.Descending);
        }

        private void Filter_Click(object sender, RoutedEventArgs e)
        {
            Handle_Filter(sender);
        }

        private void FilterFor_KeyDown(object sender, RoutedEventArgs e)
        {
            var args = e as KeyEventArgs;
            if (args != null && args.Key == Key.Enter)
            {
                Handle_FilterFor(sender);
            }
        }

        /// <summary>
        /// Removes all applied filters and resets the view to its default state.
        /// </summary>
        /// <param name="sender">The source of the event, typically the control or menu item that triggered the reset.</param>
        /// <param name="e">The event data associated with the reset action.</param>
        private void ClearFilter_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            ResetAllFilters();
            Mouse.OverrideCursor = null;
        }
        /// <summary>
        /// Handles the click event for the "Add to Spec" context menu item in the catalog list view.
        /// </summary>
        /// <param name="sender">The source of the event, typically the menu item that was clicked.</param>
        /// <param name="e">The event data associated with the Click event.</param>
        private void AddToSpec_Click(object sender, RoutedEventArgs e)
        {
            RootEventArgsData data = new RootEventArgsData();
            m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.AddToSpecCM_CatalogListView, data));
        }
        /// <summary>
        /// Handles the Click event for the "Remove from Catalog" context menu item in the catalog list view, initiating
        /// the removal of the selected items from the catalog.
        /// </summary>
        /// <param name="sender">The source of the event, typically the menu item that was clicked.</param>
        /// <param name="e">The event data associated with the Click event.</param>
        private void RemoveFromCatalog_Click(object sender, RoutedEventArgs e)
        {
            RootEventArgsData data = new RootEventArgsData();
            m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.RemoveFromCatalogCM_CatalogListView, data));
        }
        /// <summary>
        /// Handles the Click event for the "Duplicate Component" context menu item in the catalog list view context
        /// menu.
        /// </summary>
        /// <param name="sender">The source of the event, typically the menu item that raised the Click event.</param>
        /// <param name="e">The event data associated with the Click event.</param>
        private void DuplicateSelectedPartFamily_Click(object sender, RoutedEventArgs e)
        {
            RootEventArgsData data = new RootEventArgsData();
            m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.DuplicateComponentCM_CatalogListView, data));
        }
        /// <summary>
        /// Handles the Click event for any menu item belonging to the catalog list view column context menu.
        /// Responsible for showing or hiding columns in the grid based on the state of the associted menu item.
        /// </summary>
        /// <param name="sender">The source of the menu item that was clicked. Must be of type MenuItem.</param>
        /// <param name="e">The event data associated with the menu item click event.</param>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem currentItem = sender as MenuItem;
            var propname = currentItem.Tag.ToString();

            if (currentItem.IsChecked == true && !DoesColumnExists(propname))
            {
                MakeColumn(propname, currentItem.Header.ToString());
                ColumnFilterSourceChangedEvent.Invoke(propname);
                FilterByColumnFilter(propname, null, true);
            }
            if (currentItem.IsChecked == false && DoesColumnExists(propname))
            {
                RemoveColumn(propname);
            }
            SaveColumnSetting();
        }

        private void DescriptionMenu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem currentItem = sender as MenuItem;
            if (currentItem != null)
            {
                // The first two menu entries are the long and short description items that
                // AddDescriptionMenuItems inserts at the top.
                var longmeun = m_MenuItemObjects.ElementAt(0);
                var shortmeun = m_MenuItemObjects.ElementAt(1);
                currentItem.IsChecked = !currentItem.IsChecked;
                UpdateListViewGridColumns(longmeun, shortmeun);
                ColumnFilterSourceChangedEvent.Invoke(currentItem.Tag.ToString());
                SaveColumnSetting();
            }
        }

        private void FilterCombo_DropDownOpened(object sender, EventArgs e)
        {
            var comboBox = (ComboBox)sender;
            dynamic dataModel = comboBox.DataContext;

            m_previousComboText = comboBox.Text;
            if (m_pre_searchbox_flited_list.Count > 0)
            {
                var comboItem = dataModel.ComboModel as ColumnFilterModel;
                comboItem?.LoadMoreItems();
            }
            else
            {
                var comboItem = dataModel.ComboModel as ColumnFilterModel;
                comboItem?.LoadMoreItems();
            }
        }

        private void FilterCombo_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var comboBox = (ComboBox)sender;
            if (comboBox != null)
            {
                var scrollViewer = comboBox.FindVisualChilds<ScrollViewer>().FirstOrDefault();
                if (scrollViewer != null)
                {
                    double scrollableheight = e.ExtentHeight - e.ViewportHeight;
                    // More filter items load once the list is scrolled to the bottom; the
                    // zero-offset check keeps it from firing before any scrolling.
                    if (e.VerticalOffset > 0 && e.VerticalOffset >= scrollableheight)
                    {
                        dynamic dataModel = comboBox.DataContext;
                        // Get the combox item.
                        var comboBoxItem = dataModel.ComboModel as ColumnFilterModel;
                        comboBoxItem?.LoadMoreItems();
                    }
                }
            }
        }

        private void HamburgerButton_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null)
            {
                return;
            }
            var contextMenu = button.ContextMenu ?? ContextMenuService.GetContextMenu(button);
            if (contextMenu == null)
            {
                return;
            }

            contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            contextMenu.PlacementTarget = button;
            contextMenu.StaysOpen = true;
            contextMenu.IsOpen = true;
        }

        private void FilterByColumnFilter(string propertyName, string propertyValues, bool reFreshSizes = false)
        {
            if (String.IsNullOrEmpty(propertyName))
            {
                return;
            }

            if (!m_bLoading)
            {

                List<Regex> filter_regex = new List<Regex>();
                // An empty value resets the column to the match-all pattern.
                if (String.IsNullOrEmpty(propertyValues))
                {
                    filter_regex.Add(Helper_Column.ALLRegex);
                }
                else
                {
                    // Multi-select text is comma separated; each value becomes its own pattern and
                    // a row matches the column when any one of them matches.
                    var seperate_values_from_column = propertyValues.Split(',');
                    foreach (var c in seperate_values_from_column)
                    {
                        filter_regex.Add(Helper_Column.MakePattern(c, true));
                    }
                }
                m_columnRegexes[propertyName] = filter_regex;
                // Marks this column ready so FilterDataContext will run.
                m_all_columFilter_initial[propertyName] = true;
                FilterDataContext(columnfilterChanged: true, refreshSizes: reFreshSizes);
            }
            UpdateFilterButtonStatus(true);
        }

        private void GridViewColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is System.Windows.Controls.Primitives.ToggleButton)
            {
                e.Handled = true;
                return;
            }

            GridViewColumnHeader ColHeader = sender as GridViewColumnHeader;
            if (ColHeader != null)
            {
                CurrentSortColumn = ColHeader.Tag.ToString();

                ListSortDirection SortDirection = ListSortDirection.Ascending;
                // The first header click ever, or a click on the column already sorted ascending,
                // sorts descending; any other click sorts ascending.
                if (String.IsNullOrEmpty(m_Sorter.SortBy) || (m_Sorter.SortBy.Equals(CurrentSortColumn) && m_Sorter.SortDirection == ListSortDirection.Ascending))
                {
                    SortDirection = ListSortDirection.Descending;
                }
                var arrowPolygon = ColHeader.FindVisualChilds<Polygon>().FirstOrDefault();
                if (arrowPolygon != null)
                {
                    // The arrow triangle spans y 5 to 10, so scaling about (5, 7.5) flips it in
                    // place: it points down for descending and up for ascending.
                    arrowPolygon.RenderTransform = SortDirection == ListSortDirection.Descending ? new ScaleTransform(1, 1, 5, 7.5) : new ScaleTransform(1, -1, 5, 7.5);
                }
                Sort(CurrentSortColumn, SortDirection);
            }
        }

        private void Handle_Sort(object sender, ListSortDirection Direction)
        {
            MenuItem SortMenuItem = sender as MenuItem;
            if (SortMenuItem == null)
            {
                return;
            }
            var ContMenu = (SortMenuItem.Parent as ContextMenu);
            if (ContMenu == null)
            {
                return;
            }
            string PropertyName = ContMenu.Tag.ToString();
            if (String.IsNullOrEmpty(PropertyName))
            {
                return;
            }
            Sort(PropertyName, Direction);
        }

        private void Handle_FilterFor(object sender)
        {
            var FilterDockPanel = sender as DockPanel;
            if (FilterDockPanel == null)
            {
                return;
            }
            var ContMenu = (FilterDockPanel.Parent as ContextMenu);
            if (ContMenu == null)
            {
                return;
            }
            string PropertyName = ContMenu.Tag.ToString();
            if (String.IsNullOrEmpty(PropertyName))
            {
                return;
            }

            string FilterValue = String.Empty;
            var tb = FilterDockPanel.FindVisualChilds<TextBox>().FirstOrDefault();
            if (tb == null)
            {
                return;
            }
            FilterValue = tb.Text;
            if (String.IsNullOrEmpty(FilterValue))
            {
                return;
            }

            ApplyColumnFilter(PropertyName, FilterValue);
            tb.Text = String.Empty;
        }

        private void Handle_Filter(object sender)
        {
            MenuItem FilterMenuItem = sender as MenuItem;
            if (FilterMenuItem == null)
            {
                return;
            }

            var ContMenu = (FilterMenuItem.Parent as ContextMenu);
            if (ContMenu == null)
            {
                return;
            }

            string PropertyName = ContMenu.Tag.ToString();
            if (String.IsNullOrEmpty(PropertyName))
            {
                return;
            }

            string PropertyValue = String.Empty;
            foreach (CatalogPartRow row in GetSelectedList())
            {
                if (row.SpecialRowType != SpecialRowType.eInvalidFilters)
                {
                    PropertyValue = row.PropertyValueAsString(PropertyName);
                    break;
                }
            }
            if (String.IsNullOrEmpty(PropertyValue))
            {
                return;
            }

            ApplyColumnFilter(PropertyName, PropertyValue);
        }

        private void ApplyColumnFilter(string propertyName, string value)
        {
            if (string.IsNullOrEmpty(propertyName) || string.IsNullOrEmpty(value))
            {
                return;
            }

            // Filters are switched on first because the header text handler ignores changes while
            // the button is Default.
            if (FilterButtonStatus == FilterButtonStatus.Default)
            {
                FilterButtonStatus = FilterButtonStatus.Active;
            }

            FindColumnHeaderComboAndSetText(propertyName, value);
        }

        private void FindColumnHeaderComboAndSetText(string propertyName, string propertyValue)
        {
            // Tags are matched ignoring case; setting Text raises the combo's text changed
            // handler, which applies the filter.
            var comboBox = CatalogPartListView.FindVisualChilds<ComboBox>().FirstOrDefault(c => string.Compare(c.Tag.ToString(), propertyName, StringComparison.OrdinalIgnoreCase) == 0);
            if (comboBox != null)
            {
                comboBox.Text = propertyValue;
            }
        }

        private void ColumnFilterCBX_LostFocus(object sender, RoutedEventArgs e)
        {
            var cbx = sender as ComboBox;
            if (String.IsNullOrEmpty(cbx.Text))
            {
                cbx.SelectedIndex = 0;
            }
        }

        private void CatalogPartListView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var ctlgListView = sender as ListView;
            if (ctlgListView == null)
            {
                return;
            }

            // In the main UI the Delete key removes the selected parts from the catalog.
            if (m_ParentType == ParentType.eMainUIV2 && e.Key == Key.Delete)
            {
                RootEventArgsData data = new RootEventArgsData();
                m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.RemoveFromCatalogCM_CatalogListView, data));
                e.Handled = true;
                return;
            }

            if (e.Key != Key.Escape)
            {
                return;
            }
            try
            {
                // Escape clears focus from the list within its focus scope.
                System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(ctlgListView), null);
                Keyboard.ClearFocus();
                e.Handled = true;
            }
            catch { }
        }

        private void ColumnFilterCBX_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var cbx = sender as ComboBox;
            if (cbx == null)
            {
                return;
            }
            // Escape, or Enter on empty text, closes the drop-down if open, else drops keyboard
            // focus.
            if ((e.Key == Key.Escape) || (e.Key == Key.Enter && String.IsNullOrWhiteSpace(cbx.Text)))
            {
                try
                {
                    if (cbx.IsDropDownOpen)
                    {
                        cbx.IsDropDownOpen = false;
                        cbx.Focus();
                    }
                    else
                    {
                        System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(cbx), null);
                        Keyboard.ClearFocus();
                    }
                    e.Handled = true;
                }
                catch { }
            }
        }

        private void CatalogPartListView_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key != Key.Enter || m_ParentType != ParentType.eMainUIV2)
            {
                return;
            }

            RootEventArgsData data = new RootEventArgsData();
            m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.AddToSpecCM_CatalogListView, data));
        }

        private void CatalogPartListView_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!m_allowDrag || m_ParentType != ParentType.eMainUIV2)
            {
                return;
            }

            var lv = sender as ListView;
            if (lv == null)
            {
                return;
            }

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var lvitem = (e.OriginalSource as DependencyObject).FindVisualParent<ListViewItem>();
                if (lvitem == null)
                {
                    return;
                }
                // The selection captured on mouse down is restored before the drag, since the
                // press would otherwise narrow a multi-row selection to the clicked row.
                selItems?.ForEach(sl =>
                {
                    if (lv.SelectedItems?.Contains(sl) == false)
                        lv.SelectedItems?.Add(sl);
                });
                if (lv.SelectedItems == null || lv.SelectedItems.Count <= 0)
                    return;

                // Dragged rows travel under the IList format; drop targets must ask for that type.
                var dobj = new DataObject(typeof(IList), lv.SelectedItems);
                DragDrop.DoDragDrop(lv, dobj, DragDropEffects.Copy);
            }
        }

        private void CatalogPartListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!m_allowDrag || m_ParentType != ParentType.eMainUIV2)
            {
                return;
            }
            var itemlistView = sender as ListView;
            if (itemlistView == null)
            {
                return;
            }
            selItems.Clear();
            selItems.AddRange(itemlistView.SelectedItems.Cast<object>());
        }

        private void CatalogPartListView_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_columnFilters_init != null && m_columnFilters_init.Count > 0)
            {
                var comboboxes = CatalogPartListView.FindVisualChilds<ComboBox>();
                foreach (var cbx in comboboxes)
                {
                    dynamic model = cbx.DataContext;
                    if (model != null)
                    {
                        string propname = (string)model.ComboModel.Tag;
                        if (m_columnFilters_init.Keys.Contains(propname))
                        {
                            cbx.Text = m_columnFilters_init[propname];
                        }
                    }
                }
                // Initial filter texts are applied once, on first load, then dropped.
                m_columnFilters_init = null;
            }
            if (m_Sorter_init != null && !string.IsNullOrWhiteSpace(m_Sorter_init.SortBy))
            {
                var columnheaders = CatalogPartListView.FindVisualChilds<Polygon>();
                foreach (var p in columnheaders)
                {
                    dynamic model = p.DataContext;
                    if (model != null)
                    {
                        string propname = (string)model.ColumnHeaderTag;
                        if (propname == m_Sorter_init.SortBy)
                        {
                            CurrentSortColumn = propname;
                            p.RenderTransform = m_Sorter_init.SortDirection == ListSortDirection.Descending ?
                                    new ScaleTransform(1, 1, 5, 7.5) : new ScaleTransform(1, -1, 5, 7.5);
                            break;
                        }
                    }
                }
                Sort(m_Sorter_init.SortBy, m_Sorter_init.SortDirection);
                // The initial sort is applied once, then dropped.
                m_Sorter_init = null;
            }
        }

        private void MultiSelCombo_DropDownClosed(object sender, EventArgs e)
        {
            var cbx = sender as ComboBox;
            if (cbx == null)
            {
                return;
            }

            // With the filter controls off, closing the drop-down applies no filter.
            if (FilterButtonStatus == FilterButtonStatus.Default || !cbx.IsLoaded)
            {
                cbx.IsDropDownOpen = false;
                return;
            }

            // Nothing is refiltered when the text is unchanged since the drop-down opened.
            if (m_previousComboText == cbx.Text)
            {
                return;
            }
            Mouse.OverrideCursor = Cursors.Wait;
            FilterByColumnFilter(cbx.Tag.ToString(), cbx.Text);
            Mouse.OverrideCursor = null;
            m_previousComboText = String.Empty;
        }

        private void MultiSelCombo_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var cbx = sender as ComboBox;
            if (cbx == null || !cbx.IsDropDownOpen)
            {
                return;
            }

            // get the select row as item combox's data context to judge whether user click 'all'
            var cbxItem = (e.OriginalSource as DependencyObject).FindVisualParent<ComboBoxItem>();
            if (cbxItem == null)
            {
                return;
            }
            // Choosing the IDS_ALL entry in the multi-select Size combo resets the selection and
            // closes the drop-down instead of selecting it.
            if (cbxItem.DataContext is ColumnFilterItem comboItem && string.Equals(comboItem.Name, Properties.Resources.IDS_ALL, StringComparison.OrdinalIgnoreCase))
            {
                // we do not allow user clicks 'all' in multiselection
                dynamic model = cbx.DataContext;
                if (model == null)
                {
                    return;
                }
                ((ColumnFilterModel)model.ComboModel).ResetAllItems();
                cbx.IsDropDownOpen = false;
                e.Handled = true;
            }
        }

        private void Show_Filter_Button_Click(object sender, RoutedEventArgs e)
        {
            if (FilterButtonStatus == FilterButtonStatus.Default)
            {
                FilterButtonStatus = FilterButtonStatus.Active;
            }
            else
            {
                FilterButtonStatus = FilterButtonStatus.Default;
            }
        }

        private void CatalogListView_Handler(object sender, SpecAndCatalog_EventArgs e)
        {
            RootEventArgsData data = e.Data;
            SnCEventType eventtype = e.EventType;
            switch (eventtype)
            {
                case SnCEventType.eFiltersReset_CommonFilters:

                    ResetAllFilters();
                    break;
                case SnCEventType.eReomveCatalogListView_CatalogEditorV2:
                    if (((StringData)e.Data).String == CatalogName)
                    {
                        var removeitems = GetSelectedList();
                        if (removeitems.Count > 0)
                        {
                            var selIdx = 0;
                            // The new selection is the first unselected row after the current one;
                            // if the selection starts at the first or the last row, row 0 is
                            // selected.
                            if (CatalogPartListView.SelectedIndex > 0 && CatalogPartListView.SelectedIndex != CatalogPartListView.Items.Count - 1)
                            {
                                for (int i = CatalogPartListView.SelectedIndex + 1; i < CatalogPartListView.Items.Count; i++)
                                {
                                    if (!removeitems.Contains(CatalogPartListView.Items[i]))
                                    {
                                        selIdx = i;
                                        break;
                                    }
                                }
                            }
                            foreach (var row in removeitems)
                            {
                                m_CatalogListViewData.CatalogPartRows.Remove(row);
                            }
                            CatalogPartListView.SelectedIndex = selIdx;
                            RefreshListView(sort: true);
                        }
                    }
                    break;
                case SnCEventType.eUpdateCatalogListView_CatalogEditorV2:
                    if (data is ObjectData objdata)
                    {
                        if (objdata.US == "PartFamilyId")
                        {
                            var msgs = (string[])objdata.O;
                        }
                        else if (objdata.US == "PartFamilyIdCreateEdit")
                        {
                            var msgs = (string[])objdata.O;
                        }
                    }
                    break;
                case SnCEventType.eUpdateCatalogListView_DragFlag_SwitchWorkspace:
                    if(e.Data is BooleanData bdata)
                    {
                        m_allowDrag = bdata.Flag;
                    }
                    break;
                default:
                    break;
            }
        }

        private void CatalogPartListView_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Only the list's own selection changes are reported; changes bubbling up from cell
            // combos, and those made while loading, are ignored.
            if (!m_bLoading && IsLoaded && e.OriginalSource == sender)
            {
                RootEventArgsData data = new RootEventArgsData();
                m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.eCatalogListSelectionChanged_CatalogListView, data));
            }
        }

        private void FilterButton_Click(object sender, RoutedEventArgs e)
        {
            ResetAllFilters();
        }

        private void HeaderComboFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (FilterButtonStatus == FilterButtonStatus.Default)
            {
                return;
            }
            var cbx = sender as ComboBox;
            if (cbx == null && cbx.Items.Count <= 1)
            {
                return;
            }
            dynamic dataModel = cbx.DataContext;
            if (dataModel == null)
            {
                return;
            }
            string filterText = cbx.Text;
            if (String.IsNullOrEmpty(cbx.Text))
            {
                // Empty text filters by IDS_ALL, which matches every row.
                filterText = Properties.Resources.IDS_ALL;
            }
            string propName = dataModel.ComboModel.Tag as string;
            // Text typed into a nominal diameter column is normalised first, so an entry given as
            // a fraction or in another notation matches the stored value.
            if (propName.Contains(HelperUtils.NominalDiameter))
            {
                filterText = ParserNDString(filterText);
            }
            if (!m_bLoading)
            {
                List<Regex> filter_regex = new List<Regex>() { Helper_Column.MakePattern(filterText, false) };
                m_columnRegexes[propName] = filter_regex;
                m_all_columFilter_initial[propName] = true;
                Mouse.OverrideCursor = Cursors.Wait;
                FilterDataContext(columnfilterChanged: true);
                Mouse.OverrideCursor = null;
                if (cbx.SelectedIndex != -1)
                {
                    // Keep the typed text and caret while dropping the selected item.
                    var editableTextBox = cbx.Template.FindName("PART_EditableTextBox", cbx) as TextBox;
                    string currentText = cbx.Text;
                    int caretIndex = editableTextBox?.CaretIndex ?? currentText.Length;
                    // The handler is detached while the selection is dropped and the text
                    // restored, so those two changes do not re-enter this method and filter a
                    // second time.
                    cbx.RemoveHandler(System.Windows.Controls.Primitives.TextBoxBase.TextChangedEvent, new TextChangedEventHandler(HeaderComboFilter_TextChanged));
                    cbx.SelectedIndex = -1;
                    cbx.Text = currentText;
                    if (editableTextBox != null)
                    {
                        editableTextBox.CaretIndex = caretIndex;
                    }
                    cbx.AddHandler(System.Windows.Controls.Primitives.TextBoxBase.TextChangedEvent, new TextChangedEventHandler(HeaderComboFilter_TextChanged));
                }
            }
            UpdateFilterButtonStatus(true);
        }

        private string ParserNDString(string input)
        {
            bool bParsed = false;
            NominalDiameter nd = default(NominalDiameter);
            try
            {
                bParsed = NominalDiameter.TryParse(input, (NominalDiameterMap)null, ref nd, m_isMetric);
            }
            catch
            {
                return input;
            }
            if (bParsed)
            {
                return nd.ToString();
            }
            try
            {
                // When nominal diameter parsing fails, a fraction is turned into its decimal, e.g.
                // "1/2" into 0.5; any other text is kept as typed.
                return GlobalizationService.FractionToDouble(input).ToString();
            }
            catch
            {
                return input;
            }
        }

        private void ResetAllColumnFilters_Click(object sender, RoutedEventArgs e)
        {
            ResetAllFilters();
        }

        private void WallThicknessValueEntered(object sender, KeyEventArgs e)
        {
            ComboBox WallThickness = sender as ComboBox;
            if (WallThickness == null)
            {
                return;
            }
            if (String.IsNullOrEmpty(WallThickness.Text))
            {
                return;
            }
            double val = -1;
            if (!double.TryParse(WallThickness.Text, out val))
            {
                // Text that is not a number is cleared from the wall thickness cell.
                WallThickness.Text = String.Empty;
            }
        }

        #region Context Menu Handling
        private void ContextMenu_Opening(object sender, ContextMenuEventArgs e)
        {
            Grid container = sender as Grid;
            if (container == null)
            {
                return;
            }
            if (container.Tag == null)
            {
                return;
            }
            var tag = container.Tag as TagData;
            if (tag == null)
            {
                return;
            }
            CatalogPartListView.ContextMenu = GetContextMenu(GetSelectedList(), tag.PropertyName, tag.PropertyDisplayName);
        }

        /// <summary>
        /// Create the context menu for list view.
        /// </summary>
        /// <param name="CatalogPartRows">List of selected items i.e currently selected items for which we need to create context menu</param>
        /// <param name="PropertyName">Name of the property/column where the mouse click happened. The context menus are created per column.0</param>
        /// <returns>The created context menu</returns>
        private ContextMenu GetContextMenu(ArrayList CatalogPartRows, string PropertyName, string PropertyDisplayName)
        {
            if (CatalogPartRows == null)
            {
                return null;
            }

            if (CatalogPartRows.Count == 0)
            {
                return null;
            }

            ContextMenu ColumnContextMenu = new System.Windows.Controls.ContextMenu();
            ColumnContextMenu.StaysOpen = false;
            ColumnContextMenu.Tag = PropertyName;

            bool bSpecEditorOpen = IsMainUIIsSpecEditor();
            if (m_ParentType == ParentType.eMainUIV2)
            {
                MenuItem AddSpec = new MenuItem();
                AddSpec.Click += AddToSpec_Click;
                AddSpec.Header = Properties.Resources.IDS_CLV_CM_ADDTOSPEC;
                AddSpec.Icon = FindResource("Add_Icon_Img") as Image;
                ColumnContextMenu.Items.Add(AddSpec);


                MenuItem DuplicateComponent = new MenuItem();
                DuplicateComponent.Click += DuplicateSelectedPartFamily_Click;
                DuplicateComponent.Header = Properties.Resources.IDS_CLV_CM_DUPLICATEComponent;
                // Duplicating is only offered for a selection that allows it and never in size
                // view.
                if (!CatalogHelper.CanDuplicateSelectedPartFamily(GetSelectedList()) || m_isFromSize)
                    DuplicateComponent.IsEnabled = false;
                DuplicateComponent.Icon = FindResource("Dup_Icon_Img") as Image;
                ColumnContextMenu.Items.Add(DuplicateComponent);

                MenuItem RemoveFromCatalog = new MenuItem();
                RemoveFromCatalog.Click += RemoveFromCatalog_Click;
                RemoveFromCatalog.Header = Properties.Resources.IDS_CLV_CM_REMOVEFROMCATALOG;
                RemoveFromCatalog.Icon = FindResource("Remove_Icon_Img") as Image;
                ColumnContextMenu.Items.Add(RemoveFromCatalog);

                Separator separator = new System.Windows.Controls.Separator();
                ColumnContextMenu.Items.Add(separator);
            }

            if (m_ParentType == ParentType.eMainUIV2 && !bSpecEditorOpen)
            {
                var menuCopy = new MenuItem();
                menuCopy.Header = Properties.Resources.IDS_SLV_CM_COPY;
                menuCopy.Command = ApplicationCommands.Copy;
                ColumnContextMenu.Items.Add(menuCopy);
                var menuPaste = new MenuItem();
                menuPaste.Header = Properties.Resources.IDS_SLV_CM_PASTE;
                menuPaste.Command = ApplicationCommands.Paste;
                ColumnContextMenu.Items.Add(menuPaste);
                Separator menuCopyAndPasteSeperator = new System.Windows.Controls.Separator();
                ColumnContextMenu.Items.Add(menuCopyAndPasteSeperator);
            }

            {
                MenuItem SortAZ = new MenuItem();
                SortAZ.Click += SortAZ_Click;
                SortAZ.Header = String.Format(Properties.Resources.IDS_CLV_CM_SORT_AZ, PropertyDisplayName);
                ColumnContextMenu.Items.Add(SortAZ);

                MenuItem SortZA = new MenuItem();
                SortZA.Click += SortZA_Click;
                SortZA.Header = String.Format(Properties.Resources.IDS_CLV_CM_SORT_ZA, PropertyDisplayName);
                ColumnContextMenu.Items.Add(SortZA);
            }

            if (m_ParentType == ParentType.eMainUIV2)
            {
                // The Size column has no filter entries here, since it is filtered by its
                // multi-select combo.
                if (String.Compare(PropertyName, HelperUtils.Size, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    Separator separator = new System.Windows.Controls.Separator();
                    ColumnContextMenu.Items.Add(separator);

                    MenuItem Filter = new MenuItem();
                    Filter.Click += Filter_Click;
                    Filter.Header = String.Format(Properties.Resources.IDS_CLV_CM_FILTER, PropertyDisplayName);
                    ColumnContextMenu.Items.Add(Filter);

                    DockPanel FilterForDockPanel = new DockPanel();
                    FilterForDockPanel.KeyDown += FilterFor_KeyDown;
                    FilterForDockPanel.HorizontalAlignment = HorizontalAlignment.Stretch;
                    FilterForDockPanel.VerticalAlignment = VerticalAlignment.Center;
                    FilterForDockPanel.LastChildFill = true;

                    TextBlock FilterForLbl = new TextBlock();
                    FilterForLbl.Text = Properties.Resources.IDS_CLV_CM_FILTERFOR;
                    FilterForLbl.HorizontalAlignment = HorizontalAlignment.Left;
                    FilterForLbl.VerticalAlignment = VerticalAlignment.Center;
                    DockPanel.SetDock(FilterForLbl, Dock.Left);
                    FilterForDockPanel.Children.Add(FilterForLbl);

                    TextBox FilterForTxtbox = new TextBox();
                    FilterForTxtbox.HorizontalAlignment = HorizontalAlignment.Stretch;
                    FilterForTxtbox.VerticalAlignment = VerticalAlignment.Center;
                    FilterForTxtbox.MaxWidth = 100;
                    FilterForTxtbox.MinWidth = 50;
                    FilterForDockPanel.Children.Add(FilterForTxtbox);
                    ColumnContextMenu.Items.Add(FilterForDockPanel);

                    MenuItem ClearFilters = new MenuItem();
                    ClearFilters.Click += ClearFilter_Click;
                    ClearFilters.Header = Properties.Resources.IDS_CLV_CM_CLEARFILTERS;
                    ColumnContextMenu.Items.Add(ClearFilters);
                }
            }
            return ColumnContextMenu;
        }

        /// <summary>
        /// Return whether the main UI is Spec Editor
        /// </summary>
        /// <returns></returns>
        private bool IsMainUIIsSpecEditor()
        {
            // Raise an event asking if Main UI is Spec Editor
            // If yes, disable some buttons on the List Views in Spec Editor so that user does not see unnecessary buttons.
            RootEventArgsData data = new BooleanData(false);
            // The flag starts false and is only true if a handler sets it during the event.
            m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.eIsSpecEditor_MainUIV2, data));
            BooleanData retVal = data as BooleanData;
            // for null and false, early exit
            return retVal != null && retVal.Flag;
        }
        #endregion
        /// <returns> false if no more space is available in the document page.</returns>                 
        private bool AddHeaderPrintRow(StringCollection PropertyDisplayNames, ArrayList ColumnWidths, ref Grid SpecTableGrid, ref double dAllowedWidth, ref double dAllowedHeight, ref double dOccupiedHeight)
        {
            return AddPrintRow(PropertyDisplayNames, ColumnWidths, ref SpecTableGrid, ref dAllowedWidth, ref dAllowedHeight, ref dOccupiedHeight, CatalogListView.PrintRowType.eHeader);
        }
        /// <returns> false if no more space is available in the document page.</returns>                 
        private bool AddPartPrintRow(CatalogPartRow CPR, StringCollection PropertyNames, ArrayList ColumnWidths, ref Grid SpecTableGrid, ref double dAllowedWidth, ref double dAllowedHeight, ref double dOccupiedHeight, int PartRowNumber)
        {
            StringCollection PropertyValues = new StringCollection();
            foreach (string PropertyName in PropertyNames)
            {
                PropertyValues.Add(CPR.PropertyValueAsString(PropertyName));
            }

            PrintRowType PRT = PrintRowType.eEven;
            // Row numbers are zero-based, so the second, fourth and later even-positioned printed
            // rows get the shaded background.
            if ((PartRowNumber % 2) == 1)
            {
                PRT = PrintRowType.eOdd;
            }
            return AddPrintRow(PropertyValues, ColumnWidths, ref SpecTableGrid, ref dAllowedWidth, ref dAllowedHeight, ref dOccupiedHeight, PRT);
        }
        /// <returns> false if no more space is available in the document page.</returns>                 
        private bool AddPrintRow(StringCollection PropertyValues, ArrayList ColumnWidths, ref Grid SpecTableGrid, ref double dAllowedWidth, ref double dAllowedHeight, ref double dOccupiedHeight, PrintRowType PRT)
        {
            RowDefinition RowDef = new RowDefinition();
            SpecTableGrid.RowDefinitions.Add(RowDef);
            Grid RowGrid = new Grid();
            RowGrid.Width = dAllowedWidth;
            for (int ColId = 0; ColId < PropertyValues.Count; ColId++)
            {
                ColumnDefinition ColDef = new ColumnDefinition();
                RowGrid.ColumnDefinitions.Add(ColDef);
                // Star widths keep the on-screen proportions; e.g. columns 100 and 50 wide take
                // two thirds and one third of the page width.
                ColDef.Width = new GridLength((double)ColumnWidths[ColId], GridUnitType.Star);
            }
            for (int ColId = 0; ColId < PropertyValues.Count; ColId++)
            {
                Border B = new Border();
                B.HorizontalAlignment = HorizontalAlignment.Stretch;
                B.VerticalAlignment = VerticalAlignment.Stretch;
                B.BorderThickness = new Thickness(1, 0, 1, 0);
                if (PRT == CatalogListView.PrintRowType.eHeader)
                {
                    B.CornerRadius = new CornerRadius(0);
                    B.BorderThickness = new Thickness(2);
                    B.Background = Brushes.Wheat;
                    B.BorderBrush = Brushes.DarkGray;
                }
                if (PRT == CatalogListView.PrintRowType.eOdd)
                {
                    B.Background = Brushes.AliceBlue;
                }
                TextBlock tb = new TextBlock();
                tb.Text = PropertyValues[ColId];
                tb.TextWrapping = TextWrapping.Wrap;
                tb.Margin = new Thickness(3, 0, 0, 0);
                if (PRT == CatalogListView.PrintRowType.eHeader)
                {
                    tb.HorizontalAlignment = HorizontalAlignment.Center;
                }
                B.Child = tb;
                RowGrid.Children.Add(B);
                Grid.SetColumn(B, ColId);
            }
            RowGrid.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            RowDef.Height = new GridLength(RowGrid.DesiredSize.Height, GridUnitType.Pixel);
            dOccupiedHeight = dOccupiedHeight + RowGrid.DesiredSize.Height;
            // A row that would overflow the page is taken back out and false is returned; the
            // caller then starts a new page and retries the same row, or places a row that no page
            // can hold with no height limit.
            if (dOccupiedHeight > dAllowedHeight)
            {
                SpecTableGrid.RowDefinitions.Remove(RowDef);
                return false;
            }
            SpecTableGrid.Children.Add(RowGrid);
            Grid.SetRow(RowGrid, SpecTableGrid.RowDefinitions.Count - 1);
            return true;
        }

        private enum PrintRowType
        {
            eHeader, eOdd, eEven
        }

        public enum ParentType
        {
            eMainUIV2, eWallThicknessSpecPreview, eWallThicknessPortView,
            Catalog
        }
    }
}

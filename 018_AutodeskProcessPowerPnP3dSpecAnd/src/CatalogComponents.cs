using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Windows.Input;
using System.Collections.Specialized;
using System.Collections.Generic;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnPHIGControls;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnP3dContentMgd;
using System.Windows.Media;
using PnPLogging;
using System.Text.Json;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Interaction logic for CatalogComponents.xaml
    /// </summary>
    public partial class CatalogComponents : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Shared event hub passed in by the constructor. Every cross-panel message goes out
        /// through RaiseEvent and comes back through the handler registered in
        /// ExtraInitializeComponent.
        /// </summary>
        private SnCManager m_SnCManager;
        /// <summary>
        /// Asked by CheckBeforeSwichingCatalog before another catalog is shown. When it is null,
        /// tab clicks are not intercepted and the add-catalog button does nothing.
        /// </summary>
        private TabContainer m_parent;
        /// <summary>
        /// Catalog whose rows are shown. It becomes null when a null catalog is set or a tab
        /// without a file path is selected.
        /// </summary>
        private CatalogFileObject m_CurCatalogFileObject;
        /// <summary>
        /// The active view, the only grid child left visible. When a view is rebuilt with
        /// retainFilter, its column filters and sorter are copied from this field before it is
        /// replaced.
        /// </summary>
        private CatalogListView m_CatalogListView;
        /// <summary>
        /// Unfiltered list items per catalog file name. RefreshCatalogListView creates the
        /// dictionary lazily and records a catalog only when the filter dictionary is empty, and
        /// only the first time for each file.
        /// </summary>
        private Dictionary<string, ArrayList> m_fullListItemDic;
        /// <summary>
        /// Family or Size. It starts at the enum's default value, which ExtraInitializeComponent
        /// applies through HandleCatalogTabChange.
        /// </summary>
        private CatalogTabType m_CatalogTabType;
        /// <summary>
        /// One command shared by every catalog entry in the tab overflow menu. CreateMenuCommand
        /// creates it on first use.
        /// </summary>
        private ICommand m_menuCommand;
        /// <summary>
        /// Dirty flag for CheckCatalogTabItemVisibility. It is set whenever tabs are added, removed
        /// or reordered, or the control resizes, and is cleared after one measuring pass so
        /// LayoutUpdated does not remeasure on every layout.
        /// </summary>
        private bool m_refreshCatalogTabItem;
        /// <summary>
        /// View cache keyed "&lt;catalog file name&gt;_&lt;True|False&gt;", where True means the
        /// family view; a catalog file F can own the two entries "F_True" and "F_False".
        /// </summary>
        private Dictionary<string, CatalogListView> m_cataloglistvews = new Dictionary<string, CatalogListView>();
        /// <summary>
        /// Size range filter applied to every view built for the current catalog, with keys
        /// SizeRangeStart and SizeRangeEnd. RefreshCatalogListView copies it before adding family
        /// ids, so this dictionary never carries them.
        /// </summary>
        private Dictionary<FilterType, string> m_currentSizeRangeFilter = new Dictionary<FilterType, string>();
        /// <summary>
        /// Spec override properties chosen in SpecOverridesDlg, returned as-is by
        /// GetValidSpecOverrideProps.
        /// </summary>
        private List<OverrideItem> m_specOverrideProps = new List<OverrideItem>();
        /// <summary>
        /// Last selected part family id per catalog file name. An empty string means the first row
        /// is selected after a refresh.
        /// </summary>
        private Dictionary<string, string> m_lastSelected = new Dictionary<string, string>();
        /// <summary>
        /// Saved property-filter text and search keyword per catalog display name (ToString(), the
        /// same text as the tab header), restored by CreateFilterItems.
        /// </summary>
        private Dictionary<string, (string Type, string Keyword)> m_cache_catalog_searchbox = new Dictionary<string, (string Type, string Keyword)>();
        /// <summary>
        /// Search box property lists, built once for each view type and reused for every catalog.
        /// </summary>
        private Dictionary<CatalogTabType, List<string>> m_search_box_properties = new Dictionary<CatalogTabType, List<string>>();
        /// <summary>
        /// Widest width measured so far for each tab header, so a tab's width never shrinks between
        /// measuring passes.
        /// </summary>
        private Dictionary<string, double> m_cacheTabItemWidth = new Dictionary<string, double>();

        public CatalogComponents(TabContainer tabContainer, ref SnCManager sncManager)
        {
            m_parent = tabContainer;
            // Each panel gets its own menu list; the property's default list would be shared by all.
            CatalogNames = new List<MenuItemModel>();
            // InitializeComponent must come before ExtraInitializeComponent, because the latter
            // uses named XAML elements such as ClearButton, FamilyTab and SizeFilterText.
            InitializeComponent();
            ExtraInitializeComponent(ref sncManager);
        }

        public CatalogTabType CatalogTabType { get { return m_CatalogTabType; } }
        /// <summary>
        /// True only in the family view, where each row stands for a whole part family rather than
        /// a single size.
        /// </summary>
        public bool IsGroup
        {
            get { return m_CatalogTabType == CatalogTabType.eFamily; }
        }
        
        /// <summary>
        /// Default true. CheckCatalogTabItemVisibility sets it to whether every catalog tab fit in
        /// the header strip.
        /// </summary>
        public static readonly DependencyProperty CatalogTabItemButtonFlagProperty =DependencyProperty.Register("CatalogTabItemButtonFlag",typeof(bool),typeof(CatalogComponents),new PropertyMetadata(true));

        /// <summary>
        /// Holds one menu entry per open catalog plus the fixed open-catalog entry that
        /// Button_Click adds once.
        /// </summary>
        public static readonly DependencyProperty CatalogNamesProperty=DependencyProperty.Register("CatalogNames",typeof(List<MenuItemModel>),typeof(CatalogComponents),new PropertyMetadata(new List<MenuItemModel>()));

        public bool CatalogTabItemButtonFlag
        {
            get { return (bool)GetValue(CatalogTabItemButtonFlagProperty); }
            set { SetValue(CatalogTabItemButtonFlagProperty, value); }
        }
        /// <summary>
        /// Registers the SnCManager handler and sets DataContext to the control itself, so XAML
        /// bindings reach CatalogNames and CatalogTabItemButtonFlag. It then applies the starting
        /// view type, which raises eSwitchCatalogView and runs RefreshView; with no catalog set
        /// yet, that refresh only collapses the grid children. Each resize marks the tab strip
        /// dirty and remeasures it at once.
        /// </summary>
        private void ExtraInitializeComponent(ref SnCManager sncManager)
        {
            m_SnCManager = sncManager;
            m_SnCManager.AddHandler(new SpecAndCatalog_EventHandler(CatalogComponents_Handler));
            DataContext = this;

            // Triggle the UI visibility
            HandleCatalogTabChange(m_CatalogTabType);

            ClearButton.Visibility = Visibility.Collapsed;

            SizeChanged += (s,e) => 
            {
                m_refreshCatalogTabItem = true;
                CheckCatalogTabItemVisibility();
            };

            UpdateSizeFilterText();
            UpdateSpecOverridesText();
        }

        /// <summary>
        /// Reacts only to eRedefinePartFamilyOrSize events carrying StringData. It records the
        /// selected rows, drops every cached view of the active catalog, rebuilds the active one,
        /// reapplies the search text and restores the selection, falling back to the first row.
        /// </summary>
        private void CatalogComponents_Handler(object sender, SpecAndCatalog_EventArgs e)
        {
            RootEventArgsData data = e.Data;
            if (e.EventType == SnCEventType.eRedefinePartFamilyOrSize && data is StringData)
            {
                bool bGroup = CatalogTabType == CatalogTabType.eFamily;
                // Built from the active view's catalog name in the same "<name>_<bGroup>" form
                // used for cache keys.
                var activeViewKey = $"{m_CatalogListView.CatalogName}_{bGroup}";
                // Family rows are identified by part family id and size rows by PnPID, so the
                // selection can be found again among the rebuilt rows.
                var partIdentityColumn = bGroup ? HelperUtils.PartFamilyId : "PnPID";

                ArrayList lastSelectedRows = new ArrayList();

                if (m_cataloglistvews.ContainsKey(activeViewKey))
                {
                    // The selection is read before the cached views are removed below, because
                    // afterwards only the rebuilt view is left.
                    foreach (CatalogPartRow row in m_cataloglistvews[activeViewKey].GetSelectedList())
                    {
                        lastSelectedRows.Add(row.PropertyValue(partIdentityColumn));
                    }
                }

                // Clear cached views only for affected catalog (all filter combinations for Family/Size),
                // detaching each from the grid so the rebuilt one does not sit beside it
                var entriesToRemove = m_cataloglistvews
                    .Where(c => c.Key.Contains(m_CatalogListView.CatalogName))
                    .Select(c => c.Key)
                    .ToList();
                foreach (var key in entriesToRemove)
                {
                    CatalogListGrid.Children.Remove(m_cataloglistvews[key]);
                    m_cataloglistvews.Remove(key);
                }

                // The rebuild keeps the active size range, and retainFilter carries the column
                // filters and sorter over from the view being replaced.
                RefreshCatalogListView(m_CurCatalogFileObject, m_currentSizeRangeFilter, bGroup, null, false, true);
                // The search box filter is applied on a view through FilterRowsBySearchBoxRegex,
                // so the freshly built view needs it run again.
                RunFilter();

                // Restore selection from cache
                if (m_cataloglistvews.ContainsKey(activeViewKey))
                {
                    CatalogListView newlistview = m_cataloglistvews[activeViewKey];
                    // If none of the remembered ids exist in the rebuilt rows, the first row is
                    // selected instead.
                    if (!newlistview.SetSelectedItem(partIdentityColumn, lastSelectedRows))
                    {
                        newlistview.SetSelectedItemIndex(0);
                    }
                }
            }
        }

        /// <summary>
        /// A null catalog clears the current one, and setting the same object again does nothing.
        /// Otherwise it saves the outgoing catalog's search state, drops its views when a size
        /// filter is active, shows or creates the new tab, refreshes the view and announces
        /// eCatalogChanged.
        /// </summary>
        public void SetCatalog(CatalogFileObject CatalogObject)
        {
            if (CatalogObject == null)
            {
                m_CurCatalogFileObject = null;
                return;
            }
            if (m_CurCatalogFileObject == CatalogObject)
            {
                return;
            }
            // This saves the displayed combo text, not the Tag; CreateFilterItems looks the text
            // up again among the displayed contents.
            var type = (PropertyFilter?.SelectedItem as ComboBoxItem)?.Content?.ToString();
            if (!string.IsNullOrEmpty(type) && m_CurCatalogFileObject != null)
            {
                m_cache_catalog_searchbox[m_CurCatalogFileObject.ToString()] = (type, this.SearchBox.Text);
            }
            // ClearViewCache builds its keys from m_CurCatalogFileObject, so it must run before
            // the field is reassigned below to drop the outgoing catalog's views. The size range
            // is then cleared so it does not carry over to the next catalog.
            if (HasSizeFilter && m_CurCatalogFileObject != null)
            {
                ClearViewCache();
                m_currentSizeRangeFilter?.Clear();
                UpdateSizeFilterText();
            }

            m_CurCatalogFileObject = CatalogObject;
            AddCatalogIntoTab(CatalogObject);
            if (!m_cache_catalog_searchbox.ContainsKey(m_CurCatalogFileObject.ToString()))
            {
                // With isSwitchingCatalog, TextChanged is detached while the text is cleared, so
                // no filter runs against the previous view.
                ClearSearchBox(isSwitchingCatalog: true);
            }
            RefreshView();
            m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.eCatalogChanged, new RootEventArgsData()));
            // The entry is created only after RefreshView. On a catalog's first display, the
            // selection step at the end of RefreshCatalogListView therefore finds no entry and
            // sets no selection; later refreshes with the empty value select the first row.
            if(!m_lastSelected.ContainsKey(m_CurCatalogFileObject.FileName))
            {
                m_lastSelected[m_CurCatalogFileObject.FileName]=string.Empty;
            }
        }

        /// <summary>
        /// Looks for an existing catalog tab whose file path equals the catalog's file name,
        /// ignoring case; the check on a non-empty tooltip skips the add button. A matching tab
        /// that is not selected is selected and the method returns; a matching tab that is already
        /// selected is left as is. With no match, a new tab with a close menu is put first and
        /// selected, and a menu entry is added for it.
        /// </summary>
        private void AddCatalogIntoTab(CatalogFileObject CatalogObject)
        {
            bool bFound = false;
            foreach (System.Windows.Controls.Control item in CatalogTabs.Items)
            {
                if (item.ToolTip != null && item.ToolTip.ToString() != string.Empty && item is CatalogTabItem)
                {
                    CatalogTabItem oItem = item as CatalogTabItem;
                    if (oItem != null && !string.IsNullOrEmpty(oItem.FilePath))
                    {
                        if (string.Compare(oItem.FilePath, CatalogObject.FileName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            if (this.CatalogTabs.SelectedItem != item)
                            {
                                this.CatalogTabs.SelectedItem = item;
                                // Selecting the tab raises CatalogTabs_SelectionChanged, which
                                // raises eSwitchCatalog with the tab's path.
                                return;
                            }
                            else
                            {
                                bFound = true;
                            }
                            break;
                        }
                    }
                }
            }
            if (!bFound)
            {
                string catalogName = CatalogObject.ToString();
                string catalogPath = CatalogObject.FileName;
                CatalogTabItem newItem = new CatalogTabItem();
                newItem.Header = catalogName;
                // A non-empty tooltip marks a real catalog tab; the loop above and RemoveCatalog
                // both rely on it.
                newItem.ToolTip = Helper.GetFileInfo(catalogPath);
                newItem.FilePath = catalogPath;
                newItem.ContextMenu = new ContextMenu();
                MenuItem menu = new MenuItem();
                menu.Header = string.Format(Properties.Resources.IDS_CATALOGCOMPONETS_CLOSE_TABITEM, catalogName);
                // Removes the first menu entry whose header contains the catalog name, then asks
                // for the tab's removal through eRemoveCatalog carrying the file path.
                menu.Click += (s, e) =>
                {
                    for (int j = 0; CatalogNames.Count > j; j++)
                    {
                        if (CatalogNames[j].Header.Contains(catalogName))
                        {
                            CatalogNames.RemoveAt(j);
                            m_fullListItemDic.Remove(m_CurCatalogFileObject.FileName);
                            break;
                        }
                    }
                    m_refreshCatalogTabItem = true;
                    m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.eRemoveCatalog, new StringData(catalogPath)));
                };
                newItem.ContextMenu.Items.Add(menu);
                newItem.PreviewMouseLeftButtonDown += Tabitem_PreviewMouseLeftButtonDown;
                // New tabs go in front so the add button stays the last item, which
                // CreateMenuCommand and CheckCatalogTabItemVisibility depend on.
                this.CatalogTabs.Items.Insert(0, newItem);
                this.CatalogTabs.SelectedIndex = 0;
                m_refreshCatalogTabItem = true;
                // The menu header is the same text as the tab header, so
                // UpdateCatalogNameItemActive can find it by exact match.
                CatalogNames.Add(new MenuItemModel { Header = newItem.Header.ToString(), Command = CreateMenuCommand()});
                CatalogNames.Sort();
            }
        }

        /// <summary>
        /// If the user clicks on another existing catalog tab, check with parent to see if there is any unsave changes
        /// with the current catalog before proceeding
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Tabitem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks on the already selected tab pass through untouched. Any other click is marked
            // handled, so the tab control does not change selection itself, and the tab is
            // selected only if the parent allows leaving the current catalog.
            if (!(sender is CatalogTabItem clickedTab) || clickedTab == CatalogTabs.SelectedItem)
            {
                return;
            }

            if (m_parent != null)
            {
                e.Handled = true;
                if (this.m_parent.CheckBeforeSwichingCatalog())
                {
                    this.CatalogTabs.SelectedItem = clickedTab;
                }
            }

        }

        private void UpdateCatalogNameItemActive(string header, bool isActive)
        {
            // Exact header match; when no entry has that header, nothing changes.
            var menuItem = CatalogNames.FirstOrDefault(c => c.Header == header);
            if (menuItem != null)
            {
                menuItem.IsActive = isActive;
            }
        }

        /// <summary>
        /// The command receives a catalog header and brings its collapsed tab to the front. It
        /// builds the list of all tabs except the add button, with the chosen collapsed tab first
        /// and the rest in their current order. It collapses the last one, rebuilds the item
        /// collection in that order ahead of the add button, remeasures and selects index 0.
        /// Example: tabs A, B, C visible and D collapsed; choosing D gives D, A, B, C with C
        /// collapsed before the remeasure.
        /// </summary>
        private ICommand CreateMenuCommand()
        {
            if (m_menuCommand == null)
            {
                m_menuCommand = new MenuItemCommand((catalog) =>
                {
                    var tabs = new List<TabItem>();
                    foreach (TabItem item in this.CatalogTabs.Items)
                    {
                        if (item != this.addbtn)
                        {
                            if (item.Header.ToString() == catalog && item.Visibility== Visibility.Collapsed)
                            {
                                item.Visibility = Visibility.Visible;
                                UpdateCatalogNameItemActive(item.Header.ToString(), isActive: true);
                                tabs.Insert(0, item);
                            }
                            else
                            {
                                tabs.Add(item);
                            }
                        }
                    }

                    // The last tab in the new order is hidden to make room for the one just shown;
                    // the remeasure below then sets the final visibility of every tab.
                    var leftTab = tabs.Last();
                    leftTab.Visibility = Visibility.Collapsed;
                    UpdateCatalogNameItemActive(leftTab.Header.ToString(), isActive: false);

                    // Every item except the last is removed, which keeps only the add button.
                    while (CatalogTabs.Items.Count>1)
                    {
                        this.CatalogTabs.Items.RemoveAt(0);
                    }

                    // Reversing and then inserting each tab at index 0 restores the list order.
                    // For D, A, B, C the inserts go C, B, A, D and the result is D, A, B, C
                    // followed by the add button.
                    tabs.Reverse();
                    foreach (var tab in tabs)
                    {
                        CatalogTabs.Items.Insert(0, tab);
                    }                    
                    m_refreshCatalogTabItem = true;
                    CheckCatalogTabItemVisibility();
                    this.CatalogTabs.SelectedIndex = 0;
                });
            }
            return m_menuCommand;
        }

        /// <summary>
        /// Finds the tab whose file path equals CatalogPath exactly. It drops that catalog's cached
        /// views, menu entry, tab and saved search, then either selects another tab or, when none
        /// is left or removeAll is set, clears the grid and all search state. Exceptions are
        /// logged, not thrown.
        /// </summary>
        public void RemoveCatalog(string CatalogPath, bool removeAll = false)
        {
            using var lg = new UnifiedLogger();
            try
            {
                CatalogTabItem aTabItemToRemove = null;
                foreach (CatalogTabItem oItem in CatalogTabs.Items)
                {
                    if (oItem != null && !string.IsNullOrEmpty(oItem.FilePath))
                    {
                        if (oItem.FilePath == CatalogPath)
                        {
                            aTabItemToRemove = oItem;
                            break;
                        }
                    }
                }
                // Cached views are matched by finding the tab header inside the cache key.
                var toremovedKeys = m_cataloglistvews.Where(c => c.Key.Contains(aTabItemToRemove.Header.ToString())).ToList();
                foreach (var cataloglistview in toremovedKeys)
                {
                    this.CatalogListGrid.Children.Remove(cataloglistview.Value);
                    m_cataloglistvews.Remove(cataloglistview.Key);
                }
                if (aTabItemToRemove != null)
                {
                    for (int j = 0; CatalogNames.Count > j; j++)
                    {
                        if (CatalogNames[j].Header.Contains(aTabItemToRemove.Header.ToString()))
                        {
                            CatalogNames.RemoveAt(j);
                            break;
                        }
                    }
                    this.CatalogTabs.Items.Remove(aTabItemToRemove);
                    // The saved search state is keyed by catalog display name, the same text as
                    // the tab header.
                    m_cache_catalog_searchbox.Remove(aTabItemToRemove.Header.ToString());
                    if (!removeAll && CatalogTabs.Items.Count > 1)
                    {
                        // the next tab always take its place, so if the index is 0, then select item 0 again
                        // which is the next item to removed catalog, index is -1 when it's the last catalog.

                        if (this.CatalogTabs.Items[0] is TabItem tabitem && tabitem.Header != null && tabitem.ToolTip != null)
                        {
                            this.CatalogTabs.SelectedIndex = 0;
                        }
                        else
                        {
                            this.CatalogTabs.SelectedIndex = -1;
                        }
                        m_refreshCatalogTabItem = true;
                        CheckCatalogTabItemVisibility();
                    }
                    else
                    {
                        // Reached when removeAll is set or only the add button remains: every view
                        // leaves the grid and all search state is reset.
                        this.CatalogListGrid.Children.Clear();
                        m_cache_catalog_searchbox.Clear();
                        m_search_box_properties.Clear();
                        ClearSearchBox();
                        // An empty path in eRemoveCatalog signals that no catalog is left to show.
                        m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.eRemoveCatalog, new StringData(string.Empty)));
                    }
                }
            }
            catch (Exception ex)
            {
                lg.WithValue("Failed to remove catalog.", "");
                lg.Error = ex;
            }
        }

        /// <summary>
        /// Keeps the active view's row list in step with family ids added to or removed from the
        /// catalog, without fetching the whole catalog again. It returns at once when there is no
        /// view, no id, or no row yet. Only additions set bUpdateView, so the view is redrawn only
        /// when at least one row was inserted.
        /// </summary>
        public void UpdateView(List<PartFamilyIdDesc> pfids, CatalogViewUpdateActionType actionType)
        {
            if (m_CatalogListView == null || pfids == null || pfids.Count <= 0)
            {
                return;
            }
            ArrayList curRows = m_CatalogListView.Data.CatalogPartRows;
            if (curRows == null || curRows.Count <= 0)
            {
                return;
            }
            bool bUpdateView = false;

            pfids.ForEach(pfid =>
            {
                bool bGroup;
                if (actionType == CatalogViewUpdateActionType.Add)
                {
                    bGroup = m_CatalogTabType == CatalogTabType.eFamily;
                    // Fetches every row of the id's part type with no filter, using the current
                    // view's part and port columns so the new rows match its layout.
                    var newRows = CatalogHelper.FetchRowsFromType(pfid.PartType, m_CurCatalogFileObject.PartsRepository, null /*filter*/, null,
                        m_CatalogListView.Data.PropertyNames, m_CatalogListView.Data.PortPropertyNames, m_CatalogListView.Data.PortCount, m_CatalogListView.Data.bGroup, true);
                    var newRow = newRows?.Where(nr =>
                    {
                        // A row is kept only for the requested family. In the size view it must
                        // also be the exact size, whose part's PartGuid equals SizeRecordId.
                        var match = nr.PropertyValueAsString(HelperUtils.PartFamilyId) == pfid.FamilyId;
                        if (!match)
                        {
                            return false;
                        }
                        if (bGroup)
                        {
                            return true;
                        }
                        string sizeRecordId = null;
                        var part = m_CurCatalogFileObject.PartsRepository?.FindPart(nr.RowId());
                        if (part != null)
                        {
                            sizeRecordId = part.PartGuid;
                        }
                        if (!string.IsNullOrEmpty(sizeRecordId) && sizeRecordId == pfid.SizeRecordId)
                        {
                            return true;
                        }
                        return false;
                    })?.ToList();
                    if (newRow != null && newRow.Count > 0)
                    {
                        newRow.ForEach(newRow =>
                        {
                            // Each kept row is inserted at index 0, so rows r1, r2 end up as r2,
                            // r1, and later ids end up above earlier ones.
                            curRows.Insert(0, newRow);
                        });
                        if (!bUpdateView) bUpdateView = true;
                    }
                }
                else if (actionType == CatalogViewUpdateActionType.Remove)
                {
                    CatalogPartRow targetRow = null;
                    // The loop does not stop at the first match, so the last row of the family is
                    // the one removed, and one row is removed per id.
                    foreach (CatalogPartRow row in curRows)
                    {
                        if (row.PropertyValueAsString(HelperUtils.PartFamilyId) == pfid.FamilyId)
                        {
                            targetRow = row;
                        }
                    }
                    if (targetRow != null)
                    {
                        curRows.Remove(targetRow);
                    }
                }
            });
            if (bUpdateView)
            {
                m_CatalogListView.RefreshListView();
            }
        }

        /// <summary>
        /// Drops both the Family and the Size cached view for the current catalog, and detaches
        /// them from CatalogListGrid.
        /// </summary>
        public void ClearViewCache()
        {
            if (m_CurCatalogFileObject == null)
            {
                return;
            }

            var isFamilyView = m_CatalogTabType == CatalogTabType.eFamily;
            // For a catalog file F in the family view, this key is "F_True" and the second key
            // below is "F_False".
            var activeViewKey = $"{m_CurCatalogFileObject.FileName}_{isFamilyView}";
            if (m_cataloglistvews?.ContainsKey(activeViewKey) == true)
            {
                CatalogListGrid.Children.Remove(m_cataloglistvews[activeViewKey]);
                m_cataloglistvews.Remove(activeViewKey);
            }

            // Clear inactive tab cached catalog rows too so we never show stale data
            activeViewKey = $"{m_CurCatalogFileObject.FileName}_{!isFamilyView}";
            if (m_cataloglistvews?.ContainsKey(activeViewKey) == true)
            {
                CatalogListGrid.Children.Remove(m_cataloglistvews[activeViewKey]);
                m_cataloglistvews.Remove(activeViewKey);
            }
        }

        /// <summary>
        /// Unlike ClearViewCache, this drops only the inactive view. It is detached from the grid
        /// too, so a rebuilt view for the same key does not sit beside it.
        /// </summary>
        private void InvalidateInactiveTabViewCache()
        {
            if (m_CurCatalogFileObject == null)
            {
                return;
            }

            var isFamilyView = m_CatalogTabType == CatalogTabType.eFamily;
            // For file F in the size view, this is "F_True", the family view's key.
            var inactiveViewKey = $"{m_CurCatalogFileObject.FileName}_{!isFamilyView}";
            if (m_cataloglistvews != null && m_cataloglistvews.TryGetValue(inactiveViewKey, out var cachedView))
            {
                if (CatalogListGrid.Children.Contains(cachedView))
                {
                    CatalogListGrid.Children.Remove(cachedView);
                }

                m_cataloglistvews.Remove(inactiveViewKey);
            }
        }

        /// <summary>
        /// RefreshListView reuses or rebuilds the active view, and CreateFilterItems must follow it
        /// because it reads column display names from m_CatalogListView.
        /// </summary>
        public void RefreshView(bool bClearViewCache = false)
        {
            if (bClearViewCache)
            {
                ClearViewCache();
            }

            RefreshListView();
            CreateFilterItems(bClearViewCache);
        }

        #region SearchBox
        /// <summary>
        /// Fills the property combo for the current view type and restores the saved combo text and
        /// keyword for the active catalog, or selects the first entry. It ends by updating the
        /// view's filter button.
        /// </summary>
        private void CreateFilterItems(bool bClearViewCache=false)
        {
            if (m_CurCatalogFileObject == null)
            {
                return;
            }

            if (!m_search_box_properties.ContainsKey(m_CatalogTabType))
            {
                // The eleven shared properties; two view-specific ones are inserted after the
                // first entry below.
                var filters = new List<string>(11)
                {
                    Properties.Resources.IDS_ALL,
                    HelperUtils.ShortDescription,
                    HelperUtils.Material,
                    HelperUtils.MaterialCode,
                    HelperUtils.EndType,
                    HelperUtils.Facing,
                    HelperUtils.PressureClass,
                    HelperUtils.Schedule,
                    HelperUtils.DesignStd,
                    HelperUtils.DesignPressureFactor,
                    HelperUtils.Manufacturer
                };
                if (m_CatalogTabType == CatalogTabType.eFamily)
                {
                    filters.Insert(1, HelperUtils.PartFamilyLongDesc);
                    // Two inserts at index 1 leave the last one inserted second: All, Quantity,
                    // PartFamilyLongDesc, ShortDescription, and so on for the family view; All,
                    // Size, PartSizeLongDesc, and so on for the size view.
                    filters.Insert(1, HelperUtils.Quantity);
                }
                else
                {
                    /* Size view*/
                    filters.Insert(1, HelperUtils.PartSizeLongDesc);
                    filters.Insert(1, HelperUtils.Size);
                }
                m_search_box_properties[m_CatalogTabType] = filters;
            }
            // When user switch the catalog, run the filter. OR else, we just show all the properties
            var items = m_search_box_properties[m_CatalogTabType].Select(c => new ComboBoxItem
                                    {
                                        Content = m_CatalogListView.GetResourceColumnValue(c),
                                        Tag = c
                                    }).ToList();
            // Clearing ItemsSource first makes the combo drop its previous items before the new
            // list is assigned.
            PropertyFilter.ItemsSource = null;
            PropertyFilter.ItemsSource = items;
            var activeCatalog = m_CurCatalogFileObject.ToString();
            if (m_cache_catalog_searchbox.ContainsKey(activeCatalog))
            {
                var cacheValue = m_cache_catalog_searchbox[activeCatalog];
                var type = cacheValue.Type;
                var keyword = cacheValue.Keyword;
                // IndexOf gives -1 when the saved text is not among the current titles, which
                // leaves the combo without a selection; RunFilter then does nothing.
                var idx = items.Select(c => c.Content.ToString()).ToList().IndexOf(type);
                this.PropertyFilter.SelectedIndex = idx;

                // When SearchBox_TextChanged is attached, setting Text raises it and the restored
                // keyword is applied to the view.
                this.SearchBox.Text = keyword;
            }
            else
            {
                this.PropertyFilter.SelectedIndex = 0;
            }
            this.m_CatalogListView.UpdateFilterButtonStatus(bClearViewCache);
        }

        #endregion

        private void RefreshListView()
        {
            bool bGroup = this.CatalogTabType == CatalogTabType.eFamily;
            // The shared size filter is passed through; RefreshCatalogListView copies it before
            // adding family ids.
            Dictionary<FilterType, string> FilterDict = m_currentSizeRangeFilter;
            RefreshCatalogListView(m_CurCatalogFileObject, FilterDict, bGroup);
        }
        

        /// <summary>
        /// Returns the active view's selected rows. As a side effect, it records the first selected
        /// row's part family id as the catalog's last selection, unless that row is not a
        /// CatalogPartRow or is a block-based row. Every getter below that calls it updates
        /// m_lastSelected too.
        /// </summary>
        public ArrayList GetSelectedList()
        {
            var rows = m_CatalogListView?.GetSelectedList();
            if (rows != null && rows.Count > 0 && m_CurCatalogFileObject != null)
            {
                if (rows[0] is not CatalogPartRow cpr || cpr.SpecialRowType == SpecialRowType.eBlockBasedRow)
                {
                    return rows;
                }
                else
                {
                    m_lastSelected[m_CurCatalogFileObject.FileName] = cpr.PropertyValue(HelperUtils.PartFamilyId).ToString();
                }
            }
            return rows;
        }
        
        private List<PartFamilyIdDesc> GetSelectedPartFamilyIds()
        {
            ArrayList SelectpartRows = GetSelectedList();
            bool bFamily = this.CatalogTabType == CatalogTabType.eFamily;
            // Helper turns the selected rows into family id descriptors, using the family or size
            // layout according to bFamily.
            return Helper.GetSelectedPartFamilyIds(m_CurCatalogFileObject, SelectpartRows, bFamily);
        }

        public ArrayList GetAllListItems()
        {
            return m_CatalogListView?.GetAllListItems();
        }

        /// <summary>
        /// Returns null when nothing is cached yet or the file name was never recorded by
        /// RefreshCatalogListView.
        /// </summary>
        public ArrayList GetFullListItems(string catFileName)
        {
            if (m_fullListItemDic == null || m_fullListItemDic.Count <= 0)
            {
                return null;
            }
            if (!m_fullListItemDic.ContainsKey(catFileName))
            {
                return null;
            }
            return m_fullListItemDic[catFileName];
        }

        public bool SetSelectedPartFamily(string[] partfamilyids)
        {
            ArrayList partfamilyList = new ArrayList();
            partfamilyList.AddRange(partfamilyids);
            return this.SetSelectedItem("PartFamilyId", partfamilyList);
        }

        /// <summary>
        /// Finds the first displayed row of the given family that is a CatalogPartRowGeneral, and
        /// selects the row with that row's PnPID. Returns false when the list is empty, no such row
        /// exists, or the view reports no change.
        /// </summary>
        public bool SetSelectedPartSize(string partFamilyId)
        {
            bool resultSelectionChange = false;
            // Get in the "ALL Displayed List" matched PartFamily entry 
            ArrayList rows = GetAllListItems();
            if (rows == null || rows.Count == 0)
            {
                return resultSelectionChange;
            }
            string resultKeyId = null;
            foreach (CatalogPartRow row in rows)
            {
                if (row.PropertyValueAsString(HelperUtils.PartFamilyId) == partFamilyId)
                {
                    CatalogPartRowGeneral rowg = row as CatalogPartRowGeneral;
                    if (rowg != null)
                    {
                        resultKeyId = rowg.PropertyNameValues["PnPID"].ToString();
                        break;
                    }
                }
            }

            if (resultKeyId != null)
            {
                ArrayList expectedSelectedSizeIds = new ArrayList();
                expectedSelectedSizeIds.Add(resultKeyId);

                resultSelectionChange = SetSelectedItem("PnPID", expectedSelectedSizeIds);
            }
            return resultSelectionChange;
        }

        private bool SetSelectedItem(string PropertyName, ArrayList PropertyValues)
        {
            if (m_CatalogListView == null)
            {
                return false;
            }

            return m_CatalogListView.SetSelectedItem(PropertyName, PropertyValues);
        }

        /// <summary>
        /// A catalog tab with a path raises eSwitchCatalog with that path, and a catalog tab
        /// without a path clears the current catalog. A non-catalog item or no selection raises
        /// eCatalogCleared with null data.
        /// </summary>
        private void CatalogTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CatalogTabItem catalogItem = CatalogTabs.SelectedItem as CatalogTabItem;
            if (catalogItem != null)
            {
                string catlogPath = catalogItem.FilePath;
                if (string.IsNullOrEmpty(catlogPath))
                {
                    m_CurCatalogFileObject = null;
                    return;
                }
                StringData sd = new StringData(catlogPath);
                m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.eSwitchCatalog, sd));
            }
            else
            {
                m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.eCatalogCleared, null));
            }
        }

        /// <summary>
        /// Part row ids of the selection are used first; when there are none, it falls back to the
        /// ids resolved by family. Without a catalog it returns an empty list, and Helper turns the
        /// ids into transfer parts from the repository.
        /// </summary>
        public ArrayList GetSelectedPartsToAddToSpec()
        {
            ArrayList selected_rows = new ArrayList();
            if (m_CurCatalogFileObject == null)
            {
                return selected_rows;
            }
            PnPRowIdArray selected_pnpids = GetSelectedPartRowIds();
            if (selected_pnpids == null || selected_pnpids.Count == 0)
            {
                selected_pnpids = GetSelectedPartsByFamily();
            }
            return Helper.GetTransferPartsFromPnPIds(selected_pnpids, m_CurCatalogFileObject.PartsRepository);
        }
        
        #region Multi-Selection
        /// <summary>
        /// In the family view it resolves ids by family, in the size view from the selected rows.
        /// Each id is looked up in the repository and ids with no part are skipped. Exceptions are
        /// logged, and whatever was collected so far is returned.
        /// </summary>
        public List<Part> GetSelectedPartsToRemove()
        {
            var selected_part_list = new List<Part>();
            using var lg = new UnifiedLogger();
            try
            {
                PnPRowIdArray selected_pnpids;
                if (IsGroup)
                {
                    selected_pnpids = GetSelectedPartsByFamily();
                }
                else
                {
                    selected_pnpids = GetSelectedPartRowIds();
                }

                if (selected_pnpids == null)
                {
                    return selected_part_list;
                }
                if (selected_pnpids.Count == 0)
                {
                    return selected_part_list;
                }
                foreach (int nPnPId in selected_pnpids)
                {
                    var part = m_CurCatalogFileObject.PartsRepository.FindPart(nPnPId);
                    if (part != null)
                    {
                        selected_part_list.Add(part);
                    }
                }
            }
            catch (Exception ex) 
            {
                lg.WithValue("Failed to fetch selected part.", "");
                lg.Error = ex;
            }
            return selected_part_list;
        }
        #endregion Multi-Selection

        /// <summary>
        /// GetSelectedList runs before the null check, so the last-selected entry is updated even
        /// when null is returned here.
        /// </summary>
        private PnPRowIdArray GetSelectedPartsByFamily()
        {
            ArrayList SelectedRows = GetSelectedList();
            if(m_CurCatalogFileObject == null)
            {
                return null;
            }
            return Helper.GetSelectedPartIdsByFamilyGuid(SelectedRows, m_CurCatalogFileObject.PartsRepository);
        }

        private PnPRowIdArray GetSelectedPartRowIds()
        {
            ArrayList SelectedRows = GetSelectedList();
            if (m_CurCatalogFileObject == null)
            {
                return null;
            }
            return Helper.GetSelectedPartIds(SelectedRows, m_CurCatalogFileObject.PartsRepository);
        }

        /// <summary>
        /// Returns null with no selection, true as soon as two non-null rows differ in part family
        /// id, and false otherwise. Rows with ids A, A, B return true at the third row; an empty
        /// first id is replaced by the next row's id.
        /// </summary>
        public bool? IsMultiPartFamiliesSelected()
        {
            ArrayList SelectedRows = GetSelectedList();
            if (SelectedRows == null || SelectedRows.Count == 0)
            {
                return null;
            }
            string tempid = string.Empty;
            foreach (CatalogPartRow row in SelectedRows)
            {
                if (row != null)
                {
                    if (string.IsNullOrEmpty(tempid))
                    {
                        tempid = row.PropertyValue("PartFamilyId").ToString();
                    }
                    else
                    {
                        if (tempid != row.PropertyValue("PartFamilyId").ToString())
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the long description of the first selected row that has a non-empty one, or an
        /// empty string.
        /// </summary>
        public string GetSelectedPartFamilyName()
        {
            string PartFamilyName = string.Empty;
            ArrayList SelectedRows = GetSelectedList();
            if (SelectedRows == null || SelectedRows.Count == 0)
            {
                return PartFamilyName;
            }
            foreach (CatalogPartRow row in SelectedRows)
            {
                if (row != null)
                {
                    PartFamilyName = row.PropertyValue(HelperUtils.PartFamilyLongDesc).ToString();
                    if (!string.IsNullOrEmpty(PartFamilyName)) break;
                }
            }
            return PartFamilyName;
        }

        /// <summary>
        /// Returns the part family id of the first selected row that has a non-empty one, or an
        /// empty string.
        /// </summary>
        public string GetSelectedPartFamilyGUID()
        {
            string PartFamilyGUID = string.Empty;
            ArrayList SelectedRows = GetSelectedList();
            if (SelectedRows == null || SelectedRows.Count == 0)
            {
                return PartFamilyGUID;
            }
            foreach (CatalogPartRow row in SelectedRows)
            {
                if (row != null)
                {
                    PartFamilyGUID = row.PropertyValue("PartFamilyId").ToString();
                    if (!string.IsNullOrEmpty(PartFamilyGUID))
                        break;
                }
            }
            return PartFamilyGUID;
        }
        public ArrayList GetPrintElement(double Width, double Height)
        {
            return this.m_CatalogListView?.GetPrintElement(Width, Height);
        }

        #region User Actions

        public bool CanCopy()
        {
            return CanCopyCatalogParts();
        }

        /// <summary>
        /// determine if parts selected in catalog table can be copied to the clipboard
        /// </summary>
        /// <returns></returns>
        private bool CanCopyCatalogParts()
        {
            if (m_CatalogListView == null)
                return false;

            var elem = FocusManager.GetFocusedElement(m_CatalogListView);

            // check for visibility of the catalog table
            if (m_CatalogListView.Visibility == Visibility.Visible)
            {
                ArrayList selectedRows = m_CatalogListView.GetSelectedList();
                if (selectedRows == null)
                    return false;

                return (selectedRows.Count > 0);
            }

            return false;
        }

        /// <summary>
        /// Copies only while the view is visible; otherwise it does nothing.
        /// </summary>
        public void PerformCopy()
        {
            if (m_CatalogListView == null)
                return;

            // set parts to clipboard
            if (m_CatalogListView.Visibility == Visibility.Visible)
            {
                CopyCatalogParts();
            }
        }

        /// <summary>
        /// Places the selected family ids on the clipboard as a catalog-rows block whose owner is
        /// the source catalog's file name. CanPasteCatalogRows later reads the content back as JSON
        /// and looks the owner up by that name.
        /// </summary>
        private void CopyCatalogParts()
        {
            var familyIds = GetSelectedPartFamilyIds();
            if (familyIds == null || familyIds.Count == 0)
                return;
            ClipboardPartBlock clippart = new ClipboardPartBlock();
            clippart.BlockType = ClipboardPartBlock.PartBlockType.tCatalogRows;
            clippart.DataContent = familyIds;
            clippart.OwnerName = m_CurCatalogFileObject.FileName;
            ClipboardHelper.SetDataObject(clippart);
        }

        /// <summary>
        /// determines if part families can be pasted from the clipboard
        /// </summary>
        /// <returns></returns>
        public bool CanPaste()
        {
            return CanPasteCatalogRows();
        }

        /// <summary>
        /// Pasting needs a visible view, a current catalog and a clipboard block of catalog-row
        /// type. Its content must deserialize to a family id list, and its owner file must resolve
        /// to an open catalog. Any exception along the way yields false.
        /// </summary>
        private bool CanPasteCatalogRows()
        {
            if (m_CatalogListView == null)
                return false;

            if (m_CatalogListView.Visibility != Visibility.Visible)
                return false;

            if (m_CurCatalogFileObject == null)
                return false;

            try
            {
                if (ClipboardHelper.GetDataObject(out var blockData) && blockData != null && blockData.BlockType == ClipboardPartBlock.PartBlockType.tCatalogRows)
                {
                    var pfids = JsonSerializer.Deserialize<List<PartFamilyIdDesc>>(blockData.DataContent.ToString());
                    if (pfids == null)
                    {
                        return false;
                    }
                    CatalogFileObject ownerCFO = CatalogFileCollection.GetCatalogFileObject(blockData.OwnerName);
                    if (ownerCFO == null)
                    {
                        return false;
                    }

                    return true;
                }
            }
            catch
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Only raises eDuplicatePartFamily with empty data while the view is visible; the
        /// duplication itself is carried out by whoever handles that event.
        /// </summary>
        public void PerformPaste()
        {
            if (m_CatalogListView != null && m_CatalogListView.Visibility == Visibility.Visible)
            {
                RootEventArgsData argu = new RootEventArgsData();
                m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.eDuplicatePartFamily, argu));
            }
        }
        #endregion User Actions

        /// <summary>
        /// Clones every part of the family into the destination repository, optionally giving each
        /// clone a new long description. It recreates valve actuator map entries for valve bodies,
        /// copies block content for block-based parts and copies the family image. It returns the
        /// new family guid taken from the first clone, so the clone must return at least one part.
        /// Failures in the block and image steps are logged, not thrown.
        /// </summary>
        private string CopyPartFamilyTo(CatalogFileObject srccat, CatalogFileObject dstcat, string PartFamilyGUID, string newLongDesc)
        {
            // Filled by the clone with new part guid to source part guid, case-insensitive; the
            // block copy below looks up the source entry by each new guid.
            Dictionary<string, string> partGuidMapping = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Part[] parts = srccat.PartsRepository.ClonePartsFamilyTo(PartFamilyGUID, dstcat.PartsRepository, partGuidMapping);
            bool bBlockBased = false;
            string PartType = string.Empty;
            string newPartFamilyGuid = string.Empty;
            foreach (Part part in parts)
            {
                if (!string.IsNullOrEmpty(newLongDesc))
                {
                    part["PartFamilyLongDesc"] = newLongDesc;
                }
                var domainField = part.Geometry.Domain;
                // One part in the BLK domain marks the whole family as block-based.
                if (domainField == "BLK")
                {
                    bBlockBased = true;
                }
                dstcat.PartsRepository.AddPart(part);
            }
            newPartFamilyGuid= parts[0].PartFamilyID;
            PartType = parts[0].PartType;
            if (parts[0].PartType == HelperUtils.ValveBody)
            {
                // Entries are read from the source family and recreated with ValvePartFamilyId
                // pointing to the new family, keeping the actuator size and nominal diameter
                // range.
                var mapmentries = srccat.PartsRepository.SelectValveActuatorMapEntries(new Guid(PartFamilyGUID));
                foreach (ValveActuatorMapEntry mapentry in mapmentries)
                {
                    Part newpart = dstcat.PartsRepository.NewPart("ValveActuatorMap");
                    newpart["ActuatorPartSizeId"] = mapentry.ActuatorSizeRecordId;
                    newpart["ValvePartFamilyId"] = new Guid(newPartFamilyGuid);
                    newpart["NominalUnit"] = mapentry.NdFrom.Units;
                    newpart["ValveNominalDiameterFrom"] = mapentry.NdFrom.Value;
                    newpart["ValveNominalDiameterTo"] = mapentry.NdTo.Value;
                    dstcat.PartsRepository.AddPart(newpart);
                }
            }
            if (bBlockBased)
            {
                using var lg = new UnifiedLogger();
                try
                {
                    using (BlockbasedPartFamily srcblock = new BlockbasedPartFamily(srccat.PartsRepository, PartFamilyGUID, false))
                    {
                        using (BlockbasedPartFamily dstblock = new BlockbasedPartFamily(dstcat.PartsRepository, newPartFamilyGuid, true))
                        {
                            // Only BLK-domain parts get their block copied, each from the source
                            // part it was cloned from; Accept is called once after all of them are
                            // assigned.
                            foreach (var p in parts)
                            {
                                if (p.Geometry.Domain == "BLK")
                                {
                                    string toPartGuid = p.PartGuid;
                                    dstblock[toPartGuid] = srcblock[partGuidMapping[toPartGuid]];
                                }
                            }
                            dstblock.Accept();
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    lg.WithValue("Failed to copy block based content <{0}>", ex.Message);
                    lg.Error = ex;
                }
            }
            using (var lg = new UnifiedLogger())
            {
                try
                {
                    // The content adapter is picked by the first part's geometry domain, and the
                    // image is copied from the source family and file to the new family and file
                    // under the same part type.
                    string domain = parts[0].Geometry.Domain;
                    if (!string.IsNullOrEmpty(domain))
                    {
                        PnP3dContentManager contMgr = PnP3dContentManager.getContentManager();
                        if (contMgr != null)
                        {
                            PnP3dContentAdapter adapId = contMgr.findAdapterByContentDomain(domain);
                            if (adapId != null)
                            {
                                adapId.MakePartFamilyImageCopy(PartType, PartFamilyGUID, srccat.FileName, PartType, newPartFamilyGuid, dstcat.FileName);
                            }
                        }
                    }
                }
                catch (System.Exception kvex)
                {
                    lg.WithValue("Duplicate Family image failed", kvex.Message);
                    lg.Error = kvex;
                }
            }
            return newPartFamilyGuid;
        }

        public void RefreshPartFamilyInCatalogListView(CatalogFileObject CFO, Dictionary<FilterType, string> FilterDict, string[] familyIds)
        {
            ArrayList alFamilyNumbers = new ArrayList();
            // The string ids are only wrapped in an ArrayList for the overload below.
            alFamilyNumbers.AddRange(familyIds);
            RefreshPartFamiliesInCatalogListView(CFO, FilterDict, alFamilyNumbers);
        }

        public void RefreshPartFamiliesInCatalogListView(CatalogFileObject CFO, Dictionary<FilterType, string> FilterDict, ArrayList familyIds)
        {
            // Nothing is refreshed until a view exists.
            if (m_CatalogListView != null)
            {
                bool bGroup = this.CatalogTabType == CatalogTabType.eFamily;
                RefreshCatalogListView(CFO, FilterDict, bGroup, familyIds);
            }
        }

        /// <summary> Must be after the set of the other arguments </summary>
        public void RefreshCatalogListView(CatalogFileObject CFO
                    , Dictionary<FilterType, string> FilterDict
                    , bool bGroup = true, ArrayList familyIds = null,
                    bool setSelection = true, bool retainFilter = false,
                    bool forceRefreshAllData = false)
        {
            // Three paths. A cached view with family ids gets just those families fetched and
            // merged in. A cached view without ids is reused, with the last selected family merged
            // back if it is missing. Otherwise, or with forceRefreshAllData, a new view is built,
            // optionally carrying over the old view's column filters and sorter. Then every grid
            // child is hidden except the active view, the full list is recorded when unfiltered,
            // and the selection is restored.
            using var lg = new UnifiedLogger();
            // The wait cursor is reset in the finally block even when an exception is logged.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                if (CFO != null)
                {
                    Action action = null;
                    var activeViewKey = $"{CFO.FileName}_{bGroup}";
                    if (m_cataloglistvews.ContainsKey(activeViewKey) && !forceRefreshAllData)
                    {
                        if (familyIds != null && familyIds.Count > 0)
                        {
                            if (FilterDict == null)
                            {
                                FilterDict = new Dictionary<FilterType, string>();
                            }
                            else
                            {
                                // A copy, so the caller's dictionary (the shared size filter) is
                                // left without the family ids.
                                FilterDict = new Dictionary<FilterType, string>(FilterDict);
                            }

                            foreach (var familyId in familyIds)
                            {
                                // Each id is added to the list, comma separated.
                                FilterDict[FilterType.PartfamilyGUIDList] = FilterDict.TryGetValue(FilterType.PartfamilyGUIDList, out string guids) ? guids + "," + familyId : familyId.ToString();
                            }

                            // Rows are fetched for the listed families only, within any size range
                            // present in the copied filter.
                            var data = GetAllRows(CFO, FilterDict, bGroup);
                            var view = m_cataloglistvews[activeViewKey];
                            // A cached view with no data takes the fetched rows as its whole data
                            // set.
                            if (view.Data == null)
                            {
                                view.SetDataContext(data, false, setSelection);
                                m_CatalogListView.RefreshListView();
                            }
                            else
                            {
                                // Only the pair from the last id survives the loop, and that pair
                                // is what the event and last-selected update below use.
                                CatalogPartRowGeneral newrow = null, updatedrow = null;
                                foreach (var newid in familyIds)
                                {
                                    (newrow, updatedrow) = AddOrReplacePartFamilyRow(newid, data.CatalogPartRows, view, bGroup);
                                }
                                // Sends the replaced row and the new row so column filter value
                                // lists can be updated; the flag is true in the size view.
                                this.m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.eColumnFilterSourceUpdate, new ColunmFilterSourceUpdateData(newrow, updatedrow, m_CatalogTabType == CatalogTabType.eSize)));
                                var lastselectedItems = m_CatalogListView.GetSelectedList();
                                m_CatalogListView.RefreshListView();
                                // The merged family becomes the catalog's last selection, so the
                                // selection step at the end selects it.
                                m_lastSelected[m_CurCatalogFileObject.FileName] = updatedrow.PropertyNameValues[HelperUtils.PartFamilyId].ToString();
                                // The search box is cleared only when no row was replaced and the
                                // selection before the refresh was empty or a single block-based
                                // row.
                                if (newrow == null && (lastselectedItems.Count == 0 || (lastselectedItems.Count == 1 && (lastselectedItems[0] as CatalogPartRow).SpecialRowType == SpecialRowType.eBlockBasedRow)))
                                {
                                    this.ClearSearchBox();
                                }
                            }
                        }
                        else
                        {
                            var view = m_cataloglistvews[activeViewKey];

                            // A cached view may lack the last selected family, for example when
                            // that family was added after the view was built.
                            if (m_lastSelected.TryGetValue(m_CurCatalogFileObject.FileName, out string lastSeleted) && !string.IsNullOrEmpty(lastSeleted))
                            {
                                var existLastSelected = view.Data.CatalogPartRows.Cast<object>().Any(c => ((CatalogPartRowGeneral)c).PropertyNameValues[HelperUtils.PartFamilyId].ToString() == lastSeleted);
                                if (!existLastSelected)
                                {
                                    var newdata = GetAllRows(CFO, FilterDict, bGroup);
                                    (CatalogPartRowGeneral newrow, _) = AddOrReplacePartFamilyRow(lastSeleted, newdata.CatalogPartRows, view, bGroup);

                                    // SetDataContext is deferred to the action, which runs only
                                    // after the view has been made visible below.
                                    action = () => view.SetDataContext(newdata, false, setSelection, true);
                                }
                            }
                            m_CatalogListView = view;
                        }
                    }
                    else
                    {
                        // With forceRefreshAllData, the stale view under the same key leaves the
                        // grid before the new one replaces it in the cache.
                        if (m_cataloglistvews.ContainsKey(activeViewKey))
                        {
                            CatalogListGrid.Children.Remove(m_cataloglistvews[activeViewKey]);
                        }
                        var data = GetAllRows(CFO, FilterDict, bGroup);

                        var isSizeView = m_CatalogTabType == CatalogTabType.eSize;
                        CatalogListView newlistview = new Autodesk.ProcessPower.PnP3dCustomControlLibrary.CatalogListView(CFO.FileName, m_SnCManager, CatalogListView.ParentType.Catalog, isSizeView);

                        // The filter button starts disabled; CreateFilterItems updates it through
                        // UpdateFilterButtonStatus.
                        newlistview.FilterButtonStatus = FilterButtonStatus.Disable;


                        Dictionary<string, string> colmFilters = null;
                        ListViewCustomComparer colmnSorter = null;
                        // At this point m_CatalogListView is still the view being replaced, so its
                        // settings must be read before the assignment below.
                        if (retainFilter && m_CatalogListView != null)
                        {
                            if (m_CatalogListView.ColumnCtrlsVisibility == Visibility.Visible)
                            {
                                newlistview.ColumnCtrlsVisibility = Visibility.Visible;
                            }
                            (colmFilters, colmnSorter) = m_CatalogListView.GetColumnFilterSorter();
                            newlistview.SetColumnHeaderSettings(colmnSorter, colmFilters);
                        }

                        m_CatalogListView = newlistview;
                        newlistview.SetDataContext(data, false, setSelection);
                        m_cataloglistvews[activeViewKey] = newlistview;
                    }
                    Keyboard.ClearFocus();
                    // The grid works as a stack of cached views: all are collapsed, and only the
                    // active one is added once and shown.
                    foreach (var item in this.CatalogListGrid.Children)
                    {
                        (item as UIElement).Visibility = Visibility.Collapsed;
                    }
                    if (!this.CatalogListGrid.Children.Contains(m_CatalogListView))
                    {
                        this.CatalogListGrid.Children.Add(m_CatalogListView);
                    }
                    m_CatalogListView.Visibility = Visibility.Visible;
                    action?.Invoke();
                }
                else
                {
                    Keyboard.ClearFocus();
                    foreach (var item in this.CatalogListGrid.Children)
                    {
                        (item as UIElement).Visibility = Visibility.Collapsed;
                    }
                }

                // The full list is recorded only from an unfiltered build, and only the first time
                // for each catalog file.
                if (FilterDict == null || FilterDict.Count <= 0)
                {
                    if (this.m_fullListItemDic == null)
                    {
                        this.m_fullListItemDic = new Dictionary<string, ArrayList>();
                    }

                    if (!this.m_fullListItemDic.ContainsKey(CFO?.FileName))
                    {
                        this.m_fullListItemDic[CFO.FileName] = m_CatalogListView?.GetAllListItems();
                    }
                }
            }
            catch (System.Exception ex)
            {
                lg.Error = ex;
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

            // Runs after the cursor is reset: the last selected family is selected if one is
            // recorded, an empty entry selects the first row, and a missing entry leaves the
            // selection alone.
            if (m_CurCatalogFileObject != null && m_lastSelected.TryGetValue(m_CurCatalogFileObject.FileName, out string lastselectedId))
            {
                if (!string.IsNullOrEmpty(lastselectedId))
                {
                    SetSeletedItem(new ArrayList { lastselectedId });
                } else
                {
                    SetSeletedItem();
                }
            }
        }
        
        /// <summary>
        /// Merges freshly fetched rows for one family into a view's row list. If the family is
        /// present, the family view replaces the first row of that family in place, and the size
        /// view replaces each row whose PnPID matches a new row; block-based rows are never
        /// replaced. If absent, new rows whose family id (family view) or PnPID (size view) is not
        /// already present are appended. Returns the replaced row and the last new row placed.
        /// </summary>
        private (CatalogPartRowGeneral PreviousDefaultRow, CatalogPartRowGeneral NewDefaultRow) AddOrReplacePartFamilyRow(object id,
            ArrayList newrows, CatalogListView view, bool isGroup)
        {
            var data = view.Data?.CatalogPartRows;
            IEnumerable<CatalogPartRowGeneral> existingrows = null;
            List<CatalogPartRowGeneral> listdata = new List<CatalogPartRowGeneral>();
            CatalogPartRowGeneral replacedRow = null, UpdatedRow = null;
            if (data != null)
            {
                // The copy keeps the same order as data, so an IndexOf in listdata gives the
                // position to overwrite in data.
                foreach (CatalogPartRowGeneral item in data)
                {
                    listdata.Add(item);
                }
                // Evaluated lazily over listdata, which is never modified, so it stays consistent
                // while data is being changed.
                existingrows = listdata.Where(x => (x as CatalogPartRow).PropertyNameValues[HelperUtils.PartFamilyId].ToString() == id.ToString());
            }

            if (existingrows?.Count() > 0)
            {
                replacedRow = existingrows.First();
                if (isGroup)
                {
                    var preclickedfamilyid = (replacedRow as CatalogPartRow).PropertyNameValues[HelperUtils.PartFamilyId].ToString();
                    foreach (CatalogPartRowGeneral newRow in newrows)
                    {
                        if ((newRow as CatalogPartRow).PropertyNameValues[HelperUtils.PartFamilyId].ToString() == preclickedfamilyid && (replacedRow as CatalogPartRow).SpecialRowType != SpecialRowType.eBlockBasedRow)
                        {
                            int indexall = listdata.IndexOf(replacedRow);
                            data[indexall] = newRow;
                            UpdatedRow = newRow;
                            break;
                        }
                    }
                }
                else
                {
                    var preclickedfamilyid = (replacedRow as CatalogPartRow).PropertyNameValues[HelperUtils.PartFamilyId].ToString();
                    foreach (CatalogPartRowGeneral newRow in newrows)
                    {
                        if ((newRow as CatalogPartRow).PropertyNameValues[HelperUtils.PartFamilyId].ToString() == preclickedfamilyid && (replacedRow as CatalogPartRow).SpecialRowType != SpecialRowType.eBlockBasedRow)
                        {
                            // In the size view a new row replaces only the existing row of that
                            // family with the same PnPID.
                            var prepnpid = existingrows.FirstOrDefault(c => (c as CatalogPartRow).PropertyNameValues["PnPID"].ToString() == (newRow as CatalogPartRow).PropertyNameValues["PnPID"].ToString());
                            if (prepnpid != null)
                            {
                                replacedRow = prepnpid;
                                int indexall = listdata.IndexOf(prepnpid);
                                data[indexall] = newRow;
                                UpdatedRow = newRow;
                            }
                        }
                    }

                }
            }
            else if (data == null)
            {
                // When the view has no row list yet, the fetched list becomes it.
                view.Data.CatalogPartRows = newrows;
            }
            else
            {
                if (isGroup)
                {
                    // Ids come from the snapshot in listdata, so only rows present before the
                    // merge are used for the duplicate check.
                    var tempids = listdata.Select(c => c.PropertyNameValues[HelperUtils.PartFamilyId].ToString());
                    foreach (CatalogPartRowGeneral newRow in newrows)
                    {
                        var pliids = newRow.PropertyNameValues[HelperUtils.PartFamilyId].ToString();
                        if (tempids.Any(c => c == pliids))
                        {
                            continue;
                        }
                        data.Add(newRow);
                        UpdatedRow = newRow;
                    }
                }
                else
                {
                    var tempids = listdata.Select(c => c.PropertyNameValues["PnPID"].ToString());
                    foreach (CatalogPartRowGeneral newRow in newrows)
                    {
                        var pliids = newRow.PropertyNameValues["PnPID"].ToString();
                        if (tempids.Any(c => c == pliids))
                        {
                            continue;
                        }
                        data.Add(newRow);
                        UpdatedRow = newRow;
                    }
                }
            }
            return (replacedRow, UpdatedRow);
        }
        /// <summary>
        /// Raises a progress message, then builds the filter strings and the part and port column
        /// lists for the grouped or expanded layout, and fetches the rows. Returns null without a
        /// catalog.
        /// </summary>
        private CatalogListViewData GetAllRows(CatalogFileObject CFO, Dictionary<FilterType, string> FilterDict, bool bGroup)
        {
            if (CFO == null)
            {
                return null;
            }

            m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.eSetProgress,
                                                    new StringData(Properties.Resources.IDS_PROGRESS_POPULATINGCE)));

            var engItemsString = HelperUtils.EngineeringItems;
            var pnpClassName = HelperUtils.PnPClassName;
            var filterString = Helper.GetFilterString(FilterDict);
            var portFilterString = Helper.GetFilterStringForPort(FilterDict);
            StringCollection partPropertyNames = new StringCollection();
            StringCollection portPropertyNames = new StringCollection();

            if (bGroup)
            {
                Helper.GetGroupCatalogPartsListProperties(FilterDict, ref partPropertyNames, ref portPropertyNames, CFO);
            }
            else
            {
                Helper.GetExpandCatalogPartsListProperties(FilterDict, ref partPropertyNames, ref portPropertyNames, CFO);
            }

            return CatalogHelper.FetchRowArray(CFO.PartsRepository, CFO.FileName, engItemsString, pnpClassName, filterString, portFilterString, partPropertyNames, portPropertyNames, bGroup);
        }

        public void ClearSearchBoxFilters()
        {
            m_CatalogListView?.ResetSearchBoxFilters();
        }

        /// <summary>
        /// isSwitchingCatalog is to avoid reruning the filter after the switching
        /// </summary>
        /// <param name="isSwitchingCatalog"></param>
        private void ClearSearchBox(bool isSwitchingCatalog = false)
        {
            if (isSwitchingCatalog)
            {
                this.SearchBox.TextChanged -= SearchBox_TextChanged;
            }
            // Clears the text and the view's search filters, shows the prompt and hides the clear
            // button.
            this.SearchBox.Text = "";

            ClearSearchBoxFilters();

            this.PromptMessage.Visibility = Visibility.Visible;
            this.ClearButton.Visibility = Visibility.Collapsed;
            // Focus moves to the property combo, away from the search box.
            this.PropertyFilter.Focus();

            if (isSwitchingCatalog)
            {
                this.SearchBox.TextChanged += SearchBox_TextChanged;
            }
        }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every text change updates the prompt and runs the filter again.
            PromptMessage.Visibility = string.IsNullOrEmpty(SearchBox.Text) ? Visibility.Visible : Visibility.Collapsed;
            RunFilter();
        }

        private void SearchBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if(this.SearchBox.Text == "")
            {
                this.PromptMessage.Visibility = Visibility.Visible;
                this.ClearButton.Visibility = Visibility.Collapsed;
            }
        }

        private void SearchBox_GotFocus(object sender, RoutedEventArgs e)
        {
            this.PromptMessage.Visibility = Visibility.Collapsed;
            this.ClearButton.Visibility = Visibility.Visible;
        }
        public void SaveSettings()
        {
            m_CatalogListView?.SaveColumnSetting();
        }
        private void PropertyFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changing the property refilters only when there is text to search for.
            if (!string.IsNullOrEmpty(SearchBox.Text))
            {
                RunFilter();
            }
        }

        public void ClearAllFilters()
        {
            // Addresses the current catalog's view for the current view type, so a current catalog
            // is required.
            var key = $"{m_CurCatalogFileObject.FileName}_{this.CatalogTabType == CatalogTabType.eFamily}";
            if (m_cataloglistvews.ContainsKey(key))
            {
                var view = m_cataloglistvews[key];
                
                // Temporarily unregister to prevent redundant filter execution
                this.SearchBox.TextChanged -= SearchBox_TextChanged;
                this.PropertyFilter.SelectionChanged -= PropertyFilter_SelectionChanged;
                view.ResetAllFilters();
                this.SearchBox.Text = String.Empty;
                this.PropertyFilter.SelectedIndex = 0;
                // Re-register event handlers
                this.PropertyFilter.SelectionChanged += PropertyFilter_SelectionChanged;
                this.SearchBox.TextChanged += SearchBox_TextChanged;
            }
        }

        private void RunFilter()
        {
            if (m_CatalogListView == null)
            {
                return;
            }
            // The Tag holds the property name, not the displayed title; with no selected entry
            // nothing is filtered.
            var key = (PropertyFilter.SelectedItem as ComboBoxItem)?.Tag?.ToString(); ;
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            
            m_CatalogListView.FilterRowsBySearchBoxRegex(key, SearchBox.Text);
        }

        private void SetSeletedItem(ArrayList familyIds = null)
        {
            if (m_CatalogListView == null)
            {
                return;
            }
            // The given ids are matched in the PartFamilyId column; without ids the first row is
            // selected.
            if (familyIds != null && familyIds.Count > 0)
            {
                m_CatalogListView.SetSelectedItem("PartFamilyId", familyIds);
            }
            else
            {
                m_CatalogListView.SetSelectedItemIndex(0);
            }
        }

        /// <summary>
        /// Duplicte does the hop, short long-> size name -> short long again.
        /// So we need to make sure if the user selected Size before duplicating
        /// the filter should be set back to All.
        /// </summary>
        public void SetPropertyFilterByDuplicate()
        {
            if (string.IsNullOrEmpty(SearchBox.Text))
            {
                return;
            }

            var key = (PropertyFilter.SelectedItem as ComboBoxItem)?.Tag?.ToString(); ;
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            // Only an "all" or family long description filter gets its search cleared; any other
            // property keeps its text.
            if (key == "all" || key == HelperUtils.PartFamilyLongDesc)
            {
                ClearSearchBox(isSwitchingCatalog: true);
            }
        }

        #region tab controls
        private void FamilySizeButton_MouseDown(object sender, RoutedEventArgs e)
        {
            using var lg = new UnifiedLogger();
            try
            {
                var oldtype = this.m_CatalogTabType;
                var newType = GetCatalogTabType(e);

                // Only re-arrange the property filter and toggle if there is a change
                if (oldtype != newType)
                {
                    HandleCatalogTabChange(newType);
                }
            }
            catch (System.Exception ex)
            {
                lg.Error = ex;
            }

        }

        /// <summary>
        /// The type must be set before RefreshView, because the view key and filter list depend on
        /// it; the highlight is cleared and reapplied around the change.
        /// </summary>
        private void HandleCatalogTabChange(CatalogTabType type)
        {
            ClearTabBtnHighlights();
            m_CatalogTabType = type;
            HighlightTab(m_CatalogTabType);
            BooleanData bData = new BooleanData(m_CatalogTabType == CatalogTabType.eFamily);
            m_SnCManager.RaiseEvent(this,
                new SpecAndCatalog_EventArgs(SnCEventType.eSwitchCatalogView, bData));
            RefreshView();
        }

        private void ClearTabBtnHighlights()
        {
            this.FamilyTab.Background = Brushes.White;
            this.SizeTab.Background = Brushes.White;
            this.FamilyTab.BorderBrush = (SolidColorBrush)FindResource("MainTab.Border");
            this.SizeTab.BorderBrush = (SolidColorBrush)FindResource("MainTab.Border");
        }

        private void HighlightTab(CatalogTabType type)
        {
            switch (type)
            {
                case CatalogTabType.eFamily:
                    this.FamilyTab.Background = (SolidColorBrush)FindResource("Background.Select");
                    this.FamilyTab.BorderBrush = (SolidColorBrush)FindResource("Border.Select");
                    break;
                case CatalogTabType.eSize:
                    this.SizeTab.Background = (SolidColorBrush)FindResource("Background.Select");
                    this.SizeTab.BorderBrush = (SolidColorBrush)FindResource("Border.Select");

                    break;
            }
        }

        private CatalogTabType GetCatalogTabType(RoutedEventArgs e)
        {
            // Only an element named SizeTab selects the size view; anything else, including a
            // missing source, selects the family view.
            var rawElement = e.Source as FrameworkElement;
            if (rawElement == null)
                return CatalogTabType.eFamily;

            if (rawElement.Name == "SizeTab")
            {
                return CatalogTabType.eSize;
            }

            return CatalogTabType.eFamily;
        }
        #endregion tab controls

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            // The clear runs with TextChanged detached, so the filter runs exactly once here, with
            // the empty text.
            ClearSearchBox(isSwitchingCatalog: true);
            RunFilter();
        }

        public List<MenuItemModel> CatalogNames
        {
            get { return (List<MenuItemModel>)GetValue(CatalogNamesProperty); }
            set { SetValue(CatalogNamesProperty, value); }
        }

        /// <summary>
        /// Opens the button's context menu to its right, adding the fixed open-catalog entry the
        /// first time. That entry raises eAddCatalog without asking the parent first, unlike
        /// AddCatalogBtn_Click.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
            {
                ContextMenu cm = ContextMenuService.GetContextMenu(sender as DependencyObject);
                if(cm == null)
                {
                    return;
                }
                if (CatalogNames.FirstOrDefault(c => c.Header == Properties.Resources.IDS_OPEN_CATALOG) is null)
                {
                    CatalogNames.Add(new MenuItemModel { Header = Properties.Resources.IDS_OPEN_CATALOG, IsFixed = true, Command = new MenuItemCommand((catalog) =>
                    {
                        RootEventArgsData eventargsdata = new RootEventArgsData();
                        m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.eAddCatalog, eventargsdata));
                    }) });
                }
                cm.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
                cm.PlacementTarget = e.OriginalSource as UIElement;
                cm.StaysOpen = true;
                cm.IsOpen = true;
        }

        private void AddCatalogBtn_Click(object sender, RoutedEventArgs e)
        {
            if(m_parent != null && m_parent.CheckBeforeSwichingCatalog())
            {
                RootEventArgsData eventargsdata = new RootEventArgsData();
                m_SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.eAddCatalog, eventargsdata));
            }
        }

        /// <summary>
        /// Mouse presses on a tab are swallowed unless they land inside a Button.
        /// </summary>
        private void TabItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var buttonAncestor = UIUtils.FindVisualParent<Button>(e.OriginalSource as DependencyObject);
            if (buttonAncestor != null)
            {
                return;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Escape empties a non-empty search box and is marked handled even when the box is already
        /// empty; other keys pass through.
        /// </summary>
        private void SearchBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var box = sender as TextBox;
            if (box == null)
            {
                return;
            }
            if (e.Key != Key.Escape)
            {
                return;
            }
            try
            {
                if (!string.IsNullOrEmpty(box.Text))
                {
                    box.Text = string.Empty;
                    this.PromptMessage.Visibility = Visibility.Collapsed;
                    this.ClearButton.Visibility = Visibility.Visible;
                }
            }
            catch
            {
            }
            e.Handled = true;
        }

        /// <summary>
        /// Calculate will exceed RenderSizeWidth happeds for all the tabItems(not UI visible).
        /// Collapse the tabs if it exceeds.
        /// </summary>
        private void CheckCatalogTabItemVisibility()
        {
            if (!m_refreshCatalogTabItem)
            {
                return;
            }
            // The space for tabs runs from the tab strip's left edge to the size filter panel,
            // less 10. If the transform fails, the grid width minus 630 is used instead.
            double maxWidth, currentWidth = 0.0;
            // Get the render size of the parent grid that holds the property filter and view selection button
            try
            {
                var topRexLeft = this.CatalogTabs.TransformToAncestor(this).Transform(new Point(0, 0));
                maxWidth= this.SizeFilterandSpecOverridesPanel.TransformToAncestor(this).Transform(new Point(0, 0)).X - topRexLeft.X - 10;// we left a grid line as margin
            }
            catch(System.Exception)
            {
                maxWidth = this.catalogtabgrid.ActualWidth - 630;
            }
            
            // The add button is expected to be the last item; when it is not a TabItem, nothing is
            // measured.
            var addbtn = this.CatalogTabs.Items[CatalogTabs.Items.Count - 1] as TabItem;// addbtn
            if (addbtn == null)
            {
                return;
            }
            addbtn.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            // The add button's width is reserved first, so it always fits.
            currentWidth += addbtn.DesiredSize.Width;

            bool firstFind = true;  

            // Tabs are placed greedily from the left, and once one does not fit, all later tabs
            // are collapsed. Example: with 300 available and a 40-wide add button, tabs of 120,
            // 120 and 50 give 160 and 280 visible, while 330 exceeds 300 and collapses the third.
            foreach (TabItem item in this.CatalogTabs.Items)
            {
                if (item == addbtn)
                {
                    continue;
                }
                item.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                double tabItemWidth = item.DesiredSize.Width;
                var header = item.Header.ToString();

                // Baseline the width to prevent horizontal scroll bar glitch
                if (m_cacheTabItemWidth.ContainsKey(header))
                {
                    // The cached width only grows, so a smaller measurement uses the cached value.
                    if (tabItemWidth > m_cacheTabItemWidth[header])
                    {
                        m_cacheTabItemWidth[header] = tabItemWidth;
                    }
                    else
                    {
                        tabItemWidth = m_cacheTabItemWidth[header];
                    }
                }
                else
                {
                    if (tabItemWidth > 0)
                    {
                        m_cacheTabItemWidth.Add(header, tabItemWidth);
                    }
                }

                // Get header in control items, consider renaming the item after it was created in control items.
                // Comparing width before the rendering is complete will cause glitches.
                if ((currentWidth + tabItemWidth <= maxWidth) && firstFind && tabItemWidth > 0)
                {
                    item.Visibility = Visibility.Visible;
                    currentWidth += tabItemWidth;
                }
                else
                {
                    item.Visibility = Visibility.Collapsed;
                    firstFind = false;
                }
                // Each menu entry's active state mirrors whether its tab is visible.
                UpdateCatalogNameItemActive(header, isActive: item.Visibility == Visibility.Visible);
            }
            // True only when every tab fit.
            this.CatalogTabItemButtonFlag = firstFind;
            m_refreshCatalogTabItem = false;
        }

        private void CatalogTabs_LayoutUpdated(object sender, EventArgs e)
        {
            // LayoutUpdated fires often, and the dirty flag makes most of these calls return at
            // once.
            this.CheckCatalogTabItemVisibility();
        }
        #region Size Filter and Spec Overrides

        /// <summary>
        /// Enable or disable the Size Filter row. The panel is always visible (global filter that
        /// spans Engineering Items AND Cables spec tables) — disabling it prevents changes when
        /// the current tab/spec doesn't support it.
        /// </summary>
        public void SetSizeFilterEnabled(bool enabled)
        {
            this.SizeFilterRowPanel.IsEnabled = enabled;
        }

        /// <summary>
        /// Show or hide the Spec Overrides row. Unlike the Size Filter row, this is an
        /// Engineering Items-specific override property list and must stay hidden outside
        /// the Engineering Items tab of a member spec.
        /// </summary>
        public void SetSpecOverridesVisibility(bool visible)
        {
            this.SpecOverridesRowPanel.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Opens the size range dialog on the current filter; ignored while the row is disabled. On
        /// OK the dialog's dictionary replaces the filter, the active view is rebuilt with its
        /// column filters kept, the search is rerun and the other view type's cache is dropped so
        /// it is rebuilt with the new range.
        /// </summary>
        private void SizeFilterText_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!SizeFilterRowPanel.IsEnabled)
            {
                return;
            }
            if (e.OriginalSource is System.Windows.Controls.Primitives.ButtonBase)  // Reset button click - don't open dialog
                return;
            string catalogItemType = Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.EngineeringItems;
            SizeRangeDlg dlg = new SizeRangeDlg(m_CurCatalogFileObject, catalogItemType, m_currentSizeRangeFilter);
            dlg.ShowInTaskbar = false;
            dlg.Owner = m_SnCManager.MainWindow;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.Owner = Window.GetWindow(this);

            if (dlg.ShowDialog() == true)
            {
                // The field now refers to the dialog's dictionary, not the one edited before.
                m_currentSizeRangeFilter = dlg.SizeRangeFilters;
                if (m_currentSizeRangeFilter != null)
                {
                    bool bGroup = m_CatalogTabType == CatalogTabType.eFamily;
                    // forceRefreshAllData is needed because a cached view under the same key would
                    // otherwise be reused with the old rows.
                    RefreshCatalogListView(m_CurCatalogFileObject, m_currentSizeRangeFilter, bGroup, null, true, retainFilter: true, forceRefreshAllData: true);
                    if (!string.IsNullOrEmpty(SearchBox.Text))
                    {
                        RunFilter();
                    }
                    // Invalidate cache in tab useless to the user but used for duplicate
                    InvalidateInactiveTabViewCache();
                }
                UpdateSizeFilterText();
            }
        }

        private void SpecOverridesText_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is System.Windows.Controls.Primitives.ButtonBase)  // Reset button click - don't open dialog
                return;
            // On OK the dialog's list replaces the override list and the label is updated; the
            // catalog view is not refreshed.
            SpecOverridesDlg dlg = new SpecOverridesDlg(m_CurCatalogFileObject, m_specOverrideProps);
            dlg.ShowInTaskbar = false;
            dlg.Owner = m_SnCManager.MainWindow;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            if (dlg.ShowDialog() == true)
            {
                m_specOverrideProps = dlg.SpecOverrideProps;
                UpdateSpecOverridesText();
            }
        }

        /// <summary>
        /// Both bounds must be present and non-empty; a start with an empty end counts as no
        /// filter.
        /// </summary>
        private bool HasSizeFilter => m_currentSizeRangeFilter != null &&
            m_currentSizeRangeFilter.ContainsKey(FilterType.SizeRangeStart) &&
            m_currentSizeRangeFilter.ContainsKey(FilterType.SizeRangeEnd) &&
            !string.IsNullOrEmpty(m_currentSizeRangeFilter[FilterType.SizeRangeStart]) &&
            !string.IsNullOrEmpty(m_currentSizeRangeFilter[FilterType.SizeRangeEnd]);

        private bool HasSpecOverrides => m_specOverrideProps != null && m_specOverrideProps.Count > 0;

        private void UpdateSizeFilterText()
        {
            if (HasSizeFilter) {
                // Shows both bounds inline through the format resource; otherwise the placeholder.
                SizeFilterText.Text = string.Format(Properties.Resources.IDS_PROPERTY_SIZEFILTER,
                    m_currentSizeRangeFilter[FilterType.SizeRangeStart],
                    m_currentSizeRangeFilter[FilterType.SizeRangeEnd]);
            }
            else {
                SizeFilterText.Text = Properties.Resources.IDS_FILTER_SET_PLACEHOLDER;
            }
            ToolTipService.SetIsEnabled(SizeFilterText, !HasSizeFilter);  // Suppress default styled tooltip when value shown inline; dynamic tooltip shows on hover
            UpdateSizeFilterResetButtonVisibility();
        }

        private void UpdateSpecOverridesText()
        {
            if (HasSpecOverrides) {
                // Display names are joined with ", ", and the same text serves as the tooltip.
                SpecOverridesText.Text = string.Join(", ", m_specOverrideProps.Select(p => p.DisplayName));
                SpecOverridesText.ToolTip = SpecOverridesText.Text;
            }
            else {
                SpecOverridesText.Text = Properties.Resources.IDS_FILTER_SET_PLACEHOLDER;
                SpecOverridesText.ToolTip = Properties.Resources.IDS_SPEC_OVERRIDES_TOOLTIP;
            }
            UpdateSpecOverridesResetButtonVisibility();
        }

        private void UpdateSizeFilterResetButtonVisibility() =>
            SizeFilterResetButton.Visibility = HasSizeFilter && SizeFilterRowPanel.IsMouseOver ? Visibility.Visible : Visibility.Collapsed;

        private void UpdateSpecOverridesResetButtonVisibility() =>
            SpecOverridesResetButton.Visibility = HasSpecOverrides && SpecOverridesRowPanel.IsMouseOver ? Visibility.Visible : Visibility.Collapsed;

        private void SizeFilterRowPanel_MouseEnter(object sender, MouseEventArgs e) => UpdateSizeFilterResetButtonVisibility();
        private void SizeFilterRowPanel_MouseLeave(object sender, MouseEventArgs e) => UpdateSizeFilterResetButtonVisibility();
        private void SpecOverridesRowPanel_MouseEnter(object sender, MouseEventArgs e) => UpdateSpecOverridesResetButtonVisibility();
        private void SpecOverridesRowPanel_MouseLeave(object sender, MouseEventArgs e) => UpdateSpecOverridesResetButtonVisibility();

        private void SizeFilterResetButton_Click(object sender, RoutedEventArgs e)
        {
            if (!HasSizeFilter)
            {
                return;
            }

            // Cleared in place, so any dictionary already handed out for the filter sees it empty
            // too.
            m_currentSizeRangeFilter.Clear();
            bool bGroup = m_CatalogTabType == CatalogTabType.eFamily;
            RefreshCatalogListView(m_CurCatalogFileObject, m_currentSizeRangeFilter, bGroup, null, true, retainFilter: true, forceRefreshAllData: true);

            if (!string.IsNullOrEmpty(SearchBox.Text))
            {
                RunFilter();
            }

            // Invalidate cache in tab useless to the user but used for duplicate
            InvalidateInactiveTabViewCache();

            UpdateSizeFilterText();
        }

        private void SpecOverridesResetButton_Click(object sender, RoutedEventArgs e)
        {
            if (!HasSpecOverrides)
            {
                return;
            }

            // Cleared in place, so a list already returned by GetValidSpecOverrideProps becomes
            // empty as well.
            m_specOverrideProps.Clear();
            UpdateSpecOverridesText();
        }

        public List<OverrideItem> GetValidSpecOverrideProps()
        {
            // Returns the field itself, so later edits through the reset button show up in it.
            return m_specOverrideProps;
        }
        #endregion Size Filter and Spec Overrides

    }
}

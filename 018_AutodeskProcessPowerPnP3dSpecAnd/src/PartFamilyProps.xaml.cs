/*
 * Shows editable property grids for the selected part families and their ports, and writes the
 * edits back into the family property sets. The caller first fills the drop-down value lists with
 * SetComboxItemSources, then calls SetPartFamilyWrapper. That method builds the part and port
 * property lists and sets CurrentPartList, whose change callback fills the family grid and builds
 * one tab per port plus a trailing all-ports tab. Changing the tab selection refills the port
 * grid. Each grid edit calls back into an Update method that changes the property sets and marks
 * the owning wrapper modified, and Save pushes those changes through. When the tabs do not fit,
 * LayoutTabItems collapses some of them and a context menu reaches the hidden ones.
 */
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using PnPLogging;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public partial class PartFamilyProps : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no argument, CallerMemberName supplies the name of the calling member, so a
        /// property setter can call this bare.
        /// </summary>
        public virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// SetComboxItemSources replaces the dictionary instead of refilling it, so a reference
        /// taken from here before that call keeps the old lists.
        /// </summary>
        public Dictionary<string, List<string>> ComboxSourcesDic
        {
            get
            {
                return m_ComboxSourcesDic;
            }
        }


        /// <summary>
        /// Each fill clears the old list, which empties the grid still showing it, and then assigns
        /// the new list built by Helper.ConvertProp2DisplayList.
        /// </summary>
        private BindingList<PropertyDisplaySetting> m_FamilyList = new BindingList<PropertyDisplaySetting>();
        private BindingList<PropertyDisplaySetting> m_FamilyList_Port = new BindingList<PropertyDisplaySetting>();
        /// <summary>
        /// Keys used are HelperUtils.Type, Skey, Facing, EndType, Schedule, PressureClass and
        /// Shop_Field; each value is a sorted list of choices.
        /// </summary>
        private Dictionary<string, List<string>> m_ComboxSourcesDic = new Dictionary<string, List<string>>();
        /// <summary>
        /// Set by SetPartFamilyWrapper; its MainWindow owns the invalid-property warnings.
        /// </summary>
        SnCManager m_SnCManager;

        public List<Part> CurrentPartList
        {
            get { return (List<Part>)GetValue(CurrentPartListProperty); }
            set { SetValue(CurrentPartListProperty, value); }
        }

        // Using a DependencyProperty as the backing store for CurrentPartList.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CurrentPartListProperty =
            DependencyProperty.Register("CurrentPartList", typeof(List<Part>), typeof(PartFamilyProps),
                new PropertyMetadata(null, (DependencyObject obj, DependencyPropertyChangedEventArgs evg) =>
                {
                    // WPF runs this callback only when the new value differs from the old, so
                    // assigning the same List instance again does not refill the grids.
                    PartFamilyProps thisObj = obj as PartFamilyProps;
                    var currentParts = thisObj?.CurrentPartList;
                    // A non-empty list fills the family grid and rebuilds the port tabs. A null or
                    // empty list empties both grids and removes every tab, including the all-ports
                    // tab.
                    if (currentParts != null && currentParts.Count > 0)
                    {
                        thisObj.FillProps();
                    }
                    else
                    {
                        thisObj.ClearFields();
                    }
                })
                );

        /// <summary>
        /// Menu entries for the overflow menu. The all-ports entry comes first, then one entry per
        /// port tab in tab order. This is the reverse of the tab strip, where all-ports is last.
        /// </summary>
        List<MenuItemModel> m_TabNames { get; set; } = new List<MenuItemModel>();
        /// <summary>
        /// Holds one entry per wrapper, except in eDiffClassDiffGeoName mode, where it holds only
        /// the first wrapper's set.
        /// </summary>
        private List<PartGeneralProperties> m_PartGeneralPropertiesList;
        private List<PortsGeneralProperties> m_PortsGeneralPropertiesList;
        /// <summary>
        /// Keyed by part family id, as the lookup with port.Part.PartFamilyID in
        /// UpdatePartFamilyPortProp shows.
        /// </summary>
        private Dictionary<string, PartFamilyWrapper> m_CurrentPartFamilyWrapperDic;
        /// <summary>
        /// Decides which grid columns are editable and whether per-port tabs are built at all.
        /// </summary>
        private PartFamilyMultiSelectType m_PartFamilyMultiSelectType;
        /// <summary>
        /// Cached width of one port tab. CreatePortTabs resets it to 0 so the next layout measures
        /// again.
        /// </summary>
        private double m_TabSizeWidth;
        /// <summary>
        /// One command instance shared by every overflow menu entry, created lazily by
        /// CreateMenuCommand.
        /// </summary>
        private ICommand m_menuCommand;

        public PartFamilyProps()
        {
            InitializeComponent();
            Helper.UseTheScrollViewerScrolling(SpProperty);
            Helper.UseTheScrollViewerScrolling(SpPortProperty);
            // The tab layout is recomputed on load and on every resize, because how many port tabs
            // fit depends on the panel width.
            this.SizeChanged += new SizeChangedEventHandler(PartFamilyProps_SizeChanged);
            this.Loaded += new RoutedEventHandler(PartFamilyProps_Loaded);
            this.MouseWheel += new MouseWheelEventHandler(PartFamilyProps_MouseWheel);
        }

        private void PartFamilyProps_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // MouseWheel bubbles, so marking it handled here keeps this control's ancestors from
            // scrolling while a captured ComboBox has its drop-down open.
            if (e.MouseDevice?.Captured is IInputElement captured)
            {
                if (captured is ComboBox combobox && combobox.IsDropDownOpen)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// A null database returns at once and keeps the previous dictionary. Otherwise each list
        /// is seeded from PropertiesLists, extended with values read from the EngineeringItems
        /// table, sorted, and stored under its key.
        /// </summary>
        public void SetComboxItemSources(PnPDatabase db, bool isspec = true)
        {
            if (db == null)
            {
                return;
            }

            // A new instance is created, so grids filled earlier keep the lists they were given
            // until they are refilled.
            m_ComboxSourcesDic = new Dictionary<string, List<string>>();

            // #1 iso symbol type
            List<string> isoSymbolTypes = new List<string>();
            if (PropertiesLists.IsoSymbolTypesList != null)
            {
                isoSymbolTypes.AddRange(PropertiesLists.IsoSymbolTypesList);
            }

            // #2 iso symbol sKey
            List<string> isoSymbolSKeys = new List<string>();

            // #3 face type
            List<string> facings = new List<string>();
            if (PropertiesLists.FacingList != null)
            {
                facings.AddRange(PropertiesLists.FacingList);
            }

            // #4 end type
            List<string> endTypes = new List<string>();
            if (PropertiesLists.EndTypeList != null)
            {
                endTypes.AddRange(PropertiesLists.EndTypeList);
            }

            // #5 schedule
            List<string> schedules = new List<string>();

            // #6 press
            List<string> presses = new List<string>();

            // If the query throws, the catch swallows the exception. The values collected up to
            // that point are still sorted and stored below.
            try
            {
                PnPTableQuerySpecification tableQuerySpec = new PnPTableQuerySpecification(HelperUtils.EngineeringItems, null);

                StringCollection propertyFilter = new StringCollection();
                propertyFilter.Add(HelperUtils.ContentIsoSymbolDefinition);
                propertyFilter.Add(HelperUtils.Facing);
                propertyFilter.Add(HelperUtils.EndType);
                propertyFilter.Add("PartFamilyId");
                propertyFilter.Add(HelperUtils.Schedule);
                propertyFilter.Add(HelperUtils.PressureClass);

                StringCollection distinctFilter = new StringCollection() { "PartFamilyId" };
                List<PnPSortItem> sortList = new List<PnPSortItem>();

                PnPQueryDefinition queryDef = new PnPQueryDefinition(propertyFilter, tableQuerySpec, null, null, distinctFilter, sortList);

                PnPQuery pnpQuery = new PnPQuery(db, queryDef);
                PnPDataView dataView = new PnPDataView(pnpQuery, null);

                foreach (PnPRowView rowView in dataView)
                {
                    // iso symbol
                    string isoSymbol = rowView[HelperUtils.ContentIsoSymbolDefinition]?.ToString();
                    if (!string.IsNullOrEmpty(isoSymbol))
                    {
                        // Each iso symbol string yields a type and an SKey through Helper. An
                        // empty result for either one is skipped.
                        string isoSymbolType = Helper.GetISOSymbolTypeValue(isoSymbol);
                        if (!string.IsNullOrEmpty(isoSymbolType) && !isoSymbolTypes.Contains(isoSymbolType))
                        {
                            isoSymbolTypes.Add(isoSymbolType);
                        }

                        string isoSymbolSKey = Helper.GetISOSymbolSKEYValue(isoSymbol);
                        if (!string.IsNullOrEmpty(isoSymbolSKey) && !isoSymbolSKeys.Contains(isoSymbolSKey))
                        {
                            isoSymbolSKeys.Add(isoSymbolSKey);
                        }
                    }

                    // facing
                    string facing = rowView[HelperUtils.Facing]?.ToString();
                    // List.Contains compares ordinally and is case-sensitive, so values differing
                    // only in case are both kept, even though the sort below ignores case.
                    if (!string.IsNullOrEmpty(facing) && !facings.Contains(facing))
                    {
                        facings.Add(facing);
                    }

                    // end type
                    string endType = rowView[HelperUtils.EndType]?.ToString();
                    if (!string.IsNullOrEmpty(endType) && !endTypes.Contains(endType))
                    {
                        endTypes.Add(endType);
                    }

                    // schedule
                    string schedule = rowView[HelperUtils.Schedule]?.ToString();
                    if (!string.IsNullOrEmpty(schedule) && !schedules.Contains(schedule))
                    {
                        schedules.Add(schedule);
                    }

                    // presure class
                    string pressureClass = rowView[HelperUtils.PressureClass]?.ToString();
                    if (!string.IsNullOrEmpty(pressureClass) && !presses.Contains(pressureClass))
                    {
                        presses.Add(pressureClass);
                    }
                }
            }
            catch
            {

            }

            // Sorting runs after the try block, so partial results from a failed query are ordered
            // too.
            isoSymbolTypes.Sort(StringComparer.OrdinalIgnoreCase);
            isoSymbolSKeys.Sort(StringComparer.OrdinalIgnoreCase);
            facings.Sort(StringComparer.OrdinalIgnoreCase);
            endTypes.Sort(StringComparer.OrdinalIgnoreCase);
            schedules.Sort(StringComparer.OrdinalIgnoreCase);
            presses.Sort(StringComparer.OrdinalIgnoreCase);

            m_ComboxSourcesDic.Add(HelperUtils.Type, isoSymbolTypes);
            m_ComboxSourcesDic.Add(HelperUtils.Skey, isoSymbolSKeys);
            m_ComboxSourcesDic.Add(HelperUtils.Facing, facings);
            m_ComboxSourcesDic.Add(HelperUtils.EndType, endTypes);
            m_ComboxSourcesDic.Add(HelperUtils.Schedule, schedules);
            m_ComboxSourcesDic.Add(HelperUtils.PressureClass, presses);

            // Shop/field values come from a separate query on the PipeRunComponent table.
            var ShopFieldValues = GetShopFieldValues(db);
            m_ComboxSourcesDic.Add(HelperUtils.Shop_Field, ShopFieldValues);
        }

        private List<string> GetShopFieldValues(PnPDatabase db)
        {
            // The seed list is copied without a duplicate check. Only values from the query are
            // checked against what is already present.
            List<string> listOfShopField = new List<string>();
            if (PropertiesLists.ShopFieldsList != null)
            {
                foreach (string sh in PropertiesLists.ShopFieldsList)
                {
                    listOfShopField.Add(sh);

                }
            }

            // As in SetComboxItemSources, a failing query leaves the seed values plus any rows
            // read before the failure.
            try
            {
                PnPTableQuerySpecification tableQuerySpec = new PnPTableQuerySpecification(HelperUtils.PipeRunComponent, null);
                var filter = new StringCollection();
                filter.Add(HelperUtils.Shop_Field);
                filter.Add("PartFamilyId");
                var distinctFilter = new StringCollection() { "PartFamilyId" };

                List<PnPSortItem> sortList = new List<PnPSortItem>();

                PnPQueryDefinition queryDef = new PnPQueryDefinition(filter, tableQuerySpec, null, null, distinctFilter, sortList);

                PnPQuery pnpQuery = new PnPQuery(db, queryDef);
                PnPDataView dataView = new PnPDataView(pnpQuery, null);
                foreach (PnPRowView rowView in dataView)
                {
                    string shopField = rowView[HelperUtils.Shop_Field]?.ToString();
                    if (!string.IsNullOrEmpty(shopField) && !listOfShopField.Contains(shopField))
                    {
                        listOfShopField.Add(shopField);
                    }
                }
            }
            catch
            {
            }
            listOfShopField.Sort(StringComparer.OrdinalIgnoreCase);
            return listOfShopField;
        }

        /// <summary>
        /// Only the grid contents and the tabs are cleared. m_FamilyList and m_FamilyList_Port are
        /// left as they are.
        /// </summary>
        public void ClearFields()
        {
            PartFamilyPropertiesDataGrid.Content = null;
            PortFamilyPropertiesDataGrid.Content = null;

            ClearPortTabs(false);
        }

        /// <summary>
        /// CreatePortTabs inserts port tabs before the all-ports tab, so Count - 1 selects
        /// all-ports. Example: ports S1, S2 and S3 give tabs 1, 2 and 3 plus all-ports at index 3.
        /// Selecting it raises SelectionChanged, which fills the port grid. When the tabs were
        /// cleared for an actuator, Count is 0 and the index becomes -1.
        /// </summary>
        private void FillProps()
        {
            FillFamilyProps();
            CreatePortTabs();
            PortTabs.SelectedIndex = PortTabs.Items.Count - 1;
        }

        /// <summary>
        /// Rebuilds only the family grid. The port tabs and the port grid stay as they are.
        /// </summary>
        public void RefreshProps()
        {
            FillFamilyProps();
        }

        private void FillFamilyProps()
        {
            m_FamilyList?.Clear();

            // With no property sets, the grid keeps showing the just-cleared list, so it appears
            // empty.
            if (m_PartGeneralPropertiesList == null || m_PartGeneralPropertiesList.Count == 0)
            {
                return;
            }

            // Each grid edit arrives as (new value, property name) and is routed to
            // UpdatePartFamilyPipingProp.
            Action<object, object> updateCallBack = (newValue, propName) =>
            {
                UpdatePartFamilyPipingProp(propName.ToString(), newValue);
            };

            // Both flags are true only when families of different class and geometry name are
            // selected together.
            bool isEditable = m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eDiffClassDiffGeoName;
            bool isFirstColumReadOnly = m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eDiffClassDiffGeoName;

            // The combo-box dictionary is captured as it stands now; a later SetComboxItemSources
            // is not seen until the next fill.
            m_FamilyList = Helper.ConvertProp2DisplayList(Convert2OrderedKeyValueCollection(m_PartGeneralPropertiesList), updateCallBack,
                isEditable, isFirstColumReadOnly, false, this.m_ComboxSourcesDic);
            PartFamilyPropertiesDataGrid.Content = m_FamilyList;
        }

        List<OrderedKeyValueCollection<string, PartPortProperty>> Convert2OrderedKeyValueCollection(List<PartGeneralProperties> familyProperties)
        {
            // The as cast yields null for any element that is not of that type. The result keeps
            // the input's count and order.
            return familyProperties.Select(item => item as OrderedKeyValueCollection<string, PartPortProperty>).ToList();
        }

        private void CreatePortTabs()
        {
            // The cached tab width is reset so LayoutTabItems measures the new tabs.
            m_TabSizeWidth = 0;
            MoreSizeBtn.Visibility = Visibility.Collapsed;
            // If any selected family is an actuator, no port tabs are shown and the port grid is
            // emptied.
            if (m_CurrentPartFamilyWrapperDic.Values.Any(p => p.IsActuator))
            {
                ClearPortTabs(false);
                PortFamilyPropertiesDataGrid.Content = null;
                return;
            }
            ClearPortTabs(true);

            // In either DiffGeoName mode only the all-ports tab is kept, and the method returns
            // before building per-port tabs.
            if (m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eDiffClassDiffGeoName ||
                m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eSameClassDiffGeoName)
            {
                return;
            }
            m_TabNames.Clear();
            m_TabNames.Add(new MenuItemModel()
            {
                Header = (string)all_port_tab.Header,
                IsActive = false,
                Command = CreateMenuCommand()
            });

            // Detaching stops the inserts below from triggering port-grid fills. The later +=
            // leaves exactly one subscription, because -= removes any earlier one with the same
            // target and method.
            this.PortTabs.SelectionChanged -= new SelectionChangedEventHandler(PortTabs_SelectionChanged);
            //which part family contains the muximam port count
            var tabCount = CurrentPartList.Max(p => p.Ports.Count);
            var firstPart = CurrentPartList.FirstOrDefault(p => p.Ports.Count == tabCount);
            if (firstPart == null)
            {
                return;
            }

            // Names are ordered as strings, so a port named S10 sorts before S2.
            var firstParts = firstPart.Ports.OrderBy(p => p.Name);
            int index = 0;
            foreach (Port port in firstParts)
            {
                TabItem item = new TabItem();

                // Every "S" in the name is removed for the header, for example S2 becomes 2. Name
                // keeps the full port name, which FillFamilyPortProps reads.
                string headStr = port.Name.Replace("S", "");
                item.Header = headStr;
                item.Name = port.Name;
                // The tag holds the same-named port from every selected part that has it. Parts
                // without it are left out. GetSelectedPorts reads this list back when an edit is
                // applied.
                var ports = CurrentPartList.Where(p => p.Ports.Contains(port.Name)).Select(p => p.Ports[port.Name]).ToList();
                item.Tag = ports;
                item.PreviewMouseLeftButtonDown += PortTab_PreviewMouseLeftButtonDown;
                // Inserting at a growing index keeps the port tabs in name order, all ahead of the
                // all-ports tab.
                PortTabs.Items.Insert(index++, item);

                m_TabNames.Add(new MenuItemModel()
                {
                    Header = headStr,
                    IsActive = false,
                    Command = CreateMenuCommand()
                });
            }
            this.PortTabs.SelectionChanged += new SelectionChangedEventHandler(PortTabs_SelectionChanged);
        }
        private void PortTab_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TabItem tabItem = sender as TabItem;
            // Clicking the tab that is already selected does nothing.
            if (tabItem == null || tabItem == PortTabs.SelectedItem)
            {
                return;
            }
            // While the port grid holds an invalid value, the click is marked handled so the
            // selection does not change, and a warning is shown.
            if (!Helper.IsControlValid(this.PortFamilyPropertiesDataGrid))
            {
                e.Handled = true;
                Helper.ShowPropertyInvalidWarning(m_SnCManager.MainWindow);
            }
        }
        private void LayoutTabItems()
        {
            var count = PortTabs.Items.Count;
            // Nothing is done with one tab or fewer, or before the panel has been measured (width
            // 0).
            if (count <= 1 || SpPortProperty.ActualWidth == 0)
            {
                return;
            }

            var totalWidth = SpPortProperty.ActualWidth - all_port_tab.ActualWidth;
            if (m_TabSizeWidth == 0)
            {
                // Item 1 is measured once and its width is taken as the width of every tab.
                TabItem item = (TabItem)PortTabs.Items[1];
                item.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                m_TabSizeWidth = item.DesiredSize.Width;
            }
            // The + 1 counts the all-ports tab, whose width was already taken out. Example: panel
            // width 400, all-ports tab 80 and tab width 60 give floor(320 / 60) + 1 = 6.
            int maxCount = (int)Math.Floor(totalWidth / m_TabSizeWidth) + 1;

            if (maxCount >= count)
            {
                MoreSizeBtn.Visibility = Visibility.Collapsed;
                foreach (TabItem item in PortTabs.Items)
                {
                    item.Visibility = Visibility.Visible;
                }
            }
            else
            {
                MoreSizeBtn.Visibility = Visibility.Visible;
                this.m_TabNames.ForEach(p =>
                {
                    p.IsActive = false;
                });
                // The all-ports entry and the entry for the selected tab are always marked active,
                // so both stay visible.
                m_TabNames[0].IsActive = true;
                TabItem selectedItem = (TabItem)PortTabs.SelectedItem;
                var menuItem = m_TabNames.FirstOrDefault(p => p.Header == (string)selectedItem.Header);
                menuItem.IsActive = true;

                var activeCount = m_TabNames.Count(p => p.IsActive);
                // The loop runs from the last tab backward, so the tabs nearest the end fill the
                // free slots. Visible tabs stop at maxCount - 1. Example: maxCount 6 with
                // all-ports selected shows all-ports plus the four last port tabs, and collapses
                // the rest.
                for (int i = count - 1; i >= 0; i--)
                {
                    var tabItem = (TabItem)PortTabs.Items[i];
                    menuItem = m_TabNames.FirstOrDefault(p => p.Header == (string)tabItem.Header);
                    if (menuItem == null)
                    {
                        continue;
                    }
                    if (menuItem.IsActive)
                    {
                        tabItem.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        if (activeCount >= maxCount - 1)
                        {
                            tabItem.Visibility = Visibility.Collapsed;
                            menuItem.IsActive = false;
                        }
                        else
                        {
                            tabItem.Visibility = Visibility.Visible;
                            menuItem.IsActive = true;
                            activeCount++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The action receives a header string and selects the tab with that header. It does
        /// nothing if that tab is already selected. If the port grid is invalid, it shows the
        /// warning and keeps the current tab.
        /// </summary>
        private ICommand CreateMenuCommand()
        {
            if (m_menuCommand == null)
            {
                m_menuCommand = new MenuItemCommand(new Action<string>(p =>
                {
                    foreach (TabItem item in PortTabs.Items)
                    {
                        if ((string)item.Header == p)
                        {
                            if (PortTabs.SelectedItem == item)
                            {
                                return;
                            }
                            if (!Helper.IsControlValid(this.PortFamilyPropertiesDataGrid))
                            {
                                Helper.ShowPropertyInvalidWarning(m_SnCManager.MainWindow);
                                return;
                            }
                            //Switch the selected tab to the port which contains in drop down menu
                            PortTabs.SelectedItem = item;
                            break;
                        }
                    }
                }));
            }
            return m_menuCommand;
        }
        private void PartFamilyProps_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            LayoutTabItems();
        }
        private void PartFamilyProps_Loaded(object sender, RoutedEventArgs e)
        {
            LayoutTabItems();
        }

        private void MoreSizeBtn_Click(object sender, RoutedEventArgs e)
        {
            // The menu comes from the button's ContextMenuService setting; if none is set, the
            // click is ignored.
            ContextMenu menu = ContextMenuService.GetContextMenu(sender as DependencyObject);
            if (menu == null)
            {
                return;
            }
            // The menu lists m_TabNames, whose IsActive flags were set by LayoutTabItems.
            menu.ItemsSource = this.m_TabNames;
            menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            menu.PlacementTarget = e.OriginalSource as UIElement;
            menu.StaysOpen = true;
            menu.IsOpen = true;
        }

        private void ClearPortTabs(bool bLeaveAllPortsTab)
        {
            if (PortTabs.Items.Count > 0)
            {
                // Clear also removes all_port_tab. The field still refers to the same TabItem, so
                // it can be added back below.
                PortTabs.Items.Clear();
            }
            if (bLeaveAllPortsTab)
            {
                PortTabs.Items.Add(all_port_tab);
            }
        }

        private void FillFamilyPortProps()
        {
            m_FamilyList_Port?.Clear();
            // No port grid is built when any selected part is a valve actuator; the grid keeps the
            // cleared list.
            if (CurrentPartList == null || CurrentPartList.Any(p => p.PartType == HelperUtils.ValveActuator))
            {
                return;
            }

            // Name holds the full port name set in CreatePortTabs, not the shortened header.
            string portName = (PortTabs.SelectedItem as TabItem).Name;

            List<OrderedKeyValueCollection<string, PartPortProperty>> portPropointyList = new List<OrderedKeyValueCollection<string, PartPortProperty>>();

            foreach (Part part in CurrentPartList)
            {
                // Parts without this port are skipped.
                var port = part.Ports[portName];
                if (port == null)
                {
                    continue;
                }

                // The port property set is matched by family GUID. Parts of the same family get
                // the same set.
                PortsGeneralProperties portGeneralProp = m_PortsGeneralPropertiesList.FirstOrDefault(p => p.Owner.PartFamily.PartFamilyGUID == part.PartFamilyID);
                if (portGeneralProp == null || !portGeneralProp.Contains(port.Name))
                {
                    continue;
                }

                var portProp = portGeneralProp[port.Name];
                portPropointyList.Add(portProp);
            }

            Action<object, object> updateCallBack = (newValue, propName) =>
            {
                UpdatePartFamilyPortProp(propName.ToString(), newValue);
            };

            // Both flags are false, so the single-port grid uses the same settings in every
            // multi-select mode.
            m_FamilyList_Port = Helper.ConvertProp2DisplayList(portPropointyList, updateCallBack, false, false, false, this.m_ComboxSourcesDic);
            PortFamilyPropertiesDataGrid.Content = m_FamilyList_Port;
        }

        private void PortTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CurrentPartList == null || CurrentPartList.Count == 0)
            {
                return;
            }

            // An index of -1 occurs while the tabs are being cleared or when no tab exists.
            if (PortTabs.SelectedIndex == -1)
            {
                return;
            }

            // The last tab is always the all-ports tab, because port tabs are inserted before it.
            if (PortTabs.SelectedIndex == PortTabs.Items.Count - 1)
            {
                FillFamilyAllPortsProps();
                return;
            }
            FillFamilyPortProps();
        }

        private void FillFamilyAllPortsProps()
        {
            m_FamilyList_Port?.Clear();
            List<OrderedKeyValueCollection<string, PartPortProperty>> portPropointyList = new List<OrderedKeyValueCollection<string, PartPortProperty>>();
            foreach (Part part in CurrentPartList)
            {
                // Each part's first port serves as a template for which properties to show; its
                // values are overwritten below.
                var port = part.Ports[0];
                if (port == null)
                {
                    continue;
                }
                PortPropertiesKeyValueCollection portProp = PartHelper.getPortFamilyProperties(port, part.PartType);

                PortsGeneralProperties portGeneralProp = m_PortsGeneralPropertiesList.FirstOrDefault(p => p.Owner.PartFamily.PartFamilyGUID == part.PartFamilyID);
                // set prop value with first value from all ports 
                if (portGeneralProp != null)
                {
                    foreach (string key in portProp.Keys)
                    {
                        // Each value is replaced by the value GetValueByPropNameForAllPorts
                        // derives from all of the family's ports.
                        portProp[key].PropertyValue = PartHelper.GetValueByPropNameForAllPorts(portGeneralProp, key);
                    }
                }

                portPropointyList.Add(portProp);
            }

            Action<object, object> updateCallBack = (newValue, propName) =>
            {
                // An edit here is written to every port of every family in
                // m_PortsGeneralPropertiesList.
                UpdatePortPropToAllPorts(propName.ToString(), newValue);
            };
            var isEditable = m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eDiffClassDiffGeoName;
            // Unlike the single-port grid, the first column is read-only in both DiffGeoName
            // modes, while editing is enabled only in eDiffClassDiffGeoName.
            var isFirstColumReadOnly = m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eDiffClassDiffGeoName ||
                m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eSameClassDiffGeoName;

            m_FamilyList_Port = Helper.ConvertProp2DisplayList(portPropointyList, updateCallBack, isEditable, isFirstColumReadOnly, false, this.m_ComboxSourcesDic);
            PortFamilyPropertiesDataGrid.Content = m_FamilyList_Port;
        }

        public void Save()
        {
            // Nothing is written unless some wrapper is modified. When one is, Update runs on
            // every part and port set, changed or not.
            if (m_CurrentPartFamilyWrapperDic.Values.Any(p => p.IsModified))
            {
                using (var log = new UnifiedLogger())
                {
                    try
                    {
                        // An exception stops the remaining updates, including all port sets if a
                        // part set fails. It is logged and not rethrown, so the caller is not
                        // told. IsModified is not reset here.
                        m_PartGeneralPropertiesList.ForEach(p => p.Update());
                        m_PortsGeneralPropertiesList.ForEach(p => p.Update());
                    }
                    catch (Exception ex)
                    {
                        log.Error = ex;
                    }
                }
            }
        }

        /// <summary>
        /// Every property set that contains the name receives the new value and marks its wrapper
        /// and source file modified. In eDiffClassDiffGeoName mode the list holds only the first
        /// wrapper's set, so only that family changes.
        /// </summary>
        private void UpdatePartFamilyPipingProp(string propName, object propNewValue)
        {
            if (m_PartGeneralPropertiesList != null)
            {
                //update general piping(not port) prop
                foreach (PartGeneralProperties partGeneralProperties in m_PartGeneralPropertiesList)
                {
                    if (partGeneralProperties.Keys != null && partGeneralProperties.Keys.Contains(propName))
                    {
                        PartFamilyWrapper wrapper = partGeneralProperties.Owner;
                        wrapper.IsModified = true;
                        var ppp = partGeneralProperties[propName];
                        // The related child property is updated before the property itself, so a
                        // parent's value is resubmitted before the edited value is stored.
                        UpdateRelatedPPP(partGeneralProperties, ppp, propNewValue);
                        partGeneralProperties.UpdateGeneralProperty(propName, propNewValue);
                        wrapper.PartFamily.SetSrcFileModified(true);
                    }
                }
            }


            //if weight unit or linear weight unit changed, refresh the properties
            if (String.Compare(propName, HelperUtils.WeightUnit, StringComparison.OrdinalIgnoreCase) == 0 ||
               String.Compare(propName, HelperUtils.LinearWeightUnit, StringComparison.OrdinalIgnoreCase) == 0)
            {
                RefreshProps();
            }
        }

        private void UpdateRelatedPPP(PartGeneralProperties partGeneralProperties, PartPortProperty ppp, Object propNewValue)
        {
            // Only child properties are handled. The child takes the new value, then the parent's
            // current PropertyValue is resubmitted under the parent's name. Other property types
            // are left unchanged.
            if (ppp is ChildPartPortProperty childPPP)
            {
                ppp.PropertyValue = propNewValue;
                if (childPPP.Parent != null)
                {
                    string parentName = childPPP.Parent.Name;
                    var parentValue = childPPP.Parent.PropertyValue;
                    partGeneralProperties.UpdateGeneralProperty(parentName, parentValue);
                }
            }
        }

        private void UpdatePartFamilyPortProp(string propName, object propNewValue)
        {
            // replace display value with original value
            if (String.Compare(propName, HelperUtils.NominalUnit, StringComparison.OrdinalIgnoreCase) == 0)
            {
                propNewValue = Helper.SwitchNominalUnitFromDisplayName(propNewValue);
            }

            // The selected tab's tag lists the same-named port of each part that has it. These
            // ports are the ones updated.
            var selectedPorts = GetSelectedPorts();
            foreach (Port port in selectedPorts)
            {
                PartFamilyWrapper wrapper;
                // Ports whose family has no wrapper, or whose wrapper has no port property set in
                // the list, are skipped without notice.
                if (m_CurrentPartFamilyWrapperDic.ContainsKey(port.Part.PartFamilyID))
                {
                    wrapper = m_CurrentPartFamilyWrapperDic[port.Part.PartFamilyID];
                    // The property set is matched by reference to its owning wrapper.
                    PortsGeneralProperties portsGeneralProperties = m_PortsGeneralPropertiesList.FirstOrDefault(p => p.Owner == wrapper);
                    if (portsGeneralProperties != null)
                    {
                        wrapper.IsModified = true;
                        portsGeneralProperties.UpdatePortGeneralProperty(port.Name, propName, propNewValue);
                        wrapper.PartFamily.SetSrcFileModified(true);
                    }
                }
            }
        }

        private void UpdatePortPropToAllPorts(string propName, object propNewValue)
        {
            // replace with original value (may be enum key)
            if (String.Compare(propName, HelperUtils.NominalUnit, StringComparison.OrdinalIgnoreCase) == 0)
            {
                propNewValue = Helper.SwitchNominalUnitFromDisplayName(propNewValue);
            }

            foreach (PortsGeneralProperties portsGeneralProperties in m_PortsGeneralPropertiesList)
            {
                PartFamilyWrapper wrapper = portsGeneralProperties.Owner;
                // Every wrapper in the list is marked modified, whether or not any of its ports
                // had the property.
                wrapper.IsModified = true;
                foreach (string portName in portsGeneralProperties.Keys)
                {
                    portsGeneralProperties.UpdatePortGeneralProperty(portName, propName, propNewValue);
                }
                wrapper.PartFamily.SetSrcFileModified(true);
            }
        }

        List<Port> GetSelectedPorts()
        {
            // Reads the port list that CreatePortTabs stored in the tab's Tag.
            return ((PortTabs.SelectedItem as TabItem).Tag as List<Port>);
        }

        public void SetPartFamilyWrapper(Dictionary<string, PartFamilyWrapper> partFamilyWrapperDic, List<Part> currentPartList, PartFamilyMultiSelectType partFamilyMultiSelectType, ref SnCManager sncManager)
        {
            // The manager is stored even when the dictionary is null or empty. In that case the
            // lists and CurrentPartList stay unchanged and the grids keep their old content.
            this.m_SnCManager = sncManager;
            if (partFamilyWrapperDic == null || partFamilyWrapperDic.Count == 0)
            {
                return;
            }
            m_CurrentPartFamilyWrapperDic = partFamilyWrapperDic;

            m_PartFamilyMultiSelectType = partFamilyMultiSelectType;

            m_PartGeneralPropertiesList = new List<PartGeneralProperties>();
            m_PortsGeneralPropertiesList = new List<PortsGeneralProperties>();

            if (partFamilyMultiSelectType == PartFamilyMultiSelectType.eDiffClassDiffGeoName)
            {
                // In this mode only the first wrapper enumerated supplies properties, so edits
                // affect that family alone.
                var wrapper = partFamilyWrapperDic.First().Value;
                m_PartGeneralPropertiesList.Add(wrapper.PartGeneralProperties);
                m_PortsGeneralPropertiesList.Add(wrapper.PortsGeneralProperties);

            }
            else
            {
                foreach (PartFamilyWrapper wrapper in partFamilyWrapperDic.Values)
                {
                    m_PartGeneralPropertiesList.Add(wrapper.PartGeneralProperties);
                    m_PortsGeneralPropertiesList.Add(wrapper.PortsGeneralProperties);

                }
            }

            // CurrentPartList is assigned last, because its change callback reads the lists built
            // above. Passing the same list instance as before does not trigger a refill.
            CurrentPartList = currentPartList;

        }

        public bool IsPartFamilyPropsValid()
        {
            // The port side is checked through the SpPortProperty panel, not
            // PortFamilyPropertiesDataGrid directly.
            return Helper.IsControlValid(PartFamilyPropertiesDataGrid) && Helper.IsControlValid(SpPortProperty);
        }
    }

}

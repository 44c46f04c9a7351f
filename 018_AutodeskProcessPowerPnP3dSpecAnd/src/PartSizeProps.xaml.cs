namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    using Autodesk.ProcessPower.PartsRepository;
    using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
    using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;
    using PnPLogging;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// PartSizeProps.xaml 的交互逻辑
    /// </summary>
    public partial class PartSizeProps : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Chooses spec over catalog behaviour: it picks the valve operator lookup, and it is
        /// passed on to HaveActuator and to every display-list build.
        /// </summary>
        public bool IsSpec { get; set; }

        /// <summary>
        /// NotifyPropertyChanged
        /// </summary>
        /// <param name="propertyName"></param>
        public virtual void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Checking for subscribers first keeps a raise with no listeners from throwing;
            // CallerMemberName supplies the calling property's name when none is given.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Backed by the dependency property below, so assigning it rebuilds the whole view. WPF
        /// skips the change callback when the new value equals the old one, so assigning the same
        /// list instance again does not rebuild anything.
        /// </summary>
        public List<Part> CurrentPartList
        {
            get => (List<Part>)GetValue(CurrentPartListProperty);
            set => SetValue(CurrentPartListProperty, value);
        }

        /// <summary>
        /// Display rows for the part-level size grid, rebuilt by SizePropsToUI. MapOverrideProps
        /// may swap single rows for OverridePropertyDisplaySetting wrappers, which
        /// HandleMapPropsBeforeSave and SetAllOverridePropsChecked later look for.
        /// </summary>
        private BindingList<PropertyDisplaySetting> m_SizePropsList = new BindingList<PropertyDisplaySetting>();
        private BindingList<PropertyDisplaySetting> m_SizePropsList_Port = new BindingList<PropertyDisplaySetting>();
        /// <summary>
        /// Entries for the overflow menu of port tabs. Entry 0 is the all-ports header and the rest
        /// follow the port tabs in insertion order, while in PortTabs itself the all-ports tab sits
        /// last.
        /// </summary>
        private List<MenuItemModel> m_TabNames { get; set; } = new List<MenuItemModel>();
        private BindingList<PropertyDisplaySetting> m_SizeParameterList = new BindingList<PropertyDisplaySetting>();
        /// <summary>
        /// One collection per selected part that was found in a wrapper, in CurrentPartList order.
        /// Parts found in no wrapper are skipped, so lookups go by Part reference with
        /// FirstOrDefault and never by index.
        /// </summary>
        private List<PartNonGeneralPropertiesKeyValueCollection> m_PartSizePropsList;
        /// <summary>
        /// Rendered geometry preview owned by this control; CleanPreviewDisplayImage disposes it,
        /// and PopUpLargePreview opens only while it is set.
        /// </summary>
        private Bitmap m_SizePreviewImage;
        private PartFamilyMultiSelectType m_PartFamilyMultiSelectType;
        /// <summary>
        /// eNone marks block-based parts: block name row, block preview, no geometry parameter
        /// column.
        /// </summary>
        private FamilyType m_domain = FamilyType.eNone;
        /// <summary>
        /// Keyed by part GUID; SetBlockInfo only replaces it with a non-empty dictionary.
        /// </summary>
        private Dictionary<string, BlockInfo> m_currentBlockInfoDic = new Dictionary<string, BlockInfo>();
        private SnCManager m_SnCManager { get; set; }
        private bool m_allVaries = false;
        /// <summary>
        /// Starts read-only until SetFieldsPermission is called; both flags only take effect at the
        /// next display-list build.
        /// </summary>
        private bool m_isReadOnly = true;
        /// <summary>
        /// Keyed by part family id and matched against Part.PartFamilyID throughout.
        /// </summary>
        private Dictionary<string, PartFamilyWrapper> m_CurrentPartFamilyWrapperDic;
        /// <summary>
        /// Width of one port tab, measured once per tab build; CreatePortTabs resets it to 0 to
        /// force a new measurement.
        /// </summary>
        private double m_TabSizeWidth;
        /// <summary>
        /// Single command instance shared by every overflow menu entry.
        /// </summary>
        private ICommand m_menuCommand;
        private UserControl m_ParentWindow;

        /// <summary>
        /// A non-empty list first runs SetData, which fills the collection list, and then
        /// FillProps, which reads it; the order matters. A null or empty list clears the grids,
        /// tabs and preview instead.
        /// </summary>
        public static readonly DependencyProperty CurrentPartListProperty = DependencyProperty.Register("CurrentPartList", typeof(List<Part>), typeof(PartSizeProps), new PropertyMetadata(null, new PropertyChangedCallback((DependencyObject obj, DependencyPropertyChangedEventArgs evg) =>
        {
            PartSizeProps props = obj as PartSizeProps;
            List<Part> partList = props?.CurrentPartList;
            if (partList != null && partList.Count > 0)
            {
                props.SetData();
                props.FillProps();
            }
            else
            {
                props.ClearFields();
            }
        })));

        /// <summary>
        /// PartSizeProps constructor
        /// </summary>
        /// <param name="sncManager"></param>
        public PartSizeProps(ref SnCManager sncManager)
        {
            // InitializeComponent must run first, since the extra setup uses the named XAML
            // elements it creates.
            InitializeComponent();
            ExtraInitializeComponent(ref sncManager);
        }

        /// <summary>
        /// The handler catches the override-click routed event bubbling up from any row inside this
        /// control. The size and load hooks redo the tab overflow layout whenever the available
        /// width changes.
        /// </summary>
        private void ExtraInitializeComponent(ref SnCManager sncManager)
        {
            m_SnCManager = sncManager; AddHandler(OverrideProperty.ClickedEvent, new RoutedEventHandler(OnOverridePropertyClickEvent));
            Helper.UseTheScrollViewerScrolling(PartSizePropertiesPanel);
            Helper.UseTheScrollViewerScrolling(PortSizePortsPanel);
            Helper.UseTheScrollViewerScrolling(PartSizeParameterPanel);
            SizeChanged += PartSizeProps_SizeChanged;
            Loaded += PartSizeProps_Loaded;
        }

        private void OnOverridePropertyClickEvent(object sender, RoutedEventArgs e)
        {
            // Toggling one override row applies the same checked state to every override row in
            // the part size grid.
            if (e.OriginalSource is OverridePropertyDisplaySetting pds)
            {
                bool isChecked = pds.IsOverrideChecked;
                SetAllOverridePropsChecked(isChecked);
            }
        }

        /// <summary>
        /// Refresh Data in all fields
        /// Reset _PartSizePropsList
        /// </summary>
        public void RefreshData()
        {
            // Same lookup as SetData, but each wrapper visited calls ReGenerateProperties before
            // the membership test; visibility and grids are left untouched. It needs
            // CurrentPartList and the wrapper dictionary to be non-null.
            m_PartSizePropsList = new List<PartNonGeneralPropertiesKeyValueCollection>();
            foreach (var part in CurrentPartList)
            {
                foreach (var wrapper in m_CurrentPartFamilyWrapperDic.Values)
                {
                    wrapper.ReGenerateProperties();
                    if (wrapper.PartFamily.Parts.Contains(part))
                    {
                        // The indexer assumes the wrapper holds an entry for this part's GUID.
                        PartNonGeneralPropertiesKeyValueCollection partSizeProps = wrapper.PartsNonGeneralProperties[part.PartGuid];
                        m_PartSizePropsList.Add(partSizeProps);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sets some stuff depending on what's been selected
        /// </summary>
        private void SetData()
        {
            m_PartSizePropsList = new List<PartNonGeneralPropertiesKeyValueCollection>();
            foreach (var part in CurrentPartList)
            {
                foreach (var wrapper in m_CurrentPartFamilyWrapperDic.Values)
                {
                    // The first wrapper whose family contains the part wins, and break stops the
                    // search; a part in no family adds nothing.
                    if (wrapper.PartFamily.Parts.Contains(part))
                    {
                        PartNonGeneralPropertiesKeyValueCollection partSizeProps = wrapper.PartsNonGeneralProperties[part.PartGuid];
                        m_PartSizePropsList.Add(partSizeProps);
                        break;
                    }
                }
            }
            SetVisibility();
        }

        private void SetVisibility()
        {
            // Block-based parts have no geometry parameters, so that column is hidden and the port
            // panels widen across both grid columns.
            if (m_domain == FamilyType.eNone)
            {
                PartSizeParameterStackPanel.Visibility = Visibility.Collapsed;
                Grid.SetColumnSpan(PartSizePortStackPanel, 2);
                Grid.SetColumnSpan(PortPropertiesStackPanel, 2);
            }
            else
            {
                PartSizeParameterStackPanel.Visibility = Visibility.Visible;
                Grid.SetColumnSpan(PartSizePortStackPanel, 1);
                Grid.SetColumnSpan(PortPropertiesStackPanel, 1);
            }
        }

        /// <summary>
        /// Sets stuff like preview image and some tags
        /// </summary>
        /// <param name="partFamilyWrapperDic"></param>
        /// <param name="partFamilyMultiSelectType"></param>
        /// <param name="domain"></param>
        public void SetPartFamilyWrapper(Dictionary<string, PartFamilyWrapper> partFamilyWrapperDic, PartFamilyMultiSelectType partFamilyMultiSelectType, FamilyType domain)
        {
            // A null or empty dictionary is ignored, which keeps the previous wrappers, selection
            // type and domain.
            if (partFamilyWrapperDic == null || partFamilyWrapperDic.Count == 0)
            {
                return;
            }

            m_CurrentPartFamilyWrapperDic = partFamilyWrapperDic;
            m_PartFamilyMultiSelectType = partFamilyMultiSelectType;
            m_domain = domain;
        }

        public void SetBlockInfo(Dictionary<string, BlockInfo> currentBlockInfoDic)
        {
            // A null or empty dictionary keeps the previously stored block info.
            if (currentBlockInfoDic != null && currentBlockInfoDic.Count > 0)
            {
                m_currentBlockInfoDic = currentBlockInfoDic;
            }
        }

        /// <summary>
        /// Clears fields, doesn't remove anything, just clears
        /// </summary>
        public void ClearFields()
        {
            PartSizePropertiesDataGrid.Content = null;
            PortSizePortsDataGrid.Content = null;
            PartSizeParametersDataGrid.Content = null;
            CleanPreviewDisplayImage();
            // Passing false also removes the all-ports tab, so PortTabs ends up empty.
            ClearPortTabs(false);
            SizeMultiplePartFamilesImageBorder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Fills the size props
        /// Builds Port tabs and puts the images in the preview
        /// Mainly goes to fill the props of things like sizes, parameters
        /// </summary>
        private void FillProps()
        {
            // RefreshPartSizeProps has to run before FilleSizeParameters, because MapOverrideProps
            // at the end of the latter needs both row lists.
            RefreshPartSizeProps();
            CreatePortTabs();
            // The all-ports tab is the last item, so this selects the combined port view. With no
            // tabs at all, as for actuators, this sets -1, which the selection handler ignores.
            PortTabs.SelectedIndex = PortTabs.Items.Count - 1;
            if (m_domain == FamilyType.eNone)
            {
                FillBlockPreviewImg();
            }
            else
            {
                FilleSizeParameters();
                FillSizePreviewImg();
            }
        }

        /// <summary>
        /// Refreshes the info in the ListView
        /// (In the main window)
        /// </summary>
        public void RefreshProps()
        {
            // Rebuilds only the part-level grid. It returns the rows unwrapped, so any override
            // mapping from MapOverrideProps is lost until FilleSizeParameters runs again.
            RefreshPartSizeProps();
        }

        /// <summary>
        /// Removes the picture from the preview
        /// </summary>
        public void CleanPreviewDisplayImage()
        {
            // The Image source is cleared and the bitmap disposed and nulled, so the large-preview
            // popup will not open afterwards.
            SizePreivewImage.Source = null;
            if (m_SizePreviewImage != null)
            {
                m_SizePreviewImage.Dispose();
                m_SizePreviewImage = null;
            }
        }

        /// <summary>
        /// Builds a Block Name part - port property
        /// </summary>
        /// <param name="blockInfo"></param>
        /// <returns></returns>
        private PartPortProperty CreateBlockNamePPP(BlockInfo blockInfo)
        {
            if (blockInfo == null)
            {
                return null;
            }

            // A pending replacement block in NewBlockInfo takes precedence over the current block
            // name.
            string blockName = blockInfo.NewBlockInfo == null ? blockInfo.BlockName : blockInfo.NewBlockInfo.BlockName;
            // The row is hidden when more than one part family is selected; for example, with two
            // families isHidden is true.
            bool isHidden = m_CurrentPartFamilyWrapperDic != null && m_CurrentPartFamilyWrapperDic.Count > 1;
            return new PartPortProperty(HelperUtils.BlockName, typeof(string), false, false, isHidden, Properties.Resources.IDS_CP_BLOCK_NAME, string.Empty, blockName);
        }

        /// <summary>
        /// Builds a Valve Operator part - port property
        /// </summary>
        /// <param name="part"></param>
        /// <returns></returns>
        private PartPortProperty CreateValveOperatorPPP(Part part)
        {
            if (m_CurrentPartFamilyWrapperDic == null || m_CurrentPartFamilyWrapperDic.Count == 0)
            {
                return null;
            }

            // Returns null when the part's family is not among the current wrappers or has no
            // repository, and the caller then adds no operator row.
            if (!m_CurrentPartFamilyWrapperDic.ContainsKey(part.PartFamilyID) || m_CurrentPartFamilyWrapperDic[part.PartFamilyID].PartFamily.Repository == null)
            {
                return null;
            }

            var partWrapper = m_CurrentPartFamilyWrapperDic[part.PartFamilyID];
            var newValue = string.Empty;
            // Spec mode reads the default operator stored for this part GUID, and a null result
            // becomes an empty string; catalog mode reads the operator from the mapping.
            if (this.IsSpec)
            {
                var pguid = part.PartGuid;
                var def = PartHelper.GetSpecValveDefaultOperator(partWrapper.PartFamily.Repository, pguid);
                newValue = def == null ? string.Empty : def.ToString();
            }
            else
            {
                newValue = PartHelper.GetCatalogValveOperatorFromMapping(partWrapper.PartFamily.Repository, part);
            }

            return new PartPortProperty(Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.DefaultOperator, typeof(string), false, false, false, Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_CP_VALVE_OPERATOR, string.Empty, newValue);
        }

        /// <summary>
        /// Setting fields permission comes from PartFamilyMultiSelectType
        /// </summary>
        /// <param name="allVaries"></param>
        /// <param name="isReadOnly"></param>
        public void SetFieldsPermission(bool allVaries, bool isReadOnly)
        {
            // Only stored here; the grids show the new permissions after their next rebuild.
            m_allVaries = allVaries;
            m_isReadOnly = isReadOnly;
        }

        public void RefreshPartSizeProps()
        {
            // With no collections the method returns before SizePropsToUI, so the grid keeps
            // whatever it showed before.
            if (m_PartSizePropsList == null || m_PartSizePropsList.Count == 0)
            {
                return;
            }

            if (m_domain == FamilyType.eNone)
            {
                // block info
                foreach (var item in m_PartSizePropsList)
                {
                    if (m_currentBlockInfoDic.ContainsKey(item.Part.PartGuid))
                    {
                        var blockInfo = m_currentBlockInfoDic[item.Part.PartGuid];
                        var blockNameProperty = CreateBlockNamePPP(blockInfo);
                        if (blockNameProperty != null)
                        {
                            // An existing row only gets its value updated, and a missing one is
                            // added, so repeated refreshes never add duplicate block name rows.
                            if (item.Contains(blockNameProperty.Name))
                            {
                                item[blockNameProperty.Name].PropertyValue = blockNameProperty.PropertyValue;
                            }
                            else
                            {
                                item.Add(blockNameProperty.Name, blockNameProperty);
                            }
                        }
                    }
                }
            }

            if (CurrentPartList != null)
            {
                // Valve Operator
                foreach (var part in CurrentPartList)
                {
                    // Only parts with an actuator get an operator row; the same builder serves
                    // both spec and catalog.
                    if (HelperUtils.HaveActuator(part, IsSpec))
                    {
                        // build and update valve operator
                        // spec and desk is the same
                        var valveOp = CreateValveOperatorPPP(part);
                        if (valveOp != null)
                        {
                            // Matched by Part reference; a part without a collection gets no
                            // operator row.
                            var props = m_PartSizePropsList.FirstOrDefault(p => p.Part == part);
                            if (props != null)
                            {
                                if (props.Contains(valveOp.Name))
                                {
                                    props[valveOp.Name].PropertyValue = valveOp.PropertyValue;
                                }
                                else
                                {
                                    props.Add(valveOp.Name, valveOp);
                                }
                            }
                        }
                    }
                }
            }

            SizePropsToUI();
        }

        private void MapOverrideProps()
        {
            // Mapping needs both row lists filled, a selection of one geometry in different sizes,
            // and at least one actuator family. Otherwise it returns and the rows stay plain.
            if (m_SizePropsList == null || m_SizePropsList.Count == 0)
                return;

            if (m_SizeParameterList == null || m_SizeParameterList.Count == 0)
                return;

            if (m_PartFamilyMultiSelectType != PartFamilyMultiSelectType.eSameGeoNameDiffSize)
                return;

            var isActuator = m_CurrentPartFamilyWrapperDic.Values.Any(p => p.IsActuator);
            if (!isActuator)
                return;

            for (int i = 0; i < m_SizePropsList.Count; i++)
            {
                var item = m_SizePropsList[i];
                // Only the actuator height and width rows are candidates; since the filter is
                // exact, the Contains test below just tells height from width.
                if (item.IdentityName != HelperUtils.ActuatorHeight && item.IdentityName != HelperUtils.ActuatorWidth)
                    continue;

                var isHeight = item.IdentityName.Contains(HelperUtils.ActuatorHeight);
                // Finds the geometry parameter row whose name contains the localized actuator
                // height or width text; without one the row stays unwrapped.
                var act = m_SizeParameterList.FirstOrDefault(c => c.IdentityName.Contains(isHeight ? Properties.Resources.IDS_ACTUATOR_HEIGHT : Properties.Resources.IDS_ACTUATOR_WIDTH));
                if (act == null)
                    continue;

                var newItem = new OverridePropertyDisplaySetting(item)
                {
                    MappingPDS = act,
                };
                // Replacing the item inside the bound BindingList raises a list change, so the
                // grid shows the wrapper without being rebound.
                m_SizePropsList[i] = newItem;
            }
        }

        private void SizePropsToUI()
        {
            // Clearing the old list empties the grid it is still bound to before the new list is
            // assigned.
            m_SizePropsList?.Clear();
            // Each edit in the grid arrives as a new value and a property name, and is routed by
            // that name to UpdatePartSizePipingProp.
            Action<object, object> clickAction = (newValue, propName) => { UpdatePartSizePipingProp(propName.ToString(), newValue); };
            m_SizePropsList = Helper.ConvertProp2DisplayList(Convert2OrderedKeyValueCollection(m_PartSizePropsList),
                clickAction, m_allVaries, m_isReadOnly, this.IsSpec);
            PartSizePropertiesDataGrid.Content = m_SizePropsList;
        }

        private List<OrderedKeyValueCollection<string, PartPortProperty>> Convert2OrderedKeyValueCollection(List<PartNonGeneralPropertiesKeyValueCollection> partSizePropsList)
        {
            return partSizePropsList.Select(partSizeProps => (OrderedKeyValueCollection<string, PartPortProperty>)partSizeProps).ToList();
        }

        private void CreatePortTabs()
        {
            // Resetting the cached width makes LayoutTabItems measure a freshly created tab.
            m_TabSizeWidth = 0;
            MoreSizeBtn.Visibility = Visibility.Collapsed;
            // Actuator families show no port tabs and an empty port grid.
            if (m_CurrentPartFamilyWrapperDic.Values.Any(p => p.IsActuator))
            {
                ClearPortTabs(false);
                PortSizePortsDataGrid.Content = null;
                return;
            }

            ClearPortTabs(true);

            // Parts with different geometries only get the all-ports tab; this return comes before
            // the handler is detached, so it stays subscribed.
            if (m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eDiffClassDiffGeoName
                || m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eSameClassDiffGeoName)
            {
                return;
            }

            m_TabNames.Clear();
            m_TabNames.Add(new MenuItemModel()
            {
                Header = (string)all_port_tab.Header,
                IsActive = false,
                Command = CreateMenuCommand(),
            });

            // Detached while tabs are inserted, so insertions fire no selection handling and no
            // partial grid fills; it is reattached at the end.
            PortTabs.SelectionChanged -= PortTabs_SelectionChanged;
            // Max throws on an empty list; the change callback only gets here with at least one
            // part.
            int tabCount = CurrentPartList.Max(p => p.Ports.Count);
            //for dispaly port tab follow part old strategy
            //assume all of parts have applicative ports,so only out port and it's widest tab for only control
            var part = CurrentPartList.FirstOrDefault(p => p.Ports.Count == tabCount);
            if (part == null)
            {
                return;
            }

            var ports = part.Ports.OrderBy(p => p.Name);
            int i = 0;
            foreach (Port port in ports)
            {
                TabItem tabItem = new TabItem();

                // Gathers the same-named port from every selected part; parts without that port
                // add nothing. Edits on this tab go to all of these ports.
                List<Port> tagPorts = new List<Port>(); ;
                foreach (Part p in CurrentPartList)
                {
                    tagPorts.AddRange(p.Ports.Where(x => x.Name == port.Name));
                }

                // Every "S" is removed, not only a leading one; for example "S2" becomes "2", and
                // the same header is used for the overflow menu entry.
                string header = port.Name.Replace("S", string.Empty);
                tabItem.Header = header;
                tabItem.Name = port.Name;
                tabItem.Tag = tagPorts;
                tabItem.PreviewMouseLeftButtonDown += PortTab_PreviewMouseLeftButtonDown;
                // Inserting at a rising index keeps the port tabs in name order ahead of the
                // all-ports tab, which stays last.
                PortTabs.Items.Insert(i++, tabItem);
                m_TabNames.Add(new MenuItemModel() { Header = header, IsActive = false, Command = CreateMenuCommand() });
            }

            PortTabs.SelectionChanged += PortTabs_SelectionChanged;
        }

        private void PortTab_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var src = sender as TabItem;
            // Clicking the tab that is already selected needs no check.
            if (src == null || src == PortTabs.SelectedItem)
            {
                return;
            }

            // Marking the event handled stops the tab switch while the current port grid holds an
            // invalid value, and a warning is shown instead.
            if (!Helper.IsControlValid(PortSizePortsDataGrid))
            {
                e.Handled = true;
                Helper.ShowPropertyInvalidWarning(m_SnCManager.MainWindow);
            }
        }

        private void LayoutTabItems()
        {
            int len = PortTabs.Items.Count;
            // Nothing to lay out with one tab or before the panel has a width.
            if (len <= 1 || PortPropertiesStackPanel.ActualWidth == 0)
            {
                return;
            }

            // Width left for port tabs after the all-ports tab. The measurement uses the second
            // item, assumed to be as wide as any port tab.
            double w = PortPropertiesStackPanel.ActualWidth - all_port_tab.ActualWidth;
            if (m_TabSizeWidth == 0)
            {
                var tab = PortTabs.Items[1] as TabItem;
                var size = new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity);
                tab.Measure(size);
                m_TabSizeWidth = tab.DesiredSize.Width;
            }

            // The fit count adds one for the all-ports tab. For example, 300 of panel minus 60
            // leaves 240; with 50 per tab that gives floor(4.8)+1 = 5 tabs.
            int showtCnt = (int)Math.Floor(w / m_TabSizeWidth) + 1;
            if (showtCnt >= len) // all shows
            {
                MoreSizeBtn.Visibility = Visibility.Collapsed;
                foreach (TabItem item in PortTabs.Items)
                {
                    item.Visibility = Visibility.Visible;
                }
            }
            else  // does not show all
            {
                MoreSizeBtn.Visibility = Visibility.Visible;
                m_TabNames.ForEach(p => p.IsActive = false);
                // The all-ports entry and the selected tab's entry are always kept active, matched
                // by header text.
                m_TabNames[0].IsActive = true;

                var selected = PortTabs.SelectedItem as TabItem;
                var sel = m_TabNames.FirstOrDefault(p => p.Header == (string)(selected.Header));
                sel.IsActive = true;

                int selActiveCount = m_TabNames.Count(p => p.IsActive);

                // Walks from the end, so the all-ports tab and the last port tabs are kept first.
                // Inactive tabs are shown only while fewer than showtCnt-1 entries are active. For
                // example, with showtCnt 5 and all-ports selected, only three port tabs stay
                // visible.
                for (int i = len - 1; i >= 0; i--)
                {
                    var tabItem = PortTabs.Items[i] as TabItem;

                    var it = m_TabNames.FirstOrDefault(p => p.Header == (string)(tabItem.Header));
                    if (it == null)
                        continue;

                    if (it.IsActive)
                    {
                        tabItem.Visibility = Visibility.Visible;
                        continue;
                    }

                    if (selActiveCount >= showtCnt - 1)
                    {
                        tabItem.Visibility = Visibility.Collapsed;
                        it.IsActive = false;
                    }
                    else
                    {
                        tabItem.Visibility = Visibility.Visible;
                        it.IsActive = true;
                        selActiveCount++;
                    }
                }
            }
        }

        private ICommand CreateMenuCommand()
        {
            if (m_menuCommand == null)
            {
                // The parameter is the clicked header. The matching tab is selected unless it
                // already is, or unless the port grid is invalid, which shows the same warning as
                // a tab click.
                m_menuCommand = new MenuItemCommand(p =>
                {
                    foreach (TabItem item in PortTabs.Items)
                    {
                        if ((string)item.Header == p)
                        {
                            if (PortTabs.SelectedItem == item)
                                break;

                            if (!Helper.IsControlValid(PortSizePortsDataGrid))
                            {
                                Helper.ShowPropertyInvalidWarning(m_SnCManager.MainWindow);
                                return;
                            }

                            PortTabs.SelectedItem = item;
                            break;
                        }
                    }
                });
            }

            return m_menuCommand;
        }

        private void PartSizeProps_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            LayoutTabItems();
        }

        private void PartSizeProps_Loaded(object sender, RoutedEventArgs e)
        {
            LayoutTabItems();
        }

        private void MoreSizeBtn_Click(object sender, RoutedEventArgs e)
        {
            // The button's own context menu lists every tab entry and stays open until dismissed.
            var menu = ContextMenuService.GetContextMenu((sender as DependencyObject));
            if (menu == null)
                return;

            menu.ItemsSource = m_TabNames;
            menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            menu.PlacementTarget = e.OriginalSource as UIElement;
            menu.StaysOpen = true;
            menu.IsOpen = true;
        }

        private void ClearPortTabs(bool bLeaveAllPortsTab)
        {
            if (PortTabs.Items.Count > 0)
            {
                // all_port_tab is the element declared in XAML; it is removed here and re-added as
                // the only item when asked.
                PortTabs.Items.Clear();
            }

            if (bLeaveAllPortsTab)
            {
                PortTabs.Items.Add(all_port_tab);
            }
        }

        /// <summary>
        /// When you have more than one part selected, this bad boy fills properties
        /// </summary>
        private void FillPartSizePropsForAllPorts()
        {
            // Each part's property set comes from its first port and its part type; the values are
            // then filled from all of the part's ports.
            m_SizePropsList_Port?.Clear();
            List<OrderedKeyValueCollection<string, PartPortProperty>> props = new List<OrderedKeyValueCollection<string, PartPortProperty>>();
            foreach (Part part in CurrentPartList)
            {
                Port port = part.Ports[0];
                if (port != null)
                {
                    var partSizeProps = PartHelper.getPortSizeProperties(port, part.PartType);
                    var propertiesKeyValueCollection = m_PartSizePropsList.FirstOrDefault(p => p.Part == part);
                    // Parts without a collection are left out, so the grid only shows parts that
                    // can take the edit.
                    if (propertiesKeyValueCollection != null)
                    {
                        foreach (var key in partSizeProps.Keys)
                            partSizeProps[key].PropertyValue = PartHelper.GetValueByPropNameForAllPorts(propertiesKeyValueCollection.Ports, key);
                        props.Add(partSizeProps);
                    }
                }
            }

          

            // Edits here are written to every port of every selected part.
            Action<object, object> clickAction = (newValue, propName) => { UpdatePartSizePropsForAllPorts(propName.ToString(), newValue); };
            m_SizePropsList_Port = Helper.ConvertProp2DisplayList(props, clickAction, m_allVaries, m_isReadOnly, this.IsSpec);
            PortSizePortsDataGrid.Content = m_SizePropsList_Port;
        }



        private void FillPortProps()
        {
            m_SizePropsList_Port?.Clear();
            // Valve actuators have no port grid; after the clear above, the bound list stays
            // empty.
            if (this.CurrentPartList == null || this.CurrentPartList.Any(p => p.PartType == HelperUtils.ValveActuator))
            {
                return;
            }

            // The tab's Name holds the raw port name, used as the key into each part's ports.
            var pid = (PortTabs.SelectedItem as TabItem).Name;
            List<OrderedKeyValueCollection<string, PartPortProperty>> props = new List<OrderedKeyValueCollection<string, PartPortProperty>>();
            foreach (Part part in CurrentPartList)
            {
                Port port = part.Ports[pid];
                if (port != null)
                {
                    var propertiesKeyValueCollection = m_PartSizePropsList.FirstOrDefault(p => p.Part == part);
                    // A part contributes only if its collection has an entry for this port name.
                    if (propertiesKeyValueCollection != null && propertiesKeyValueCollection.Ports.Contains(port.Name))
                    {
                        PortNonGeneralProperties portProps = propertiesKeyValueCollection.Ports[port.Name];
                        props.Add(portProps);
                    }
                }
            }

            Action<object, object> clickAction = (newValue, propName) => { UpdatePartSizePortProperty(propName.ToString(), newValue); };
            m_SizePropsList_Port = Helper.ConvertProp2DisplayList(props, clickAction, m_allVaries, m_isReadOnly, this.IsSpec);
            PortSizePortsDataGrid.Content = m_SizePropsList_Port;
        }

        private void FillSizePreviewImg()
        {
            // Try get preview (if multiple part families with different geometry, preview is not applicable to all, so
            if (m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eDiffClassDiffGeoName || m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eSameClassDiffGeoName)
            {
                CleanPreviewDisplayImage();
                SizePreivewImage.Visibility = Visibility.Collapsed;
                SizeMultiplePartFamilesImageBorder.Visibility = Visibility.Visible;
            }
            else
            {
                SizePreivewImage.Visibility = Visibility.Visible;
                SizeMultiplePartFamilesImageBorder.Visibility = Visibility.Collapsed;

                Bitmap bmp = null;
                m_SizePreviewImage = null;
                // Renders the first selected part only. The helper fills two bitmaps: the one kept
                // in the field feeds the Image and the large popup, and the other is disposed
                // right away.
                Helper.GetPartGeomertyImage(CurrentPartList[0], ref bmp, ref m_SizePreviewImage);

                if (m_SizePreviewImage != null)
                {
                    SizePreivewImage.Source = HelperUtils.loadBitmap(m_SizePreviewImage);
                    bmp?.Dispose();
                }
                else
                {
                    CleanPreviewDisplayImage();
                }
            }
        }

        private void FillBlockPreviewImg()
        {
            // Clearing first leaves m_SizePreviewImage null in block mode, so the large-preview
            // popup does not open for blocks.
            CleanPreviewDisplayImage();
            if (m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eDiffClassDiffGeoName || m_PartFamilyMultiSelectType == PartFamilyMultiSelectType.eSameClassDiffGeoName)
            {
                SizePreivewImage.Visibility = Visibility.Collapsed;
                SizeMultiplePartFamilesImageBorder.Visibility = Visibility.Visible;
            }
            else
            {
                SizePreivewImage.Visibility = Visibility.Visible;
                SizeMultiplePartFamilesImageBorder.Visibility = Visibility.Collapsed;

                // A block preview is shown only for exactly one selected part that has block info.
                if (this.m_currentBlockInfoDic == null || this.m_currentBlockInfoDic.Count == 0 || this.CurrentPartList == null || this.CurrentPartList.Count > 1)
                    return;

                var part = CurrentPartList.First();
                if (!this.m_currentBlockInfoDic.ContainsKey(part.PartGuid))
                    return;

                var currentBlockInfo = this.m_currentBlockInfoDic[part.PartGuid];
                if (currentBlockInfo == null)
                    return;

                var partFamilyImgFilePath = currentBlockInfo.PartFamilyPreviewImagePath;
                // A pending replacement block's preview path is tried first. If that file is
                // missing or blank, the family preview path is used; anything else leaves the
                // image empty.
                var current = currentBlockInfo.NewBlockInfo == null ? currentBlockInfo : currentBlockInfo.NewBlockInfo;

                // first use current block preview
                // then use partfamily preview
                var filePath = current.PreviewImagePath;
                if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
                {
                    filePath = partFamilyImgFilePath;
                }

                // just make shure the path is correct
                if (!string.IsNullOrWhiteSpace(filePath) && File.Exists(filePath))
                {
                    // The Bitmap is only read from disk for the conversion and is disposed right
                    // after.
                    using (var img = new Bitmap(filePath))
                    {
                        SizePreivewImage.Source = HelperUtils.loadBitmap(img);
                    }
                }
            }
        }

        private void FilleSizeParameters()
        {
            m_SizeParameterList?.Clear();

            List<OrderedKeyValueCollection<string, PartPortProperty>> _props = new List<OrderedKeyValueCollection<string, PartPortProperty>>();
            // Parts with no geometry parameters add nothing to the parameter grid.
            foreach (var item in m_PartSizePropsList)
            {
                var pps = item.Geometries;
                if (pps == null || pps.Count == 0)
                    continue;

                for (int i = 0; i < pps.Count; i++)
                {
                    var key = pps.Keys[i];
                    var val = pps[key];
                    pps[key] = val;
                }

                _props.Add(pps);
            }

            Action<object, object> clickAction = (newValue, propName) => { UpdatePartSizeParameter(propName.ToString(), newValue); };
            m_SizeParameterList = Helper.ConvertProp2DisplayList(_props, clickAction, m_allVaries, m_isReadOnly, IsSpec);
            PartSizeParametersDataGrid.Content = m_SizeParameterList;
            // Must come after both row lists are built; it may swap actuator height and width rows
            // for override wrappers.
            this.MapOverrideProps();
        }

        private void PortTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CurrentPartList == null || CurrentPartList.Count == 0)
            {
                return;
            }

            // -1 occurs while tabs are cleared or when none exist.
            if (PortTabs.SelectedIndex == -1)
            {
                return;
            }

            LayoutTabItems();

            // The last tab is the all-ports tab, which gets the combined view; any other tab shows
            // its single port.
            if (PortTabs.SelectedIndex == PortTabs.Items.Count - 1)
            {
                FillPartSizePropsForAllPorts();
                return;
            }

            FillPortProps();
        }

        private void UpdatePartSizePipingProp(string propName, object propNewValue)
        {
            if (m_PartSizePropsList != null)
            {
                // Applies the value to each selected part that has the property key. For example,
                // with three parts where one lacks the key, only two are changed and marked
                // modified.
                foreach (PartNonGeneralPropertiesKeyValueCollection partSizeProps in m_PartSizePropsList)
                {
                    if (m_CurrentPartFamilyWrapperDic.ContainsKey(partSizeProps.Part.PartFamilyID))
                    {
                        PartFamilyWrapper wrapper = m_CurrentPartFamilyWrapperDic[partSizeProps.Part.PartFamilyID];

                        // Only update properties if the propName is in the Properties Collection
                        if (partSizeProps.Keys != null && partSizeProps.Keys.Contains(propName))
                        {
                            wrapper.IsModified = true;
                            partSizeProps.UpdateComponentSizeProperty(propName, propNewValue);
                            wrapper.PartFamily.SetSrcFileModified(true);
                        }
                    }
                }
            }

            // Runs even when nothing changed, so the parent's validity flag always reflects the
            // latest edit.
            NotifyParentToCheckValid();
        }

        private void UpdatePartSizePortProperty(string propName, object propNewValue)
        {
            // The ports come from the selected tab's Tag, meaning the same-named port of every
            // selected part.
            foreach (Port port in GetSelectedPorts())
            {
                if (m_CurrentPartFamilyWrapperDic.ContainsKey(port.Part.PartFamilyID))
                {
                    PartFamilyWrapper wrapper = m_CurrentPartFamilyWrapperDic[port.Part.PartFamilyID];
                    wrapper.IsModified = true;
                    m_PartSizePropsList.FirstOrDefault(p => p.Part == port.Part).UpdatePortParameter(port.Name, propName, propNewValue);
                    wrapper.PartFamily.SetSrcFileModified(true);
                }
            }

            NotifyParentToCheckValid();
            // Only a nominal diameter change makes the parent list refresh.
            UpdatePartSizeListView(propName);
        }

        private void UpdatePartSizePropsForAllPorts(string propName, object propNewValue)
        {
            foreach (PartNonGeneralPropertiesKeyValueCollection partSizeProps in m_PartSizePropsList)
            {
                if (m_CurrentPartFamilyWrapperDic.ContainsKey(partSizeProps.Part.PartFamilyID))
                {
                    PartFamilyWrapper wrapper = m_CurrentPartFamilyWrapperDic[partSizeProps.Part.PartFamilyID];
                    // Every wrapper in the selection is marked modified, whether or not any port
                    // has the property.
                    wrapper.IsModified = true;
                    foreach (string pid in partSizeProps.Ports.Keys)
                    {
                        partSizeProps.UpdatePortParameter(pid, propName, propNewValue);
                    }

                    wrapper.PartFamily.SetSrcFileModified(true);
                }
            }

            NotifyParentToCheckValid();
            UpdatePartSizeListView(propName);
        }

        private void UpdatePartSizeParameter(string propName, object propNewValue)
        {
            if (m_PartSizePropsList != null)
            {
                foreach (PartNonGeneralPropertiesKeyValueCollection partSizeProps in m_PartSizePropsList)
                {
                    if (m_CurrentPartFamilyWrapperDic.ContainsKey(partSizeProps.Part.PartFamilyID))
                    {
                        PartFamilyWrapper wrapper = m_CurrentPartFamilyWrapperDic[partSizeProps.Part.PartFamilyID];

                        // Only update geometry param if the propName is in the Geometries Collection
                        if (partSizeProps.Geometries != null && partSizeProps.Geometries.Keys.Contains(propName))
                        {
                            wrapper.IsModified = true;
                            partSizeProps.UpdateGeometryParam(propName, propNewValue);
                            wrapper.PartFamily.SetSrcFileModified(true);
                        }
                    }
                }
            }

            NotifyParentToCheckValid();
        }

        private void UpdatePartSizeListView(string propName)
        {
            // The size list view is refreshed only for nominal diameter edits on same-geometry,
            // different-size selections.
            if (propName != HelperUtils.NominalDiameter || m_PartFamilyMultiSelectType != PartFamilyMultiSelectType.eSameGeoNameDiffSize)
            {
                return;
            }

            // Parent callbacks need ParentWindow to be a PartSizeList; otherwise they do nothing.
            PartSizeList parent = m_ParentWindow as PartSizeList;
            if (parent != null)
            {
                parent.UpdatePartSizeListView();
            }
        }

        private List<Port> GetSelectedPorts()
        {
            // Tag is the port list stored by CreatePortTabs; the all-ports tab gets no such Tag
            // there.
            return (PortTabs.SelectedItem as TabItem).Tag as List<Port>;
        }

        /// <summary>
        /// Save all Parts in CurrentPartList
        /// </summary>
        public void Save()
        {
            // The using declaration disposes the logger when Save returns.
            using var logger = new UnifiedLogger();

            // Before we go and save, we need to update the port parameters if they are mapped
            HandleMapPropsBeforeSave();

            var wrappers = m_CurrentPartFamilyWrapperDic.Values.Where(p => p.IsModified);
            foreach (var wrapper in wrappers)
            {
                foreach (string pguid in wrapper.PartsNonGeneralProperties.Keys)
                {
                    // Each collection is committed on its own, so one failure is logged and the
                    // rest are still saved. IsModified is not reset here.
                    try
                    {
                        wrapper.PartsNonGeneralProperties[pguid].Update();
                    }
                    catch (Exception e)
                    {
                        logger.Error = e;
                    }
                }
            }
        }

        public void HandleMapPropsBeforeSave()
        {
            if (m_SizePropsList == null || m_SizePropsList.Count == 0)
                return;

            foreach (var item in m_SizePropsList)
            {
                var newItem = item as OverridePropertyDisplaySetting;
                if (newItem != null)
                {
                    // An unchecked override means the part property follows its linked geometry
                    // parameter, so that parameter's current value is copied across.
                    if (newItem.IsOverrideChecked == false)
                    {
                        if (newItem.MappingPDS != null)
                        {
                            var val = newItem.MappingPDS.Value;
                            UpdatePartSizePipingProp(newItem.IdentityName, val);
                        }
                    }
                }
            }
        }

        public void SetAllOverridePropsChecked(bool status)
        {
            // Only override wrappers are touched; plain rows are skipped by the type check.
            if (m_SizePropsList == null)
                return;

            foreach (var item in m_SizePropsList)
            {
                var newItem = item as OverridePropertyDisplaySetting;
                if (newItem != null)
                {
                    newItem.IsOverrideChecked = status;
                }
            }
        }

        public void RefreshBLKInfo(Dictionary<string, BlockInfo> currentBlockInfoDic)
        {
            // A null or empty dictionary keeps the previous block info, and the names and preview
            // are refreshed from that.
            SetBlockInfo(currentBlockInfoDic);
            RefreshBlockName();
            // update preview bmp
            FillBlockPreviewImg();
        }

        private void RefreshBlockName()
        {
            // Needs m_PartSizePropsList to be set when block info is present.
            if (m_currentBlockInfoDic == null || m_currentBlockInfoDic.Count == 0)
                return;

            foreach (var item in this.m_PartSizePropsList)
            {
                if (m_currentBlockInfoDic.ContainsKey(item.Part.PartGuid))
                {
                    var blkInfo = m_currentBlockInfoDic[item.Part.PartGuid];
                    if (item.Keys.Contains(HelperUtils.BlockName))
                    {
                        // The value is written directly on an existing row; only a missing row is
                        // built through CreateBlockNamePPP, which also sets the hidden flag.
                        item[HelperUtils.BlockName].PropertyValue = blkInfo.NewBlockInfo == null ? blkInfo.BlockName : blkInfo.NewBlockInfo.BlockName;
                    }
                    else
                    {
                        var bn = this.CreateBlockNamePPP(blkInfo);
                        if (bn != null)
                        {
                            item.Add(bn.Name, bn);
                        }
                    }
                }
            }

            SizePropsToUI();
        }

        /// <summary>
        /// Write-only. Validity checks and list refreshes reach the parent only when it is a
        /// PartSizeList.
        /// </summary>
        public UserControl ParentWindow
        {
            set
            {
                m_ParentWindow = value;
            }
        }

        private void NotifyParentToCheckValid()
        {
            PartSizeList parent = m_ParentWindow as PartSizeList;
            if (parent != null)
            {
                parent.CheckCurrentPartValidFlag();
            }
        }

        /// <summary>
        /// Kept so a dialog that is still open is reused.
        /// </summary>
        private PreviewImageDialog m_PID = null;

        private void OpenPreviewImg_Click(object sender, MouseButtonEventArgs e)
        {
            PopUpLargePreview();
        }

        private void PopUpLargePreview()
        {
            if (m_SizePreviewImage != null)
            {
                // A new dialog is created only when none exists or the old one is closed or
                // hidden. A dialog that is still open keeps its earlier image.
                if ((m_PID == null) || !m_PID.IsLoaded || !m_PID.IsVisible)
                {
                    m_PID = new PreviewImageDialog();
                    m_PID.Owner = this.m_SnCManager.MainWindow;
                    m_PID.Show();
                    // The image is assigned after Show, using the current rendered preview bitmap.
                    m_PID.PreviewSizeImage = m_SizePreviewImage;
                }
            }
        }
    }
}

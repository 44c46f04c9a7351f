/*
 * Lets the user change which actuator each valve size in a spec uses, and writes the changes back
 * to that spec's parts repository. The tree lists valve types, from the distinct short
 * descriptions, with their valve families under them. Selecting a node refills one six-column
 * working table that is bound to the grid: a family node gives one row per valve part, and a type
 * node gives one merged row per size shared by all of its families. Before the table is refilled,
 * CollectData stores its contents in m_FamilyMappingdic, keyed by family guid. SaveToSpecDB later
 * reads that cache to create actuator parts, update the valves and split ValveActuatorMap rows,
 * and then clears the cache, so CollectData must always run before it.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.PnP3dContentMgd;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using DataGrid = System.Windows.Controls.DataGrid;
using Path = System.IO.Path;
using Autodesk.ProcessPower.PnPAcExeBrandRes;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;
using NominalDiameter=Autodesk.ProcessPower.PartsRepository.NominalDiameter;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// ModifyValveOperatorMappingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ModifyValveOperatorMappingWindow
    {
        /// <summary>
        /// Working table shown in the grid, with columns fixed by InitializeSizeRecordTable. In
        /// family mode each row is one valve part. In group mode the first column holds the GROUP
        /// marker instead of a part guid. Its rows are cleared and rebuilt on every tree or spec
        /// change.
        /// </summary>
        private DataTable m_ValveActuatorRecordTable;
        /// <summary>
        /// Repository-column value that marks an actuator chosen from the actuator catalog.
        /// EditBtn_Click writes it, UpdatePreview compares against it, and SaveToSpecDB stores it
        /// as CatalogId on BLK actuators.
        /// </summary>
        private const string ActuaotrCatalogName = "Actuator Catalog";
        /// <summary>
        /// Closed and disposed in OnClosing when it is not null.
        /// </summary>
        private PipePartCatalog cat;
        /// <summary>
        /// Text values of actuator height and width for one valve part, which
        /// UpdateValveForActuatorChange copies onto the valve when saving.
        /// </summary>
        private class ActuatorHeightWidth
        {
            public string Height { get; set; }
            public string Width { get; set; }
        }
        /// <summary>
        /// Keyed by valve part guid. Filled by UpdateParameterSizes when the editors are built and
        /// by TBx_LostFocus when a value is entered.
        /// </summary>
        private readonly Dictionary<string, ActuatorHeightWidth> m_actuators = new Dictionary<string, ActuatorHeightWidth>();
        /// <summary>
        /// Per-family cache of edited size tables, keyed by family guid. Reselecting a family or
        /// building a group view reads it in place of the repository, so edits survive tree
        /// navigation until SaveToSpecDB consumes and clears it. It is also cleared on a spec
        /// switch.
        /// </summary>
        private Dictionary<string, VavleFamilyMappingInfo> m_FamilyMappingdic = new Dictionary<string, VavleFamilyMappingInfo>();
        /// <summary>
        /// Decides whether the first grid column is visible; SetGUIDColVisibility applies it.
        /// </summary>
        private bool m_showGUIDCol;
        private SpecFileObject m_CurrentSpecDB;
        private OperatorSetting m_operatorSetting;
        private string m_CurrentPartFamilyGuid;
        private List<string> m_CurrentFamilyList;
        private SelectMode m_CurrentSelectMode;
        /// <summary>
        /// Snapshot taken by the copy menu. It stays null until the first copy, and while it is
        /// null the paste menu stays disabled and ModifyDataTable does nothing.
        /// </summary>
        private DataTable m_copySource;

        #region Constructor

        /// <summary>
        /// CurrentSpec must be set before ExternalInitialize, because the tree and the spec combo
        /// box both read it. Assigning it also sets BeCurrentSpecSaved to true, since the new value
        /// differs from the initial null.
        /// </summary>
        public ModifyValveOperatorMappingWindow(ref SpecFileObject specFileObject, bool showGUIDCol = false)
        {
            CurrentSpec = specFileObject;
            m_showGUIDCol = showGUIDCol;
            InitializeComponent();
            ExternalInitialize();

            Services.Tracker.Track(this);
        }

        /// <summary>
        /// Returns before InitializeComponent when the path is empty or no spec matches it, which
        /// leaves the window without its content or tracking.
        /// </summary>
        public ModifyValveOperatorMappingWindow(string specPath, bool showGUIDCol = false)
        {
            if (string.IsNullOrEmpty(specPath))
            {
                return;
            }

            SpecFileObject spec = SpecFileCollection.GetSpecFileObject(specPath);
            if (spec == null)
            {
                return;
            }
            CurrentSpec = spec;
            m_showGUIDCol = showGUIDCol;
            InitializeComponent();
            ExternalInitialize();

            Services.Tracker.Track(this);
        }

        /// <summary>
        /// Order matters: the size table must exist before the tree is built, because tree
        /// selection fills it. InitSpecComboBox sets SelectedIndex, which can raise
        /// SelectionChanged, but that handler ignores the event until the combo box is loaded.
        /// </summary>
        private void ExternalInitialize()
        {
            Icon = HelperUtils.loadIcon(Resourses.SEAppIco);
            GetOperatorSetting();
            InitializeSizeRecordTable();
            InitializeValveTypeTreeView();
            InitSpecComboBox();
        }
        #endregion
            
        #region Property
        /// <summary>
        /// The setter acts only when a different object is assigned, and then marks the state as
        /// saved so the new spec starts with no pending edits.
        /// </summary>
        public SpecFileObject CurrentSpec
        {
            get { return m_CurrentSpecDB; }
            set
            {
                if (value != m_CurrentSpecDB)
                {
                    m_CurrentSpecDB = value;
                    BeCurrentSpecSaved = true;
                }
            }
        }

        /// <summary>
        /// False means there are edits that have not been written. Cell edits, paste and the Edit
        /// button clear it; SaveToSpecDB sets it back to true. SpecComboBox_SelectionChanged saves
        /// first when it is false.
        /// </summary>
        public bool BeCurrentSpecSaved { get; set; }

        public BitmapSource OperatorPreview { get; set; }

        public BitmapSource ValvePreview { get; set; }

        #endregion

        #region Operator Setting

        private void GetOperatorSetting()
        {
            m_operatorSetting = OperatorSetting.LoadFromXml(null);
        }

        public string CurrentPartFamilyGuid
        {
            get { return m_CurrentPartFamilyGuid; }
            set { m_CurrentPartFamilyGuid = value; }
        }

        public List<string> CurrentFamilyList
        {
            get { return m_CurrentFamilyList; }
            set { m_CurrentFamilyList = value; }
        }

        /// <summary>
        /// eNone after a reset, eFamily for a family node, eGroup for a type node. CollectData uses
        /// it to decide where the working table goes.
        /// </summary>
        public SelectMode CurrentSelectMode
        {
            get { return m_CurrentSelectMode; }
            set { m_CurrentSelectMode = value; }
        }
        #endregion

        #region Event Handle

        /// <summary>
        /// Adds one item per known spec, with its display text as content and its file name as
        /// tooltip. The tooltip is the key SpecComboBox_SelectionChanged later uses to look the
        /// spec up. The item that matches the current spec is selected.
        /// </summary>
        private void InitSpecComboBox()
        {
            foreach (var spec in SpecFileCollection.SpecFileDictionary)
            {
                SpecFileObject specFileObject = spec.Value;
                var comboboxItem = new ComboBoxItem(); 
                comboboxItem.Content = specFileObject.ToString();
                comboboxItem.ToolTip = specFileObject.FileName;
                int index = SpecComboBox.Items.Add(comboboxItem);
                if (specFileObject == CurrentSpec)
                {
                    SpecComboBox.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Before switching, the working table is moved into the cache and any pending changes are
        /// saved to the spec that is still current. Only when the selected file name differs, by
        /// ordinal comparison, are the preview, cache and table cleared and the tree rebuilt for
        /// the new spec. This keeps one spec's families from being applied to another.
        /// </summary>
        private void SpecComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combox = sender as ComboBox;
            // Skips selection changes raised during initialization, before the combo box is
            // loaded.
            if (!combox.IsLoaded)
            {
                return;
            }

            var selectedItem = combox.SelectedItem as ComboBoxItem;
            if (selectedItem == null)
            {
                return;
            }

            // collect the spec operator-size mapping relationship
            CollectData();

            if (!BeCurrentSpecSaved)
            {
                SaveToSpecDB();
            }

            var specName = (selectedItem.ToolTip).ToString();
            if (string.Compare(specName, CurrentSpec.FileName, StringComparison.Ordinal) != 0)
            {
                UpdatePreviewImage(null);
                m_FamilyMappingdic.Clear();
                m_ValveActuatorRecordTable.Rows.Clear();
                SpecFileObject currentSpec = SpecFileCollection.GetSpecFileObject(specName);
                CurrentSpec = currentSpec;

                InitializeValveTypeTreeView();
            }
        }

        // When tree view item got focus, raised once, to prevent from keep scrolling caused by set selected true.
        private void TreeViewItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Builds two levels: each valve type becomes a node tagged with the TYPE marker, and each
        /// of its families becomes a child tagged with the family guid and headed by the family's
        /// long description. All nodes share one context menu, and type nodes start expanded.
        /// </summary>
        private void InitializeValveTypeTreeView()
        {
            SpecFileObject spec = CurrentSpec;
            ValveTypeTreeView.Items.Clear();

            foreach (string valveType in FetchValveTypes(spec.PartsRepository))
            {
                TreeViewItem typeItem = new TreeViewItem();
                typeItem.Header = valveType;
                typeItem.Tag = OperatorHelperUtils.TYPE;
                typeItem.ContextMenu = GetContextMenu();
                ValveTypeTreeView.Items.Add(typeItem);

                foreach (KeyValuePair<string, string> pair in FetchValveFamilies(spec.PartsRepository, valveType))
                {
                    TreeViewItem item = new TreeViewItem();
                    item.Header = pair.Value;
                    item.Tag = pair.Key;
                    item.ContextMenu = GetContextMenu();
                    typeItem.Items.Add(item);
                }
                typeItem.IsExpanded = true;
            }
        }

        /// <summary>
        /// A right click selects the node under the pointer, so copy and paste act on it. That
        /// selection also reloads the table through SelectedItemChanged. Paste is enabled only once
        /// a snapshot exists.
        /// </summary>
        private void ValveTypeTreeView_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.Source is TreeViewItem && e.RightButton == MouseButtonState.Pressed)
            {
                (e.Source as TreeViewItem).IsSelected = true;
                var menuItem = FindName("PasteMenu") as MenuItem;
                if (menuItem != null)
                {
                    menuItem.IsEnabled = m_copySource != null;
                }               
            }
        }

        #region Copy Paste Function

        private ContextMenu m_treeContextMenu;
        /// <summary>
        /// Builds one shared menu on first use. RegisterName puts the items in the window's name
        /// scope so FindName("PasteMenu") can reach them. Because a name can be registered only
        /// once per scope, the menu must not be rebuilt.
        /// </summary>
        private ContextMenu GetContextMenu()
        {
            if (m_treeContextMenu == null)
            {
                m_treeContextMenu = new ContextMenu();
                MenuItem copyMenuItem = new MenuItem();
                copyMenuItem.Header = Properties.Resources.IDS_MVOW_GROUP_COPY_MENU;
                copyMenuItem.Click += copyMenu_Click;
                RegisterName("CopyMenu", copyMenuItem);
                m_treeContextMenu.Items.Add(copyMenuItem);

                MenuItem pasteItem = new MenuItem();
                pasteItem.Header = Properties.Resources.IDS_MVOW_GROUP_PASTE_MENU;
                pasteItem.Click += pasteMenu_Click;
                pasteItem.IsEnabled = false;
                RegisterName("PasteMenu", pasteItem);
                m_treeContextMenu.Items.Add(pasteItem);
            }
            return m_treeContextMenu;
        }

        /// <summary>
        /// Applies the copied snapshot to the current working table, marks the spec unsaved and
        /// refreshes the preview for the current grid selection.
        /// </summary>
        private void pasteMenu_Click(object sender, RoutedEventArgs e)
        {
            if (!(ValveTypeTreeView.SelectedItem is TreeViewItem selectedItem))
            {
                return;
            }
            
            ModifyDataTable(m_ValveActuatorRecordTable);
            BeCurrentSpecSaved = false;
            UpdatePreview(SizeRecordGridView);
        }
        /// <summary>
        /// For each snapshot row, finds rows in dt with the same size value and copies the
        /// geometry, actuator type, repository and actuator family guid columns. A source value of
        /// VARIES leaves that column alone. Valve guid and size are never changed. Example: a
        /// snapshot row for 4" with type T sets T on every 4" row of dt, whether dt is a family
        /// table or a group table. Returns false only when there is no snapshot.
        /// </summary>
        private bool ModifyDataTable(DataTable dt)
        {
            if (m_copySource == null)
            {
                return false;
            }
            var itor = m_copySource.Rows.GetEnumerator();
            while (itor.MoveNext())
            {
                DataRow dr = itor.Current as DataRow;
                string condition = string.Format("size='{0}'", dr[HelperUtils.Size]);
                DataRow[] drs = dt.Select(condition);
                foreach (var row in drs)
                {
                    if ((string) dr[OperatorHelperUtils.ActuatorGeometryDefinition] !=
                        OperatorHelperUtils.VARIES)
                    {
                        row[OperatorHelperUtils.ActuatorGeometryDefinition] =
                            dr[OperatorHelperUtils.ActuatorGeometryDefinition];
                    }

                    if ((string) dr[OperatorHelperUtils.ActuatorTypeColName] != OperatorHelperUtils.VARIES)
                    {
                        row[OperatorHelperUtils.ActuatorTypeColName] = dr[OperatorHelperUtils.ActuatorTypeColName];
                    }

                    if ((string) dr[OperatorHelperUtils.RepositoryColName] != OperatorHelperUtils.VARIES)
                    {
                        row[OperatorHelperUtils.RepositoryColName] = dr[OperatorHelperUtils.RepositoryColName];
                    }

                    if ((string) dr[OperatorHelperUtils.ActuatorFamilyGuidColName] != OperatorHelperUtils.VARIES)
                    {
                        row[OperatorHelperUtils.ActuatorFamilyGuidColName] =
                            dr[OperatorHelperUtils.ActuatorFamilyGuidColName];
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Commits any cell still being edited so its value reaches the table, swallowing errors
        /// from the commit. Clone copies only the schema, and ImportRow then copies each row, so
        /// the snapshot is independent of later edits to the working table.
        /// </summary>
        private void copyMenu_Click(object sender, RoutedEventArgs e)
        {
            if (!(ValveTypeTreeView.SelectedItem is TreeViewItem selectedItem))
            {
                return;
            }
            // collect data
            try
            {
                SizeRecordGridView.CommitEdit();
            }
            catch
            {
            }
            m_copySource = m_ValveActuatorRecordTable.Clone();
            foreach (DataRow dr in m_ValveActuatorRecordTable.Rows)
            {
                m_copySource.ImportRow(dr);
            }

        }
        #endregion
        /// <summary>
        /// Moves the working table into the cache according to the current mode. An empty table or
        /// eNone stores nothing. It must run before the table is cleared or the spec is saved,
        /// which is why the tree, spec, OK and Apply handlers call it first.
        /// </summary>
        private void CollectData()
        {
            if (m_ValveActuatorRecordTable == null || m_ValveActuatorRecordTable.Rows.Count < 1)
            {
                return;
            }

            try
            {
                // Pushes an edit in progress into the table before it is copied; errors are
                // ignored.
                SizeRecordGridView.CommitEdit();
            }
            catch
            {
            }

            SelectMode currentSelectMode = CurrentSelectMode;
            switch (currentSelectMode)
            {
                case SelectMode.eNone:
                    return;
                case SelectMode.eFamily:
                {
                    if (string.IsNullOrEmpty(CurrentPartFamilyGuid))
                    {
                        return;
                    }

                    if (m_FamilyMappingdic.ContainsKey(CurrentPartFamilyGuid))
                    {
                        // In family mode the cache entry holds a copy of the working table.
                        m_FamilyMappingdic[CurrentPartFamilyGuid].SizeMappingTable = m_ValveActuatorRecordTable.Copy();
                    }
                    else
                    {
                        VavleFamilyMappingInfo content = new VavleFamilyMappingInfo(CurrentPartFamilyGuid);
                        content.SizeMappingTable = m_ValveActuatorRecordTable.Copy();
                        m_FamilyMappingdic.Add(CurrentPartFamilyGuid, content);
                    }
                }
                    break;
                case SelectMode.eGroup:
                {
                    // In group mode the merged rows are spread over every family of the selected
                    // type.
                    foreach (var familyGuid in CurrentFamilyList)
                    {
                        if (!string.IsNullOrEmpty(familyGuid))
                        {
                            TranslateGroupTableToFamilyTableInfo(familyGuid, m_ValveActuatorRecordTable);
                        }
                    }
                }
                    break;
            }
        }

        /// <summary>
        /// Merges edited group rows into one family's cached table. When the family is not yet
        /// cached, its table is first built from the repository exactly as family mode loads it,
        /// then accepted so those rows start as Unchanged. Only group rows whose RowState is not
        /// Unchanged are applied, to every family row of the same size. Of those, only actuator
        /// type, repository and actuator family guid are copied, each only when it is not VARIES.
        /// The copied rows become Modified, which is what SaveToSpecDB looks for.
        /// </summary>
        private void TranslateGroupTableToFamilyTableInfo(string familyGuid, DataTable groupTable)
        {
            DataTable copy = null;
            if (m_FamilyMappingdic.ContainsKey(familyGuid))
            {
                copy = m_FamilyMappingdic[familyGuid].SizeMappingTable;
            }
            else
            {
                copy = groupTable.Clone();

                // translate spec data to vavle family mapping info
                VavleFamilyMappingInfo content = new VavleFamilyMappingInfo(familyGuid);
                // get all size rows
                Part valve = null;
                PartQueryResults results = CurrentSpec.PartsRepository.SelectPartsByFamilyGuid(HelperUtils.Valve, familyGuid);
                while ((valve = results.NextPart()) != null)
                {
                    string valvePartGuid = valve.PartGuid;
                    NominalDiameter valveSize = valve.NominalDiameter;
                    string valveSizeStr = valveSize.ToDisplayString(null);
                    string actuatorPartGuid = valve[HelperUtils.ActuatorPartSizeId].ToString();

                    // Valves with no actuator part id get no row at all.
                    if (string.IsNullOrEmpty(actuatorPartGuid))
                    {
                        continue;
                    }

                    Part actuator = CurrentSpec.PartsRepository.FindPart(actuatorPartGuid);
                    if (actuator != null)
                    {
                        string actuatorType = actuator[HelperUtils.ActuatorType].ToString();
                        string actuatorShape = actuator[HelperUtils.ContentGeometryParamDefinition].ToString();

                        copy.Rows.Add(new object[]
                        {
                            valvePartGuid, 
                            valveSizeStr,
                            actuatorShape,
                            actuatorType,
                            CurrentSpec.PartsRepository.Name,
                            actuator.PartFamilyID
                        });
                    }
                    else
                    {
                        // An actuator id that is set but not found in the repository gives a row
                        // with type "None" and empty actuator columns.
                        copy.Rows.Add(new object[]
                        {
                            valvePartGuid,
                            valveSizeStr,
                            "", 
                            "None",
                            "",
                            ""
                        });
                    }
                }
                content.SizeMappingTable = copy;

                // add to dictionary
                m_FamilyMappingdic.Add(familyGuid, content);
                
                // Accepting after the rows are loaded makes them the baseline, so only values
                // changed by group edits show up as changes.
                copy.AcceptChanges();
            }

            // update by group table
            foreach (DataRow groupRow in groupTable.Rows)
            {
                if (groupRow.RowState != DataRowState.Unchanged)
                {
                    var groupSizeValue = groupRow[OperatorHelperUtils.SizeColName].ToString();
                    foreach (DataRow savedRow in copy.Rows)
                    {
                        var savedSizeValue = savedRow[OperatorHelperUtils.SizeColName].ToString();
                        if (groupSizeValue.Equals(savedSizeValue))
                        {
                            var groupActuatorTypeValue = groupRow[OperatorHelperUtils.ActuatorTypeColName].ToString();
                            if (!groupActuatorTypeValue.Equals(OperatorHelperUtils.VARIES))
                            {
                                savedRow[OperatorHelperUtils.ActuatorTypeColName] = groupActuatorTypeValue;
                            }

                            var groupSpecNameValue = groupRow[OperatorHelperUtils.RepositoryColName].ToString();
                            if (!groupSpecNameValue.Equals(OperatorHelperUtils.VARIES))
                            {
                                savedRow[OperatorHelperUtils.RepositoryColName] = groupSpecNameValue;
                            }

                            var groupFamilyGuildValue = groupRow[OperatorHelperUtils.ActuatorFamilyGuidColName].ToString();
                            if (!groupFamilyGuildValue.Equals(OperatorHelperUtils.VARIES))
                            {
                                savedRow[OperatorHelperUtils.ActuatorFamilyGuidColName] = groupFamilyGuildValue;
                            }
                        }
                    }
                }
            }
            m_FamilyMappingdic[familyGuid].SizeMappingTable = copy;
        }

        /// <summary>
        /// Depth-first search over the tree by ordinal tag match, selecting the first hit.
        /// Selecting raises SelectedItemChanged, which reloads the grid before this returns true.
        /// </summary>
        private bool FindItemToSelect(ItemCollection items, string searchTag)
        {
            if (items != null && items.Count > 0)
            {
                foreach (TreeViewItem item in items)
                {
                    if (string.Compare(((item).Tag).ToString(), searchTag, StringComparison.Ordinal) == 0)
                    {
                        item.IsSelected = true;
                        return true;
                    }
                    ItemCollection childItems = item.Items;

                    if (childItems != null && childItems.Count > 0)
                    {
                        if (FindItemToSelect(childItems, searchTag))
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Selects the family node, then for each requested size selects the first grid row whose
        /// size text matches exactly. The table row index is used directly as the grid item index.
        /// Sizes with no match are skipped.
        /// </summary>
        public void SetSelectedPart(string familyGuid, List<string> sizeList)
        {
            ItemCollection collection = ValveTypeTreeView.Items;

            if (string.IsNullOrEmpty(familyGuid))
            {
                return;
            }

            if (FindItemToSelect(collection, familyGuid))
            {
                if (sizeList == null)
                {
                    return;
                }
                DataTable dt = SizeRecordGridView.DataContext as DataTable;
                SizeRecordGridView.SelectedItems.Clear();

                foreach (string size in sizeList)
                {
                    for (int iRow = 0; iRow < dt.Rows.Count; iRow++)
                    {
                        if (string.Compare(dt.Rows[iRow][OperatorHelperUtils.SizeColName].ToString(), size, StringComparison.Ordinal) == 0)
                        {
                            object item = SizeRecordGridView.Items[iRow];
                            SizeRecordGridView.SelectedItems.Add(item);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// CollectData must run before Rows.Clear, or the edits made for the node being left are
        /// lost. After the reset, a type node produces merged group rows and a family node loads
        /// that family's rows. Both paths end with AcceptChanges, so later edits are the only rows
        /// that count as changed.
        /// </summary>
        private void ValveTypeTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var selectedViewItem = ValveTypeTreeView.SelectedItem as TreeViewItem;
            if (selectedViewItem == null)
            {
                return;
            }

            // collect the spec operator-size mapping relationship
            CollectData();

            CurrentPartFamilyGuid = null;
            CurrentSelectMode = SelectMode.eNone;
            m_ValveActuatorRecordTable.Rows.Clear();
            selectedViewItem.Focus();

            var currentSelectTag = ((selectedViewItem.Tag)).ToString();
            // Type nodes carry the TYPE marker as tag; every other node carries a family guid.
            if (string.Compare(currentSelectTag, OperatorHelperUtils.TYPE, StringComparison.Ordinal) == 0)
            {
                // The rows offered are the sizes common to every family of the type. Example:
                // family A has sizes 2, 3 and 4, and family B has 3, 4 and 6, which leaves 3 and
                // 4.
                CurrentSelectMode = SelectMode.eGroup;
                List<NominalDiameter> structList = null;
                List<string> FamilyList = new List<string>();
                foreach (TreeViewItem childItem in selectedViewItem.Items)
                {
                    List<NominalDiameter> childStructList = new List<NominalDiameter>();
                    var familyGuid = ((childItem.Tag)).ToString();
                    if (!string.IsNullOrEmpty(familyGuid))
                    {
                        FamilyList.Add(familyGuid);
                        Part part = null;
                        PartQueryResults results =
                            CurrentSpec.PartsRepository.SelectPartsByFamilyGuid(HelperUtils.Valve, familyGuid);
                        while ((part = results.NextPart()) != null)
                        {
                            string valvePartGuid = part.PartGuid;
                            NominalDiameter valvePartSize = part.NominalDiameter;                     
                            if (!childStructList.Contains(valvePartSize))
                            {
                                childStructList.Add(valvePartSize);
                            }
                        }

                        // The first family seeds the list. Each later family removes the sizes it
                        // lacks, which gives the intersection.
                        if (structList == null)
                        {
                            structList = new List<NominalDiameter>();
                            structList.AddRange(childStructList);
                        }
                        else
                        {
                            List<NominalDiameter> tempList = new List<NominalDiameter>();
                            tempList.AddRange(structList);
                            foreach (var element in tempList)
                            {
                                if (!childStructList.Contains(element) && structList.Contains(element))
                                {
                                    structList.Remove(element);
                                }
                            }
                        }
                    }
                }
                CurrentFamilyList = FamilyList;

                // For each common size, values are merged across families. A column takes the
                // first value found and becomes VARIES once a family disagrees. Example: Gear from
                // A and Lever from B give VARIES. Geometry keeps its first non-empty value and
                // never becomes VARIES.
                if (structList != null)
                {
                    foreach (var size in structList)
                    {
                        string size_str = size.ToDisplayString(null);
                        string actuatorType = string.Empty;
                        string specChildRecord = null;
                        string specGuid = null;
                        string actuatorGeometryDef = string.Empty;
                        foreach (var familyGuid in FamilyList)
                        {
                            // A cached family contributes its edited table. Otherwise the
                            // repository valves at that size supply only type and geometry, so
                            // repository and family guid stay empty unless some cached family
                            // fills them.
                            if (m_FamilyMappingdic.ContainsKey(familyGuid))
                            {
                                foreach (DataRow groupRow in m_FamilyMappingdic[familyGuid].SizeMappingTable.Rows)
                                {
                                    var groupSizeValue = groupRow[OperatorHelperUtils.SizeColName].ToString();
                                    if (size_str.Equals(groupSizeValue))
                                    {
                                        string groupActuatorTypeValue =
                                            groupRow[OperatorHelperUtils.ActuatorTypeColName].ToString();
                                        string groupActuatorGeomDef =
                                            groupRow[OperatorHelperUtils.ActuatorGeometryDefinition].ToString();
                                        string groupSpecNameValue =
                                            groupRow[OperatorHelperUtils.RepositoryColName].ToString();
                                        string groupFamilyGuidValue =
                                            groupRow[OperatorHelperUtils.ActuatorFamilyGuidColName].ToString();
                                        if (string.IsNullOrEmpty(actuatorType))
                                        {
                                            actuatorType = groupActuatorTypeValue;
                                        }
                                        else if (!actuatorType.Equals(groupActuatorTypeValue) &&
                                                 !actuatorType.Equals(OperatorHelperUtils.VARIES) &&
                                                 !actuatorType.Equals(groupActuatorTypeValue))
                                        {
                                            actuatorType = OperatorHelperUtils.VARIES;
                                        }
                                        if (string.IsNullOrEmpty(actuatorGeometryDef))
                                        {
                                            actuatorGeometryDef = groupActuatorGeomDef;
                                        }

                                        if (specChildRecord == null)
                                        {
                                            specChildRecord = groupSpecNameValue;
                                        }
                                        else if (!specChildRecord.Equals(groupSpecNameValue) &&
                                                 !specChildRecord.Equals(OperatorHelperUtils.VARIES) &&
                                                 !specChildRecord.Equals(groupSpecNameValue))
                                        {
                                            specChildRecord = OperatorHelperUtils.VARIES;
                                        }

                                        if (specGuid == null)
                                        {
                                            specGuid = groupFamilyGuidValue;
                                        }
                                        else if (!specGuid.Equals(groupFamilyGuidValue) &&
                                                 !specGuid.Equals(OperatorHelperUtils.VARIES) &&
                                                 !specGuid.Equals(groupFamilyGuidValue))
                                        {
                                            specGuid = OperatorHelperUtils.VARIES;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                PartQueryResults valveResult = CurrentSpec.PartsRepository
                                    .SelectPartByFamilyGuidNominalDiameter(
                                        HelperUtils.Valve, familyGuid, size);
                                Part valvePart = null;
                                while ((valvePart = valveResult.NextPart()) != null)
                                {
                                    var tempActuatorType =
                                        valvePart[HelperUtils.ActuatorType].ToString();
                                    var tempActuatorGeometryDef =
                                        valvePart[HelperUtils.ContentGeometryParamDefinition].ToString();
                                    if (string.IsNullOrEmpty(actuatorType))
                                    {
                                        actuatorType = tempActuatorType;
                                    }
                                    else if (!actuatorType.Equals(tempActuatorType) &&
                                             !actuatorType.Equals(OperatorHelperUtils.VARIES) &&
                                             !actuatorType.Equals(tempActuatorType))
                                    {
                                        actuatorType = OperatorHelperUtils.VARIES;
                                    }

                                    if (string.IsNullOrEmpty(actuatorGeometryDef))
                                    {
                                        actuatorGeometryDef = tempActuatorGeometryDef;
                                    }
                                }
                            }
                        }
                        
                        // Null means no family supplied a value; it is stored as an empty string.
                        specChildRecord = specChildRecord == null ? string.Empty : specChildRecord;
                        specGuid = specGuid == null ? string.Empty : specGuid;
                        // GROUP in the first column lets UpdatePreview tell a merged row from a
                        // real valve part row.
                        m_ValveActuatorRecordTable.Rows.Add(new object[]
                        {
                            OperatorHelperUtils.GROUP,
                            size_str,
                            actuatorGeometryDef,
                            actuatorType,
                            specChildRecord,
                            specGuid
                        });
                    }
                }

            }
            else
            {
                var tag = currentSelectTag;
                if (string.IsNullOrEmpty(tag))
                {
                    return;
                }
                // Family mode reuses the cached table if one exists, so edits survive leaving and
                // returning to the family. Otherwise the rows are read from the repository.
                CurrentPartFamilyGuid = tag;
                CurrentSelectMode = SelectMode.eFamily;
                if (m_FamilyMappingdic.ContainsKey(tag))
                {
                    foreach (DataRow dr in m_FamilyMappingdic[tag].SizeMappingTable.Rows)
                    {
                        m_ValveActuatorRecordTable.ImportRow(dr);
                    }
                }
                else
                {
                    Part valve = null;
                    PartQueryResults valveResults = CurrentSpec.PartsRepository.SelectPartsByFamilyGuid(HelperUtils.Valve, tag);
                    while ((valve = valveResults.NextPart()) != null)
                    {
                        string valvePartGuid = valve.PartGuid;
                        NominalDiameter valveSize = valve.NominalDiameter;
                        string valveSizeStr = valveSize.ToDisplayString(null);
                        string actuatorPartGuid = valve[HelperUtils.ActuatorPartSizeId].ToString();

                        if (string.IsNullOrEmpty(actuatorPartGuid))
                        {
                            continue;
                        }

                        Part actuator = CurrentSpec.PartsRepository.FindPart(actuatorPartGuid);
                        if (actuator != null)
                        {
                            string actuatorType = actuator[HelperUtils.ActuatorType].ToString();
                            string actuatorShape = actuator[HelperUtils.ContentGeometryParamDefinition].ToString();
                            m_ValveActuatorRecordTable.Rows.Add(new object[]
                            {
                                valvePartGuid,
                                valveSizeStr,
                                actuatorShape, 
                                actuatorType,
                                CurrentSpec.PartsRepository.Name,
                                actuator.PartFamilyID
                            });
                        }
                        else
                        {
                            m_ValveActuatorRecordTable.Rows.Add(new object[]
                            {
                                valvePartGuid,
                                valveSizeStr,
                                "",
                                "None",
                                "",
                                ""
                            });
                        }
                    }
                }
            }
            // Every loaded row becomes Unchanged, so RowState afterwards reflects only user edits.
            m_ValveActuatorRecordTable.AcceptChanges();
            UpdateMultiTextShow();

        }

        #endregion

        #region Operator-Size Mapping section

        /// <summary>
        /// Returns the distinct short descriptions in the Valve table. A description is dropped
        /// when its lower-cased text contains any entry of ValveWithoutActuators.
        /// </summary>
        public static StringCollection FetchValveTypes(PartsRepository.PartsRepository repository)
        {
            StringCollection valves = new StringCollection();
            PnPTable valveTable = repository.Database.Tables[HelperUtils.Valve];
            
            StringCollection columns = new StringCollection();
            columns.Add(HelperUtils.ShortDescription);
            DataTable dataTable = valveTable.SelectDistinct(columns, string.Empty, null);
            
            foreach (DataRow dataRow in dataTable.Rows)
            {
                // Filter out valves without actuators
                string valveItem = ((dataRow)[0]).ToString();
                bool beValveWithoutActuator = false;
                foreach(var filterText in HelperUtils.ValveWithoutActuators)
                {
                    if (valveItem.ToLower().Contains(filterText))
                    {
                        beValveWithoutActuator = true;
                        break;
                    }
                }
                if (!beValveWithoutActuator)
                {
                    valves.Add(((dataRow)[0]).ToString());
                }
            }
            return valves;
        }

        /// <summary>
        /// Maps family id to family long description for one valve type, using a SQL literal for
        /// the type. The first row per family id that passes HaveActuatorForSpec, checked on the
        /// valve body family id in the third column, is kept. Families that fail it are left out of
        /// the tree.
        /// </summary>
        public static Dictionary<string, string> FetchValveFamilies(PartsRepository.PartsRepository repository,
            string valveType)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();

            PnPTable valveTable = repository.Database.Tables[HelperUtils.Valve];
            StringCollection columns = new StringCollection();

            columns.Add(HelperUtils.PartFamilyId);
            columns.Add(HelperUtils.PartFamilyLongDesc);
            columns.Add(HelperUtils.ValveBodyFamilyId);

            // get the h/v/m part family id under selected valve type
            string condition = string.Format("{0}={1}", HelperUtils.ShortDescription, PnPDatabase.ToSQLLiteral(valveType));

            DataTable table = valveTable.SelectDistinct(columns,condition,null);
                
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    if (!dic.ContainsKey(row[0].ToString()))
                    {
                        // Filter out valves without actuators
                        if (HelperUtils.HaveActuatorForSpec(HelperUtils.Valve, row[2].ToString(), repository)
                            )
                        {
                            dic.Add(row[0].ToString(), row[1].ToString());
                        }
                    }
                }
            }
            return dic;
        }

        /// <summary>
        /// Column order is a contract: every Rows.Add elsewhere passes valve part guid, size,
        /// geometry definition, actuator type, repository and actuator family guid in this order.
        /// The table is both the DataContext, which SetSelectedPart reads back, and the source of
        /// the grid's default view.
        /// </summary>
        private void InitializeSizeRecordTable()
        {
            SetGUIDColVisibility();

            m_ValveActuatorRecordTable = new DataTable();
            m_ValveActuatorRecordTable.Columns.Add(OperatorHelperUtils.ValvePartGuidColName);
            m_ValveActuatorRecordTable.Columns.Add(OperatorHelperUtils.SizeColName);
            m_ValveActuatorRecordTable.Columns.Add(OperatorHelperUtils.ActuatorGeometryDefinition);
            m_ValveActuatorRecordTable.Columns.Add(OperatorHelperUtils.ActuatorTypeColName);
            m_ValveActuatorRecordTable.Columns.Add(OperatorHelperUtils.RepositoryColName);
            m_ValveActuatorRecordTable.Columns.Add(OperatorHelperUtils.ActuatorFamilyGuidColName);

            SizeRecordGridView.DataContext = m_ValveActuatorRecordTable;

            SizeRecordGridView.ItemsSource = m_ValveActuatorRecordTable.DefaultView;
        }

        /// <summary>
        /// Shows or collapses the first grid column.
        /// </summary>
        private void SetGUIDColVisibility()
        {
            System.Windows.Visibility guidVisibility = m_showGUIDCol ? Visibility.Visible : Visibility.Collapsed;
            SizeRecordGridView.Columns[0].Visibility = guidVisibility;
        }

        private void SizeRecordGridView_CellValueChanged(object sender, EventArgs e)
        {
            BeCurrentSpecSaved = false;
        }

        /// <summary>
        /// Picks the actuator to preview and returns it for UpdateParameterSizes. It returns null
        /// and clears the image when nothing is selected, the selected rows mix actuator types, or
        /// the shared type is VARIES. Catalog rows are looked up in the actuator catalog by family
        /// guid. Valve rows use the valve's own actuator when its type still matches. GROUP rows
        /// take the first spec actuator of that type. When none of these is found, the catalog is
        /// searched by type.
        /// </summary>
        private Part UpdatePreview(DataGrid gridView)
        {
            if(gridView.SelectedItems == null || gridView.SelectedItems.Count <= 0)
            {
                // clear image
                UpdatePreviewImageNull();
                return null;
            }
            Part preivewActuator = null;
            bool isSingleSel = true;
            string actuatorType = null;
            foreach (DataRowView dataRow in SizeRecordGridView.SelectedItems)
            {
                if (dataRow != null)
                {
                    string curActuatorType = dataRow.Row[OperatorHelperUtils.ActuatorTypeColName].ToString();
                    if (string.IsNullOrEmpty(actuatorType))
                    {
                        actuatorType = curActuatorType;
                    }
                    else if (string.Compare(curActuatorType, actuatorType, StringComparison.Ordinal) != 0)
                    {
                        isSingleSel = false;
                        break;
                    }
                }
            }

            // Empty types are skipped while comparing, so one typed row among untyped ones still
            // counts as a single type.
            if (isSingleSel && !string.IsNullOrEmpty(actuatorType) && string.Compare(actuatorType, OperatorHelperUtils.VARIES, StringComparison.Ordinal) != 0)
            {
                if (SizeRecordGridView.SelectedItems == null)
                {
                    return null;
                }
                // SelectedIndex is the first selected grid row, used as the index into the table.
                int selectedRow = SizeRecordGridView.SelectedIndex;
                if (m_ValveActuatorRecordTable.Rows[selectedRow][OperatorHelperUtils.RepositoryColName].ToString() == ActuaotrCatalogName)
                {
                    PipePartCatalog aCat = HelperUtils.GetActuatorCatalog();
                    string partFamilyGuid = m_ValveActuatorRecordTable.Rows[selectedRow][OperatorHelperUtils.ActuatorFamilyGuidColName].ToString();
                    PartQueryResults results = aCat.SelectPartsByFamilyGuid(HelperUtils.ValveActuator, partFamilyGuid);
                    if (results != null)
                    {
                        preivewActuator = results.NextPart();
                    }
                    
                }
                else
                {
                    string valvePartGuid = ((DataRowView)SizeRecordGridView.SelectedItem).Row[OperatorHelperUtils.ValvePartGuidColName].ToString();
                    if (string.Compare(valvePartGuid, OperatorHelperUtils.GROUP, StringComparison.Ordinal) != 0)
                    {
                        Part valve = CurrentSpec.PartsRepository.FindPart(valvePartGuid);
                        if (valve != null && string.Compare(actuatorType, valve[HelperUtils.ActuatorType].ToString(), StringComparison.Ordinal) == 0)
                        {
                            string actuatorPartGuid = valve[HelperUtils.ActuatorPartSizeId].ToString();
                            preivewActuator = CurrentSpec.PartsRepository.FindPart(actuatorPartGuid);
                        }
                    }
                    else
                    {
                        // get the catalog actuator
                        string condition = string.Format("{0}={1}", PnPDatabase.ToSQLIdentifier("ActuatorType"), PnPDatabase.ToSQLLiteral(actuatorType));
                        preivewActuator = CurrentSpec.PartsRepository.SelectParts(HelperUtils.ValveActuator, condition).NextPart();
                    }

                    if (preivewActuator == null)
                    {
                        string condition = string.Format("{0}={1}", PnPDatabase.ToSQLIdentifier("ActuatorType"), PnPDatabase.ToSQLLiteral(actuatorType));
                        preivewActuator = HelperUtils.GetActuatorCatalog().SelectParts(HelperUtils.ValveActuator, condition).NextPart();
                    }
                }

                UpdatePreviewImage(preivewActuator);               

            }
            else
            {
                UpdatePreviewImageNull();
            }
            return preivewActuator;
        }

        /// <summary>
        /// Runs UpdatePreview first, because its result decides which parameter editors are built.
        /// </summary>
        private void SizeRecordGridView_SelectionChanged(object sender, EventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid != null)
            {
                Part preivewActuator = UpdatePreview(dataGrid);
                UpdateParameterSizes(preivewActuator);

            }
            UpdateMultiTextShow();

        }

        /// <summary>
        /// Rebuilds one label and text box per actuator size parameter. Each selected row's
        /// geometry text is split into key=value pairs, and a key whose values differ, ignoring
        /// case, becomes VARIES. Example: "H=10,W=5" and "H=12,W=5" give H=VARIES and W=5. Segments
        /// without exactly one '=' are ignored. Returns with an empty panel when there is no part.
        /// </summary>
        private void UpdateParameterSizes(Part part)
        {
            ActuatorSizeParametricGrid.PropertiesContainer.Children.Clear();
            if (part == null)
            {
                return;
            }
            Dictionary<string, string> actuatorSizeList = new Dictionary<string, string>();
            foreach (var item in SizeRecordGridView.SelectedItems)
            {
                var dataRowView = (DataRowView) item;
                DataRow row = dataRowView.Row;
                if (row != null)
                {
                    var actuatorGeometry = row[OperatorHelperUtils.ActuatorGeometryDefinition].ToString().Split(',');
                    foreach (var element in actuatorGeometry)
                    {
                        var pair = element.Split('=');
                        if (pair.Count() == 2)
                        {
                            string key = pair[0];
                            string val = pair[1];
                            if (actuatorSizeList.ContainsKey(key))
                            {
                                if (string.Compare(actuatorSizeList[key], val, StringComparison.OrdinalIgnoreCase) != 0)
                                {
                                    actuatorSizeList[key] = OperatorHelperUtils.VARIES;
                                }
                            }
                            else
                            {
                                actuatorSizeList[key] = val;
                            }
                        }
                    }
                }
            }

            List<string> paramList = new List<string>();
            paramList.AddRange(actuatorSizeList.Keys);
            // For geometry names containing CPVX, that text is removed to get the shape name, and
            // ParameterMerger receives the key list together with the height and width labels.
            if (part.Geometry.Name.Contains("CPVX"))
            {
                var shapeName = part.Geometry.Name.Replace("CPVX", string.Empty);
                ParameterMerger.GetInstance().RetrieveActuatorParamsForSCEditor(paramList, shapeName, Properties.Resources.IDS_ACTUATOR_HEIGHT, Properties.Resources.IDS_ACTUATOR_WIDTH);
            }

           
            for (int i = 0; i < paramList.Count; i++)
            {
                var key = paramList[i];
                // The value is taken by position from the dictionary's values, paired with the key
                // at the same index in paramList.
                var val = actuatorSizeList.Values.ElementAt(i);
                Grid grid = new Grid();
                for (int iCol = 0; iCol < 2; iCol++)
                {
                    var def = new ColumnDefinition();
                    grid.ColumnDefinitions.Add(def);
                }
                var border = new Border();
                border.Margin = new Thickness(5);
                border.HorizontalAlignment = HorizontalAlignment.Stretch;
                border.VerticalAlignment = VerticalAlignment.Stretch;
                TextBlock textBlock = new TextBlock();
                textBlock.Text = key + ":";
                textBlock.ToolTip = key;
                textBlock.TextWrapping = TextWrapping.NoWrap;
                textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
                textBlock.VerticalAlignment = VerticalAlignment.Center;
                border.Child = textBlock;
                grid.Children.Add(border);
                Grid.SetColumn(border, 0);

                TextBox textBox = new TextBox();
                // The required-number style and its validation apply only when the application
                // defines that resource.
                if (Application.Current.Resources.Contains("TextBoxRequiredField"))
                {
                    textBox.Style = (Style)Application.Current.Resources["TextBoxRequiredField"];
                    RequiredModifier.SetFieldType(textBox, typeof(double));
                    RequiredModifier.SetIsRequired(textBox, true);
                    RequiredModifier.SetRequiredFieldMessage(textBox, Properties.Resources.IDS_VALUE_CANNOT_BE_CONVERTED_TO_TARGET_TYPE);
                }

                var valueConvertSuccessfully = Double.NegativeInfinity;
                // Numeric values held in neutral format are shown in the display number format;
                // text such as VARIES is shown unchanged.
                if (Double.TryParse(val, out valueConvertSuccessfully))
                {
                    textBox.Text = Helper.GlobalizationFormat(val, GlobalizationService.NumericNeutralInfo.NumberFormat, GlobalizationService.NumberDisplayCultrulInfo.NumberFormat);

                }
                else
                {
                    textBox.Text = val;

                }


                textBox.Margin = new Thickness(5);
                textBox.TextWrapping = TextWrapping.NoWrap;
                textBox.LostFocus += TBx_LostFocus;
                textBox.Tag = key;
                // Records the shown height or width for every selected valve, so saving writes
                // them even if the user never edits the box.
                var selectedList = SizeRecordGridView.SelectedItems;
                if (selectedList != null && selectedList.Count > 0)
                {
                    foreach (var item in selectedList)
                    {
                        var dataRowView = (DataRowView) item;
                        var valvePartGuid = dataRowView.Row[OperatorHelperUtils.ValvePartGuidColName].ToString();
                        if (key.Contains(Properties.Resources.IDS_ACTUATOR_HEIGHT))
                        {
                            if (m_actuators.ContainsKey(valvePartGuid))
                            {
                                m_actuators[valvePartGuid].Height = textBox.Text;
                            }
                            else
                            {
                                m_actuators.Add(valvePartGuid, new ActuatorHeightWidth() { Height = textBox.Text });
                            }
                        }
                        else if (key.Contains(Properties.Resources.IDS_ACTUATOR_WIDTH))
                        {
                            if (m_actuators.ContainsKey(valvePartGuid))
                            {
                                m_actuators[valvePartGuid].Width = textBox.Text;
                            }
                            else
                            {
                                m_actuators.Add(valvePartGuid, new ActuatorHeightWidth() { Width = textBox.Text });
                            }
                        }
                    }
                }
                grid.Children.Add(textBox);
                Grid.SetColumn(textBox, 1);
                ActuatorSizeParametricGrid.PropertiesContainer.Children.Add(grid);
            }
        }

        /// <summary>
        /// Applies an edited parameter value to all selected rows. VARIES is left as it is. A value
        /// that does not parse in the display culture shows a message and returns focus to the box
        /// through BeginInvoke, so the focus change runs after the current one finishes. Nothing is
        /// written when the selected rows have different actuator types.
        /// </summary>
        private void TBx_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox TBx = sender as TextBox;
            if (TBx == null)
            {
                return;
            }
            if (TBx.Tag == null)
            {
                return;
            }
            var key = (TBx.Tag).ToString();
            if (string.Compare(TBx.Text, OperatorHelperUtils.VARIES, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return;
            }
            double val = 0;
            try
            {
                // Input is parsed in the display culture. The value stored in the geometry is
                // written in neutral format.
                val = GlobalizationService.Parse(TBx.Text, GlobalizationService.NumberDisplayCultrulInfo.NumberFormat); 
            }
            catch
            {
                MessageBox.Show(Properties.Resources.IDS_INVALID_NUM_MSG);
                Dispatcher.BeginInvoke((ThreadStart) delegate { TBx.Focus(); });
                return;
            }

            var selectedList = SizeRecordGridView.SelectedItems;
            if (selectedList == null || selectedList.Count <= 0)
            {
                return;
            }
            bool isSingleType = true;
            string actuatorTypeStr = null;
            foreach (DataRowView dr in selectedList)
            {
                var actuatorTypeValue = dr.Row[OperatorHelperUtils.ActuatorTypeColName].ToString();
                if (string.IsNullOrEmpty(actuatorTypeStr))
                {
                    actuatorTypeStr = actuatorTypeValue;
                }
                else if (string.Compare(actuatorTypeValue, actuatorTypeStr, StringComparison.Ordinal) != 0)
                {
                    isSingleType = false;
                    break;
                }
            }

            if (isSingleType)
            {
                // Height and width are matched by the resource label text contained in the key.
                bool bHeight = key.Contains(Properties.Resources.IDS_ACTUATOR_HEIGHT);
                bool bWidth = key.Contains(Properties.Resources.IDS_ACTUATOR_WIDTH);
                foreach (DataRowView dr in selectedList)
                {
                    var valvePartGuid = dr.Row[OperatorHelperUtils.ValvePartGuidColName].ToString();
                    if (bHeight)
                    {
                        if (m_actuators.ContainsKey(valvePartGuid))
                        {
                            m_actuators[valvePartGuid].Height = val.ToString();
                        }
                        else
                        {
                            m_actuators.Add(valvePartGuid, new ActuatorHeightWidth() { Height = val.ToString() });
                        }
                    }
                    if (bWidth)
                    {
                        if (m_actuators.ContainsKey(valvePartGuid))
                        {
                            m_actuators[valvePartGuid].Width = val.ToString();
                        }
                        else
                        {
                            m_actuators.Add(valvePartGuid, new ActuatorHeightWidth() { Width = TBx.Text });
                        }
                    }
                    var actuatorGeometryDef = dr.Row[OperatorHelperUtils.ActuatorGeometryDefinition].ToString();
                    if (actuatorGeometryDef == null)
                    {
                        return;
                    }
                    string[] actuatorGeometry = actuatorGeometryDef.Split(',');
                    for (int i = 0; i < actuatorGeometry.Length; i++)
                    {
                        var pair = actuatorGeometry[i].Split('=');
                        if (pair.Count() == 2)
                        {
                            string k = pair[0];
                            string v = pair[1];
                            // Keys with a suffix are cut at the first space. Example: a key "H
                            // (mm)" becomes "H", which can then match the geometry key "H".
                            if (key.Contains(" ("))
                            {
                                key = key.Substring(0, key.IndexOf(' '));
                            }
                            if (string.Compare(k, key, StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                continue;
                            }
                            // The value is written back in neutral format. Example: "H=10,W=5"
                            // with key W and value 7 becomes "H=10,W=7" once the parts are joined
                            // again.
                            actuatorGeometry[i] = string.Format("{0}={1}", k, val.ToString(GlobalizationService.NumericNeutralInfo.NumberFormat));
                            break;
                        }
                    }
                    // Compile actuator shape defintion
                    dr.Row[OperatorHelperUtils.ActuatorGeometryDefinition] = actuatorGeometry.Aggregate((a, b) =>
                    {
                        return a + "," + b;
                    });
                }
            }
            
        }

        /// <summary>
        /// Shows the preview image and actuator type for a part, or clears both when there is no
        /// part or no image. OperatorPreview raises no change notification, so the binding target
        /// is refreshed by hand.
        /// </summary>
        private void UpdatePreviewImage(Part part)
        {
            if (part == null)
            {
                UpdatePreviewImageNull();
                return;
            }

            System.Drawing.Bitmap bmp = PartHelper.getValveSizePreviewImg(part);
            if (bmp != null)
            {
                OperatorPreview = HelperUtils.loadBitmap(bmp);
                OperatorPreviewImage.GetBindingExpression(System.Windows.Controls.Image.SourceProperty).UpdateTarget();

                PreivewLabel.Content = part[HelperUtils.ActuatorType];
            }
            else
            {
                UpdatePreviewImageNull();
            }
        }
           
        private void UpdatePreviewImageNull()
        {
            OperatorPreview = null;
            OperatorPreviewImage.GetBindingExpression(System.Windows.Controls.Image.SourceProperty).UpdateTarget();
            PreivewLabel.Content = null;
        }

        /// <summary>
        /// Finds a template actuator of the given type, first in the spec and then in the actuator
        /// catalog, and adds a new part built from it to the repository. actuator stays unchanged
        /// when neither source has that type. For BLK geometry the new part takes the template's
        /// guid.
        /// </summary>
        private void GetActuatorRecord(PartsRepository.PartsRepository repository, 
            string actuatorType, 
            string fromAcat,
            ref Part actuator)
        {
            Part actuatorTemplate = null;
            var condition = string.Format("{0}={1}", PnPDatabase.ToSQLIdentifier("ActuatorType"), PnPDatabase.ToSQLLiteral(actuatorType));
            actuatorTemplate = CurrentSpec.PipePartSpecification.SelectParts(HelperUtils.ValveActuator, condition).NextPart();
            if (actuatorTemplate == null)
            {
                actuatorTemplate = HelperUtils.GetActuatorCatalog().SelectParts(HelperUtils.ValveActuator, condition).NextPart();
                if (actuatorTemplate == null)
                {
                    return;
                }
            }

            actuator = repository.NewPart(actuatorTemplate, string.Empty, true);
            repository.AddPart(actuator);
            if (actuatorTemplate.Geometry.Domain == "BLK")
            {
                actuator.PartGuid = actuatorTemplate.PartGuid;
            }
        }

        /// <summary>
        /// Copies the actuator's family name, family id, part guid, operator type and actuator type
        /// onto the valve. Stored height and width are also copied when m_actuators has the valve,
        /// with any exception from that ignored. A null actuator blanks the five actuator fields.
        /// </summary>
        private void UpdateValveForActuatorChange(Part valve, Part actuator)
        {
            if (valve == null)
            {
                return;
            }
            if (actuator != null)
            {
                valve[HelperUtils.ActuatorFamilyName]   = actuator[HelperUtils.PartFamilyLongDesc];
                valve[HelperUtils.ActuatorFamilyId]     = actuator[HelperUtils.PartFamilyId];
                valve[HelperUtils.ActuatorPartSizeId]   = actuator.PartGuid.ToString();
                valve[HelperUtils.OperatorType]         = actuator[HelperUtils.OperatorType];
                valve[HelperUtils.ActuatorType]         = actuator[HelperUtils.ActuatorType];
                try
                {
                    if (m_actuators.ContainsKey(valve.PartGuid))
                    {
                        valve[HelperUtils.ActuatorHeight] = m_actuators[valve.PartGuid].Height;
                        valve[HelperUtils.ActuatorWidth] = m_actuators[valve.PartGuid].Width;
                    }
                }
                catch (Exception){}
            }
            else
            {
                valve[HelperUtils.ActuatorFamilyName]   = string.Empty;
                valve[HelperUtils.ActuatorFamilyId]     = string.Empty;
                valve[HelperUtils.ActuatorPartSizeId]   = string.Empty;
                valve[HelperUtils.OperatorType]         = string.Empty;
                valve[HelperUtils.ActuatorType]         = string.Empty;
            }
        }

        /// <summary>
        /// Returns the valve's long size description cut before the segment equal to its operator
        /// type, ignoring spaces and case. Example: with "A,B,C,Gear,D" and type gear the result is
        /// "A,B,C". When no segment matches, the cut is three segments from the end, and never
        /// fewer than one segment is kept. Example: a single segment gives -2, raised to 1. An
        /// empty operator type returns the description whole.
        /// </summary>
        private string getValveBodySizeLongDesc(Part valve)
        {
            if (valve == null)
            {
                return null;
            }

            string sizeLongDesc = null;
            string origSizeLongDesc = (valve[HelperUtils.PartSizeLongDesc]).ToString();
            string operatorType = (valve[HelperUtils.OperatorType]).ToString();

            if (!string.IsNullOrEmpty(operatorType))
            {
                string[] sizeDesArray = (valve[HelperUtils.PartSizeLongDesc]).ToString().Split(',');
                int operatorItemIndex = -1;
                for (int icount = 0; icount < sizeDesArray.Length; icount++)
                {
                    //ignore the blank characters and case
                    if (sizeDesArray[icount].Replace(" ", String.Empty).ToLower()
                        == operatorType.ToLower())
                    {
                        operatorItemIndex = icount;
                        break;
                    }
                }
                if (operatorItemIndex < 0)
                {
                    operatorItemIndex = sizeDesArray.Length - 3;
                }
                if (operatorItemIndex <= 0)
                {
                    operatorItemIndex = 1;
                }
                sizeLongDesc = string.Join(",", sizeDesArray, 0, operatorItemIndex);
            }
            else
            {
                sizeLongDesc = origSizeLongDesc;
            }
            return sizeLongDesc;
        }

        /// <summary>
        /// Writes every changed cached row to the repository with AutoAccept turned off. For each
        /// one it creates an actuator part, stores the row's type and geometry on it, and updates
        /// the valve. It then splits the ValveActuatorMap row covering the valve's size. Exceptions
        /// are printed rather than thrown, and the cache is cleared and the spec marked saved even
        /// after an error.
        /// </summary>
        private void SaveToSpecDB()
        {
            PartsRepository.PartsRepository writeRepository = CurrentSpec.PartsRepository;
            var oldValue = writeRepository.AutoAccept;
            writeRepository.AutoAccept = false;

            try
            {
                var valveFamilyMap = m_FamilyMappingdic;
                foreach (var record in valveFamilyMap)
                {
                    foreach (DataRow dr in record.Value.SizeMappingTable.Rows)
                    {
                        // Only rows edited since loading are written; Unchanged rows are skipped.
                        if (dr.RowState != DataRowState.Unchanged)
                        {
                            var valvePartGuid = dr[OperatorHelperUtils.ValvePartGuidColName].ToString();
                            var actuatorType = dr[OperatorHelperUtils.ActuatorTypeColName].ToString();
                            var reposirotyName = dr[OperatorHelperUtils.RepositoryColName].ToString();

                            // get actuaotr category from master database
                            Part valve = writeRepository.FindPart(valvePartGuid);
                            Part actuator = null;
                            GetActuatorRecord(writeRepository, actuatorType, reposirotyName, ref actuator);
                            if ((valve != null) && (actuator != null))
                            {
                                // Catalog block actuators also record the catalog family guid and
                                // the catalog name.
                                if (actuator.Geometry.Domain == "BLK")
                                {
                                    actuator[HelperUtils.CatalogPartFamilyId] =
                                        dr[OperatorHelperUtils.ActuatorFamilyGuidColName].ToString();
                                    actuator[HelperUtils.CatalogId] = ActuaotrCatalogName;
                                }

                                actuator[HelperUtils.ActuatorType] = actuatorType;
                                actuator[HelperUtils.ContentGeometryParamDefinition] =
                                    dr[OperatorHelperUtils.ActuatorGeometryDefinition].ToString();

                                UpdateValveForActuatorChange(valve, actuator);
                                
                                // Matches the map row for the valve's catalog family and unit
                                // whose range covers the valve size, or whose From equals it when
                                // To is null.
                                string paramSelection = string.Format(
                                    "ValvePartFamilyId=GUID'{0}' and NominalUnit='{1}' " +
                                    "and (ValveNominalDiameterTo is null and ValveNominalDiameterFrom={2} " +
                                    "or {2} between ValveNominalDiameterFrom and ValveNominalDiameterTo)",
                                    (valve["CatalogPartFamilyId"]).ToString(),
                                    valve.NominalDiameter.Units,
                                    valve.NominalDiameter.Value);
                                PartQueryResults oldValveActMap = writeRepository.SelectParts("ValveActuatorMap", paramSelection);
                                Part oldParameters = oldValveActMap.NextPart();

                                // Example of the split: an old row covers 2 to 8 with actuator A,
                                // and the valve at 4 now gets B. The sizes 2 and 3 get a new row
                                // with A, 6 and 8 get a new row with A, 4 alone gets B, and the
                                // old row is deleted. Nothing changes when no old row matches.
                                if (oldParameters != null)
                                {
                                    double fromSize = 0;
                                    try
                                    {
                                        fromSize = GlobalizationService.Parse(((oldParameters)["ValveNominalDiameterFrom"]).ToString(), GlobalizationService.NumericNeutralInfo.NumberFormat);
                                    }
                                    catch { }

                                    double toSize = 0;
                                    try
                                    {
                                        toSize = GlobalizationService.Parse((oldParameters["ValveNominalDiameterTo"]).ToString(), GlobalizationService.NumericNeutralInfo.NumberFormat);
                                    }
                                    catch { }

                                    // Lists all sizes of the valve body family in the same unit
                                    // that fall inside the old range.
                                    var partSizeResult = writeRepository.SelectParts("Valve", string.Format("ValveBodyFamilyId=GUID'{0}' and NominalUnit='{1}'",
                                        (valve["CatalogPartFamilyId"]).ToString(), valve.NominalDiameter.Units));
                                    List<Part> sizeList = new List<Part>();
                                    while (true)
                                    {
                                        Part part = partSizeResult.NextPart();
                                        if(part == null)
                                            break;
                                        if (part.NominalDiameter.Value >= fromSize &&
                                            part.NominalDiameter.Value <= toSize)
                                        {
                                            sizeList.Add(part);
                                        }
                                    }

                                    // new
                                    IEnumerable<Part> resSizeList = sizeList.Except(new List<Part> { valve }, new PartNominalDiameterComparer());
                                    // The below-size and above-size maps are built from the other
                                    // valve sizes and keep the old actuator of the old map row.
                                    Part oldActuator = writeRepository.FindPart(Convert.ToString(oldParameters["ActuatorPartSizeId"])) ?? actuator;
                                    IEnumerable<Part> beforeSizeList = resSizeList.Where(c => (c.NominalDiameter.Value >= fromSize && c.NominalDiameter.Value < valve.NominalDiameter.Value));
                                    if (beforeSizeList.Count() > 0)
                                    {
                                        AddValveActuatorMap(writeRepository, oldActuator, valve, beforeSizeList);
                                    }

                                    IEnumerable<Part>  afterSizeList = resSizeList.Where(c => (c.NominalDiameter.Value <= toSize && c.NominalDiameter.Value > valve.NominalDiameter.Value));
                                    if (afterSizeList.Count() > 0)
                                    {
                                        AddValveActuatorMap(writeRepository, oldActuator, valve, afterSizeList);
                                    }

                                    // save new to db
                                    AddValveActuatorMap(writeRepository, actuator, valve, new List<Part> { valve });
                                    // delete old
                                    oldParameters.Delete();
                                }
                                                                    

                            }
                        }
                    }
                }
                // Changes are accepted only if the repository accepted automatically before this
                // call; otherwise they are left for its owner. The finally block restores the flag
                // either way.
                if (oldValue)
                {
                    writeRepository.AcceptChanges();
                }
            }
            catch (Exception ex)
            {
                HelperUtils.PrintException(ex, true);
            }
            finally
            {
                writeRepository.AutoAccept = oldValue;
            }
            m_FamilyMappingdic.Clear();
            BeCurrentSpecSaved = true;
        }
   
        /// <summary>
        /// Adds one map row from an actuator to the valve's catalog family. The size range runs
        /// from the smallest to the largest diameter in parts; a single part gives From equal to
        /// To.
        /// </summary>
        private void AddValveActuatorMap(PartsRepository.PartsRepository repository, Part actuator, Part valve, IEnumerable<Part> parts)
        {
 
            Part mapRow = repository.NewPart("ValveActuatorMap");
            mapRow["ActuatorPartSizeId"] = new Guid(actuator.PartGuid);
            mapRow["ValvePartFamilyId"] = new Guid((valve["CatalogPartFamilyId"]).ToString());
            mapRow["NominalUnit"] = valve.NominalDiameter.Units;
            mapRow["ValveNominalDiameterFrom"] = parts.Min(c => c.NominalDiameter.Value);
            mapRow["ValveNominalDiameterTo"] = parts.Max(c => c.NominalDiameter.Value);
            repository.AddPart(mapRow);
        }

        /// <summary>
        /// Equality compares nominal diameter values, and the hash comes from the part guid. Except
        /// uses it in SaveToSpecDB to remove the edited valve from the list of sizes in range.
        /// </summary>
        internal class PartNominalDiameterComparer : IEqualityComparer<Part>
        {
            public bool Equals(Part x, Part y)
            {
                return x.NominalDiameter.Value == y.NominalDiameter.Value;
            }

            public int GetHashCode(Part obj)
            {
                return obj.PartGuid.GetHashCode();
            }
        }

        /// <summary>
        /// Visible when the selected tree node has children, meaning a type node, or when more than
        /// one grid row is selected. It raises no change notification, so UpdateMultiTextShow
        /// refreshes the binding.
        /// </summary>
        public System.Windows.Visibility IsMultiTextShow
        {
            get 
            {
                TreeViewItem selectedViewItem = ValveTypeTreeView.SelectedItem as TreeViewItem;
                if (selectedViewItem != null && selectedViewItem.HasItems)
                {
                    return Visibility.Visible;
                }

                if (SizeRecordGridView.SelectedItems.Count <= 1)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible; 
            }
        }

        private void UpdateMultiTextShow()
        {
            MultipleValveText.GetBindingExpression(UIElement.VisibilityProperty).UpdateTarget();      
        }

        /// <summary>
        /// Requires at least one selected row. When the dialog is confirmed with a part, every
        /// selected row gets its type, family id, the catalog name and its full geometry
        /// definition. The preview and editors then follow the new part, and the spec is marked
        /// unsaved.
        /// </summary>
        private void EditBtn_Click(object sender, RoutedEventArgs e)
        {
            IList selectedItems = SizeRecordGridView.SelectedItems;
            if (selectedItems == null || selectedItems.Count <= 0)
            {
                MessageBox.Show(Properties.Resources.IDS_NO_SIZE_SELECTED);
                return;
            }

            CustomizeValveOperatorWindow actuatorSelectDialog = new CustomizeValveOperatorWindow(HelperUtils.GetActuatorCatalog());
            actuatorSelectDialog.Owner = this;

            // ShowDialog returns a nullable bool, and Value reads it.
            if (actuatorSelectDialog.ShowDialog().Value)
            {
                if (actuatorSelectDialog.GetSelectedActuator() is Part part)
                {
                    var actuatorType = (part[HelperUtils.ActuatorType]).ToString();
                    for (int i = 0; i < selectedItems.Count; i++)
                    {
                        DataRow dataRow = ((DataRowView)(selectedItems[i])).Row;
                        dataRow[OperatorHelperUtils.ActuatorTypeColName] = actuatorType;

                        dataRow[OperatorHelperUtils.ActuatorFamilyGuidColName] = part.PartFamilyID;
                        dataRow[OperatorHelperUtils.RepositoryColName] = ActuaotrCatalogName;

                        //update actuator shape
                        dataRow[OperatorHelperUtils.ActuatorGeometryDefinition] = part.Geometry.Definition;

                    }
                    UpdatePreviewImage(part);
                    UpdateParameterSizes(part);
                    BeCurrentSpecSaved = false;
                    
                }

                try
                {
                    SizeRecordGridView.CommitEdit();
                }
                catch 
                {
                }
            }
           
        }
        #endregion

        #region Help
        /// <summary>
        /// CollectData must come first so the rows currently shown reach the cache that
        /// SaveToSpecDB writes.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            CollectData();
            SaveToSpecDB();

            DialogResult = true;
            Close();
        }
 
        /// <summary>
        /// Saves like OK but keeps the window open; the cache is empty afterwards.
        /// </summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            CollectData();
            SaveToSpecDB();
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            InvokeHelp();
        }

        /// <summary>
        /// Open help by pressing "F1" key
        /// </summary>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (Key.F1 == e.Key)
            {
                InvokeHelp();
            }
        }

        private void InvokeHelp()
        {
            // Opens the help topic registered for this dialog.
            HelpHookup.InvokeHelp("EditValveOperatorsDialog");
        }
        #endregion

        #region Close Window
        /// <summary>
        /// Releases cat, when set, before the base closing logic runs.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (cat != null)
            {
                cat.Close();
                cat.Dispose();
            }
            base.OnClosing(e);
        }
        #endregion
    }
}

/*
 * Lets the user pick, for each part class, which properties are updated automatically from a spec.
 * On construction it finds the piping project's parts repository and builds the settings by
 * merging schema defaults with an XML file kept beside the project file. It then fills a tree of
 * part classes and sets up a two-column grid of labelled checkboxes. Selecting a node rebinds the
 * grid to that class's settings table, and leaving a node refreshes its colour and its
 * checked/total count. SaveSettings writes the XML when something changed and stores the file's
 * write time as a project variable. A checkbox cell that draws a label and a checked list box with
 * per-item tooltips support the UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dDataLinks;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataLinks;

using Autodesk.ProcessPower;
using Autodesk.ProcessPower.DataObjects;

using Autodesk.ProcessPower.ProjectManagerUI;

using Autodesk.ProcessPower.PartsRepository;

using Autodesk.ProcessPower.PnP3dObjects;


namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public partial class SpecUpdateSettingsUserControl : UserControl
    {
        /// <summary>
        /// Null when the piping project, its data links manager or the 3d manager can't be
        /// obtained; PopulateTreeView then returns false and no tree is built.
        /// </summary>
        private PartsRepository.PartsRepository m_prTemplate = null;
        private PipingProject m_PipingProject;
        /// <summary>
        /// Stays null until InitializeSettings succeeds; the tree, grid, buttons and SaveSettings
        /// all dereference it.
        /// </summary>
        private SpecUpdateSettings m_Settings = null;
        /// <summary>
        /// Column of the settings data table that the checkbox column binds to.
        /// </summary>
        private const string UPDATE_AUTOMATICALLY = "Update Automatically";
        /// <summary>
        /// Column read after binding to supply each checkbox's label text.
        /// </summary>
        private const string PROPERTY_NAME = "Property Name";
        private const string PROPERTY = "Property";
        public SpecUpdateSettingsUserControl()
        {
            InitializeComponent();
            // Must run after InitializeComponent because it fills classTreeView, ClassDataGridView
            // and updateUserAddedPropertyCB, which that call creates.
            ExtraInitializeComponent();
        }
        /// <summary>
        /// Each early return leaves the control empty. Settings are loaded before the grid and tree
        /// because both read m_Settings.
        /// </summary>
        private void ExtraInitializeComponent()
        {
            PipingProject pipProj = PlantInstance.PlantApplication.ProjectPart("Piping") as PipingProject;
            if (pipProj == null)
            {
                return;
            }
            m_PipingProject = pipProj;
            DataLinksManager dataLinksMgr = pipProj.DataLinksManager;
            if (dataLinksMgr == null)
            {
                return;
            }
            DataLinksManager3d dataLinksMgr3d = DataLinksManager3d.Get3dManager(dataLinksMgr);
            if (dataLinksMgr3d == null)
            {
                return;
            }

            m_prTemplate = dataLinksMgr3d.ProjectPartsRepository;

            InitializeSettings();
            if (m_Settings == null) { return; }

            InitializeClassDataGridView();
            PopulateTreeView();

            updateUserAddedPropertyCB.Checked = m_Settings.BeUpdateUserAddedProperty;

        }
        /// <summary>
        /// Replaces m_Settings only and rebuilds neither the tree nor the grid; new values appear
        /// when a node is next selected.
        /// </summary>
        public void RefreshData()
        {
            InitializeSettings();
        }
        /// <summary>
        /// Example: a project file at X\Y\proj.xpp yields X\Y\ProjectSetupSpecUpdateSettings.xml.
        /// Without a current project, the file name is combined with the application's base
        /// directory.
        /// </summary>
        private string GetXMLSettingFile()
        {
            string fileName = "ProjectSetupSpecUpdateSettings.xml";
            string prjFolder = null;
            PlantProject prj = PlantInstance.PlantApplication.CurrentProject;
            if (prj != null)
            {
                string prjFile = prj.FileName;
                if (prjFile != null)
                {
                    // Everything before the last backslash is taken as the project folder; the
                    // search is ordinal.
                    int i = prjFile.LastIndexOf("\\", StringComparison.Ordinal);
                    prjFolder = prjFile.Substring(0, i);
                }
            }
            string filePath = null;
            if (String.IsNullOrEmpty(prjFolder))
            {
                filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            }
            else
            {
                filePath = Path.Combine(prjFolder, fileName);
            }
            return filePath;
        }
        public void InitializeSettings()
        {
            // Schema values are the defaults, and the saved XML is merged into them. MergeCopy
            // takes setting by ref, so it may change or replace that object.
            SpecUpdateSettings setting = SpecUpdateSettings.GetFromDBSchema(m_prTemplate,
                SettingType.ProjectSetupSetting);
            string xmlFilePath = GetXMLSettingFile();

            SpecUpdateSettings savedXMLSetting = SpecUpdateSettings.LoadFromXml(xmlFilePath,
                SettingType.ProjectSetupSetting);
            SpecUpdateSettings.MergeCopy(ref setting, savedXMLSetting);

            // Stores the path so that the argument-less ToXml call in SaveSettings writes back to
            // the same file.
            setting.SetXmlFilePath(xmlFilePath);
            m_Settings = setting;
        }

        /// <summary>
        /// Builds the whole tree from the EngineeringItems table down. Returns false when there is
        /// no parts repository.
        /// </summary>
        public bool PopulateTreeView()
        {
            if (m_prTemplate == null) { return false; }
            
            TreeNode topTN = new TreeNode();
            AddTreeViewItems(HelperUtils.EngineeringItems, ref topTN); 
            topTN.ExpandAll();
            classTreeView.Nodes.Add(topTN);

            // Selecting the top node raises AfterSelect, which loads the grid for it, so the grid
            // is filled on first display.
            classTreeView.SelectedNode = topTN;
            
            return true;
        }
        /// <summary>
        /// Return the display name for the className, which can be a specCompoent (e.g. Pipe,
        ///   or fitting) or the EngineeringItems (i.e. top level table).
        /// </summary>
        private string getDisplayName(string className)
        {
            string displayName = className;
            // The top-level table gets a localized label; every other class name is resolved by
            // the parts repository.
            if (className.Equals(HelperUtils.EngineeringItems))
            {
                displayName = LocalResources.IDS_SPECUPDATE_SPECCOMPONENTS;
            }
            else
            {
                displayName = m_prTemplate.GetPartTypeDisplayName(className);
            }
            return displayName;
        }
        /// <summary>
        /// Set the treeNode tn's color and text display based on the
        ///   SpecUpdateSettings.
        ///   Note: This code works only because only two levels are displayed,
        ///   (the "EngineediongItems" and Specification. Specifically, the code
        ///   only looks at the current node's (tn) child's specification.
        /// </summary>
        private void SetTreeNodeDisplay(TreeNode tn)
        {
            // Counts come from the settings for the class named tn.Name, giving three cases. With
            // no properties the node is grey and shows a tooltip. With none checked it is black.
            // Otherwise it is blue with a suffix formatted from both counts, for example 3 of 10.
            int numChecked = 0;
            int numTotal = 0;
            m_Settings.getPartClassSettingStatus(tn.Name, ref numChecked, ref numTotal);
            string displayName =  getDisplayName(tn.Name);
            if (numTotal == 0)
            {
                tn.ForeColor = Color.FromArgb(153, 153, 144);
                tn.Text = displayName;
                tn.ToolTipText = LocalResources.IDS_SPECUPDATE_NOPROP_TOOLTIP;
            }
            else if (numChecked == 0)
            {
                tn.ForeColor = Color.FromArgb(0, 0, 0);
                tn.Text = displayName;
            }
            else
            {
                tn.ForeColor = Color.FromArgb(0, 102, 204);
                string suffix = String.Format(LocalResources.IDS_SPECUPDATE_TREENODE_HEADERSUFFIX, numChecked, numTotal);
                tn.Text = displayName + suffix;
            }
        }
        /// <summary>
        /// Recursive. It names the node after the table and sets its display, then adds one child
        /// per derived table in alphabetical order. Equipment, nozzle and the listed
        /// connection-type tables are skipped case-insensitively, along with their whole subtrees.
        /// </summary>
        private void AddTreeViewItems(string TableName, ref TreeNode BaseTN)
        {
            PnPTable table = m_prTemplate.Database.Tables[TableName];
            BaseTN.Name = table.Name;
            SetTreeNodeDisplay(BaseTN);

            // ArrayList.Adapter wraps the derived-table list without copying it, so Sort orders
            // that list in place.
            ArrayList list = ArrayList.Adapter(table.DerivedTables);
            list.Sort();
            foreach (string sbName in list)
            {
                if (string.Compare(sbName, HelperUtils.Equipment, StringComparison.OrdinalIgnoreCase) == 0
                    || string.Compare(sbName, HelperUtils.Nozzle, StringComparison.OrdinalIgnoreCase) == 0
                    || string.Compare(sbName, "ACP", StringComparison.OrdinalIgnoreCase) == 0 // AutoCAD Plant (ACP)
                    || string.Compare(sbName, "Buttweld", StringComparison.OrdinalIgnoreCase) == 0
                    || string.Compare(sbName, "Socketweld", StringComparison.OrdinalIgnoreCase) == 0
                    || string.Compare(sbName, "FusionWeld", StringComparison.OrdinalIgnoreCase) == 0
                    || string.Compare(sbName, "TapWeld", StringComparison.OrdinalIgnoreCase) == 0
                    || string.Compare(sbName, "Thread", StringComparison.OrdinalIgnoreCase) == 0
                    || string.Compare(sbName, "SlipOn", StringComparison.OrdinalIgnoreCase) == 0
                    || string.Compare(sbName, "Glue", StringComparison.OrdinalIgnoreCase) == 0
                    || string.Compare(sbName, "Universal", StringComparison.OrdinalIgnoreCase) == 0
                    )
                {
                    continue;
                }

                // Each child's subtree is built before the child is attached to its parent.
                TreeNode ctstn1 = new TreeNode();
                AddTreeViewItems(sbName, ref ctstn1);
                BaseTN.Nodes.Add(ctstn1);
            }
       }

        /// <summary>
        /// Column 0 is an unbound, read-only text column drawn white on white, so it shows as a
        /// blank indent. Column 1 is the labelled checkbox bound to UPDATE_AUTOMATICALLY.
        /// </summary>
        private void InitializeClassDataGridView()
        {
            this.ClassDataGridView.AllowUserToAddRows = false;
            this.ClassDataGridView.AllowUserToResizeColumns = false;
            this.ClassDataGridView.AllowUserToResizeRows = false;
            this.ClassDataGridView.MultiSelect = false;
            this.ClassDataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.ClassDataGridView.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            this.ClassDataGridView.BackgroundColor = SystemColors.Window;
            this.ClassDataGridView.RowHeadersVisible = false;
            this.ClassDataGridView.ColumnHeadersVisible = false;
            // With auto-generation off, only these two columns show, although the bound table has
            // three.
            this.ClassDataGridView.AutoGenerateColumns = false;
            this.ClassDataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;

            DataGridViewTextBoxColumn textBoxColumn = new DataGridViewTextBoxColumn();
            DataGridViewCellStyle cs1 = new DataGridViewCellStyle();
            cs1.SelectionBackColor = Color.White;
            cs1.SelectionForeColor = Color.White;
            cs1.BackColor = Color.White;
            cs1.ForeColor = Color.White;
            textBoxColumn.ReadOnly = true;
            textBoxColumn.DefaultCellStyle = cs1;
            textBoxColumn.DataPropertyName = null;
            textBoxColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            DataGridViewCbAndLabelColumn checkBoxColumn = new
                DataGridViewCbAndLabelColumn();            
            checkBoxColumn.DataPropertyName = UPDATE_AUTOMATICALLY;
            checkBoxColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            checkBoxColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            
            this.ClassDataGridView.Columns.Add(textBoxColumn);
            this.ClassDataGridView.Columns.Add(checkBoxColumn);
            // Fixes the blank indent column at 50 pixels; Fill mode sizes the checkbox column.
            this.ClassDataGridView.Columns[0].Width = 50;

            // Labels can be set only after binding, because the rows are created from the data
            // source.
            ClassDataGridView.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(ClassDataGridView_DataBindingComplete);
            
        }

        /// <summary>
        /// Copies each bound row's PROPERTY_NAME value into its checkbox cell's Label, which the
        /// cell paints beside the box. Assumes every row is bound to a DataRowView.
        /// </summary>
        private void ClassDataGridView_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            foreach (DataGridViewRow row in ClassDataGridView.Rows)
            {
                // set the label property of the checkbox
                DataGridViewCbAndLabelCell cell = row.Cells[1] as DataGridViewCbAndLabelCell;
                DataRow dr = (row.DataBoundItem as DataRowView).Row;
                cell.Label = dr[PROPERTY_NAME].ToString();
            }
        }
        /// <summary>
        /// The checkbox value is copied into the settings first, so ToXml writes it whatever path
        /// the decision below takes.
        /// </summary>
        public void SaveSettings()
        {
            bool needToSaveXML = false;
            bool savedUpdateUserAddedProperty = m_Settings.BeUpdateUserAddedProperty;
            bool curUpdateUserAddedProperty = updateUserAddedPropertyCB.Checked;
            m_Settings.BeUpdateUserAddedProperty = curUpdateUserAddedProperty;
            string strXMLFile = GetXMLSettingFile();
            
            // A changed flag forces a write. Otherwise the file is written unless it exists, loads
            // and has the same property set; for example, an unchanged flag with a matching file
            // skips the write.
            if (curUpdateUserAddedProperty != savedUpdateUserAddedProperty)
            {
                // always need to save this setting
                needToSaveXML = true;
            }
            else
            {
                // XML doesn't exist, need to save
                needToSaveXML = true;
                // If the file is missing or fails to load, needToSaveXML stays true.
                if (File.Exists(strXMLFile))
                {
                    // only need to save the XML when there is change.
                    SpecUpdateSettings oldSetting = SpecUpdateSettings.LoadFromXml(strXMLFile,
                        SettingType.ProjectSetupSetting);
                    if(oldSetting != null)
                    {
                        needToSaveXML = ! m_Settings.PropertySetCompare(oldSetting);
                    }
                }
            }

            
            if (needToSaveXML)
            {
                m_Settings.ToXml();
                try
                {
                    if (File.Exists(strXMLFile))
                    {
                        // The file's last write time is stored as a decimal tick count in a
                        // project variable. Any error here is swallowed, so the save itself still
                        // counts as done.
                        FileInfo info = new FileInfo(strXMLFile);
                        DateTime dt = info.LastWriteTime;
                        long ticks = dt.Ticks;
                        string strTicks = ticks.ToString();
                        m_PipingProject.SetProjectVariable("PnP3dSpecUpdateSettingTimeStamp", strTicks);
                    }
                }
                catch
                {
                    // do nothing
                }
            }
        }

        /// <summary>
        /// Does nothing on an empty grid; otherwise the settings build an all-checked table for the
        /// selected class and the grid is rebound to it.
        /// </summary>
        private void selectAllBtn_Click(object sender, EventArgs e)
        {
            if (ClassDataGridView == null || ClassDataGridView.RowCount < 1) { return; }
            TreeNode tn = classTreeView.SelectedNode;
            DataTable dt = m_Settings.getPartClassSettingDataTableAllChecked(tn.Name);
            ReloadDataSourceIntoDataGridView(ref dt);
        }

        /// <summary>
        /// Same as select-all, but the table comes back with every box cleared.
        /// </summary>
        private void deselectAllBtn_Click(object sender, EventArgs e)
        {
            if (ClassDataGridView == null || ClassDataGridView.RowCount < 1) { return; }
            TreeNode tn = classTreeView.SelectedNode;
            DataTable dt = m_Settings.getPartClassSettingDataTableAllUnchecked(tn.Name);
            ReloadDataSourceIntoDataGridView(ref dt);
        }

        /// <summary>
        /// Only a table with exactly three columns is bound; any other leaves the grid as it was.
        /// Clearing CurrentCell removes the selection highlight after rebinding.
        /// </summary>
        private void ReloadDataSourceIntoDataGridView(ref DataTable dt)
        {
            if (dt.Columns.Count != 3) { return; }
            ClassDataGridView.DataSource = dt;
            ClassDataGridView.CurrentCell = null;
            ClassDataGridView.Refresh();
        }

        // update the ClassDataGridView
        private void classTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNode clicked = e.Node;
            DataTable dt = null;
            if (clicked != null)
            {
                // The node's Name holds the class or table name set in AddTreeViewItems.
                dt = m_Settings.getPartClassSettingDataTable(clicked.Name);
            }
            ReloadDataSourceIntoDataGridView(ref dt);
        }
        private void classTreeView_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
        }
        /// <summary>
        /// BeforeSelect fires while the old node is still selected, so its count suffix picks up
        /// checks made in the grid before the user moves on.
        /// </summary>
        private void classTreeView_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            TreeNode curSelNode = classTreeView.SelectedNode;
            if (curSelNode != null)
            {
                // before move away from this node, update its text display
                SetTreeNodeDisplay(curSelNode);
            }
        }
        private void classTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
        }
    }

    /// <summary>
    /// Column whose Label serves as the fallback text for cells that have no label of their own.
    /// </summary>
    public class DataGridViewCbAndLabelColumn : DataGridViewCheckBoxColumn
    {
        public string Label { get; set; }
        /// <summary>
        /// Each get returns a new label cell, so every row the grid creates uses that cell type.
        /// </summary>
        public override DataGridViewCell CellTemplate
        {
            get
            {
                return new DataGridViewCbAndLabelCell();
            }
        }
    }

    public class DataGridViewCbAndLabelCell : DataGridViewCheckBoxCell
    {
        public string Label { get; set; }
        /// <summary>
        /// The base class paints the checkbox first, then the label is drawn 2 px right of the box
        /// and 2 px below the cell top. Content bounds are relative to the cell, so cellBounds.X is
        /// added; for example, a cell at X=50 with a box ending at 20 puts the text at 72.
        /// </summary>
        protected override void Paint(System.Drawing.Graphics graphics, System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value,
                formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);

            Rectangle checkBoxBounds = GetContentBounds(rowIndex);
            // Give space to between check rect and string
            Point textAnchorPoint = new Point();
            textAnchorPoint.Y = cellBounds.Y + 2;
            textAnchorPoint.X = cellBounds.X + checkBoxBounds.Right + 2;

            // A cell without a label takes the owning column's label once and keeps it.
            if (Label == null)
            {
                DataGridViewCbAndLabelColumn col = (DataGridViewCbAndLabelColumn)this.OwningColumn;
                this.Label = col.Label;
            }

            graphics.DrawString(Label, Control.DefaultFont, Brushes.Black, textAnchorPoint);
        }
    }

    /// <summary>
    /// Checked list box that shows the ToolTips entry whose index matches the item under the mouse.
    /// </summary>
    internal class TCheckedListBox : CheckedListBox
    {
        private ToolTip _toolTipCtrl;
        private List<string> _toolTips;
        private int _itemIndex;

        public TCheckedListBox()
        {
            _toolTipCtrl = new ToolTip();

            // Delays are in milliseconds: the tip shows after 1 s and stays 5 s, with 0.5 s
            // between tips.
            _toolTipCtrl.AutoPopDelay = 5000;
            _toolTipCtrl.InitialDelay = 1000;
            _toolTipCtrl.ReshowDelay = 500;
            _toolTipCtrl.ShowAlways = true;

            _toolTips = new List<string>();
            _itemIndex = -1;
        }

        /// <summary>
        /// Runs the delegate at once; the control does nothing more with it.
        /// </summary>
        public void SetToolTip(PrepareToolTips preparetooltips)
        {
            preparetooltips();
        }

        /// <summary>
        /// The tooltip changes only when the hovered item changes, and items beyond the tooltip
        /// list get no change. Leaving all items clears the text and resets the index, so
        /// re-entering the same item shows its tip again.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs mea)
        {
            if (_toolTips.Count == 0)
                return;

            int item = IndexFromPoint(mea.X, mea.Y);
            if (item != -1)
            {
                if (item == _itemIndex)
                    return;

                if (_toolTips.Count <= item)
                    return;

                _toolTipCtrl.SetToolTip(this, _toolTips[item]);
                _itemIndex = item;
            }
            else
            {
                _toolTipCtrl.SetToolTip(this, "");
                _itemIndex = -1;
            }
        }

        /// <summary>
        /// Returns the live list, so callers fill it directly and entry i serves item i.
        /// </summary>
        public List<String> ToolTips
        {
            get { return _toolTips; }
        }
    }
}

/*
 * A WinForms user control that lets the user choose, for each plant data class, which of its
 * properties go into DWF output. InitialControl gets the project's data links manager and database
 * and reads the XML settings from the parent dialog. It then builds the class tree from the table
 * inheritance hierarchy, pairing each tree node with a matching XML node (found or created)
 * through a NodeTag. Selecting a node fills the grid with that class's visible properties and
 * their check state from the XML. Checkbox edits, Select All, Clear All and the subtree menu write
 * "True" or "False" back through ChangePropertyNameValuePair. bIsInitializing blocks write-back
 * while the grid is being filled, and m_derivedAttrbNum marks the leading rows that come from base
 * classes and stay read-only.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PnIDGUIUtil.Properties;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public class DWFObjSettingsControl : UserControl
    {
        //Main Frame
        private DWFOutputSettingsDlg m_MainFrame;
        /// <summary>
        /// SetUpDataGridView compares parent node texts with this title to stop its upward walk.
        /// </summary>
        private string StrTitle = Resources.IDS_DWF_SETTINGS_TITLE;
        /// <summary>
        /// True gathers class content across the whole project; false limits it to the drawing open
        /// in the working database. It is set through ProjectLevelSettings.
        /// </summary>
        private bool m_projectLevel = true;
        /// <summary>
        /// Project part name passed to PlantApplication.ProjectPart; InitialControl replaces this
        /// default with the caller's value.
        /// </summary>
        private string m_sProjectPart = "PnId";
        private const string DISPLAYNAME = "DisplayName";
        /// <summary>
        /// Number of leading grid rows that hold base-class columns. SetUpDataGridView sets it, and
        /// CellPainting and RefreshGridView read it to tell read-only rows from editable ones.
        /// </summary>
        private int m_derivedAttrbNum;

        // database/table related private members
        private PnPDatabase m_db = null;
        /// <summary>
        /// m_table and m_currentXMLTreeNode describe the node last handled by SetUpDataGridView or
        /// SelectSubTree; CellValueChanged writes into m_currentXMLTreeNode.
        /// </summary>
        private PnPTable m_table = null;

        //xml section related private member
        private XMLTreeNode m_currentXMLTreeNode = null;

        // connection class for existing data
        private DataLinksManager m_dataLinkerMgr = null;
        /// <summary>
        /// True while values are put into the grid by code, so CellValueChanged does not echo them
        /// back into the XML.
        /// </summary>
        private bool bIsInitializing = false;

        private System.ComponentModel.IContainer components = null;
        private Button clearAllBtn;
        private GroupBox propDetailsGroupBox;
        private Button selectAllBtn;
        private CheckBox showItemsOnlyCheckBox;
        private TreeView m_classTreeView;
        private DataGridView m_detailedPropsDataGridView;
        private ContextMenuStrip m_classTreeContextMenu;
        private ToolStripMenuItem selectAllInSubtreeToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem clearAllInSubtreeToolStripMenuItem;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn1;
        /// <summary>
        /// The code addresses these grid columns by index: 0 is PropName (read-only display name)
        /// and 1 is DWFOutput (the checkbox).
        /// </summary>
        private DataGridViewTextBoxColumn PropName;
        private DataGridViewCheckBoxColumn DWFOutput;
        private Panel m_dialogrightpanel;

        public DWFObjSettingsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Write-only; it must be set before InitialControl, because GetClassesWithContent reads it
        /// while the tree is built.
        /// </summary>
        public bool ProjectLevelSettings
        {
            set { m_projectLevel = value; }
        }

        //Private Functions
        private void ResetControls()
        {
            // Remove all nodes from the tree
            m_classTreeView.Nodes.Clear();
        }

        /// <summary>
        /// Only the keys of the returned dictionary are used by callers, as a filter for the "show
        /// items only" option. At project level a null drawing list is passed; otherwise a
        /// one-element id list is built.
        /// </summary>
        internal Dictionary<string, bool> GetClassesWithContent()
        {
            if (m_projectLevel)
                return m_dataLinkerMgr.GetClassesWithContent(null, false);
            else
            {
                // The drawing id comes from the AutoCAD working database, so drawing-level results
                // follow whichever drawing is active when the tree is built.
                Database db = HostApplicationServices.WorkingDatabase;
                int nDrawingId = m_dataLinkerMgr.GetDrawingId(db);
                PnPRowIdArray drawids = new PnPRowIdArray();
                drawids.AddLast(nDrawingId);

                return m_dataLinkerMgr.GetClassesWithContent(drawids, false);
            }
        }

        /// <summary>
        /// Root tables (null BaseTable) are not shown themselves; their direct non-system derived
        /// tables become the top-level nodes, and AddDerivedTables adds everything below. A null
        /// database or manager leaves the tree empty. Any exception stops the build silently and
        /// keeps the nodes added so far.
        /// </summary>
        private void InitializeTreeControl(PnPDatabase db, ref XMLTabNode tabNode)
        {
            m_classTreeView.Nodes.Clear();
            if (null == db)
            {
                return;
            }
            try
            {
                if (null == m_dataLinkerMgr)
                {
                    return;
                }

                Dictionary<string, bool> classWithContent = this.GetClassesWithContent();

                PnPTables tables = db.Tables;
                foreach (PnPTable table in db.Tables)
                {
                    if (null == table.BaseTable)
                    {
                        // this table is the top level class
                        foreach (string derivedClass in table.DerivedTables)
                        {
                            if (!m_dataLinkerMgr.IsSystemTable(derivedClass))
                            {
                                // With the checkbox on, a class without content is skipped
                                // together with its whole subtree, even if a descendant has
                                // content.
                                if (showItemsOnlyCheckBox.Checked &&
                                    !classWithContent.ContainsKey(derivedClass))
                                {
                                    continue;
                                }
                                PnPTable childTable = db.Tables[derivedClass];
                                string strDisplayName = string.Empty;
                                string strLocDisplayName = string.Empty;
                                Project plantProject = PlantApplication.ProjectPart(m_sProjectPart);
                                // PnIdProject reads localized names from the ApplicationData
                                // string table; other project types, or a null project, use
                                // UserData. The same choice is repeated in the methods below.
                                AppStringTableReader.StringTableType tableType =
                                plantProject is PnIdProject ? AppStringTableReader.StringTableType.ApplicationData : AppStringTableReader.StringTableType.UserData;

                                // A localized name wins; otherwise the table's DisplayName
                                // attribute is used.
                                if (plantProject != null && plantProject.OwnerPlantProject.GetStringTableReader().FindLocalizedString(tableType, childTable.Name, ref strLocDisplayName))
                                {
                                    strDisplayName = strLocDisplayName;
                                }
                                else
                                {
                                    strDisplayName = childTable.GetTableAttributeValue(DISPLAYNAME);
                                }

                                // get corresponding xml node in xmlfile
                                XMLTreeNode xmlTreeNode;
                                // On failure getElement yields a null XML node. The tag then holds
                                // null, SetUpDataGridView shows an empty grid, and child lookups
                                // under it also yield null.
                                getElement(out xmlTreeNode, ref tabNode, childTable);

                                NodeTag tag;
                                tag.m_pnpTable = childTable;
                                tag.m_XMLTreeNode = xmlTreeNode;

                                System.Windows.Forms.TreeNode node = new System.Windows.Forms.TreeNode();
                                node.Text = strDisplayName;
                                node.Name = childTable.Name;
                                // Name holds the internal table name.
                                // showItemsOnlyCheckBox_CheckedChanged searches by it to restore
                                // the selection after a rebuild.
                                node.Tag = tag;

                                m_classTreeView.Nodes.Add(node);

                                AddDerivedTables(node, childTable, db, classWithContent, ref xmlTreeNode);
                                node.Expand();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Depth-first recursion that mirrors the table hierarchy in both the TreeView and the XML
        /// tree. The content filter is applied again at every level, and an exception ends this
        /// level silently.
        /// </summary>
        private void AddDerivedTables(System.Windows.Forms.TreeNode node, PnPTable tab, PnPDatabase db, Dictionary<string, bool> classes, ref XMLTreeNode XMLParentTreeNode)
        {
            try
            {
                if (null == m_dataLinkerMgr)
                {
                    return;
                }
                foreach (string derivedTableName in tab.DerivedTables)
                {
                    if (showItemsOnlyCheckBox.Checked && !classes.ContainsKey(derivedTableName))
                    {
                        continue;
                    }
                    PnPTable derivedTable = db.Tables[derivedTableName] as PnPTable;
                    string strDisplayName = string.Empty;
                    string strLocDisplayName = string.Empty;
                    Project plantProject = PlantApplication.ProjectPart(m_sProjectPart);
                    AppStringTableReader.StringTableType tableType =
                        plantProject is PnIdProject ? AppStringTableReader.StringTableType.ApplicationData : AppStringTableReader.StringTableType.UserData;

                    if (plantProject != null && plantProject.OwnerPlantProject.GetStringTableReader().FindLocalizedString(tableType, derivedTable.Name, ref strLocDisplayName))
                    {
                        strDisplayName = strLocDisplayName;
                    }
                    else
                    {
                        strDisplayName = derivedTable.GetTableAttributeValue(DISPLAYNAME);
                    }

                    // get corresponding xml node in XML file
                    XMLTreeNode xmlDerivedTreeNode;
                    // The XML node is looked up under the parent's XML node, so the XML nesting
                    // follows the class nesting.
                    getElement(out xmlDerivedTreeNode, ref XMLParentTreeNode, derivedTable);

                    NodeTag tag;
                    tag.m_pnpTable = derivedTable;
                    tag.m_XMLTreeNode = xmlDerivedTreeNode;

                    System.Windows.Forms.TreeNode derivedNode = new System.Windows.Forms.TreeNode();
                    derivedNode.Text = strDisplayName;
                    derivedNode.Name = derivedTable.Name;
                    derivedNode.Tag = tag;
                    node.Nodes.Add(derivedNode);

                    AddDerivedTables(derivedNode, derivedTable, db, classes, ref xmlDerivedTreeNode);
                    derivedNode.Expand();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rebuilds the grid for one node and sets m_table, m_currentXMLTreeNode and
        /// m_derivedAttrbNum as side effects. It is meant to run inside RefreshGridView, which
        /// holds bIsInitializing true so the values written here do not reach the XML.
        /// </summary>
        private void SetUpDataGridView(System.Windows.Forms.TreeNode nodeSelected)
        {
            if (nodeSelected == null) return;

            Project plantProject = PlantApplication.ProjectPart(m_sProjectPart);
            AppStringTableReader.StringTableType tableType =
                plantProject is PnIdProject ? AppStringTableReader.StringTableType.ApplicationData : AppStringTableReader.StringTableType.UserData;

            NodeTag tag = (NodeTag)nodeSelected.Tag;
            m_table = tag.m_pnpTable;
            m_currentXMLTreeNode = tag.m_XMLTreeNode;

            m_derivedAttrbNum = 0; //users can not interact with derived base attributes

            // Now fill the properties datagrid views
            m_detailedPropsDataGridView.Rows.Clear();
            m_detailedPropsDataGridView.Show();

            // This check comes after Rows.Clear, so a node without a table or XML node shows an
            // empty grid rather than the previous class's rows.
            if (m_table == null || m_currentXMLTreeNode == null)
                return;
            int nCountProp = m_table.AllColumns.Count;
            int nCountAttrb = m_table.GetTableAttributeNames().Length;

            // A class with no columns and no table attributes leaves the grid empty.
            if (nCountProp + nCountAttrb < 1)
            {
                return;
            }

            m_detailedPropsDataGridView.Columns[0].DefaultCellStyle.BackColor = SystemColors.InactiveBorder;
            // Collects node texts from this node upward, root first; for a node B under A the list
            // becomes A, B. The walk stops at the top or below a node titled StrTitle.
            TreeNode tmpNode = nodeSelected;
            StringCollection lstPath = new StringCollection();
            while (tmpNode != null)
            {
                lstPath.Insert(0, tmpNode.Text);
                // If the parent's Text is the same as the title then break
                if (tmpNode.Parent == null ||
                    (tmpNode.Parent.Text == StrTitle))
                {
                    break;
                }
                tmpNode = tmpNode.Parent;
            }

            m_detailedPropsDataGridView.Columns[1].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;

            PnPColumn pnpCol = null;
            string strName = string.Empty;
            string strDisplayName = string.Empty;
            string strIsSymbolProperty = string.Empty;
            string strType = string.Empty;
            string strIsHidden = string.Empty;
            string strValue = string.Empty;
            //length of row in the gridview
            int rowlen = -1;
            //Offset of the inherited class from base class
            int nOffSet = 0;
            // Base-class column count. For C derived from B, B from A, and A from PnPBase, the
            // offset is columns(B) + columns(A); a class directly under PnPBase gives 0. The walk
            // assumes the chain reaches a table named PnPBase, since a null BaseTable before that
            // would throw.
            nOffSet = GetDeriveAttrbNum(m_table);
            m_derivedAttrbNum = nOffSet;
            // get table property names
            for (int i = 0; i < nCountProp; i++)
            {
                pnpCol = m_table.AllColumns[i];
                if (pnpCol != null && !string.IsNullOrEmpty(pnpCol.Name) && !pnpCol.IsSystem)
                {
                    strName = pnpCol.Name;
                    strType = m_table.GetColumnAttribute(strName, "type");

                    strIsHidden = m_table.GetColumnAttribute(strName, "isHidden");

                    // Do not show property if it is CLASSFLAGTYPE, or if it is hidden.
                    if (strType == "PnPClassFlagType" || string.Compare(strIsHidden, "true", StringComparison.OrdinalIgnoreCase) == 0)
                        continue;

                    //row length
                    rowlen += 1;
                    m_detailedPropsDataGridView.Rows.Add();
                    string strLocDisplayName = string.Empty;
                    if (plantProject != null && plantProject.OwnerPlantProject.GetStringTableReader().FindLocalizedString(tableType,
                        m_table.Name, strName, ref strLocDisplayName))
                    {
                        strDisplayName = strLocDisplayName;
                    }
                    else
                    {
                        strDisplayName = m_table.GetColumnAttribute(strName, PnPDatabase.DisplayNameAttribute);
                    }                    

                    // get attribute value from XMLFile
                    strValue = getAttributeValue(ref m_currentXMLTreeNode, strName);
                    bool boolValue = false;
                    if (string.IsNullOrEmpty(strValue))
                    {
                        boolValue = true;
                    }
                    else
                    {
                        Boolean.TryParse(strValue, out boolValue);
                    }

                    m_detailedPropsDataGridView[0, rowlen].Value = strDisplayName;
                    m_detailedPropsDataGridView[1, rowlen].Value = boolValue;
                    // The internal column name goes into the cell Tag so that CellValueChanged
                    // writes by name, not by localized display text.
                    m_detailedPropsDataGridView[1, rowlen].Tag = strName;
                    // Rows below the offset hold inherited properties and are locked and greyed.
                    // The name cells of the other rows are drawn by CellPainting whenever they are
                    // not selected.
                    if (rowlen < nOffSet)
                    {
                        m_detailedPropsDataGridView[1, rowlen].ReadOnly = true;
                        m_detailedPropsDataGridView[1, rowlen].Style.BackColor = SystemColors.InactiveBorder;
                    }
                    else
                    {
                        m_detailedPropsDataGridView[0, rowlen].Style.BackColor = SystemColors.ActiveBorder;
                    }
                }
            }
        }

        /// <summary>
        /// A right-click selects the node under the cursor, which fires AfterSelect and refreshes
        /// the grid. The subtree menu opens only for nodes that have children.
        /// </summary>
        private void m_classTreeView_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                TreeViewHitTestInfo nodeInfo = m_classTreeView.HitTest(e.X, e.Y);

                if (nodeInfo.Node != null)
                {
                    m_classTreeView.SelectedNode = nodeInfo.Node;
                    if (nodeInfo.Node.Nodes.Count != 0)
                    {
                        m_classTreeContextMenu.Show(m_classTreeView, new System.Drawing.Point(e.X, e.Y));
                    }
                }
            }
        }

        /// <summary>
        /// SelectSubTree changes the XML and leaves m_table pointing at the last descendant it
        /// visited, so the grid is rebuilt from the selected node afterwards.
        /// </summary>
        private void selectAllInSubtreeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SelectSubTree(m_classTreeView.SelectedNode, true);
            RefreshGridView(m_classTreeView.SelectedNode);
        }

        private void clearAllInSubtreeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SelectSubTree(m_classTreeView.SelectedNode, false);
            RefreshGridView(m_classTreeView.SelectedNode);
        }

        /// <summary>
        /// Order matters here. m_MainFrame must be set before readFromXML, which asks it for the
        /// XML root. Selecting the first node fires AfterSelect, whose RefreshGridView clears
        /// bIsInitializing on its own. The button states set at the end override those
        /// RefreshGridView chose from the row count. Nothing loads unless the project part exists
        /// and is loaded.
        /// </summary>
        public void InitialControl(DWFOutputSettingsDlg parentDialog, bool isProjectAvailable, string sProjectPart)
        {
            m_MainFrame = parentDialog;
            m_sProjectPart = sProjectPart;
            bIsInitializing = true;

            // Tree control takes its sub-levels and data from this data structure.
            // This structure is also the complete read/write access data structure.
            Project plantProject_ = PlantApplication.ProjectPart(m_sProjectPart);
            if (plantProject_ != null)
            {
                if (plantProject_.Isloaded())
                {
                    m_dataLinkerMgr = plantProject_.DataLinksManager;
                    m_db = m_dataLinkerMgr.GetPnPDatabase();
                    XMLTabNode xmlTabNode;
                    // If the XML cannot be read, the tab node is null and every getElement call
                    // catches the failure. The tree is still built, but every node shows an empty
                    // grid.
                    readFromXML(out xmlTabNode);
                    InitializeTreeControl(m_db, ref xmlTabNode);
                }
            }
            if (m_classTreeView.Nodes.Count > 0)
            {
                m_classTreeView.SelectedNode = m_classTreeView.Nodes[0];
            }
            ActiveControl = m_classTreeView;
            bIsInitializing = false;
            showItemsOnlyCheckBox.Enabled = isProjectAvailable;
            selectAllBtn.Enabled = isProjectAvailable;
            clearAllBtn.Enabled = isProjectAvailable;
        }

        private void m_classTreeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            // The group box caption is the node's text followed by a resource suffix.
            propDetailsGroupBox.Text = e.Node.Text + Resources.IDS_OutputSettingsGroupCtrlText;
            RefreshGridView(e.Node);
        }

        private int GetDeriveAttrbNum(PnPTable table)
        {
            PnPTable pnpTable = table;
            int nOffSet = 0;
            while (pnpTable.BaseTable.Name != "PnPBase")
            {
                nOffSet += pnpTable.BaseTable.Columns.Count;
                pnpTable = pnpTable.BaseTable;
            }
            return nOffSet;
        }

        /// <summary>
        /// When a cell is not selected, this draws the name cell of editable rows by hand: white
        /// fill, the right and bottom grid lines, and the text at a 2-pixel inset. Setting Handled
        /// skips default painting. The header row has index -1, which is always below
        /// m_derivedAttrbNum, so it is never drawn here. The cell value is cast to String.
        /// </summary>
        private void m_detailedPropsDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if ((e.State & DataGridViewElementStates.Selected) != 0)
            {
                return;
            }

            if (e.RowIndex >= m_derivedAttrbNum && e.ColumnIndex == 0)
            {
                using (Brush gridBrush = new SolidBrush(this.m_detailedPropsDataGridView.GridColor),
                    backColorBrush = new SolidBrush(Color.White))
                {
                    using (Pen gridLinePen = new Pen(gridBrush))
                    {
                        // Erase the cell.
                        e.Graphics.FillRectangle(backColorBrush, e.CellBounds);

                        // Draw the grid lines (only the right and bottom lines; DataGridView takes
                        // care of the others).
                        e.Graphics.DrawLine(gridLinePen, e.CellBounds.Left,
                            e.CellBounds.Bottom - 1, e.CellBounds.Right - 1,
                            e.CellBounds.Bottom - 1);
                        e.Graphics.DrawLine(gridLinePen, e.CellBounds.Right - 1,
                            e.CellBounds.Top, e.CellBounds.Right - 1,
                            e.CellBounds.Bottom);

                        // Draw the text content of the cell, ignoring alignment.
                        if (e.Value != null)
                        {
                            e.Graphics.DrawString((String)e.Value, e.CellStyle.Font,
                                Brushes.Black, e.CellBounds.X + 2, 
                                e.CellBounds.Y + 2, StringFormat.GenericDefault);
                        }
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// The tree is rebuilt with the new filter. The previous selection is then restored by its
        /// internal name, searching all levels and taking the first match. If that fails, the first
        /// top-level node is selected, or the grid is emptied when the tree has no nodes.
        /// </summary>
        private void showItemsOnlyCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            System.Windows.Forms.TreeNode prev = m_classTreeView.SelectedNode;
            string strNodeName = string.Empty;
            if (prev != null)
            {
                strNodeName = prev.Name;
            }

            // Clean up the old control before attempting to create a new control
            ResetControls();

            // true is passed as project availability, so the filter and the buttons stay enabled
            // after a rebuild.
            InitialControl(m_MainFrame, true, m_sProjectPart);

            TreeNode[] arrFound;
            if (string.IsNullOrEmpty(strNodeName))
            {
                arrFound = null;
            }
            else
            {
                arrFound = m_classTreeView.Nodes.Find(strNodeName, true);
            }

            if (arrFound != null && arrFound.Length > 0)
            {
                m_classTreeView.SelectedNode = arrFound[0];
            }
            else
            {
                if (m_classTreeView.Nodes.Count == 0)
                {
                    m_classTreeView.SelectedNode = null;
                    m_detailedPropsDataGridView.Rows.Clear();
                    m_detailedPropsDataGridView.Show();
                }
                else
                {
                    m_classTreeView.SelectedNode = m_classTreeView.Nodes[0];
                }
            }

            RefreshGridView(m_classTreeView.SelectedNode);
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Only editable rows change. Each assignment raises CellValueChanged while bIsInitializing
        /// is false, so every changed value is written to the XML right away.
        /// </summary>
        private void selectAllBtn_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < m_detailedPropsDataGridView.RowCount; i++)
            {
                if (m_detailedPropsDataGridView[1, i].ReadOnly == false)
                {
                    m_detailedPropsDataGridView[1, i].Value = true;
                }
            }
        }

        private void clearAllBtn_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < m_detailedPropsDataGridView.RowCount; i++)
            {
                if (m_detailedPropsDataGridView[1, i].ReadOnly == false)
                {
                    m_detailedPropsDataGridView[1, i].Value = false;
                }
            }
        }

        /// <summary>
        /// Writes one checkbox change to the current class's XML node. Only column-1 cells of real
        /// rows are handled, and only outside a programmatic fill. bool.ToString gives "True" or
        /// "False", the same form as the defaults written by verifyNameValuePairs.
        /// </summary>
        private void m_detailedPropsDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if ((bIsInitializing == false) && (e.ColumnIndex == 1) && (e.RowIndex >= 0))
            {
                bool value = (bool)m_detailedPropsDataGridView[1, e.RowIndex].Value;
                // Find Prop name
                string PropName = (string)m_detailedPropsDataGridView[1, e.RowIndex].Tag;
                // update value in XML file
                if (m_table != null && m_currentXMLTreeNode != null && !string.IsNullOrEmpty(PropName))
                {
                    m_currentXMLTreeNode.ChangePropertyNameValuePair(PropName, value.ToString());
                }
            }
        }

        /// <summary>
        /// Committing on every dirty change makes a checkbox click raise CellValueChanged at once,
        /// rather than only when the cell loses focus.
        /// </summary>
        private void m_detailedPropsDataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (m_detailedPropsDataGridView.IsCurrentCellDirty)
            {
                m_detailedPropsDataGridView.CommitEdit(
                    DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Writes bSelect to every visible, non-inherited property of this node's XML node, then
        /// recurses into the tree children. A node without a table or XML node, or with no columns
        /// or attributes, returns before the recursion, so its descendants are not visited.
        /// </summary>
        private void SelectSubTree(System.Windows.Forms.TreeNode nodeSelected, bool bSelect)
        {
            if (nodeSelected == null) return;

            Project plantProject = PlantApplication.ProjectPart(m_sProjectPart);
            AppStringTableReader.StringTableType tableType =
                plantProject is PnIdProject ? AppStringTableReader.StringTableType.ApplicationData : AppStringTableReader.StringTableType.UserData;

            NodeTag tag = (NodeTag)nodeSelected.Tag;
            m_table = tag.m_pnpTable;
            m_currentXMLTreeNode = tag.m_XMLTreeNode;

            if (m_table == null || m_currentXMLTreeNode == null)
                return;
            m_derivedAttrbNum = 0; //users can not interact with derived base attributes

            int nCountProp = m_table.AllColumns.Count;
            int nCountAttrb = m_table.GetTableAttributeNames().Length;

            if (nCountProp + nCountAttrb < 1)
            {
                return;
            }

            PnPColumn pnpCol = null;
            string strName = string.Empty;
            string strDisplayName = string.Empty;
            string strIsSymbolProperty = string.Empty;
            string strType = string.Empty;
            string strIsHidden = string.Empty;

            int rowlen = -1;
            int nOffSet = 0;
            nOffSet = GetDeriveAttrbNum(m_table);
            // get table property names
            for (int i = 0; i < nCountProp; i++)
            {
                pnpCol = m_table.AllColumns[i];
                if (pnpCol != null && !string.IsNullOrEmpty(pnpCol.Name) && !pnpCol.IsSystem)
                {
                    strName = pnpCol.Name;
                    strType = m_table.GetColumnAttribute(strName, "type");

                    strIsHidden = m_table.GetColumnAttribute(strName, "isHidden");

                    // Do not show property if it is CLASSFLAGTYPE, or if it is hidden.
                    if (strType == "PnPClassFlagType" || string.Compare(strIsHidden, "true", StringComparison.OrdinalIgnoreCase) == 0)
                        continue;
                    rowlen += 1;

                    // Uses the same offset rule as the grid, so rows the grid locks are not
                    // changed from the menu either.
                    if (rowlen >= nOffSet) // don't interact with derived classes
                    {
                        string strLocDisplayName = string.Empty;
                        if (plantProject == null || !plantProject.OwnerPlantProject.GetStringTableReader().FindLocalizedString(tableType,
                        m_table.Name, strName, ref strLocDisplayName))
                        {
                            strDisplayName = m_table.GetColumnAttribute(strName, PnPDatabase.DisplayNameAttribute);
                        }

                        if (m_table != null && !string.IsNullOrEmpty(strName))
                        {
                            m_currentXMLTreeNode.ChangePropertyNameValuePair(strName, bSelect.ToString());
                        }
                    }
                }
            }
            foreach (System.Windows.Forms.TreeNode node in nodeSelected.Nodes)
            {
                SelectSubTree(node, bSelect);
            }
        }

        /// <summary>
        /// Buttons are disabled when the grid is empty or every row is inherited; for example, 5
        /// rows with an offset of 5 disable both. The flag is held around the fill so that filling
        /// does not write to the XML.
        /// </summary>
        private void RefreshGridView(System.Windows.Forms.TreeNode node)
        {
            bIsInitializing = true;
            this.SetUpDataGridView(node);
            bIsInitializing = false;

            if (m_detailedPropsDataGridView.RowCount == 0 ||
                    m_detailedPropsDataGridView.RowCount == m_derivedAttrbNum)
            {
                selectAllBtn.Enabled = false;
                clearAllBtn.Enabled = false;
            }
            else
            {
                selectAllBtn.Enabled = true;
                clearAllBtn.Enabled = true;
            }
        }

        /// <summary>
        /// Finds the tab-level XML node whose TreeNodeName equals the table name, checking entries
        /// in order, and adds any property pairs it lacks. If none matches, a new node is created
        /// and appended. Any exception, including a null tab node, yields null.
        /// </summary>
        private void getElement(out XMLTreeNode xmlTreeNode, ref XMLTabNode xmlTabNode, PnPTable pnpTable)
        {
            try
            {
                ArrayList nodeList = xmlTabNode.SubTreeNodes;
                for (int i = 0; i < nodeList.Count; i++)
                {
                    XMLTreeNode node = nodeList[i] as XMLTreeNode;
                    if (node.TreeNodeName == pnpTable.Name)
                    {
                        xmlTreeNode = node;
                        verifyNameValuePairs(ref xmlTreeNode, pnpTable);

                        return;
                    }
                }

                // here is new node, create XML node and add it into tree
                createElement(out xmlTreeNode, pnpTable);
                xmlTabNode.AddSubTreeNode(xmlTreeNode);
            }
            catch
            {
                xmlTreeNode = null;
            }
        }

        /// <summary>
        /// Works like the tab-level overload, but searches under a parent tree node and sets
        /// ParentTreeNode on both found and newly created nodes. A null parent throws inside the
        /// try and yields null.
        /// </summary>
        private void getElement(out XMLTreeNode xmlTreeNode, ref XMLTreeNode xmlParentTreeNode, PnPTable pnpTable)
        {
            try
            {
                ArrayList nodeList = xmlParentTreeNode.SubTreeNodes;
                for (int i = 0; i < nodeList.Count; i++)
                {
                    XMLTreeNode node = nodeList[i] as XMLTreeNode;
                    if (node.TreeNodeName == pnpTable.Name)
                    {
                        xmlTreeNode = node;
                        xmlTreeNode.ParentTreeNode = xmlParentTreeNode;
                        verifyNameValuePairs(ref xmlTreeNode, pnpTable);

                        return;
                    }
                }

                // here is new node, create XML node and add it into tree
                createElement(out xmlTreeNode, pnpTable);
                xmlTreeNode.ParentTreeNode = xmlParentTreeNode;
                xmlParentTreeNode.AddSubTreeNode(xmlTreeNode);
            }
            catch
            {
                xmlTreeNode = null;
            }
        }

        /// <summary>
        /// A new node starts with a "True" pair for each of the table's own visible properties.
        /// </summary>
        private void createElement(out XMLTreeNode xmlTreeNode, PnPTable pnpTable)
        {
            xmlTreeNode = new XMLTreeNode();
            xmlTreeNode.TreeNodeName = pnpTable.Name;
            verifyNameValuePairs(ref xmlTreeNode, pnpTable);
        }

        /// <summary>
        /// Adds a "True" pair for each of the table's own visible columns that the node lacks.
        /// Columns that are hidden, of type PnPClassFlagType, or present in any base table are left
        /// out. Existing pairs keep their values, and pairs for columns the table no longer has are
        /// left in place.
        /// </summary>
        private void verifyNameValuePairs(ref XMLTreeNode xmlTreeNode, PnPTable pnpTable)
        {
            ArrayList lst = xmlTreeNode.NameValuePairs;

            int nCountProp = pnpTable.AllColumns.Count;

            PnPColumn pnpCol = null;
            string strName = string.Empty;
            string strDisplayName = string.Empty;
            string strIsSymbolProperty = string.Empty;
            string strType = string.Empty;
            string strIsHidden = string.Empty;

            // get table property names
            for (int i = 0; i < nCountProp; i++)
            {
                pnpCol = pnpTable.AllColumns[i];
                if (pnpCol != null && !string.IsNullOrEmpty(pnpCol.Name) && !pnpCol.IsSystem)
                {
                    strName = pnpCol.Name;
                    strType = pnpTable.GetColumnAttribute(strName, "type");
                    strIsHidden = pnpTable.GetColumnAttribute(strName, "isHidden");

                    bool bIsInList = false;
                    // Do not show property if it is CLASSFLAGTYPE, or if it is hidden, or if it is basic class property.
                    if (strType == "PnPClassFlagType" ||
                        string.Compare(strIsHidden, "true", StringComparison.OrdinalIgnoreCase) == 0 ||
                        isDerivedColumn(strName, pnpTable))
                        continue;
                    // The match is an exact, case-sensitive comparison of PropertyName with the
                    // column name.
                    foreach (object obj in lst)
                    {
                        if (((XMLNameValuePair)obj).PropertyName == strName)
                        {
                            bIsInList = true;
                        }
                    }
                    if (bIsInList == false)
                    {
                        XMLNameValuePair nameValuePair = new XMLNameValuePair();
                        nameValuePair.PropertyName = strName;
                        nameValuePair.PropertyValue = "True";
                        xmlTreeNode.AddPropertyNameValuePair(nameValuePair);
                    }
                }
            }
        }

        /// <summary>
        /// Walks every base table up to the top of the chain and returns true as soon as one of
        /// them contains the column. A root table returns false, and any exception is treated as
        /// false.
        /// </summary>
        private bool isDerivedColumn(string strColumnName, PnPTable pnpTable)
        {
            try
            {
                if (pnpTable.BaseTable == null) return false;
                while (pnpTable.BaseTable != null)   // search in base tables
                {
                    pnpTable = pnpTable.BaseTable;
                    if (pnpTable.Columns.Contains(strColumnName)) return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        private string getAttributeValue(ref XMLTreeNode xmlTreeNode, string strAttributeName)
        {
            return DWFXMLUtils.getAttributeValue(xmlTreeNode, strAttributeName);
        }

        /// <summary>
        /// Takes the ObjectProperties section of the root node supplied by the parent dialog. Any
        /// failure, such as a null m_MainFrame or root, yields null.
        /// </summary>
        private void readFromXML(out XMLTabNode xmlTabNode)
        {
            try
            {
                XMLRootNode xmlRootNode;
                m_MainFrame.readFromXML(out xmlRootNode);
                xmlTabNode = xmlRootNode.ObjectProperties;
            }
            catch
            {
                xmlTabNode = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout and event wiring. showItemsOnlyCheckBox is checked before its
        /// CheckedChanged handler is attached, so the first tree shows only classes with content
        /// and no rebuild fires during construction.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DWFObjSettingsControl));
            this.clearAllBtn = new System.Windows.Forms.Button();
            this.propDetailsGroupBox = new System.Windows.Forms.GroupBox();
            this.m_detailedPropsDataGridView = new System.Windows.Forms.DataGridView();
            this.PropName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DWFOutput = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.selectAllBtn = new System.Windows.Forms.Button();
            this.showItemsOnlyCheckBox = new System.Windows.Forms.CheckBox();
            this.m_classTreeView = new System.Windows.Forms.TreeView();
            this.m_classTreeContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.selectAllInSubtreeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.clearAllInSubtreeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewCheckBoxColumn1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.m_dialogrightpanel = new System.Windows.Forms.Panel();
            this.propDetailsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_detailedPropsDataGridView)).BeginInit();
            this.m_classTreeContextMenu.SuspendLayout();
            this.m_dialogrightpanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // clearAllBtn
            // 
            resources.ApplyResources(this.clearAllBtn, "clearAllBtn");
            this.clearAllBtn.Name = "clearAllBtn";
            this.clearAllBtn.UseVisualStyleBackColor = true;
            this.clearAllBtn.Click += new System.EventHandler(this.clearAllBtn_Click);
            // 
            // propDetailsGroupBox
            // 
            this.propDetailsGroupBox.Controls.Add(this.m_detailedPropsDataGridView);
            this.propDetailsGroupBox.Controls.Add(this.clearAllBtn);
            this.propDetailsGroupBox.Controls.Add(this.selectAllBtn);
            resources.ApplyResources(this.propDetailsGroupBox, "propDetailsGroupBox");
            this.propDetailsGroupBox.Name = "propDetailsGroupBox";
            this.propDetailsGroupBox.TabStop = false;
            // 
            // m_detailedPropsDataGridView
            // 
            this.m_detailedPropsDataGridView.AllowUserToAddRows = false;
            this.m_detailedPropsDataGridView.AllowUserToDeleteRows = false;
            this.m_detailedPropsDataGridView.AllowUserToResizeColumns = false;
            this.m_detailedPropsDataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.m_detailedPropsDataGridView, "m_detailedPropsDataGridView");
            this.m_detailedPropsDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.m_detailedPropsDataGridView.BackgroundColor = System.Drawing.Color.White;
            this.m_detailedPropsDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_detailedPropsDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.PropName,
            this.DWFOutput});
            this.m_detailedPropsDataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.m_detailedPropsDataGridView.Name = "m_detailedPropsDataGridView";
            this.m_detailedPropsDataGridView.RowHeadersVisible = false;
            this.m_detailedPropsDataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.m_detailedPropsDataGridView_CellPainting);
            this.m_detailedPropsDataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.m_detailedPropsDataGridView_CellValueChanged);
            this.m_detailedPropsDataGridView.CurrentCellDirtyStateChanged += new System.EventHandler(this.m_detailedPropsDataGridView_CurrentCellDirtyStateChanged);
            // 
            // PropName
            // 
            resources.ApplyResources(this.PropName, "PropName");
            this.PropName.Name = "PropName";
            this.PropName.ReadOnly = true;
            this.PropName.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.PropName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // DWFOutput
            // 
            resources.ApplyResources(this.DWFOutput, "DWFOutput");
            this.DWFOutput.Name = "DWFOutput";
            // 
            // selectAllBtn
            // 
            resources.ApplyResources(this.selectAllBtn, "selectAllBtn");
            this.selectAllBtn.Name = "selectAllBtn";
            this.selectAllBtn.UseVisualStyleBackColor = true;
            this.selectAllBtn.Click += new System.EventHandler(this.selectAllBtn_Click);
            // 
            // showItemsOnlyCheckBox
            // 
            resources.ApplyResources(this.showItemsOnlyCheckBox, "showItemsOnlyCheckBox");
            this.showItemsOnlyCheckBox.Checked = true;
            this.showItemsOnlyCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showItemsOnlyCheckBox.Name = "showItemsOnlyCheckBox";
            this.showItemsOnlyCheckBox.UseVisualStyleBackColor = true;
            this.showItemsOnlyCheckBox.CheckedChanged += new System.EventHandler(this.showItemsOnlyCheckBox_CheckedChanged);
            // 
            // m_classTreeView
            // 
            resources.ApplyResources(this.m_classTreeView, "m_classTreeView");
            this.m_classTreeView.BackColor = System.Drawing.SystemColors.Window;
            this.m_classTreeView.HideSelection = false;
            this.m_classTreeView.Name = "m_classTreeView";
            this.m_classTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_classTreeView_AfterSelect);
            this.m_classTreeView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.m_classTreeView_MouseClick);
            // 
            // m_classTreeContextMenu
            // 
            this.m_classTreeContextMenu.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.m_classTreeContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectAllInSubtreeToolStripMenuItem,
            this.toolStripSeparator1,
            this.clearAllInSubtreeToolStripMenuItem});
            this.m_classTreeContextMenu.Name = "m_classTreeContextMenu";
            resources.ApplyResources(this.m_classTreeContextMenu, "m_classTreeContextMenu");
            // 
            // selectAllInSubtreeToolStripMenuItem
            // 
            this.selectAllInSubtreeToolStripMenuItem.Name = "selectAllInSubtreeToolStripMenuItem";
            resources.ApplyResources(this.selectAllInSubtreeToolStripMenuItem, "selectAllInSubtreeToolStripMenuItem");
            this.selectAllInSubtreeToolStripMenuItem.Click += new System.EventHandler(this.selectAllInSubtreeToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // clearAllInSubtreeToolStripMenuItem
            // 
            this.clearAllInSubtreeToolStripMenuItem.Name = "clearAllInSubtreeToolStripMenuItem";
            resources.ApplyResources(this.clearAllInSubtreeToolStripMenuItem, "clearAllInSubtreeToolStripMenuItem");
            this.clearAllInSubtreeToolStripMenuItem.Click += new System.EventHandler(this.clearAllInSubtreeToolStripMenuItem_Click);
            // 
            // dataGridViewTextBoxColumn1
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // dataGridViewCheckBoxColumn1
            // 
            resources.ApplyResources(this.dataGridViewCheckBoxColumn1, "dataGridViewCheckBoxColumn1");
            this.dataGridViewCheckBoxColumn1.Name = "dataGridViewCheckBoxColumn1";
            // 
            // m_dialogrightpanel
            // 
            this.m_dialogrightpanel.Controls.Add(this.m_classTreeView);
            this.m_dialogrightpanel.Controls.Add(this.showItemsOnlyCheckBox);
            resources.ApplyResources(this.m_dialogrightpanel, "m_dialogrightpanel");
            this.m_dialogrightpanel.Name = "m_dialogrightpanel";
            // 
            // DWFObjSettingsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.propDetailsGroupBox);
            this.Controls.Add(this.m_dialogrightpanel);
            this.Name = "DWFObjSettingsControl";
            this.propDetailsGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_detailedPropsDataGridView)).EndInit();
            this.m_classTreeContextMenu.ResumeLayout(false);
            this.m_dialogrightpanel.ResumeLayout(false);
            this.m_dialogrightpanel.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Stored boxed in TreeNode.Tag and cast back as a copy when read. Changing a read copy
        /// would not change the stored tag, so its fields are set only when the node is created.
        /// </summary>
        private struct NodeTag
        {
            public PnPTable m_pnpTable;
            public XMLTreeNode m_XMLTreeNode;
        }
    }
}

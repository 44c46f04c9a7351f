/*
 * Lets the user choose, per property category, which project and drawing properties are checked
 * for DWF output, and keeps those choices in an XML settings tree. InitialControl gets the
 * settings from the parent dialog and builds a tree with two root nodes, one for project details
 * and one for drawing properties, each with a child per category. Each tree node carries a NodeTag
 * that links it to its XMLTreeNode. Selecting a node fills the grid from project metadata, with
 * check states read from that XML node. Checking or clearing a box, either button, or the subtree
 * menu writes "True" or "False" back into the XML.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.ProcessPower.PnIDGUIUtil.Properties;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public partial class DWFSheetSettingsControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Picks which project metadata calls are used: project properties or drawing properties.
        /// </summary>
        private enum CategoryType
        {
            kProject,
            kDrawing
        }

        /// <summary>
        /// Stored in each TreeNode.Tag and unboxed by cast wherever it is read, so every node that
        /// can be selected must carry one.
        /// </summary>
        private struct NodeTag
        {
            public XMLTreeNode m_XMLTreeNode;
            public CategoryType m_CategoryType;
        }

        /// <summary>
        /// Set by InitialControl; readFromXML calls it, so it must be assigned before the tree is
        /// built.
        /// </summary>
        private DWFOutputSettingsDlg m_MainFrame = null;
        /// <summary>
        /// While true, CellValueChanged does not write back, so filling the grid from code does not
        /// rewrite the XML.
        /// </summary>
        private bool bIsInitializing;
        /// <summary>
        /// Part name passed to every PlantApplication.ProjectPart call in this control.
        /// </summary>
        private static string m_sProjectPart = "PnId";
        private const string DISPLAYNAME = "DisplayName";

        public DWFSheetSettingsControl()
        {
            InitializeComponent();
        }
        #region Widget functions

        /// <summary>
        /// Forces clean setup of controls.
        /// </summary>
        private void ResetControls()
        {
            m_classTreeView.Nodes.Clear();
        }

        /// <summary>
        /// Initialize the class tree control (m_classTreeView)
        /// </summary>
        private void InitializeTreeControl(ref XMLTabNode xmlTabNode)
        {
            // The catch swallows every exception, so a failure partway leaves whatever nodes were
            // already added. A null xmlTabNode from readFromXML also ends here with an empty tree.
            try
            {
                m_classTreeView.Nodes.Clear();

                ProjectManager.Project pProject = PlantApplication.ProjectPart(m_sProjectPart);
                if ((null == pProject) || !pProject.Isloaded())
                {
                    return;
                }

                XMLTreeNode xmlProjectCategoryTreeNode;
                // Finds or creates the "ProjectDetails" XML node under the tab node and attaches
                // it there.
                getElement(out xmlProjectCategoryTreeNode, ref xmlTabNode, "ProjectDetails", CategoryType.kProject);
                TreeNode ProjectUITopLevelTreeNode = new TreeNode();
                CreateTreeNode(ref ProjectUITopLevelTreeNode, xmlProjectCategoryTreeNode, "ProjectDetails", Resources.IDS_DWFOUTPUTDLG_PROJECT_DETAILS, CategoryType.kProject);
                m_classTreeView.Nodes.Add(ProjectUITopLevelTreeNode);
                // Each category gets its own XML child under ProjectDetails. That child's
                // TreeNodeName is the category Name, which SetUpDataGridView later passes back to
                // the metadata query.
                foreach (ProjectCategory ai in pProject.GetProjectCategoryMetadata())
                {
                    // If missing or blank get the category name
                    string sDisplayName = ai.DisplayName;
                    if (string.IsNullOrEmpty(sDisplayName))
                    {
                        sDisplayName = ai.Name;
                    }

                    XMLTreeNode xmlTreeNode;
                    getElement(out xmlTreeNode, ref xmlProjectCategoryTreeNode, ai.Name, CategoryType.kProject);

                    // The "General" category has no tree node of its own. Its XML node replaces
                    // the root's tag set above, so selecting the root shows the General
                    // properties. This relies on the project root being Nodes[0] and the drawing
                    // root Nodes[1], which follows from the order they are added.
                    if (0 == string.Compare(ai.Name, "General", StringComparison.OrdinalIgnoreCase))
                    {
                        //This has no equivalent UI widget, tag it onto our top level widget.
                        System.Diagnostics.Debug.Assert(null != m_classTreeView.Nodes[0]);
                        NodeTag tag;
                        tag.m_XMLTreeNode = xmlTreeNode;
                        tag.m_CategoryType = CategoryType.kProject;
                        m_classTreeView.Nodes[0].Tag = tag;
                    }
                    else
                    {
                        TreeNode dataArea = new TreeNode();
                        CreateTreeNode(ref dataArea, xmlTreeNode, ai.Name, sDisplayName, CategoryType.kProject);
                        m_classTreeView.Nodes[0].Nodes.Add(dataArea);
                    }
                }


                XMLTreeNode xmlDrawingCategoryTreeNode;
                getElement(out xmlDrawingCategoryTreeNode, ref xmlTabNode, "DrawingProperties", CategoryType.kDrawing);
                TreeNode DrawingUITopLevelTreeNode = new TreeNode();
                CreateTreeNode(ref DrawingUITopLevelTreeNode, xmlDrawingCategoryTreeNode, "DrawingProperties", Resources.IDS_DWFOUTPUTDLG_DRAWING_PROPERTIES, CategoryType.kDrawing);
                m_classTreeView.Nodes.Add(DrawingUITopLevelTreeNode);

                foreach (DrawingCategory ai in pProject.GetDrawingCategoryMetadata())
                {
                    // If missing or blank get the category name
                    string sDisplayName = (ai.DisplayName ?? string.Empty).Trim();
                    if (string.IsNullOrEmpty(sDisplayName))
                    {
                        sDisplayName = ai.Name;
                    }

                    XMLTreeNode xmlTreeNode;
                    getElement(out xmlTreeNode, ref xmlDrawingCategoryTreeNode, ai.Name, CategoryType.kDrawing);

                    if (0 == string.Compare(ai.Name, "General", StringComparison.OrdinalIgnoreCase))
                    {
                        //This has no equivalent UI widget, tag it onto our top level widget.
                        System.Diagnostics.Debug.Assert(null != m_classTreeView.Nodes[1]);
                        NodeTag tag;
                        tag.m_XMLTreeNode = xmlTreeNode;
                        tag.m_CategoryType = CategoryType.kDrawing;
                        m_classTreeView.Nodes[1].Tag = tag;
                    }
                    else
                    {
                        TreeNode dataArea = new TreeNode();
                        CreateTreeNode(ref dataArea, xmlTreeNode, ai.Name, sDisplayName, CategoryType.kDrawing);
                        m_classTreeView.Nodes[1].Nodes.Add(dataArea);
                    }
                }
                // Expanding all nodes shows every category at once, with no extra clicks.
                m_classTreeView.ExpandAll();
            }
            catch
            {
            }
        }

        /// 
        /// <summary>
        /// Create a UI Treenode.  
        /// </summary>
        /// <param name="uiTreeNode">The node to create.</param>
        /// <param name="xmlTreeNode">The associated ExportDlg XMLTreeNode</param>
        /// <param name="strName">The node name.</param>
        /// <param name="strDisplayName">The text to appear in the Treenode.</param>
        /// <param name="categoryType">The category of Project Detials or drawing properties</param>
        private void CreateTreeNode(ref TreeNode uiTreeNode, XMLTreeNode xmlTreeNode, string strName, string strDisplayName, CategoryType categoryType)
        {
            // Name keeps the internal category name and Text the label shown to the user. The tag
            // ties the UI node to its XML node and category.
            NodeTag tag;
            tag.m_XMLTreeNode = xmlTreeNode;
            tag.m_CategoryType = categoryType;
            uiTreeNode.Name = strName;
            uiTreeNode.Text = strDisplayName;
            uiTreeNode.Tag = tag;
        }

        /// <summary>
        /// Set up the data grid, populate with raw properties.
        /// TreeNode selected
        /// </summary>
        private void SetUpDataGridView(TreeNode nodeSelected)
        {
            //clear all rows
            m_detailedPropsDataGridView.Rows.Clear();

            try
            {
                ProjectManager.Project pProject = PlantApplication.ProjectPart(m_sProjectPart);
                if ((null == pProject) || !pProject.Isloaded())
                {
                    return;
                }

                // A node without a NodeTag tag would make this cast throw. The catch below then
                // leaves the grid empty.
                NodeTag tag = (NodeTag)nodeSelected.Tag;
                XMLTreeNode xmlTreeNode = tag.m_XMLTreeNode;
                CategoryType categoryType = tag.m_CategoryType;
                if (CategoryType.kProject == categoryType)
                {
                    // Project properties are fetched by the XML node's name. For the project root
                    // this is "General", because the root's tag points at the General XML node.
                    foreach (ProjectProperty ai in pProject.GetProjectPropertyMetadata(xmlTreeNode.TreeNodeName))
                    {
                        pProject.GetProjectPropertyValue(ai);

                        // The cell in column 0 shows DisplayName, and its Tag keeps the internal
                        // Name. CellValueChanged uses that Name to find the XML pair to change.
                        int rowIndex = m_detailedPropsDataGridView.Rows.Add();

                        DataGridViewRow prow = m_detailedPropsDataGridView.Rows[rowIndex];
                        prow.Cells[0].Value = ai.DisplayName;
                        prow.Cells[0].Tag = ai.Name;
                        // A property with no stored value appears checked, because
                        // getAttributeValue defaults to true.
                        prow.Cells[1].Value = getAttributeValue(ref xmlTreeNode, ai.Name);
                    }
                }
                else if (CategoryType.kDrawing == categoryType)
                {
                    foreach (DrawingProperty ai in pProject.GetDrawingPropertyMetadata(xmlTreeNode.TreeNodeName))
                    {
                        int rowIndex = m_detailedPropsDataGridView.Rows.Add();

                        DataGridViewRow prow = m_detailedPropsDataGridView.Rows[rowIndex];
                        prow.Cells[0].Value = ai.DisplayName;
                        prow.Cells[0].Tag = ai.Name;
                        prow.Cells[1].Value = getAttributeValue(ref xmlTreeNode, ai.Name);
                    }
                }
            }
            catch
            {
            }
        }

        #endregion

        /// <summary>
        /// A right-click also selects the node under the cursor, and AfterSelect then refreshes the
        /// grid. The menu only appears for nodes that have children, so leaf categories get none.
        /// </summary>
        private void m_classTreeView_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                TreeViewHitTestInfo info = m_classTreeView.HitTest(e.X, e.Y);
                if (null != info.Node)
                {
                    m_classTreeView.SelectedNode = info.Node;
                    if (0 != info.Node.Nodes.Count)
                    {
                        m_classTreeContextMenu.Show(m_classTreeView, new Point(e.X, e.Y));
                    }
                }

            }
        }

        /// <summary>
        /// SelectSubTree edits the XML directly, so the grid is rebuilt afterwards to show the new
        /// values.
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
        /// Must run before the control is used. It stores the parent dialog first, because
        /// readFromXML depends on it.
        /// </summary>
        public void InitialControl(DWFOutputSettingsDlg parentDialog, bool isProjectavailable)
        {

            m_MainFrame = parentDialog;

            bIsInitializing = true;

            ProjectManager.Project pProject = PlantApplication.ProjectPart(m_sProjectPart);
            if ((null != pProject) && pProject.Isloaded())
            {
                XMLTabNode xmlTabNode;
                readFromXML(out xmlTabNode);
                InitializeTreeControl(ref xmlTabNode);
            }
            if (m_classTreeView.Nodes.Count > 0)
            {
                // Selecting the first root raises AfterSelect, which fills the grid.
                // RefreshGridView clears bIsInitializing on its own when it finishes.
                m_classTreeView.SelectedNode = m_classTreeView.Nodes[0];
            }
            ActiveControl = m_classTreeView;

            bIsInitializing = false;

            // Only the two buttons are gated here. The subtree context menu stays available.
            selectAllBtn.Enabled = isProjectavailable;
            clearAllBtn.Enabled = isProjectavailable;
        }


        private void m_classTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            propDetailsGroupBox.Text = e.Node.Text; //set the group box text to be the same of the selected treenode
            RefreshGridView(e.Node);
        }

        /// <summary>
        /// Each assignment raises CellValueChanged. bIsInitializing is false outside a refresh, so
        /// every changed row is written to the XML straight away. Read-only cells are skipped.
        /// </summary>
        private void selectAllBtn_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < m_detailedPropsDataGridView.RowCount; i++)
            {
                if (!m_detailedPropsDataGridView[1, i].ReadOnly)
                    m_detailedPropsDataGridView[1, i].Value = true;
            }
        }

        private void clearAllBtn_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < m_detailedPropsDataGridView.RowCount; i++)
            {
                if (!m_detailedPropsDataGridView[1, i].ReadOnly)
                    m_detailedPropsDataGridView[1, i].Value = false;
            }
        }

        /// <summary>
        /// Only checkbox cells are handled, column 1, and header events with a row index of -1 are
        /// ignored. The new value is written as bool.ToString(), i.e. "True" or "False".
        /// </summary>
        private void m_detailedPropsDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (!bIsInitializing && (1 == e.ColumnIndex) && (0 <= e.RowIndex))
            {

                string strPropertyName = (string)m_detailedPropsDataGridView[0, e.RowIndex].Tag;
                bool bChecked = (bool)m_detailedPropsDataGridView[DWFOutput.Index, e.RowIndex].Value;
                // Uses the selected node's XML node. This matches the grid because the grid is
                // rebuilt from the selected node on every selection.
                NodeTag tag = (NodeTag)m_classTreeView.SelectedNode.Tag;
                XMLTreeNode xmlTreeNode = tag.m_XMLTreeNode;

                xmlTreeNode.ChangePropertyNameValuePair(strPropertyName, bChecked.ToString());
            }
        }

        /// <summary>
        /// Commits the checkbox edit at once, so a click raises CellValueChanged without the user
        /// first leaving the cell.
        /// </summary>
        private void m_detailedPropsDataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (m_detailedPropsDataGridView.IsCurrentCellDirty)
            {
                m_detailedPropsDataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Set all attributes in a sub tree bSelect if they are true or false
        /// </summary>
        /// <param name="nodeSelected"></param>
        /// <param name="bSelect"></param>
        private void SelectSubTree(TreeNode nodeSelected, bool bSelect)
        {
            // Only pairs holding exactly the opposite string are flipped. When selecting, "False"
            // becomes "True", while values such as "false" or "" stay as they are. The method then
            // recurses into every child tree node.
            if (null == nodeSelected)
            {
                return;
            }

            string strValue = bSelect.ToString();
            string strSearchForValue = (!bSelect).ToString();

            // For a root node this is the General category's XML node, so the root's own XML
            // container is never walked directly.
            XMLTreeNode xmlTreeNode = ((NodeTag)nodeSelected.Tag).m_XMLTreeNode;
            if (null == xmlTreeNode)
            {
                return;
            }

            foreach (XMLNameValuePair x in xmlTreeNode.NameValuePairs)
            {
                if (x.PropertyValue == strSearchForValue)
                {
                    xmlTreeNode.ChangePropertyNameValuePair(x.PropertyName, strValue);
                }
            }

            foreach (TreeNode n in nodeSelected.Nodes)
            {
                SelectSubTree(n, bSelect);
            }
        }

        /// <summary>
        /// Raises the flag around the rebuild so that row values set from code are not written back
        /// as user edits.
        /// </summary>
        private void RefreshGridView(TreeNode node)
        {
            bIsInitializing = true;
            SetUpDataGridView(node);
            bIsInitializing = false;
        }

        #region XML ReadandWrite

        /// <summary>
        /// Populate UI with the existing selections stored in project as an XML struct.
        /// </summary>
        /// <param name="xmlTabNode">The root node for this particular palette.</param>
        /// <param name="xmlTreeNode">The parent node.</param>
        /// <param name="strPropertyName">The current name we're searching for.</param>
        /// <param name="categoryType">The category of Project Details or Drawing Properties</param>
        private void getElement(out XMLTreeNode xmlTreeNode, ref XMLTabNode xmlTabNode, string strPropertyName, CategoryType categoryType)
        {
            // Finds or creates the named child, then passes the result to AddSubTreeNode on the
            // parent whether it was found or newly created.
            System.Collections.ArrayList xmlTreeNodeList = xmlTabNode.SubTreeNodes;
            getElement(out xmlTreeNode, xmlTreeNodeList, strPropertyName, categoryType);
            xmlTabNode.AddSubTreeNode(xmlTreeNode);

        }

        private void getElement(out XMLTreeNode xmlTreeNode, ref XMLTreeNode xmlParentTreeNode, string strPropertyName, CategoryType categoryType)
        {
            System.Collections.ArrayList xmlTreeNodeList = xmlParentTreeNode.SubTreeNodes;
            getElement(out xmlTreeNode, xmlTreeNodeList, strPropertyName, categoryType);
            xmlParentTreeNode.AddSubTreeNode(xmlTreeNode);
        }

        /// <summary>
        /// Matches TreeNodeName exactly and case-sensitively. When nothing matches, it builds a new
        /// node with every property enabled.
        /// </summary>
        private void getElement(out XMLTreeNode xmlTreeNode, System.Collections.ArrayList allXMLTreeNodes, string strPropertyName, CategoryType categoryType)
        {
            for (int i = 0; i < allXMLTreeNodes.Count; i++)
            {
                XMLTreeNode tempNode = (XMLTreeNode)allXMLTreeNodes[i];
                if (tempNode.TreeNodeName == strPropertyName)
                {
                    xmlTreeNode = tempNode;
                    return;
                }
            }
            createElement(out xmlTreeNode, strPropertyName, categoryType);
        }

        /// <summary>
        /// Create a node setting all properties to TRUE by default.
        /// </summary>
        /// <param name="xmlTreeNode"></param>
        /// <param name="strPropertyName"></param>
        /// <param name="categoryType">The category of Project Details or Drawing Properties</param>
        private void createElement(out XMLTreeNode xmlTreeNode, string strPropertyName, CategoryType categoryType)
        {
            // The node is named even when no project is loaded, but it then has no name/value
            // pairs.
            xmlTreeNode = new XMLTreeNode();
            xmlTreeNode.TreeNodeName = strPropertyName;

            ProjectManager.Project pProject = PlantApplication.ProjectPart(m_sProjectPart);
            if ((null == pProject) || !pProject.Isloaded())
            {
                return;
            }

            if (CategoryType.kProject == categoryType)
            {
                foreach (ProjectProperty ai in pProject.GetProjectPropertyMetadata(strPropertyName))
                {
                    XMLNameValuePair xmlKeyValuePair = new XMLNameValuePair();
                    xmlKeyValuePair.PropertyName = ai.Name;
                    // Stored as "True", the same string format that CellValueChanged and
                    // SelectSubTree write and compare.
                    xmlKeyValuePair.PropertyValue = true.ToString();
                    xmlTreeNode.AddPropertyNameValuePair(xmlKeyValuePair);
                }
            }
            else if (categoryType == CategoryType.kDrawing)
            {
                foreach (DrawingProperty ai in pProject.GetDrawingPropertyMetadata(strPropertyName))
                {
                    XMLNameValuePair xmlKeyValuePair = new XMLNameValuePair();
                    xmlKeyValuePair.PropertyName = ai.Name;
                    xmlKeyValuePair.PropertyValue = true.ToString();
                    xmlTreeNode.AddPropertyNameValuePair(xmlKeyValuePair);
                }
            }
        }

        /// <summary>
        /// A null or empty stored value gives true. Otherwise bool.TryParse decides, and a failed
        /// parse sets bFlag to false, e.g. "yes" yields false while "true" and "True" yield true.
        /// An exception before parsing leaves the default true.
        /// </summary>
        private bool getAttributeValue(ref XMLTreeNode xmlTreeNode, string strAttributeName)
        {
            bool bFlag = true;
            try
            {
                string strValue = DWFXMLUtils.getAttributeValue(xmlTreeNode, strAttributeName);

                if (!string.IsNullOrEmpty(strValue))
                {
                    bool.TryParse(strValue, out bFlag);
                }

                return bFlag;
            }
            catch
            {
                return bFlag;
            }

        }

        /// <summary>
        /// Any failure, including an unset m_MainFrame, yields null. InitializeTreeControl then
        /// catches its own failure and leaves the tree empty.
        /// </summary>
        private void readFromXML(out XMLTabNode xmlTabNode)
        {
            try
            {
                XMLRootNode xmlCurrentNode;
                m_MainFrame.readFromXML(out xmlCurrentNode);
                xmlTabNode = xmlCurrentNode.SheetProperties;
            }
            catch
            {
                xmlTabNode = null;
            }
        }

        #endregion
    }
}

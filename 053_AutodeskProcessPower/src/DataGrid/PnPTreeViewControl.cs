/*
 * Shows a tree of the project's database classes, or of its report definitions when the host runs
 * in ReportView mode, and passes selection and context-menu actions on to the host data grid
 * frame. The host comes in through Initialize(host), which makes the designer tree the active tree
 * view. The parameterless Initialize() then fills that tree from the host's project, either by
 * walking each root table's derived tables recursively or by listing report files. Right-clicking
 * a node selects it, sets each menu item from the mode, the grid's filter and import state and
 * whether the class has subclasses, and then shows the menu. Many methods catch and drop
 * exceptions, so a failure leaves the tree or menu partly built instead of propagating.
 */
using System;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.DataObjects;
using PnPDataGrid;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using System.Collections.Generic;
using System.Collections.Specialized;
using Autodesk.ProcessPower.Common;
using Autodesk.Windows.Palettes;
using Autodesk.Windows.Themes;
using System.IO;
using Autodesk.ProcessPower.DataManager;
using Autodesk.ProcessPower.HiPPI;
using System.Drawing;

namespace Autodesk.ProcessPower.DataGrid
{
    /// <summary>
    /// ParentControl is this control's only link to the project, database and grid, and several
    /// handlers cast it to PnPDataGridMainFrame and call it directly.
    /// </summary>
    public class PnPTreeViewControl : UserControl
    {
        /// <summary>
        /// Host set by Initialize(host) and null until then; ParentControl, DLManager and
        /// DataManager all read through it.
        /// </summary>
        private IPnPDataGridControlsHost m_parentControl;
        /// <summary>
        /// Set through RemovingNode; while true, m_pnidTreeView_AfterSelect does not raise
        /// PnIDTreeViewAfterSelect, so selection changes made during that time are not passed on.
        /// </summary>
        private bool m_removingNode = false;
        /// <summary>
        /// Raised from the tree's AfterSelect with this control as sender, unless RemovingNode is
        /// true.
        /// </summary>
        public event TreeViewEventHandler PnIDTreeViewAfterSelect;
        /// <summary>
        /// Raised from the tree's BeforeSelect with the same cancelable args, so a listener that
        /// sets Cancel blocks the selection.
        /// </summary>
        public event TreeViewCancelEventHandler PnIDTreeViewBeforeSelect;
        /// <summary>
        /// The tree that every query, fill and menu action works on. Initialize(host) points it at
        /// the designer tree m_pnidTreeView.
        /// </summary>
        public System.Windows.Forms.TreeView ActiveTreeView
        {
            get
            {
                return m_activeTreeView;
            }
            set
            {
                m_activeTreeView = value;
            }
        }
        public PnPTreeViewControl()
        {
            InitializeComponent();

            // Runs after InitializeComponent, so the designer height of 18 is the value scaled;
            // with a Y scale of 1.5 it becomes 27.
            m_pnidTreeView.ItemHeight = HippiScaleControls(m_pnidTreeView.ItemHeight);
            // ActiveTreeView is still null here, so hooking DrawNode waits for AcadApp_Idle, which
            // attaches it on the first idle pass after a tree view has been set.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += new EventHandler(AcadApp_Idle);
        }
        #region HiPPI SCALE

        /// <summary>
        /// Multiplies a pixel height by the monitor's Y DPI scale. Convert.ToInt32 rounds halves to
        /// even: 18 at a scale of 1.25 gives 22.5, which becomes 22.
        /// </summary>
        private int HippiScaleControls(int height)
        {
            double scaleSX = HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero); 
            return (Convert.ToInt32(height * scaleSX));
        }

        #endregion
        /// <summary>
        /// Backing field for ActiveTreeView; the theme and idle code read it directly and check it
        /// for null.
        /// </summary>
        System.Windows.Forms.TreeView m_activeTreeView;
        /// <summary>
        /// Returns the host's data manager when the host implements IDataManagerAPI, otherwise
        /// null. The XRef reload methods pass this value to XDbReferenceLoader.
        /// </summary>
        internal PnPDataManager.PnPDataManager DataManager
        {
            get
            {
                IDataManagerAPI dataManagerApi = ParentControl as IDataManagerAPI;
                if (dataManagerApi != null)
                    return dataManagerApi.DataManager;
                return null;
            }
        }
        /// <summary>
        /// Must run before the parameterless Initialize() and before any method that reads
        /// ActiveTreeView, which is null until this call sets it. The text-comparer sorter set here
        /// applies only to m_pnidTreeView; trees from CreateTreeView get their own.
        /// </summary>
        public void Initialize(IPnPDataGridControlsHost host)
        {
            m_parentControl = host;
            ActiveTreeView = m_pnidTreeView;
            m_pnidTreeView.TreeViewNodeSorter = new TreeNodeTextComparer();

            // The right-click handler sets this item's visibility again for each mode, so this is
            // only its starting state.
            if (ParentControl.ModeId == "ReportView")
            {
                m_endCurrentImportToolStripMenuItem.Visible = true;
            }
            else
            {
                m_endCurrentImportToolStripMenuItem.Visible = false;
            }
            //if view type is none, then hide view type combobox
            m_comboBoxViewTpye.Initialize(ParentControl);
            m_comboBoxViewTpye.ShowVieTypeControl(false);
        }
        /// <summary>
        /// Adds another tree to the panel next to the designer tree without making it active.
        /// Returns false only for null.
        /// </summary>
        public bool AddTreeView(TreeView tree)
        {
            if (tree == null)
                return false;
            m_treeViewPanel.Controls.Add(tree);
            return true;
        }
        /// <summary>
        /// Removes the tree from the panel. Returns true even when the tree was not in the panel,
        /// and false only for null.
        /// </summary>
        public bool RemoveTreeView(TreeView tree)
        {
            if (tree == null)
                return false;
            m_treeViewPanel.Controls.Remove(tree);
            return true;
        }
        /// <summary>
        /// Builds a tree that copies the active tree's size, location, font, indent and item
        /// height, so it fills the same area of the panel. The new tree has no event handlers and
        /// is not added anywhere; call AddTreeView and set ActiveTreeView to use it.
        /// </summary>
        internal TreeView CreateTreeView(string classificationName)
        {
            //gather the needed properties from the default tree view
            TreeView defaultView = this.TreeView;
            Size viewSize = defaultView.Size;
            return new TreeView()
            {
                Size = viewSize,
                BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D,
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom,
                Font = ActiveTreeView.Font,
                ForeColor = System.Drawing.Color.Black,
                HideSelection = false,
                Indent = ActiveTreeView.Indent,
                ItemHeight = ActiveTreeView.ItemHeight,
                Location = ActiveTreeView.Location,
                Name = classificationName,
                TreeViewNodeSorter = new TreeNodeTextComparer(),
            };
        }
        /// <summary>
        /// The host given to Initialize(host); null before that call.
        /// </summary>
        public IPnPDataGridControlsHost ParentControl
        {
            get
            {
                return m_parentControl;
            }
        }
        /// <summary>
        /// Clears only the active tree; other trees added to the panel keep their nodes.
        /// </summary>
        public void Reset()
        {
            ActiveTreeView.Nodes.Clear();
        }
        /// <summary>
        /// Alias for ActiveTreeView.
        /// </summary>
        public System.Windows.Forms.TreeView TreeView
        {
            get { return ActiveTreeView; }
        }
        public bool RemovingNode
        {
            get
            {
                return m_removingNode;
            }
            set
            {
                m_removingNode = value;
            }
        }
        /// <summary>
        /// Matches on node Name (the key), not on display text. With searchAllChildren the whole
        /// active tree is searched.
        /// </summary>
        public System.Windows.Forms.TreeNode[] Find(string key, bool searchAllChildren)
        {
            return ActiveTreeView.Nodes.Find(key, searchAllChildren);
        }
        /// <summary>
        /// Returns the report node whose query's primary table is primaryTableName or one of its
        /// base classes. It needs exactly one root node and looks only at that root's direct
        /// children. Example: if C derives from B, which derives from PnPBase, the hierarchy is {C,
        /// B}, so a report whose primary table is B matches. Children with a null Tag are skipped.
        /// A Tag of another type, or a report file that cannot be read, throws, and the method
        /// returns null without checking the remaining children.
        /// </summary>
        public System.Windows.Forms.TreeNode FindReportNode(string primaryTableName)
        { 
            if (ActiveTreeView.Nodes == null || ActiveTreeView.Nodes.Count != 1)
                return null;
            DataLinksManager dlm = DLManager;
            if (dlm == null)
                return null;
            PnPDatabase pnpdb = dlm.GetPnPDatabase();
            if (pnpdb == null)
                return null;
            StringCollection derivedClassCollection;
            GetClassHierarchy(out derivedClassCollection, primaryTableName);
            // An empty hierarchy means the class was not found, the lookup failed, or the class is
            // PnPBase itself, so no report can match.
            if (derivedClassCollection == null || derivedClassCollection.Count <= 0)
                return null;
            TreeNode node = ActiveTreeView.Nodes[0];
            try
            {
                foreach (TreeNode childNode in node.Nodes)
                {
                    TreeNodeTag tag = (TreeNodeTag)childNode.Tag;
                    if (tag != null)
                    {
                        // The query definition is loaded again from its XML file for each child on
                        // every call.
                        PnPQueryDefinition def = PnPQueryDefinition.FromXmlFile(tag.ReportFileName);
                        string name = def.PrimaryTableName.Name;
                        if (derivedClassCollection.Contains(name))
                        {
                            return childNode;
                        }
                    }
                }
                return null;
            }
            catch (System.Exception exc)
            {
                //if we cannot locate the needed node we simply do not continue
                return null;
            }
        }
        /// <summary>
        /// Collects className and then each base table name, stopping before PnPBase; C with base B
        /// with base PnPBase gives [C, B]. Never returns null: if the database, the class lookup or
        /// a base-table read fails, the collection holds whatever was added before the failure.
        /// </summary>
        public void GetClassHierarchy(out StringCollection clsHierarchy, string className)
        {
            clsHierarchy = new StringCollection();
            try
            {
                PnPTable tab = DLManager.GetPnPDatabase().Tables[className];
                while (tab != null)
                {
                    // Stopping here leaves the shared root out of the list, so FindReportNode
                    // cannot match a report on PnPBase for every class.
                    if (tab.Name == PnPDatabase.PnPBase)
                        break;
                    clsHierarchy.Add(tab.Name);
                    tab = tab.BaseTable;
                }
            }
            catch (Exception)
            {
                //if we cannot identify the real hierarchy of the clases we simply do not 
                //proceed to get the errors
            }
        }
        /// <summary>
        /// Null when nothing is selected.
        /// </summary>
        public TreeNode GetSelectedNode()
        {
            return ActiveTreeView.SelectedNode;
        }
        /// <summary>
        /// Selects by Name: the first node in the active tree whose Name equals the given node's is
        /// selected, so the argument may come from another tree. Nothing changes when there is no
        /// match.
        /// </summary>
        public void SetSelectedNode(TreeNode node)
        {
            if (node == null)
                return;
            TreeNode[] deviceNode = ActiveTreeView.Nodes.Find(node.Name, true);
            if (deviceNode != null && deviceNode.Length > 0)
                ActiveTreeView.SelectedNode = deviceNode[0];
        }
        /// <summary>
        /// This method is called to Initialize the Tree View for PnP DataGrid mdgControl.
        /// The main task involves adding a number of TreeNodes based on the selected class.
        /// </summary>
        public void Initialize()
        {
            // Does nothing until Initialize(host) has supplied a host that has a project.
            if (ParentControl == null || ParentControl.ProjectPart == null)
                return;

            //retrieve the active project
            Project project = ParentControl.ProjectPart;

            // The non-report branch calls GetClassesWithContent on this, so that branch needs the
            // host to be a PnPDataGridMainFrame.
            PnPDataGridMainFrame parentControl = ParentControl as PnPDataGridMainFrame;
            DataLinksManager dlm = project.DataLinksManager;

            // Neither branch clears ActiveTreeView first, so calling this twice appends a second
            // set of nodes unless Reset runs in between.
            if (ParentControl.ModeId != "ReportView")
            {
                //if in editView or CheckListView mode,then for AddClassNodes need clsNames
                Dictionary<string, bool> clsNames = parentControl.GetClassesWithContent(dlm);

                // AddClassNodes tests only whether a key is present, so adding the group keys with
                // the value false is enough to let the group tables pass the filter when the
                // matching line class has content.
                if (clsNames.ContainsKey("PipeLines"))
                {
                    //Remove "PipeLines" which for pid and insert under "Instrumentation"
                    clsNames["PipeLineGroup"] = false;
                }
                if (clsNames.ContainsKey("SignalLines"))
                {
                    //Remove "SignalLines" for pid and insert under "Instrumentation"
                    clsNames["SignalLineGroup"] = false;
                }
                //add all tree nodes for current PnP DataGrid Control if in edit view or check list view
                AddClassNodes(dlm, clsNames);
            }
            else
            {
                //add tree nodes for current PnP report mdgControl if in reports view
                AddProjectReportNodes();
            }
            //if view type is none, then hide view type combobox
            m_comboBoxViewTpye.Initialize(ParentControl);
            m_comboBoxViewTpye.ShowVieTypeControl(false);
        }
        /// <summary>
        /// This method is used to add tree nodes for the classes of the project database
        /// </summary>
        /// <param name="dlm">The active project</param>
        private void AddClassNodes(DataLinksManager dlm, Dictionary<string, bool> classes)
        {
            if (dlm == null || dlm.GetPnPDatabase() == null)
                return;
            // A failure anywhere stops the remaining root tables and keeps the nodes added so far.
            // Failures inside AddDerivedTables are caught there and do not reach this handler.
            try
            {
                PnPDatabase pnpdb = dlm.GetPnPDatabase();
                //loop on all tables in pnpid database
                foreach (PnPTable table in pnpdb.Tables)
                {
                    // Only root tables, those with no base table, are walked here. Their derived
                    // tables become the top-level nodes, and deeper levels come from
                    // AddDerivedTables.
                    if (table.BaseTable == null)
                    {
                        foreach (string derived in table.DerivedTables)
                        {
                            //if the current table is a system table, then we do not need to add it
                            if (dlm.IsSystemTable(derived))
                                continue;
                            PnPTable derivedTable = pnpdb.Tables[derived];
                            // A table is shown when there is no host, the host does not filter the
                            // tree, or the class is a key in the content dictionary. With
                            // filtering on, a missing key drops the class together with its whole
                            // subtree, so the dictionary has to hold every ancestor of a class
                            // that should appear.
                            if ((m_parentControl == null || !m_parentControl.FilterTree)
                                    || classes.ContainsKey(derived))
                            {
                                string nodeText = string.Empty;
                                // Display text comes from the project's class display name, or
                                // from the table's DisplayName attribute when the host has no
                                // project.
                                Project projectPart = this.ParentControl.ProjectPart;
                                if (projectPart != null)
                                {
                                    nodeText = projectPart.GetClassDisplayName(derived);
                                }
                                else
                                {
                                    nodeText = derivedTable.GetTableAttributeValue("DisplayName");
                                }
                                //pipe line class and signal line class in PID data grid control will be handled below  
                                if (string.Compare(derived, "SignalLineGroup", StringComparison.Ordinal) == 0 ||
                                    string.Compare(derived, "PipeLineGroup", StringComparison.Ordinal) == 0)
                                {
                                    // The group node is inserted only if a node named Lines
                                    // already exists, so a group table reached before Lines has
                                    // been added is left out of the tree.
                                    MoveGroupNodeUnderLines(nodeText, derivedTable.Name);
                                }
                                else
                                {
                                    // The node's Name is the table name, which Find,
                                    // SetSelectedNode and the menu handlers rely on. Its Text is
                                    // the display name.
                                    TreeNode node = ActiveTreeView.Nodes.Add(nodeText);
                                    node.Name = derivedTable.Name;
                                    //The following call is to add the tree nodes below the parent class
                                    //add tree nodes for child classes if the child class is not a concrete class
                                    AddDerivedTables(node, derivedTable, dlm, classes);
                                    //if this node need to add expand
                                    if (classes.ContainsKey(derived))
                                        node.Expand();
                                }
                            }
                        }
                        
                    }
                }
            }
            catch (Exception  exc)
            {
                //We do not need to handle this exception since if we cannot add a node 
                //the Data Grid Plugin will just not do it. And the excetion is not 
                //important for us.
            }
        }
        /// <summary>
        /// Inserts a node as the first child of the single node named Lines anywhere in the tree,
        /// with nodeName as its Name. With zero or several nodes named Lines it does nothing.
        /// </summary>
        public void MoveGroupNodeUnderLines(string nodeText,string nodeName)
        {
            TreeNode[] linesNode = Find("Lines", true);
            if (linesNode.Length == 1)
            {
                linesNode[0].Nodes.Insert(0, nodeText).Name = nodeName;
            }
        }

        /// <summary>
        /// Builds the report view: one root node with the localized report-data text, then one
        /// child for each report whose resolved file exists. Report names come from the project
        /// part returned by AcPpDataGrid.GetPnIdProjectPart, not straight from the host's project.
        /// </summary>
        private void AddProjectReportNodes()
        {
           
            try
            {
                // The root is added before the project checks, so it appears, unexpanded, even
                // when there is no project part.
                TreeNode reportDataNode 
                    = ActiveTreeView.Nodes.Add(PnPDataGrid.Properties.Resources.IDS_ReportData);
                // ShowAllNodes recognizes this root by its Text. Setting the Name to the same text
                // lets Find locate it by key as well.
                reportDataNode.Name = reportDataNode.Text;

                Project projectPart = ParentControl.ProjectPart;
                if (projectPart == null)
                    return;
                projectPart = AcPpDataGrid.GetPnIdProjectPart(projectPart);
                if (projectPart == null)
                    return;
                string[] reportNames = projectPart.GetReportNames();
                foreach (string reportName in reportNames)
                {
                    string REPORT_FILE_NAME = projectPart.GetReportResolvedPathName(reportName);
                    string nodeText = string.Empty;
                    // Localized text replaces the report name when one is found; an empty result
                    // falls back to the report name.
                    projectPart.OwnerPlantProject.GetStringTableReader().FindLocalizedString(AppStringTableReader.StringTableType.STT_REPORT, reportName, ref nodeText);
                    if (String.IsNullOrEmpty(nodeText))
                    {
                        nodeText = reportName;
                    }
                    // Reports whose resolved file is missing get no node. The tag carries the path
                    // so that FindReportNode can later load the query definition from it.
                    if (File.Exists(REPORT_FILE_NAME))
                    {
                        TreeNode reportNode = reportDataNode.Nodes.Add(reportName, nodeText);
                        reportNode.Name = reportName;
                        reportNode.Tag = new TreeNodeTag("ReportNode", REPORT_FILE_NAME);
                    }
                }
                // Expands the whole tree, including any nodes that were already there.
                ActiveTreeView.ExpandAll();
            }
            catch (Exception ex)
            {
                //We do not need to handle this exception since if we cannot add a node 
                //the Data Grid Plugin will just not do it. And the execption is not 
                //important for us.
            }
        }
        /// <summary>
        /// This method is used to add tree nodes for child tables of the current parent table
        /// </summary>
        /// <param name="node">The TreeNode for the parent table</param>
        /// <param name="tab">The parent table which contains child tables</param>
        private void AddDerivedTables(TreeNode node,
                                        PnPTable tab
                                        , DataLinksManager dlm,
                                        Dictionary<string, bool> classes)
        {
            // Unlike AddClassNodes, this level does not skip system tables or move the group
            // tables; every derived table that passes the filter is added along with its subtree.
            PnPDatabase pnpdb = dlm.GetPnPDatabase();
            // Each recursion level has its own catch, so a failure in a subtree stops only that
            // level's remaining siblings, and the caller carries on with its own.
            try
            {
                Autodesk.AutoCAD.DatabaseServices.Database db = HostApplicationServices.WorkingDatabase;
                {
                    //loop on all child tables of the current parent table
                    foreach (string derived in tab.DerivedTables)
                    {
                        PnPTable derivedTable = pnpdb.Tables[derived];
                        // Same filter as AddClassNodes. The recursion ends at tables that have no
                        // derived tables.
                        if ((m_parentControl == null || !m_parentControl.FilterTree)
                                    || classes.ContainsKey(derived))
                        {
                            string nodeText = string.Empty;
                            Project projectPart = this.ParentControl.ProjectPart;
                            if (projectPart != null)
                            {
                                nodeText = projectPart.GetClassDisplayName(derived);
                            }
                            else
                            {
                                nodeText = derivedTable.GetTableAttributeValue("DisplayName");
                            }
                            TreeNode childNode = node.Nodes.Add(nodeText);
                            childNode.Name = derivedTable.Name;
                            AddDerivedTables(childNode, derivedTable, dlm, classes);
                            //to filter the class which has content, then expand all nodes
                            if (classes.ContainsKey(derived))
                                childNode.Expand();
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                //We do not need to handle this exception since if we cannot add a node 
                //the Data Grid Plugin will just not do it. And the execption is not 
                //important for us.
            }
        }
        /// <summary>
        /// This method is used to add nodes for child classes , after 
        /// Show all nodes or Show only nodes with content is chosen
        /// </summary>
        /// <param name="parentNode">The current parent node </param>
        /// <param name="bWithFilter">Is a node filtered by classes or not </param>
        /// <param name="dlm">The active project</param>
        /// <param name="classes">classes need be displayed,contain the nodes can be added</param>
        private void ShowAllNodes(TreeNode parentNode, bool bWithFilter,
                                                DataLinksManager dlm,
                                                Dictionary<string, bool> classes)
        {
            if (parentNode == null)
                return;
            try
            {
                //retrieve the active project
                Project project = ParentControl.ProjectPart;
                if (project == null)
                    return;
                PnPDatabase pnpdb = null;
                // A null dlm is replaced with the project's manager; recursive calls pass the
                // resolved one down.
                if (dlm == null)
                    dlm = project.DataLinksManager;
                if (dlm != null)
                    pnpdb = dlm.GetPnPDatabase();
                if (dlm == null || pnpdb == null)
                    return;

                string className = parentNode.Name == null ? string.Empty
                                                            : parentNode.Name;
                // In report view only the report-data root is rebuilt, and bWithFilter has no
                // effect there; for any other node the call does nothing.
                if (ParentControl.ModeId == "ReportView")
                {
                    if ((parentNode.Text == PnPDataGrid.Properties.Resources.IDS_ReportData))
                    {
                        ShowAllNodesForReportView(parentNode, bWithFilter);
                    }
                    return;
                }
                else
                {
                    // Children are cleared before the class lookup, so a node whose Name is not a
                    // database table ends up empty.
                    parentNode.Nodes.Clear();
                    if (!pnpdb.Tables.Contains(className))
                        return;
                    // Unlike the initial build, system tables are not skipped here and the group
                    // tables are not moved under Lines; a class skipped by the filter takes its
                    // subtree with it.
                    foreach (string dClassName in pnpdb.Tables[className].DerivedTables)
                    {
                        PnPTable dTable = pnpdb.Tables[dClassName];
                        //add all nodes if  !filter or if filter ,only add  node with classes.contains(display) 
                        if (!bWithFilter || classes.ContainsKey(dClassName))
                        {
                            // Display text always comes from the project here, with no DisplayName
                            // attribute fallback.
                            string strDisplay = project.GetClassDisplayName(dTable.Name);
                            TreeNode newNode = parentNode.Nodes.Add(strDisplay);
                            newNode.Name = dTable.Name;
                            ShowAllNodes(newNode, bWithFilter, dlm, classes);
                        }
                    }
                    // Every rebuilt level is expanded, so the whole rebuilt subtree ends up open.
                    parentNode.Expand();
                }
            }
            catch (Exception)
            {
                //We do not need to handle this exception since if we cannot add a node 
                //the Data Grid Plugin will just not do it. And the excetion is not 
                //important for us.
            }
         }
        //If  "Pipeline" or "SignaLine" has content,when show all node will add "PipeLine"
        public void AddGroupNodeUnderLines(string groupNodeName, bool bWithFilter,
                                               DataLinksManager dlm,
                                               Dictionary<string, bool> classes)
        {
            if (dlm == null)
                return;
            // With filtering on, the group is added only when its own table name is a key in
            // classes.
            if (bWithFilter)
            {
                //If with filter then group node only should be added when exist in class
                if (!classes.ContainsKey(groupNodeName))
                    return;
            }
            PnPDatabase pnpdb = dlm.GetPnPDatabase();
            if (pnpdb == null)
                return;
            if (!pnpdb.Tables.Contains(groupNodeName))
                return;
            // A group node already anywhere in the tree is not added again, so repeated Show
            // commands do not duplicate it.
            TreeNode[] groupNode = Find(groupNodeName, true);
            if (groupNode != null && groupNode.Length > 0)
                return;

             Project projectPart = ParentControl.ProjectPart;
             if (projectPart == null)
                 return;
             string nodeText = string.Empty;
             PnPTable table = pnpdb.Tables[groupNodeName];
            if (projectPart != null)
            {
                nodeText = projectPart.GetClassDisplayName(table.Name);
            }
            else
            {
                nodeText = table.GetTableAttributeValue("DisplayName");
            }
            // Placement needs exactly one node named Lines to exist; otherwise nothing is added.
            MoveGroupNodeUnderLines(nodeText, groupNodeName);

        }
        /// <summary>
        /// This method is used to to add nodes for child classes , after 
        /// Show all nodes is chosen
        /// </summary>
        /// <param name="parentNode">The current parent node </param>
        /// <param name="bWithFilter">Is a node filtered by classes or not </param>
        private void ShowAllNodesForReportView(TreeNode parentNode, bool bWithFilter)
        {
            // Children are cleared before anything can fail, so an error leaves the root empty.
            parentNode.Nodes.Clear();
            try
            {
                // Uses AcPpDataGrid.PrepareProjectPartForReport, a different project-part lookup
                // from the one AddProjectReportNodes uses.
                Project projectPart = AcPpDataGrid.PrepareProjectPartForReport(ParentControl.ProjectPart);
                if (projectPart == null)
                    return;
                PnPDatabase pnpdb = projectPart.DataLinksManager.GetPnPDatabase();
                string[] reportNames = projectPart.GetReportNames();
                //Because Node.Remove Hide the node,so  should use a loop no conflict  with Node.Remove  
                for (int i = 0; i < reportNames.Length; i++)
                {
                    string reportName = reportNames[i];
                    string REPORT_FILE_NAME = projectPart.GetReportResolvedPathName(reportName);
                    // Unlike AddProjectReportNodes, each node gets the raw report name as its
                    // text, and every report is listed whether or not its resolved file exists.
                    TreeNode reportNode = parentNode.Nodes.Add(reportName, reportName);
                    reportNode.Name = reportName;
                    reportNode.Tag = new TreeNodeTag("ReportNode", REPORT_FILE_NAME);
                }
                parentNode.Expand();
            }
            catch (Exception)
            {
                //We do not need to handle this exception since if we cannot add a node 
                //the Data Grid Plugin will just not do it. And the excetion is not 
                //important for us.
            }
        }
        /// <summary>
        /// Listeners receive this control as sender, not the inner tree.
        /// </summary>
        private void m_pnidTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (RemovingNode) { return; }
            if (PnIDTreeViewAfterSelect != null)
            {
                PnIDTreeViewAfterSelect(this, e);
            }
        }

        /// <summary>
        /// Handles right clicks only. Over empty space the general menu is shown unchanged. Over a
        /// node, the node is selected first so that every menu command acts on it, then each item
        /// is enabled or hidden from the current mode and state before the node menu is shown.
        /// </summary>
        private void m_pnidTreeView_MouseClick(object sender, MouseEventArgs e)
        {
            // An exception while setting up the items is swallowed, and the node menu is then not
            // shown.
            try
            {
                if (e.Button == MouseButtons.Right)
                {
                    TreeViewHitTestInfo info = ActiveTreeView.HitTest(e.X, e.Y);
                    if (info.Node == null)
                    {
                        m_treeViewContextMenuStrip.Show(ActiveTreeView, new Point(e.X, e.Y));
                    }
                    else
                    {
                        printToolStripMenuItem.Enabled = true;
                        // Setting SelectedNode raises the tree's select events when the node
                        // changes, so PnIDTreeViewBeforeSelect and PnIDTreeViewAfterSelect also
                        // fire on a right click.
                        ActiveTreeView.SelectedNode = info.Node;
                        // In report view the XRef reload entry is hidden. The end-import entry is
                        // shown but enabled only when the grid's saved view status for this node
                        // reports imported cells still in progress.
                        if (ParentControl.ModeId == "ReportView")
                        {
                            toolStripSeparator6.Visible = false;
                            m_reloadDataSourceToolStripMenuItem.Visible = false;

                            toolStripSeparator5.Visible = true;
                            m_endCurrentImportToolStripMenuItem.Visible = true;
                            m_endCurrentImportToolStripMenuItem.Enabled = false;
                            resetAllChildColumnOrderMenuItem.Enabled = false;
                            PnPDataGridMainFrame mainFrame = (m_parentControl as PnPDataGridMainFrame);
                            // PnPViewStatus is keyed by node Name for the current mode; a node
                            // with no entry keeps the item disabled.
                            if (mainFrame.gridView.PnPViewStatus(ParentControl.ModeId).Contains(info.Node.Name))
                            {
                                PnPDataGridViewStatus status = mainFrame.gridView.PnPViewStatus(ParentControl.ModeId)[info.Node.Name] as PnPDataGridViewStatus;
                                if (status != null && status.HasImportedCellsInProgess)
                                {
                                    m_endCurrentImportToolStripMenuItem.Enabled = true;
                                }                            
                            }
                            // Level 0 is the report-data root, which carries no report tag, so
                            // printing is disabled there.
                            if (ActiveTreeView.SelectedNode.Level == 0)
                            {
                                printToolStripMenuItem.Enabled = false;
                            }
                            else
                            {
                                printToolStripMenuItem.Enabled = true;
                            }
                        }
                        else
                        {
                            //if node is xref inserted table , show "ReloadDataSourceItem"
                            bool isXRef = XDbReferenceLoader.HasReloadXRefs(DataManager, ActiveTreeView.SelectedNode.Name);
                            toolStripSeparator6.Visible = isXRef;
                            m_reloadDataSourceToolStripMenuItem.Visible = isXRef;
                            m_reloadDataSourceToolStripMenuItem.Enabled = isXRef;

                            toolStripSeparator5.Visible = false;
                            m_endCurrentImportToolStripMenuItem.Visible = false;
                            // Both helpers read the node that was just selected above.
                            resetAllChildColumnOrderMenuItem.Enabled = IsResetAllChildNodeMenuItemEnable();
                            resetColumnOrderMenuItem.Enabled = IsResetNodeMenuItemEnable();
                        }

                        // Remove Filter follows the grid's filtered state, whichever node was
                        // clicked.
                        if (((PnPDataGridMainFrame)m_parentControl).gridView.Filtered)
                            removeFilterToolStripMenuItem.Enabled = true;
                        else
                            removeFilterToolStripMenuItem.Enabled = false;
                        // Show All and Show Only With Content rebuild a node's subclasses, so they
                        // are disabled on concrete classes, which have none. In report view, a
                        // report name that is not a table name gives false here, so the items stay
                        // enabled.
                        if (IsConcreteClass(info.Node.Name))
                        {
                            showAllNodesToolStripMenuItemNode.Enabled = false;
                            showOnlyNodesWithContentToolStripMenuItemNode.Enabled = false;
                        }
                        else
                        {
                            showAllNodesToolStripMenuItemNode.Enabled = true;
                            showOnlyNodesWithContentToolStripMenuItemNode.Enabled = true;
                        }
                        
                        // Only top-level nodes are checked. With roots A (collapsed, with
                        // children) and B (expanded), the scan stops at A and Expand All is
                        // offered. A collapsed grandchild under an expanded root does not count,
                        // so Collapse All is offered instead.
                        bool allNodesExpanded = true;
                        foreach (TreeNode node in ActiveTreeView.Nodes)
                        {
                            //node.GetNodeCount(false) > 0 means there are child node wihin node
                            //if all node had no child node,then ActiveTreeView.ExpandAll() not need
                            //if some node have child node and not expanded then ActiveTreeView.ExpandAll() ,need
              
                            if (node.GetNodeCount(false) > 0 && node.IsExpanded == false)
                            {
                                allNodesExpanded = false;
                                break;
                            }
                        }
                        // Exactly one of Expand All and Collapse All is visible at a time.
                        expandAllToolStripMenuItemNode.Visible = !allNodesExpanded;
                        collapseAllToolStripMenuItem.Visible = allNodesExpanded;
                        m_selectedTreeNodeContextMenuStrip.Show(ActiveTreeView, new Point(e.X, e.Y));

                    }
                }
            }
            catch (Exception)
            {
               
            }
        }
        /// <summary>
        /// A class counts as concrete when its table has no derived tables. Unknown names, a
        /// missing database or any error give false.
        /// </summary>
        private bool IsConcreteClass(string strClassName)
        {
            try
            {
                if (pnpDatabase == null)
                    return false;
                if (!pnpDatabase.Tables.Contains(strClassName))
                    return false;
                PnPTable table = pnpDatabase.Tables[strClassName];
                if (table == null)
                    return false;
                StringCollection derivedNames = table.DerivedTables;
                if (derivedNames == null || derivedNames.Count <= 0)
                    return true;
                return false;
            }
            catch (Exception)
            {
                return false;
            }

        }
        /// <summary>
        /// Passes the cancelable args on unchanged, so a listener that sets Cancel stops the
        /// selection.
        /// </summary>
        private void m_pnidTreeView_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (PnIDTreeViewBeforeSelect != null)
            {
                PnIDTreeViewBeforeSelect(this, e);
            }
        }
        /// <summary>
        /// Removes the host's filter for the selected node, identified by its Name.
        /// </summary>
        private void removeFilterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (GetSelectedNode() == null || GetSelectedNode().Name == null)
                    return;
                string strMarkData = GetSelectedNode().Name;
                if (m_parentControl != null)
                {
                    m_parentControl.RemoveCurrentFilter(strMarkData);
                }
            }
            catch (System.Exception)
            {
                //We do not need to handle this exception since the purpose of 
                //this exception is to clear the Filter and Sort.
            }
          
        }

        /// <summary>
        /// Delegates to the main frame without passing the selected node.
        /// </summary>
        private void exportToExcelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            (m_parentControl as PnPDataGridMainFrame).ExportClick();
        }
        
        /// <summary>
        /// Printing is left to the host; nothing happens without one.
        /// </summary>
        private void printToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (m_parentControl != null)
            {
                m_parentControl.PrintView();
            }
        }
        /// <summary>
        /// Delegates to the main frame without passing the selected node.
        /// </summary>
        private void importFromExcelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            (m_parentControl as PnPDataGridMainFrame).ImportClick();
        }
        #region  SelectedTreeNode

        private void expandAllToolStripMenuItemNode_Click(object sender, EventArgs e)
        {
            ActiveTreeView.ExpandAll();
        }

        /// <summary>
        /// Rebuilds the selected node's subclasses without a filter, then adds PipeLineGroup under
        /// Lines if it is not already in the tree. The content dictionary is fetched again from the
        /// project on each click.
        /// </summary>
        private void showAllNodesToolStripMenuItemNode_Click(object sender, EventArgs e)
        {
            try
            {
                TreeNode selectedNode = GetSelectedNode();
                if (selectedNode == null)
                {
                    System.Windows.Forms.MessageBox.Show(PnPDataGrid.Properties.Resources.IDS_SELECT_ONE_NODE);
                    return;
                }

                //retrieve the active project
                Project project = ParentControl.ProjectPart;
                if (project == null)
                    return;
                Dictionary<string, bool> clsNames
                    = ((PnPDataGridMainFrame)ParentControl).GetClassesWithContent(project.DataLinksManager);
                ShowAllNodes(selectedNode, false, null, clsNames);
                AddGroupNodeUnderLines("PipeLineGroup", false, DLManager, clsNames);
            }
            catch (Exception)
            {
                //We do not need to handle this exception since this exception is not important.
            }
        }
        
        /// <summary>
        /// Same as Show All but filtered to the content dictionary. The dictionary is used as
        /// returned, without the group keys that Initialize() adds, so PipeLineGroup is added only
        /// if the dictionary itself has that key.
        /// </summary>
        private void showOnlyNodesWithContentToolStripMenuItemNode_Click(object sender, EventArgs e)
        {
            TreeNode selectedNode = GetSelectedNode();
            if (selectedNode == null)
            {
                System.Windows.Forms.MessageBox.Show(PnPDataGrid.Properties.Resources.IDS_SELECT_ONE_NODE);
                return;
            }
            //retrieve the active project
            Project project = ParentControl.ProjectPart;
            if (project == null)
                return;
            Dictionary<string, bool> clsNames
                 = ((PnPDataGridMainFrame)ParentControl).GetClassesWithContent(project.DataLinksManager);
            ShowAllNodes(selectedNode, true, null, clsNames);
            AddGroupNodeUnderLines("PipeLineGroup", true, DLManager, clsNames);
        }
        #endregion SelectedTreeNode
        private void m_pnidTreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {

        }
        /// <summary>
        /// Returns strname when no node with that Name exists under the search root, otherwise the
        /// first strname followed by i that is not found, with i counting from 1: with X and X1
        /// present the result is X2. The search covers all descendants, and for a level-2 node it
        /// starts from the node's parent.
        /// </summary>
        private string GetUniqueChildNodeName(TreeNode node, string strname)
        {

            //The FindNode Function with searchAllChildren = true will search Sub Node of Sub Node
            //when the new generated name is override the parent's node key,then the FindNode function will return abnormally
            //So need to add one logic : When rename node ,if the node level= 2 means is the sub node of certain system

            TreeNode parent = node;
            if (parent.Level == 2)
            {
                parent = node.Parent;
            }
            string newName = strname;
            int i = 1;
            while (parent.Nodes.Find(newName, true).Length > 0)
            {
                newName = strname + i.ToString();
                i++;
            }
            return newName;
        }

        /// <summary>
        /// Label editing is switched off again whenever an edit ends, so it has to be enabled
        /// before each edit. An edit is rejected when its label is empty or already a key among the
        /// node's siblings. An accepted edit copies the text into Name so keys follow labels; a
        /// null Label keeps the old text but still copies it into Name.
        /// </summary>
        private void m_pnidTreeView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            ActiveTreeView.LabelEdit = false;
            TreeNode node = e.Node;
            if (node == null)
                return;
            string oldLabel = node.Text;
            try
            {
                if (!e.CancelEdit)
                {
                    // ContainsKey compares against the siblings' Names, not their display texts.
                    if (node.Parent.Nodes.ContainsKey(e.Label) || e.Label == "")
                    {
                        e.CancelEdit = true;
                    }
                }
                if (e.CancelEdit)
                    return;
                else
                {
                    if (!string.IsNullOrEmpty(e.Label))
                    {
                        node.Text = e.Label;                       
                    }
                    node.Name = node.Text;
                }
            }
            catch (Exception exc)
            {
                //We do not need to handle this exception since the node and field naming mechanism
                //will not allow invalid names to be accepted.
            }
        }
        /// <summary>
        /// Null when there is no host or the host has no project; the host is read again on every
        /// access.
        /// </summary>
        private DataLinksManager DLManager
        {
            get
            {
                if (ParentControl != null && ParentControl.ProjectPart != null)
                    return ParentControl.ProjectPart.DataLinksManager;
                return null;
            }
        }
        /// <summary>
        /// Fetches the database through DLManager on each access; null when DLManager is null.
        /// </summary>
        private PnPDatabase pnpDatabase
        {
            get
            {
                if (DLManager != null)
                    return DLManager.GetPnPDatabase();
                return null;
            }
        }

        /// <summary>
        /// Case: No matter when change sub-system, end the current import and give up those changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void endCurrentImportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PnPDataGridMainFrame gridFrame = this.m_parentControl as PnPDataGridMainFrame;
            // The selected node is only checked for presence; RejectAllCellChange is called on the
            // grid as a whole.
            if (ActiveTreeView.SelectedNode == null)
            {
                return;
            }

            gridFrame.gridView.RejectAllCellChange();
        }
        #region Xref Reload

        /// <summary>
        /// The drop-down is rebuilt each time it opens, for the currently selected table.
        /// </summary>
        private void m_reloadDataSourceToolStripMenuItem_DropDownOpening(object sender, EventArgs eventArgs)
        {
            TreeNode node = ActiveTreeView.SelectedNode;
            if (null == node)
                return;
            InitReloadDataSourceToolStripMenu(node.Name);
        }
        /// <summary>
        /// Lists a Reload All entry followed by one entry for each reference key. When the loader
        /// returns no references, the method returns before clearing, so the items from the
        /// previous opening stay.
        /// </summary>
        private void InitReloadDataSourceToolStripMenu(string tableName)
        {
            List<String> refsName = XDbReferenceLoader.GetReloadRefNames(DataManager, tableName);
            if (null == refsName || refsName.Count == 0)
                return;
            ToolStripItem reloadAllRefsMenuItem = new ToolStripMenuItem(PnPDataGrid.Properties.Resources.IDS_RELOAD_ALL_REFERENCE);
            reloadAllRefsMenuItem.Click += new EventHandler(LoadAllXRefMenuItem_Click);

            m_reloadDataSourceToolStripMenuItem.DropDownItems.Clear();
            m_reloadDataSourceToolStripMenuItem.DropDownItems.Add(reloadAllRefsMenuItem);

            ToolStripItem item = null;
            foreach (String name in refsName)
            {
                item = m_reloadDataSourceToolStripMenuItem.DropDownItems.Add(name);
                if (null == item)
                    continue;
                // The item Name holds the reference key that xRefNameMenuItem_Click passes back to
                // the loader; Add(name) has already set the text.
                item.Name = name;
                item.Enabled = true;
                item.Click += new EventHandler(xRefNameMenuItem_Click);
            }
        }
        /// <summary>
        /// Reloads one reference for the table named by the currently selected node; errors,
        /// including having no selection, are swallowed.
        /// </summary>
        private void xRefNameMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripItem file_name_menu_item = sender as ToolStripItem;
            if (null == file_name_menu_item)
                return;
            try
            {
                string xdbReferenceKey = file_name_menu_item.Name;
                string tableName = ActiveTreeView.SelectedNode.Name;
                XDbReferenceLoader.ReloadXDbReference(DataManager, tableName, xdbReferenceKey);
            }
            catch (System.Exception exception)
            {
            }
        }
        /// <summary>
        /// Reloads every reference for the selected node's table; errors are swallowed.
        /// </summary>
        private void LoadAllXRefMenuItem_Click(object sender, EventArgs eventArgs)
        {
            try
            {
                string tableName = ActiveTreeView.SelectedNode.Name;
                XDbReferenceLoader.ReloadAllXDbReferences(DataManager, tableName);
            }
            catch (System.Exception exception)
            {
            }
        }
        #endregion

        private void collapseAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
                ActiveTreeView.CollapseAll();
          
        }
        /// <summary>
        /// Acts only when the host is the main frame.
        /// </summary>
        private void resetColumnOrderMenuItem_Click(object sender, EventArgs e)
        {
            PnPDataGridMainFrame frame = m_parentControl as PnPDataGridMainFrame;
            if (frame != null)
            {
                frame.resetColumnOrderClick();
            }
        }

        /// <summary>
        /// Acts only when the host is the main frame.
        /// </summary>
        private void resetAllChildColumnOrderMenuItem_Click(object sender, EventArgs e)
        {
            PnPDataGridMainFrame frame = m_parentControl as PnPDataGridMainFrame;
            if (frame != null)
            {
                frame.resetAllChildColumnOrderClick();
            }
        }

        #region IsRestoreMenuItemEnable
        /// <summary>
        /// Enabled unless the selected table already uses its default column order. Stays true when
        /// the host is not the main frame or when reading the selection or the order fails.
        /// </summary>
        public bool IsResetNodeMenuItemEnable()
        {
            bool isEnbale = true;
            try
            {
                PnPDataGridMainFrame frame = m_parentControl as PnPDataGridMainFrame;
                if (frame != null)
                {
                    String tableName = ActiveTreeView.SelectedNode.Name;
                    isEnbale = !(frame.IsCurrentDefaultColumnOrder(tableName));
                }
            }
            catch (System.Exception exception)
            {
            }
            return isEnbale;
        }
        /// <summary>
        /// Disabled only when the selected table has no derived tables. A missing selection, an
        /// unknown table or a missing database throws, and the item stays enabled.
        /// </summary>
        public bool IsResetAllChildNodeMenuItemEnable()
        {
            bool isEnbale = true;
            try
            {
                String tableName = ActiveTreeView.SelectedNode.Name;

                if (pnpDatabase.Tables[tableName].DerivedTables.Count < 1)
                {
                    return false;
                }
            }
            catch (System.Exception exception)
            {
            }
            return isEnbale;
        }
        #endregion

        /// <summary>
        /// Show/Hide view type combo box
        /// </summary>
        /// <param name="bVisible"></param>
        public void ShowVieTypeControl(bool bVisible)
        {
            m_comboBoxViewTpye.ShowVieTypeControl(bVisible);
        }


        #region  Theme
        /// <summary>
        /// Null until the first UpdateCurrentTheme call; treeView_DrawNode uses null to choose the
        /// system highlight colors.
        /// </summary>
        internal ThemedStyle ThemedStyle { get; set; }
        /// <summary>
        /// Copies the palette colors to this control and, when it is set, to the active tree, then
        /// creates ThemedStyle. Owner drawing is switched on only by the first call, while
        /// ThemedStyle is still null; later calls only refresh colors. Trees other than the active
        /// one keep their old colors.
        /// </summary>
        internal void UpdateCurrentTheme()
        {
            /* Obtain the ThemeSettings. */
            PaletteTheme theme = ThemeManager.PaletteSettings.CurrentTheme;

            /* Update this control's settings to reflect the current Palette theme. */
            this.BackColor = Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(theme.PaletteTabBackgroundColor);
            this.ForeColor = Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(theme.PaletteTextActiveColor);
            //Show the treeView background color and font color same to the UserControl
            if (m_activeTreeView != null)
            {
                this.m_activeTreeView.BackColor = this.BackColor;
                this.m_activeTreeView.ForeColor = this.ForeColor;
                this.m_activeTreeView.LineColor = Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(theme.TreeControlLineColor);
                this.m_activeTreeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
                if (this.ThemedStyle == null)
                {
                    // for Classic theme, use owner drawing for the selection background
                    // for other themes, use the reg key for HighlightText and the color of the Palette theme for BackColor
                    this.m_activeTreeView.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawAll;
                }
            }
            // Created after the check above, so only the first call turns on owner drawing; from
            // then on DrawNode uses its selection colors.
            this.ThemedStyle = new ThemedStyle();

            /* Update controls with the new theme setting. */
            m_comboBoxViewTpye.UpdateCurrentTheme();
        }
        /// <summary>
        /// Hooks DrawNode on the active tree on the first idle pass after one exists; m_bAdded
        /// stops later passes from adding it again. A tree made active afterwards does not get the
        /// hook from here.
        /// </summary>
        private void AcadApp_Idle(object sender, EventArgs e)
        {
            if (m_bAdded == false)
            {
                if (m_activeTreeView != null)
                {
                    m_activeTreeView.DrawNode += new DrawTreeNodeEventHandler(treeView_DrawNode);
                    m_bAdded = true;
                }
            }

        }
        /// <summary>
        /// Set once AcadApp_Idle has attached the DrawNode handler.
        /// </summary>
        private bool m_bAdded = false;
        /// <summary>
        /// Only sets node colors; DrawDefault then lets the tree paint the node with them.
        /// Unselected nodes take this control's colors, which UpdateCurrentTheme sets from the
        /// palette.
        /// </summary>
        private void treeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            // See if the node is selected.
            if ((e.State & TreeNodeStates.Selected) == TreeNodeStates.Selected)
            {
                // Null only until UpdateCurrentTheme first runs. In the themed branch, Focused is
                // read from the node's tree view. When it is false, a selected node
                // keeps the colors it was last given.
                if (this.ThemedStyle == null)
                {
                    // for Classic theme, use the Windows HighlightText and Highlight colors
                    e.Node.BackColor = System.Drawing.SystemColors.Highlight;
                    e.Node.ForeColor = System.Drawing.SystemColors.HighlightText;
                }
                else if (e.Node.TreeView != null && e.Node.TreeView.Focused)
                {
                    // for other themes, show selection only the tree view control has focus
                    e.Node.BackColor = this.ThemedStyle.SelectionBackColor;
                    e.Node.ForeColor = this.ThemedStyle.SelectionForeColor;
                }
            }
            else
            {
                // If the node is not selected, fill with the tree view background color
                e.Node.BackColor = this.BackColor;
                e.Node.ForeColor = this.ForeColor;
            }

            // Draw the node text.
            e.DrawDefault = true;
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Owns both context menus, so Dispose releases them through it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel m_treeViewPanel;
        /// <summary>
        /// Designer tree that Initialize(host) makes active; its events are the ones wired to this
        /// control's handlers.
        /// </summary>
        private System.Windows.Forms.TreeView m_pnidTreeView;
        /// <summary>
        /// Menu shown on a right click over empty tree space.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip m_treeViewContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem expandAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showAllNodesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showOnlyNodesWithContentToolStripMenuItem;
        /// <summary>
        /// Menu shown on a right click over a node; m_pnidTreeView_MouseClick sets its items before
        /// showing it.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip m_selectedTreeNodeContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem expandAllToolStripMenuItemNode;
        private System.Windows.Forms.ToolStripMenuItem showAllNodesToolStripMenuItemNode;
        private System.Windows.Forms.ToolStripMenuItem showOnlyNodesWithContentToolStripMenuItemNode;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem exportToExcelToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem printToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeFilterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem importFromExcelToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_endCurrentImportToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem collapseAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem resetColumnOrderMenuItem;
        private System.Windows.Forms.ToolStripMenuItem resetAllChildColumnOrderMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripMenuItem m_reloadDataSourceToolStripMenuItem;
        /// <summary>
        /// View type selector inside the panel; both Initialize methods hide it, and
        /// ShowVieTypeControl toggles it.
        /// </summary>
        private PnPViewTypeComboBox m_comboBoxViewTpye;

        /// <summary>
        /// Disposes the components owned by the container, which include the two context menus,
        /// before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the panel with the view type combo box and the designer tree, wires the tree's
        /// events and the node menu's Click handlers, and applies text, size and layout from the
        /// resources. ItemHeight is fixed at 18 here, and the constructor scales it afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PnPTreeViewControl));
            this.m_treeViewPanel = new System.Windows.Forms.Panel();
            this.m_comboBoxViewTpye = new PnPViewTypeComboBox();
            this.m_pnidTreeView = new System.Windows.Forms.TreeView();
            this.m_treeViewContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.expandAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showAllNodesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showOnlyNodesWithContentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_selectedTreeNodeContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.collapseAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.expandAllToolStripMenuItemNode = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.exportToExcelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importFromExcelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.removeFilterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.resetColumnOrderMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resetAllChildColumnOrderMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.showAllNodesToolStripMenuItemNode = new System.Windows.Forms.ToolStripMenuItem();
            this.showOnlyNodesWithContentToolStripMenuItemNode = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.m_reloadDataSourceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.m_endCurrentImportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_treeViewPanel.SuspendLayout();
            this.m_treeViewContextMenuStrip.SuspendLayout();
            this.m_selectedTreeNodeContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_treeViewPanel
            // 
            this.m_treeViewPanel.Controls.Add(this.m_comboBoxViewTpye);
            this.m_treeViewPanel.Controls.Add(this.m_pnidTreeView);
            resources.ApplyResources(this.m_treeViewPanel, "m_treeViewPanel");
            this.m_treeViewPanel.Name = "m_treeViewPanel";
            // 
            // m_comboBoxViewTpye
            // 
            resources.ApplyResources(this.m_comboBoxViewTpye, "m_comboBoxViewTpye");
            this.m_comboBoxViewTpye.Name = "m_comboBoxViewTpye";
            // 
            // m_pnidTreeView
            // 
            resources.ApplyResources(this.m_pnidTreeView, "m_pnidTreeView");
            this.m_pnidTreeView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_pnidTreeView.ForeColor = System.Drawing.SystemColors.WindowText;
            this.m_pnidTreeView.HideSelection = false;
            this.m_pnidTreeView.ItemHeight = 18;
            this.m_pnidTreeView.Name = "m_pnidTreeView";
            this.m_pnidTreeView.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.m_pnidTreeView_AfterLabelEdit);
            this.m_pnidTreeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.m_pnidTreeView_BeforeExpand);
            this.m_pnidTreeView.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.m_pnidTreeView_BeforeSelect);
            this.m_pnidTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_pnidTreeView_AfterSelect);
            this.m_pnidTreeView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.m_pnidTreeView_MouseClick);
            this.m_pnidTreeView.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.treeView_DrawNode);
            // 
            // m_treeViewContextMenuStrip
            // 
            this.m_treeViewContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.expandAllToolStripMenuItem,
            this.showAllNodesToolStripMenuItem,
            this.showOnlyNodesWithContentToolStripMenuItem});
            this.m_treeViewContextMenuStrip.Name = "contextMenuStrip1";
            resources.ApplyResources(this.m_treeViewContextMenuStrip, "m_treeViewContextMenuStrip");
            // 
            // expandAllToolStripMenuItem
            // 
            this.expandAllToolStripMenuItem.Name = "expandAllToolStripMenuItem";
            resources.ApplyResources(this.expandAllToolStripMenuItem, "expandAllToolStripMenuItem");
            // 
            // showAllNodesToolStripMenuItem
            // 
            this.showAllNodesToolStripMenuItem.Name = "showAllNodesToolStripMenuItem";
            resources.ApplyResources(this.showAllNodesToolStripMenuItem, "showAllNodesToolStripMenuItem");
            // 
            // showOnlyNodesWithContentToolStripMenuItem
            // 
            this.showOnlyNodesWithContentToolStripMenuItem.Name = "showOnlyNodesWithContentToolStripMenuItem";
            resources.ApplyResources(this.showOnlyNodesWithContentToolStripMenuItem, "showOnlyNodesWithContentToolStripMenuItem");
            // 
            // m_selectedTreeNodeContextMenuStrip
            // 
            this.m_selectedTreeNodeContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.collapseAllToolStripMenuItem,
            this.expandAllToolStripMenuItemNode,
            this.toolStripSeparator1,
            this.exportToExcelToolStripMenuItem,
            this.importFromExcelToolStripMenuItem,
            this.printToolStripMenuItem,
            this.toolStripSeparator2,
            this.removeFilterToolStripMenuItem,
            this.toolStripSeparator3,
            this.resetColumnOrderMenuItem,
            this.resetAllChildColumnOrderMenuItem,
            this.toolStripSeparator4,
            this.showAllNodesToolStripMenuItemNode,
            this.showOnlyNodesWithContentToolStripMenuItemNode,
            this.toolStripSeparator6,
            this.m_reloadDataSourceToolStripMenuItem,
            this.toolStripSeparator5,
            this.m_endCurrentImportToolStripMenuItem});
            this.m_selectedTreeNodeContextMenuStrip.Name = "contextMenuStrip1";
            resources.ApplyResources(this.m_selectedTreeNodeContextMenuStrip, "m_selectedTreeNodeContextMenuStrip");
            // 
            // collapseAllToolStripMenuItem
            // 
            this.collapseAllToolStripMenuItem.Name = "collapseAllToolStripMenuItem";
            resources.ApplyResources(this.collapseAllToolStripMenuItem, "collapseAllToolStripMenuItem");
            this.collapseAllToolStripMenuItem.Click += new System.EventHandler(this.collapseAllToolStripMenuItem_Click);
            // 
            // expandAllToolStripMenuItemNode
            // 
            this.expandAllToolStripMenuItemNode.Name = "expandAllToolStripMenuItemNode";
            resources.ApplyResources(this.expandAllToolStripMenuItemNode, "expandAllToolStripMenuItemNode");
            this.expandAllToolStripMenuItemNode.Click += new System.EventHandler(this.expandAllToolStripMenuItemNode_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // exportToExcelToolStripMenuItem
            // 
            this.exportToExcelToolStripMenuItem.Name = "exportToExcelToolStripMenuItem";
            resources.ApplyResources(this.exportToExcelToolStripMenuItem, "exportToExcelToolStripMenuItem");
            this.exportToExcelToolStripMenuItem.Click += new System.EventHandler(this.exportToExcelToolStripMenuItem_Click);
            // 
            // importFromExcelToolStripMenuItem
            // 
            this.importFromExcelToolStripMenuItem.Name = "importFromExcelToolStripMenuItem";
            resources.ApplyResources(this.importFromExcelToolStripMenuItem, "importFromExcelToolStripMenuItem");
            this.importFromExcelToolStripMenuItem.Click += new System.EventHandler(this.importFromExcelToolStripMenuItem_Click);
            // 
            // printToolStripMenuItem
            // 
            this.printToolStripMenuItem.Name = "printToolStripMenuItem";
            resources.ApplyResources(this.printToolStripMenuItem, "printToolStripMenuItem");
            this.printToolStripMenuItem.Click += new System.EventHandler(this.printToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // removeFilterToolStripMenuItem
            // 
            this.removeFilterToolStripMenuItem.Name = "removeFilterToolStripMenuItem";
            resources.ApplyResources(this.removeFilterToolStripMenuItem, "removeFilterToolStripMenuItem");
            this.removeFilterToolStripMenuItem.Click += new System.EventHandler(this.removeFilterToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // resetColumnOrderMenuItem
            // 
            this.resetColumnOrderMenuItem.Name = "resetColumnOrderMenuItem";
            resources.ApplyResources(this.resetColumnOrderMenuItem, "resetColumnOrderMenuItem");
            this.resetColumnOrderMenuItem.Click += new System.EventHandler(this.resetColumnOrderMenuItem_Click);
            // 
            // resetAllChildColumnOrderMenuItem
            // 
            this.resetAllChildColumnOrderMenuItem.Name = "resetAllChildColumnOrderMenuItem";
            resources.ApplyResources(this.resetAllChildColumnOrderMenuItem, "resetAllChildColumnOrderMenuItem");
            this.resetAllChildColumnOrderMenuItem.Click += new System.EventHandler(this.resetAllChildColumnOrderMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // showAllNodesToolStripMenuItemNode
            // 
            this.showAllNodesToolStripMenuItemNode.Name = "showAllNodesToolStripMenuItemNode";
            resources.ApplyResources(this.showAllNodesToolStripMenuItemNode, "showAllNodesToolStripMenuItemNode");
            this.showAllNodesToolStripMenuItemNode.Click += new System.EventHandler(this.showAllNodesToolStripMenuItemNode_Click);
            // 
            // showOnlyNodesWithContentToolStripMenuItemNode
            // 
            this.showOnlyNodesWithContentToolStripMenuItemNode.Name = "showOnlyNodesWithContentToolStripMenuItemNode";
            resources.ApplyResources(this.showOnlyNodesWithContentToolStripMenuItemNode, "showOnlyNodesWithContentToolStripMenuItemNode");
            this.showOnlyNodesWithContentToolStripMenuItemNode.Click += new System.EventHandler(this.showOnlyNodesWithContentToolStripMenuItemNode_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            // 
            // m_reloadDataSourceToolStripMenuItem
            // 
            this.m_reloadDataSourceToolStripMenuItem.Name = "m_reloadDataSourceToolStripMenuItem";
            resources.ApplyResources(this.m_reloadDataSourceToolStripMenuItem, "m_reloadDataSourceToolStripMenuItem");
            this.m_reloadDataSourceToolStripMenuItem.DropDownOpening += new System.EventHandler(this.m_reloadDataSourceToolStripMenuItem_DropDownOpening);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // m_endCurrentImportToolStripMenuItem
            // 
            this.m_endCurrentImportToolStripMenuItem.Name = "m_endCurrentImportToolStripMenuItem";
            resources.ApplyResources(this.m_endCurrentImportToolStripMenuItem, "m_endCurrentImportToolStripMenuItem");
            this.m_endCurrentImportToolStripMenuItem.Click += new System.EventHandler(this.endCurrentImportToolStripMenuItem_Click);
            // 
            // PnPTreeViewControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.m_treeViewPanel);
            this.Name = "PnPTreeViewControl";
            this.m_treeViewPanel.ResumeLayout(false);
            this.m_treeViewContextMenuStrip.ResumeLayout(false);
            this.m_selectedTreeNodeContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}

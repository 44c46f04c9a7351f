/*
 * Lets the user pick an equipment type from a tree built from the Piping project's Equipment table
 * and its derived tables. InitializeTree must be called before the dialog is shown; it adds the
 * root, recurses through the derived tables and disables Select. Each node's Name holds the table
 * name while its text is the display name, and SelectedType returns that Name.
 */
using System;
using System.Windows.Forms;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnP3dCommonUIMgd;
using Autodesk.ProcessPower.PlantInstance;

namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    public partial class SelectEquipmentTypeDlg : Form
    {
        private Button m_Select;
        private Button m_Cancel;
        protected TreeView m_TypeTree;

        public SelectEquipmentTypeDlg()
        {
            InitializeComponent();
        }

        public void InitializeTree()
        {
            PnPTable eqTable = PlantInstance.PlantApplication.ProjectPart("Piping").DataLinksManager.GetPnPDatabase().Tables["Equipment"];
            
            TreeNode eqTree = m_TypeTree.Nodes.Add(DisplayNames.FindTableName(eqTable.Name));
            eqTree.Name = eqTable.Name;

            this.AddDerivedTables(eqTree, eqTable);

            eqTree.ExpandAll();

            m_Select.Enabled = false;
        }

        public void ReInitialize()
        {
            m_TypeTree.ExpandAll();
        }

        /// <summary>
        /// Depth-first recursion: each derived table becomes a child node with its own derived
        /// tables beneath it, so the tree mirrors the table hierarchy.
        /// </summary>
        private void AddDerivedTables(TreeNode node, PnPTable tab)
        {
            PnPDatabase pnpDb       = tab.Database;
            var derivedTab = tab.DerivedTables;

            foreach (String otherTable in derivedTab)
            {
                PnPTable added          = pnpDb.Tables[otherTable];
                TreeNode newNode        = node.Nodes.Add(DisplayNames.FindTableName(added.Name));
                newNode.Name            = added.Name;
                this.AddDerivedTables(newNode, added);
            }
        }

        public string SelectedType
        {
            get
            {
                // Returns the table name of the selected node, not its display text.
                return m_TypeTree.SelectedNode.Name;
            }
        }

        private void SelectEquipmentTypeDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            HelpHookup.InvokeHelp("ConvertToEquipmentDialog");
        }
        private void m_TypeTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The root node for the base Equipment table cannot be chosen; only derived types
            // enable Select.
            m_Select.Enabled = (m_TypeTree.SelectedNode != null && m_TypeTree.SelectedNode != m_TypeTree.Nodes[0]);
        }
    }

}

/*
 * Lets the user pick a class from the PnId class tree, with a given class preselected, and exposes
 * the choice through ClassDefintion after OK. UtilFuncs.PopulateTreeViewForClass fills the tree
 * and sets each node's Name to its class name, so lookups and the result use the class name, not
 * the display text.
 */
using System;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    public partial class SelectClassDefDlg : Form
    {
        private string m_strSelectedClass = "";
        public SelectClassDefDlg(string defaultClassDefintion)
        {
            InitializeComponent();

            TreeNode node = null;
            UtilFuncs.PopulateTreeViewForClass(ref classTreeView, ref node);

            this.expendTree2DefaultClass(defaultClassDefintion);
        }

        private void expendTree2DefaultClass(string defaultClassDefintion)
        {
            // With no default class, only the first root node is expanded.
            if(string.IsNullOrEmpty(defaultClassDefintion))
            { 
                this.classTreeView.Nodes[0].Expand();
                return;
            }

            try
            {
                var nodeName = defaultClassDefintion;
                TreeNode[] nodes = this.classTreeView.Nodes.Find(nodeName, true);
                // Nothing is selected unless exactly one node in the whole tree has that name.
                if (nodes.Length != 1)
                    return;

                for (TreeNode node = nodes[0].Parent; node != null; node = node.Parent)
                    node.Expand();
                this.classTreeView.SelectedNode = nodes[0];
            }
            catch (System.Exception)
            {
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            TreeNode node = classTreeView.SelectedNode;
            m_strSelectedClass = "";

            if (node != null)
            {
                // A node counts as a class only at Level 2 or deeper, or when it has no children.
                // A node at Level 0 or 1 that has children gives an empty name, and the dialog
                // still closes with OK.
                if (node.Level > 1 || node.GetNodeCount(true) == 0)
                    m_strSelectedClass = classTreeView.SelectedNode.Name;
            }

            DialogResult = DialogResult.OK;
        }

        public string ClassDefintion
        {
            get
            {
                return m_strSelectedClass;
            }
        }
    }
}

using System;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManager.Acquisition;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// Picks a property of a class (object definition) of the P&amp;ID or piping part for a view level: a tree of the
    /// part's classes, each with its properties (node names are the internal names, texts the display names).
    /// </summary>
    public class SelectObjectDefinitionPropertyDlg : Form
    {
        private readonly TreeView m_treeView;
        private readonly bool m_b2d;

        public SelectObjectDefinitionPropertyDlg(bool b2d)
        {
            m_b2d = b2d;
            FormBorderStyle = FormBorderStyle.Sizable;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(320, 380);
            m_treeView = new TreeView { Dock = DockStyle.Top, Height = 335, HideSelection = false };
            Button ok = new Button { Text = "OK", Location = new System.Drawing.Point(150, 345), Width = 75 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(235, 345), Width = 75 };
            ok.Click += (sender, e) =>
            {
                TreeNode node = m_treeView.SelectedNode;
                if (node == null || node.Parent == null)
                    return;
                ObjectDefinitionProperty = new PnPObjectProperty(node.Parent.Name, node.Name);
                ClassDisplayName = node.Parent.Text;
                PropertyDisplayName = node.Text;
                DialogResult = DialogResult.OK;
            };
            Controls.AddRange(new Control[] { m_treeView, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            Load += (sender, e) => FillTree();
        }

        /// <summary>The chosen class and property, set on OK.</summary>
        public PnPObjectProperty ObjectDefinitionProperty { get; private set; }
        public string ClassDisplayName { get; private set; }
        public string PropertyDisplayName { get; private set; }

        private void FillTree()
        {
            m_treeView.Nodes.Clear();
            Project part = PlantApplication.ProjectPart(m_b2d ? "PnId" : "Piping");
            PnPDatabase db = part?.DataLinksManager?.GetPnPDatabase();
            if (db == null)
                return;
            foreach (PnPTable table in db.Tables)
            {
                string sClass = part.GetClassDisplayName(table.Name);
                TreeNode classNode = m_treeView.Nodes.Add(table.Name, string.IsNullOrEmpty(sClass) ? table.Name : sClass);
                foreach (PnPColumn column in table.AllColumns)
                {
                    string sProperty = part.GetColumnDisplayName(table, column.Name);
                    classNode.Nodes.Add(column.Name, string.IsNullOrEmpty(sProperty) ? column.Name : sProperty);
                }
            }
        }
    }

    /// <summary>The customized project data view page: it holds the view's level controls.</summary>
    public class CustomizedViewUserControl : UserControl
    {
        /// <summary>
        /// A new level whose property pick was cancelled: the level control owning the delete button (sender) is taken
        /// off the page.
        /// </summary>
        public void DelLevelForClickCancel(object sender, EventArgs e)
        {
            Control control = sender as Control;
            while (control != null && !(control is ViewLevelUserCtrl))
                control = control.Parent;
            if (control == null || control.Parent == null)
                return;
            control.Parent.Controls.Remove(control);
            control.Dispose();
        }
    }
}

using System;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Lists the data rows a check-in or check-out merges, grouped by kind of conflict and table (the data links rows
    /// are left out); OK goes on with the merge, Cancel stops it.
    /// </summary>
    public class frmMergeChanges : Form
    {
        private readonly TreeView treeViewChanges = new TreeView { Dock = DockStyle.Fill };
        private int m_nCount;

        public frmMergeChanges(SyncType type, SyncConflictsResolution conflicts)
        {
            Text = type == SyncType.Checkin ? "Changes to be merged into the local project workspace." : "Changes to be merged into the master project.";
            Width = 480;
            Height = 400;
            StartPosition = FormStartPosition.CenterParent;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            // With RightToLeft flow the first button added, Cancel, sits rightmost and OK sits to
            // its left.
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            // The tree is added before the bottom-docked buttons because WinForms docks the
            // last-added control first. The buttons then take the bottom and the tree fills the
            // rest.
            Controls.Add(treeViewChanges);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            foreach (PnPSyncConflict item in conflicts.Conflicts)
            {
                // The client's id is used, or the server's when the client's is null.
                PnPSyncId id = item.ClientSyncId ?? item.ServerSyncId;
                // Conflicts with no id and rows of the PnPDataLinks table are neither listed nor
                // counted.
                if (id == null || string.Compare(id.TableName, "PnPDataLinks", StringComparison.OrdinalIgnoreCase) == 0)
                    continue;
                // Levels are conflict type, then table, then one node per row guid; NodeOf reuses
                // a node already there.
                TreeNode kind = NodeOf(treeViewChanges.Nodes, item.ConflictType.ToString());
                TreeNode table = NodeOf(kind.Nodes, id.TableName);
                table.Nodes.Add(new TreeNode(string.Format("{0}", id.RawGuid)) { Tag = item });
                // Only listed rows are counted, so DisplayedConflicts can be less than the number
                // of conflicts, or zero.
                m_nCount++;
            }
            // Sort orders every level by node text.
            treeViewChanges.Sort();
        }

        private static TreeNode NodeOf(TreeNodeCollection nodes, string text)
        {
            // The text must match exactly, case included.
            foreach (TreeNode node in nodes)
                if (node.Text == text)
                    return node;
            return nodes.Add(text);
        }

        /// <summary>Number of rows listed.</summary>
        public int DisplayedConflicts
        {
            get { return m_nCount; }
        }
    }
}

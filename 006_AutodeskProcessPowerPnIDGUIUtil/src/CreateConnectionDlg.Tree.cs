using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    /// <summary>What a node of the project tree stands for: the drawings under it (by drawing row id) and a drawing's file.</summary>
    internal class OPCTreeNodeTag
    {
        public List<int> DwgIds { get; } = new List<int>();
        public string FilePath { get; set; }
    }

    /// <summary>Orders the project tree: folders before drawings, each by name.</summary>
    internal class TreeViewSorter : IComparer
    {
        public int Compare(object x, object y)
        {
            TreeNode a = (TreeNode)x, b = (TreeNode)y;
            bool aFolder = a.Name == CreateConnectionDlg.kNodeName_Folder, bFolder = b.Name == CreateConnectionDlg.kNodeName_Folder;
            if (aFolder != bFolder)
                return aFolder ? -1 : 1;
            return string.Compare(a.Text, b.Text, StringComparison.CurrentCultureIgnoreCase);
        }
    }

    public partial class CreateConnectionDlg
    {
        /// <summary>
        /// Adds the item's node under the parent: a folder with the items in it, a drawing as a file node. Without "show
        /// all drawings" a drawing with no connector the source can connect to is left out, and so is a folder left empty.
        /// </summary>
        private void LoadRecursive(PnPProjectItem item, TreeNode parent, OPCListDataRow dataRow, Dictionary<int, bool> excludeUnconnectable)
        {
            if (item is PnPProjectFolder folder)
            {
                var node = new TreeNode(folder.Name) { Name = kNodeName_Folder, Tag = CreateNodeTag(folder) };
                node.ImageIndex = node.SelectedImageIndex = 2;
                foreach (PnPProjectItem child in folder.Children)
                    LoadRecursive(child, node, dataRow, excludeUnconnectable);
                if (node.Nodes.Count > 0 || cbShowAllDrawings.Checked)
                    parent.Nodes.Add(node);
            }
            else if (item.ItemType == PnPProjectItemType.Drawing)
            {
                if (!cbShowAllDrawings.Checked && !excludeUnconnectable.ContainsKey(item.Id))
                    return;
                var node = new TreeNode(item.Name) { Name = kNodeName_File, Tag = CreateNodeTag(item) };
                node.ImageIndex = node.SelectedImageIndex = 0;
                parent.Nodes.Add(node);
            }
        }

        /// <summary>The row ids of the drawings the item is or holds.</summary>
        private static void GetDwgIdsRecursive(PnPProjectItem item, List<int> dwgIds)
        {
            if (item is PnPProjectFolder folder)
            {
                foreach (PnPProjectItem child in folder.Children)
                    GetDwgIdsRecursive(child, dwgIds);
            }
            else if (item.ItemType == PnPProjectItemType.Drawing)
            {
                dwgIds.Add(item.Id);
            }
        }
    }
}

using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.ProcessPower.HiPPI;

namespace MultiSelectTreeView
{
    /// <summary>
    /// A tree view whose nodes are selected several at a time: a click selects one node, Ctrl+click adds or removes
    /// a node, Shift+click adds the nodes between the last one clicked and this one (among its siblings).
    /// SelectedNodes holds them in the order they were selected; selected nodes are drawn highlighted.
    /// </summary>
    public class MultiSelectTreeview : TreeView
    {
        private readonly ArrayList m_selectedNodes = new ArrayList();
        private TreeNode m_lastNode;

        /// <summary>Raised after the selected nodes changed.</summary>
        public event EventHandler<TVCItemSelectedArgs> TreeNodeItemSelected;

        public ArrayList SelectedNodes
        {
            get { return m_selectedNodes; }
        }

        /// <summary>Whether dragging the selected nodes starts a drag and drop of them.</summary>
        public bool AllowDrag { get; set; }

        /// <summary>Whether a right click leaves the selection as it is (the caller's context menu decides what it applies to).</summary>
        public bool OverrideContextMenu { get; set; }

        /// <summary>Selects node: alone, or added to the selected nodes when bAddToSelection.</summary>
        public void SelectNode(TreeNode node, bool bAddToSelection)
        {
            if (!bAddToSelection)
                ClearHighlight();
            if (node != null && !m_selectedNodes.Contains(node))
            {
                m_selectedNodes.Add(node);
                Highlight(node, true);
            }
            m_lastNode = node;
            if (node != null)
                SelectedNode = node;
            TreeNodeItemSelected?.Invoke(this, new TVCItemSelectedArgs(m_selectedNodes));
        }

        public void ClearSelectedNodes()
        {
            ClearHighlight();
            TreeNodeItemSelected?.Invoke(this, new TVCItemSelectedArgs(m_selectedNodes));
        }

        /// <summary>Scales the row height and indent to the monitor's resolution.</summary>
        public void HippiScaleControls()
        {
            double scale = HiPPiUtils.GetMonitorDpiYScale();
            if (scale > 1)
            {
                ItemHeight = (int)(ItemHeight * scale);
                Indent = (int)(Indent * scale);
            }
        }

        /// <summary>Takes the host palette theme's colours.</summary>
        public void UpdateCurrentTheme()
        {
            Autodesk.Windows.Palettes.PaletteTheme theme = Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme;
            if (theme == null)
                return;
            BackColor = Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(theme.PaletteTabBackgroundColor);
            ForeColor = Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(theme.PaletteTextActiveColor);
            foreach (TreeNode node in m_selectedNodes)
                Highlight(node, true);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            TreeNode node = GetNodeAt(e.X, e.Y);
            if (node != null)
            {
                if (e.Button == MouseButtons.Left)
                    ClickNode(node);
                else if (e.Button == MouseButtons.Right && !OverrideContextMenu && !m_selectedNodes.Contains(node))
                    SelectNode(node, false);
            }
            base.OnMouseDown(e);
        }

        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            if (AllowDrag && m_selectedNodes.Count > 0)
                DoDragDrop(new ArrayList(m_selectedNodes), DragDropEffects.Move | DragDropEffects.Copy);
            base.OnItemDrag(e);
        }

        private void ClickNode(TreeNode node)
        {
            if ((ModifierKeys & Keys.Control) != 0)
            {
                if (m_selectedNodes.Contains(node))
                {
                    m_selectedNodes.Remove(node);
                    Highlight(node, false);
                    TreeNodeItemSelected?.Invoke(this, new TVCItemSelectedArgs(m_selectedNodes));
                }
                else
                    SelectNode(node, true);
            }
            else if ((ModifierKeys & Keys.Shift) != 0 && m_lastNode != null && m_lastNode.Parent == node.Parent)
            {
                TreeNodeCollection siblings = node.Parent == null ? Nodes : node.Parent.Nodes;
                int from = Math.Min(m_lastNode.Index, node.Index), to = Math.Max(m_lastNode.Index, node.Index);
                TreeNode anchor = m_lastNode;
                for (int i = from; i <= to; i++)
                    SelectNode(siblings[i], true);
                m_lastNode = anchor;
            }
            else
                SelectNode(node, false);
        }

        private void ClearHighlight()
        {
            foreach (TreeNode node in m_selectedNodes)
                Highlight(node, false);
            m_selectedNodes.Clear();
        }

        private void Highlight(TreeNode node, bool on)
        {
            node.BackColor = on ? SystemColors.Highlight : BackColor;
            node.ForeColor = on ? SystemColors.HighlightText : ForeColor;
        }
    }
}

using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
	public class MultiSelectTreeView : TreeView
	{
        private System.Collections.ArrayList mTempSelectedNodes;
        private System.Collections.ArrayList mSelectedNodes;

        public event TreeViewEventHandler MultipleSelectionAfterSelect;

        private bool mAllowDrag = false;
        private bool mDragging = false;
        private bool mOverrideContextMenu = false;
        private bool mKeyHandled = false;
        private bool mInsideOnBeforeSelect = false;

        private System.ComponentModel.IContainer components;

        public MultiSelectTreeView()
        {
            InitializeComponent();

            mSelectedNodes = new System.Collections.ArrayList();
            mTempSelectedNodes = new System.Collections.ArrayList();

            this.HideSelection = false;

            // This is necessary or native treeview backcolor painting will overwrite ours
            SetStyle(ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.EnableNotifyMessage, true);
        }

        /// <summary>
        /// 0x14 is WM_ERASEBKGND; dropping it, together with the empty OnPaintBackground, keeps
        /// background erasing from painting over the node colors.
        /// </summary>
        protected override void OnNotifyMessage(Message m)
        {
            //Filter out the WM_ERASEBKGND messages
            if (m.Msg != 0x14)
            {
                base.OnNotifyMessage (m);
            }
        }

        // Ditto
        protected override void OnPaintBackground(PaintEventArgs pea)
        {
        }

        protected override void OnPaint(PaintEventArgs pea)
        {
            base.OnPaint (pea);
        }

        public System.Collections.ArrayList SelectedNodes
        {
            get { return mSelectedNodes; }
        }

        public bool AllowDrag
        {
            get { return mAllowDrag; }

            set { mAllowDrag = value; }
        }

        public bool IsDragging
        {
            get { return mDragging; }
        }

        public bool OverrideContextMenu
        {
            get { return mOverrideContextMenu; }
            set { mOverrideContextMenu = value; }
        }

        /// <summary>
        /// Returns true if the selected TreeView node is of the same kind as the node being dragged. This prevents dragging of
        /// parent nodes, different object type nodes etc.
        /// </summary>
        /// <param name="node1">the TreeView node being dragged.</param>
        /// <returns>true if the selected TreeView node is of the same kind as the node being dragged, false otherwise.</returns>
        private bool IsSameKindNodeInSelected (TreeNode node1)
        {
            // With nothing selected, any node counts as compatible.
            if (mSelectedNodes.Count == 0 || this.SelectedNode == null)
            {
                return true;
            }

            return IsSameKindNode (node1, this.SelectedNode);
        }

        private bool IsSameKindNode(TreeNode node1, TreeNode node2)
        {
            // Same kind means same parent, so two root nodes are also the same kind.
            return (node1.Parent == node2.Parent);
        }

        // Ignored for maximum performance; used only for debugging
        [System.Diagnostics.Conditional("DEBUG")]
        private void AssertSelectionConsistency()
        {
            int count = mSelectedNodes.Count;
            for (int i = 0; i < count; i++)
            {
                for (int j = 0; j < count; j++)
                {
                }
            }
        }

        // Ignored for maximum performance; used only for debugging
        [System.Diagnostics.Conditional("DEBUG")]
        public void AssertSelection()
        {
            int count = mSelectedNodes.Count;
            for (int i = 0; i < count; i++)
            {
                for (int j = 0; j < count; j++)
                {
                }
            }
        }

        /// <summary>
        /// Sometimes a node is implied to be selected by the select operation, because its parent or child
        /// has been selected.However, this does not mean that the user has explicitly selected this node. 
        /// We need to know what nodes have been explicitly selected by the user, so when he deselects 
        /// their parent or child, we do not deselect them.
        /// </summary>
        /// <param name="SelectedItem">the node that the user explicitly selected</param>
        private void AdjustForImpliedSelection(TreeNode SelectedItem)
        {
            if (!mTempSelectedNodes.Contains(SelectedItem))
            {
                mTempSelectedNodes.Add(SelectedItem);
            }

            if (mSelectedNodes.Count > 0)
            {
                if (SelectedItem.Nodes.Count > 0)
                {
                    // It has children, so if this node is selected, select all children
                    TreeNode tn = SelectedItem;
                    SelectAllChildren(tn, false);
                }

                // Traverse parents, and deselect them.
                TreeNode node = null;
                TreeNode prevnode = SelectedItem;
                while ((node = prevnode.Parent) != null)
                {
                    DeselectNode (node);
                    if (mTempSelectedNodes.Contains (node))
                    {
                        mTempSelectedNodes.Remove (node);
                    }
                    prevnode = node;
                }
            }
        }

        // Selects or deselects all children of passed-in node
        // recursive function
        private void SelectAllChildren(TreeNode hti, bool bSelect)
        {
            if (hti.Nodes.Count > 0)
            {
                foreach (TreeNode node in hti.Nodes)
                {
                    if (bSelect)
                    {
                        SelectNode (node);
                        if (!mTempSelectedNodes.Contains (node))
                        {
                            mTempSelectedNodes.Add(node);
                        }
                    }
                    else
                    {
                        DeselectNode (node);
                        if (mTempSelectedNodes.Contains(node))
                        {
                            mTempSelectedNodes.Remove(node);
                        }
                    }

                    if (node.Nodes.Count > 0)
                    {
                        // It has children, traverse.
                        SelectAllChildren(node, bSelect);
                    }
                }
            }
        }

        public void SelectNodes(System.Collections.ArrayList nodes)
        {
            ClearSelectedNodes();
            this.SelectedNode = null;

            if (nodes.Count > 0)
            {
                // Set the latest to be the Selected node to cause it to be visible.
                this.SelectedNode = (TreeNode) nodes[nodes.Count - 1];
                nodes.RemoveAt(nodes.Count - 1);

                // The node made SelectedNode above is not added here; with nodes {A, B, C},
                // mSelectedNodes ends up holding A and B plus any implied nodes, while C is only
                // the native selection.
                mSelectedNodes.AddRange (nodes);

                SelectNodes ();
            }

            MultipleSelectionAfterSelect?.Invoke(this, new TreeViewEventArgs(this.SelectedNode, TreeViewAction.Unknown));
        }

        // Selects all nodes in mSelectedNodes
        private void SelectNodes ()
        {
            // SelectNode adds implied nodes to mTempSelectedNodes while mSelectedNodes is being
            // enumerated; working on a clone keeps the foreach from failing on a modified list,
            // and the clone becomes the new selection afterwards.
            this.mTempSelectedNodes = (ArrayList) this.mSelectedNodes.Clone();

            foreach (TreeNode node in this.mSelectedNodes)
            {
                SelectNode(node, false);
            }

            // After this swap both fields refer to the same list until the next SelectNodes call
            // clones it again.
            this.mSelectedNodes = mTempSelectedNodes;
        }

        private void SelectNode (TreeNode node)
        {
            SelectNode(node, true);
        }

        public void SelectNode(TreeNode node, bool fireEvent)
		{
            if (node == null || node.TreeView == null)
            {
                return;
            }

            TreeNode treeNode = node;
            // Selected nodes use the system highlight only while the tree has focus and turn to
            // the control color otherwise, which is why focus changes redraw the selection.
            if (this.Focused)
            {
                treeNode.BackColor = System.Drawing.SystemColors.Highlight;
                treeNode.ForeColor = System.Drawing.SystemColors.HighlightText;
            }
            else
            {
                treeNode.BackColor = System.Drawing.SystemColors.Control;
                treeNode.ForeColor = System.Drawing.SystemColors.ControlText;
            }

            AdjustForImpliedSelection (node);
		}

		private void RedrawSelectedNodes()
		{
			foreach (TreeNode node in mSelectedNodes)
			{
				SelectNode (node, false);
			}
		}

		private void DeselectNodes()
		{
			if (mSelectedNodes.Count == 0)
			{
				return;
			}

			TreeNode node = (TreeNode) mSelectedNodes[0];
			// If the first node has left the tree, no node is repainted; every other entry is
			// assumed to have left with it.
			if (node != null && node.TreeView == null)
			{
				return;
			}

			foreach (TreeNode n in mSelectedNodes)
			{
				DeselectNode (n);
			}
		}

        public void ClearSelectedNodes()
        {
            DeselectNodes();
            mSelectedNodes.Clear();
        }

		private void DeselectNode(TreeNode node)
		{
			// Nodes that are already out of a tree have no TreeView to take colors from and are
			// left unchanged.
			if (node == null || node.TreeView == null)
			{
				return;
			}

            node.ForeColor = node.TreeView.ForeColor;
            node.BackColor = node.TreeView.BackColor;
		}

		/// <summary>
		/// Deletes the passed nodes from TreeView.
		/// </summary>
		/// <param name="nodes">AL of nodes to delete</param>
		public void DeleteNodes(System.Collections.ArrayList nodes)
		{
			// See first if we are deleting the "main" selected node; we will need to set a new one.
			bool deletingSelectedNode = nodes.Contains (this.SelectedNode);
            TreeNode preSelNode = this.SelectedNode;

			if (nodes.Count == 0)
			{
				return;
			}

			// Set while nodes are removed so that any selection change the native control makes
			// when a selected node goes away is cancelled in OnBeforeSelect and does not rebuild
			// the selection mid-loop.
			mInsideOnBeforeSelect = true;
			foreach (TreeNode node in nodes)
			{
				TreeNode parentNode = node.Parent;
                if (parentNode != null)
                {
                    parentNode.Nodes.Remove(node); 

                    TreeNode pnode = parentNode.Parent;
                    // A parent emptied by the removal is removed as well, but only when it is not
                    // a root node.
                    if (parentNode.Nodes.Count == 0 && parentNode.Parent != null)
                    {
                        parentNode.Parent.Nodes.Remove(parentNode);
                    }

                    // pnode is read before the parent is removed, so this checks the grandparent
                    // even after the parent has been detached. Nodes with no parent are skipped
                    // entirely, so root nodes are never deleted here.
                    if (ReportSummaryESW.IsIgnoredErrorFolderNode(pnode) && (pnode.Nodes.Count == 0))
                    {
                        pnode.Parent.Nodes.Remove(pnode);
                    }
				    if (mSelectedNodes.Contains(node))
				    {
					    mSelectedNodes.Remove (node);
				    }
                }
			}
			mInsideOnBeforeSelect = false;
			// A new main selection is also needed when the previous SelectedNode was detached from
			// this tree as a side effect of removing an emptied parent.
			if (deletingSelectedNode || preSelNode != null && preSelNode.TreeView != this)
			{
				if (mSelectedNodes.Count != 0)
				{
					this.SelectedNode = (TreeNode) mSelectedNodes[0];
				}
				else
				{
					System.Collections.ArrayList newna = new System.Collections.ArrayList();
					if (this.Nodes.Count != 0)
					{
						newna.Add (this.Nodes[0]);
						// With no selection left, the first root node is selected so the control
						// always has a visible selection while it has nodes.
						SelectNodes (newna);
					}
					else
					{
						this.SelectedNode = null;
					}
				}
			}

			RedrawSelectedNodes();

            MultipleSelectionAfterSelect?.Invoke(this, new TreeViewEventArgs(this.SelectedNode, TreeViewAction.Unknown));
		}

		// See if user pressed ESCAPE, which clears selection and causes an
		// OnAfterSelect to reset back to the root node.
		protected override void OnKeyDown(KeyEventArgs e)
		{
			mKeyHandled = false;
			if (e.KeyCode == Keys.Escape)
			{
                ClearSelectedNodes();
				this.SelectedNode = null;
				// After the clear, SelectedNode is null, so a null entry is added; SelectNodes and
				// SelectNode return early for null, so nothing is highlighted.
				mSelectedNodes.Add(this.SelectedNode);
				SelectNodes();
				// mKeyHandled carries over to OnKeyPress, which marks the matching character as
				// handled too.
				mKeyHandled = e.Handled = true;    // "eats" the Escape key
			}

			base.OnKeyDown (e);
		}

        /// <summary>
        /// Up and Down are handled here and base.OnKeyUp is skipped for them, so KeyUp subscribers
        /// never see these keys.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                    // Arrow keys move the native selection through OnBeforeSelect; the event is
                    // raised on key up, once per key release.
                    MultipleSelectionAfterSelect?.Invoke(this, new TreeViewEventArgs(this.SelectedNode, TreeViewAction.ByKeyboard));
                    break;

                default:
                    base.OnKeyUp(e);
                    break;
            }
        }

		protected override void OnKeyPress (System.Windows.Forms.KeyPressEventArgs e)
		{
			e.Handled = mKeyHandled;
			base.OnKeyPress (e);
		}

		// Escape is not treated as an input key while several nodes are selected.
		protected override bool IsInputKey(Keys keyData)
		{
			// With more than one node selected, Escape is reported as not an input key, so the
			// form gets a chance to process it, for example as a cancel button.
			if (keyData == Keys.Escape)
			{
				if (mSelectedNodes.Count > 1)
				{
					return false;
				}
			}

            return base.IsInputKey (keyData);
		}

        /// <summary>
        /// Overridden to implement selection logic.
        /// <para>
        /// The basic idea is to keep track of the "user" selected node(s), which are
        /// not the same as the "implied" nodes we need to select in addition, to keep
        /// the tree-view consistent. These implied nodes include nodes between the root
        /// and the leaves the user selected.
        /// </para>
        /// </summary>
        /// <param name="e">Event args</param>
		protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
		{
            // Cancel by default so the native control never moves its own selection; only keyboard
            // and programmatic changes are re-enabled below, and a reentrant call returns with the
            // change cancelled.
            e.Cancel = true;

            // Sometimes, reentrant behavior leads codes paths in OnStartSelect to call
            // this function recursively. Protect from this.
            if (mInsideOnBeforeSelect)
            {
                return;
            }

            mInsideOnBeforeSelect = true;
            try
            {
                base.OnBeforeSelect (e);
                // Mouse selection is handled in OnMouseDown and OnMouseUp
                if (e.Action == TreeViewAction.ByMouse)
                {
                    return;
                }

                // Keyboard and programmatic selections let the native SelectedNode change go
                // ahead, then run the same selection logic as a click.
                e.Cancel = false;

                // Normal processing.
                OnStartSelect(e.Node);
            }
            finally
            {
                mInsideOnBeforeSelect = false;
            }
		}

		protected void OnStartSelect(TreeNode node)
		{
            TreeNode treeNode = node;
            if (treeNode == null)
            {
                return;
            }

            bool ctrlIsSelected = false;
            // Modifiers must match exactly, so Ctrl+Shift counts as neither Ctrl nor Shift and
            // falls through to single selection.
            if (Control.ModifierKeys == Keys.Control && IsSameKindNodeInSelected(treeNode))
            {
                ctrlIsSelected = true;
            }

            // Shift-Click. Selects all nodes between the previously selected node and this one.
            // Ignored if the node clicked on is not the same kind as other selected nodes (must have the
            // same parent node).
            if (Control.ModifierKeys == Keys.Shift && IsSameKindNodeInSelected(treeNode) && mSelectedNodes.Count > 0)
            {
                TreeNode firstNode = this.SelectedNode;
                TreeNode secondNode = treeNode;
                // The range is built only between siblings; otherwise SelectNodes just redraws the
                // current selection.
                if (firstNode != null && firstNode.Parent == secondNode.Parent)
                {
                    int firstIndex = firstNode.Index;
                    int secondIndex = secondNode.Index;
                    TreeNode nodeTemp = secondNode;
                    // The loop runs |second - first| + 1 times, walking from the clicked node
                    // toward the anchor; for indexes 2 and 5 it adds the nodes at 5, 4, 3 and 2.
                    for (int i = Math.Abs(secondIndex - firstIndex); i >= 0; i--)
                    {
                        if (!mSelectedNodes.Contains (nodeTemp))
                        {
                            mSelectedNodes.Add (nodeTemp);
                        }
                        if (firstIndex > secondIndex)
                        {
                            nodeTemp = nodeTemp.NextNode;
                        }
                        else
                        {
                            nodeTemp = nodeTemp.PrevNode;
                        }
                    }
                }

                SelectNodes();
                return;
            }


            // Drag-and-drop support
            if (mSelectedNodes.Count > 1 && mSelectedNodes.Contains(treeNode))
            {
                // With a mouse button held over a node already in a multi-selection, the selection
                // is kept so the whole group can be dragged.
                if ((Control.MouseButtons & MouseButtons.Left) > 0 || (Control.MouseButtons & MouseButtons.Right) > 0)
                {
                    return;	// Dragging, preserve nodes
                }
            }

            if (ctrlIsSelected)
            {
                if (!mSelectedNodes.Contains(treeNode))
                {
                    mSelectedNodes.Add(treeNode);
                }
                SelectNode(treeNode);
            }
            else
            {
                // A plain selection drops all previous nodes and makes this node the only and main
                // selection.
                ClearSelectedNodes();
                mSelectedNodes.Add (treeNode);
                this.SelectedNode = treeNode;
                SelectNode(treeNode);
            }
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus (e);
			RedrawSelectedNodes();
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus (e);
			RedrawSelectedNodes();
		}

		TreeNode mMouseDownNode = null;
		bool mMouseDownNodeSelected = false;
		bool mbMouseDownProcessed = false;
        System.Drawing.Point mPt = new System.Drawing.Point(0, 0);

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);

			// This snapshot lets the event be raised only when the mouse-down actually changed the
			// selection.
			ArrayList prevSelectedNodes = (ArrayList) mSelectedNodes.Clone();

			mMouseDownNode = GetNodeAt(new Point(e.X, e.Y));
			mMouseDownNodeSelected = mSelectedNodes.Contains(mMouseDownNode);

			if (mMouseDownNode != null)
			{
				if (SelectedNode != mMouseDownNode)
				{
					// Setting SelectedNode here goes through OnBeforeSelect with a non-mouse
					// action, so OnStartSelect applies the Ctrl, Shift and drag rules.
					SelectedNode = mMouseDownNode;
				}
				if ((MultipleSelectionAfterSelect != null) && !DoTheyEqual(prevSelectedNodes, mSelectedNodes))
				{
					// Records that the event already fired so OnMouseUp does not raise it again
					// for a single selection.
					mbMouseDownProcessed = true;
					MultipleSelectionAfterSelect(this, new TreeViewEventArgs(SelectedNode,TreeViewAction.Unknown));
				}
				else
				{
					mbMouseDownProcessed = false;
				}
			}
		}

		private bool DoTheyEqual(ArrayList array1, ArrayList array2)
		{
			if (array1.Count != array2.Count)
			{
				return false;
			}
			foreach (object o in array1)
			{
				// Equality here ignores order and counts membership only, so duplicates in one
				// list can match different items in the other.
				if (!array2.Contains(o))
				{
					/* object is present in array one but not in array two */
					return false;
				}
			}
			return true;
		}

		protected override void OnMouseUp (MouseEventArgs e)
		{
			base.OnMouseUp (e);
			if (mMouseDownNode == null)
			{
				return;
			}

			// For right mouse click, do not invoke multiSelection event to update GUI
			if (e.Button == MouseButtons.Right)
			{
				// fixed screen flicking during the right mouse button clicked.
				System.Drawing.Point pt = PointToScreen(new System.Drawing.Point(e.X, e.Y));
				PointToClient(pt);
				return;
			}

			if (((Control.ModifierKeys == Keys.Control)
				&& IsSameKindNodeInSelected(mMouseDownNode)))
			{
				if (mMouseDownNodeSelected)
				{
					int count = mSelectedNodes.Count;
					if (count > 1)
					{
						for (int i = 0; i < count; i++)
						{
							// Ctrl-clicking a node that was already selected removes it, and the
							// first other selected node becomes the main selection.
							if (mSelectedNodes[i] != mMouseDownNode)
							{
								TreeNode T = (TreeNode) mSelectedNodes[i];
								DeselectNode(mMouseDownNode);
								mSelectedNodes.Remove (mMouseDownNode);
								SelectedNode = T;
								if (MultipleSelectionAfterSelect != null)
								{
									MultipleSelectionAfterSelect(this, new TreeViewEventArgs(SelectedNode,TreeViewAction.ByMouse));
								}
								break;
							}
						}
					}
					else if (count == 1)
					{
						DeselectNode(mMouseDownNode);
						mSelectedNodes.Remove (mMouseDownNode);
						SelectedNode = null;
						if (MultipleSelectionAfterSelect != null)
						{
							MultipleSelectionAfterSelect(this, new TreeViewEventArgs(SelectedNode,TreeViewAction.ByMouse));
						}
					}
				}
			}
			else if ((mSelectedNodes.Count > 1) && ((Control.ModifierKeys & Keys.Shift) == 0) && ((Control.ModifierKeys & Keys.Control) == 0))
			{
				ClearSelectedNodes();
				mSelectedNodes.Add(mMouseDownNode);
				SelectedNode = mMouseDownNode;
				SelectNodes();
				if (MultipleSelectionAfterSelect != null)
				{
					MultipleSelectionAfterSelect(this, new TreeViewEventArgs(SelectedNode,TreeViewAction.ByMouse));
				}
			}
			else if (mSelectedNodes.Count == 1 && this.mbMouseDownProcessed == false)
			{
				Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
				Editor ed = doc == null ? null : doc.Editor;
				if (ed != null)
				{
					// The screen position of the drawing origin is compared with the last one
					// stored; the event is raised again only when the view has moved since.
					int viewportNumber = ed.GetViewportNumber(new System.Drawing.Point(0, 0));
					System.Drawing.Point point1 = ed.PointToScreen(new Point3d(0.0, 0.0, 0.0), viewportNumber);

					if (mPt != point1)
					{
						if (MultipleSelectionAfterSelect != null)
						{
							MultipleSelectionAfterSelect(this, new TreeViewEventArgs(mMouseDownNode, TreeViewAction.ByMouse));
						}
						mPt = point1;
					}
				}
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// MultiSelectTreeView
			//

			this.ResumeLayout(false);

		}
		#endregion
	}

	public class ReadOnlyTextBox : TextBox
	{
		const int WM_LBUTTONDOWN      = 0x0201;

		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				// Left button presses never reach the base text box, so clicks do not place the
				// caret or select text; other messages pass through unchanged.
				case WM_LBUTTONDOWN: break;
				default:
					base.WndProc(ref m);
					break;
			}
		}
	}


}

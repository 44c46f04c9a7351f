/*
 * Keeps one Windows Forms TreeView for each data-manager mode in a static table keyed by mode id,
 * and offers path-based ways to add, find, select, expand, collapse and remove nodes in it. A node
 * is addressed by a StringCollection of node names from the root down to the target. FindNode
 * resolves that path one level at a time, and every node created here gets an InternalPnPTagInfo
 * in its Tag holding its mode, full path and tree node. Initialize must run first: it stores the
 * grid main frame and maps the combo-box modes to the frame's tree view. CreateAndAppendTreeView
 * adds further trees and wires their WinForms events to handlers that re-raise them as
 * data-manager events. Modes of type ThreeTable get no custom tree, so editing calls reject them
 * and queries return null or nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections;
using System.Windows.Forms;


using DataGrid = Autodesk.ProcessPower.DataGrid;
using Mode = Autodesk.ProcessPower.PnPDataManager;
using DataObjects = Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PnPDataManager
{
    internal class InternalPnPDataManagerTreeView : PnPDataManagerTreeView
    {
        /// <summary>
        /// Static, so every instance shares it: maps a mode id to the TreeView that shows that
        /// mode. After Initialize, several mode ids can point at the same TreeView object.
        /// </summary>
        private static Hashtable ModeId_TreeViews = new Hashtable();
        /// <summary>
        /// Per-instance map from mode id to the PnPDataManagerContextMenuStrip wrapper that
        /// AddTreeContextMenuStrip attached to that mode's tree.
        /// </summary>
        private Hashtable ModeId_ContextMenuStrip = new Hashtable();

        /// <summary>
        /// Holds the full path of the node last announced as current, by SetCurrentNode or
        /// OnNodeBecomeCurrent.
        /// </summary>
        private StringCollection m_currentNode = null;
        /// <summary>
        /// Set only by Initialize; tree creation, removal, display and the before-select handler go
        /// through it.
        /// </summary>
        private Autodesk.ProcessPower.DataGrid.PnPDataGridMainFrame MainFrame;

        /// <summary>
        /// Exposes the shared static table itself, not a copy, so changes made through it affect
        /// every instance.
        /// </summary>
        public Hashtable modeId_treeviews
        {
            get { return ModeId_TreeViews; }
        }

        internal InternalPnPDataManagerTreeView(PnPDataManager dm)
            : base(dm)
        {
        }

        /// <summary>
        /// Null when the data manager has no current mode; most members below return early or
        /// return null in that case.
        /// </summary>
        private PnPDataManagerMode CurrentMode
        {
            get
            {
                return DataManager.DMModes.CurrentMode;
            }
        }

        /// <summary>
        /// The path of the selected node of the current mode's tree, or null when nothing usable is
        /// selected.
        /// </summary>
        public override StringCollection CurrentNode
        {
            set
            {
                if (null == CurrentMode)
                {
                    return;
                }

                bool modeNameMatch = true;// select node only when values are different 
                StringCollection currentNode = CurrentNode;

                // Paths are compared element by element, ignoring case. A null on either side or a
                // different length counts as a change. For example, ["Area","Line1"] against a
                // selected ["AREA","line1"] matches, so nothing is reselected and no event fires.
                if (value != null && currentNode != null && value.Count == currentNode.Count)
                {
                    for (int i = 0; i < value.Count; i++)
                    {
                        if (string.Compare(value[i], currentNode[i], StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            modeNameMatch = false;
                            break;
                        }
                    }
                }
                else
                {
                    modeNameMatch = false;
                }

                if (!modeNameMatch)
                {
                    // Only a real change reaches SetCurrentNode. A null value with a non-null
                    // selection therefore clears the selection.
                    SetCurrentNode(CurrentMode.ModeId, value);
                }
            }
            get
            {
                PnPTagInfo tinfo = CurrentNodeTag;
                if (null != tinfo)
                {
                    return tinfo.FullPath;
                }

                return null;
            }
        }
        /// <summary>
        /// Returns null for no mode, a ThreeTable mode, a mode without a registered tree, no
        /// selected node, or a selected node whose Tag is not a PnPTagInfo.
        /// </summary>
        public override PnPTagInfo CurrentNodeTag
        {
            get
            {
                if (null == CurrentMode)
                {
                    return null;
                }
                if (Mode.PnPModeType.ThreeTable == CurrentMode.ModeType)
                {
                    return null;
                }

                if (!ModeId_TreeViews.ContainsKey(CurrentMode.ModeId))
                {
                    return null;
                }

                TreeNode node = (ModeId_TreeViews[CurrentMode.ModeId] as TreeView).SelectedNode;

                if (null == node)
                {
                    return null;
                }
                return (node.Tag as PnPTagInfo);
            }
            set
            {
                // Selection goes by the tag's FullPath through FindNode, not by the tree node the
                // tag holds, so the first node matching that name path is the one selected.
                if (null != CurrentMode)
                    SetCurrentNode(CurrentMode.ModeId, (value as PnPTagInfo).FullPath);
            }
        }
        /// <summary>
        /// Scrolls and expands so the node at the tag's path becomes visible. Does nothing for no
        /// mode, a ThreeTable mode or a mode without a tree.
        /// </summary>
        public override void EnsureVisible(PnPTagInfo tinfo)
        {
            if (null == CurrentMode)
            {
                return;
            }

            if (Mode.PnPModeType.ThreeTable == CurrentMode.ModeType)
            {
                return;
            }

            if (!ModeId_TreeViews.ContainsKey(CurrentMode.ModeId))
            {
                return;
            }

            System.Windows.Forms.TreeNode node = FindNode(CurrentMode.ModeId, tinfo.FullPath);
            // If the path is not in the tree yet, handlers of the TreeNodeNeeded event get a
            // chance to supply it. They may replace the tag, so the lookup is retried with the tag
            // they return.
            if (null == node && null != DataManager)
            {
                PnPTreeTagInfoNeededEventArgs args = new PnPTreeTagInfoNeededEventArgs(DataManager, tinfo);
                FireTreeNodeNeeded(args);
                tinfo = args.TagInfo;
                if (null != tinfo)
                {
                    node = FindNode(CurrentMode.ModeId, tinfo.FullPath);
                }
            }
            if (null != node)
            {
                node.EnsureVisible();
            }
        }

        /// <summary>
        /// Same guards as CurrentNodeTag, but returns the selected TreeNode itself rather than its
        /// tag.
        /// </summary>
        internal TreeNode CurrentTreeNode
        {
            get
            {
                if (CurrentMode == null)
                {
                    return null;
                }
                if (Mode.PnPModeType.ThreeTable == CurrentMode.ModeType)
                {
                    return null;
                }

                if (!ModeId_TreeViews.ContainsKey(CurrentMode.ModeId))
                {
                    return null;
                }

                return (ModeId_TreeViews[CurrentMode.ModeId] as TreeView).SelectedNode;
            }
        }

        /// <summary>
        /// Add a node to a mode. If the node is not exited, it will be created. 
        /// You can specify each sub node's name.
        /// PnPTagInfo for the node will be returned
        /// </summary>
        public override PnPTagInfo AddNode(string modeId, StringCollection nodeNames, int rowID)
        {
            // The mode must be editable and must already have a tree. Both problems are reported
            // through PnPDMException.ThrowException before the tree is touched.
            if (DataManager.DMModes.GetMode(modeId).ModeType == Mode.PnPModeType.ThreeTable)
            {
                PnPDMException.ThrowException(PnPDMStatus.DMDefaultModeCannotBeEdited);
            }

            if (!ModeId_TreeViews.ContainsKey(modeId))
            {
                PnPDMException.ThrowException(PnPDMStatus.DMTreeNotExisted);
            }

            TreeView tree = ModeId_TreeViews[modeId] as TreeView;
            if (tree == null)
            {
                PnPDMException.ThrowException(PnPDMStatus.DMTreeNotExisted);
            }

            // Creates each missing level of the path, reusing levels that already exist. A rowID
            // of 0 or more is also appended to the ChildRowIDs of every node along the path.
            updateTree(modeId, tree, nodeNames, rowID);

            // The tag is looked up again by path after the update, so an existing node's tag is
            // returned just as a new one's is.
            return GetNodeTagInfo(modeId, nodeNames);
        }

        /// <summary>
        /// Add a node to a mode by view type. If the node is not exited, it will be created. 
        /// You can specify each sub node's name.
        /// PnPTagInfo for the node will be returned
        /// </summary>
        public override PnPTagInfo AddNode(string modeId, string viewId, StringCollection nodeNames, int rowID)
        {
            if (DataManager.DMModes.GetMode(modeId).ModeType == Mode.PnPModeType.ThreeTable)
            {
                PnPDMException.ThrowException(PnPDMStatus.DMDefaultModeCannotBeEdited);
            }

            if (!ModeId_TreeViews.ContainsKey(modeId))
            {
                PnPDMException.ThrowException(PnPDMStatus.DMTreeNotExisted);
            }

            TreeView tree = ModeId_TreeViews[modeId] as TreeView;
            if (tree == null)
            {
                PnPDMException.ThrowException(PnPDMStatus.DMTreeNotExisted);
            }

            // A view id is required because the root node for a view is matched by its stored
            // VIEWGUID rather than by name.
            if (string.IsNullOrEmpty(viewId))
            {
                PnPDMException.ThrowException(PnPDMStatus.DMInvalidParameter);
            }

            updateTree(modeId, viewId, tree, nodeNames, rowID);

            return GetNodeTagInfo(modeId, nodeNames);
        }

        /// <summary>
        /// Add a node to current mode. If the node is not exited, it will be created. 
        /// You can specify each sub node's name.
        /// PnPTagInfo for the node will be returned
        /// </summary>
        public override PnPTagInfo AddNode(StringCollection nodeNames, int rowID)
        {
            if (null == CurrentMode)
            {
                return null;
            }

            return AddNode(CurrentMode.ModeId, nodeNames, rowID);
        }

        /// <summary>
        /// add a child node to the end of the given path of nodes  
        /// </summary>
        public override PnPTagInfo AddChildNode(string modeId, StringCollection nodeNames, string nodename)
        {
            // The caller's path is copied so that appending the child name does not change the
            // collection passed in. A null path means the child goes at the root.
            StringCollection nodeCollection = new StringCollection();
            if (null != nodeNames)
            {
                foreach (string s in nodeNames)
                {
                    nodeCollection.Add(s);
                }
            }

            nodeCollection.Add(nodename);

            // Passing -1 as the row id means no row id is recorded on the nodes along the path.
            return AddNode(modeId, nodeCollection, -1);
        }

        /// <summary>
        /// add a child node to the end of the node   
        /// </summary>
        public override PnPTagInfo AddChildNode(string modeId, PnPTagInfo node, string nodename)
        {
            return AddChildNode(modeId, node, nodename, nodename);
        }

        /// <summary>
        /// add a child node to the end of the node   
        /// </summary>
        public override PnPTagInfo AddChildNode(string modeId, PnPTagInfo node, string nodename, string text)
        {
            // Only tags created by this class carry a TreeNode to insert under. A null tag means
            // the new node is added at root level.
            if (null != node && !(node is InternalPnPTagInfo))
            {
                throw new PnPDMException(PnPDMStatus.Failed);
            }

            InternalPnPTagInfo itinfo = node as InternalPnPTagInfo;

            PnPDataManagerMode mode = DataManager.DMModes.GetMode(modeId);
            if (mode.ModeType == Mode.PnPModeType.ThreeTable)
            {
                PnPDMException.ThrowException(PnPDMStatus.DMDefaultModeCannotBeEdited);
            }

            if (!ModeId_TreeViews.ContainsKey(modeId))
            {
                PnPDMException.ThrowException(PnPDMStatus.DMTreeNotExisted);
            }

            TreeView tree = ModeId_TreeViews[modeId] as TreeView;
            if (tree == null)
            {
                PnPDMException.ThrowException(PnPDMStatus.DMTreeNotExisted);
            }

            // Now it is ready to insert TreeNode
            TreeNode newNode = new TreeNode();
            // Text is what the tree shows, and Name is the key that FindNode and the tag's path
            // use. The shorter overload makes the two equal.
            newNode.Text = text;
            newNode.Name = nodename;

            // No lookup for an existing sibling is made, so repeated calls with the same name add
            // separate nodes, and a name-path lookup finds only the first. No NodeAdded event is
            // fired here.
            if (null != itinfo)
            {
                itinfo.Node.Nodes.Add(newNode);
            }
            else
            {
                tree.Nodes.Add(newNode);
            }

            newNode.Name = nodename;

            StringCollection path = new StringCollection();
            // The path is built only after insertion because MakeNodePath follows Parent links,
            // which are set only once the node is in a collection.
            MakeNodePath(newNode, path);

            newNode.Tag = new InternalPnPTagInfo(mode, path, newNode);
            return newNode.Tag as InternalPnPTagInfo;
        }

        public override void SetNodeImage(string modeId, PnPTagInfo node, int imageIndex)
        {
            if (!ModeId_TreeViews.ContainsKey(modeId))
            {
                PnPDMException.ThrowException(PnPDMStatus.DMTreeNotExisted);
            }

            TreeView tree = ModeId_TreeViews[modeId] as TreeView;
            if (tree == null)
            {
                PnPDMException.ThrowException(PnPDMStatus.DMTreeNotExisted);
            }

            // Nothing happens when the tree has no ImageList or the tag's path is not found.
            TreeNode tnode = FindNode(modeId, node.FullPath);

            if (null != tree.ImageList && null != tnode)
            {
                tnode.ImageIndex = imageIndex;
                tnode.SelectedImageIndex = imageIndex;

                // An index of -1 is replaced by the image count, one past the last image. For a
                // five-image list that is 5, the same index SetImageList gives the tree as its
                // default.
                if (imageIndex == -1)
                {
                    tnode.ImageIndex = tree.ImageList.Images.Count;
                    tnode.SelectedImageIndex = tree.ImageList.Images.Count;
                }
            }
        }

        /// <summary>
        /// Generate a StringCollection which contains the names of all ancestors followed by the node itself.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private StringCollection MakeNodePath(TreeNode node, StringCollection path)
        {
            // Recurses to the root first and appends on the way back, so names come out root
            // first. For example, Root > Area > Line1 yields ["Root","Area","Line1"]. A null node
            // adds nothing and ends the recursion.
            if (null == node)
            {
                return null;
            }

            TreeNode parent = node.Parent;
            MakeNodePath(parent, path);
            path.Add(node.Name);

            return path;
        }

        /// <summary>
        /// Get a PnPTagInfo for the node. The PnPTagInfo is associated with the node
        /// </summary>
        public override PnPTagInfo GetNodeTagInfo(string modeId, StringCollection nodeNames)
        {
            // Returns null when any level of the path is missing or the found node's Tag is not a
            // PnPTagInfo.
            TreeNode node = FindNode(modeId, nodeNames);
            if (null != node)
            {
                return node.Tag as PnPTagInfo;
            }

            return null;
        }

        /// <summary>
        /// when removing non-leaf node, the sub-nodes will be removed as well.
        /// </summary>
        public override void RemoveNode(string modeId, StringCollection nodeNames)
        {
            if (DataManager.DMModes.GetMode(modeId).ModeType == Mode.PnPModeType.ThreeTable)
            {
                PnPDMException.ThrowException(PnPDMStatus.DMDefaultModeCannotBeEdited);
            }

            // A path that does not resolve is reported as DMTreeNodeNotFound, and nothing is
            // removed.
            TreeNode node = FindNode(modeId, nodeNames);
            if (null == node)
            {
                PnPDMException.ThrowException(PnPDMStatus.DMTreeNodeNotFound);
                return;
            }

            // Removing the node detaches its whole subtree. Listeners are told only after the
            // removal, with the removed node's tag.
            node.Remove();
            // fire event
            FireNodeRemoved(new PnPNodeEventArgs(DataManager, node.Tag as PnPTagInfo));
        }
        /// <summary>
        /// Silently ignores ThreeTable modes, whereas ClearTreeView(string) clears any registered
        /// tree. When modes share one TreeView, clearing one mode empties it for all of them.
        /// </summary>
        public override void ClearCustomTreeView(string modeId)
        {
            if (DataManager.DMModes.GetMode(modeId).ModeType == Mode.PnPModeType.ThreeTable)
            {
                return;
            }

            ClearTreeView(modeId);
        }
        public override void ClearCustomTreeView()
        {
            if (null == CurrentMode)
            {
                return;
            }

            ClearCustomTreeView(CurrentMode.ModeId);
        }
        public override void ClearTreeView(string modeId)
        {
            if (!ModeId_TreeViews.ContainsKey(modeId))
            {
                PnPDMException.ThrowException(PnPDMStatus.DMTreeNotExisted);
            }

            TreeView tree = ModeId_TreeViews[modeId] as TreeView;
            if (null != tree)
            {
                tree.Nodes.Clear();
            }
        }
        public override void ClearTreeView()
        {
            if (null == CurrentMode)
            {
                return;
            }

            // Goes through ClearCustomTreeView, so a current mode of type ThreeTable is left
            // untouched.
            ClearCustomTreeView(CurrentMode.ModeId);
        }
        /// <summary>
        /// Returns the tags of the direct children only. Children whose Tag is not a PnPTagInfo are
        /// skipped, and an empty array comes back when no mode, tree or internal tag is available.
        /// </summary>
        public override PnPTagInfo[] GetChildrenNodes(PnPTagInfo node)
        {
            PnPTagInfo[] tags = new PnPTagInfo[0];

            if (node == null)
            {
                if (CurrentMode == null)
                {
                    return tags;
                }

                // A null tag means the caller wants the root-level nodes of the current mode's
                // tree. A mode id missing from the table yields null here, and so an empty result.
                TreeView tree = ModeId_TreeViews[CurrentMode.ModeId] as TreeView;
                if (tree != null)
                {
                    System.Collections.ArrayList prop_tags = new System.Collections.ArrayList(tree.Nodes.Count);
                    foreach (TreeNode node1 in tree.Nodes)
                    {
                        PnPTagInfo tag1 = node1.Tag as PnPTagInfo;
                        if (tag1 != null)
                        {
                            prop_tags.Add(tag1);
                        }
                    }
                    return (PnPTagInfo[])prop_tags.ToArray(typeof(PnPTagInfo));
                }
            }
            else
            {
                InternalPnPTagInfo inode = node as InternalPnPTagInfo;
                if (inode != null)
                {
                    TreeNode treenode = inode.Node;
                    System.Collections.ArrayList prop_tags = new System.Collections.ArrayList(treenode.Nodes.Count);
                    foreach (TreeNode node1 in treenode.Nodes)
                    {
                        PnPTagInfo tag1 = node1.Tag as PnPTagInfo;
                        if (tag1 != null)
                        {
                            prop_tags.Add(tag1);
                        }
                    }
                    return (PnPTagInfo[])prop_tags.ToArray(typeof(PnPTagInfo));
                }
            }

            return tags;
        }

        /// <summary>
        /// when removing non-leaf node, the sub-nodes will be removed as well.
        /// </summary>
        public override void RemoveNode(StringCollection nodeNames)
        {
            if (CurrentMode == null)
            {
                return;
            }

            RemoveNode(CurrentMode.ModeId, nodeNames);
        }

        public override void RemoveChildrenNodes(PnPTagInfo node)
        {
            // A null tag also fails the type test and is rejected. Clearing the children fires no
            // NodeRemoved event, unlike RemoveNode.
            InternalPnPTagInfo inode = node as InternalPnPTagInfo;
            if (!(node is InternalPnPTagInfo))
            {
                throw new PnPDMException(PnPDMStatus.Failed);
            }

            TreeNode treenode = inode.Node;
            if (treenode == null)
            {
                return;
            }

            treenode.Nodes.Clear();
        }

        /// <summary>
        /// Requires Initialize to have set MainFrame. Mode ids already mapped, including those
        /// Initialize added from the combo box, are reported as DMTreeAlreadyExisted.
        /// </summary>
        public override void CreateAndAppendTreeView(string modeId)
        {
            PnPDataManagerMode mode = DataManager.DMModes.GetMode(modeId);
            if (ModeId_TreeViews.ContainsKey(modeId))
            {
                PnPDMException.ThrowException(PnPDMStatus.DMTreeAlreadyExisted);
            }

            // The new tree is labelled with the mode's display text. Its selection, expand,
            // collapse and mouse events are routed to the handlers at the end of this class, which
            // re-raise them as data-manager events.
            TreeView theTreeView = MainFrame.TreeViewControl.CreateTreeView(mode.ModeText);
            theTreeView.BeforeSelect += new TreeViewCancelEventHandler(OnNodeBeforeSelect);
            theTreeView.AfterSelect += new TreeViewEventHandler(OnNodeBecomeCurrent);
            theTreeView.AfterCollapse += new TreeViewEventHandler(OnNodeCollapsed);
            theTreeView.AfterExpand += new TreeViewEventHandler(OnNodeExpanded);
            theTreeView.BeforeExpand += new TreeViewCancelEventHandler(OnNodeExpanding);
            theTreeView.MouseClick += new MouseEventHandler(OnMouseClick);
            theTreeView.MouseDoubleClick += new MouseEventHandler(treeview_MouseDoubleClick);

            MainFrame.TreeViewControl.AddTreeView(theTreeView);
            // Registered only after the control has received the tree, so the table never holds a
            // tree the frame does not show.
            ModeId_TreeViews.Add(modeId, theTreeView);

        }
        public override void SetImageList(string modeId, ImageList imageList)
        {
            if (!ModeId_TreeViews.ContainsKey(modeId))
            {
                PnPDMException.ThrowException(PnPDMStatus.DMTreeNotExisted);
            }

            TreeView tree = ModeId_TreeViews[modeId] as TreeView;
            if (tree == null)
            {
                PnPDMException.ThrowException(PnPDMStatus.DMTreeNotExisted);
            }

            // Assigning null detaches the images. In that case the default indexes are left as
            // they were.
            tree.ImageList = imageList;
            // Set the default image index

            if (null != imageList)
            {
                // The default index is the image count, one past the last image. SetNodeImage uses
                // the same value for -1.
                tree.ImageIndex = imageList.Images.Count;
                tree.SelectedImageIndex = imageList.Images.Count;
            }
        }
        public override void RemoveTreeView(string modeId)
        {
            PnPDataManagerMode mode = DataManager.DMModes.GetMode(modeId);
            // ThreeTable modes cannot lose their tree. An unknown mode id simply returns.
            if (mode.ModeType == Mode.PnPModeType.ThreeTable)
            {
                PnPDMException.ThrowException(PnPDMStatus.DMDefaultModeCannotBeRemoved);
            }

            if (!ModeId_TreeViews.ContainsKey(mode.ModeId))
            {
                return;
            }

            TreeView tree = ModeId_TreeViews[mode.ModeId] as TreeView;
            // The tree leaves the frame's control and both tables, so a context menu registered
            // for the mode is forgotten too.
            MainFrame.TreeViewControl.RemoveTreeView(tree);
            ModeId_TreeViews.Remove(modeId);
            ModeId_ContextMenuStrip.Remove(modeId);
        }
        public override bool DoesTreeExist(string modeId)
        {
            return ModeId_TreeViews.ContainsKey(modeId);
        }
        /// <summary>
        /// Does nothing before Initialize has set MainFrame. Only an unknown mode is reported as an
        /// error.
        /// </summary>
        public override void ShowTreeView(string modeId)
        {
            if (null == MainFrame)
            {
                return;
            }

            if (!DataManager.DMModes.Contains(modeId))
            {
                PnPDMException.ThrowException(PnPDMStatus.DMModeNotExisted);
            }
            TreeView tree;
            TreeView theTreeView = null;
            // Enables the tree registered for the mode, brings it to the front and disables every
            // other tree. Hashtable order is unspecified, and the extra comparison keeps a
            // TreeView shared with the chosen mode enabled once it has been matched. If the shared
            // tree is met first under another key, it is disabled and then re-enabled when the
            // chosen key is reached.
            foreach (String s in ModeId_TreeViews.Keys)
            {
                tree = ModeId_TreeViews[s] as TreeView;
                if (s == modeId)
                {
                    tree.Enabled = true;
                    tree.BringToFront();
                    theTreeView = tree;
                }
                else if (tree != theTreeView)
                {
                    tree.Enabled = false;
                }
            }
            // The active tree is changed only when the mode has a registered tree.
            if (theTreeView != null)
            {
                MainFrame.TreeViewControl.ActiveTreeView = theTreeView;
            }

        }

        public override void ShowTreeView()
        {
            if (null == CurrentMode)
            {
                return;
            }

            ShowTreeView(CurrentMode.ModeId);
        }

        public override void ShowViewType(bool bVisible)
        {
            MainFrame.TreeViewControl.ShowVieTypeControl(bVisible);
        }

        /// <summary>
        /// With ignoreChildren true, only this node folds and its descendants keep their expanded
        /// state. With false, the descendants collapse as well.
        /// </summary>
        public override void Collapse(string modeId, StringCollection nodeNames, bool ignoreChildren)
        {
            TreeNode node = FindNode(modeId, nodeNames);
            if (null == node)
            {
                PnPDMException.ThrowException(PnPDMStatus.DMTreeNodeNotFound);
                return;
            }
            node.Collapse(ignoreChildren);
        }
        public override void CollapseAll(string modeId)
        {
            if (!ModeId_TreeViews.ContainsKey(modeId))
            {
                PnPDMException.ThrowException(PnPDMStatus.DMTreeNotExisted);
            }
            TreeView tree = ModeId_TreeViews[modeId] as TreeView;
            if (tree == null)
            {
                PnPDMException.ThrowException(PnPDMStatus.DMTreeNotExisted);
            }

            tree.CollapseAll();
        }

        /// <summary>
        /// Checks only root-level nodes: a root that has children but is collapsed gives false.
        /// Root leaves and deeper levels are not examined, and an empty tree counts as all
        /// expanded.
        /// </summary>
        public override bool IsAllExpanded(string modeId)
        {
            if (!ModeId_TreeViews.ContainsKey(modeId))
            {
                PnPDMException.ThrowException(PnPDMStatus.DMTreeNotExisted);
            }
            TreeView tree = ModeId_TreeViews[modeId] as TreeView;
            if (tree == null)
            {
                PnPDMException.ThrowException(PnPDMStatus.DMTreeNotExisted);
            }

            foreach (TreeNode node in tree.Nodes)
            {
                if (node.GetNodeCount(false) > 0 && !node.IsExpanded)
                {
                    return false;
                }
            }
            return true;
        }
        public override void ExpandAll(string modeId)
        {
            if (!ModeId_TreeViews.ContainsKey(modeId))
            {
                PnPDMException.ThrowException(PnPDMStatus.DMTreeNotExisted);
            }
            TreeView tree = ModeId_TreeViews[modeId] as TreeView;
            if (tree == null)
            {
                PnPDMException.ThrowException(PnPDMStatus.DMTreeNotExisted);
            }

            tree.ExpandAll();
        }
        /// <summary>
        /// The mode must be known to the data manager. The node is then located by its name path,
        /// and a missing path is reported as DMTreeNodeNotFound.
        /// </summary>
        public override void Expand(string modeId, StringCollection nodeNames)
        {
            if (!DataManager.DMModes.Contains(modeId))
            {
                PnPDMException.ThrowException(PnPDMStatus.DMModeNotExisted);
            }

            TreeNode node = FindNode(modeId, nodeNames);
            if (null == node)
            {
                PnPDMException.ThrowException(PnPDMStatus.DMTreeNodeNotFound);
                return;
            }

            node.Expand();
        }

        /// <summary>
        /// Expands the tree node the tag already holds, without a path lookup. The mode id is only
        /// checked for existence, and tags not created by this class are ignored.
        /// </summary>
        public override void Expand(string modeId, PnPTagInfo node)
        {
            InternalPnPTagInfo inode = node as InternalPnPTagInfo;

            if (!DataManager.DMModes.Contains(modeId))
            {
                PnPDMException.ThrowException(PnPDMStatus.DMModeNotExisted);
            }

            if (null == inode)
            {
                return;
            }

            if (null != inode.Node)
            {
                inode.Node.Expand();
            }
        }

        #region Context Menu
        /// <summary>
        /// Returns a new, unattached menu. AddTreeContextMenuStrip must be called to put it on a
        /// tree.
        /// </summary>
        public override PnPDataManagerContextMenuStrip NewContextMenuStrip()
        {
            return new InternalPnPDataManagerContextMenuStrip(DataManager);
        }

        public override void AddTreeContextMenuStrip(PnPDataManagerContextMenuStrip contextMenu)
        {
            if (null == CurrentMode)
            {
                return;
            }

            AddTreeContextMenuStrip(CurrentMode.ModeId, contextMenu);
        }

        /// <summary>
        /// The mode must be editable and have a tree. A mode without a tree is reported with the
        /// DMTreeContextMenuStripAlreadyExisted status.
        /// </summary>
        public override void AddTreeContextMenuStrip(string modeId, PnPDataManagerContextMenuStrip contextMenu)
        {
            if (DataManager.DMModes.GetMode(modeId).ModeType == Mode.PnPModeType.ThreeTable)
            {
                PnPDMException.ThrowException(PnPDMStatus.DMDefaultModeCannotBeEdited);
            }

            TreeView tree = null;
            if (!ModeId_TreeViews.ContainsKey(modeId))
            {
                PnPDMException.ThrowException(PnPDMStatus.DMTreeContextMenuStripAlreadyExisted);
            }
            else
            {
                tree = ModeId_TreeViews[modeId] as TreeView;
            }

            // Only wrappers created by NewContextMenuStrip carry a WinForms ContextMenuStrip to
            // attach. Anything else is reported as DMInitialError.
            InternalPnPDataManagerContextMenuStrip itinfo = contextMenu as InternalPnPDataManagerContextMenuStrip;
            if (null != itinfo)
            {
                tree.ContextMenuStrip = itinfo.ContextMenuStrip;
                // Hashtable.Add throws ArgumentException if a menu was already recorded for this
                // mode, even though the tree's menu has just been replaced.
                ModeId_ContextMenuStrip.Add(modeId, contextMenu);
            }
            else
            {
                PnPDMException.ThrowException(PnPDMStatus.DMInitialError);
            }
        }

        public override PnPDataManagerContextMenuStrip GetContextMenuStrip()
        {
            if (null == CurrentMode)
            {
                return null;
            }

            return GetContextMenuStrip(CurrentMode.ModeId);
        }

        /// <summary>
        /// Returns the wrapper recorded by AddTreeContextMenuStrip. A mode without one is reported
        /// as DMTreeContextMenuStripNotExisted.
        /// </summary>
        public override PnPDataManagerContextMenuStrip GetContextMenuStrip(string modeId)
        {
            if (!ModeId_ContextMenuStrip.ContainsKey(modeId))
            {
                PnPDMException.ThrowException(PnPDMStatus.DMTreeContextMenuStripNotExisted);
            }

            return ModeId_ContextMenuStrip[modeId] as PnPDataManagerContextMenuStrip;
        }
        #endregion

        /// <summary>
        /// Must run before anything that uses MainFrame. Every mode in the frame's mode combo box
        /// is mapped to the frame's single built-in tree view. Ids already present in the static
        /// table, possibly from an earlier instance, keep their existing tree.
        /// </summary>
        internal protected void Initialize(Autodesk.ProcessPower.DataGrid.PnPDataGridMainFrame mainFrame)
        {
            MainFrame = mainFrame;
            foreach (object modeItem in mainFrame.ModeComboBox.Items)
            {
                Autodesk.ProcessPower.DataGrid.DataModeComboItem dmItem = modeItem as Autodesk.ProcessPower.DataGrid.DataModeComboItem;
                if (!ModeId_TreeViews.ContainsKey(dmItem.ModeId))
                    ModeId_TreeViews.Add(dmItem.ModeId, mainFrame.TreeViewControl.TreeView);
            }
        }

        /// <summary>
        /// Walks the path level by level, matching each name against node keys in the current
        /// collection and taking the first match. For example, ["Area","Line1"] finds the first
        /// root named Area, then its first child named Line1. Returns null for a null or empty
        /// path, an unknown mode or any missing level.
        /// </summary>
        protected TreeNode FindNode(string modeId, StringCollection nodeNames)
        {
            if (nodeNames == null)
            {
                return null;
            }

            TreeView tree = ModeId_TreeViews[modeId] as TreeView;

            if (tree == null)
            {
                return null;
            }

            TreeNodeCollection c = tree.Nodes;
            int index = 0;
            foreach (String name in nodeNames)
            {
                // The false argument limits the search to the current level, so a name found
                // deeper in the tree does not count.
                TreeNode[] nodes = c.Find(name, false);
                if (nodes.Length == 0)
                {
                    return null;
                }
                else
                {
                    if (nodeNames.Count == index + 1)
                    {// the last one                        
                        return nodes[0];
                    }
                    else
                    {
                        c = nodes[0].Nodes;
                    }
                }
                index++;
            }
            return null;
        }
        /// <summary>
        /// ThreeTable modes are ignored silently. A null or empty path clears the selection.
        /// </summary>
        protected void SetCurrentNode(string modeId, StringCollection nodeNames)
        {
            if (DataManager.DMModes.GetMode(modeId).ModeType == Mode.PnPModeType.ThreeTable)
            {
                return;
            }

            TreeView tree = ModeId_TreeViews[modeId] as TreeView;
            if (null == tree)
            {
                PnPDMException.ThrowException(PnPDMStatus.DMTreeNotExisted);
            }

            if (nodeNames == null || nodeNames.Count == 0)
            {
                tree.SelectedNode = null;
            }
            else
            {
                TreeNode node = FindNode(modeId, nodeNames);
                if (null == node)
                {
                    PnPDMException.ThrowException(PnPDMStatus.DMTreeNodeNotFound);
                }

                // Assigning the node that is already selected would not raise AfterSelect, so the
                // path is recorded and NodeBecameCurrent is fired here directly.
                if (tree.SelectedNode == node)
                {
                    PnPTagInfo pinfo = node.Tag as PnPTagInfo;
                    if (null != pinfo)
                    {
                        m_currentNode = pinfo.FullPath;
                    }

                    FireNodeBecameCurrent(new PnPNodeEventArgs(DataManager, node.Tag as PnPTagInfo));
                }
                else
                {
                    // Assigning a different node raises BeforeSelect and AfterSelect.
                    // OnNodeBeforeSelect then saves the grid state, and OnNodeBecomeCurrent
                    // records the path and fires the event.
                    tree.SelectedNode = node;
                }
            }
        }

        protected void SetCurrentNode(string modeId, PnPTagInfo nodeTag)
        {
            SetCurrentNode(modeId, nodeTag.FullPath);
        }

        /// <summary>
        /// Like the view-less updateTree, but the root node is chosen by the VIEWGUID stored in its
        /// tag, not by name. A view therefore owns exactly one root, and later paths for the same
        /// view are added under it.
        /// </summary>
        protected void updateTree(string modeId, string viewId, TreeView treeview, StringCollection nodeNames, int rowID)
        {
            PnPDataManagerMode mode = DataManager.DMModes.GetMode(modeId);
            TreeNodeCollection c = treeview.Nodes;

            // Looks only among the root nodes for one whose tag's VIEWGUID equals viewId, ignoring
            // case. It stays at -1 when no root belongs to this view yet.
            int exist_index = -1;
            for (int i = 0; i < c.Count; ++i)
            {
                TreeNode n = c[i];
                PnPTagInfo tag = n.Tag as PnPTagInfo;
                if (tag != null)
                {
                    string view_id = tag.GetData("VIEWGUID").ToString();
                    if (!string.IsNullOrEmpty(view_id))
                    {
                        if (string.Compare(view_id, viewId, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            exist_index = i;
                            break;
                        }
                    }
                }
            }

            int index = 0;

            StringCollection fullpath = new StringCollection();

            foreach (String name in nodeNames)
            {
                fullpath.Add(name);
                TreeNode node = null;
                TreeNode[] nodes = c.Find(name, false);

                // The first name in the path only matters when the view's root is created. An
                // existing root for the view is reused whatever its name.
                if (index == 0)
                {
                    // in one view, the root node just need to be added only one time
                    if (exist_index == -1)
                    {
                        node = c.Add(name);
                        node.Name = name;
                        // must use another object, do not use fullpath!
                        StringCollection path = new StringCollection();
                        // Each tag needs its own copy because fullpath keeps growing as the loop
                        // goes deeper. A shared collection would make every tag report the longest
                        // path.
                        foreach (string s in fullpath)
                        {
                            path.Add(s);
                        }
                        PnPTagInfo pinfo = new InternalPnPTagInfo(mode, path, node);
                        pinfo.SetData("VIEWGUID", viewId);
                        node.Tag = pinfo;

                        // NodeAdded fires only when the newly created node is the last one in the
                        // path. Intermediate nodes created on the way are added silently.
                        if (nodeNames.Count == index + 1)
                        {
                            FireNodeAdded(new PnPNodeEventArgs(DataManager, node.Tag as PnPTagInfo));
                        }
                    }
                    else
                    {// add into other node's sub node
                        node = c[exist_index];
                    }

                }
                else
                {
                    if (nodes.Length == 0)
                    {
                        node = c.Add(name);
                        node.Name = name;
                        StringCollection path = new StringCollection();// do not use fullpath, must use a new one
                        foreach (string s in fullpath)
                            path.Add(s);
                        node.Tag = new InternalPnPTagInfo(mode, path, node);

                        if (nodeNames.Count == index + 1)
                        {
                            FireNodeAdded(new PnPNodeEventArgs(DataManager, node.Tag as PnPTagInfo));
                        }
                    }
                    else
                    {
                        node = nodes[0];
                    }
                }

                // The row id is appended at every level of the path, to new and existing nodes
                // alike. For example, path [View, A, B] with rowID 7 adds 7 to the lists of View,
                // A and B. A negative id records nothing.
                if (null != node && rowID >= 0)
                {
                    (node.Tag as PnPTagInfo).ChildRowIDs.AddLast(rowID);
                }

                // Descends into the chosen node's children for the next name. An empty path leaves
                // the tree unchanged.
                c = node.Nodes;
                index++;
            }
        }

        /// <summary>
        /// no view
        /// </summary>
        protected void updateTree(string modeId, TreeView treeview, StringCollection nodeNames, int rowID)
        {
            // For each name in turn, reuses the first child with that key or creates one, so
            // calling it again with the same path adds no duplicates. Example: with Area already
            // present, [Area, Line1] creates only Line1 under it.
            PnPDataManagerMode mode = DataManager.DMModes.GetMode(modeId);
            TreeNodeCollection c = treeview.Nodes;
            int index = 0;

            StringCollection fullpath = new StringCollection();
            foreach (String name in nodeNames)
            {
                fullpath.Add(name);
                TreeNode node = null;
                TreeNode[] nodes = c.Find(name, false);

                if (nodes.Length == 0)
                {
                    node = c.Add(name);
                    node.Name = name;

                    // A fresh copy of the path so far, because fullpath keeps growing as the loop
                    // descends.
                    StringCollection path = new StringCollection();
                    foreach (string s in fullpath)
                        path.Add(s);
                    node.Tag = new InternalPnPTagInfo(mode, path, node);

                    // NodeAdded fires only when the created node is the final element of the path.
                    if (nodeNames.Count == index + 1)
                    {
                        FireNodeAdded(new PnPNodeEventArgs(DataManager, node.Tag as PnPTagInfo));
                    }
                }
                else
                {
                    node = nodes[0];
                }

                // Every node on the path, created or found, gets the row id appended. A negative
                // rowID skips this.
                if (null != node && rowID >= 0)
                {
                    (node.Tag as PnPTagInfo).ChildRowIDs.AddLast(rowID);
                }

                c = node.Nodes;
                index++;
            }
        }

        #region Event Handlers

        /// <summary>
        /// On a right click the node under the pointer is selected first, which raises the usual
        /// selection events, and then the tree's context menu is shown at the click point. Nothing
        /// happens when the tree has no context menu.
        /// </summary>
        protected void OnMouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (null == CurrentMode)
                {
                    return;
                }

                // The tree is taken from the current mode's table entry, not from sender.
                TreeView tree = ModeId_TreeViews[DataManager.DMModes.CurrentMode.ModeId] as TreeView;
                TreeViewHitTestInfo info = tree.HitTest(e.X, e.Y);
                if (tree.ContextMenuStrip != null)
                {
                    if (null != info.Node && info.Node != tree.SelectedNode)
                    {
                        tree.SelectedNode = info.Node;
                    }

                    tree.ContextMenuStrip.Show(tree, e.X, e.Y);
                }
            }
        }

        /// <summary>
        /// A left double click fires NodeDoubleClicked with the tag of the node under the pointer.
        /// That tag is null when the node has no PnPTagInfo, and clicks outside any node are
        /// ignored.
        /// </summary>
        private void treeview_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (null == CurrentMode)
                {
                    return;
                }

                TreeView tree = ModeId_TreeViews[DataManager.DMModes.CurrentMode.ModeId] as TreeView;
                TreeViewHitTestInfo info = tree.HitTest(e.X, e.Y);
                if (null != info && null != info.Node)
                {
                    FireNodeDoubleClicked(new PnPNodeEventArgs(DataManager, info.Node.Tag as PnPTagInfo));
                }
            }
        }

        /// <summary>
        /// The grid's state is saved before every selection change, including those caused by
        /// SetCurrentNode and right clicks.
        /// </summary>
        private void OnNodeBeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            MainFrame.SaveGridViewStatus();
        }

        /// <summary>
        /// A node without a PnPTagInfo, or no node at all, still fires NodeBecameCurrent with a
        /// null tag so listeners learn the selection is unusable. ThreeTable nodes fire nothing.
        /// </summary>
        protected void OnNodeBecomeCurrent(object sender, TreeViewEventArgs e)
        {
            PnPTagInfo pinfo = (null != e.Node) ? (e.Node.Tag as PnPTagInfo) : null;
            if (null == pinfo)
            {
                FireNodeBecameCurrent(new PnPNodeEventArgs(DataManager, pinfo));
                return;
            }

            if (pinfo.Mode.ModeType == Mode.PnPModeType.ThreeTable)
            {
                return;
            }

            // Recorded before the event fires, so the stored path is already up to date when
            // listeners run.
            m_currentNode = pinfo.FullPath;

            FireNodeBecameCurrent(new PnPNodeEventArgs(DataManager, e.Node.Tag as PnPTagInfo));
        }
        /// <summary>
        /// Collapse, expand and expanding events are forwarded only for tagged nodes outside
        /// ThreeTable modes.
        /// </summary>
        protected void OnNodeCollapsed(object sender, TreeViewEventArgs e)
        {
            PnPTagInfo pinfo = (null != e.Node) ? (e.Node.Tag as PnPTagInfo) : null;
            if (null == pinfo || pinfo.Mode.ModeType == Mode.PnPModeType.ThreeTable)
            {
                return;
            }

            FireNodeCollapsed(new PnPNodeEventArgs(DataManager, pinfo));
        }
        protected void OnNodeExpanded(object sender, TreeViewEventArgs e)
        {

            PnPTagInfo pinfo = (null != e.Node) ? (e.Node.Tag as PnPTagInfo) : null;
            if (null == pinfo || pinfo.Mode.ModeType == Mode.PnPModeType.ThreeTable)
            {
                return;
            }

            FireNodeExpanded(new PnPNodeEventArgs(DataManager, pinfo));
        }

        /// <summary>
        /// Runs before the node opens, so listeners can fill in child nodes before they are shown.
        /// </summary>
        private void OnNodeExpanding(object sender, TreeViewCancelEventArgs e)
        {
            PnPTagInfo pinfo = e.Node.Tag as PnPTagInfo;
            if (null == pinfo || pinfo.Mode.ModeType == Mode.PnPModeType.ThreeTable)
            {
                return;
            }

            FireNodeExpanding(new PnPNodeEventArgs(DataManager, pinfo));
        }

        #endregion
    }
}

using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Drawing;
using Autodesk.ProcessPower.DataLinks;

namespace Autodesk.ProcessPower.PnPDataManager
{
    /// <summary>
    ///     Controls and does all operations on the tree view 
    /// </summary>
    public abstract class PnPDataManagerTreeView
    {
        #region Class members

        // the manager this tree is a part of
        private PnPDataManager m_dm;

        #endregion Class members

        /// <summary>
        ///     Constructor the class object
        /// </summary>
        /// <param name="dm"> the manager this tree object belongs to </param>
        internal PnPDataManagerTreeView(PnPDataManager dm)
        {
            // The owner is stored once and never replaced, so every event this tree raises reports
            // the same manager as its sender.
            m_dm = dm;
        }

        /// <summary>
        ///     Get the DataManager that this object belongs to
        /// </summary>
        /// <returns>
        ///     The owner DataManager
        /// </returns>
        public PnPDataManager DataManager
        {
            // Subscribers receive this value as the event sender, not the tree view object itself.
            get { return m_dm; }
        }

        #region Events

        /// <summary>
        /// Raised through FireNodeBecameCurrent with DataManager as the sender; handlers that cast
        /// the sender to the tree view will fail.
        /// </summary>
        public event EventHandler<PnPNodeEventArgs> NodeBecomeCurrent;

        public event EventHandler<PnPNodeEventArgs> NodeRemoved;

        public event EventHandler<PnPNodeEventArgs> NodeAdded;

        public event EventHandler<PnPNodeEventArgs> NodeCollapsed;

        public event EventHandler<PnPNodeEventArgs> NodeExpanded;

        public event EventHandler<PnPNodeEventArgs> NodeExpanding;

        public event EventHandler<PnPNodeEventArgs> NodeDoubleClicked;

        /// <summary>
        /// Kept private behind explicit add and remove accessors so that only this class can test
        /// the handler list and invoke it.
        /// </summary>
        private event DataViewForTreeNodeNeededEventHandler m_DataViewNeeded;

        /// <summary>
        /// Handlers are called synchronously in order of subscription, with the manager as sender
        /// and the same args object shared by all of them.
        /// </summary>
        public event DataViewForTreeNodeNeededEventHandler DataViewNeeded
        {
            add { m_DataViewNeeded += value; }
            remove { m_DataViewNeeded -= value; }
        }

        private event TreeNodeNeededEventHandler m_TreeNodeNeeded;

        /// <summary>
        /// All handlers share one args object, so when several handlers fill it in, the last one to
        /// run decides what the caller reads back.
        /// </summary>
        public event TreeNodeNeededEventHandler TreeNodeNeeded
        {
            add { m_TreeNodeNeeded += value; }
            remove { m_TreeNodeNeeded -= value; }
        }

        private event ChildrenNodesNeededEventHandler m_ChildrenNodesNeeded;

        /// <summary>
        /// Raised only through FireChildrenNodesNeeded; with no subscriber the args come back
        /// untouched.
        /// </summary>
        public event ChildrenNodesNeededEventHandler ChildrenNodesNeeded
        {
            add { m_ChildrenNodesNeeded += value; }
            remove { m_ChildrenNodesNeeded -= value; }
        }

        /// <summary>
        /// The null-conditional invoke makes firing with no subscribers a no-op rather than a
        /// NullReferenceException.
        /// </summary>
        internal void FireNodeBecameCurrent(PnPNodeEventArgs e)
        {
            // The sender is the owning manager, so one handler can serve the tree, the grid and
            // the toolbars alike.
            NodeBecomeCurrent?.Invoke(DataManager, e);
        }

        internal void FireNodeRemoved(PnPNodeEventArgs args)
        {
            NodeRemoved?.Invoke(DataManager, args);
        }

        internal void FireNodeAdded(PnPNodeEventArgs args)
        {
            NodeAdded?.Invoke(DataManager, args);
        }

        internal void FireNodeDoubleClicked(PnPNodeEventArgs args)
        {
            NodeDoubleClicked?.Invoke(DataManager, args);
        }

        internal void FireNodeCollapsed(PnPNodeEventArgs args)
        {
            NodeCollapsed?.Invoke(DataManager, args);
        }

        internal void FireNodeExpanded(PnPNodeEventArgs args)
        {
            NodeExpanded?.Invoke(DataManager, args);
        }

        internal void FireNodeExpanding(PnPNodeEventArgs args)
        {
            // Fired before an expand completes, whereas NodeExpanded reports a finished one; the
            // two must not be swapped.
            NodeExpanding?.Invoke(DataManager, args);
        }

        /// <summary>
        /// When nothing is subscribed the args return unchanged, so the caller has to cope with a
        /// data view that was never supplied.
        /// </summary>
        internal void FireDataViewForTreeNodeNeeded(PnPDataManagerDataViewForTreeNodeNeededEventArgs args)
        {
            // This null check does the same work as the ?. operator used above; with no handler it
            // simply returns.
            if (m_DataViewNeeded != null)
                m_DataViewNeeded(DataManager, args);
        }

        /// <summary>
        /// The caller reads its result back from args after this returns, because handlers report
        /// only by changing args.
        /// </summary>
        internal void FireTreeNodeNeeded(PnPTreeTagInfoNeededEventArgs args)
        {
            if (m_TreeNodeNeeded != null)
                m_TreeNodeNeeded(DataManager, args);
        }

        /// <summary>
        /// Same pattern as the other request events: no subscriber means no children are added.
        /// </summary>
        internal void FireChildrenNodesNeeded(PnPChildrenNodesNeededEventArgs args)
        {
            if (m_ChildrenNodesNeeded != null)
                m_ChildrenNodesNeeded(DataManager, args);
        }

        #endregion Events

        #region Tree View Methods

        /// <summary>
        ///     This gets or sets the current tree node.  For a multi-level tree node, it is represented
        ///     by a list of string nodenames.
        /// </summary>
        /// <returns>
        ///     The current node string collection
        /// </returns>
        public abstract StringCollection CurrentNode { get; set; }

        /// <summary>
        /// This gets or sets the current tree node.  For a multi-level tree node, it is represented
        /// by a list of tags along the path of node hierarchy. Setting a null if you would like not 
        /// to have any current node in the data manager.
        /// </summary>
        /// <returns>
        ///     The current node tag information
        /// </returns>
        public abstract PnPTagInfo CurrentNodeTag { get; set; }

        /// <summary>
        ///     Ensure the specified node's visibility (ie. by bringing the node into the view)
        /// </summary>
        /// <param name="tinfo">
        ///     Node tag
        /// </param>
        public abstract void EnsureVisible(PnPTagInfo tinfo);

        /// <summary>
        ///     Add a node to the default tree view
        /// </summary>
        /// <param name="nodeNames">
        ///     The string name collection for the node group
        /// </param>
        /// <param name="rowID">
        ///     This indicates which row of the current data this node belongs.
        /// </param>
        /// <returns>
        ///     The tag info of the newly added node.
        /// </returns>
        public abstract PnPTagInfo AddNode(string modeId, StringCollection nodeNames, int rowID);

        /// <summary>
        ///     Add a node to the tree view with a specified view and model
        /// </summary>
        /// <param name="modelId">
        ///     The id pointing to the specific data model this tree is tied to
        /// </param>
        /// <param name="viewId">
        ///     The id pointing to the underlying data view (aka. data table) of the data model
        /// </param>
        /// <param name="nodeNames">
        ///     The string name collection for the node group
        /// </param>
        /// <param name="rowID">
        ///     This indicates which row of the current data this node belongs.
        /// </param>
        /// <returns>
        ///     The tag info of the newly added node.
        /// </returns>
        public abstract PnPTagInfo AddNode(string modeId, string viewId, StringCollection nodeNames, int rowID);

        /// <summary>
        ///     Add a child node under a pre-existing node from the default tree view
        /// </summary>
        /// <param name="modelId">
        ///     The id pointing to the data model to which the tree model is tied
        /// </param>
        /// <param name="nodeNames">
        ///     The string name collection for the parent node group
        /// </param>
        /// <param name="nodename">
        ///     The node name of a child node in the string name collection to which this child node will be appneded 
        /// </param>
        /// <returns>
        ///     The tag info of the newly added node
        /// </returns>
        public abstract PnPTagInfo AddChildNode(string modeId, StringCollection nodeNames, string nodename);
        /// <summary>
        /// Identifies the parent by its tag rather than by a path of node names.
        /// </summary>
        public abstract PnPTagInfo AddChildNode(string modeId, PnPTagInfo node, string nodename);
        /// <summary>
        /// Same as the overload above, but with separate display text for the new node.
        /// </summary>
        public abstract PnPTagInfo AddChildNode(string modeId, PnPTagInfo node, string nodename, string text);

        /// <summary>
        ///     Add a node under any context that a user has previous set by for instance
        ///     calling ExpandNode() or SetCurrentNode().
        /// </summary>
        /// <param name="nodeValues">
        ///     Single level node name
        /// </param>
        /// <param name="rowID">
        ///     This indicates which row of the current data this node belongs.
        /// </param>
        /// <returns>
        ///     The tag info of the newly added node
        /// </returns>
        public abstract PnPTagInfo AddNode(StringCollection nodeNames, int rowID);

        /// <summary>
        ///     Find a specific node starting from root for the default tree from the current tree view
        /// </summary>
        /// <param name="modelId">
        ///     The id pointing to the underlying data model which the tree model is tied to
        /// </param>
        /// <param name="nodeNames">
        ///     The node name string of a multi-leveled node. Each element of the is the name of level-i node
        /// </param>
        /// <returns>
        ///     The tag info for the node collection
        /// </returns>
        public abstract PnPTagInfo GetNodeTagInfo(String modeId, StringCollection nodeNames);

        /// <summary>
        ///     Get the information of all the children nodes under this node
        /// </summary>
        /// <param name="node">
        ///     The parent node
        /// </param>
        /// <returns>
        ///     The children info array
        /// </returns>
        public abstract PnPTagInfo[] GetChildrenNodes(PnPTagInfo node);

        /// <summary>
        ///     remove a node from the data manager tree
        /// </summary>
        /// <param name="modelId">
        ///     the data model for the tree
        /// </param>
        /// <param name="nodeNames">
        ///     the node names for a node in the tree
        /// </param>
        public abstract void RemoveNode(String modeId, StringCollection nodeNames);

        /// <summary>
        ///     remove a node from the default data manager tree
        /// </summary>
        /// <param name="nodeNames">
        ///     the node names for a node in the tree
        /// </param>
        public abstract void RemoveNode(StringCollection nodeNames);

        /// <summary>
        ///     Remove all children nodes under the parent node
        /// </summary>
        /// <param name="node">
        ///     The parent node whose children need to be removed
        /// </param>
        public abstract void RemoveChildrenNodes(PnPTagInfo node);

        /// <summary>
        ///     Reset the default tree view 
        /// </summary>
        public abstract void ClearCustomTreeView(string modeId);

        /// <summary>
        ///     Reset the default user-defined tree view
        /// </summary>
        public abstract void ClearCustomTreeView();

        /// <summary>
        ///     Reset the tree view for the given data model
        /// </summary>
        /// <param name="modeId">
        ///     The id pointing to the underlying model associated with the tree
        /// </param>
        public abstract void ClearTreeView(string modeId);

        /// <summary>
        ///     Reset the tree view for the default data model
        /// </summary>
        public abstract void ClearTreeView();

        /// <summary>
        ///     Create and append tree view to the default model and view with the default name within the parent window
        /// </summary>
        /// <param name="modelId">
        ///     The id pointing to the underlying model associated with this tree
        /// </param>
        public abstract void CreateAndAppendTreeView(string modeId);

        /// <summary>
        ///     Set a specified image list for the node images
        /// </summary>
        /// <param name="modelId">
        ///     The id pointing to the model associated with the tree
        /// </param>
        /// <param name="imageList">
        ///     Image list used for all nodes of the tree
        /// </param>
        public abstract void SetImageList(string modeId, ImageList imageList);

        /// <summary>
        ///     Set an image for the specified node
        /// </summary>
        /// <param name="modelId">
        ///     The id pointing to the underlying model associated with the tree
        /// </param>
        /// <param name="node">
        ///     The specified tree node
        /// </param>
        /// <param name="imageIndex">
        ///     Index value for the Image list
        /// </param>
        public abstract void SetNodeImage(string modeId, PnPTagInfo node, int imageIndex);

        /// <summary>
        ///     Remove a specified tree view
        /// </summary>
        /// <param name="modelId">
        ///     The id pointing to the underlying model associated with the tree that is about to be removed
        /// </param>
        public abstract void RemoveTreeView(string modeId);

        /// <summary>
        ///     Tell if a tree associated with a specified model id has been created
        /// </summary>
        /// <param name="modelId">
        ///     The id pointing to the underlying model associated with a tree that is about to be inspected
        /// </param>
        /// <returns>
        ///     bool value
        /// </returns>
        public abstract bool DoesTreeExist(string modeId);

        /// <summary>
        ///     Show the specified tree view 
        /// </summary>
        /// <param name="modelId">
        ///     The id pointing to the underlying model associated with a tree that is about to be displayed
        /// </param>
        public abstract void ShowTreeView(string modeId);

        /// <summary>
        ///     Show the default tree view
        /// </summary>
        public abstract void ShowTreeView();

        #endregion Tree View Methods

        /// <summary>
        /// Shows or hides the view type selector according to bVisible.
        /// </summary>
        public abstract void ShowViewType(bool bVisible);

        #region Expand Or Collapse Node Methods

        /// <summary>
        ///     Collapse a specified node of a tree specified by a model id
        /// </summary>
        /// <param name="modelId">
        ///     The id pointing to the data model to which the tree associates
        /// </param>
        /// <param name="nodeNames">
        ///     The string name collection of a node of the tree
        /// </param>
        /// <param name="ignoreChildren">
        ///     A bool value that indicates whether or not to ignore the collapsing request for a node's children
        /// </param>
        public abstract void Collapse(String modeId, StringCollection nodeNames, bool ignoreChildren);

        /// <summary>
        ///     Collapse all uppermost level nodes of the default tree
        /// </summary>
        public abstract void CollapseAll(String modeId);

        /// <summary>
        ///     Tell if all of the uppermost level nodes of a given tree are already expanded
        /// </summary>
        /// <param name="modelId">
        ///     The id pointing to the underlying data model to which the tree is tied
        /// </param>
        /// <returns>
        ///     A bool value
        /// </returns>
        public abstract bool IsAllExpanded(string modeId);

        /// <summary>
        ///     Expand all uppermost level nodes of a tree specifed by a tree object.
        /// </summary>
        public abstract void ExpandAll(String modeId);

        /// <summary>
        ///     Expand a specified node of the default tree
        /// </summary>
        /// <param name="modelId">
        ///     The id pointing to the underlying model associated with the tree
        /// </param>
        /// <param name="nodeNames">
        ///     The string name collection of a tree node
        /// </param>
        public abstract void Expand(String modeId, StringCollection nodeNames);
        /// <summary>
        /// Identifies the node by its tag instead of by a collection of names.
        /// </summary>
        public abstract void Expand(String modeId, PnPTagInfo names);

        #endregion Expand Or Collapse Node Methods

        #region Tree Context Menu Methods

        /// <summary>
        ///     Create a new context menu strip
        /// </summary>
        /// <returns>
        ///     A new context menu strip object
        /// </returns>
        public abstract PnPDataManagerContextMenuStrip NewContextMenuStrip();

        /// <summary>
        ///     Add a new context menu strip to the default data model
        /// </summary>
        public abstract void AddTreeContextMenuStrip(PnPDataManagerContextMenuStrip contextMenu);

        /// <summary>
        ///     Add a new context menu strip to a specified data model
        /// </summary>
        /// <param name="modelId">
        ///     The id pointing to the underlying model to which the tree belongs
        /// </param>
        public abstract void AddTreeContextMenuStrip(string modeId, PnPDataManagerContextMenuStrip contextMenu);

        /// <summary>
        ///     Get the current context menu object from the default data model and view
        /// </summary>
        /// <returns>
        ///     The default context menu strip object
        /// </returns>
        public abstract PnPDataManagerContextMenuStrip GetContextMenuStrip();

        /// <summary>
        ///     Get the current context menu object from a specified data model and view
        /// </summary>
        /// <param name="modelId">
        ///     The id pointing at the data model which the tree model references
        /// </param>
        /// <returns>
        ///     The context menu strip object associated with the tree
        /// </returns>
        public abstract PnPDataManagerContextMenuStrip GetContextMenuStrip(string modeId);

        #endregion Tree Context Menu Methods

    }

}

using System;
using System.Collections;

namespace MultiSelectTreeView
{
    /// <summary>
    /// Event arguments for TreeNodeItemSelected events.
    /// </summary>
    public class TVCItemSelectedArgs : EventArgs
    {
        private ArrayList mTreeNodes;

        /// <summary>
        /// Constructor.
        /// </summary>
        public TVCItemSelectedArgs(ArrayList treeNodes)
        {
            // The list is kept by reference, not copied, so later changes by the caller show
            // through TreeNodes.
            mTreeNodes = treeNodes;
        }

        /// <summary>
        /// Return all the selected treenodes.
        /// </summary>
        public ArrayList TreeNodes
        {
            get
            {
                return mTreeNodes;
            }
        }
    }
}

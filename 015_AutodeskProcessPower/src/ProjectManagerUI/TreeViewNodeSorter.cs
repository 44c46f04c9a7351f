/*
 * Orders tree nodes by their Text with an ordinal, case-sensitive comparison, for use as a node
 * sorter.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public class TreeViewNodeSorter : IComparer
    {
        /// <summary>
        /// Comparer for sorting based on text.
        /// </summary>
        public int Compare(Object x, Object y)
        {
            TreeNode tx;
            TreeNode ty;

            // A null argument also fails this type test and throws ArgumentException.
            if (x is TreeNode)
            {
                tx = (TreeNode)x;
            }
            else
            {
                throw new ArgumentException(LocalResources.IDS_EXCEPTION_OBJ_IS_NOT_TREENODE);
            }
            if (y is TreeNode)
            {
                ty = (TreeNode)y;
            }
            else
            {
                throw new ArgumentException(LocalResources.IDS_EXCEPTION_OBJ_IS_NOT_TREENODE);
            }

            // Ordinal order compares character codes, so "Zeta" sorts before "alpha".
            return (String.Compare(tx.Text, ty.Text, StringComparison.Ordinal));
        }
    }
}

/*
 * Wraps a TreeNode as a PnPTagInfo for a mode. Name and Text read and write the node, and Parent
 * climbs to the parent node and returns the PnPTagInfo stored in its Tag.
 */
using System.Drawing.Design;
using System.Windows.Forms;
using System.Collections.Specialized;

namespace Autodesk.ProcessPower.PnPDataManager
{
	internal class InternalPnPTagInfo : PnPTagInfo
	{
		private TreeNode m_node;

		//constructor
		internal InternalPnPTagInfo(PnPDataManagerMode mode, TreeNode node)
			: base(mode, null)
		{
			m_node = node;
		}

		//constructor
		internal InternalPnPTagInfo(PnPDataManagerMode mode, StringCollection nodepath, TreeNode node)
			: base(mode, nodepath)
		{
			m_node = node;
		}

		internal TreeNode Node
		{
			get
			{
				return m_node;
			}

			set
			{
				m_node = value;
			}
		}

		public override string Name
		{
			get
			{
				return m_node.Name;
			}
			set
			{
				m_node.Name = value;
			}
		}

		public override string Text
		{
			get
			{
				return m_node.Text;
			}
			set
			{
				m_node.Text = value;
			}
		}

		public override PnPTagInfo Parent
		{
			get
			{
				// A root node, or a parent whose Tag holds no PnPTagInfo, yields null.
				if (Node.Parent != null)
					return m_node.Parent.Tag as PnPTagInfo;
				else
					return null;
			}
		}

		public override bool IsVisible
		{
			get
			{
				// Only this member tolerates a missing node; Name and Text need one.
				if ( m_node == null )
				{
					return false;
				}
				return m_node.IsVisible;
			}
		}
	}
}

/*
 * Wraps one Windows Forms ToolStripItem as a PnPDataManagerContextMenuItem. Name, image, enabled
 * and visible state all read and write the item itself, and a click on the item is raised again
 * through FireClick with menu-strip args for the owning data manager.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Autodesk.ProcessPower.PnPDataManager
{
	internal class InternalPnPDataManagerContextMenuItem : PnPDataManagerContextMenuItem
	{
		private ToolStripItem m_item;

		internal InternalPnPDataManagerContextMenuItem(PnPDataManager dm, ToolStripItem item)
			: base(dm)
		{
			m_item = item;
			// Storing the adapter in Tag lets the strip map a ToolStripItem back to its adapter.
			m_item.Tag = this;
			item.Click += new EventHandler(item_Click);
		}
		public override string Name
		{
			get
			{
				return m_item.Name;
			}
			set
			{
				m_item.Name = value;
			}
		}

		public override Image Image
		{
			get
			{
				return m_item.Image;
			}
			set
			{
				m_item.Image = value;
			}
		}

		public override bool Enabled
		{
			get
			{
				return m_item.Enabled;
			}
			set
			{
				m_item.Enabled = value;
			}
		}

		public override bool Visible
		{
			get
			{
				return m_item.Visible;
			}
			set
			{
				m_item.Visible = value;
			}
		}

		private void item_Click(object sender, EventArgs e)
		{
			FireClick(new PnPDMMenuStripEventArgs(DataManager));
		}
	}
}

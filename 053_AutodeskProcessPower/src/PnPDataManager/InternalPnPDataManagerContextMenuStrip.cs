/*
 * Owns a ContextMenuStrip and exposes it through the PnPDataManagerContextMenuStrip API. Each
 * AddMenuItem overload creates a ToolStripMenuItem whose Name equals its text, appends it to the
 * strip and wraps it in an InternalPnPDataManagerContextMenuItem, which links itself through the
 * item's Tag. The string-keyed remove, enable and get methods find items by that name, while
 * GetMenuItem returns the adapter held in Tag. Opening of the strip is raised again through
 * FireOpening.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Autodesk.ProcessPower.PnPDataManager
{
	internal class InternalPnPDataManagerContextMenuStrip : PnPDataManagerContextMenuStrip
	{
		private ContextMenuStrip m_contextMenuStrip;

		public ContextMenuStrip ContextMenuStrip
		{
			get
			{
				return m_contextMenuStrip;
			}
		}

		internal InternalPnPDataManagerContextMenuStrip(PnPDataManager dm)
				: base(dm)
		{
			m_contextMenuStrip = new ContextMenuStrip();
			m_contextMenuStrip.Opening += new CancelEventHandler(contextMenuStrip_Opening);
		}

		// event handling of contextMenuStrip
		private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			FireOpening(new PnPDMMenuStripEventArgs(DataManager));
		}

		public override PnPDataManagerContextMenuItem AddMenuItem(string text, Image image, PnPDMMenuStripItemEventHandler OnClick)
		{
			// Empty or null text is reported as DMInvalidParameter, since the text doubles as the
			// lookup key.
			if (string.IsNullOrEmpty(text)) 
			{
				PnPDMException.ThrowException(PnPDMStatus.DMInvalidParameter);
			}

			// create a new menu item
			ToolStripMenuItem startMapItem = new ToolStripMenuItem(text, image);
			// Using the text as Name makes the item reachable by the string overloads. Two items
			// with the same text share a key, and those lookups act on the first one.
			startMapItem.Name = text;

			// add menu item to the context menu
			m_contextMenuStrip.Items.Add(startMapItem);

			// create menu item adapter
			InternalPnPDataManagerContextMenuItem item = new InternalPnPDataManagerContextMenuItem(base.DataManager, startMapItem);
			// attach event
			item.Click += OnClick;
			return item;
		}

		public override PnPDataManagerContextMenuItem AddMenuItem(string text, PnPDMMenuStripItemEventHandler OnClick)
		{
			if (string.IsNullOrEmpty(text)) 
			{
				PnPDMException.ThrowException(PnPDMStatus.DMInvalidParameter);
			}

			// create a new menu item
			ToolStripMenuItem startMapItem = new ToolStripMenuItem(text);
			startMapItem.Name = text;

			// add menu item to the context menu
			m_contextMenuStrip.Items.Add(startMapItem);

			// create menu item adapter
			InternalPnPDataManagerContextMenuItem item = new InternalPnPDataManagerContextMenuItem(base.DataManager, startMapItem);
			// attach event
			item.Click += OnClick;
			
			return item;
		}

		public override PnPDataManagerContextMenuItem AddMenuItem(string text)
		{
			if (string.IsNullOrEmpty(text)) 
			{
				PnPDMException.ThrowException(PnPDMStatus.DMInvalidParameter);
			}

			// create a new menu item
			ToolStripMenuItem startMapItem = new ToolStripMenuItem(text);
			startMapItem.Name = text;

			// add menu item to the context menu
			m_contextMenuStrip.Items.Add(startMapItem);

			// create menu item adapter
			InternalPnPDataManagerContextMenuItem item = new InternalPnPDataManagerContextMenuItem(DataManager, startMapItem);
			
			// No handler is attached here; subscribe to the returned item's Click later.
			return item;
		}

		public override PnPDataManagerContextMenuItem AddSeparator()
		{
			ToolStripSeparator separator = new ToolStripSeparator();
			// Separators get an adapter too, so every item added through this class has a Tag that
			// GetMenuItem can read.
			this.m_contextMenuStrip.Items.Add(separator);
			// create menu item adapter
			return new InternalPnPDataManagerContextMenuItem(DataManager, separator);
		}

		public override void RemoveContextMenuItem(string itemKey)
		{
			// Key matching is case-insensitive, and a key with no match removes nothing.
			m_contextMenuStrip.Items.RemoveByKey(itemKey);
		}

		public override void RemoveContextMenuItem(int index)
		{
			m_contextMenuStrip.Items.RemoveAt(index);
		}

		public override void EnableMenuItem(string itemKey, bool enable)
		{
			// Find with true also searches submenus. Only the first match is changed, and no match
			// leaves everything as it is.
			ToolStripItem[] items = this.m_contextMenuStrip.Items.Find(itemKey, true);
			if ( items.Length > 0 )
			{
				items[0].Enabled = enable;
			}
		}

		public override void EnableMenuItem(int index, bool enable)
		{
			this.m_contextMenuStrip.Items[index].Enabled = enable;
		}

		public override PnPDataManagerContextMenuItem GetMenuItem(int index)
		{
			// Returns null if the item's Tag holds no adapter, as for items added to the strip
			// other than through this class.
			return m_contextMenuStrip.Items[index].Tag as PnPDataManagerContextMenuItem;
		}

		public override PnPDataManagerContextMenuItem GetMenuItem(string name)
		{
			return m_contextMenuStrip.Items[name].Tag as PnPDataManagerContextMenuItem;
		}
	}
}

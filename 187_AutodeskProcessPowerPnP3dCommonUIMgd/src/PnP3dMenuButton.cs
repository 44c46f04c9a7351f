using System.Collections;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnP3dCommonUIMgd
{
    /// <summary>
    /// A button that drops down a menu of items and shows the chosen one, used like a combo box: Items, SelectedIndex,
    /// SelectedItem and SelectionChangeCommitted. A menu item's Tag is the item it chooses.
    /// </summary>
    public class PnP3dMenuButton : Button
    {
        protected ContextMenuStrip m_Menu;
        protected object m_selectedItem;
        private readonly ArrayList m_items = new ArrayList();

        public event EventHandler SelectionChangeCommitted;

        public IList Items
        {
            get { return m_items; }
        }

        public virtual object SelectedItem
        {
            get { return m_selectedItem; }
            set
            {
                m_selectedItem = value;
                Text = value == null ? string.Empty : value.ToString();
                OnSelectionChangeCommitted();
            }
        }

        public int SelectedIndex
        {
            get { return m_selectedItem == null ? -1 : m_items.IndexOf(m_selectedItem); }
            set { SelectedItem = value < 0 || value >= m_items.Count ? null : m_items[value]; }
        }

        protected void OnSelectionChangeCommitted()
        {
            SelectionChangeCommitted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>A menu item that carries an item in its Tag chooses it.</summary>
        protected void m_Menu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem.Tag != null)
            {
                SelectedItem = e.ClickedItem.Tag;
            }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (m_Menu != null)
            {
                m_Menu.Show(this, 0, Height);
            }
        }
    }
}

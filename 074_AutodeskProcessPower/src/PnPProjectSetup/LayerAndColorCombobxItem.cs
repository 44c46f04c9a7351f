/*
 * Supplies the text a combo box shows for one entry, widening it to the internal name followed by
 * the display name when another entry in the same box matches it under Equals but has a different
 * internal name.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    internal class LayerAndColorCombobxItem : listboxItem
    {
        private ComboBox m_container;
        public LayerAndColorCombobxItem(ComboBox container, string sDisplay, string sInternalName)
            : base(sDisplay, sInternalName)
        {
            m_container = container;
        }
        public override string ToString()
        {
            string itemStr = m_displayName;
            // With no container there is nothing to compare against, so the display name is
            // returned unchanged.
            if (m_container == null)
            {
                return itemStr;
            }
            foreach (var item in m_container.Items)
            {
                //If another item in the container has the same string, use [IntName + " - " + DisplayName]
                var lbItem = item as listboxItem;
                if (lbItem == null || Equals(lbItem) == false || string.Equals(m_internalName, lbItem.m_internalName)) continue;
                // An empty display name keeps the plain text even when a clash is found, and the
                // loop stops at the first clash either way.
                if (string.IsNullOrEmpty(m_displayName) == false)
                {
                    itemStr = m_internalName + " - " + m_displayName;
                }
                break;
            }
            return itemStr;
        }
    }
}

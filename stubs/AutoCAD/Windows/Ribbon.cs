// Stand-in for the CAD host's ribbon (Autodesk.Windows.ComponentManager / RibbonControl / RibbonTab / RibbonItem):
// a plain tree of tabs holding items, found by id; the host has no ribbon until one is set.
using System.Collections.Generic;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        public static RibbonControl Ribbon { get; set; }
    }

    public class RibbonItem
    {
        public string Id { get; set; }
        public bool IsEnabled { get; set; } = true;
    }

    public class RibbonTab
    {
        public string Id { get; set; }
        public List<RibbonItem> Items { get; } = new List<RibbonItem>();

        public RibbonItem FindItem(string id, bool searchInSubPanels) => Items.Find(item => item.Id == id);
    }

    public class RibbonControl
    {
        public List<RibbonTab> Tabs { get; } = new List<RibbonTab>();
        public RibbonTab ActiveTab { get; set; }

        public RibbonTab FindTab(string id) => Tabs.Find(tab => tab.Id == id);

        public RibbonItem FindItem(string id, bool searchActiveTabOnly, bool searchInSubPanels)
        {
            foreach (RibbonTab tab in searchActiveTabOnly && ActiveTab != null ? new List<RibbonTab> { ActiveTab } : Tabs)
            {
                RibbonItem item = tab.FindItem(id, searchInSubPanels);
                if (item != null)
                    return item;
            }
            return null;
        }
    }
}

// Stand-in for the CAD host's ribbon (Autodesk.Windows.ComponentManager / RibbonControl / RibbonTab / RibbonItem):
// a plain tree of tabs holding items and panels, found by id; the host has no ribbon until one is set.
using System.Collections.Generic;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        public static RibbonControl Ribbon { get; set; }
        public static InfoToolbar InfoCenterToolBar { get; set; }
    }

    public class RibbonItem : System.ComponentModel.INotifyPropertyChanged
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsEnabled { get; set; } = true;
        public double MinWidth { get; set; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised once the item is set up in a ribbon (the stand-in shows no ribbon).</summary>
        public event EventHandler Initialized;

        protected void NotifyPropertyChanged(string propertyName) =>
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }

    public class RibbonTab
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public List<RibbonItem> Items { get; } = new List<RibbonItem>();
        public List<RibbonPanel> Panels { get; } = new List<RibbonPanel>();

        public RibbonItem FindItem(string id, bool searchInSubPanels) => Items.Find(item => item.Id == id);
    }

    public class RibbonControl
    {
        public List<RibbonTab> Tabs { get; } = new List<RibbonTab>();
        public RibbonTab ActiveTab { get; set; }

        public RibbonTab FindTab(string id) => Tabs.Find(tab => tab.Id == id);

        public RibbonPanel FindPanel(string id, bool searchActiveTabOnly) =>
            (searchActiveTabOnly && ActiveTab != null ? new List<RibbonTab> { ActiveTab } : Tabs).SelectMany(tab => tab.Panels).FirstOrDefault(panel => panel.Id == id);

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

/*
 * Exposes the items of a grouped ItemsControl to UI Automation. The control swaps in
 * GenericAutomationPeer, which builds its child list by walking the visual tree. Each GroupItem
 * gets another GenericAutomationPeer, so its own children are walked the same way, and other
 * elements get their standard peer.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    public class AutomatedItemsControl_Grouped : ItemsControl
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new GenericAutomationPeer(this);
        }
    }

    public class GenericAutomationPeer : UIElementAutomationPeer
    {
        public GenericAutomationPeer(UIElement owner) : base(owner)
        {
        }

        protected override System.Collections.Generic.List<AutomationPeer> GetChildrenCore()
        {
            List<AutomationPeer> children = base.GetChildrenCore(); // Check even though it's usually null.
            if (children == null)
                children = new List<AutomationPeer>();

            GetChildPeers(Owner, children);

            return children;
        }

        /// <summary>
        /// Depth-first walk in visual child order. An element that yields no peer is stepped over
        /// and its descendants are searched instead, so peers nested inside plain layout elements
        /// are still found and added flat to the same list.
        /// </summary>
        private void GetChildPeers(UIElement element, List<AutomationPeer> list)
        {
            int childCount = VisualTreeHelper.GetChildrenCount(element);
            if (childCount == 0)
                return;

            for (int i = 0; i < childCount; ++i)
            {
                UIElement child = VisualTreeHelper.GetChild(element, i) as UIElement;
                if (child != null)
                {
                    AutomationPeer peer;
                    // Giving a GroupItem this peer type means its contents are collected by this
                    // same walk rather than by the default peer.
                    if (child is GroupItem)
                    {
                        peer = new GenericAutomationPeer(child); // Use the "any" type for GroupItem.
                    }
                    else
                    {
                        peer = UIElementAutomationPeer.CreatePeerForElement(child);
                    }
                    if (peer != null)
                        list.Add(peer);
                    else
                        GetChildPeers(child, list);
                }
            }
        }
    }
}

/*
 * Header control of a CollapsiblePanel that hides and restores its sibling children. Collapse
 * remembers each sibling's visibility and the panel's largest expanded height, then shrinks the
 * panel to the header; expanding restores both and clears the cache. The toggle button flips the
 * panel's IsCollapsible before calling Collapse, and the right button raises the panel's Clicked
 * event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// Interaction logic for CollapsiblePanelTop.xaml
    /// </summary>
    public partial class CollapsiblePanelTop: UserControl
    {
        /// <summary>
        /// Visibility each sibling had before the first collapse, kept across repeated collapses
        /// until the panel expands.
        /// </summary>
        private Dictionary<UIElement, Visibility> _visibilityCache = new Dictionary<UIElement, Visibility>();
        private double parentHeight;
        public CollapsiblePanelTop()
        {
            this.InitializeComponent();
        }

        public RoutedEventHandler ClickCallback { get; set; }

        public void Collapse(bool isCollapse)
        {
            var collapsiblePanel = this.Parent as CollapsiblePanel;
            if (collapsiblePanel == null)
            {
                throw new Exception("Not CollapsiablePanel");
            }
            
            foreach (UIElement item in collapsiblePanel.Children)
            {
                if (item != this)
                {
                    if (isCollapse)
                    {
                        // Recording only the first time keeps the original visibility when
                        // Collapse(true) runs again from ArrangeOverride.
                        if(!_visibilityCache.ContainsKey(item))
                        {
                            _visibilityCache.Add(item, item.Visibility);
                        }
                        item.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        // Expects every sibling to have been cached by an earlier collapse.
                        item.Visibility = _visibilityCache[item];
                    }
                }   
            }
            if (isCollapse)
            {
                // Keeps the largest expanded height seen, e.g. 200 then 150 stays 200.
                parentHeight = Math.Max(collapsiblePanel.Size.Height, parentHeight);
                collapsiblePanel.Height = this.ActualHeight;
            }
            else
            {
                // Zero means no expanded height was recorded, so the header's height is used.
                collapsiblePanel.Height = parentHeight == 0? this.ActualHeight : parentHeight;
                _visibilityCache.Clear();
            }

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            CollapsiblePanel c = this.DataContext as CollapsiblePanel;
            c.IsCollapsible = !c.IsCollapsible;

            Collapse(c.IsCollapsible);
        }

        private void RightButton_Click(object sender, RoutedEventArgs e)
        {
            var collapsiblePanel = this.DataContext as CollapsiblePanel;
            if (collapsiblePanel != null)
            {
                RaiseEvent(new RoutedEventArgs(CollapsiblePanel.ClickedEvent, collapsiblePanel));
            }
        }
    }

}

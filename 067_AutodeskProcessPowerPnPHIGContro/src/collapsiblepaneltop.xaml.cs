/*
 * Header control of a CollapsiblePanel. Its collapse button toggles the panel's IsCollapsible flag
 * and hides or restores the sibling children, and its right button raises the panel's Clicked
 * event. Collapse records each sibling's visibility and the expanded panel height before hiding,
 * then restores both on expand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace Autodesk.ProcessPower.PnPHIGControls
{
    /// <summary>
    /// CollapsiblePanelTop.xaml 的交互逻辑
    /// </summary>
    public partial class CollapsiblePanelTop : UserControl
    {
        private double parentHeight = 0;
        /// <summary>
        /// Holds each sibling's visibility from before collapsing. Repeated collapses keep the
        /// first recorded value, and the cache is emptied after an expand.
        /// </summary>
        private Dictionary<UIElement, Visibility> _visibilityCache = new Dictionary<UIElement, Visibility>();

        public CollapsiblePanelTop()
        {
            InitializeComponent();
        }

        public void Collapse(bool isCollapse)
        {
            // The header must be a direct child of a CollapsiblePanel, or an exception is thrown.
            CollapsiblePanel parent = (this.Parent as CollapsiblePanel) ?? throw new Exception("Not CollapsiablePanel");

            foreach (var control in parent.Children)
            {
                if (control != this)
                {
                    if (isCollapse)
                    {
                        if (!_visibilityCache.ContainsKey((control as UIElement)))
                        {
                            _visibilityCache.Add((control as UIElement), (control as UIElement).Visibility);
                        }
                        (control as UIElement).Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        (control as UIElement).Visibility = _visibilityCache[(control as UIElement)];
                    }
                }
            }
            if (isCollapse)
            {
                // Keeps the largest expanded height seen. Arrange calls Collapse again after the
                // children are hidden, and Size then shrinks to the header alone.
                parentHeight = Math.Max(parent.Size.Height, parentHeight);
                parent.Height = this.ActualHeight;
            }
            else
            {
                // With no recorded height, as when the panel was never collapsed, the panel
                // shrinks to the header's height.
                parent.Height = parentHeight == 0 ? this.ActualHeight : parentHeight;
                _visibilityCache.Clear();
            }


        }
        public RoutedEventHandler ClickCallback { get; set; }

        /**
        this is the button in the HIG's collapsible panel that occurs on the HIG page
        **/
        private void Button_Click(object sender, RoutedEventArgs e)
        {

            CollapsiblePanel parent = this.DataContext as CollapsiblePanel;
            parent.IsCollapsible = !parent.IsCollapsible;
            this.Collapse(parent.IsCollapsible);

        }

        /**
        this is the button that is in the part manager and anything else
        that uses a CollapsiblePanel... it can assume 3 styles as defined in
        the enum CollapsiblePanelRightButtonStyle: Plus, Editor, Property
        **/
        private void RightButton_Click(object sender, RoutedEventArgs e)
        {
            CollapsiblePanel parent = this.DataContext as CollapsiblePanel; ;
            if (parent != null)
            {
                this.RaiseEvent(new RoutedEventArgs(CollapsiblePanel.ClickedEvent, parent));
            }
        }

    }
}

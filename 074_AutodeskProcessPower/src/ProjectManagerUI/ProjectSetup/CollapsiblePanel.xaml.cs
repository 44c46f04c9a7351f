/*
 * Vertical stacking panel whose first child is a generated header that can fold the rest of the
 * panel away. EndInit creates the CollapsiblePanelTop, makes this panel its DataContext and
 * inserts it at index 0, so layout places it on top. Measure and arrange stack children by height,
 * counting a text box's full extent height, and arrange records the expanded size in Size. When
 * IsCollapsible is true, arrange asks the header to collapse, which hides the other children and
 * shrinks Height to the header; otherwise Height becomes the stacked total.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public enum CollapsiblePanelRightButtonStyle
    {
        Default,
        Plus,
        Editor,
        Property,
    }
    public class CollapsiblePanel: Panel
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(CollapsiblePanel), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty SpecialToolTipHeaderProperty = DependencyProperty.Register("SpecialToolTipHeader", typeof(string), typeof(CollapsiblePanel), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty SpecialTooltipProperty = DependencyProperty.Register("SpecialTooltip", typeof(string), typeof(CollapsiblePanel), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty IsCollapsibleProperty = DependencyProperty.Register("IsCollapsible", typeof(bool), typeof(CollapsiblePanel), new PropertyMetadata(false));

        public static readonly DependencyProperty RightButtonWidthProperty = DependencyProperty.Register("RightButtonWidth", typeof(int), typeof(CollapsiblePanel), new PropertyMetadata(50));

        public static readonly DependencyProperty RightButtonHeightProperty = DependencyProperty.Register("RightButtonHeight", typeof(int), typeof(CollapsiblePanel), new PropertyMetadata(16));

        /// <summary>
        /// With null metadata the default is the enum's zero value, Default, which the style
        /// converter maps to its default style.
        /// </summary>
        public static readonly DependencyProperty RightButtonStyleProperty = DependencyProperty.Register("RightButtonStyle", typeof(CollapsiblePanelRightButtonStyle), typeof(CollapsiblePanel), null);

        /// <summary>
        /// Assigned only in EndInit, yet both layout overrides use it, so layout relies on EndInit
        /// having run.
        /// </summary>
        private CollapsiblePanelTop _header;

        /// <summary>
        /// Expanded size from the last arrange pass, read by the header to remember the height to
        /// restore.
        /// </summary>
        private Size _size;

        public CollapsiblePanel()
        {
            ScrollViewer.SetHorizontalScrollBarVisibility(this, ScrollBarVisibility.Disabled);
        }

        public override void EndInit()
        {
            _header = new CollapsiblePanelTop
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Right,
                DataContext = this,
            };

            // Index 0 puts the header first in Children, so both layout passes place it at the
            // top.
            this.Children.Insert(0, _header);

            base.EndInit();
        }

        public CollapsiblePanelTop Header => _header;

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string SpecialToolTipHeader
        {
            get => (string)GetValue(SpecialToolTipHeaderProperty);
            set => SetValue(SpecialToolTipHeaderProperty, value);
        }

        public string SpecialTooltip
        {
            get => (string)GetValue(SpecialTooltipProperty);
            set => SetValue(SpecialTooltipProperty, value);
        }

        public bool IsCollapsible
        {
            get => (bool)GetValue(IsCollapsibleProperty);
            set => SetValue(IsCollapsibleProperty, value);
        }

        public int RightButtonWidth
        {
            get => (int)GetValue(RightButtonWidthProperty);
            set => SetValue(RightButtonWidthProperty, value);
        }

        public int RightButtonHeight
        {
            get => (int)GetValue(RightButtonHeightProperty);
            set => SetValue(RightButtonHeightProperty, value);
        }

        public CollapsiblePanelRightButtonStyle RightButtonStyle
        {
            get => (CollapsiblePanelRightButtonStyle)GetValue(RightButtonStyleProperty);
            set => SetValue(RightButtonStyleProperty, value);
        }

        /// <summary>
        /// Raised by the header's right button with this panel as source, then bubbles up from the
        /// panel.
        /// </summary>
        public static readonly RoutedEvent ClickedEvent = EventManager.RegisterRoutedEvent("Clicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CollapsiblePanel));

        public event RoutedEventHandler Clicked
        {
            add { this.AddHandler(CollapsiblePanel.ClickedEvent, value); }
            remove { this.RemoveHandler(CollapsiblePanel.ClickedEvent, value); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            _header.Width = availableSize.Width;
            Size size = new Size();
            foreach (UIElement child in this.Children)
            {
                child.Measure(availableSize);
                size.Width = System.Math.Max(size.Width, child.DesiredSize.Width);
                double height = child.DesiredSize.Height;
                if (child is TextBoxBase)
                {
                    var box = child as TextBoxBase;
                    // A text box can report content taller than its desired size; ExtentHeight
                    // makes the panel reserve room for the whole text.
                    height = System.Math.Max(child.DesiredSize.Height, box.ExtentHeight);
                }
                // When the running height is zero, Math.Max(0, height) equals height, so each
                // branch adds the child's height; a 24 header and an 80 text box give 104.
                size.Height += size.Height == 0? System.Math.Max(size.Height, height): height;
            }

            return size;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _size = new Size();
            foreach (UIElement child in this.Children)
            {
                // Each child gets the full final width and its desired height, placed below the
                // height already used.
                child.Arrange(new Rect(0, _size.Height, finalSize.Width, child.DesiredSize.Height));
                _size.Width = System.Math.Max(_size.Width, child.DesiredSize.Width);
                double height = child.DesiredSize.Height;
                if (child is TextBoxBase)
                {
                    var box = child as TextBoxBase;
                    height = System.Math.Max(child.DesiredSize.Height, box.ExtentHeight);
                }
                // The offset grows by the extent height rather than the desired height, so a long
                // text box pushes later children down by its full text.
                _size.Height += height;
            }

            // IsCollapsible holds the collapsed state toggled by the header; collapsing on every
            // arrange keeps the other children hidden after relayout.
            if (IsCollapsible)
            {
                _header.Collapse(IsCollapsible);
            }
            else
            {
                this.Height = _size.Height;
            }

            // The returned height is the panel's own Height, collapsed or stacked, not the size
            // offered by the parent.
            finalSize.Height = this.Height;
            return finalSize;
        }

        public Size Size => _size;
    }
}

/*
 * Stacks its children vertically under a CollapsiblePanelTop header, which it creates and inserts
 * as the first child when initialization ends. Layout gives each child its desired height, or a
 * text box's larger extent height, and keeps the arranged total in Size. While IsCollapsible is
 * true, each arrange pass asks the header to hide the other children and shrink the panel;
 * otherwise Height becomes the arranged total. The header's right button raises the bubbling
 * Clicked event.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.PnPHIGControls
{
    public class CollapsiblePanel : Panel
    {
        /// <summary>
        /// Measure and arrange rely on this header, which exists only after EndInit has run, as it
        /// does when the panel is loaded from XAML.
        /// </summary>
        private CollapsiblePanelTop _header;
        /// <summary>
        /// Total of child heights from the last arrange pass, exposed through Size; the header
        /// reads it to remember the expanded height.
        /// </summary>
        private Size _size;
        #region Public Properties

        #region DependencyProperty

        public static readonly DependencyProperty TitleProperty =
         DependencyProperty.Register("Title", typeof(string), typeof(CollapsiblePanel),
             new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty SpecialToolTipHeaderProperty =
         DependencyProperty.Register("SpecialToolTipHeader", typeof(string), typeof(CollapsiblePanel),
             new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty SpecialTooltipProperty =
          DependencyProperty.Register("SpecialTooltip", typeof(string), typeof(CollapsiblePanel),
              new PropertyMetadata(string.Empty));

        /// <summary>
        /// This flag holds the current collapsed state: the header button toggles it, and arrange
        /// collapses the panel while it is true.
        /// </summary>
        public static readonly DependencyProperty IsCollapsibleProperty =
        DependencyProperty.Register("IsCollapsible", typeof(bool), typeof(CollapsiblePanel),
           new PropertyMetadata(false));

        public static readonly DependencyProperty RightButtonWidthProperty =
          DependencyProperty.Register("RightButtonWidth", typeof(int), typeof(CollapsiblePanel),
         new PropertyMetadata(50));

        public static readonly DependencyProperty RightButtonHeightProperty =
        DependencyProperty.Register("RightButtonHeight", typeof(int), typeof(CollapsiblePanel),
         new PropertyMetadata(16));

        public static readonly DependencyProperty RightButtonStyleProperty =
     DependencyProperty.Register("RightButtonStyle", typeof(CollapsiblePanelRightButtonStyle), typeof(CollapsiblePanel),
         new PropertyMetadata());

        /// <summary>
        /// Raised by the header's right button with the panel as source, so handlers can sit on the
        /// panel or on any ancestor.
        /// </summary>
        public static readonly RoutedEvent ClickedEvent =
       EventManager.RegisterRoutedEvent("Clicked",
       RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CollapsiblePanel));

        #endregion

        public CollapsiblePanel()
        {
            ScrollViewer.SetHorizontalScrollBarVisibility(this, ScrollBarVisibility.Disabled);
        }




        public override void EndInit()
        {
            _header = new CollapsiblePanelTop()
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                DataContext = this
            };
            // Index 0 puts the header first, so it is laid out at the top above the content.
            Children.Insert(0,_header);

            base.EndInit();
        }

        public CollapsiblePanelTop Header { get { return _header; } }

        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        public string SpecialToolTipHeader
        {
            get { return (string)GetValue(SpecialToolTipHeaderProperty); }
            set { SetValue(SpecialToolTipHeaderProperty, value); }
        }

        public string SpecialTooltip
        {
            get { return (string)GetValue(SpecialTooltipProperty); }
            set { SetValue(SpecialTooltipProperty, value); }
        }

        public bool IsCollapsible
        {
            get
            {
                return (bool)GetValue(IsCollapsibleProperty);
            }
            set
            {
                SetValue(IsCollapsibleProperty, value);
            }
        }

        public int RightButtonWidth
        {
            get { return (int)GetValue(RightButtonWidthProperty); }
            set { SetValue(RightButtonWidthProperty, value); }
        }

        public int RightButtonHeight
        {
            get { return (int)GetValue(RightButtonHeightProperty); }
            set { SetValue(RightButtonHeightProperty, value); }
        }

        public CollapsiblePanelRightButtonStyle RightButtonStyle
        {
            get { return (CollapsiblePanelRightButtonStyle)GetValue(RightButtonStyleProperty); }
            set { SetValue(RightButtonStyleProperty, value); }
        }

        public event RoutedEventHandler Clicked
        {
            add { AddHandler(ClickedEvent, value); }
            remove { RemoveHandler(ClickedEvent, value); }
        }

        #endregion
        protected override Size MeasureOverride(Size availableSize)
        {
            // Under infinite width the header sizes to its content; otherwise it spans the offered
            // width.
            _header.Width= double.IsInfinity(availableSize.Width) ? double.NaN : availableSize.Width;
            Size size = new Size(0, 0);

            foreach (UIElement child in Children)
            {
                child.Measure(availableSize);
                size.Width = Math.Max(size.Width, child.DesiredSize.Width);
                var h = child.DesiredSize.Height;
                if (child is System.Windows.Controls.Primitives.TextBoxBase textBox)
                {
                    // A text box whose content extends beyond its desired height contributes its
                    // extent height instead. Example: desired height 20 and extent 60 add 60.
                    h = Math.Max(child.DesiredSize.Height, textBox.ExtentHeight);
                }
                size.Height += (size.Height == 0) ? Math.Max(size.Height, h) : h;
                
            }
            return size;
        }
        protected override Size ArrangeOverride(Size finalSize)
        {
            _size = new Size(0, 0);

            foreach (UIElement child in Children)
            {

                // Each child is placed at the running height with the full final width but only
                // its desired height, while the offset advances by the possibly larger extent
                // height.
                child.Arrange(new Rect(0, _size.Height, finalSize.Width, child.DesiredSize.Height));
                _size.Width = Math.Max(_size.Width, child.DesiredSize.Width);

                var h= child.DesiredSize.Height;
                if (child is System.Windows.Controls.Primitives.TextBoxBase textBox)
                {
                    h = Math.Max(child.DesiredSize.Height, textBox.ExtentHeight);
                }
                _size.Height += h;
            }

            // While collapsed, Collapse runs on every arrange pass, hiding the other children and
            // setting Height to the header's height.
            if (IsCollapsible)
            {
                _header.Collapse(IsCollapsible);
            }
            else
            {
                Height = _size.Height;
            }
            // The reported size is the panel's own Height, set by either branch above, not the
            // space offered.
            finalSize.Height = Height;
            return finalSize;
        }

        public Size Size => _size;
    }

}

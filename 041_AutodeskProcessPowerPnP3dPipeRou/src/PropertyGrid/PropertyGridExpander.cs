using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Collections.ObjectModel;

namespace Autodesk.ProcessPower.PnP3dPipeRoutingUI.PropertyGrid
{
    // The Elements collection is treated as the child content of this object
    [ContentProperty("Elements")]
    public class PropertyGridExpander : ContentControl
    {
        /// <summary>
        /// Registered without a default; the constructor gives each instance its own collection, so
        /// children declared in markup never land in a list shared between instances.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ElementsProperty =
            System.Windows.DependencyProperty.Register("Elements", typeof(Collection<UIElement>), typeof(PropertyGridExpander), new FrameworkPropertyMetadata());

        public PropertyGridExpander()
        {
            PropertyGridBase propertyGridBase = new PropertyGridBase();
            
            this.Content = propertyGridBase;

            this.SetValue(ElementsProperty, new Collection<UIElement>());
        }

        /// <summary>
        /// The grid is rebuilt on every measure pass, so its rows and columns always follow the
        /// current contents of Elements.
        /// </summary>
        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            PropertyGridBase propertyGridBase = this.Content as PropertyGridBase;

            Grid grid = propertyGridBase.m_Grid;

            // Clear the children and row definitions.
            grid.Children.Clear();
            // Clearing first lets the same elements be re-added on the next pass without still
            // being children of the grid.
            grid.RowDefinitions.Clear();

            // A key missing from the resources gives a null style here.
            Style labelStyle = propertyGridBase.TryFindResource("PropLabelStyle") as Style;
            Style comboStyle = propertyGridBase.TryFindResource("PropValueComboBoxStyle") as Style;
            Style textStyle = propertyGridBase.TryFindResource("PropValueTextBoxStyle") as Style;
            Style checkStyle = propertyGridBase.TryFindResource("PropValueCheckBoxStyle") as Style;

            // Start our row and column values 0.
            int column = 0;
            int row = 0;

            // Iterate over the view's Elements collection and add a new row to our 
            // root Grid for every two elements in the source.
            foreach (UIElement element in this.Elements)
            {
                // Add a new row to the grid when this element starts one.
                if (column == 0)
                {
                    grid.RowDefinitions.Add(new RowDefinition());
                }

                // Set the element's position in the grid.
                element.SetValue(Grid.RowProperty, row);
                element.SetValue(Grid.ColumnProperty, column);

                FrameworkElement frameworkElement = element as FrameworkElement;
                Style style = null;

                // Any other element type gets a null style, which replaces a style set on it.
                if (frameworkElement is Label)
                {
                    style = labelStyle;
                }
                else if (frameworkElement is ComboBox)
                {
                    style = comboStyle;
                }
                else if (frameworkElement is TextBox)
                {
                    style = textStyle;
                }
                else if (frameworkElement is CheckBox)
                {
                    style = checkStyle;
                }

                frameworkElement.Style = style;

                // Add the element to our root Grid's children.
                grid.Children.Add(element);

                // Elements fill two columns left to right; five elements land at (row, column)
                // (0,0), (0,1), (1,0), (1,1), (2,0).
                column++;

                if (column % 2 == 0)
                {
                    column = 0;
                    row++;
                }
            }

            return base.MeasureOverride(constraint);
        }

        /// <summary>
        /// Stored only on the inner PropertyGridBase; this control keeps no copy of the title.
        /// </summary>
        public string Title
        {
            get
            {
                return (this.Content as PropertyGridBase).Title;
            }
            set
            {
                (this.Content as PropertyGridBase).Title = value;
            }
        }

        public Collection<UIElement> Elements
        {
            get
            {
                return (Collection<UIElement>)this.GetValue(ElementsProperty);
            }
        }
    }
}

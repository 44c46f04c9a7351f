/*
 * Shows a collection of property entries in a WPF items control hosted by the base grid. Values
 * assigned to Source are coerced so that null or any non-collection becomes an empty collection,
 * and the change callback then copies the result into Properties. Changing Properties disposes
 * each entry of the previous collection and rebinds the items control. The constructor seeds
 * Source with placeholder entries.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using Autodesk.ProcessPower.PnP3dUtilities.ACPAccess;

namespace Autodesk.ProcessPower.PnP3dPipeRoutingUI.PropertyGrid
{
    public class PropertyGrid : PropertyGridBase
    {
        /// <summary>
        /// Renders the entries and becomes the base content in the constructor; its ItemsSource is
        /// replaced on every Properties change.
        /// </summary>
        private ItemsControl m_ItemsControl = new ItemsControl();

        public static readonly System.Windows.DependencyProperty SourceProperty =
            System.Windows.DependencyProperty.Register("Source", typeof(PropertyCollection), typeof(PropertyGrid),
                new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnSourceChanged), new CoerceValueCallback(CoerceSource)));

        public static readonly System.Windows.DependencyProperty PropertiesProperty =
            System.Windows.DependencyProperty.Register("Properties", typeof(PropertyCollection), typeof(PropertyGrid),
                new FrameworkPropertyMetadata(new PropertyCollection(), new PropertyChangedCallback(OnPropertiesChanged)));

        public PropertyGrid()
        {
            this.ContentObject = m_ItemsControl;

            {
                // Init Source with dummy stuff
                PropertyCollection propertyCollection = new PropertyCollection();

                // Four placeholders: i = 1 gives the choice entry "_Label_x" with options one, two
                // and three, while i = 0, 2 and 3 give text entries "_Label_0", "_Label_2" and
                // "_Label_3".
                for (int i = 0; i < 4; i++)
                {
                    if (i == 1)
                    {
                        ItemSourceProperty itemSourceProperty = new ItemSourceProperty(
                            new PropertyDescriptor("_Label_x", "_Value_", false),
                            new string[] { "one", "two", "three" });
                        propertyCollection.Add(itemSourceProperty);
                    }
                    else
                    {
                        Property property = new Property(new PropertyDescriptor("_Label_" + i.ToString(), "_Value_", false)
                        {
                            Description = "_Description_",
                            DisplayName = "_displayName_",
                            PropertyType = i != 1 ? typeof(string) : typeof(Enum)
                        });
                        propertyCollection.Add(property);
                    }
                }

                // SetValue runs coercion and then OnSourceChanged, so the placeholders reach
                // Properties and the items control at once.
                this.SetValue(SourceProperty, propertyCollection);
            }
        }

        public PropertyCollection Source
        {
            get
            {
                return (PropertyCollection)this.GetValue(SourceProperty);
            }
            set
            {
                this.SetValue(SourceProperty, value);
            }
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyGrid propertyGrid = d as PropertyGrid;
            PropertyCollection newSource = e.NewValue as PropertyCollection;
            // Assigning Properties fires OnPropertiesChanged, which does the disposal and
            // rebinding.
            propertyGrid.Properties = newSource ?? new PropertyCollection();
        }

        private static object CoerceSource(DependencyObject d, object value)
        {
            // For example, assigning null or a plain list stores a new empty collection, so Source
            // never reads back null.
            return value as PropertyCollection ?? new PropertyCollection();
        }

        public PropertyCollection Properties
        {
            get
            {
                return (PropertyCollection)this.GetValue(PropertiesProperty);
            }
            set
            {
                this.SetValue(PropertiesProperty, value);
            }
        }

        private static void OnPropertiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyGrid propertyGrid = d as PropertyGrid;

            // Entries of the replaced collection are disposed, so they should not be shown or
            // reused afterwards; a null old value gives an empty loop.
            foreach (Property property in (e.OldValue as PropertyCollection) ?? new PropertyCollection())
            {
                property.Dispose();
            }

            PropertyCollection newProperties = e.NewValue as PropertyCollection;
            propertyGrid.m_ItemsControl.ItemsSource = (IEnumerable)(newProperties ?? new PropertyCollection());
        }
    }
}

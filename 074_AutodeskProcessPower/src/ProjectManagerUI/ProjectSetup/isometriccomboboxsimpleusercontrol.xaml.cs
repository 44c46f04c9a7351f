/*
 * Hosts a string combo box whose list comes from the Items dependency property, and opens its
 * drop-down when the user clicks the displayed selection instead of only the arrow.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// Interaction logic for IsometricComboboxSimpleUserControl.xaml
    /// </summary>
    public partial class IsometricComboboxSimpleUserControl : UserControl
    {
        /// <summary>
        /// Registered with null metadata, so the property has no default value and no change
        /// callback; readers must handle a null list.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.Register("Items", typeof(IEnumerable<string>), typeof(IsometricComboboxSimpleUserControl), null);

        public IEnumerable<string> Items
        {
            get { return (IEnumerable<string>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public IsometricComboboxSimpleUserControl()
        {
            InitializeComponent();
        }
        
        private void ContentSite_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var presenter = sender as ContentPresenter;

            // Climbs two levels of the visual tree, from the clicked presenter to its parent and
            // then to the ComboBox, so the template must keep the presenter exactly that deep.
            var border = VisualTreeHelper.GetParent(presenter);

            var comboBox = VisualTreeHelper.GetParent(border) as ComboBox;
            comboBox.IsDropDownOpen = true;
        }
    }
}

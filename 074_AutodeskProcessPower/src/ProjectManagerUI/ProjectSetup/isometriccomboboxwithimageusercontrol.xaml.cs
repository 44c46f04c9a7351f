/*
 * Code-behind for an image combo box user control that opens the drop-down when the user clicks
 * the shown selection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Markup;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// Interaction logic for IsometricComboboxWithImageUserControl.xaml
    /// </summary>
    public partial class IsometricComboboxWithImageUserControl : UserControl
    {
        public IsometricComboboxWithImageUserControl()
        {
            InitializeComponent();
        }

        private void ContentSite_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var presenter = sender as ContentPresenter;

            // Climbs three levels, presenter to stack panel to border to ComboBox, so the template
            // has to keep that exact nesting.
            var stackPanel = VisualTreeHelper.GetParent(presenter);
            var border = VisualTreeHelper.GetParent(stackPanel) as Border;

            var comboBox = VisualTreeHelper.GetParent(border) as ComboBox;
            comboBox.IsDropDownOpen = true;
        }
    }
}

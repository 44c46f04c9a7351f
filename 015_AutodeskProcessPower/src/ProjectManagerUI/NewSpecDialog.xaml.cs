/*
 * Code-behind for a modal window: OK sets DialogResult to true and Cancel to false, and each then
 * closes the window, so a caller using ShowDialog learns which button was pressed.
 */
using System.Windows;
using System.Windows.Controls;


namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Interaction logic for NewSpecDialog.xaml
    /// </summary>
    public partial class NewSpecDialog : Window
    {
        public NewSpecDialog()
        {
            this.InitializeComponent();
        }


        private void CancelButton_Click( object sender, RoutedEventArgs e )
        {
            this.DialogResult = false;
            this.Close();
        }


        private void OKButton_Click( object sender, RoutedEventArgs e )
        {
            this.DialogResult = true;
            this.Close();
        }
    }
}

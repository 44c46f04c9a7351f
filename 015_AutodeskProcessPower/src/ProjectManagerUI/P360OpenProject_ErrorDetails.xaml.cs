/*
 * Code-behind for an error details user control; the copy button puts the current text of the
 * Details element on the system clipboard.
 */
using System.Windows.Controls;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Interaction logic for P360OpenProject_ErrorDetails.xaml
    /// </summary>
    public partial class P360OpenProject_ErrorDetails : UserControl
    {
        public P360OpenProject_ErrorDetails()
        {
            InitializeComponent();
        }

        private void Button_Copy_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Clipboard.SetText(Details.Text);
        }
    }
}

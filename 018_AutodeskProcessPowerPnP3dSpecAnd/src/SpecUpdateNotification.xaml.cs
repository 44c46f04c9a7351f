using System.Collections;
using System.Windows;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// What synchronizing a spec with its catalogs would change: the spec rows whose parts differ from their
    /// catalog parts; Update (DialogResult true) lets the caller merge them. Without rows (null) it only tells
    /// that the spec is up to date.
    /// </summary>
    public partial class SpecUpdateNotification : Window
    {
        public SpecUpdateNotification(ArrayList specRows)
        {
            InitializeComponent();
            if (specRows == null || specRows.Count == 0)
            {
                MessageText.Text = "The spec is up to date with its catalogs.";
                RowsGrid.Visibility = Visibility.Collapsed;
                UpdateButton.Visibility = Visibility.Collapsed;
                CancelButton.Content = "Close";
            }
            else
            {
                MessageText.Text = "These spec parts differ from their catalog parts. Update them from the catalogs?";
                RowsGrid.ItemsSource = specRows;
            }
        }

        private void Update_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}

using System.Windows.Controls;

namespace CatalogBuilderUI
{
    public partial class MainWindow
    {
        /// <summary>
        /// Both size range combos: a new "from" size hides the "to" sizes below it. Changes made while the
        /// lists are refilled are ignored.
        /// </summary>
        private void SizeRangeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (bSizeRangeInitializing)
                return;
            if (sender == SizeRangeFromComboBox)
                UpdateToComboBoxSizeRange(SizeRangeFromComboBox.SelectedIndex);
        }
    }
}

/*
 * Modal prompt shown for a new wall thickness: it puts the thickness into a localized header
 * message and reports the user's choice through DialogResult. Only the first option gives true;
 * the second option and Cancel both give false, which the caller reads after ShowDialog returns.
 */
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Interaction logic for WallThicknessAddDialog.xaml
    /// </summary>
    public partial class WallThicknessAddDialog : Window
    {
        public WallThicknessAddDialog(string NewWallThickness)
        {
            InitializeComponent();
            // Runs after InitializeComponent because it writes to the Header element that the XAML
            // creates.
            ExtraInitializeComponent(NewWallThickness);
        }

        private void ExtraInitializeComponent(string NewWallThickness)
        {
            Icon = HelperUtils.loadIcon(Autodesk.ProcessPower.PnPAcExeBrandRes.Resourses.SEAppIco);
            this.Header.Text = string.Format(Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_WTAD_MAINTEXT, NewWallThickness);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }

        private void Option1Text_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            Close();
        }

        private void Option2Text_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }

        private void Link_MouseEnter(object sender, RoutedEventArgs e)
        {
            if (!(sender is TextBlock _textBlock))
                return;

            // The hover colour makes the text act like a link; leaving restores black.
            _textBlock.Foreground = Brushes.Orange;
        }

        private void Link_MouseLeave(object sender, RoutedEventArgs e)
        {
            if (!(sender is TextBlock _textBlock))
                return;

            _textBlock.Foreground = Brushes.Black;
        }
    }
}

/*
 * Handles this control's button events on behalf of the ImportDialog passed to its constructor:
 * closing is handed to that dialog, and the dialog's log file, when it has a name, is opened in
 * Notepad.
 */
using System.Windows;

namespace PnPDataGrid.ImportUI
{
    /// <summary>
    /// Interaction logic for ImportCancelledControl.xaml
    /// </summary>
    public partial class ImportCancelledControl
    {
        private ImportDialog ParentDialog { get; set; }

        public ImportCancelledControl(ImportDialog parent)
        {
            ParentDialog = parent;

            InitializeComponent();
        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            ParentDialog.OnClose();
        }

        private void OnLogFileClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null or empty name means no log file, so nothing is launched.
                if (!string.IsNullOrEmpty(ParentDialog.LogFileName))
                {
                    // Any exception from starting Notepad is swallowed, so the click then does
                    // nothing.
                    System.Diagnostics.Process.Start("notepad.exe", ParentDialog.LogFileName);
                }
            }
            catch { }
        }
    }
}

/*
 * Final page shown by ImportDialog after a run that was not cancelled, with the project name in
 * its message, a close button and a link that opens the import log.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using PnPDataGrid.Properties;

namespace PnPDataGrid.ImportUI
{
    public partial class ImportSuccessControl : UserControl
    {
        private ImportDialog ParentDialog { get; set; }
        public string SuccessText { get; set; }

        public ImportSuccessControl(ImportDialog parent, string projectName)
        {
            ParentDialog = parent;
            SuccessText = string.Format(PnPDataGrid.Properties.Resources.IDS_IMPORT_UI_SUCCESS_MSG, projectName);
            InitializeComponent();
            this.DataContext = this;
        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            ParentDialog.OnClose();
        }

        /// <summary>
        /// Opens the log in Notepad only when the dialog recorded a log file name; any error
        /// starting the process is ignored.
        /// </summary>
        private void OnLogFileClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(ParentDialog.LogFileName))
                {
                    Process.Start("notepad.exe", ParentDialog.LogFileName);
                }
            }
            catch { }
        }
    }
}

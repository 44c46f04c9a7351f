/*
 * Shows the page displayed after a project backup is cancelled. Close is handed back to the parent
 * backup dialog, and the log link opens that dialog's log file in Notepad.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.ProjectManagerUI.PrjBackupUI
{
    /// <summary>
    /// Interaction logic for PrjBackUpCancelledControl.xaml
    /// </summary>
    public partial class PrjBackUpCancelledControl : UserControl
    {
        private PrjBackUpDialog ParentDialog { get; set; }

        public PrjBackUpCancelledControl(PrjBackUpDialog parent)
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
                // Nothing is started when no log file name is set, and any launch failure is
                // swallowed so the click does nothing.
                if (!String.IsNullOrEmpty(ParentDialog.LogFileName))
                {
                    Process.Start("notepad.exe", ParentDialog.LogFileName);
                }
            }
            catch { };
        }
    }
}

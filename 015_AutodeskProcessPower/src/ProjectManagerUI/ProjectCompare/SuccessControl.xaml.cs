/*
 * Shows the compare success page with the compare window as its data context, and opens that
 * window's Diffs.LogFile in Notepad when the log link is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    /// <summary>
    /// Interaction logic for SuccessControl.xaml
    /// </summary>
    public partial class SuccessControl : UserControl
    {
        private CompareWindow MainWindow
        {
            get;
            set;
        }

        public SuccessControl(CompareWindow mainWindow)
        {
            MainWindow = mainWindow;
            InitializeComponent();
            DataContext = mainWindow;
        }

        private void OnLogFileClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // No process starts for an empty path; any exception, from a null Diffs or a
                // failed launch, is swallowed so the click simply does nothing.
                if (!String.IsNullOrEmpty(MainWindow.Diffs.LogFile))
                {
                    Process.Start("notepad.exe", MainWindow.Diffs.LogFile);
                }
            }
            catch { };
        }

    }

}

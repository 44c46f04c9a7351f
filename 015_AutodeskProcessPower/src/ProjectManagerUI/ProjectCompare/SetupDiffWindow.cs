/*
 * Builds a small modal WPF dialog entirely in code. It shows two lines naming the source and
 * target files, a path box for the diff tool with a browse button, and OK and Cancel buttons. The
 * caller passes in the current tool path and reads DiffExe after ShowDialog returns true.
 */
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    /// <summary>
    /// Asks for the outside tool that shows the differences of two files (a program taking both files), naming the
    /// two files about to be compared. OK gives DialogResult true with the tool in DiffExe.
    /// </summary>
    public class SetupDiffWindow : Window
    {
        /// <summary>
        /// MinWidth leaves room for a full program path. The box fills whatever width its row has
        /// left.
        /// </summary>
        private readonly TextBox m_exe = new TextBox() { MinWidth = 360 };

        public SetupDiffWindow(string diffExe, string sourceProjectName, string targetProjectName, string sourceFile, string targetFile)
        {
            Title = LocalResources.IDS_PROJECT_COMPARE_DIFF_SETUP;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // A null tool path shows an empty box.
            m_exe.Text = diffExe ?? string.Empty;

            Button browse = new Button() { Content = "...", Margin = new Thickness(4, 0, 0, 0), Padding = new Thickness(6, 0, 6, 0) };
            browse.Click += (s, e) => Browse();
            Button ok = new Button() { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(0, 0, 4, 0) };
            // Setting DialogResult closes a window opened with ShowDialog. IsDefault also fires
            // this on Enter.
            ok.Click += (s, e) => DialogResult = true;
            // IsCancel closes the window on Esc or click with DialogResult false, so no handler is
            // needed.
            Button cancel = new Button() { Content = "Cancel", IsCancel = true, MinWidth = 75 };

            DockPanel exeRow = new DockPanel() { Margin = new Thickness(0, 4, 0, 8) };
            // The browse button is docked right and added first. The text box, as the last child,
            // then fills the rest of the row.
            DockPanel.SetDock(browse, Dock.Right);
            exeRow.Children.Add(browse);
            exeRow.Children.Add(m_exe);
            StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);

            StackPanel panel = new StackPanel() { Margin = new Thickness(12) };
            // Each line reads message, project name, then file, for example "<message> P1: a.xml".
            panel.Children.Add(new TextBlock() { Text = LocalResources.IDS_PROJECT_COMPARE_DIFF_FILE1_MSG + " " + sourceProjectName + ": " + sourceFile, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(new TextBlock() { Text = LocalResources.IDS_PROJECT_COMPARE_DIFF_FILE2_MSG + " " + targetProjectName + ": " + targetFile, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(new TextBlock() { Text = LocalResources.IDS_PROJECT_COMPARE_DIFF_CHOOSE_MSG, Margin = new Thickness(0, 8, 0, 0) });
            panel.Children.Add(exeRow);
            panel.Children.Add(buttons);
            Content = panel;
        }

        /// <summary>The tool chosen (its path).</summary>
        public string DiffExe
        {
            // Surrounding spaces are dropped, and a blank box gives an empty string.
            get { return m_exe.Text.Trim(); }
        }

        private void Browse()
        {
            // The file dialog starts from the box's current text.
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog()
            {
                Title = LocalResources.IDS_PROJECT_COMPARE_DIFF_SELECT_MSG,
                Filter = LocalResources.IDS_PROJECT_COMPARE_DIFF_FILTER,
                FileName = m_exe.Text
            };
            // ShowDialog returns a nullable bool, so only an explicit true updates the box.
            // Cancelling keeps the old path.
            if (dlg.ShowDialog(this) == true)
                m_exe.Text = dlg.FileName;
        }
    }
}

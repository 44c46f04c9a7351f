/*
 * Forwards its Close button to the owning OrthoUpdateDialog's OnClose and opens that dialog's
 * LogFileName in Notepad from the log link. DataContext is set to the control itself, so its XAML
 * bindings resolve against it.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.ProjectManagerUI.OrthoUpdateUI
{
    /// <summary>
    /// Interaction logic for OrthoUpdateSuccessControl.xaml
    /// </summary>
    public partial class OrthoUpdateSuccessControl : System.Windows.Controls.UserControl
    {
        #region Properties

        private OrthoUpdateDialog ParentDialog { get; set; }

        #endregion

        #region Constructors/Destructors

        public OrthoUpdateSuccessControl(OrthoUpdateDialog parent)
        {
            ParentDialog = parent;
            InitializeComponent();
            DataContext = this;
        }

        #endregion

        #region Event Handlers

        private void OnClose(object sender, RoutedEventArgs e)
        {
            ParentDialog.OnClose();
        }

        private void OnLogFileClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // This is skipped when no log file name is set, and errors from Process.Start are
                // swallowed.
                if (!string.IsNullOrEmpty(ParentDialog.LogFileName))
                    Process.Start("notepad.exe", ParentDialog.LogFileName);
            }
            catch { }
        }

        #endregion
    }
}

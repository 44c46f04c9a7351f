/*
 * Shows the cancelled state of the ortho update dialog. Its close button hands off to the parent
 * dialog's OnClose, and its log link opens the parent's log file in Notepad when a name was given.
 */
using System.Windows;
using System.Windows.Controls;

using System.Diagnostics;


namespace Autodesk.ProcessPower.ProjectManagerUI.OrthoUpdateUI
{
    /// <summary>
    /// Interaction logic for OrthoUpdateCancelled.xaml
    /// </summary>
    public partial class OrthoUpdateCancelledControl : UserControl
    {
        private OrthoUpdateDialog ParentDialog { get; set; }

        public OrthoUpdateCancelledControl( OrthoUpdateDialog parent)
        {
            this.ParentDialog = parent;
            this.InitializeComponent();
        }

     
        private void OnClose( object sender, RoutedEventArgs e )
        {
            this.ParentDialog.OnClose();
        }

        private void OnLogFileClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing is launched when the dialog was built without a log name. Any exception
                // from starting Notepad is swallowed, so a bad path or missing program leaves the
                // dialog open and unchanged.
                if (!string.IsNullOrEmpty(this.ParentDialog.LogFileName))
                    System.Diagnostics.Process.Start("notepad.exe", this.ParentDialog.LogFileName);
            }
            catch
            {
            }
        }
    }
}

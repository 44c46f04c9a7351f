/*
 * Forwards its Close button to the owning AuditDialog's OnClose and opens that dialog's log file
 * in Notepad when the log link is clicked.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.ProjectManagerUI.AuditUI
{
    /// <summary>
    /// Interaction logic for AuditCancelledControl.xaml
    /// </summary>
    public partial class AuditCancelledControl : UserControl
    {
        #region Properties

        private AuditDialog ParentDialog { get; set; }

        #endregion

        #region Constructors/Destructors

        public AuditCancelledControl(AuditDialog parent)
        {
            ParentDialog = parent;
            InitializeComponent();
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
                // Does nothing when the dialog has no log file name, and any failure to start
                // Notepad is swallowed so the click never throws out of the handler.
                if (!string.IsNullOrEmpty(ParentDialog.LogFileName))
                    Process.Start("notepad.exe", ParentDialog.LogFileName);
            }
            catch { }
        }

        #endregion
    }
}

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Diagnostics;

namespace Autodesk.ProcessPower.ProjectManagerUI.AuditUI
{
    /// <summary>
    /// Success page of the Audit dialog
    /// </summary>
    public partial class AuditSuccessControl : UserControl
    {
        //property
        AuditDialog ParentDialog { get; set; }
        /// <summary>
        /// Gets the name of the updated project
        /// </summary>
        public string ProjectName
        {
            get
            {
                // Read from the dialog on every get with no change notification, so the header
                // shows the name current when the binding reads it.
                return ParentDialog.Project.Name;
            }
        }
        /// <summary>
        /// gets the names of the successfully updated parts
        /// </summary>
        public List<string> ProjectParts { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">parent dialog</param>
        public AuditSuccessControl(AuditDialog parent)
        {
            ParentDialog = parent;
            // Taken before the markup loads: only accessible parts, as display names. Later
            // changes to the dialog's list do not reach this page.
            ProjectParts = parent.ProjectParts.Where(x=> x.Accesible).Select(x=> x.DisplayName).ToList();
            InitializeComponent();
            
            DataContext = this;//for bindins
        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            ParentDialog.OnClose();
        }

        /// <summary>
        /// Implements the event handler for when the log file hyperlink is clicked
        /// </summary>
        private void OnLogFileClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null or empty log name does nothing. Any failure to start Notepad is
                // swallowed, so the page stays usable.
                if (!string.IsNullOrEmpty(ParentDialog.LogFileName))
                    Process.Start("notepad.exe", ParentDialog.LogFileName);
            }
            catch { }
        }
    }
}

/*
 * Modal start dialog asking where to open a project from. Each of the three open buttons records
 * its choice in OpenFrom and closes with a true result. Escape or the close button returns false
 * and leaves OpenFrom at its default, Local.
 */
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    /// <summary>
    /// Interaction logic for WelcomeWindow.xaml
    /// </summary>
    public partial class WelcomeWindow : System.Windows.Window
    {
        public enum ProjectSource
        {
            Local,
            Cloud,
            Vault
        }

        public ProjectSource OpenFrom { get; set; }

        public WelcomeWindow()
        {
            InitializeComponent();
            DataContext = this;
            // For a window shown with ShowDialog, setting DialogResult closes it, so Escape needs
            // no explicit Close.
            PreviewKeyDown += (s,  e) =>{
                if (e.Key == System.Windows.Input.Key.Escape)
                    DialogResult = false;
            };
        }

        private void OpenLocalClick(object sender, RoutedEventArgs e)
        {
            OpenFrom = ProjectSource.Local;
            this.DialogResult = true;
            this.Close();
        }

        private void OpenCloudClick(object sender, RoutedEventArgs e)
        {
            OpenFrom = ProjectSource.Cloud;
            this.DialogResult = true;
            this.Close();
        }

        private void OpenVaultClick(object sender, RoutedEventArgs e)
        {
            OpenFrom = ProjectSource.Vault;
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Reads the CheckVault flag on every get rather than caching it.
        /// </summary>
        public bool IsVaultInstalled { get { return CheckVault.bVaultDllsExists; } }

        private void OnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void OnBackupHelp(object sender, RoutedEventArgs e)
        {
            // The string is the help topic key passed to the help system.
            HelpHookup.InvokeHelp("PLANTADMINPROJECTBACKUP");
        }
    }
}

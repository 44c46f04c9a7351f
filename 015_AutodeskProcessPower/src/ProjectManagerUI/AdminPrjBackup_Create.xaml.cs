using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// A UserControl to use in AdminPrjBackupDialog container.
    /// </summary>
    public partial class AdminPrjBackup_Create : UserControl
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public AdminPrjBackup_Create()
        {
            // Loads the XAML; TextBlock_Caption stays null until this call.
            InitializeComponent();
        }
    }
}

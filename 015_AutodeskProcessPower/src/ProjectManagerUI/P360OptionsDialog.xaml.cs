/*
 * Code-behind for a modal options window whose DataContext is expected to be a P360OptionsVM. OK
 * and Cancel only set DialogResult and close, and the dialog never calls Save on the view model
 * itself. Browse lets the user pick a folder and writes it into the view model's WorkingFolder.
 */
using System.Windows;
using System.Windows.Controls;

using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.ProjectManagerUI
    {
    /// <summary>
    /// Interaction logic for P360OptionsDialog.xaml
    /// </summary>
    public partial class P360OptionsDialog : Window
        {
        public P360OptionsDialog()
            {
            InitializeComponent();
            }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
            {
            Autodesk.ProcessPower.P3dProjectParts.HelpHookup.InvokeHelp("P360OptionsDialog");
            }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
            {
            DialogResult = false;
            Close();
            }

        private void OKButton_Click(object sender, RoutedEventArgs e)
            {
            DialogResult = true;
            Close();
            }

        /// <summary>
        /// Nothing changes when the folder picker returns false or when DataContext is not a
        /// P360OptionsVM; otherwise the WorkingFolder setter raises PropertyChanged so the bound
        /// text refreshes.
        /// </summary>
        private void BrowseButton_Click(object sender, RoutedEventArgs e)
            {
            string sproj = null;
            if (PnPProjectSetup.Util.SelectDirectory(out sproj, LocalResources.IDS_PS_FILE_OPEN_TITLE_SELECT_PRO_DIR))
                {
                P360OptionsVM vm = DataContext as P360OptionsVM;
                if (vm != null)
                    {
                    vm.WorkingFolder = sproj;
                    }
                }
            }
        }
    }

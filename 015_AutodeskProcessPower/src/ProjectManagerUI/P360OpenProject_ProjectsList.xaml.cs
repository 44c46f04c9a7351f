/*
 * Code-behind for the project list screen. Typing in the search box copies the text into the view
 * model's Filter. The help hyperlink opens the "Regional_Data_Storage" help topic. The logo image
 * is fetched on first read and then cached.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Interaction logic for P360OpenProject_ProjectsList.xaml
    /// </summary>
    public partial class P360OpenProject_ProjectsList : UserControl
    {
        /// <summary>
        /// Yields null when the DataContext is missing or has another type, so handlers can skip
        /// their work instead of throwing.
        /// </summary>
        private P360OpenProject_ProjectsListViewModel m_vm
        {
            get
            {
                if (this.DataContext is not P360OpenProject_ProjectsListViewModel vm)
                    return null;
                return vm;
            }
        }

        public P360OpenProject_ProjectsList()
        {
            InitializeComponent();
        }
        private void SearchProjectCtrl_SearchTextChanged(object sender, TextChangedEventArgs e)
        {
            // The change is ignored unless it comes from a TextBox and a view model is bound.
            if (sender is not TextBox txtFilter || m_vm is null)
                return;
            m_vm.Filter = txtFilter.Text;
        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            HelpHookup.InvokeBuildHelp("Regional_Data_Storage");
        }
        
        private ImageSource _accLogo;

        public ImageSource AccLogo
        {
            get 
            { 
                // Fetched on first read; if GetAccIcon returns null, the next read fetches again.
                if (_accLogo == null)
                    _accLogo = Utils.GetAccIcon();
                return _accLogo; 
            }
        }
    }
}

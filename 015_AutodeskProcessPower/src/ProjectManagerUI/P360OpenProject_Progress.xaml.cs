/*
 * Code-behind for a progress user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Interaction logic for P360OpenProject_Progress.xaml
    /// </summary>
    public partial class P360OpenProject_Progress : UserControl
    {
        public P360OpenProject_Progress()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for an error message user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Interaction logic for P360OpenProject_ErrorMessage.xaml
    /// </summary>
    public partial class P360OpenProject_ErrorMessage : UserControl
    {
        public P360OpenProject_ErrorMessage()
        {
            InitializeComponent();
        }
    }
}

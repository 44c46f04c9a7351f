/*
 * Hosts an error view bound to whatever object is passed in, which is set as DataContext after
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;


namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    /// <summary>
    /// ErrorControl.xaml
    /// </summary>
    public partial class ErrorControl : UserControl
    {
        public ErrorControl(object context)
        {
            InitializeComponent();
            DataContext = context;
        }
    }
}

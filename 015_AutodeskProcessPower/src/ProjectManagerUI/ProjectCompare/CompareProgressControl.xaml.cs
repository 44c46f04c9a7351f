/*
 * Hosts the comparison progress view, with bindings resolved against the context object passed to
 * the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    public partial class CompareProgressControl : UserControl
    {
        public CompareProgressControl(object context)
        {
            InitializeComponent();
            DataContext = context;
        }
    }
}

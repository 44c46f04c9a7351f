/*
 * Hosts the comparison summary view, with bindings resolved against the context object passed to
 * the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    public partial class CompareSummaryControl : UserControl
    {
        public CompareSummaryControl(object context)
        {
            InitializeComponent();
            DataContext = context;
        }
    }
}

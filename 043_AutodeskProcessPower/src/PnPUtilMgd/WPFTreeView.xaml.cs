/*
 * Code-behind for a WPF user control whose XAML defines a TreeView, which TreeViewControl exposes
 * once the constructor has loaded the markup.
 */
namespace Autodesk.ProcessPower.PnPUtilMgd 
{
    using System.Windows.Controls;
    using System.CodeDom.Compiler;

    /// <summary> 
    /// Interaction logic for WPFTreeView.xaml 
    /// </summary> 
    public partial class WPFTreeView : UserControl
    {
        public TreeView TreeViewControl { get { return treeView; } }
        
        public WPFTreeView()
        {
            this.InitializeComponent();
        }
    }
}

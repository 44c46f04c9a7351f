using System.Windows.Controls;

namespace PCFInMain
{
    /// <summary>
    /// A PCF file in PCF2PipeWin's file list before the import.
    /// </summary>
    public partial class PCFStatusUserControl : UserControl
    {
        public PCFStatusUserControl()
        {
            InitializeComponent();
            DeleteImage.ToolTip = global::PCFIn.Resource.Tooltip_Remove_PCF;
        }
    }
}

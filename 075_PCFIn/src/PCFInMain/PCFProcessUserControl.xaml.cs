using System.Windows.Controls;

namespace PCFInMain
{
    /// <summary>
    /// A PCF file in PCF2PipeWin's progress list during the import.
    /// </summary>
    public partial class PCFProcessUserControl : UserControl
    {
        public PCFProcessUserControl()
        {
            InitializeComponent();
        }
    }
}

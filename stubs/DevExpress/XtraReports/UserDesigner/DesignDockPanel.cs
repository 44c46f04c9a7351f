// Stands in for a report designer's dock panel (DevExpress is not served): a side panel of the
// designer window.
using System.Windows.Forms;

namespace DevExpress.XtraReports.UserDesigner
{
    public class DesignDockPanel : Panel
    {
        public DockPanelOptions Options { get; } = new DockPanelOptions();
    }
}

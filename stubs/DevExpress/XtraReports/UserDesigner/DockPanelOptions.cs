// Stands in for the options of a report designer's dock panel (DevExpress is not served).
namespace DevExpress.XtraReports.UserDesigner
{
    public class DockPanelOptions
    {
        public bool AllowDockAsTabbedDocument { get; set; } = true;
    }
}

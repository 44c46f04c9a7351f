// Stands in for DevExpress.XtraReports.UserDesigner.DesignDockPanelType (DevExpress is not served).
namespace DevExpress.XtraReports.UserDesigner
{
    public enum DesignDockPanelType
    {
        FieldList,
        PropertyGrid,
        ReportExplorer
    }
}

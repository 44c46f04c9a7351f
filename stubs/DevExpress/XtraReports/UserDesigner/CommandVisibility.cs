// Stands in for DevExpress.XtraReports.UserDesigner.CommandVisibility (DevExpress is not served).
namespace DevExpress.XtraReports.UserDesigner
{
    public enum CommandVisibility
    {
        None,
        All
    }
}

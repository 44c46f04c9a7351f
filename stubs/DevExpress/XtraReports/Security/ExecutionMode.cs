// Stands in for DevExpress.XtraReports.Security.ExecutionMode (DevExpress is not served).
namespace DevExpress.XtraReports.Security
{
    public enum ExecutionMode
    {
        Deny,
        Unrestricted
    }
}

// Stands in for DevExpress.XtraReports.UserDesigner.ReportState (DevExpress is not served).
namespace DevExpress.XtraReports.UserDesigner
{
    public enum ReportState
    {
        None,
        Opened,
        Changed,
        Saved
    }
}

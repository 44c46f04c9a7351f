// Stands in for DevExpress.XtraReports.Wizards.ReportType (DevExpress is not served).
namespace DevExpress.XtraReports.Wizards
{
    public enum ReportType
    {
        Empty,
        Standard
    }
}

// Stands in for DevExpress.XtraReports.Wizards.XtraReportModel (DevExpress is not served): what the
// report wizard is making.
namespace DevExpress.XtraReports.Wizards
{
    public class XtraReportModel
    {
        public ReportType ReportType { get; set; }
    }
}

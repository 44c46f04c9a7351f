// Stands in for DevExpress.XtraReports.UserDesigner.ReportCommand (DevExpress is not served): the
// report designer's commands.
namespace DevExpress.XtraReports.UserDesigner
{
    public enum ReportCommand
    {
        NewReport,
        NewReportWizard,
        OpenFile,
        SaveFile,
        SaveFileAs,
        Exit,
        VerbReportWizard
    }
}

// Stands in for DevExpress.XtraReports.UI.ReportPrintTool (DevExpress is not served): the preview of a
// report.
namespace DevExpress.XtraReports.UI
{
    public class ReportPrintTool
    {
        private readonly XtraReport m_report;

        public ReportPrintTool(XtraReport report)
        {
            m_report = report;
        }

        /// <summary>Whether the preview opens with the parameters panel (the stand-in's preview has none).</summary>
        public bool AutoShowParametersPanel { get; set; } = true;
    }
}

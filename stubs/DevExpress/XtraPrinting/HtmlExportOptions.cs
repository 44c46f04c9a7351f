// Stands in for DevExpress.XtraPrinting.HtmlExportOptions (DevExpress is not served): options of
// a report's export to a HTML page.
namespace DevExpress.XtraPrinting
{
    public class HtmlExportOptions : ExportOptionsBase
    {
        public string Title { get; set; } = string.Empty;
    }
}

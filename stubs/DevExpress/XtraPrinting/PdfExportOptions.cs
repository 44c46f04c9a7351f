// Stands in for DevExpress.XtraPrinting.PdfExportOptions (DevExpress is not served): options of
// a report's export to a PDF document.
namespace DevExpress.XtraPrinting
{
    public class PdfExportOptions : ExportOptionsBase
    {
    }
}

// Stands in for DevExpress.XtraPrinting.XlsExportOptions (DevExpress is not served): options of
// a report's export to a Excel file.
namespace DevExpress.XtraPrinting
{
    public class XlsExportOptions : ExportOptionsBase
    {
        public XlsExportMode ExportMode { get; set; } = XlsExportMode.SingleFile;

        public string SheetName { get; set; } = "Sheet";
    }
}

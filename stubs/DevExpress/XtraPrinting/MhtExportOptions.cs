// Stands in for DevExpress.XtraPrinting.MhtExportOptions (DevExpress is not served): options of
// a report's export to a MHT archive.
namespace DevExpress.XtraPrinting
{
    public class MhtExportOptions : ExportOptionsBase
    {
        public string Title { get; set; } = string.Empty;
    }
}

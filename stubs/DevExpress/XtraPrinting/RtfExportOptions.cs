// Stands in for DevExpress.XtraPrinting.RtfExportOptions (DevExpress is not served): options of
// a report's export to a RTF document.
namespace DevExpress.XtraPrinting
{
    public class RtfExportOptions : ExportOptionsBase
    {
    }
}

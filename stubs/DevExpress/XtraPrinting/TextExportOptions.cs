// Stands in for DevExpress.XtraPrinting.TextExportOptions (DevExpress is not served): options of
// a report's export to a text file.
namespace DevExpress.XtraPrinting
{
    public class TextExportOptions : ExportOptionsBase
    {
        /// <summary>Text between the cells of a row.</summary>
        public string Separator { get; set; } = "\t";
    }
}

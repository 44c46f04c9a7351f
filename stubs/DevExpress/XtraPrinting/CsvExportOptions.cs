// Stands in for DevExpress.XtraPrinting.CsvExportOptions (DevExpress is not served): options of
// a report's export to a CSV file.
namespace DevExpress.XtraPrinting
{
    public class CsvExportOptions : ExportOptionsBase
    {
        /// <summary>Text between the cells of a row.</summary>
        public string Separator { get; set; } = ",";
    }
}

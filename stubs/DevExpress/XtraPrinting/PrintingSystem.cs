// Stands in for DevExpress.XtraPrinting.PrintingSystem (DevExpress is not served): the document
// settings of a report.
namespace DevExpress.XtraPrinting
{
    public class PrintingSystem
    {
        /// <summary>Whether page numbers run on across documents merged into one.</summary>
        public bool ContinuousPageNumbering { get; set; }
    }
}

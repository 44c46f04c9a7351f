// Stands in for DevExpress.XtraPrinting.XlsExportMode (DevExpress is not served).
namespace DevExpress.XtraPrinting
{
    public enum XlsExportMode
    {
        SingleFile,
        DifferentFiles
    }
}

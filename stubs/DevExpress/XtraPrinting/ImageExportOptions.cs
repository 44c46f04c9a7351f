// Stands in for DevExpress.XtraPrinting.ImageExportOptions (DevExpress is not served): options of
// a report's export to a image.
namespace DevExpress.XtraPrinting
{
    public class ImageExportOptions : ExportOptionsBase
    {
        public DevExpress.Drawing.DXImageFormat Format { get; set; } = DevExpress.Drawing.DXImageFormat.Png;
    }
}

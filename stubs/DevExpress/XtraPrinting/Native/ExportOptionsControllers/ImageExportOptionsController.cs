// Stands in for DevExpress.XtraPrinting.Native.ExportOptionsControllers.ImageExportOptionsController
// (DevExpress is not served).
using DevExpress.XtraPrinting.Localization;

namespace DevExpress.XtraPrinting.Native.ExportOptionsControllers
{
    public class ImageExportOptionsController : ExportOptionsControllerBase
    {
        protected override PreviewStringId CaptionStringId => PreviewStringId.ExportOptionsForm_CaptionImage;
    }
}

// Stands in for DevExpress.XtraPrinting.Native.ExportOptionsControllers.PdfExportOptionsController
// (DevExpress is not served).
using DevExpress.XtraPrinting.Localization;

namespace DevExpress.XtraPrinting.Native.ExportOptionsControllers
{
    public class PdfExportOptionsController : ExportOptionsControllerBase
    {
        protected override PreviewStringId CaptionStringId => PreviewStringId.ExportOptionsForm_CaptionPdf;
    }
}

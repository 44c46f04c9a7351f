// Stands in for DevExpress.XtraPrinting.Native.ExportOptionsControllers.HtmlExportOptionsController
// (DevExpress is not served).
using DevExpress.XtraPrinting.Localization;

namespace DevExpress.XtraPrinting.Native.ExportOptionsControllers
{
    public class HtmlExportOptionsController : ExportOptionsControllerBase
    {
        protected override PreviewStringId CaptionStringId => PreviewStringId.ExportOptionsForm_CaptionHtml;
    }
}

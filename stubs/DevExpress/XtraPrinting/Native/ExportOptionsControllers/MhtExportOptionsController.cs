// Stands in for DevExpress.XtraPrinting.Native.ExportOptionsControllers.MhtExportOptionsController
// (DevExpress is not served).
using DevExpress.XtraPrinting.Localization;

namespace DevExpress.XtraPrinting.Native.ExportOptionsControllers
{
    public class MhtExportOptionsController : ExportOptionsControllerBase
    {
        protected override PreviewStringId CaptionStringId => PreviewStringId.ExportOptionsForm_CaptionMht;
    }
}

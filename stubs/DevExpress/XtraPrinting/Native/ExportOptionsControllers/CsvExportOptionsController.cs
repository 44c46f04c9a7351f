// Stands in for DevExpress.XtraPrinting.Native.ExportOptionsControllers.CsvExportOptionsController
// (DevExpress is not served).
using DevExpress.XtraPrinting.Localization;

namespace DevExpress.XtraPrinting.Native.ExportOptionsControllers
{
    public class CsvExportOptionsController : ExportOptionsControllerBase
    {
        protected override PreviewStringId CaptionStringId => PreviewStringId.ExportOptionsForm_CaptionCsv;
    }
}

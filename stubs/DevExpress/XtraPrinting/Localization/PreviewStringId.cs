// Stands in for DevExpress.XtraPrinting.Localization.PreviewStringId (DevExpress is not served):
// the captions of the export options dialogs.
namespace DevExpress.XtraPrinting.Localization
{
    public enum PreviewStringId
    {
        ExportOptionsForm_CaptionPdf,
        ExportOptionsForm_CaptionHtml,
        ExportOptionsForm_CaptionMht,
        ExportOptionsForm_CaptionTxt,
        ExportOptionsForm_CaptionCsv,
        ExportOptionsForm_CaptionXls,
        ExportOptionsForm_CaptionRtf,
        ExportOptionsForm_CaptionImage
    }
}

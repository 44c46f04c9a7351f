// Stands in for DevExpress.XtraPrinting.Localization.PreviewLocalizer (DevExpress is not served):
// the text of a caption id ("ExportOptionsForm_CaptionCsv" -> "Csv Export Options").
namespace DevExpress.XtraPrinting.Localization
{
    public static class PreviewLocalizer
    {
        public static string GetString(PreviewStringId id)
        {
            string name = id.ToString();
            return name.Substring(name.LastIndexOf("Caption") + "Caption".Length) + " Export Options";
        }
    }
}

using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.IsoConfigurator
{
    public partial class ConfiguratorUtils
    {
        /// <summary>
        /// Writes the option's dimension text height into the style's drawing template (DIMTXT), where the iso
        /// dimension settings page reads it back. Nothing happens without an option, a height or a template.
        /// </summary>
        public static void WriteDimensionTextHeight(string strStyleName, InterviewOption option, UnitType unitType)
        {
            IsoTextInfo textInfo = option?.TextInfo;
            if (textInfo == null || textInfo.DimensionTextHeight <= 0)
                return;

            string strDwtFilePath = GetIsoDwtPath(strStyleName);
            if (string.IsNullOrEmpty(strDwtFilePath))
                return;

            using (Database db = new Database(false, true))
            {
                db.ReadDwgFile(strDwtFilePath, System.IO.FileShare.ReadWrite, true, null);
                db.Dimtxt = textInfo.DimensionTextHeight;
                db.SaveAs(strDwtFilePath, null);
            }
        }
    }
}

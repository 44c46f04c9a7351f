using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PnP3dIsoUI;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public partial class IsometricDimensionSettingUserCtrl
    {
        /// <summary>
        /// Writes the text height edited for the current iso style (DIMTXT) into the style's drawing template, the one
        /// ReadDimensionTextHeight reads. Nothing when the height wasn't read or edited, or the style has no template.
        /// </summary>
        public void SaveDimensionTextHeight()
        {
            string styleName = PnPIsoSettingsAccess.CurrentIsoTypeSettings?.IsoStyleName;
            string template = PnPIsoSettingsAccess.IsoSettingsInteractor?.DWTTemplate;
            TextHeightInfo info;
            if (string.IsNullOrEmpty(styleName) || string.IsNullOrEmpty(template) || !m_textHeightInfoMap.TryGetValue(styleName, out info) || info.Height <= 0)
                return;
            string dwtPath = Path.Combine(PnPIsoFilePathsManager.GetIsoFilePath(styleName), template);
            if (!File.Exists(dwtPath))
                return;
            using (Database db = new Database(false, true))
            {
                db.ReadDwgFile(dwtPath, FileShare.ReadWrite, true, null);
                if (db.Dimtxt == info.Height)
                    return;
                db.Dimtxt = info.Height;
                db.SaveAs(dwtPath, DwgVersion.Current);
            }
        }
    }
}

using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PnP3dIsoUI;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public partial class IsometricDimensionSettingUserCtrl
    {
        /// <summary>
        /// Reads the current iso style's dimension text height with its linear units and precision (DIMTXT, LUNITS,
        /// LUPREC) from the style's drawing template. False when the style has no template or it can't be read.
        /// </summary>
        private bool ReadDimensionTextHeight(out TextHeightInfo info)
        {
            info = null;
            string styleName = PnPIsoSettingsAccess.CurrentIsoTypeSettings?.IsoStyleName;
            string template = PnPIsoSettingsAccess.IsoSettingsInteractor?.DWTTemplate;
            if (string.IsNullOrEmpty(styleName) || string.IsNullOrEmpty(template))
                return false;
            string dwtPath = Path.Combine(PnPIsoFilePathsManager.GetIsoFilePath(styleName), template);
            if (!File.Exists(dwtPath))
                return false;
            try
            {
                using (Database db = new Database(false, true))
                {
                    db.ReadDwgFile(dwtPath, FileShare.ReadWrite, true, null);
                    info = new TextHeightInfo { LUNITS = db.Lunits, LUPREC = db.Luprec, Height = db.Dimtxt };
                }
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}

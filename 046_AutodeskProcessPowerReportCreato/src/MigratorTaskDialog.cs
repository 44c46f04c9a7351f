using System;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.ReportCreator
{
    /// <summary>
    /// Offers to convert a legacy (.rcf) report configuration to the current format.
    /// </summary>
    internal static class MigratorTaskDialog
    {
        /// <summary>
        /// Asks, then converts the named configuration of the current report files folder; the
        /// legacy file moves to its "legacy" subfolder.
        /// </summary>
        /// <returns>True when the configuration was converted.</returns>
        internal static bool ShowRCFMigratorDialog(string reportConfigName, IWin32Window owner)
        {
            if (MessageBox.Show(owner, Resources.ReportCreator.RCFConvert_Descrip, ReportCreatorConstants.ProductTitle,
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Information) != DialogResult.OK)
            {
                return false;
            }

            string legacyFile = ReportConfiguration.GetLegacyRepConfigFullPath(
                Manager.Instance.GetCurrentReportFilesDirectory(), reportConfigName);
            if (!System.IO.File.Exists(legacyFile))
            {
                MessageHelper.ShowError(string.Format(Resources.ReportCreator.ReportMigrator_Not_exist, legacyFile));
                return false;
            }

            try
            {
                new ConfigFile(legacyFile).ProcessFile();
            }
            catch (Exception exc)
            {
                MessageHelper.ShowError(string.Format(Resources.ReportCreator.ReportMigrator_Failed, legacyFile), exc);
                return false;
            }
            return !System.IO.File.Exists(legacyFile);
        }
    }
}

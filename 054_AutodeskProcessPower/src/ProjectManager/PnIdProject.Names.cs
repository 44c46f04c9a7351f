namespace Autodesk.ProcessPower.ProjectManager
{
    /// <summary>The P&amp;ID part's names the other halves read and no half holds.</summary>
    public partial class PnIdProject
    {
        /// <summary>The kind of data in the P&amp;ID part's file fingerprints (as "Ortho" is the ortho part's).</summary>
        public const string PnIdDataTitle = "PnId";

        /// <summary>The user's fixed profile key of the host, where the last used classes are kept.</summary>
        private static string sRegUserFixedProfile
        {
            get { return @"HKEY_CURRENT_USER\" + Autodesk.ProcessPower.Common.RegUtils.GetGlobalProductRegRoot() + @"\FixedProfile\General"; }
        }
    }
}

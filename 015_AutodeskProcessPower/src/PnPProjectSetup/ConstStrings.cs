namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>Names the project setup pages share.</summary>
    public static class ConstStrings
    {
        /// <summary>The user's fixed profile key of the host (HKEY_CURRENT_USER\product root\FixedProfile\General), where the pages keep the user's choices.</summary>
        public static readonly string USER_FIXED_PROFILE_REG_KEY_LOCATION =
            @"HKEY_CURRENT_USER\" + Autodesk.ProcessPower.Common.RegUtils.GetGlobalProductRegRoot() + @"\FixedProfile\General";
    }
}

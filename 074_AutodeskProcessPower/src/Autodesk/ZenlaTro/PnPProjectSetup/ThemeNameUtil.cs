/*
 * Compares the name to "FittingToFitting" ignoring case; null never matches.
 */
namespace Autodesk.ProcessPower.PnPProjectSetup
{
    class ThemeNameUtil
    {
        public static bool IsFittingToFittingTheme(string strThemeName)
        {
            return (string.Compare(strThemeName, "FittingToFitting", true) == 0);
        }
    }
}

/*
 * Wraps a theme name for display: a name matching "FittingToFitting" in any letter case shows as
 * "Fitting to Fitting", any other name shows unchanged, and ToString returns that label.
 */
namespace Autodesk.ProcessPower.PnPProjectSetup
{
    class ThemeNameInfo
    {
        private const string FittingToFittingThemeDisplayName = "Fitting to Fitting";

        public string ThemeName { get; set; }

        public string ThemeDisplayName
        {
            get
            {
                // A null ThemeName never matches, so the getter returns null.
                if (ThemeNameUtil.IsFittingToFittingTheme(ThemeName))
                    return FittingToFittingThemeDisplayName;

                return ThemeName;
            }
        }

        public ThemeNameInfo(string value)
        {
            ThemeName = value;
        }

        public override string ToString()
        {
            return ThemeDisplayName;
        }
    }
}

using System.Drawing;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    /// <summary>The theme colour conversion in the form 081 and 011 call it (theme.X.FromMediaColor()).</summary>
    public static class MediaColorExtensions
    {
        public static Color FromMediaColor(this System.Windows.Media.Color color)
        {
            return PnPCommonUtilClass.FromMediaColor(color);
        }
    }
}

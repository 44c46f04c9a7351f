// Stand-in for two more of the host palette theme's colours (active tab top, text input background), grey levels of
// the light and dark themes.
using System.Windows.Media;

namespace Autodesk.Windows.Palettes
{
    public partial class PaletteTheme
    {
        public Color PaletteTabActiveTopColor => Pick(0xFF, 0x4A);
        public Color TextInputBackgroundColor => Pick(0xFF, 0x2B);
        public Color ComboBoxTextColor => Pick(0x00, 0xF5);
    }
}

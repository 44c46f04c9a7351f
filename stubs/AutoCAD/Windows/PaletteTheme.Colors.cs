// Stand-in for the host UI layer's palette theme colours (Autodesk.Windows.Palettes.PaletteTheme): the colours of
// palette tabs, texts, column headers, tree lines, square buttons and ribbon inputs, of the light or the dark theme.
using System.Windows.Media;

namespace Autodesk.Windows.Palettes
{
    public partial class PaletteTheme
    {
        private Color Pick(byte light, byte dark) => IsDark ? Color.FromRgb(dark, dark, dark) : Color.FromRgb(light, light, light);

        public Color PaletteTabInactiveColor => Pick(0xE6, 0x33);
        public Color PaletteTabBorderColor => Pick(0xC8, 0x22);
        public Color PaletteColumnHeaderBackgroundColor => Pick(0xEE, 0x44);
        public Color TreeControlLineColor => Pick(0xA0, 0x80);
        public Color SquareButtonBackgroundColor => Pick(0xF0, 0x4A);
        public Color SquareButtonBorderColor => Pick(0xB4, 0x22);
        public Color RibbonTextBoxBackgroundColor => Pick(0xFF, 0x2E);
        public Color RibbonComboBoxBorderColor => Pick(0xB4, 0x22);
        public Color RibbonComboBoxBackgroundColor1 => Pick(0xFF, 0x2E);
        public Color ControlInactiveTextColor => Pick(0x80, 0x9A);
        public Color PaletteContainerBorderColor => Pick(0xC8, 0x22);
        public Color ListBoxColumnHeaderBackgroundTopColor => Pick(0xEE, 0x44);
        public Color ListBoxClickBackgroundTopColor => Pick(0xCC, 0x55);
        public Color ListBoxInactiveTextColor => Pick(0x80, 0x9A);
    }
}

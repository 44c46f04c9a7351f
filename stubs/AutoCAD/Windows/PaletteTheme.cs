// Stand-in for the host UI layer's palette themes (Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme,
// Autodesk.Windows.Palettes.PaletteTheme): the palette theme the host shows (light until set), whether it is dark and
// the background colour of an active text input. Colours are kept as ARGB numbers (no WPF-typed fields: the type
// loads under Mono, which has no WPF).
using System.Windows.Media;

namespace Autodesk.Windows.Palettes
{
    public partial class PaletteTheme
    {
        public static readonly PaletteTheme Light = new PaletteTheme(false, 0xFFFFFFFF);
        /// <summary>
        /// The dark theme's active text input background, 0xFF3B4453, unpacks to alpha 255, red 59,
        /// green 68, blue 83. That is the same as the dark PaletteTabBackgroundColor.
        /// </summary>
        public static readonly PaletteTheme Dark = new PaletteTheme(true, 0xFF3B4453);

        private readonly uint m_textInputActiveBackgroundTop;

        public PaletteTheme(bool isDark, uint textInputActiveBackgroundTopArgb)
        {
            IsDark = isDark;
            m_textInputActiveBackgroundTop = textInputActiveBackgroundTopArgb;
        }

        public bool IsDark { get; }

        // The theme's palette, control, push button, combo box and menu colours (light, or dark when IsDark).
        public Color PaletteTabBackgroundColor => IsDark ? Color.FromRgb(59, 68, 83) : Color.FromRgb(240, 240, 240);
        public Color PaletteContainerBackgroundColor => IsDark ? Color.FromRgb(51, 59, 71) : Color.FromRgb(230, 230, 230);
        public Color PaletteTextActiveColor => IsDark ? Color.FromRgb(245, 245, 245) : Color.FromRgb(0, 0, 0);
        public Color PaletteTextInactiveColor => IsDark ? Color.FromRgb(154, 163, 174) : Color.FromRgb(128, 128, 128);
        public Color ControlTextColor => IsDark ? Color.FromRgb(245, 245, 245) : Color.FromRgb(0, 0, 0);
        public Color ControlActiveTextColor => IsDark ? Color.FromRgb(255, 255, 255) : Color.FromRgb(0, 0, 0);
        public Color ControlDisabledTextColor => IsDark ? Color.FromRgb(110, 119, 130) : Color.FromRgb(160, 160, 160);
        public Color PushButtonBackgroundTopColor => IsDark ? Color.FromRgb(74, 84, 99) : Color.FromRgb(250, 250, 250);
        public Color PushButtonBorderColor => IsDark ? Color.FromRgb(42, 48, 58) : Color.FromRgb(173, 173, 173);
        public Color PushButtonHoverBackgroundTopColor => IsDark ? Color.FromRgb(86, 98, 115) : Color.FromRgb(229, 241, 251);
        public Color ComboBoxActiveBackgroundTopColor => IsDark ? Color.FromRgb(59, 68, 83) : Color.FromRgb(255, 255, 255);
        public Color ComboBoxHoverBackgroundTopColor => IsDark ? Color.FromRgb(86, 98, 115) : Color.FromRgb(229, 241, 251);
        public Color ComboBoxHoverBackgroundBottomColor => IsDark ? Color.FromRgb(79, 90, 106) : Color.FromRgb(217, 235, 249);
        public Color ComboBoxHoverTextColor => IsDark ? Color.FromRgb(255, 255, 255) : Color.FromRgb(0, 0, 0);
        public Color ComboBoxSelectBackgroundTopColor => IsDark ? Color.FromRgb(43, 108, 176) : Color.FromRgb(204, 232, 255);
        public Color ComboBoxSelectBackgroundBottomColor => IsDark ? Color.FromRgb(38, 96, 158) : Color.FromRgb(187, 221, 250);
        public Color ComboBoxSelectTextColor => IsDark ? Color.FromRgb(255, 255, 255) : Color.FromRgb(0, 0, 0);
        public Color MenuBackgroundColor => IsDark ? Color.FromRgb(51, 59, 71) : Color.FromRgb(242, 242, 242);
        public Color MenuItemHoverBackgroundTopColor => IsDark ? Color.FromRgb(43, 108, 176) : Color.FromRgb(145, 201, 247);
        public Color MenuTextColor => IsDark ? Color.FromRgb(245, 245, 245) : Color.FromRgb(0, 0, 0);

        /// <summary>
        /// Each channel is taken by shifting its byte down and then truncating it to byte. For
        /// example, 0xFFFFFFFF gives opaque white (255, 255, 255, 255).
        /// </summary>
        public Color TextInputActiveBackgroundTopColor => Color.FromArgb((byte)(m_textInputActiveBackgroundTop >> 24),
            (byte)(m_textInputActiveBackgroundTop >> 16), (byte)(m_textInputActiveBackgroundTop >> 8), (byte)m_textInputActiveBackgroundTop);
    }

    public class PaletteSettings
    {
        public PaletteTheme CurrentTheme { get; set; } = PaletteTheme.Light;
    }
}

namespace Autodesk.Windows.Themes
{
    public static class ThemeManager
    {
        public static Autodesk.Windows.Palettes.PaletteSettings PaletteSettings { get; } = new Autodesk.Windows.Palettes.PaletteSettings();
    }
}

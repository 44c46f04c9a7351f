// Stand-in for the host palette theme's tab brushes (highlighted tab, tab border), in the light and dark themes' colours.
using System.Windows.Media;

namespace Autodesk.Windows.Palettes
{
    public partial class PaletteTheme
    {
        public Brush TabHighlightBrush => new SolidColorBrush(IsDark ? Color.FromRgb(86, 98, 115) : Color.FromRgb(229, 241, 251));
        public Brush TabBorderBrush => new SolidColorBrush(IsDark ? Color.FromRgb(42, 48, 58) : Color.FromRgb(173, 173, 173));
    }
}

// Stand-in for the host's colour theme (Autodesk.AutoCAD.Windows.Data.ColorThemeEnum, the COLORTHEME values), its
// adaptive ribbon images (Autodesk.Windows.Media.AdaptiveBitmap: the image at a pack URI), its binding helpers (DataBindings) and the ribbon's
// text box and gallery item controls (Autodesk.Private.Windows.TextBoxWithImage on the WPF TextBox, GalleryControl).
namespace Autodesk.AutoCAD.Windows.Data
{
    public enum ColorThemeEnum : short { Dark = 0, Light = 1 }
}

namespace Autodesk.Windows.Media
{
    public class AdaptiveBitmap
    {
        public AdaptiveBitmap(Uri uri) { UriSource = uri; }

        public Uri UriSource { get; }

        /// <summary>The image itself, loaded from its URI when a WPF image is asked for.</summary>
        public static implicit operator System.Windows.Media.ImageSource(AdaptiveBitmap bitmap) =>
            bitmap == null ? null : new System.Windows.Media.Imaging.BitmapImage(bitmap.UriSource);
    }
}

namespace Autodesk.Private.Windows
{
    public class TextBoxWithImage : System.Windows.Controls.TextBox
    {
        public bool ShowImage { get; set; } = true;

        /// <summary>When set, the whole text is selected as the box takes the keyboard focus.</summary>
        public bool SelectTextOnFocus { get; set; }

        protected override void OnGotKeyboardFocus(System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (SelectTextOnFocus)
                SelectAll();
        }
    }

    /// <summary>An item of a ribbon gallery: its text.</summary>
    public class GalleryControl
    {
        public string Text { get; set; }
    }
}

namespace Autodesk.Private.Windows.FlyoutButtonControl { internal static class NamespaceMarker { } }

namespace Autodesk.AutoCAD.Windows.Data
{
    /// <summary>The host's binding helpers: DoNothing leaves a bound value as it is.</summary>
    public static class DataBindings
    {
        public static object DoNothing => System.Windows.Data.Binding.DoNothing;
    }
}

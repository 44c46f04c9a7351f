// Stand-in for the host UI layer's themed images (Autodesk.Windows.Themes.ThemedImageSource): of an image's
// light-theme and dark-theme resources, the one of the current theme (the light one here), loaded from its pack URI.
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Autodesk.Windows.Themes
{
    public class ThemedImageSource
    {
        public bool IsDarkTheme { get; set; }

        /// <summary>The image of the current theme; the paths are "Assembly;component/path" resources.</summary>
        public ImageSource this[string lightImage, string darkImage]
        {
            get
            {
                string path = IsDarkTheme ? darkImage : lightImage;
                return new BitmapImage(new Uri("pack://application:,,,/" + path.TrimStart('/'), UriKind.Absolute));
            }
        }
    }
}

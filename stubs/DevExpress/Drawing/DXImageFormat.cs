// Stands in for DevExpress.Drawing.DXImageFormat (DevExpress is not served): the image formats a
// report exports to, one instance per format, converted from System.Drawing's ImageFormat.
using System.Drawing.Imaging;

namespace DevExpress.Drawing
{
    public sealed class DXImageFormat
    {
        public static readonly DXImageFormat Bmp = new DXImageFormat(ImageFormat.Bmp);
        public static readonly DXImageFormat Gif = new DXImageFormat(ImageFormat.Gif);
        public static readonly DXImageFormat Jpeg = new DXImageFormat(ImageFormat.Jpeg);
        public static readonly DXImageFormat Png = new DXImageFormat(ImageFormat.Png);
        public static readonly DXImageFormat Tiff = new DXImageFormat(ImageFormat.Tiff);
        public static readonly DXImageFormat Emf = new DXImageFormat(ImageFormat.Emf);
        public static readonly DXImageFormat Wmf = new DXImageFormat(ImageFormat.Wmf);

        private DXImageFormat(ImageFormat format)
        {
            ImageFormat = format;
        }

        /// <summary>The System.Drawing format the image is saved in.</summary>
        public ImageFormat ImageFormat { get; }

        public static explicit operator DXImageFormat(ImageFormat format)
        {
            foreach (DXImageFormat f in new[] { Bmp, Gif, Jpeg, Png, Tiff, Emf, Wmf })
                if (f.ImageFormat.Guid == format.Guid)
                    return f;
            return Png;
        }
    }
}

// Stand-in for the host drawing database's preview image (Autodesk.AutoCAD.DatabaseServices.Database.ThumbnailBitmap):
// the image saved with the drawing, none (null) until one is set, since the stand-in's drawing files hold no image.
using System.Drawing;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed partial class Database
    {
        public Bitmap ThumbnailBitmap { get; set; }

        // Whether a save keeps the image the drawing was read with rather than making a new one (the stand-in makes none).
        public bool RetainOriginalThumbnailBitmap { get; set; }

        // The format the drawing's file was saved in: the stand-in reads and writes only its current one.
        public DwgVersion OriginalFileVersion => DwgVersion.Current;
    }
}

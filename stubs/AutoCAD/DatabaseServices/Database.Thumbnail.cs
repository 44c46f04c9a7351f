// Stand-in for the host drawing database's preview image (Autodesk.AutoCAD.DatabaseServices.Database.ThumbnailBitmap):
// the image saved with the drawing, none (null) until one is set, since the stand-in's drawing files hold no image.
using System.Drawing;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed partial class Database
    {
        public Bitmap ThumbnailBitmap { get; set; }
    }
}

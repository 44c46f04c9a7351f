// Stand-in for the host database's drawing limits (system variables LIMMIN/LIMMAX): the corners of the drawing area; a new
// drawing's are the host's imperial defaults 0,0 and 12,9 (like the other header variables here, not written to the file).
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed partial class Database
    {
        public Point2d Limmin { get; set; } = new Point2d(0, 0);
        public Point2d Limmax { get; set; } = new Point2d(12, 9);
    }
}

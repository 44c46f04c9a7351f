// Stand-in for the CAD host's editor screen mapping (Autodesk.AutoCAD.EditorInput.Editor.GetViewportNumber /
// PointToScreen / PointToWorld): the stand-in host shows model space in one tiled viewport (number 2, as the host numbers tiled
// viewports) with one pixel per drawing unit and the drawing origin at the screen origin.
using System.Drawing;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public sealed partial class Editor
    {
        private const int TiledViewportNumber = 2;

        public int GetViewportNumber(Point point) => TiledViewportNumber;

        public Point PointToScreen(Point3d pt, int viewportNumber) => new Point((int)Math.Round(pt.X), (int)Math.Round(-pt.Y));

        public Point3d PointToWorld(Point pt) => new Point3d(pt.X, -pt.Y, 0);
    }
}

/*
 * Holds a drawing path, a tag and an insertion point; the point starts at the origin and both
 * strings start as null.
 */
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public class SplitPointInfo
    {
        public SplitPointInfo()
        {
            this.DwgPath = null;
            this.InsertionPoint = Point3d.Origin;
            this.Tag = null;
        }

        public string DwgPath { get; set; }
        public Point3d InsertionPoint { get; set; }
        public string Tag { get; set; }
    }
}

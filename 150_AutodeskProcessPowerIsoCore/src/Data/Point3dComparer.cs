using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// Points within the global tolerance's EqualPoint are equal; the hash is taken on the
    /// coordinates rounded to that tolerance.
    /// </summary>
    public class Point3dComparer : IEqualityComparer<Point3d>
    {
        public static Point3dComparer Default { get; } = new Point3dComparer();

        public bool Equals(Point3d a, Point3d b) => a.IsEqualTo(b, Tolerance.Global);

        public int GetHashCode(Point3d point)
        {
            double step = Math.Max(Tolerance.Global.EqualPoint, 1e-9) * 2;
            return Math.Round(point.X / step).GetHashCode() ^ (Math.Round(point.Y / step).GetHashCode() * 397) ^ (Math.Round(point.Z / step).GetHashCode() * 7919);
        }
    }
}

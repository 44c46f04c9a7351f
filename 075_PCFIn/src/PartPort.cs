/*
 * Pairs a connection point's position with its end-type string.
 */
using Autodesk.AutoCAD.Geometry;

namespace PCFIn
{
    public struct PartPort
    {
        public Point3d position;
        public string endType;
    }
}

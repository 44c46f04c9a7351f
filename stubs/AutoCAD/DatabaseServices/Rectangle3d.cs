// Stand-in for the CAD host's Rectangle3d (Autodesk.AutoCAD.DatabaseServices): four corner points.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct Rectangle3d
    {
        public Rectangle3d(Point3d upperLeft, Point3d upperRight, Point3d lowerLeft, Point3d lowerRight)
        {
            UpperLeft = upperLeft;
            UpperRight = upperRight;
            LowerLeft = lowerLeft;
            LowerRight = lowerRight;
        }

        public Point3d UpperLeft { get; }
        public Point3d UpperRight { get; }
        public Point3d LowerLeft { get; }
        public Point3d LowerRight { get; }
    }

    /// <summary>Marks a property's unit type for the host's property display.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class UnitTypeAttribute : Attribute
    {
        public UnitTypeAttribute(UnitType unitType) { UnitType = unitType; }

        public UnitType UnitType { get; }
    }
}

// Stand-in for the CAD host's coordinate system (Autodesk.AutoCAD.Geometry.CoordinateSystem3d): origin and three axes.
namespace Autodesk.AutoCAD.Geometry
{
    public struct CoordinateSystem3d
    {
        public CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis)
        {
            Origin = origin;
            Xaxis = xAxis;
            Yaxis = yAxis;
        }

        public Point3d Origin { get; }
        public Vector3d Xaxis { get; }
        public Vector3d Yaxis { get; }
        public Vector3d Zaxis => Xaxis.CrossProduct(Yaxis);

        public static CoordinateSystem3d Identity => new CoordinateSystem3d(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);
    }
}

// Stand-in for the CAD host's 2D polyline (Autodesk.AutoCAD.DatabaseServices.Polyline2d), region creation and boolean
// operations (Region.CreateFromCurves / BooleanOperation, here on the regions' bounding rectangles, which is what
// rectangular areas need), a solid's thickness and normal, and the host's UI system variable bindings
// (Application.UIBindings) and COM application object (Application.AcadApplication, null: there is no COM host).
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum Poly2dType { SimplePoly = 0, FitCurvePoly = 1, QuadSplinePoly = 2, CubicSplinePoly = 3 }

    public enum BooleanOperationType { BoolUnite = 0, BoolIntersect = 1, BoolSubtract = 2 }

    public partial class Polyline2d : PointListEntity
    {
        public Polyline2d() { }

        public Polyline2d(Poly2dType type, Point3dCollection vertices, double elevation, bool closed, double startWidth, double endWidth, DoubleCollection bulges)
        {
            PolyType = type;
            Closed = closed;
            foreach (Point3d p in vertices)
                m_points.Add(new Point3d(p.X, p.Y, elevation));
        }

        public Poly2dType PolyType { get; set; }
        public new bool Closed { get; set; }
        internal List<Point3d> Vertices => m_points;
    }

    public partial class Solid
    {
        public double Thickness { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
    }

    public partial class Region
    {
        /// <summary>One region per closed polyline among the curves.</summary>
        public static DBObjectCollection CreateFromCurves(DBObjectCollection curves)
        {
            var regions = new DBObjectCollection();
            foreach (DBObject curve in curves)
            {
                List<Point3d> points = curve is Polyline2d p2 && p2.Closed ? p2.Vertices
                    : curve is Polyline p && p.Closed ? Enumerable.Range(0, p.NumberOfVertices).Select(p.GetPoint3dAt).ToList() : null;
                if (points != null && points.Count > 2)
                    regions.Add(new Region { m_points = new List<Point3d>(points) });
            }
            return regions;
        }

        /// <summary>Unites, intersects or subtracts the other region, taken by bounding rectangles; the other becomes empty.</summary>
        public void BooleanOperation(BooleanOperationType operation, Region otherRegion)
        {
            Extents3d a = GeometricExtents, b = otherRegion.GeometricExtents;
            Point3d min, max;
            switch (operation)
            {
                case BooleanOperationType.BoolUnite:
                    min = new Point3d(Math.Min(a.MinPoint.X, b.MinPoint.X), Math.Min(a.MinPoint.Y, b.MinPoint.Y), a.MinPoint.Z);
                    max = new Point3d(Math.Max(a.MaxPoint.X, b.MaxPoint.X), Math.Max(a.MaxPoint.Y, b.MaxPoint.Y), a.MinPoint.Z);
                    break;
                case BooleanOperationType.BoolIntersect:
                    min = new Point3d(Math.Max(a.MinPoint.X, b.MinPoint.X), Math.Max(a.MinPoint.Y, b.MinPoint.Y), a.MinPoint.Z);
                    max = new Point3d(Math.Min(a.MaxPoint.X, b.MaxPoint.X), Math.Min(a.MaxPoint.Y, b.MaxPoint.Y), a.MinPoint.Z);
                    break;
                default:
                    // the rectangle left after cutting the other off one side (the larger remaining part)
                    min = a.MinPoint;
                    max = a.MaxPoint;
                    if (b.MinPoint.X <= a.MinPoint.X && b.MaxPoint.X >= a.MaxPoint.X)
                    {
                        if (b.MinPoint.Y - a.MinPoint.Y >= a.MaxPoint.Y - b.MaxPoint.Y) max = new Point3d(max.X, Math.Min(max.Y, b.MinPoint.Y), max.Z);
                        else min = new Point3d(min.X, Math.Max(min.Y, b.MaxPoint.Y), min.Z);
                    }
                    else if (b.MinPoint.Y <= a.MinPoint.Y && b.MaxPoint.Y >= a.MaxPoint.Y)
                    {
                        if (b.MinPoint.X - a.MinPoint.X >= a.MaxPoint.X - b.MaxPoint.X) max = new Point3d(Math.Min(max.X, b.MinPoint.X), max.Y, max.Z);
                        else min = new Point3d(Math.Max(min.X, b.MaxPoint.X), min.Y, min.Z);
                    }
                    break;
            }
            m_points = max.X > min.X && max.Y > min.Y
                ? new List<Point3d> { min, new Point3d(max.X, min.Y, min.Z), max, new Point3d(min.X, max.Y, min.Z) }
                : new List<Point3d>();
            otherRegion.m_points = new List<Point3d>();
        }
    }
}

namespace Autodesk.AutoCAD.Geometry
{
    public class DoubleCollection : List<double>
    {
        public DoubleCollection() { }
        public DoubleCollection(double[] values) : base(values) { }
    }
}

namespace Autodesk.AutoCAD.Interop.Common
{
    public enum AcSaveAsType { ac2000_dwg = 12, ac2004_dwg = 24, ac2007_dwg = 36, ac2010_dwg = 48, ac2013_dwg = 60, ac2018_dwg = 64, acNative = ac2018_dwg }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static partial class Application
    {
        /// <summary>The host's COM application object; none here.</summary>
        public static object AcadApplication => null;

        public static UIBindings UIBindings { get; } = new UIBindings();

        public static System.Windows.Forms.DialogResult ShowModalDialog(IntPtr owner, System.Windows.Forms.Form formToShow) => formToShow.ShowDialog();
    }

    public class UIBindings
    {
        public SystemVariables SystemVariables { get; } = new SystemVariables();

        public BlockEditor BlockEditor { get; } = new BlockEditor();
    }

    /// <summary>The block editor's state: the block being edited (none here: the stand-in has no block editor).</summary>
    public class BlockEditor
    {
        public string BlockName => string.Empty;
    }

    public class SystemVariables
    {
        public SystemVariable this[string name] => new SystemVariable(name);
    }

    /// <summary>A system variable read and written through the host's variables.</summary>
    public class SystemVariable
    {
        private readonly string m_name;

        public SystemVariable(string name) { m_name = name; }

        public object Value { get => Application.GetSystemVariable(m_name); set => Application.SetSystemVariable(m_name, value); }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}

/*
 * Holds a component's connection point: a position plus its name, bore, end connection type and
 * facing direction. For XML, the position is written as X, Y and Z attributes while Point and
 * Direction are skipped, so Direction is lost on a round trip. The implicit conversions and
 * operators let it stand in wherever a Point3d is expected. Comparisons look only at the position.
 */
using System.Xml.Serialization;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// A named connection point of a component: its position, the bore there, the end's connection
    /// type (PCF's end-point connection, e.g. "BW" or "FL") and the direction the end faces.
    /// </summary>
    public struct IsoPoint3d
    {
        /// <summary>
        /// Leaves name and connection type null and diameter 0; the implicit conversion from
        /// Point3d goes through here.
        /// </summary>
        public IsoPoint3d(Point3d point) : this(null, point, 0, null)
        {
        }

        public IsoPoint3d(string name, Point3d point, double diameter, string connectionType)
        {
            Name = name;
            Point = point;
            Diameter = diameter;
            ConnectionType = connectionType;
            // Direction starts as the zero vector until a caller sets it.
            Direction = new Vector3d(0, 0, 0);
        }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlIgnore]
        public Point3d Point { get; set; }

        // The point's coordinates as written to and read from XML.
        [XmlAttribute]
        public double X { get => Point.X; set => Point = new Point3d(value, Point.Y, Point.Z); }

        /// <summary>
        /// Each coordinate setter rebuilds Point and keeps the other two coordinates, so the three
        /// attributes can be read in any order.
        /// </summary>
        [XmlAttribute]
        public double Y { get => Point.Y; set => Point = new Point3d(Point.X, value, Point.Z); }

        [XmlAttribute]
        public double Z { get => Point.Z; set => Point = new Point3d(Point.X, Point.Y, value); }

        [XmlAttribute]
        public double Diameter { get; set; }

        [XmlAttribute]
        public string ConnectionType { get; set; }

        [XmlIgnore]
        public Vector3d Direction { get; set; }

        public static implicit operator Point3d(IsoPoint3d point) => point.Point;

        public static implicit operator IsoPoint3d(Point3d point) => new IsoPoint3d(point);

        /// <summary>
        /// Compares positions within AutoCAD's global tolerance. Two points with different names or
        /// diameters at one spot are equal.
        /// </summary>
        public static bool operator ==(IsoPoint3d a, IsoPoint3d b) => a.Point.IsEqualTo(b.Point);

        public static bool operator ==(IsoPoint3d a, Point3d b) => a.Point.IsEqualTo(b);

        public static bool operator !=(IsoPoint3d a, Point3d b) => !(a == b);

        public static bool operator ==(Point3d a, IsoPoint3d b) => b == a;

        public static bool operator !=(Point3d a, IsoPoint3d b) => !(b == a);

        /// <summary>
        /// The result is a plain Point3d; name, diameter, connection type and direction are
        /// dropped.
        /// </summary>
        public static Point3d operator -(IsoPoint3d a, Vector3d v) => a.Point - v;

        public bool IsEqualTo(Point3d point) => Point.IsEqualTo(point);

        public Vector3d GetVectorTo(Point3d point) => Point.GetVectorTo(point);

        public Point3d TransformBy(Matrix3d transform) => Point.TransformBy(transform);

        public static bool operator !=(IsoPoint3d a, IsoPoint3d b) => !(a == b);

        public static Point3d operator +(IsoPoint3d a, Vector3d v) => a.Point + v;

        public double DistanceTo(Point3d point) => Point.DistanceTo(point);

        public static Vector3d operator -(IsoPoint3d a, Point3d b) => a.Point - b;

        public static Vector3d operator -(IsoPoint3d a, IsoPoint3d b) => a.Point - b.Point;

        public override string ToString() => Name + " " + Point;
    }
}

// Stand-in for the CAD host's dimensions (Autodesk.AutoCAD.DatabaseServices.Dimension / RotatedDimension /
// AlignedDimension / Point3AngularDimension): the measured points, the style and the per-dimension overrides callers
// set; the measurement computed from the points; exploded into its lines and its text.
using System.Globalization;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class Dimension : Entity
    {
        private Vector3d m_normal = Vector3d.ZAxis;
        private Point3d? m_textPosition;

        public ObjectId DimensionStyle { get; set; }
        public string DimensionStyleName => DimensionStyle.Object is DimStyleTableRecord r ? r.Name : "Standard";
        public string DimensionText { get; set; } = string.Empty;
        /// <summary>
        /// Only Normal and TextPosition check that the object is open for write, and every other
        /// setter changes the dimension regardless, whereas AutoCAD throws when an object that is
        /// not open for write is modified.
        /// </summary>
        public Vector3d Normal { get => m_normal; set { AssertWriteEnabled(); m_normal = value.GetNormal(); } }
        public double Elevation { get; set; }
        public ObjectId TextStyleId { get; set; }
        public double TextRotation { get; set; }
        public bool UsingDefaultTextPosition => m_textPosition == null;
        public Point3d TextPosition { get => m_textPosition ?? DefaultTextPosition(); set { AssertWriteEnabled(); m_textPosition = value; } }

        // Overrides of the style's variables, named as the host names them.
        public bool Dimse1 { get; set; }
        public bool Dimse2 { get; set; }
        public bool Dimsd1 { get; set; }
        public bool Dimsd2 { get; set; }
        /// <summary>
        /// Dimtih, Dimtoh and, below, Dimexe, Dimexo, Dimasz, Dimtad, Dimtmove, Dimtfill, Dimlunit
        /// and the three colours are only stored, because nothing in this stub reads them, while
        /// AutoCAD lays out, sizes and colours the dimension with them.
        /// </summary>
        public bool Dimtih { get; set; }
        public bool Dimtoh { get; set; }
        public bool Dimtxtdirection { get; set; }
        public double Dimexe { get; set; } = 0.18;
        public double Dimexo { get; set; } = 0.0625;
        public double Dimasz { get; set; } = 0.18;
        public double Dimtxt { get; set; } = 0.18;
        public double Dimlfac { get; set; } = 1;
        public double Dimscale { get; set; } = 1;
        public int Dimtad { get; set; }
        public int Dimtmove { get; set; }
        public DimensionFill Dimtfill { get; set; }
        public int Dimlunit { get; set; } = 2;
        public int Dimdec { get; set; } = 4;
        public Color Dimclre { get; set; } = Color.FromColorIndex(ColorMethod.ByBlock, 0);
        public Color Dimclrd { get; set; } = Color.FromColorIndex(ColorMethod.ByBlock, 0);
        public Color Dimclrt { get; set; } = Color.FromColorIndex(ColorMethod.ByBlock, 0);
        public ObjectId Dimtxsty { get => TextStyleId; set => TextStyleId = value; }

        /// <summary>The measured length (or angle, in radians).</summary>
        public abstract double Measurement { get; }

        /// <summary>The text drawn: the override text with "&lt;&gt;" standing for the measurement, else the measurement.</summary>
        public string FormatMeasurement()
        {
            // The text is always a fixed-point decimal with Dimdec places, angles included, so
            // AutoCAD's other unit formats, zero suppression, angular precision and degree sign
            // have no effect here.
            string measured = DisplayedMeasurement.ToString("F" + Dimdec, CultureInfo.InvariantCulture);
            return string.IsNullOrEmpty(DimensionText) ? measured : DimensionText.Replace("<>", measured);
        }

        /// <summary>The measurement as the text shows it: lengths scaled by Dimlfac.</summary>
        internal virtual double DisplayedMeasurement => Measurement * Dimlfac;

        /// <summary>The dimension's lines, as (start, end) pairs.</summary>
        internal abstract IEnumerable<(Point3d start, Point3d end)> Lines();

        internal abstract Point3d DefaultTextPosition();

        internal abstract Vector3d TextDirection();

        internal override IEnumerable<Point3d> ExtentPoints() => Lines().SelectMany(l => new[] { l.start, l.end }).Concat(new[] { TextPosition });

        /// <summary>
        /// This gives only lines and one MText, whereas AutoCAD's explode also gives the arrowheads
        /// and the definition points.
        /// </summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            foreach (var (start, end) in Lines())
            {
                var line = new Line(start, end);
                line.SetPropertiesFrom(this);
                entitySet.Add(line);
            }
            // Dimscale scales only the text height here, unlike AutoCAD, where it scales every
            // size of the dimension.
            var text = new MText
            {
                Contents = FormatMeasurement(),
                Location = TextPosition,
                TextHeight = Dimtxt * Dimscale,
                TextStyleId = TextStyleId,
                Attachment = AttachmentPoint.MiddleCenter,
                Normal = m_normal,
            };
            text.Direction = Dimtxtdirection ? -TextDirection() : TextDirection();
            text.SetPropertiesFrom(this);
            entitySet.Add(text);
        }

        protected internal override bool SubWorldDraw(WorldDraw wd)
        {
            var parts = new DBObjectCollection();
            Explode(parts);
            foreach (Entity part in parts)
                part.SubWorldDraw(wd);
            return true;
        }

        protected internal override void SubTransformBy(Matrix3d transform)
        {
            m_normal = m_normal.TransformBy(transform).GetNormal();
            if (m_textPosition != null)
                m_textPosition = m_textPosition.Value.TransformBy(transform);
        }

        internal override void WriteFields(DrawingFileWriter writer)
        {
            base.WriteFields(writer);
            if (!DimensionStyle.IsNull) writer.Add("style", DimensionStyle);
            if (!string.IsNullOrEmpty(DimensionText)) writer.Add("text", DimensionText);
            if (m_textPosition != null) writer.Add("textposition", m_textPosition.Value);
            if (m_normal != Vector3d.ZAxis) writer.Add("normal", m_normal);
            if (Dimlfac != 1) writer.Add("dimlfac", Dimlfac);
            writer.Add("measurement", Measurement);
        }

        internal override void ReadFields(DrawingFileReader reader)
        {
            base.ReadFields(reader);
            DimensionStyle = reader.Id("style", DimensionStyle);
            DimensionText = reader.String("text", DimensionText);
            if (reader.String("textposition", null) != null)
                m_textPosition = reader.Point("textposition", Point3d.Origin);
            m_normal = reader.Point("normal", Point3d.Origin + m_normal).GetAsVector();
            Dimlfac = reader.Double("dimlfac", Dimlfac);
        }
    }

    /// <summary>A linear dimension measured along its rotation in its plane.</summary>
    public class RotatedDimension : Dimension
    {
        public RotatedDimension() { }

        public RotatedDimension(double rotation, Point3d line1Point, Point3d line2Point, Point3d dimensionLinePoint, string dimensionText, ObjectId dimensionStyle)
        {
            Rotation = rotation;
            XLine1Point = line1Point;
            XLine2Point = line2Point;
            DimLinePoint = dimensionLinePoint;
            DimensionText = dimensionText ?? string.Empty;
            DimensionStyle = dimensionStyle;
        }

        public double Rotation { get; set; }
        /// <summary>
        /// Oblique is stored only, so the extension lines stay square to the dimension line,
        /// whereas AutoCAD slants them by this angle.
        /// </summary>
        public double Oblique { get; set; }
        public Point3d XLine1Point { get; set; }
        public Point3d XLine2Point { get; set; }
        public Point3d DimLinePoint { get; set; }

        internal override Vector3d TextDirection() => Vector3d.XAxis.RotateBy(Rotation, Vector3d.ZAxis).TransformBy(Matrix3d.PlaneToWorld(Normal));

        public override double Measurement => Math.Abs((XLine2Point - XLine1Point).DotProduct(TextDirection()));

        /// <summary>The two points where the extension lines meet the dimension line.</summary>
        private (Point3d, Point3d) DimensionLineEnds()
        {
            Vector3d along = TextDirection();
            return (DimLinePoint + along * (XLine1Point - DimLinePoint).DotProduct(along),
                    DimLinePoint + along * (XLine2Point - DimLinePoint).DotProduct(along));
        }

        internal override Point3d DefaultTextPosition()
        {
            var (a, b) = DimensionLineEnds();
            return a + (b - a) * 0.5;
        }

        internal override IEnumerable<(Point3d start, Point3d end)> Lines()
        {
            var (a, b) = DimensionLineEnds();
            // AutoCAD suppresses each half of the dimension line on its own with Dimsd1 and
            // Dimsd2, but here the whole line, like the angular arc below, is drawn unless both
            // are set.
            if (!Dimsd1 || !Dimsd2) yield return (a, b);
            if (!Dimse1) yield return (XLine1Point, a);
            if (!Dimse2) yield return (XLine2Point, b);
        }

        protected internal override void SubTransformBy(Matrix3d transform)
        {
            Vector3d direction = TextDirection().TransformBy(transform);
            base.SubTransformBy(transform);
            XLine1Point = XLine1Point.TransformBy(transform);
            XLine2Point = XLine2Point.TransformBy(transform);
            DimLinePoint = DimLinePoint.TransformBy(transform);
            Vector3d local = direction.TransformBy(Matrix3d.WorldToPlane(Normal));
            Rotation = Math.Atan2(local.Y, local.X);
        }

        internal override void WriteFields(DrawingFileWriter writer)
        {
            base.WriteFields(writer);
            writer.Add("xline1", XLine1Point);
            writer.Add("xline2", XLine2Point);
            writer.Add("dimline", DimLinePoint);
            if (Rotation != 0) writer.Add("rotation", Rotation);
        }

        internal override void ReadFields(DrawingFileReader reader)
        {
            base.ReadFields(reader);
            XLine1Point = reader.Point("xline1", XLine1Point);
            XLine2Point = reader.Point("xline2", XLine2Point);
            DimLinePoint = reader.Point("dimline", DimLinePoint);
            Rotation = reader.Double("rotation", Rotation);
        }
    }

    /// <summary>A linear dimension measured along the line between its points.</summary>
    public class AlignedDimension : RotatedDimension
    {
        public AlignedDimension() { }

        public AlignedDimension(Point3d line1Point, Point3d line2Point, Point3d dimensionLinePoint, string dimensionText, ObjectId dimensionStyle)
            : base(0, line1Point, line2Point, dimensionLinePoint, dimensionText, dimensionStyle) { }

        internal override Vector3d TextDirection() => (XLine2Point - XLine1Point).GetNormal();
    }

    /// <summary>An angle at a vertex between two points, its arc through the arc point.</summary>
    public class Point3AngularDimension : Dimension
    {
        public Point3AngularDimension() { }

        public Point3AngularDimension(Point3d centerPoint, Point3d xLine1Point, Point3d xLine2Point, Point3d arcPoint, string dimensionText, ObjectId dimensionStyle)
        {
            CenterPoint = centerPoint;
            XLine1Point = xLine1Point;
            XLine2Point = xLine2Point;
            ArcPoint = arcPoint;
            DimensionText = dimensionText ?? string.Empty;
            DimensionStyle = dimensionStyle;
        }

        public Point3d CenterPoint { get; set; }
        public Point3d XLine1Point { get; set; }
        public Point3d XLine2Point { get; set; }
        public Point3d ArcPoint { get; set; }

        public override double Measurement => (XLine1Point - CenterPoint).GetAngleTo(XLine2Point - CenterPoint);

        /// <summary>Angles show in degrees.</summary>
        internal override double DisplayedMeasurement => Measurement * 180 / Math.PI;

        internal override Point3d DefaultTextPosition() => ArcPoint;

        internal override Vector3d TextDirection()
        {
            Vector3d radial = ArcPoint - CenterPoint;
            return radial.IsZeroLength() ? Vector3d.XAxis : Normal.CrossProduct(radial).GetNormal();
        }

        internal override IEnumerable<(Point3d start, Point3d end)> Lines()
        {
            double radius = CenterPoint.DistanceTo(ArcPoint);
            Vector3d v1 = (XLine1Point - CenterPoint).GetNormal(), v2 = (XLine2Point - CenterPoint).GetNormal();
            if (!Dimse1) yield return (CenterPoint, CenterPoint + v1 * radius);
            if (!Dimse2) yield return (CenterPoint, CenterPoint + v2 * radius);
            if (Dimsd1 && Dimsd2)
                yield break;
            // The arc as chords of at most 10 degrees.
            int steps = Math.Max(1, (int)Math.Ceiling(Measurement / (Math.PI / 18)));
            Vector3d axis = v1.CrossProduct(v2);
            if (axis.IsZeroLength())
                axis = Normal;
            for (int i = 0; i < steps; i++)
                yield return (CenterPoint + v1.RotateBy(Measurement * i / steps, axis) * radius,
                              CenterPoint + v1.RotateBy(Measurement * (i + 1) / steps, axis) * radius);
        }

        protected internal override void SubTransformBy(Matrix3d transform)
        {
            base.SubTransformBy(transform);
            CenterPoint = CenterPoint.TransformBy(transform);
            XLine1Point = XLine1Point.TransformBy(transform);
            XLine2Point = XLine2Point.TransformBy(transform);
            ArcPoint = ArcPoint.TransformBy(transform);
        }

        internal override void WriteFields(DrawingFileWriter writer)
        {
            base.WriteFields(writer);
            writer.Add("center", CenterPoint);
            writer.Add("xline1", XLine1Point);
            writer.Add("xline2", XLine2Point);
            writer.Add("arc", ArcPoint);
        }

        internal override void ReadFields(DrawingFileReader reader)
        {
            base.ReadFields(reader);
            CenterPoint = reader.Point("center", CenterPoint);
            XLine1Point = reader.Point("xline1", XLine1Point);
            XLine2Point = reader.Point("xline2", XLine2Point);
            ArcPoint = reader.Point("arc", ArcPoint);
        }
    }

    /// <summary>
    /// The dimension text's background fill: 0 none, 1 the drawing's background, 2 the fill colour.
    /// </summary>
    public struct DimensionFill
    {
        private readonly int _value;

        public DimensionFill(int value) { _value = value; }

        public bool IsOff => _value == 0;

        public static implicit operator int(DimensionFill fill) => fill._value;

        public static implicit operator DimensionFill(int value) => new DimensionFill(value);
    }
}

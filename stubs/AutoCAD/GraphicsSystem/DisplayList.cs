// The stand-in's "screen" (there is no graphics system): drawing a space runs every entity through the drawable
// overrule chain into a recording context, and each primitive becomes one line of text with the colour and
// transparency it was drawn with. The host runner's REGEN command prints these lines.
using System.Globalization;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.GraphicsSystem
{
    public static class DisplayList
    {
        /// <summary>Draws the entities of a space (model space when null) and returns what was drawn, one line per primitive.</summary>
        public static IList<string> Draw(Database database, ObjectId spaceId)
        {
            var recorder = new RecordingWorldDraw(database);
            using (Transaction tr = database.TransactionManager.StartTransaction())
            {
                if (spaceId.IsNull)
                    spaceId = ((BlockTable)tr.GetObject(database.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace];
                var space = (BlockTableRecord)tr.GetObject(spaceId, OpenMode.ForRead);
                foreach (ObjectId id in space)
                {
                    var entity = (Entity)tr.GetObject(id, OpenMode.ForRead);
                    if (entity.Visible)
                        recorder.DrawTop(entity);
                }
                tr.Commit();
            }
            return recorder.Lines;
        }

        private sealed class RecordingWorldDraw : WorldDraw
        {
            private readonly Database m_database;
            private readonly RecordingGeometry m_geometry;
            private readonly SubEntityTraits m_traits = new SubEntityTraits();
            private readonly Stack<Matrix3d> m_transforms = new Stack<Matrix3d>();
            private string m_subject = string.Empty;

            public RecordingWorldDraw(Database database)
            {
                m_database = database;
                m_geometry = new RecordingGeometry(this);
                m_transforms.Push(Matrix3d.Identity);
            }

            public List<string> Lines { get; } = new List<string>();
            public override WorldGeometry Geometry => m_geometry;
            public override SubEntityTraits SubEntityTraits => m_traits;

            public void DrawTop(Drawable drawable)
            {
                string previous = m_subject;
                m_subject = drawable is Entity e ? e.Handle + " " + e.GetType().Name : drawable.GetType().Name;
                DrawNested(drawable);
                m_subject = previous;
            }

            public void DrawNested(Drawable drawable)
            {
                EntityColor color = m_traits.TrueColor;
                Transparency transparency = m_traits.Transparency;
                ObjectId layer = m_traits.LayerId;
                drawable.SetAttributes(m_traits);
                // ByBlock takes the colour of the block reference being drawn.
                if (m_traits.TrueColor.IsByBlock)
                    m_traits.TrueColor = color;
                // The bool that WorldDraw returns is dropped, so ViewportDraw never runs here,
                // whereas the host follows a false result with ViewportDraw.
                drawable.WorldDraw(this);
                m_traits.TrueColor = color;
                m_traits.Transparency = transparency;
                m_traits.LayerId = layer;
            }

            public Matrix3d Transform => m_transforms.Peek();
            public void Push(Matrix3d matrix) => m_transforms.Push(m_transforms.Peek() * matrix);
            public void Pop() { if (m_transforms.Count > 1) m_transforms.Pop(); }

            public void Record(string primitive)
            {
                Lines.Add(m_subject + " " + primitive + " color=" + ColorText() + (m_traits.Transparency.IsByAlpha ? " alpha=" + m_traits.Transparency.Alpha : string.Empty));
            }

            /// <summary>ByLayer resolves to the layer's colour, as the screen shows it.</summary>
            private string ColorText()
            {
                EntityColor color = m_traits.TrueColor;
                if (color.IsByLayer && m_traits.LayerId.Database == m_database && !m_traits.LayerId.IsNull)
                    color = ((LayerTableRecord)m_traits.LayerId.GetObject(OpenMode.ForRead)).Color.EntityColor;
                return color.IsByColor ? $"{color.Red},{color.Green},{color.Blue}" : color.ColorIndex.ToString(CultureInfo.InvariantCulture);
            }
        }

        private sealed class RecordingGeometry : WorldGeometry
        {
            private readonly RecordingWorldDraw m_draw;

            public RecordingGeometry(RecordingWorldDraw draw) { m_draw = draw; }

            private Point3d P(Point3d p) => p.TransformBy(m_draw.Transform);

            public override bool WorldLine(Point3d startPoint, Point3d endPoint)
            {
                m_draw.Record("line " + P(startPoint) + "-" + P(endPoint));
                return false;
            }

            public override bool Circle(Point3d center, double radius, Vector3d normal)
            {
                // The normal is ignored, so only the centre and radius show; the host draws the
                // circle in the plane of that normal.
                m_draw.Record("circle " + P(center) + " r=" + (radius * m_draw.Transform.GetScale()).ToString("R", CultureInfo.InvariantCulture));
                return false;
            }

            public override bool CircularArc(Point3d center, double radius, Vector3d normal, Vector3d startVector, double sweepAngle, ArcType arcType)
            {
                // startVector and arcType are ignored, so where the arc starts and whether it is a
                // sector or a chord go unrecorded.
                m_draw.Record("arc " + P(center) + " r=" + (radius * m_draw.Transform.GetScale()).ToString("R", CultureInfo.InvariantCulture)
                    + " sweep=" + sweepAngle.ToString("R", CultureInfo.InvariantCulture));
                return false;
            }

            public override bool Text(Point3d position, Vector3d normal, Vector3d direction, double height, double width, double oblique, string message)
            {
                // Height, width, direction, normal and oblique are ignored; only the position and
                // the message are recorded.
                m_draw.Record("text " + P(position) + " \"" + message + "\"");
                return false;
            }

            public override bool Polyline(Point3dCollection points, Vector3d normal, IntPtr subEntityMarker)
            {
                // The normal and subEntityMarker are ignored.
                m_draw.Record("polyline " + string.Join("-", points.Cast<Point3d>().Select(p => P(p).ToString())));
                return false;
            }

            public override bool PushModelTransform(Matrix3d matrix) { m_draw.Push(matrix); return true; }
            public override bool PopModelTransform() { m_draw.Pop(); return true; }
            public override bool Draw(Drawable drawable) { m_draw.DrawNested(drawable); return true; }
        }
    }
}

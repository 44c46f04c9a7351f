// Stand-in for the host's graphics system objects (Autodesk.AutoCAD.GraphicsSystem Manager, Device, View, Model) as
// preview controls use them. There is no screen: a device keeps its views and size, a view its camera (eye, target,
// up, field width and height) and the drawables added to it; Update draws them into the stand-in's display list.
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.GraphicsSystem
{
    public class Manager
    {
        internal Manager(ApplicationServices.Document document) { Document = document; }

        internal ApplicationServices.Document Document { get; }

        /// <summary>The display's size in device-independent units: the primary screen's (none without one).</summary>
        public System.Drawing.Size DeviceIndependentDisplaySize =>
            System.Windows.Forms.Screen.PrimaryScreen != null ? System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size : System.Drawing.Size.Empty;
    }

    public class Model : IDisposable
    {
        public void Dispose() { }
    }

    public class Device : IDisposable
    {
        private readonly List<View> m_views = new List<View>();

        public System.Drawing.Size Size { get; private set; }
        public System.Drawing.Color BackgroundColor { get; set; }
        public IList<View> Views => m_views;

        public void OnSize(System.Drawing.Size size) => Size = size;
        public bool Add(View view) { if (!m_views.Contains(view)) m_views.Add(view); return true; }
        public bool Erase(View view) => m_views.Remove(view);
        public void Dispose() => m_views.Clear();
    }

    public class View : IDisposable
    {
        private readonly List<Drawable> m_drawables = new List<Drawable>();

        public Point3d Position { get; private set; } = new Point3d(0, 0, 1);
        public Point3d Target { get; private set; }
        public Vector3d UpVector { get; private set; } = Vector3d.YAxis;
        public double FieldWidth { get; private set; } = 1;
        public double FieldHeight { get; private set; } = 1;
        public IList<Drawable> Drawables => m_drawables;
        /// <summary>The visual style the view draws with (an entry of the drawing's ACAD_VISUALSTYLE dictionary).</summary>
        public ObjectId VisualStyleId { get; set; }
        /// <summary>What the last Update drew, one line per primitive.</summary>
        public IList<string> Drawn { get; private set; } = new List<string>();

        public void SetView(Point3d position, Point3d target, Vector3d upVector, double fieldWidth, double fieldHeight)
        {
            Position = position;
            Target = target;
            UpVector = upVector;
            FieldWidth = fieldWidth;
            FieldHeight = fieldHeight;
        }

        /// <summary>World to eye coordinates: the target at the origin, looking down -Z with the up vector as Y.</summary>
        public Matrix3d ViewingMatrix
        {
            get
            {
                Vector3d z = Target.GetVectorTo(Position).GetNormal();
                Vector3d x = UpVector.CrossProduct(z).GetNormal();
                Vector3d y = z.CrossProduct(x);
                return Matrix3d.AlignCoordinateSystem(Target, x, y, z, Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
            }
        }

        /// <summary>World to device: the viewing matrix scaled so the field fills a unit square.</summary>
        public Matrix3d WorldToDeviceMatrix => Matrix3d.Scaling(1.0 / Math.Max(FieldWidth, FieldHeight), Point3d.Origin) * ViewingMatrix;

        /// <summary>Moves the camera (eye and target) by a vector in eye coordinates.</summary>
        public void Dolly(Vector3d vector)
        {
            Vector3d world = vector.TransformBy(ViewingMatrix.Inverse());
            Position += world;
            Target += world;
        }

        public void Zoom(double factor)
        {
            FieldWidth /= factor;
            FieldHeight /= factor;
        }

        public void ZoomExtents(Point3d minPoint, Point3d maxPoint)
        {
            Point3d center = minPoint + (maxPoint - minPoint) / 2.0;
            Vector3d eye = Target.GetVectorTo(Position);
            Target = center;
            Position = center + eye;
            FieldWidth = Math.Max(maxPoint.X - minPoint.X, 1e-6);
            FieldHeight = Math.Max(maxPoint.Y - minPoint.Y, 1e-6);
        }

        public bool Add(Drawable drawable, Model model) { m_drawables.Add(drawable); return true; }
        public bool Erase(Drawable drawable) => m_drawables.Remove(drawable);
        public void EraseAll() => m_drawables.Clear();
        public void Invalidate() { }
        /// <summary>Whether the view is being moved interactively (between BeginInteractivity and EndInteractivity).</summary>
        public bool IsInteractive { get; private set; }
        public void BeginInteractivity(double frameRateInHz) => IsInteractive = true;
        public void EndInteractivity() => IsInteractive = false;

        public void Update()
        {
            var drawn = new List<string>();
            foreach (Drawable drawable in m_drawables)
            {
                if (drawable is Entity entity && entity.Database != null)
                    drawn.Add(entity.GetType().Name + " " + entity.Handle);
                else if (drawable is BlockTableRecord record)
                    drawn.Add("BlockTableRecord " + record.Name);
            }
            Drawn = drawn;
        }

        public void Dispose() => m_drawables.Clear();
    }
}

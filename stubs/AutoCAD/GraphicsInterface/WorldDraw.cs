// Stand-in for the CAD host's drawing context (Autodesk.AutoCAD.GraphicsInterface.WorldDraw / ViewportDraw,
// SubEntityTraits, WorldGeometry): objects draw primitives through Geometry with the current traits.
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public enum RegenType
    {
        InvalidRegenType = 0,
        StandardDisplay = 2,
        HideOrShadeCommand = 3,
        RenderCommand = 4,
        ForExplode = 5,
        ForExtents = 6,
    }

    public enum ArcType
    {
        ArcSimple = 0,
        ArcSector = 1,
        ArcChord = 2,
    }

    /// <summary>The traits primitives are drawn with; SubEntityTraits is the per-call form.</summary>
    public class DrawableTraits : Runtime.RXObject
    {
        public short Color
        {
            get => TrueColor.ColorIndex;
            set => TrueColor = new EntityColor(ColorMethod.ByAci, value);
        }

        public EntityColor TrueColor { get; set; } = new EntityColor(ColorMethod.ByLayer, 256);
        public Transparency Transparency { get; set; } = new Transparency(TransparencyMethod.ByLayer);
        public ObjectId LayerId { get; set; }
        public ObjectId LineTypeId { get; set; }
        public LineWeight LineWeight { get; set; } = LineWeight.ByLayer;
        public double Thickness { get; set; }
    }

    public class SubEntityTraits : DrawableTraits
    {
        public ObjectId Layer { get; set; }
        public ObjectId LineType { get; set; }
        public double LineTypeScale { get; set; } = 1;
        public ObjectId Material { get; set; }
    }

    public abstract class Geometry : Runtime.RXObject
    {
        public abstract bool WorldLine(Point3d startPoint, Point3d endPoint);
        public abstract bool Circle(Point3d center, double radius, Vector3d normal);
        public abstract bool CircularArc(Point3d center, double radius, Vector3d normal, Vector3d startVector, double sweepAngle, ArcType arcType);
        public abstract bool Text(Point3d position, Vector3d normal, Vector3d direction, double height, double width, double oblique, string message);
        public abstract bool Polyline(Point3dCollection points, Vector3d normal, IntPtr subEntityMarker);
        public abstract bool PushModelTransform(Matrix3d matrix);
        public abstract bool PopModelTransform();
        public abstract bool Draw(Drawable drawable);
    }

    public abstract class WorldGeometry : Geometry { }

    public abstract class ViewportGeometry : Geometry { }

    public abstract class WorldDraw : Runtime.RXObject
    {
        public abstract WorldGeometry Geometry { get; }
        public abstract SubEntityTraits SubEntityTraits { get; }
        /// <summary>
        /// Always StandardDisplay in this stub, while the host reports the regen under way, such as
        /// ForExplode or ForExtents.
        /// </summary>
        public virtual RegenType RegenType => RegenType.StandardDisplay;
        /// <summary>
        /// Never true here; in the host it turns true when the user cancels a regen.
        /// </summary>
        public virtual bool RegenAbort => false;
        public virtual bool IsDragging => false;
        /// <summary>
        /// A fixed 0.5 for any type and point here; the host derives it from the current view.
        /// </summary>
        public virtual double Deviation(int deviationType, Point3d point) => 0.5;
    }

    public abstract class ViewportDraw : WorldDraw
    {
        public virtual int ViewportObjectId => 1;
    }
}

// Stand-in for the CAD host's drawing entity (Autodesk.AutoCAD.DatabaseServices.Entity): layer, colour, linetype,
// transparency and visibility; transformation, extents, copies; drawing through the drawable chain.
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract partial class Entity : DBObject
    {
        private Color m_color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        private ObjectId m_layerId;
        private string m_linetype = "ByLayer";
        private LineWeight m_lineWeight = LineWeight.ByLayer;
        private Transparency m_transparency = new Transparency(TransparencyMethod.ByLayer);
        private bool m_visible = true;

        protected Entity() { }

        protected internal Entity(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) { }

        public Color Color { get => m_color; set { AssertWriteEnabled(); m_color = value ?? throw new ArgumentNullException(nameof(value)); } }
        public int ColorIndex { get => m_color.ColorIndex; set => Color = Color.FromColorIndex(ColorMethod.ByAci, (short)value); }
        public EntityColor EntityColor => m_color.EntityColor;
        public Transparency Transparency { get => m_transparency; set { AssertWriteEnabled(); m_transparency = value; } }
        public LineWeight LineWeight { get => m_lineWeight; set { AssertWriteEnabled(); m_lineWeight = value; } }
        public string Linetype { get => m_linetype; set { AssertWriteEnabled(); m_linetype = value; } }
        public bool Visible { get => m_visible; set { AssertWriteEnabled(); m_visible = value; } }

        public ObjectId LayerId
        {
            get => m_layerId;
            set { AssertWriteEnabled(); m_layerId = value; }
        }

        public string Layer
        {
            get => m_layerId.IsNull ? "0" : ((LayerTableRecord)m_layerId.Object).Name;
            set
            {
                if (Database == null)
                    throw new Runtime.Exception(ErrorStatus.NotInDatabase);
                var layers = (LayerTable)Database.LayerTableId.Object;
                if (!layers.Has(value))
                    throw new Runtime.Exception(ErrorStatus.KeyNotFound, value);
                LayerId = layers[value];
            }
        }

        public ObjectId BlockId => OwnerId;
        public string BlockName => OwnerId.Object is BlockTableRecord btr ? btr.Name : string.Empty;

        internal void SetLayerId(ObjectId id) => m_layerId = id;

        /// <summary>
        /// Any entity type that does not override ExtentPoints yields no points and throws
        /// InvalidExtents here, while the host gives the box of the entity's drawn geometry.
        /// </summary>
        public virtual Extents3d GeometricExtents
        {
            get
            {
                Point3d[] points = ExtentPoints().ToArray();
                if (points.Length == 0)
                    throw new Runtime.Exception(ErrorStatus.InvalidExtents);
                return Extents3d.Of(points);
            }
        }

        /// <summary>Points whose box is the entity's extents.</summary>
        internal virtual IEnumerable<Point3d> ExtentPoints() => Enumerable.Empty<Point3d>();

        public void TransformBy(Matrix3d transform)
        {
            AssertWriteEnabled();
            SubTransformBy(transform);
        }

        protected internal virtual void SubTransformBy(Matrix3d transform) =>
            throw new Runtime.Exception(ErrorStatus.NotApplicable, GetType().Name + " cannot be transformed");

        public virtual Entity GetTransformedCopy(Matrix3d transform)
        {
            var copy = (Entity)Clone();
            copy.SubTransformBy(transform);
            return copy;
        }

        /// <summary>A copy outside any database, with its own state.</summary>
        public override object Clone()
        {
            var copy = (Entity)MemberwiseClone();
            copy.RestoreState(CaptureState());
            copy.Detach();
            copy.Attach(null, new Handle(0), ObjectId.Null);
            return copy;
        }

        public virtual void Explode(DBObjectCollection entitySet) => throw new Runtime.Exception(ErrorStatus.NotApplicable);

        public void RecordGraphicsModified(bool setModified)
        {
            if (setModified)
                AssertWriteEnabled();
        }

        /// <summary>
        /// Highlight, Unhighlight and Draw do nothing in this stub, while the host changes how the
        /// entity shows on screen.
        /// </summary>
        public void Highlight() { }
        public void Unhighlight() { }
        public void Highlight(FullSubentityPath subId, bool highlightAll) { }
        public void Unhighlight(FullSubentityPath subId, bool highlightAll) { }
        public void Draw() { }

        public void SetDatabaseDefaults() => SetDatabaseDefaults(Database ?? HostApplicationServices.WorkingDatabase);

        /// <summary>
        /// Only the layer is taken from the database here, while the host also applies the current
        /// colour, linetype, linetype scale, lineweight and other defaults.
        /// </summary>
        public void SetDatabaseDefaults(Database database) => m_layerId = database.Clayer;

        /// <summary>
        /// Linetype scale, visibility and plot style name are left unchanged here, unlike the host,
        /// which copies them too.
        /// </summary>
        public void SetPropertiesFrom(Entity entity)
        {
            AssertWriteEnabled();
            m_color = entity.m_color;
            m_layerId = entity.m_layerId;
            m_linetype = entity.m_linetype;
            m_lineWeight = entity.m_lineWeight;
            m_transparency = entity.m_transparency;
        }

        protected internal override int SubSetAttributes(DrawableTraits traits)
        {
            traits.TrueColor = m_color.EntityColor;
            traits.LayerId = m_layerId;
            traits.LineWeight = m_lineWeight;
            traits.Transparency = m_transparency;
            return 0;
        }

        internal override void WriteFields(DrawingFileWriter writer)
        {
            if (!m_layerId.IsNull) writer.Add("layer", Layer);
            if (!m_color.IsByLayer) writer.Add("color", m_color);
            if (m_linetype != "ByLayer") writer.Add("linetype", m_linetype);
            if (!m_visible) writer.Add("visible", false);
        }

        internal override void ReadFields(DrawingFileReader reader)
        {
            m_layerId = reader.Layer("layer", m_layerId);
            m_color = reader.Color("color", m_color);
            m_linetype = reader.String("linetype", m_linetype);
            m_visible = reader.Bool("visible", true);
        }
    }
}

// Stand-in for the CAD host's single-line text and block attributes (Autodesk.AutoCAD.DatabaseServices.DBText /
// AttributeDefinition / AttributeReference).
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class DBText : Entity
    {
        private Point3d m_position;
        private string m_textString = string.Empty;
        private double m_height = 2.5;
        private double m_rotation;
        private double m_widthFactor = 1;
        private ObjectId m_textStyleId;
        private Vector3d m_normal = Vector3d.ZAxis;

        public Point3d Position { get => m_position; set { AssertWriteEnabled(); m_position = value; } }
        /// <summary>
        /// This shares the position field, so setting either point moves both, whereas the host
        /// keeps a separate alignment point that non-left justifications use.
        /// </summary>
        public Point3d AlignmentPoint { get => m_position; set { AssertWriteEnabled(); m_position = value; } }
        public string TextString { get => m_textString; set { AssertWriteEnabled(); m_textString = value ?? string.Empty; } }
        public double Height { get => m_height; set { AssertWriteEnabled(); m_height = value; } }
        public double Rotation { get => m_rotation; set { AssertWriteEnabled(); m_rotation = value; } }
        public double WidthFactor { get => m_widthFactor; set { AssertWriteEnabled(); m_widthFactor = value; } }
        public ObjectId TextStyleId { get => m_textStyleId; set { AssertWriteEnabled(); m_textStyleId = value; } }
        public Vector3d Normal { get => m_normal; set { AssertWriteEnabled(); m_normal = value; } }
        public string TextStyleName => m_textStyleId.Object is TextStyleTableRecord r ? r.Name : "Standard";

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            Vector3d along = Vector3d.XAxis.RotateBy(m_rotation, m_normal) * (m_height * m_widthFactor * Math.Max(1, m_textString.Length));
            Vector3d up = Vector3d.YAxis.RotateBy(m_rotation, m_normal) * m_height;
            return new[] { m_position, m_position + along, m_position + up, m_position + along + up };
        }

        protected internal override void SubTransformBy(Matrix3d transform)
        {
            Vector3d direction = Vector3d.XAxis.RotateBy(m_rotation, m_normal).TransformBy(transform);
            m_height *= Vector3d.YAxis.RotateBy(m_rotation, m_normal).TransformBy(transform).Length;
            m_position = m_position.TransformBy(transform);
            m_normal = m_normal.TransformBy(transform).GetNormal();
            m_rotation = Math.Atan2(direction.Y, direction.X);
        }

        protected internal override bool SubWorldDraw(WorldDraw wd)
        {
            wd.Geometry.Text(m_position, m_normal, Vector3d.XAxis.RotateBy(m_rotation, m_normal), m_height, m_widthFactor, 0, m_textString);
            return true;
        }

        internal override void WriteFields(DrawingFileWriter writer)
        {
            base.WriteFields(writer);
            writer.Add("position", m_position);
            writer.Add("text", m_textString);
            writer.Add("height", m_height);
            if (m_rotation != 0) writer.Add("rotation", m_rotation);
        }

        internal override void ReadFields(DrawingFileReader reader)
        {
            base.ReadFields(reader);
            m_position = reader.Point("position", m_position);
            m_textString = reader.String("text", m_textString);
            m_height = reader.Double("height", m_height);
            m_rotation = reader.Double("rotation", m_rotation);
        }
    }

    public class AttributeDefinition : DBText
    {
        private string m_tag = string.Empty;
        private string m_prompt = string.Empty;
        private bool m_constant;
        private bool m_invisible;
        private bool m_verifiable;
        private bool m_preset;

        public AttributeDefinition() { }

        public AttributeDefinition(Point3d position, string text, string tag, string prompt, ObjectId style)
        {
            Position = position;
            TextString = text;
            m_tag = tag;
            m_prompt = prompt;
            TextStyleId = style;
        }

        public string Tag { get => m_tag; set { AssertWriteEnabled(); m_tag = value; } }
        public string Prompt { get => m_prompt; set { AssertWriteEnabled(); m_prompt = value; } }
        public bool Constant { get => m_constant; set { AssertWriteEnabled(); m_constant = value; } }
        public bool Invisible { get => m_invisible; set { AssertWriteEnabled(); m_invisible = value; } }
        public bool Verifiable { get => m_verifiable; set { AssertWriteEnabled(); m_verifiable = value; } }
        public bool Preset { get => m_preset; set { AssertWriteEnabled(); m_preset = value; } }
        /// <summary>
        /// Unlike the other flags, this one skips the write-open check, whereas the host throws
        /// when the object is not open for write.
        /// </summary>
        public bool LockPositionInBlock { get; set; }
        /// <summary>
        /// This is always false in this stub, whereas the host reports whether the definition holds
        /// multiline text.
        /// </summary>
        public bool IsMTextAttributeDefinition => false;

        /// <summary>A definition shows its tag, not its default text, and only inside the block editor; constants show in the block.</summary>
        protected internal override bool SubWorldDraw(WorldDraw wd)
        {
            if (m_constant && !m_invisible)
                return base.SubWorldDraw(wd);
            return true;
        }

        internal override void WriteFields(DrawingFileWriter writer)
        {
            base.WriteFields(writer);
            writer.Add("tag", m_tag);
            if (!string.IsNullOrEmpty(m_prompt)) writer.Add("prompt", m_prompt);
            if (m_constant) writer.Add("constant", true);
            if (m_invisible) writer.Add("invisible", true);
        }

        internal override void ReadFields(DrawingFileReader reader)
        {
            base.ReadFields(reader);
            m_tag = reader.String("tag", m_tag);
            m_prompt = reader.String("prompt", m_prompt);
            m_constant = reader.Bool("constant", false);
            m_invisible = reader.Bool("invisible", false);
        }
    }

    public partial class AttributeReference : DBText
    {
        private string m_tag = string.Empty;
        private bool m_invisible;
        private bool m_constant;

        public AttributeReference() { }

        public AttributeReference(Point3d position, string text, string tag, ObjectId style)
        {
            Position = position;
            TextString = text;
            m_tag = tag;
            TextStyleId = style;
        }

        public string Tag { get => m_tag; set { AssertWriteEnabled(); m_tag = value; } }
        public bool Invisible { get => m_invisible; set { AssertWriteEnabled(); m_invisible = value; } }
        public bool IsConstant => m_constant;
        /// <summary>
        /// This is always false in this stub, whereas the host reports whether the attribute holds
        /// multiline text.
        /// </summary>
        public bool IsMTextAttribute => false;

        /// <summary>Takes tag, text, flags and the definition's place transformed into the reference.</summary>
        public void SetAttributeFromBlock(AttributeDefinition definition, Matrix3d blockTransform)
        {
            AssertWriteEnabled();
            m_tag = definition.Tag;
            m_invisible = definition.Invisible;
            m_constant = definition.Constant;
            // The host also copies the definition's width factor, obliquing and justification, but
            // this stub copies only the fields set here.
            TextString = definition.TextString;
            Height = definition.Height;
            Rotation = definition.Rotation;
            TextStyleId = definition.TextStyleId;
            SetPropertiesFrom(definition);
            Position = definition.Position;
            SubTransformBy(blockTransform);
        }

        public void SetAttributeFromBlock(Matrix3d blockTransform) => SubTransformBy(blockTransform);

        protected internal override bool SubWorldDraw(WorldDraw wd) => m_invisible || base.SubWorldDraw(wd);

        internal override void WriteFields(DrawingFileWriter writer)
        {
            base.WriteFields(writer);
            writer.Add("tag", m_tag);
            if (m_invisible) writer.Add("invisible", true);
        }

        internal override void ReadFields(DrawingFileReader reader)
        {
            base.ReadFields(reader);
            m_tag = reader.String("tag", m_tag);
            m_invisible = reader.Bool("invisible", false);
        }
    }
}

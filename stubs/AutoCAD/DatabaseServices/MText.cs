// Stand-in for the CAD host's multiline text (Autodesk.AutoCAD.DatabaseServices.MText): contents with format codes,
// wrapped at its width; sizes measured as the single-line text measures them (a character is height wide).
using System.Text;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class MText : Entity
    {
        public const string BlockBegin = "{";
        public const string BlockEnd = "}";
        public const string ObliqueChange = "\\Q";
        public const string ParagraphBreak = "\\P";
        public const string LineBreak = "\\P";

        private const double LineSpacing = 5.0 / 3;

        private Point3d m_location;
        private string m_contents = string.Empty;
        private double m_textHeight = 2.5;
        private double m_width;
        private double m_rotation;
        private ObjectId m_textStyleId;
        private Vector3d m_normal = Vector3d.ZAxis;
        private AttachmentPoint m_attachment = AttachmentPoint.TopLeft;

        public Point3d Location { get => m_location; set { AssertWriteEnabled(); m_location = value; } }
        public string Contents { get => m_contents; set { AssertWriteEnabled(); m_contents = value ?? string.Empty; } }
        public double TextHeight { get => m_textHeight; set { AssertWriteEnabled(); m_textHeight = value; } }
        public double Height { get => ActualHeight; set => TextHeight = value; }
        public double Width { get => m_width; set { AssertWriteEnabled(); m_width = value; } }
        public double Rotation { get => m_rotation; set { AssertWriteEnabled(); m_rotation = value; } }
        public ObjectId TextStyleId { get => m_textStyleId; set { AssertWriteEnabled(); m_textStyleId = value; } }
        public Vector3d Normal { get => m_normal; set { AssertWriteEnabled(); m_normal = value.GetNormal(); } }
        public AttachmentPoint Attachment { get => m_attachment; set { AssertWriteEnabled(); m_attachment = value; } }
        public Vector3d Direction
        {
            get => Vector3d.XAxis.RotateBy(m_rotation, m_normal);
            set { Vector3d v = value.TransformBy(Matrix3d.WorldToPlane(m_normal)); Rotation = Math.Atan2(v.Y, v.X); }
        }
        /// <summary>
        /// These three setters skip the write-open check that the other setters here make, while
        /// the host's setters require the object to be open for write.
        /// </summary>
        public bool BackgroundFill { get; set; }
        public bool UseBackgroundColor { get; set; }
        public double BackgroundScaleFactor { get; set; } = 1.5;

        /// <summary>The contents without format codes, paragraphs as line breaks.</summary>
        public string Text
        {
            get
            {
                string text = m_contents.Replace(ParagraphBreak, "\n").Replace("\\~", " ");
                text = Regex.Replace(text, @"\\[ACcFfHhQTWp][^;]*;", string.Empty);
                text = Regex.Replace(text, @"\\[LlOoKk]", string.Empty);
                return text.Replace(BlockBegin, string.Empty).Replace(BlockEnd, string.Empty);
            }
        }

        /// <summary>The lines as drawn: paragraphs, each wrapped at words to the width when one is set.</summary>
        private List<string> Lines()
        {
            var lines = new List<string>();
            // Wrapping counts characters against the width divided by the text height, whereas the
            // host wraps by the measured widths of the font's glyphs.
            int perLine = m_width > 0 && m_textHeight > 0 ? Math.Max(1, (int)(m_width / m_textHeight)) : int.MaxValue;
            foreach (string paragraph in Text.Split('\n'))
            {
                var line = new StringBuilder();
                foreach (string word in paragraph.Split(' '))
                {
                    if (line.Length > 0 && line.Length + 1 + word.Length > perLine)
                    {
                        lines.Add(line.ToString());
                        line.Clear();
                    }
                    if (line.Length > 0)
                        line.Append(' ');
                    line.Append(word);
                }
                lines.Add(line.ToString());
            }
            return lines;
        }

        public double LineSpaceDistance => m_textHeight * LineSpacing;
        public double ActualWidth => Lines().Max(l => l.Length) * m_textHeight;
        public double ActualHeight => m_textHeight + (Lines().Count - 1) * m_textHeight * LineSpacing;

        /// <summary>The box's corner at the insertion point's side, from the attachment.</summary>
        private Point3d TopLeft()
        {
            int column = ((int)m_attachment - 1) % 3, row = ((int)m_attachment - 1) / 3;
            Vector3d along = Direction, up = m_normal.CrossProduct(along).GetNormal();
            return m_location - along * (ActualWidth * column / 2) + up * (ActualHeight * row / 2);
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            Vector3d along = Direction * ActualWidth, down = -m_normal.CrossProduct(Direction).GetNormal() * ActualHeight;
            Point3d corner = TopLeft();
            return new[] { corner, corner + along, corner + down, corner + along + down };
        }

        /// <summary>One single-line text per drawn line, top line first.</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            Vector3d down = -m_normal.CrossProduct(Direction).GetNormal();
            Point3d corner = TopLeft();
            List<string> lines = Lines();
            for (int i = 0; i < lines.Count; i++)
            {
                var text = new DBText
                {
                    TextString = lines[i],
                    Height = m_textHeight,
                    Rotation = m_rotation,
                    Normal = m_normal,
                    TextStyleId = m_textStyleId,
                    Position = corner + down * (m_textHeight + i * m_textHeight * LineSpacing),
                };
                text.SetPropertiesFrom(this);
                entitySet.Add(text);
            }
        }

        protected internal override void SubTransformBy(Matrix3d transform)
        {
            Vector3d direction = Direction.TransformBy(transform);
            double scale = direction.Length;
            m_location = m_location.TransformBy(transform);
            m_normal = m_normal.TransformBy(transform).GetNormal();
            m_textHeight *= scale;
            m_width *= scale;
            Vector3d local = direction.TransformBy(Matrix3d.WorldToPlane(m_normal));
            m_rotation = Math.Atan2(local.Y, local.X);
        }

        protected internal override bool SubWorldDraw(WorldDraw wd)
        {
            var lines = new DBObjectCollection();
            Explode(lines);
            foreach (DBText line in lines)
                line.SubWorldDraw(wd);
            return true;
        }

        internal override void WriteFields(DrawingFileWriter writer)
        {
            base.WriteFields(writer);
            writer.Add("location", m_location);
            writer.Add("contents", m_contents);
            writer.Add("height", m_textHeight);
            if (m_width != 0) writer.Add("width", m_width);
            if (m_rotation != 0) writer.Add("rotation", m_rotation);
            if (m_normal != Vector3d.ZAxis) writer.Add("normal", m_normal);
            writer.Add("attachment", m_attachment);
        }

        internal override void ReadFields(DrawingFileReader reader)
        {
            base.ReadFields(reader);
            m_location = reader.Point("location", m_location);
            m_contents = reader.String("contents", m_contents);
            m_textHeight = reader.Double("height", m_textHeight);
            m_width = reader.Double("width", m_width);
            m_rotation = reader.Double("rotation", m_rotation);
            m_normal = reader.Point("normal", Point3d.Origin + m_normal).GetAsVector();
            m_attachment = (AttachmentPoint)Enum.Parse(typeof(AttachmentPoint), reader.String("attachment", m_attachment.ToString()));
        }
    }
}

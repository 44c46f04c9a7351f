using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Config;

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// A label placed for a component: where it sits, the way it reads, its leader and the
    /// annotation scheme that made it.
    /// </summary>
    public class Annotation : Component
    {
        [XmlIgnore]
        public IsoAnnoScheme Scheme { get; set; }

        [XmlIgnore]
        public IsoPoint3d Position;

        [XmlIgnore]
        public Vector3d DirectionVector { get; set; } = Vector3d.XAxis;

        public Placement Placement { get; set; }

        public double Scale { get; set; } = 1.0;

        public string LeaderStyle { get; set; }

        public bool LeaderArrow { get; set; } = true;

        public bool LandingEnabled { get; set; }

        public double LandingDistance { get; set; }

        /// <summary>
        /// The way the leader leaves the label; zero when it is not set.
        /// </summary>
        [XmlIgnore]
        public Vector3d LeaderTailDirection { get; set; }

        /// <summary>
        /// The leader's points, from the label to the component.
        /// </summary>
        [XmlIgnore]
        public Collection<IsoPoint3d> Vertices { get; set; } = new Collection<IsoPoint3d>();

        /// <summary>
        /// The placement of the label's content: from its position along its direction in the
        /// plane of its normal, at its scale.
        /// </summary>
        public Matrix3d Transform
        {
            get
            {
                Vector3d x = DirectionVector.IsZeroLength() ? Vector3d.XAxis : DirectionVector.GetNormal();
                Vector3d z = NormalVector.IsZeroLength() ? Vector3d.ZAxis : NormalVector.GetNormal();
                Vector3d y = z.CrossProduct(x);
                if (y.IsZeroLength())
                    y = x.GetPerpendicularVector();
                return Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                    Position, x * Scale, y.GetNormal() * Scale, z * Scale);
            }
        }

        public override Component Clone()
        {
            var clone = (Annotation)base.Clone();
            clone.Vertices = new Collection<IsoPoint3d>(Vertices.ToList());
            return clone;
        }
    }

    /// <summary>
    /// A label drawn as a block whose attributes take the values of the map.
    /// </summary>
    public class AnnotationBlock : Annotation
    {
        public AnnotationBlock()
        {
        }

        public AnnotationBlock(IDictionary<string, string> attributes)
        {
            foreach (var kv in attributes)
                AttributeMap[kv.Key] = kv.Value;
        }

        [XmlIgnore]
        public AttributeDictionary AttributeMap { get; private set; } = new AttributeDictionary();

        public string BlockName { get; set; }

        public ResizeBlock ResizeBlock { get; set; }

        /// <summary>
        /// The label keeps its place; layout does not move it.
        /// </summary>
        public bool Fixed { get; set; }

        /// <summary>
        /// The block definition holds an attribute for each value the label has.
        /// </summary>
        public bool ValidBlock(Database db, ObjectId blockId)
        {
            using (var tr = db.TransactionManager.StartTransaction())
            {
                if (!(tr.GetObject(blockId, OpenMode.ForRead) is BlockTableRecord btr))
                    return false;
                var tags = new HashSet<string>(btr.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<AttributeDefinition>()
                    .Select(a => a.Tag), System.StringComparer.OrdinalIgnoreCase);
                return AttributeMap.AllKeys.Where(k => !string.IsNullOrEmpty(AttributeMap[k])).All(tags.Contains);
            }
        }

        public override Component Clone()
        {
            var clone = (AnnotationBlock)base.Clone();
            clone.AttributeMap = new AttributeDictionary();
            clone.AttributeMap.Add(AttributeMap);
            return clone;
        }
    }

    /// <summary>
    /// A label drawn as text (a PCF annotation text or a generated one).
    /// </summary>
    public class AnnotationText : Annotation
    {
        public AnnotationText()
        {
        }

        public AnnotationText(string content)
        {
            Content = content;
        }

        public string Content { get; set; }

        public string TextStyle { get; set; }

        public AttachmentPoint Align { get; set; } = AttachmentPoint.MiddleCenter;

        /// <summary>
        /// The widest the text may be before it wraps; 0 for no limit.
        /// </summary>
        public double MaxWidth { get; set; }

        /// <summary>
        /// The text is drawn above the entities it crosses.
        /// </summary>
        public bool SpecialDrawOrder { get; set; }
    }
}

// Stand-in for the CAD host's block insert (Autodesk.AutoCAD.DatabaseServices.BlockReference) and its attribute list
// (AttributeCollection): the block's entities placed by position, rotation, scale and normal.
using System.Collections;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class BlockReference : Entity
    {
        private ObjectId m_blockTableRecord;
        private Point3d m_position;
        private double m_rotation;
        private Scale3d m_scaleFactors = new Scale3d(1);
        private Vector3d m_normal = Vector3d.ZAxis;
        private List<ObjectId> m_attributes = new List<ObjectId>();

        public BlockReference() { }

        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            m_position = position;
            m_blockTableRecord = blockTableRecord;
        }

        public ObjectId BlockTableRecord { get => m_blockTableRecord; set { AssertWriteEnabled(); m_blockTableRecord = value; } }
        public ObjectId DynamicBlockTableRecord => m_blockTableRecord;
        public ObjectId AnonymousBlockTableRecord => ObjectId.Null;
        /// <summary>
        /// Fixed false in this stub; AutoCAD reports true for an insert of a dynamic block.
        /// </summary>
        public bool IsDynamicBlock => false;
        public string Name => m_blockTableRecord.Object is BlockTableRecord btr ? btr.Name : string.Empty;
        public Point3d Position { get => m_position; set { AssertWriteEnabled(); m_position = value; } }
        public double Rotation { get => m_rotation; set { AssertWriteEnabled(); m_rotation = value; } }
        public Scale3d ScaleFactors { get => m_scaleFactors; set { AssertWriteEnabled(); m_scaleFactors = value; } }
        public Vector3d Normal { get => m_normal; set { AssertWriteEnabled(); m_normal = value.GetNormal(); } }
        public AttributeCollection AttributeCollection => new AttributeCollection(this);

        internal List<ObjectId> AttributeIds => m_attributes;

        /// <summary>Block space to world: base point to origin, scale, rotate about the normal, place at Position.</summary>
        public Matrix3d BlockTransform
        {
            get
            {
                Point3d origin = m_blockTableRecord.Object is BlockTableRecord btr ? btr.Origin : Point3d.Origin;
                var scale = new Matrix3d(new double[] { m_scaleFactors.X, 0, 0, 0, 0, m_scaleFactors.Y, 0, 0, 0, 0, m_scaleFactors.Z, 0, 0, 0, 0, 1 });
                return Matrix3d.Displacement(m_position.GetAsVector())
                    * Matrix3d.PlaneToWorld(m_normal)
                    * Matrix3d.Rotation(m_rotation, Vector3d.ZAxis, Point3d.Origin)
                    * scale
                    * Matrix3d.Displacement(-origin.GetAsVector());
            }
            set => SetBlockTransform(value);
        }

        private IEnumerable<Entity> BlockEntities() =>
            m_blockTableRecord.Object is BlockTableRecord btr ? btr.Entities() : Enumerable.Empty<Entity>();

        internal IEnumerable<AttributeReference> Attributes() =>
            m_attributes.Where(id => !id.IsErased && id.Object != null).Select(id => (AttributeReference)id.Object);

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            Matrix3d transform = BlockTransform;
            foreach (Entity entity in BlockEntities().Where(e => !(e is AttributeDefinition)))
                foreach (Point3d point in entity.ExtentPoints())
                    yield return point.TransformBy(transform);
            foreach (AttributeReference attribute in Attributes())
                foreach (Point3d point in attribute.ExtentPoints())
                    yield return point;
        }

        protected internal override void SubTransformBy(Matrix3d transform)
        {
            Vector3d xAxis = Vector3d.XAxis.RotateBy(m_rotation, Vector3d.ZAxis).TransformBy(Matrix3d.PlaneToWorld(m_normal)).TransformBy(transform);
            // Scale comes only from the length that the transform gives the insert's X axis, so
            // each transform is applied here as a uniform scale; AutoCAD's TransformBy rejects a
            // non-uniform scale of a block reference.
            double factor = xAxis.Length;
            m_position = m_position.TransformBy(transform);
            m_normal = m_normal.TransformBy(transform).GetNormal();
            Vector3d inPlane = xAxis.TransformBy(Matrix3d.WorldToPlane(m_normal));
            m_rotation = Math.Atan2(inPlane.Y, inPlane.X);
            m_scaleFactors = new Scale3d(m_scaleFactors.X * factor, m_scaleFactors.Y * factor, m_scaleFactors.Z * factor);
            foreach (AttributeReference attribute in Attributes())
                attribute.SubTransformBy(transform);
        }

        /// <summary>Copies of the block's entities in world place (attribute definitions left out), then the attributes as text.</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            Matrix3d transform = BlockTransform;
            foreach (Entity entity in BlockEntities().Where(e => !(e is AttributeDefinition)))
                entitySet.Add(entity.GetTransformedCopy(transform));
        }

        protected internal override bool SubWorldDraw(WorldDraw wd)
        {
            wd.Geometry.PushModelTransform(BlockTransform);
            foreach (Entity entity in BlockEntities())
                wd.Geometry.Draw(entity);
            wd.Geometry.PopModelTransform();
            foreach (AttributeReference attribute in Attributes())
                wd.Geometry.Draw(attribute);
            return true;
        }

        internal override void WriteFields(DrawingFileWriter writer)
        {
            base.WriteFields(writer);
            writer.Add("block", Name);
            writer.Add("position", m_position);
            if (m_rotation != 0) writer.Add("rotation", m_rotation);
            if (!m_scaleFactors.Equals(new Scale3d(1))) writer.Add("scale", new Point3d(m_scaleFactors.X, m_scaleFactors.Y, m_scaleFactors.Z));
        }

        internal override void ReadFields(DrawingFileReader reader)
        {
            base.ReadFields(reader);
            m_blockTableRecord = reader.Block("block", m_blockTableRecord);
            m_position = reader.Point("position", m_position);
            m_rotation = reader.Double("rotation", m_rotation);
            Point3d scale = reader.Point("scale", new Point3d(m_scaleFactors.X, m_scaleFactors.Y, m_scaleFactors.Z));
            m_scaleFactors = new Scale3d(scale.X, scale.Y, scale.Z);
        }
    }

    public sealed class AttributeCollection : IEnumerable<ObjectId>
    {
        private readonly BlockReference m_owner;

        internal AttributeCollection(BlockReference owner) { m_owner = owner; }

        public int Count => m_owner.AttributeIds.Count(id => !id.IsErased);
        public ObjectId this[int index] => m_owner.AttributeIds.Where(id => !id.IsErased).ElementAt(index);

        /// <summary>Adds the attribute to the reference's database, owned by the reference (which must be in a database and open for write).</summary>
        public ObjectId AppendAttribute(AttributeReference attribute)
        {
            if (attribute == null)
                throw new Runtime.Exception(ErrorStatus.NullObjectPointer);
            m_owner.AssertWriteEnabled();
            if (m_owner.Database == null)
                throw new Runtime.Exception(ErrorStatus.NotInDatabase);
            m_owner.Database.AddDBObject(attribute, m_owner.ObjectId);
            if (attribute.LayerId.IsNull)
                attribute.SetLayerId(m_owner.LayerId);
            m_owner.AttributeIds.Add(attribute.ObjectId);
            return attribute.ObjectId;
        }

        public IEnumerator<ObjectId> GetEnumerator() => m_owner.AttributeIds.Where(id => !id.IsErased).ToList().GetEnumerator();
        public void CopyTo(ObjectId[] array, int index) => this.ToList().CopyTo(array, index);
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

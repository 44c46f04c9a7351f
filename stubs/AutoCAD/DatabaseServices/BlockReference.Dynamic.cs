// Stand-in for the CAD host's dynamic block members (Autodesk.AutoCAD.DatabaseServices.DynamicBlockReferenceProperty /
// ...Collection / ...UnitsType, BlockReference.ConvertToStaticBlock, BlockScaling): blocks here carry no parameters,
// so a reference's dynamic properties are none and a static copy is a plain copy of its block.
using System.Collections;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DynamicBlockReferencePropertyUnitsType { NoUnits = 0, Angular = 1, Distance = 2, Area = 3 }

    public enum BlockScaling { Any = 0, Uniform = 1 }

    public sealed class DynamicBlockReferenceProperty
    {
        public string PropertyName { get; internal set; } = string.Empty;
        public string Description { get; internal set; } = string.Empty;
        public DynamicBlockReferencePropertyUnitsType UnitsType { get; internal set; }
        public bool ReadOnly { get; internal set; }
        public bool Show { get; internal set; } = true;
        public object Value { get; set; }
    }

    public sealed class DynamicBlockReferencePropertyCollection : IEnumerable<DynamicBlockReferenceProperty>, IDisposable
    {
        private readonly List<DynamicBlockReferenceProperty> m_properties = new List<DynamicBlockReferenceProperty>();

        public int Count => m_properties.Count;
        public DynamicBlockReferenceProperty this[int index] => m_properties[index];
        public IEnumerator<DynamicBlockReferenceProperty> GetEnumerator() => m_properties.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
    }

    public sealed partial class BlockTableRecord
    {
        public BlockScaling BlockScaling { get; set; }
        internal List<ObjectId> EntityIds => m_entities;

        /// <summary>The block's draw order table, made on first use.</summary>
        public ObjectId DrawOrderTableId
        {
            get
            {
                DrawOrderTable table = Database.Objects.OfType<DrawOrderTable>().FirstOrDefault(t => !t.IsErased && t.Block == this);
                if (table == null)
                {
                    table = new DrawOrderTable { Block = this };
                    Database.AddDBObject(table, ObjectId.Null);
                }
                return table.ObjectId;
            }
        }
    }

    public partial class BlockReference
    {
        public DynamicBlockReferencePropertyCollection DynamicBlockReferencePropertyCollection => new DynamicBlockReferencePropertyCollection();

        public Extents3d GeometryExtentsBestFit() => GeometricExtents;

        public Extents3d GeometryExtentsBestFit(Matrix3d parentTransform) => GeometricExtents;

        /// <summary>Takes position, normal, rotation and scale from a block transform (the block's base point maps to the position).</summary>
        private void SetBlockTransform(Matrix3d transform)
        {
            AssertWriteEnabled();
            Point3d origin = m_blockTableRecord.Object is BlockTableRecord btr ? btr.Origin : Point3d.Origin;
            Vector3d x = Vector3d.XAxis.TransformBy(transform), y = Vector3d.YAxis.TransformBy(transform), z = Vector3d.ZAxis.TransformBy(transform);
            m_normal = x.CrossProduct(y).GetNormal();
            m_position = origin.TransformBy(transform);
            Vector3d inPlane = x.TransformBy(Matrix3d.WorldToPlane(m_normal));
            m_rotation = Math.Atan2(inPlane.Y, inPlane.X);
            m_scaleFactors = new Scale3d(x.Length, y.Length, z.DotProduct(m_normal));
        }

        /// <summary>Points the reference at a new anonymous block holding copies of its block's entities.</summary>
        public void ConvertToStaticBlock()
        {
            var table = (BlockTable)Database.BlockTableId.Object;
            int n = 1;
            while (table.Has("*U" + n))
                n++;
            ConvertToStaticBlock("*U" + n);
        }

        /// <summary>Points the reference at a new block of that name holding copies of its block's entities.</summary>
        public void ConvertToStaticBlock(string newBlockName)
        {
            AssertWriteEnabled();
            var source = m_blockTableRecord.Object as BlockTableRecord ?? throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable);
            var table = (BlockTable)Database.BlockTableId.Object;
            if (table.Has(newBlockName))
                throw new Runtime.Exception(Runtime.ErrorStatus.DuplicateKey, newBlockName);
            var copy = new BlockTableRecord { Name = newBlockName, Origin = source.Origin };
            Database.AddDBObject(copy, table.ObjectId);
            table.AddRecord(copy);
            foreach (Entity entity in source.Entities())
            {
                var entityCopy = (Entity)entity.Clone();
                Database.AddDBObject(entityCopy, copy.ObjectId);
                copy.AddEntityId(entityCopy.ObjectId);
            }
            m_blockTableRecord = copy.ObjectId;
        }
    }

    public static class AssocManager
    {
        /// <summary>No associative networks are kept here, so there is nothing to evaluate.</summary>
        public static bool EvaluateTopLevelNetwork(Database database, object callback, int callbackOrder) => true;
    }
}

// Stand-in for the CAD host's block definition (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord): an ordered list
// of entities; model space and paper space are block table records too.
using System.Collections;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed partial class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";

        private List<ObjectId> m_entities = new List<ObjectId>();
        private Point3d m_origin;
        private string m_comments = string.Empty;

        public Point3d Origin { get => m_origin; set { AssertWriteEnabled(); m_origin = value; } }
        public string Comments { get => m_comments; set { AssertWriteEnabled(); m_comments = value; } }
        public bool IsLayout => string.Equals(Name, ModelSpace, StringComparison.OrdinalIgnoreCase) || (Name ?? string.Empty).StartsWith(PaperSpace, StringComparison.OrdinalIgnoreCase);
        public bool IsAnonymous => (Name ?? string.Empty).StartsWith("*", StringComparison.Ordinal) && !IsLayout;
        /// <summary>
        /// Fixed false here, even for a record read with a path; AutoCAD gives true for the block
        /// of an external reference.
        /// </summary>
        public bool IsFromExternalReference => false;
        public bool IsFromOverlayReference => false;
        public bool IsDynamicBlock => false;
        /// <summary>
        /// Fixed true in this stub; AutoCAD follows the block's setting that allows or forbids
        /// exploding.
        /// </summary>
        public bool Explodable => true;
        public bool HasAttributeDefinitions => Entities().Any(e => e is AttributeDefinition);
        public ObjectId LayoutId => ObjectId.Null;

        public ObjectId AppendEntity(Entity entity)
        {
            if (entity == null)
                throw new Runtime.Exception(ErrorStatus.NullObjectPointer);
            AssertWriteEnabled();
            if (Database == null)
                throw new Runtime.Exception(ErrorStatus.NotInDatabase);
            Database.AddDBObject(entity, ObjectId);
            m_entities.Add(entity.ObjectId);
            if (entity.LayerId.IsNull)
                entity.SetLayerId(Database.Clayer);
            return entity.ObjectId;
        }

        internal void AddEntityId(ObjectId id) => m_entities.Add(id);

        internal IEnumerable<Entity> Entities() => m_entities.Where(id => !id.IsErased && id.Object != null).Select(id => (Entity)id.Object);

        /// <summary>Ids of the block references that insert this block (nested ones too; each once).</summary>
        public ObjectIdCollection GetBlockReferenceIds(bool directOnly, bool forceValidity)
        {
            var ids = new ObjectIdCollection();
            if (Database == null)
                return ids;
            foreach (DBObject obj in Database.Objects)
                if (obj is BlockReference reference && !obj.IsErased && reference.BlockTableRecord == ObjectId)
                    ids.Add(obj.ObjectId);
            return ids;
        }

        public BlockTableRecordEnumerator GetEnumerator() => new BlockTableRecordEnumerator(m_entities.Where(id => !id.IsErased).ToList());
        IEnumerator<ObjectId> IEnumerable<ObjectId>.GetEnumerator() => GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal override void WriteFields(DrawingFileWriter writer)
        {
            base.WriteFields(writer);
            if (m_origin != Point3d.Origin) writer.Add("origin", m_origin);
            if (!string.IsNullOrEmpty(m_comments)) writer.Add("comments", m_comments);
            if (!string.IsNullOrEmpty(m_pathName)) writer.Add("path", m_pathName);
        }

        internal override void ReadFields(DrawingFileReader reader)
        {
            base.ReadFields(reader);
            m_origin = reader.Point("origin", m_origin);
            m_comments = reader.String("comments", m_comments);
            // An external reference (AttachXref): its file, found or not.
            m_pathName = reader.String("path", m_pathName);
            if (!string.IsNullOrEmpty(m_pathName))
                XrefStatus = File.Exists(m_pathName) ? XrefStatus.Resolved : XrefStatus.FileNotFound;
        }
    }

    public sealed class BlockTableRecordEnumerator : IEnumerator<ObjectId>
    {
        private readonly List<ObjectId> m_ids;
        private int m_index = -1;

        internal BlockTableRecordEnumerator(List<ObjectId> ids) { m_ids = ids; }

        public ObjectId Current => m_ids[m_index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++m_index < m_ids.Count;
        public void Reset() => m_index = -1;
        public void Dispose() { IsDisposed = true; }
        public bool IsDisposed { get; private set; }
    }
}

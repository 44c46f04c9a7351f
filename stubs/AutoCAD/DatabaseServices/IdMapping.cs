// Stand-in for the CAD host's copying of objects between drawings (Database.WblockCloneObjects with IdMapping/IdPair):
// block table records are copied with copies of their entities into the target's block table; DeepCloneObjects copies
// entities into a block.
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DuplicateRecordCloning
    {
        NotApplicable = 0,
        Ignore = 1,
        Replace = 2,
        MangleName
    }

    public struct IdPair
    {
        public IdPair(ObjectId key, ObjectId value, bool isCloned)
        {
            Key = key;
            Value = value;
            IsCloned = isCloned;
        }

        public ObjectId Key { get; }
        public ObjectId Value { get; }
        public bool IsCloned { get; }
    }

    /// <summary>The source object of each copy and the object it became.</summary>
    public class IdMapping : System.IDisposable
    {
        private readonly Dictionary<ObjectId, IdPair> m_pairs = new Dictionary<ObjectId, IdPair>();

        public Database DestinationDatabase { get; set; }

        public void Add(IdPair pair) => m_pairs[pair.Key] = pair;

        public bool Contains(ObjectId key) => m_pairs.ContainsKey(key);

        public IdPair this[ObjectId key] => Lookup(key);

        public IdPair Lookup(ObjectId key) => m_pairs.TryGetValue(key, out IdPair pair) ? pair : new IdPair(key, ObjectId.Null, false);

        public void Dispose() { }
    }

    public sealed partial class Database
    {
        /// <summary>
        /// Copies blocks (block table records of another drawing) into this drawing's block table (ownerId): a block
        /// of the same name is kept (Ignore) or replaced by the copy (Replace).
        /// </summary>
        public void WblockCloneObjects(ObjectIdCollection identifiers, ObjectId ownerId, IdMapping mapping, DuplicateRecordCloning cloning, bool deferTranslation)
        {
            var table = (SymbolTable)ownerId.Object;
            foreach (ObjectId id in identifiers)
            {
                if (!(id.Object is BlockTableRecord source))
                    throw new Runtime.Exception(ErrorStatus.NotApplicable, "only blocks are copied");
                ObjectId existing = table.Has(source.Name) ? table[source.Name] : ObjectId.Null;
                if (!existing.IsNull && cloning != DuplicateRecordCloning.Replace)
                {
                    mapping.Add(new IdPair(id, existing, false));
                    continue;
                }
                if (!existing.IsNull)
                    existing.Object.Erase();
                var copy = new BlockTableRecord();
                table.m_openMode = OpenMode.ForWrite;
                copy.Name = source.Name;
                table.Add(copy);
                table.m_openMode = null;
                copy.m_openMode = OpenMode.ForWrite;
                copy.Origin = source.Origin;
                foreach (Entity entity in source.Entities())
                {
                    var entityCopy = (Entity)entity.Clone();
                    entityCopy.SetLayerId(ObjectId.Null);
                    copy.AppendEntity(entityCopy);
                }
                copy.m_openMode = null;
                mapping.Add(new IdPair(id, copy.ObjectId, true));
            }
        }

        /// <summary>
        /// Copies entities into a block (ownerId) of this drawing: each copy appended to the block; a copy from another
        /// drawing takes this drawing's current layer.
        /// </summary>
        public void DeepCloneObjects(ObjectIdCollection identifiers, ObjectId ownerId, IdMapping mapping, bool deferTranslation)
        {
            var owner = (BlockTableRecord)ownerId.Object;
            OpenMode? mode = owner.m_openMode;
            owner.m_openMode = OpenMode.ForWrite;
            foreach (ObjectId id in identifiers)
            {
                var entity = (Entity)id.Object;
                var entityCopy = (Entity)entity.Clone();
                if (entity.Database != this)
                    entityCopy.SetLayerId(ObjectId.Null);
                owner.AppendEntity(entityCopy);
                mapping.Add(new IdPair(id, entityCopy.ObjectId, true));
            }
            owner.m_openMode = mode;
        }
    }
}

// Stand-in for the host's subentity paths (Autodesk.AutoCAD.DatabaseServices.FullSubentityPath, SubentityId,
// SubentityType): the chain of objects down to an entity and the id of one of its subentities.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum SubentityType { Null = 0, Face = 1, Edge = 2, Vertex = 3 }

    public struct SubentityId
    {
        public SubentityId(SubentityType type, IntPtr index) { Type = type; IndexPtr = index; }
        public SubentityType Type { get; }
        public IntPtr IndexPtr { get; }
    }

    public struct FullSubentityPath
    {
        public FullSubentityPath(ObjectId[] objectIds, SubentityId subentId) { m_ids = objectIds; SubentId = subentId; }
        private readonly ObjectId[] m_ids;
        public ObjectId[] GetObjectIds() => m_ids ?? new ObjectId[0];
        public SubentityId SubentId { get; }
    }
}

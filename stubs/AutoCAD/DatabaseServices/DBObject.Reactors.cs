// Stand-in for the host's persistent reactors (DBObject.AddPersistentReactor, RemovePersistentReactor,
// GetPersistentReactorIds): the ids of the objects (groups, ...) told of this object's changes, kept with the object.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract partial class DBObject
    {
        private List<ObjectId> m_persistentReactors = new List<ObjectId>();

        public void AddPersistentReactor(ObjectId reactorId)
        {
            AssertWriteEnabled();
            if (!m_persistentReactors.Contains(reactorId))
                m_persistentReactors = new List<ObjectId>(m_persistentReactors) { reactorId };
        }

        public void RemovePersistentReactor(ObjectId reactorId)
        {
            AssertWriteEnabled();
            m_persistentReactors = m_persistentReactors.Where(id => id != reactorId).ToList();
        }

        public ObjectIdCollection GetPersistentReactorIds() => new ObjectIdCollection(m_persistentReactors.ToArray());
    }
}

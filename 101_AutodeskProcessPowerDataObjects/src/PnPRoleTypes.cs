/*
 * Holds a relationship type's roles and finds them by name through PnPDatabase.CompareIdentifiers.
 * Add rejects a duplicate name and any role added after the type has joined a database, and it
 * sets the role's back reference to its type.
 */
using System.Collections;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// The roles of a relationship type, in the order they were added.
    /// </summary>
    public class RelTypeRoleTypeCollection : IEnumerable<PnPRoleType>
    {
        private List<PnPRoleType> m_roleTypes = new List<PnPRoleType>();
        private PnPRelationshipType m_owner;

        internal RelTypeRoleTypeCollection(PnPRelationshipType owner)
        {
            m_owner = owner;
        }

        public int Count
        {
            get { return m_roleTypes.Count; }
        }

        public PnPRoleType this[int index]
        {
            // Index order is the order in which the roles were added.
            get { return m_roleTypes[index]; }
        }

        public PnPRoleType this[string name]
        {
            // Gives the first match, or null when the name is missing; the PnPRelationship indexer
            // turns that null into an exception.
            get { return m_roleTypes.FirstOrDefault(r => PnPDatabase.CompareIdentifiers(r.Name, name) == 0); }
        }

        public bool Contains(string name)
        {
            return this[name] != null;
        }

        public void Add(PnPRoleType roleType)
        {
            if (Contains(roleType.Name))
                throw new PnPException(PnPCompletionStatus.ERR_DUP_NAME, "Role " + roleType.Name + " already exists in " + m_owner.Name);
            // Attach made one DataTable column per role when the type joined the database, so a
            // role added later would have no column.
            if (m_owner.Database != null)
                throw new PnPException(PnPCompletionStatus.PnPES_FAIL, "Roles are added before the relationship type joins a database.");
            // SelectRelationships reaches the relationship type through this back reference.
            roleType.RelationshipType = m_owner;
            m_roleTypes.Add(roleType);
        }

        public IEnumerator<PnPRoleType> GetEnumerator()
        {
            return m_roleTypes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

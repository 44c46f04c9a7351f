/*
 * Keeps a database's relationship types in a list and finds them by name through
 * PnPDatabase.CompareIdentifiers. Add attaches each type to the database, and attaching builds the
 * type's DataTable.
 */
using System.Collections;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// The relationship types of a database by name; a missing name reads as null.
    /// </summary>
    public class PnPRelationshipTypes : IEnumerable<PnPRelationshipType>
    {
        private List<PnPRelationshipType> m_types = new List<PnPRelationshipType>();
        private PnPDatabase m_database;

        internal PnPRelationshipTypes(PnPDatabase database)
        {
            m_database = database;
        }

        public int Count
        {
            get { return m_types.Count; }
        }

        public PnPRelationshipType this[string name]
        {
            // A linear search that returns the first match; a name that is not found gives null,
            // not an exception.
            get { return m_types.FirstOrDefault(t => PnPDatabase.CompareIdentifiers(t.Name, name) == 0); }
        }

        public bool Contains(string name)
        {
            return this[name] != null;
        }

        public void Add(PnPRelationshipType relationshipType)
        {
            // The duplicate check comes first, so a rejected type is never attached.
            if (Contains(relationshipType.Name))
                throw new PnPException(PnPCompletionStatus.ERR_DUP_NAME, "Relationship type " + relationshipType.Name + " already exists.");
            // Attach throws when the type has fewer than two roles; because it runs before the
            // list add, a failing type is not listed.
            relationshipType.Attach(m_database);
            m_types.Add(relationshipType);
        }

        public IEnumerator<PnPRelationshipType> GetEnumerator()
        {
            return m_types.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

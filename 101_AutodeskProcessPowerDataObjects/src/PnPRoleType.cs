namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// One side of a relationship type: its name, the table (class) its rows must be kind of, and
    /// its cardinality.
    /// </summary>
    public class PnPRoleType
    {
        private string m_name;
        private string m_className;
        private RoleCardinality m_cardinality;
        private PnPRelationshipType m_relationshipType;

        public PnPRoleType(string name, string className, RoleCardinality cardinality)
        {
            m_name = name;
            m_className = className;
            m_cardinality = cardinality;
        }

        public string Name
        {
            get { return m_name; }
        }

        public string ClassName
        {
            get { return m_className; }
        }

        public RoleCardinality Cardinality
        {
            get { return m_cardinality; }
        }

        public PnPRelationshipType RelationshipType
        {
            get { return m_relationshipType; }
            internal set { m_relationshipType = value; }
        }

        /// <summary>
        /// The relationships whose row in this role is one of rowIds.
        /// </summary>
        public PnPRelationship[] SelectRelationships(PnPRowIdArray rowIds)
        {
            HashSet<int> ids = new HashSet<int>(rowIds);
            return m_relationshipType.Select().Where(r => ids.Contains(r[m_name])).ToArray();
        }
    }
}

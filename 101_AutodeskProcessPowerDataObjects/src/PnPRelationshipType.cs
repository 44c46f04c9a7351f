using System.Data;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// A kind of relationship between rows, with its roles. Its relationships are kept in a
    /// DataTable of their own: id, GUID, timestamp and one row-id column per role.
    /// </summary>
    public partial class PnPRelationshipType
    {
        private string m_name;
        private RelTypeRoleTypeCollection m_roleTypes;
        private PnPRelationships m_relationships;
        private PnPDatabase m_database;
        private DataTable m_dataTable;

        public PnPRelationshipType(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            m_name = name;
            m_roleTypes = new RelTypeRoleTypeCollection(this);
            m_relationships = new PnPRelationships(this);
        }

        public string Name
        {
            get { return m_name; }
        }

        /// <summary>Whether changes of the type's relationships are announced (set off while many are changed at once).</summary>
        public bool NoticationsEnabled { get; set; } = true;

        public RelTypeRoleTypeCollection RoleTypes
        {
            get { return m_roleTypes; }
        }

        public PnPRelationships Relationships
        {
            get { return m_relationships; }
        }

        public PnPDatabase Database
        {
            get { return m_database; }
        }

        public PnPRelationship[] Select()
        {
            return m_relationships.ToArray();
        }

        /// <summary>
        /// The relationships in which rowId takes any role.
        /// </summary>
        public PnPRelationship[] SelectHasRowId(int rowId)
        {
            return m_relationships.Where(r => m_roleTypes.Any(role => r[role.Name] == rowId)).ToArray();
        }

        public PnPRelationship[] GetRelationships(KeyValuePair<string, int> roleRow)
        {
            return m_relationships.Where(r => r[roleRow.Key] == roleRow.Value).ToArray();
        }

        /// <summary>
        /// The rows in toRole of the relationships that have roleRow.Value in role roleRow.Key.
        /// </summary>
        public int[] FindRelatedRows(KeyValuePair<string, int> roleRow, string toRole)
        {
            return GetRelationships(roleRow).Select(r => r[toRole]).ToArray();
        }

        /// <summary>
        /// The rows in toRole related to any of rowIds in fromRole, each once.
        /// </summary>
        public int[] FindRelatedRows(string fromRole, PnPRowIdArray rowIds, string toRole)
        {
            HashSet<int> ids = new HashSet<int>(rowIds);
            return m_relationships.Where(r => ids.Contains(r[fromRole])).Select(r => r[toRole]).Distinct().ToArray();
        }

        public bool HasRelatedRows(KeyValuePair<string, int> roleRow, string toRole)
        {
            return FindRelatedRows(roleRow, toRole).Length > 0;
        }

        internal DataTable DataTable
        {
            get { return m_dataTable; }
        }

        internal void Attach(PnPDatabase database)
        {
            if (m_roleTypes.Count < 2)
                throw new PnPException(PnPCompletionStatus.PnPES_FAIL, "Relationship type " + m_name + " needs two roles.");
            m_database = database;
            m_dataTable = new DataTable(m_name);
            m_dataTable.Columns.Add(PnPDatabase.PnPID, typeof(int));
            m_dataTable.Columns.Add(PnPTable.GuidColumn, typeof(Guid));
            m_dataTable.Columns.Add(PnPTable.TimestampColumn, typeof(long));
            foreach (PnPRoleType role in m_roleTypes)
                m_dataTable.Columns.Add(role.Name, typeof(int));
            m_dataTable.PrimaryKey = new[] { m_dataTable.Columns[PnPDatabase.PnPID] };
        }
    }
}

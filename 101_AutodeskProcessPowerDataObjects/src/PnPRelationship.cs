/*
 * Wraps one DataRow of a relationship type's table and reads role row ids by role name. A new
 * relationship gets a detached row from the type's DataTable, its roles are set while it is still
 * detached, and PnPRelationships.Add then gives it an id, GUID and timestamp and puts the row in
 * the table. After that the roles are read-only through the indexer, and Delete marks the row
 * deleted.
 */
using System.Data;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// One relationship: the row id in each role of its type. Made with the type, filled by role
    /// name, then added to the type's Relationships.
    /// </summary>
    public class PnPRelationship
    {
        private PnPRelationshipType m_relationshipType;
        private DataRow m_dataRow;

        public PnPRelationship(PnPRelationshipType relationshipType)
        {
            // The type's DataTable is built by Attach when the type is added to a database, so a
            // relationship cannot be made before then.
            if (relationshipType.DataTable == null)
                throw new PnPException(PnPCompletionStatus.PnPES_FAIL, "Relationship type " + relationshipType.Name + " is not in a database.");
            m_relationshipType = relationshipType;
            m_dataRow = relationshipType.DataTable.NewRow();
        }

        public PnPRelationshipType RelationshipType
        {
            get { return m_relationshipType; }
        }

        public int RelationshipId
        {
            // The current version of a deleted DataRow cannot be read, so a deleted relationship's
            // id comes from its Original version; a relationship deleted with id 42 still answers
            // 42.
            get { return m_dataRow.RowState == DataRowState.Deleted ? (int)m_dataRow[PnPDatabase.PnPID, DataRowVersion.Original] : (int)m_dataRow[PnPDatabase.PnPID]; }
        }

        public Guid RelationshipGuid
        {
            get { return (Guid)m_dataRow[PnPTable.GuidColumn]; }
        }

        public long Timestamp
        {
            get { return (long)m_dataRow[PnPTable.TimestampColumn]; }
        }

        public DataRowState RelationshipState
        {
            get { return m_dataRow.RowState; }
        }

        /// <summary>
        /// The row id in the named role (0 while unset).
        /// </summary>
        public int this[string roleName]
        {
            get
            {
                // The role is found by comparing identifiers, and the column is then addressed by
                // the role's own Name rather than by roleName as given.
                if (m_relationshipType.RoleTypes[roleName] == null)
                    throw new PnPException(PnPCompletionStatus.PnPES_FAIL, "Role " + roleName + " not found in " + m_relationshipType.Name);
                object value = m_dataRow[m_relationshipType.RoleTypes[roleName].Name];
                // A role that was never set holds DBNull and reads as 0.
                return value == DBNull.Value ? 0 : (int)value;
            }
            set
            {
                // Roles are fixed once added, because Add checks each role's row against the
                // role's class only once, at that point.
                if (m_dataRow.RowState != DataRowState.Detached)
                    throw new PnPException(PnPCompletionStatus.PnPES_FAIL, "The rows of a relationship are set before it is added.");
                if (m_relationshipType.RoleTypes[roleName] == null)
                    throw new PnPException(PnPCompletionStatus.PnPES_FAIL, "Role " + roleName + " not found in " + m_relationshipType.Name);
                m_dataRow[m_relationshipType.RoleTypes[roleName].Name] = value;
            }
        }

        public int this[PnPRoleType roleType]
        {
            get { return this[roleType.Name]; }
        }

        /// <summary>
        /// The relationship's values other than its roles (id, GUID, timestamp), by column name.
        /// </summary>
        public Dictionary<string, object> PropertyValues
        {
            get
            {
                Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                // A deleted row is read from its Original version, so the values are the ones it
                // held when it was deleted.
                DataRowVersion version = m_dataRow.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Default;
                foreach (DataColumn column in m_dataRow.Table.Columns)
                {
                    // Columns named after a role are skipped; the ones left are the id, GUID and
                    // timestamp columns that Attach adds.
                    if (m_relationshipType.RoleTypes[column.ColumnName] == null)
                        values[column.ColumnName] = m_dataRow[column, version];
                }
                return values;
            }
        }

        public void Delete()
        {
            // A detached relationship was never in the table, so there is nothing to delete, and
            // deleting twice does nothing.
            if (m_dataRow.RowState != DataRowState.Deleted && m_dataRow.RowState != DataRowState.Detached)
                m_dataRow.Delete();
        }

        internal DataRow DataRow
        {
            get { return m_dataRow; }
        }

        /// <summary>
        /// Used by PnPRelationships.Wrap to wrap a row that is already in the table, without the
        /// check in the public constructor.
        /// </summary>
        internal PnPRelationship(PnPRelationshipType relationshipType, DataRow dataRow)
        {
            m_relationshipType = relationshipType;
            m_dataRow = dataRow;
        }
    }
}

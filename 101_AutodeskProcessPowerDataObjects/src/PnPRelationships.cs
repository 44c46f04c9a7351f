/*
 * Holds one wrapper per DataRow, so the same PnPRelationship object comes back for a row each
 * time. The rows live in the owning type's DataTable, and reads skip deleted rows. Add checks the
 * relationship, gives it its id, GUID and timestamp, and then adds its row.
 */
using System.Collections;
using System.Data;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// The current relationships of one type. Add checks that each role holds a row of the role's
    /// class and gives the relationship its id and GUID.
    /// </summary>
    public class PnPRelationships : IEnumerable<PnPRelationship>
    {
        private PnPRelationshipType m_owner;
        /// <summary>
        /// Keyed by DataRow, so Find and enumeration return the very object that was passed to Add,
        /// not a new wrapper.
        /// </summary>
        private Dictionary<DataRow, PnPRelationship> m_wrappers = new Dictionary<DataRow, PnPRelationship>();

        internal PnPRelationships(PnPRelationshipType owner)
        {
            m_owner = owner;
        }

        public int Count
        {
            // Counted anew on each call by walking the table's rows that are not deleted.
            get { return Current().Count(); }
        }

        public void Add(PnPRelationship relationship)
        {
            // Only a detached relationship made for this type is accepted, so adding one a second
            // time fails here.
            if (relationship.RelationshipType != m_owner || relationship.DataRow.RowState != DataRowState.Detached)
                throw new PnPException(PnPCompletionStatus.PnPES_FAIL, "The relationship cannot be added to " + m_owner.Name);
            PnPDatabase database = m_owner.Database;
            foreach (PnPRoleType role in m_owner.RoleTypes)
            {
                // Each role must name an existing row whose table is the role's class or is kind
                // of it; an unset role reads as 0.
                PnPRow row = database.GetRow(relationship[role.Name]);
                if (row == null || !row.Table.IsKindOf(role.ClassName))
                    throw new PnPException(PnPCompletionStatus.ErrorNoRowForRelationship, "Role " + role.Name + " of " + m_owner.Name + " needs a row of " + role.ClassName);
            }
            DataRow dataRow = relationship.DataRow;
            // The id comes from the database's NextRowId, so ids are given out by the database.
            dataRow[PnPDatabase.PnPID] = database.NextRowId();
            dataRow[PnPTable.GuidColumn] = Guid.NewGuid();
            dataRow[PnPTable.TimestampColumn] = DateTime.UtcNow.Ticks;
            // The row goes into the table only after every role has passed, so a failed Add leaves
            // the table unchanged.
            m_owner.DataTable.Rows.Add(dataRow);
            m_wrappers[dataRow] = relationship;
        }

        /// <summary>
        /// The relationship with that id, or null.
        /// </summary>
        public PnPRelationship Find(int relationshipId)
        {
            // Rows.Find searches on the PnPID primary key set by Attach; before Attach there is no
            // table, and Find answers null.
            DataRow dataRow = m_owner.DataTable == null ? null : m_owner.DataTable.Rows.Find(relationshipId);
            return dataRow == null || dataRow.RowState == DataRowState.Deleted ? null : Wrap(dataRow);
        }

        private IEnumerable<DataRow> Current()
        {
            if (m_owner.DataTable == null)
                return Enumerable.Empty<DataRow>();
            return m_owner.DataTable.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted);
        }

        private PnPRelationship Wrap(DataRow dataRow)
        {
            PnPRelationship relationship;
            if (!m_wrappers.TryGetValue(dataRow, out relationship))
            {
                relationship = new PnPRelationship(m_owner, dataRow);
                m_wrappers.Add(dataRow, relationship);
            }
            return relationship;
        }

        public IEnumerator<PnPRelationship> GetEnumerator()
        {
            // ToList takes a snapshot of the rows, so callers can delete relationships while they
            // iterate.
            return Current().Select(Wrap).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    /// <summary>
    /// A sync provider limited to a set of rows (null: all rows); a relationship takes part when
    /// one of its rows does, or (bClosed) when all of them do.
    /// </summary>
    public class PnPSyncProviderFilter : PnPSyncProvider
    {
        private HashSet<int> m_rowIds;
        private bool m_bClosed;

        public PnPSyncProviderFilter(PnPDatabase db, PnPRowIdArray rowids, IPnPSyncXlateProvider xlate, bool bClosed)
            : base(db, xlate)
        {
            m_rowIds = rowids == null ? null : new HashSet<int>(rowids);
            m_bClosed = bClosed;
        }

        protected override bool IsInScope(int id, PnPSyncObjectType objectType)
        {
            if (m_rowIds == null)
                return true;
            if (objectType != PnPSyncObjectType.Relationship)
                return m_rowIds.Contains(id);
            foreach (PnPRelationshipType relationshipType in Database.RelationshipTypes)
            {
                System.Data.DataRow dataRow = relationshipType.DataTable == null ? null : relationshipType.DataTable.Rows.Find(id);
                if (dataRow == null)
                    continue;
                System.Data.DataRowVersion version = dataRow.RowState == System.Data.DataRowState.Deleted ? System.Data.DataRowVersion.Original : System.Data.DataRowVersion.Current;
                IEnumerable<bool> inSet = relationshipType.RoleTypes.Select(role => m_rowIds.Contains((int)dataRow[role.Name, version]));
                return m_bClosed ? inSet.All(b => b) : inSet.Any(b => b);
            }
            return false;
        }
    }
}

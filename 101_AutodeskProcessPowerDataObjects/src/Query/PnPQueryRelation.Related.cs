namespace Autodesk.ProcessPower.DataObjects
{
    internal sealed partial class PnPQueryRelation
    {
        /// <summary>
        /// A table query's relation widened to the rows its rows own through a relationship type (a part's ports through
        /// PartPort) when a result column names a column of the owned table: each tuple becomes one tuple per owned row
        /// (one with no owned row when it owns none). False when no relationship type leads to a table with the column.
        /// </summary>
        internal bool JoinRelated(string name)
        {
            if (Tables.Count != 1)
                return false;
            PnPTable table = Tables[0];
            PnPDatabase database = table.Database;
            if (database == null)
                return false;
            foreach (PnPRelationshipType type in database.RelationshipTypes)
            {
                PnPRoleType owner = type.RoleTypes.Cast<PnPRoleType>().FirstOrDefault(role => role.Cardinality == RoleCardinality.One && IsOrDerives(table, role.ClassName));
                PnPRoleType owned = type.RoleTypes.Cast<PnPRoleType>().FirstOrDefault(role => role.Cardinality == RoleCardinality.Many && role != owner);
                if (owner == null || owned == null || !database.Tables.Contains(owned.ClassName) || !database.Tables[owned.ClassName].AllColumns.Contains(name))
                    continue;

                Dictionary<int, List<int>> ownedRows = new Dictionary<int, List<int>>();
                foreach (PnPRelationship relationship in type.Relationships)
                {
                    if (!ownedRows.TryGetValue(relationship[owner.Name], out List<int> rows))
                        ownedRows[relationship[owner.Name]] = rows = new List<int>();
                    rows.Add(relationship[owned.Name]);
                }
                List<PnPRow[]> tuples = new List<PnPRow[]>();
                foreach (PnPRow[] tuple in Tuples)
                {
                    if (!ownedRows.TryGetValue(tuple[0].RowId, out List<int> rows))
                        tuples.Add(new[] { tuple[0], null });
                    else
                        tuples.AddRange(rows.Select(rowId => new[] { tuple[0], database.GetRow(rowId) }));
                }
                TableNames.Add(owned.ClassName);
                Tables.Add(database.Tables[owned.ClassName]);
                Tuples.Clear();
                Tuples.AddRange(tuples);
                return true;
            }
            return false;
        }

        private static bool IsOrDerives(PnPTable table, string tableName)
        {
            for (; table != null; table = table.BaseTable)
            {
                if (PnPDatabase.CompareIdentifiers(table.Name, tableName) == 0)
                    return true;
            }
            return false;
        }
    }
}

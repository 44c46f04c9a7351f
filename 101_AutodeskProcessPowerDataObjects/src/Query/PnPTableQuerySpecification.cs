/*
 * Evaluates a table query specification into a relation. It switches to the attached database when
 * one is named, checks that the table exists there, and builds the relation from that table's
 * rows. The relation is named by the correlation name or, if there is none, by the table name.
 */
namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>The rows of a table (and of the tables derived from it) that pass the filter.</summary>
    public partial class PnPTableQuerySpecification : PnPQuerySpecification
    {
        public PnPTableQuerySpecification(string tableName)
        {
            TableName = tableName;
        }

        public string TableName { get; set; }

        internal override PnPQueryRelation Evaluate(PnPDatabase database)
        {
            if (DatabaseName != null)
                database = database.AttachedDatabases[DatabaseName];
            if (!database.Tables.Contains(TableName))
                throw new PnPException(PnPCompletionStatus.ErrorNoTable, "Table " + TableName + " not found.");
            // An empty filter is passed on as null, so FromTable sees null and empty alike.
            return PnPQueryRelation.FromTable(database.Tables[TableName], CorrelationName ?? TableName, string.IsNullOrEmpty(Filter) ? null : Filter);
        }
    }
}

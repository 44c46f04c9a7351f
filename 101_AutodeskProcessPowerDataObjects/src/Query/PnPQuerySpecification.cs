namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// What a query reads: a table, or a join of two specifications. Evaluated, it gives a relation:
    /// the tables it reads (in order, left first) and, for each result, one row of each (null where an
    /// outer join found none).
    /// </summary>
    public abstract class PnPQuerySpecification
    {
        /// <summary>A filter on this specification's rows (a DataTable.Select expression); empty for none.</summary>
        public string Filter { get; set; }

        internal abstract PnPQueryRelation Evaluate(PnPDatabase database);
    }
}

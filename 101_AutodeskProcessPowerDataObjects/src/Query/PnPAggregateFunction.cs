namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>What an aggregate computes over the rows of a group: the largest or smallest value of a column, or the row count.</summary>
    public enum AggregateType
    {
        eMax,
        eMin,
        TypeColumnMax,
        TypeColumnMin,
        TypeColumnCount,
        Max = TypeColumnMax,
        Min = TypeColumnMin,
        Count = TypeColumnCount,
    }

    /// <summary>An aggregate of one column (none for a count) over each group of a query's results.</summary>
    public class PnPAggregateFunction
    {
        public PnPAggregateFunction(AggregateType type, string columnName)
        {
            Type = type;
            ColumnName = columnName;
        }

        public AggregateType Type { get; private set; }
        public string ColumnName { get; private set; }

        /// <summary>The aggregate of the values (nulls skipped; a count counts the rows); null when there is no value.</summary>
        internal object Compute(IList<object> values, int rowCount)
        {
            if (Type == AggregateType.TypeColumnCount)
                return rowCount;
            object result = null;
            bool max = Type == AggregateType.eMax || Type == AggregateType.TypeColumnMax;
            foreach (object value in values)
            {
                if (value == null || value == DBNull.Value)
                    continue;
                if (result == null)
                {
                    result = value;
                    continue;
                }
                int compare = System.Collections.Comparer.DefaultInvariant.Compare(value, result);
                if (max ? compare > 0 : compare < 0)
                    result = value;
            }
            return result;
        }
    }
}

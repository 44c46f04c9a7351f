using System.Collections.Specialized;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>How a set specification combines its two sides.</summary>
    public enum SetOpType
    {
        /// <summary>The results of both sides.</summary>
        Union = 0,
    }

    /// <summary>A table named with the database attached under a name (AttachDatabase) that holds it.</summary>
    public class PnPQualifiedName
    {
        public PnPQualifiedName(string databaseName, string name)
        {
            DatabaseName = databaseName;
            Name = name;
        }

        public string DatabaseName { get; private set; }

        public string Name { get; private set; }
    }

    public partial class PnPTableQuerySpecification
    {
        /// <summary>The rows of a table of an attached database that pass the filter.</summary>
        public PnPTableQuerySpecification(PnPQualifiedName name, string filter)
            : this(name.Name)
        {
            DatabaseName = name.DatabaseName;
            Filter = filter;
        }

        /// <summary>The name the table's database is attached under; null for the queried database itself.</summary>
        public string DatabaseName { get; private set; }
    }

    public partial class PnPEqualJoinQuerySpecification
    {
        public PnPEqualJoinQuerySpecification()
        {
        }

        public PnPEqualJoinQuerySpecification(JoinType joinType, StringCollection leftJoinColumns, StringCollection rightJoinColumns,
                                              PnPQuerySpecification left, PnPQuerySpecification right)
        {
            JoinOperation = joinType;
            LeftJoinColumns = leftJoinColumns;
            RightJoinColumns = rightJoinColumns;
            LeftQuerySpecification = left;
            RightQuerySpecification = right;
        }
    }

    public partial class PnPQueryDefinition
    {
        public PnPQueryDefinition(StringCollection selectList, PnPQuerySpecification querySpecification, string filter)
            : this(selectList, querySpecification)
        {
            Filter = filter;
        }
    }

    /// <summary>
    /// The results of two specifications together, the second's rows read under the first's result columns: the
    /// first's columns and the second's at the same positions are the set's columns (a column the second's table
    /// lacks reads empty there). Without all, results with the same values in the set's columns are kept once.
    /// </summary>
    public class PnPSetQuerySpecification : PnPQuerySpecification
    {
        public PnPSetQuerySpecification(PnPQuerySpecification first, PnPQuerySpecification second, SetOpType operation, bool all,
                                        StringCollection firstColumns, StringCollection secondColumns)
        {
            FirstQuerySpecification = first;
            SecondQuerySpecification = second;
            Operation = operation;
            All = all;
            FirstColumns = firstColumns;
            SecondColumns = secondColumns;
        }

        public PnPQuerySpecification FirstQuerySpecification { get; private set; }

        public PnPQuerySpecification SecondQuerySpecification { get; private set; }

        public SetOpType Operation { get; private set; }

        public bool All { get; private set; }

        public StringCollection FirstColumns { get; private set; }

        public StringCollection SecondColumns { get; private set; }

        internal override PnPQueryRelation Evaluate(PnPDatabase database)
        {
            PnPQueryRelation first = FirstQuerySpecification.Evaluate(database);
            PnPQueryRelation second = SecondQuerySpecification.Evaluate(database);
            PnPQueryRelation union = new PnPQueryRelation();
            union.TableNames.AddRange(first.TableNames);
            union.Tables.AddRange(first.Tables);
            HashSet<string> seen = new HashSet<string>();
            foreach (PnPRow[] tuple in first.Tuples)
            {
                if (All || seen.Add(Key(first, tuple, FirstColumns)))
                    union.Tuples.Add(tuple);
            }
            foreach (PnPRow[] tuple in second.Tuples)
            {
                if (!All && !seen.Add(Key(second, tuple, SecondColumns)))
                    continue;
                PnPRow[] placed = new PnPRow[first.Tables.Count];
                Array.Copy(tuple, placed, Math.Min(tuple.Length, placed.Length));
                union.Tuples.Add(placed);
            }
            union.ApplyFilter(Filter);
            return union;
        }

        private static string Key(PnPQueryRelation relation, PnPRow[] tuple, StringCollection columns)
        {
            if (columns == null)
                return string.Join("\u0001", tuple.Select(r => r == null ? "" : r.RowId.ToString()));
            return string.Join("\u0001", columns.Cast<string>().Select(c => Convert.ToString(relation.GetValue(tuple, c), System.Globalization.CultureInfo.InvariantCulture)));
        }
    }
}

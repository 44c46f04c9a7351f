/*
 * Joins two specifications' results by comparing every left tuple with every right tuple. A tuple
 * holds one row per table, and the joined tuple is the left rows followed by the right rows, so
 * the joined table list is built in that same order. Outer joins pad the missing side with null
 * rows. The join's own filter runs last, after all tuples have been built.
 */
using System.Collections.Specialized;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// The left specification's results joined to the right's where each left join column equals the
    /// right join column at the same position (numbers compared by value).
    /// </summary>
    public partial class PnPEqualJoinQuerySpecification : PnPJoinQuerySpecification
    {
        public StringCollection LeftJoinColumns { get; set; }

        public StringCollection RightJoinColumns { get; set; }

        public JoinType JoinOperation { get; set; }

        internal override PnPQueryRelation Evaluate(PnPDatabase database)
        {
            if (LeftQuerySpecification == null || RightQuerySpecification == null)
                throw new PnPException(PnPCompletionStatus.PnPES_FAIL, "A join needs a left and a right specification.");
            // Columns pair up by position, so both lists must be the same length and not empty.
            if (LeftJoinColumns == null || RightJoinColumns == null || LeftJoinColumns.Count != RightJoinColumns.Count || LeftJoinColumns.Count == 0)
                throw new PnPException(PnPCompletionStatus.PnPES_FAIL, "A join needs as many left as right join columns.");
            PnPQueryRelation left = LeftQuerySpecification.Evaluate(database);
            PnPQueryRelation right = RightQuerySpecification.Evaluate(database);
            // The columns are checked only after evaluation, because FindColumn looks them up in
            // the evaluated relations.
            foreach (string column in LeftJoinColumns)
                CheckColumn(left, column);
            foreach (string column in RightJoinColumns)
                CheckColumn(right, column);

            PnPQueryRelation joined = new PnPQueryRelation();
            joined.TableNames.AddRange(left.TableNames);
            joined.TableNames.AddRange(right.TableNames);
            joined.Tables.AddRange(left.Tables);
            joined.Tables.AddRange(right.Tables);
            // The right width comes from the table count and not from a tuple, so a missing right
            // side still gets its padding slots.
            int rightWidth = right.Tables.Count;
            // Arrays hash by reference, so each right tuple is tracked as its own entry even if
            // another has the same rows.
            HashSet<PnPRow[]> rightMatched = new HashSet<PnPRow[]>();
            foreach (PnPRow[] leftTuple in left.Tuples)
            {
                bool matched = false;
                // One output tuple for each matching pair: 2 left tuples each matching 3 right
                // tuples give 6 tuples.
                foreach (PnPRow[] rightTuple in right.Tuples)
                {
                    if (!Matches(left, leftTuple, right, rightTuple))
                        continue;
                    matched = true;
                    rightMatched.Add(rightTuple);
                    joined.Tuples.Add(Concat(leftTuple, rightTuple, rightWidth));
                }
                // Also covers jtLeftOuter, which has the same value. With 2 left tables and 1
                // right table, an unmatched left tuple becomes [a, b, null].
                if (!matched && JoinOperation == JoinType.LeftOuterJoin)
                    joined.Tuples.Add(Concat(leftTuple, null, rightWidth));
            }
            // Matched right tuples were already added by the left loop; unmatched ones follow
            // after all of them, with null rows in the left slots.
            if (JoinOperation == JoinType.Right)
            {
                foreach (PnPRow[] rightTuple in right.Tuples)
                {
                    if (!rightMatched.Contains(rightTuple))
                        joined.Tuples.Add(Concat(new PnPRow[left.Tables.Count], rightTuple, rightWidth));
                }
            }
            // Filtering the joined relation lets the filter test columns from both sides.
            joined.ApplyFilter(Filter);
            return joined;
        }

        private static void CheckColumn(PnPQueryRelation relation, string column)
        {
            string columnName;
            if (relation.FindColumn(column, out columnName) < 0)
                throw new PnPException(PnPCompletionStatus.ColumnNotFound, "Join column " + column + " not found.");
        }

        private bool Matches(PnPQueryRelation left, PnPRow[] leftTuple, PnPQueryRelation right, PnPRow[] rightTuple)
        {
            for (int i = 0; i < LeftJoinColumns.Count; i++)
            {
                // Every pair must match; the first unequal pair ends the check.
                if (!ValuesEqual(left.GetValue(leftTuple, LeftJoinColumns[i]), right.GetValue(rightTuple, RightJoinColumns[i])))
                    return false;
            }
            return true;
        }

        internal static bool ValuesEqual(object a, object b)
        {
            // Null matches nothing, not even null, so rows with a missing key never join.
            if (a == null || b == null)
                return false;
            // 3 (int) and 3.0 (double) both become decimal 3 and match, whereas Equals would fail
            // because the types differ; a double out of decimal range makes ToDecimal throw
            // OverflowException.
            if (a is IConvertible && b is IConvertible && IsNumber(a) && IsNumber(b))
                return Convert.ToDecimal(a) == Convert.ToDecimal(b);
            return a.Equals(b);
        }

        private static bool IsNumber(object value)
        {
            return value is int || value is long || value is short || value is double || value is decimal || value is float || value is byte;
        }

        private static PnPRow[] Concat(PnPRow[] leftTuple, PnPRow[] rightTuple, int rightWidth)
        {
            // Right slots stay null when rightTuple is null.
            PnPRow[] tuple = new PnPRow[leftTuple.Length + rightWidth];
            leftTuple.CopyTo(tuple, 0);
            if (rightTuple != null)
                rightTuple.CopyTo(tuple, leftTuple.Length);
            return tuple;
        }
    }
}

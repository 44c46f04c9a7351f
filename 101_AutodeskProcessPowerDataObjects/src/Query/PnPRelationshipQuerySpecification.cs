/*
 * Joins two evaluated specifications through stored relationships. A tuple of the first side is
 * paired with every tuple of the second side whose leftmost row is related to the first tuple's
 * leftmost row. The constructor stores the two specifications as the base join's left and right
 * ones, so code that walks LeftQuerySpecification and RightQuerySpecification sees them in that
 * order.
 */
using System.Collections.Specialized;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// The pairs of rows related by a relationship of one of the given types: the first
    /// specification's row plays the first role, the second's the other role.
    /// </summary>
    public partial class PnPRelationshipQuerySpecification : PnPJoinQuerySpecification
    {
        public PnPRelationshipQuerySpecification(StringCollection relationshipTypeNames, string firstRoleName, string secondRoleName,
            PnPQuerySpecification firstQuerySpecification, PnPQuerySpecification secondQuerySpecification)
        {
            RelationshipTypeNames = relationshipTypeNames;
            FirstRoleName = firstRoleName;
            SecondRoleName = secondRoleName;
            FirstQuerySpecification = firstQuerySpecification;
            SecondQuerySpecification = secondQuerySpecification;
        }

        public StringCollection RelationshipTypeNames { get; private set; }

        public string FirstRoleName { get; private set; }

        public string SecondRoleName { get; private set; }

        public PnPQuerySpecification FirstQuerySpecification
        {
            get { return LeftQuerySpecification; }
            private set { LeftQuerySpecification = value; }
        }

        public PnPQuerySpecification SecondQuerySpecification
        {
            get { return RightQuerySpecification; }
            private set { RightQuerySpecification = value; }
        }

        internal override PnPQueryRelation Evaluate(PnPDatabase database)
        {
            PnPQueryRelation first = FirstQuerySpecification.Evaluate(database);
            PnPQueryRelation second = SecondQuerySpecification.Evaluate(database);
            // Second tuples are indexed by their leftmost row's id. When the second side is itself
            // a join, several tuples can share one id, and all of them are matched.
            Dictionary<int, List<PnPRow[]>> secondByRowId = new Dictionary<int, List<PnPRow[]>>();
            foreach (PnPRow[] tuple in second.Tuples)
            {
                List<PnPRow[]> list;
                if (!secondByRowId.TryGetValue(tuple[0].RowId, out list))
                    secondByRowId[tuple[0].RowId] = list = new List<PnPRow[]>();
                list.Add(tuple);
            }

            PnPQueryRelation joined = new PnPQueryRelation();
            // Tables and names are laid out first side then second, the same order in which each
            // joined tuple concatenates its rows.
            joined.TableNames.AddRange(first.TableNames);
            joined.TableNames.AddRange(second.TableNames);
            joined.Tables.AddRange(first.Tables);
            joined.Tables.AddRange(second.Tables);
            foreach (PnPRow[] firstTuple in first.Tuples)
            {
                // Each link from Links gives a relationship type and two names. FindRelatedRows
                // gets the first name paired with the first tuple's leftmost row id, plus the
                // second name, and yields row ids.
                foreach (Tuple<PnPRelationshipType, string, string> link in Links(database))
                {
                    foreach (int related in link.Item1.FindRelatedRows(new KeyValuePair<string, int>(link.Item2, firstTuple[0].RowId), link.Item3))
                    {
                        List<PnPRow[]> secondTuples;
                        // A related id with no second tuple is skipped, and a first tuple with no
                        // match contributes nothing. E.g. row 7 related to rows 12 and 15, with
                        // only 12 on the second side, gives one tuple [7, 12]; a row found through
                        // two links is paired twice.
                        if (!secondByRowId.TryGetValue(related, out secondTuples))
                            continue;
                        foreach (PnPRow[] secondTuple in secondTuples)
                            joined.Tuples.Add(firstTuple.Concat(secondTuple).ToArray());
                    }
                }
            }
            // The filter runs after joining, over every column of the joined relation rather than
            // just one side's.
            joined.ApplyFilter(Filter);
            return joined;
        }
    }
}

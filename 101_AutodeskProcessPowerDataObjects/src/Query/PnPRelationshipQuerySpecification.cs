using System.Collections.Specialized;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// The pairs of rows related by a relationship of one of the given types: the first
    /// specification's row plays the first role, the second's the other role.
    /// </summary>
    public class PnPRelationshipQuerySpecification : PnPQuerySpecification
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

        public PnPQuerySpecification FirstQuerySpecification { get; private set; }

        public PnPQuerySpecification SecondQuerySpecification { get; private set; }

        internal override PnPQueryRelation Evaluate(PnPDatabase database)
        {
            PnPQueryRelation first = FirstQuerySpecification.Evaluate(database);
            PnPQueryRelation second = SecondQuerySpecification.Evaluate(database);
            Dictionary<int, List<PnPRow[]>> secondByRowId = new Dictionary<int, List<PnPRow[]>>();
            foreach (PnPRow[] tuple in second.Tuples)
            {
                List<PnPRow[]> list;
                if (!secondByRowId.TryGetValue(tuple[0].RowId, out list))
                    secondByRowId[tuple[0].RowId] = list = new List<PnPRow[]>();
                list.Add(tuple);
            }

            PnPQueryRelation joined = new PnPQueryRelation();
            joined.TableNames.AddRange(first.TableNames);
            joined.TableNames.AddRange(second.TableNames);
            joined.Tables.AddRange(first.Tables);
            joined.Tables.AddRange(second.Tables);
            foreach (PnPRow[] firstTuple in first.Tuples)
            {
                foreach (string typeName in RelationshipTypeNames)
                {
                    PnPRelationshipType type = database.RelationshipTypes[typeName];
                    if (type == null)
                        continue;
                    foreach (int related in type.FindRelatedRows(new KeyValuePair<string, int>(FirstRoleName, firstTuple[0].RowId), SecondRoleName))
                    {
                        List<PnPRow[]> secondTuples;
                        if (!secondByRowId.TryGetValue(related, out secondTuples))
                            continue;
                        foreach (PnPRow[] secondTuple in secondTuples)
                            joined.Tuples.Add(firstTuple.Concat(secondTuple).ToArray());
                    }
                }
            }
            joined.ApplyFilter(Filter);
            return joined;
        }
    }
}

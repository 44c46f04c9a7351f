using System.Collections.Specialized;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>A specification that joins the results of two others (an equal join or a relationship).</summary>
    public abstract class PnPJoinQuerySpecification : PnPQuerySpecification
    {
        public PnPQuerySpecification LeftQuerySpecification { get; set; }

        public PnPQuerySpecification RightQuerySpecification { get; set; }
    }

    public partial class PnPRelationshipQuerySpecification
    {
        /// <summary>The pairs of rows related by any relationship type, in either role order; the sides are set afterwards.</summary>
        public PnPRelationshipQuerySpecification()
        {
            RelationshipTypeNames = new StringCollection();
        }

        /// <summary>The relationship types and roles to follow: the named types with the given roles, else every type of the database both ways.</summary>
        private IEnumerable<Tuple<PnPRelationshipType, string, string>> Links(PnPDatabase database)
        {
            if (RelationshipTypeNames != null && RelationshipTypeNames.Count > 0)
            {
                foreach (string typeName in RelationshipTypeNames)
                {
                    PnPRelationshipType type = database.RelationshipTypes[typeName];
                    if (type != null)
                        yield return Tuple.Create(type, FirstRoleName, SecondRoleName);
                }
                yield break;
            }
            foreach (PnPRelationshipType type in database.RelationshipTypes)
            {
                if (type.RoleTypes.Count != 2)
                    continue;
                yield return Tuple.Create(type, type.RoleTypes[0].Name, type.RoleTypes[1].Name);
                yield return Tuple.Create(type, type.RoleTypes[1].Name, type.RoleTypes[0].Name);
            }
        }
    }

    public partial class PnPTableQuerySpecification
    {
        /// <summary>A table specification whose table is set afterwards (TableName).</summary>
        public PnPTableQuerySpecification()
        {
        }

        /// <summary>All rows of a table of an attached database.</summary>
        public PnPTableQuerySpecification(PnPQualifiedName name)
            : this(name, null)
        {
        }

        /// <summary>The name the table's rows go by in the query's column names ("Name.Column"); the table's name when null.</summary>
        public string CorrelationName { get; set; }

        /// <summary>The name of the attached database that holds the table (as DatabaseName); null for the queried database.</summary>
        public string TableQualifier
        {
            get { return DatabaseName; }
        }
    }
}

/*
 * Rebuilds a query definition from the XML that ToXmlFile writes: the root's Filter attribute, its
 * Select and OrderBy children, and the element describing what the query reads. ReadSpecification
 * turns that element into a table, relationship or equal-join specification, recursing into the
 * two child elements of a relationship or join. Columns splits the comma-separated column and
 * relationship-type lists. A file with no specification, a join or relationship without exactly
 * two element children, or an unknown element name raises a PnPException.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Xml;

namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPQueryDefinition
    {
        /// <summary>
        /// Reads a query definition saved as XML:
        /// &lt;QueryDefinition Filter=".."&gt; &lt;Select&gt;Column&lt;/Select&gt;...
        /// one specification (&lt;Table Name=".." Filter=".."/&gt; or &lt;EqualJoin Operation="InnerJoin|LeftOuterJoin"
        /// LeftColumns="a,b" RightColumns="c,d"&gt; left and right specification &lt;/EqualJoin&gt;)
        /// &lt;OrderBy Column=".." Direction="Ascending|Descending"/&gt;... &lt;/QueryDefinition&gt;
        /// </summary>
        public static PnPQueryDefinition FromXmlFile(string fileName)
        {
            XmlDocument document = new XmlDocument();
            document.Load(fileName);
            XmlElement root = document.DocumentElement;
            PnPQueryDefinition definition = new PnPQueryDefinition();
            // GetAttribute returns an empty string when the attribute is missing, so Filter is
            // never null after reading.
            definition.Filter = root.GetAttribute("Filter");
            StringCollection selectList = new StringCollection();
            List<PnPSortItem> orderBy = new List<PnPSortItem>();
            // Children may come in any order, and every child that is not Select or OrderBy is
            // read as a specification, so with several the last one read is kept.
            foreach (XmlElement element in root.ChildNodes.OfType<XmlElement>())
            {
                // Select text is trimmed; an OrderBy direction other than exactly Descending,
                // including a missing one, sorts ascending.
                if (element.Name == "Select")
                    selectList.Add(element.InnerText.Trim());
                else if (element.Name == "OrderBy")
                    orderBy.Add(new PnPSortItem
                    {
                        SortColumn = element.GetAttribute("Column"),
                        SortDirection = element.GetAttribute("Direction") == "Descending" ? ListSortDirection.Descending : ListSortDirection.Ascending
                    });
                else
                    definition.QuerySpecification = ReadSpecification(element);
            }
            // Empty lists are left unset, so a file without Select elements keeps SelectList null
            // and the query returns all columns.
            if (selectList.Count > 0)
                definition.SelectList = selectList;
            if (orderBy.Count > 0)
                definition.OrderBy = orderBy;
            if (definition.QuerySpecification == null)
                throw new PnPException(PnPCompletionStatus.PnPES_FAIL, fileName + " holds no query specification.");
            return definition;
        }

        private static PnPQuerySpecification ReadSpecification(XmlElement element)
        {
            PnPQuerySpecification specification;
            if (element.Name == "Table")
            {
                // A Database attribute, even an empty one, selects the qualified-name constructor;
                // without it the plain table name is used.
                PnPTableQuerySpecification table = element.HasAttribute("Database")
                    ? new PnPTableQuerySpecification(new PnPQualifiedName(element.GetAttribute("Database"), element.GetAttribute("Name")))
                    : new PnPTableQuerySpecification(element.GetAttribute("Name"));
                if (element.HasAttribute("Correlation"))
                    table.CorrelationName = element.GetAttribute("Correlation");
                specification = table;
            }
            else if (element.Name == "Relationship")
            {
                // Only element children count, so whitespace and comments between the two sides
                // are ignored.
                XmlElement[] sides = element.ChildNodes.OfType<XmlElement>().ToArray();
                if (sides.Length != 2)
                    throw new PnPException(PnPCompletionStatus.PnPES_FAIL, "A relationship needs a first and a second specification.");
                // Missing or empty role attributes become null through NullIfEmpty; sides[0]
                // becomes the first specification and sides[1] the second.
                specification = new PnPRelationshipQuerySpecification(Columns(element.GetAttribute("Types")), NullIfEmpty(element.GetAttribute("FirstRole")),
                    NullIfEmpty(element.GetAttribute("SecondRole")), ReadSpecification(sides[0]), ReadSpecification(sides[1]));
            }
            else if (element.Name == "EqualJoin")
            {
                XmlElement[] sides = element.ChildNodes.OfType<XmlElement>().ToArray();
                if (sides.Length != 2)
                    throw new PnPException(PnPCompletionStatus.PnPES_FAIL, "A join needs a left and a right specification.");
                PnPEqualJoinQuerySpecification join = new PnPEqualJoinQuerySpecification();
                join.LeftQuerySpecification = ReadSpecification(sides[0]);
                join.RightQuerySpecification = ReadSpecification(sides[1]);
                join.LeftJoinColumns = Columns(element.GetAttribute("LeftColumns"));
                join.RightJoinColumns = Columns(element.GetAttribute("RightColumns"));
                // Any Operation value other than LeftOuterJoin, including none, gives an inner
                // join.
                join.JoinOperation = element.GetAttribute("Operation") == "LeftOuterJoin" ? JoinType.LeftOuterJoin : JoinType.InnerJoin;
                specification = join;
            }
            else
            {
                throw new PnPException(PnPCompletionStatus.PnPES_FAIL, "Unknown query specification " + element.Name + ".");
            }
            // A node's filter is set only when non-empty, so a missing attribute leaves the
            // specification's default.
            string filter = element.GetAttribute("Filter");
            if (!string.IsNullOrEmpty(filter))
                specification.Filter = filter;
            return specification;
        }

        private static StringCollection Columns(string list)
        {
            StringCollection columns = new StringCollection();
            // Entries are split on commas, empty ones dropped, then trimmed: "a, b,,c" gives a, b
            // and c, and an empty or missing attribute gives an empty collection.
            columns.AddRange(list.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(c => c.Trim()).ToArray());
            return columns;
        }
    }
}

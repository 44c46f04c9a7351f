/*
 * Writes a query definition to an XML file under a root QueryDefinition element. The root holds
 * the definition's filter as an attribute, one Select element per result column, one element tree
 * for what the query reads, and one OrderBy element per sort item. WriteSpecification recurses
 * through joins and relationships, writing each node's two children in left-then-right order.
 * NullIfEmpty is used when roles are read back.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Xml;

namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPQueryDefinition
    {
        /// <summary>Saves the definition in the XML form FromXmlFile reads (tables with their database and correlation names, joins, relationships).</summary>
        public void ToXmlFile(string fileName)
        {
            // The whole tree is built in memory and saved only at the end, so a specification that
            // WriteSpecification can't write throws before anything is saved.
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("QueryDefinition");
            document.AppendChild(root);
            // An empty or null filter writes no attribute, and reading a missing attribute gives
            // back an empty string, not null.
            if (!string.IsNullOrEmpty(Filter))
                root.SetAttribute("Filter", Filter);
            if (SelectList != null)
            {
                foreach (string column in SelectList)
                    root.AppendChild(document.CreateElement("Select")).InnerText = column;
            }
            if (QuerySpecification != null)
                root.AppendChild(WriteSpecification(document, QuerySpecification));
            if (OrderBy != null)
            {
                foreach (PnPSortItem item in OrderBy)
                {
                    XmlElement order = document.CreateElement("OrderBy");
                    order.SetAttribute("Column", item.SortColumn);
                    // Any direction other than Descending is written as Ascending, which is also
                    // what the reader assumes for every value but Descending.
                    order.SetAttribute("Direction", item.SortDirection == ListSortDirection.Descending ? "Descending" : "Ascending");
                    root.AppendChild(order);
                }
            }
            document.Save(fileName);
        }

        private static XmlElement WriteSpecification(XmlDocument document, PnPQuerySpecification specification)
        {
            XmlElement element;
            // Database and correlation names are written only when set, because the reader's
            // HasAttribute checks choose between the qualified-name and plain constructors.
            if (specification is PnPTableQuerySpecification table)
            {
                element = document.CreateElement("Table");
                element.SetAttribute("Name", table.TableName);
                if (table.DatabaseName != null)
                    element.SetAttribute("Database", table.DatabaseName);
                if (table.CorrelationName != null)
                    element.SetAttribute("Correlation", table.CorrelationName);
            }
            else if (specification is PnPEqualJoinQuerySpecification join)
            {
                element = document.CreateElement("EqualJoin");
                element.SetAttribute("Operation", join.JoinOperation == JoinType.LeftOuterJoin ? "LeftOuterJoin" : "InnerJoin");
                // Each column list becomes one comma-separated attribute, e.g. columns a and b
                // give "a,b"; the reader splits on commas and trims.
                element.SetAttribute("LeftColumns", string.Join(",", join.LeftJoinColumns.Cast<string>()));
                element.SetAttribute("RightColumns", string.Join(",", join.RightJoinColumns.Cast<string>()));
                // The left child goes first, since the reader takes the first child element as the
                // left side and the second as the right.
                element.AppendChild(WriteSpecification(document, join.LeftQuerySpecification));
                element.AppendChild(WriteSpecification(document, join.RightQuerySpecification));
            }
            else if (specification is PnPRelationshipQuerySpecification relationship)
            {
                element = document.CreateElement("Relationship");
                element.SetAttribute("Types", string.Join(",", relationship.RelationshipTypeNames.Cast<string>()));
                if (relationship.FirstRoleName != null)
                    element.SetAttribute("FirstRole", relationship.FirstRoleName);
                if (relationship.SecondRoleName != null)
                    element.SetAttribute("SecondRole", relationship.SecondRoleName);
                // The first and second specifications are the base class's left and right ones,
                // written in that order to match the reader.
                element.AppendChild(WriteSpecification(document, relationship.LeftQuerySpecification));
                element.AppendChild(WriteSpecification(document, relationship.RightQuerySpecification));
            }
            else
            {
                throw new PnPException(PnPCompletionStatus.PnPES_FAIL, "A " + specification.GetType().Name + " can't be saved as XML.");
            }
            // Each node's own filter is kept on its element; empty ones are omitted.
            if (!string.IsNullOrEmpty(specification.Filter))
                element.SetAttribute("Filter", specification.Filter);
            return element;
        }

        private static string NullIfEmpty(string value)
        {
            return string.IsNullOrEmpty(value) ? null : value;
        }
    }
}

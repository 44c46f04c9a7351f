using System.Data;
using System.Globalization;
using System.Xml.Linq;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// A database's accepted content as one XML document, the form its engine keeps: each table
    /// with its attributes, own columns and rows, then each relationship type with its roles and
    /// relationships. Pending edits are left out: an added row is not written and a changed or
    /// deleted one is written as it was last accepted.
    /// </summary>
    internal static class PnPDatabaseXml
    {
        internal const string RootElement = "PnPDatabase";

        internal static XDocument ToDocument(PnPDatabase database)
        {
            XElement root = new XElement(RootElement, new XAttribute("lastRowId", database.LastRowId));
            foreach (PnPTable table in database.Tables)
            {
                XElement element = new XElement("Table", new XAttribute("name", table.Name), new XAttribute("abstract", table.IsAbstract));
                if (table.BaseTable != null)
                    element.Add(new XAttribute("base", table.BaseTable.Name));
                foreach (KeyValuePair<string, KeyValuePair<string, string>> attribute in table.LocalTableAttributes)
                    element.Add(new XElement("Attribute", new XAttribute("name", attribute.Key), new XAttribute("value", attribute.Value.Key ?? string.Empty), new XAttribute("type", attribute.Value.Value ?? string.Empty)));
                foreach (PnPColumn column in table.Columns.Where(c => !c.IsSystem))
                    element.Add(new XElement("Column", new XAttribute("name", column.Name), new XAttribute("type", column.ColumnType.FullName), new XAttribute("size", column.Size)));
                foreach (KeyValuePair<string, Dictionary<string, string>> column in table.LocalColumnAttributes)
                {
                    foreach (KeyValuePair<string, string> attribute in column.Value)
                        element.Add(new XElement("ColumnAttribute", new XAttribute("column", column.Key), new XAttribute("name", attribute.Key), new XAttribute("value", attribute.Value ?? string.Empty)));
                }
                WriteRows(element, "Row", table.DataTable);
                root.Add(element);
            }
            foreach (PnPRelationshipType relationshipType in database.RelationshipTypes)
            {
                XElement element = new XElement("RelationshipType", new XAttribute("name", relationshipType.Name));
                foreach (PnPRoleType role in relationshipType.RoleTypes)
                    element.Add(new XElement("Role", new XAttribute("name", role.Name), new XAttribute("class", role.ClassName ?? string.Empty), new XAttribute("cardinality", role.Cardinality)));
                WriteRows(element, "Relationship", relationshipType.DataTable);
                root.Add(element);
            }
            return new XDocument(root);
        }

        internal static void Load(PnPDatabase database, XDocument document)
        {
            XElement root = document.Root;
            foreach (XElement element in root.Elements("Table"))
            {
                string baseName = (string)element.Attribute("base");
                PnPTable table = baseName == null
                    ? new PnPTable((string)element.Attribute("name"))
                    : new PnPTable((string)element.Attribute("name"), database.Tables[baseName], (bool)element.Attribute("abstract"));
                foreach (XElement column in element.Elements("Column"))
                    table.Columns.Add(new PnPColumn((string)column.Attribute("name"), Type.GetType((string)column.Attribute("type")), (int)column.Attribute("size")));
                database.Tables.Add(table);
                foreach (XElement attribute in element.Elements("Attribute"))
                    table.SetTableAttribute((string)attribute.Attribute("name"), (string)attribute.Attribute("value"), (string)attribute.Attribute("type"));
                foreach (XElement attribute in element.Elements("ColumnAttribute"))
                    table.SetColumnAttribute((string)attribute.Attribute("column"), (string)attribute.Attribute("name"), (string)attribute.Attribute("value"));
                foreach (DataRow dataRow in ReadRows(element, "Row", table.DataTable))
                    database.AddLoadedRow(table, dataRow);
            }
            foreach (XElement element in root.Elements("RelationshipType"))
            {
                PnPRelationshipType relationshipType = new PnPRelationshipType((string)element.Attribute("name"));
                foreach (XElement role in element.Elements("Role"))
                    relationshipType.RoleTypes.Add(new PnPRoleType((string)role.Attribute("name"), (string)role.Attribute("class"), (RoleCardinality)Enum.Parse(typeof(RoleCardinality), (string)role.Attribute("cardinality"))));
                database.RelationshipTypes.Add(relationshipType);
                ReadRows(element, "Relationship", relationshipType.DataTable);
            }
            database.LastRowId = (int)root.Attribute("lastRowId");
        }

        private static void WriteRows(XElement parent, string name, DataTable table)
        {
            foreach (DataRow dataRow in table.Rows)
            {
                if (dataRow.RowState == DataRowState.Added)
                    continue;
                DataRowVersion version = dataRow.RowState == DataRowState.Unchanged ? DataRowVersion.Current : DataRowVersion.Original;
                XElement row = new XElement(name);
                foreach (DataColumn column in table.Columns)
                {
                    object value = dataRow[column, version];
                    if (value != DBNull.Value)
                        row.Add(new XElement("Value", new XAttribute("column", column.ColumnName), ToText(value)));
                }
                parent.Add(row);
            }
        }

        private static List<DataRow> ReadRows(XElement parent, string name, DataTable table)
        {
            List<DataRow> rows = new List<DataRow>();
            foreach (XElement row in parent.Elements(name))
            {
                DataRow dataRow = table.NewRow();
                foreach (XElement value in row.Elements("Value"))
                {
                    DataColumn column = table.Columns[(string)value.Attribute("column")];
                    dataRow[column] = FromText(value.Value, column.DataType);
                }
                table.Rows.Add(dataRow);
                rows.Add(dataRow);
            }
            table.AcceptChanges();
            return rows;
        }

        private static string ToText(object value)
        {
            if (value is DateTime)
                return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            if (value is double)
                return ((double)value).ToString("R", CultureInfo.InvariantCulture);
            if (value is byte[])
                return Convert.ToBase64String((byte[])value);
            if (value is bool)
                return (bool)value ? "true" : "false";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object FromText(string text, Type type)
        {
            if (type == typeof(Guid))
                return new Guid(text);
            if (type == typeof(DateTime))
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (type == typeof(byte[]))
                return Convert.FromBase64String(text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}

using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PartsRepository
{
    /// <summary>
    /// The description of a part or port property: its column, with the display name, hidden, internal and
    /// query-only flags kept as the column's attributes (DisplayName, Hidden, Internal, QueryOnly).
    /// </summary>
    public partial class PartProperty
    {
        private readonly PnPTable m_table;

        internal PartProperty(PnPTable table, PnPColumn column)
        {
            m_table = table;
            Name = column.Name;
            Type = column.ColumnType;
            string displayName = table.GetColumnAttribute(column.Name, "DisplayName");
            DisplayName = string.IsNullOrEmpty(displayName) ? column.Name : displayName;
            IsHidden = IsSet(table, column.Name, "Hidden");
            IsInternal = IsSet(table, column.Name, "Internal");
            IsQueryOnly = IsSet(table, column.Name, "QueryOnly");
        }

        public string Name { get; set; }
        public string DisplayName { get; set; }
        public Type Type { get; set; }
        public bool IsHidden { get; private set; }
        public bool IsInternal { get; private set; }
        public bool IsQueryOnly { get; private set; }

        /// <summary>A property whose value an expression computes (its Expression attribute is set).</summary>
        public bool IsExpression
        {
            get { return !string.IsNullOrEmpty(GetAttributeValue("Expression")); }
        }

        /// <summary>One of the property's attributes (UNITTYPE, Expression ...); empty when not set.</summary>
        public string GetAttributeValue(string attribute)
        {
            return m_table.GetColumnAttribute(Name, attribute) ?? string.Empty;
        }

        /// <summary>The property of the table's column, or null when the table has no such (non-system) column.</summary>
        internal static PartProperty Find(PnPTable table, string name)
        {
            if (table == null || string.IsNullOrEmpty(name) || !table.AllColumns.Contains(name))
                return null;
            PnPColumn column = table.AllColumns[name];
            return column.IsSystem ? null : new PartProperty(table, column);
        }

        private static bool IsSet(PnPTable table, string column, string attribute)
        {
            return string.Equals(table.GetColumnAttribute(column, attribute), "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}

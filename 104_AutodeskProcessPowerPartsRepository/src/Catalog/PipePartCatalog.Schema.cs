using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PartsRepository.Catalog
{
    /// <summary>The catalog's part types: adding a property to one, and whether one derives from another.</summary>
    public partial class PipePartCatalog
    {
        /// <summary>
        /// Adds the property as a column of the part type's table, with its DisplayName and DefaultValue attributes;
        /// false when the type is missing or already has a property of that name.
        /// </summary>
        public bool AddPartProperty(string partType, PartProperty property)
        {
            PnPTable table = GetPartTable(partType);
            if (table == null || table.AllColumns.Contains(property.Name))
                return false;
            table.Columns.Add(new PnPColumn(property.Name, property.Type, property.Length));
            if (!string.IsNullOrEmpty(property.DisplayName))
                table.SetColumnAttribute(property.Name, "DisplayName", property.DisplayName);
            if (!string.IsNullOrEmpty(property.DefaultValue))
                table.SetColumnAttribute(property.Name, "DefaultValue", property.DefaultValue);
            OnChanged();
            return true;
        }

        /// <summary>Whether the part type is the base type or derives from it.</summary>
        public bool IsTypeOfPart(string partType, string baseType)
        {
            PnPTable table = GetPartTable(partType);
            return table != null && table.IsKindOf(baseType);
        }
    }
}

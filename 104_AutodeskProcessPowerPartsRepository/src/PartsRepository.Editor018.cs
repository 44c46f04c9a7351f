using System.Collections.Specialized;
using System.Globalization;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository.Catalog;

namespace Autodesk.ProcessPower.PartsRepository
{
    /// <summary>
    /// What the spec and catalog editor asks of a repository: part types' properties added and removed, parts copied
    /// (one from another, a family into another repository), parts by size, family name and standard bolt length, and
    /// the sizes a part type comes in. Parts are read from the database's rows each time they are asked for, so the
    /// editor's cache resets have nothing to drop here.
    /// </summary>
    public partial class PartsRepository
    {
        public const string StandardBoltLengthTable = "StandardBoltLength";

        /// <summary>The units sizes are shown in (Any: each size in its own units).</summary>
        public Units SizeUnits { get; set; } = Units.Any;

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
            table.SetColumnAttribute(property.Name, PartProperty.AddedAttribute, "TRUE");
            OnChanged();
            return true;
        }

        /// <summary>Whether the part type is the base type or derives from it.</summary>
        public bool IsTypeOfPart(string partType, string baseType)
        {
            PnPTable table = GetPartTable(partType);
            return table != null && table.IsKindOf(baseType);
        }

        /// <summary>Removes the property (a column of the part type's table) with its values; false when it is missing.</summary>
        public bool RemovePartProperty(string partType, string propertyName)
        {
            PnPTable table = GetPartTable(partType);
            if (table == null || !table.Columns.Contains(propertyName))
                return false;
            table.Columns.Remove(propertyName);
            OnChanged();
            return true;
        }

        public void ClearPartPropertyCache(string partType)
        {
        }

        public void ClearFilterCache(string partType)
        {
        }

        public void ClearAllFilterCache()
        {
        }

        public void ClearAllPartsCache()
        {
        }

        public void ClearSizeMap()
        {
        }

        public void ResetGUIDFilter()
        {
        }

        /// <summary>
        /// A new part (not yet added) of the source's type holding the source's values, in this repository, with a new
        /// GUID; in the family given (the source's family when empty), and with copies of the source's ports when bCopyPorts.
        /// </summary>
        public Part NewPart(Part source, string partFamilyId, bool bCopyPorts = true)
        {
            Part part = NewPart(source.PartType);
            CopyValues(source, part);
            if (!string.IsNullOrEmpty(partFamilyId) && part.PropertyNames.Contains("PartFamilyId"))
                part["PartFamilyId"] = new Guid(partFamilyId);
            if (bCopyPorts)
            {
                foreach (Port sourcePort in source.Ports)
                {
                    Port port = part.NewPort(sourcePort.PropertyNames.Contains(Part.PortNameProperty) ? Convert.ToString(sourcePort[Part.PortNameProperty]) : string.Empty);
                    CopyValues(sourcePort, port);
                    part.Ports.Add(port);
                }
            }
            return part;
        }

        private static void CopyValues(PropertyContainer source, PropertyContainer target)
        {
            StringCollection targetNames = target.PropertyNames;
            foreach (string name in source.PropertyNames)
            {
                if (!targetNames.Contains(name))
                    continue;
                PartProperty desc = target.GetPropertyDesc(name);
                if (desc != null && desc.IsExpression)
                    continue;
                target[name] = source[name];
            }
        }

        /// <summary>
        /// Copies the family's parts (with their ports) into the target repository under one new family id, each part
        /// with a new GUID; the mapping gets each new part GUID with the GUID of the part it copies. Returns the new parts.
        /// </summary>
        public Part[] ClonePartsFamilyTo(string partFamilyId, PartsRepository target, Dictionary<string, string> partGuidMapping)
        {
            string newFamilyId = Guid.NewGuid().ToString();
            List<Part> copies = new List<Part>();
            foreach (Part part in SelectPartsByFamilyGuid(EngineeringItemsTable, partFamilyId).ToList())
            {
                Part copy = target.NewPart(part, newFamilyId, true);
                target.AddPart(copy);
                if (partGuidMapping != null)
                    partGuidMapping[copy.PartGuid] = part.PartGuid;
                copies.Add(copy);
            }
            return copies.ToArray();
        }

        /// <summary>The part a row of the repository is (a catalog part in a catalog).</summary>
        public Part CreatePartFromRow(PnPRow row)
        {
            return this is PipePartCatalog ? new CatalogPart(this, row) : new Part(this, row);
        }

        public PartQueryResults SelectPartByFamilyGuidNominalDiameter(string partType, string partFamilyId, NominalDiameter size)
        {
            return new PartQueryResults(SelectPartsByFamilyGuid(partType, partFamilyId).Where(part => part.NominalDiameter.CompareTo(size) == 0).ToArray());
        }

        /// <summary>The parts of a type (derived types included) whose family long description is the name.</summary>
        public PartQueryResults SelectPartsByFamilyName(string partType, string partFamilyName)
        {
            return new PartQueryResults(SelectParts(partType, null)
                .Where(part => part.PropertyNames.Contains("PartFamilyLongDesc") && Convert.ToString(part["PartFamilyLongDesc"]) == partFamilyName).ToArray());
        }

        /// <summary>The distinct port sizes of a part type's parts, smallest first.</summary>
        public NominalDiameter[] GetPartTypeNominalSizes(string partType)
        {
            List<NominalDiameter> sizes = new List<NominalDiameter>();
            foreach (Part part in SelectParts(partType, null))
            {
                foreach (Port port in part.Ports)
                {
                    NominalDiameter nd = port.NominalDiameter;
                    if (!nd.IsNull && !sizes.Any(s => s.CompareTo(nd) == 0))
                        sizes.Add(nd);
                }
            }
            sizes.Sort((a, b) => a.CompareTo(b));
            return sizes.ToArray();
        }

        /// <summary>
        /// The sizes of a family's parts as text, in the family's order (in the units given when bConvert, else each in
        /// its own), each once.
        /// </summary>
        public StringCollection GetPartTypeSizes(string partType, string partFamilyId, Units units, bool bConvert)
        {
            StringCollection sizes = new StringCollection();
            foreach (Part part in SelectPartsByFamilyGuid(partType, partFamilyId))
            {
                NominalDiameter nd = part.NominalDiameter;
                if (bConvert && !nd.IsNull && nd.EUnits != units && (units == Units.Imperial || units == Units.Metric))
                    nd = nd.GetAlternativeND(null);
                string text = nd.ToDisplayString();
                if (!sizes.Contains(text))
                    sizes.Add(text);
            }
            return sizes;
        }

        /// <summary>The parts of a type that pass the filter, only those row ids (when given), ordered by the sort items (PnPSortItem).</summary>
        public PartQueryResults SelectParts(string partType, string filter, PnPRowIdArray rowIds, System.Collections.IEnumerable sortItems)
        {
            StringCollection sortProperties = new StringCollection();
            foreach (object item in sortItems ?? new object[0])
                sortProperties.Add(item is PnPSortItem sortItem ? sortItem.SortColumn : Convert.ToString(item));
            return SelectParts(partType, filter, rowIds, sortProperties);
        }

        /// <summary>The standard bolt lengths of a bolt compatible standard and bolt size.</summary>
        public PnPRow[] SelectStandardBoltLengthEntry(string standard, string boltSize)
        {
            return SelectStandardBoltLengthRows(row => Convert.ToString(row["BoltCompatibleStd"]) == standard && Convert.ToString(row["BoltSize"]) == boltSize);
        }

        /// <summary>The standard bolt lengths of a bolt size, whatever their standard.</summary>
        public PnPRow[] SelectStandardBoltLengthEntry(string boltSize)
        {
            return SelectStandardBoltLengthRows(row => Convert.ToString(row["BoltSize"]) == boltSize);
        }

        /// <summary>Every standard bolt length.</summary>
        public PnPRow[] SelectStandardBoltLengthEntry()
        {
            return SelectStandardBoltLengthRows(row => true);
        }

        internal PnPRow[] SelectStandardBoltLengthRows(Func<PnPRow, bool> match)
        {
            PnPTable table = GetPartTable(StandardBoltLengthTable);
            return table == null ? new PnPRow[0] : table.Select(null).Where(match).ToArray();
        }

        internal static bool SameNumber(object value, double number)
        {
            return value != null && !(value is DBNull) && Math.Abs(Convert.ToDouble(value, CultureInfo.InvariantCulture) - number) < 1e-9;
        }
    }
}

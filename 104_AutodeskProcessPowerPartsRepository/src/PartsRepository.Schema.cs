using System.Collections.Specialized;
using System.Globalization;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PartsRepository
{
    /// <summary>
    /// The repository's part types (the tables derived from EngineeringItems), their property descriptions,
    /// the ports of its parts (rows of the Port table related to a part by the PartPort relationship, roles
    /// Part and Port), the valve actuator map, and the operations it reports for undo.
    /// </summary>
    public partial class PartsRepository
    {
        public const string EngineeringItemsTable = "EngineeringItems";
        public const string PortTable = "Port";
        public const string PartPortRelationship = "PartPort";
        public const string ValveActuatorMapTable = "ValveActuatorMap";

        private const byte PartAddedOperation = 1;

        /// <summary>Reported after each change the repository makes, with a buffer RevertOperation undoes it by.</summary>
        public event RepositoryOperationOccurredEventHandler OperationOccurred;

        /// <summary>The part types parts are made of: the tables derived from EngineeringItems that have no derived tables.</summary>
        public StringCollection GetAvailablePartTypes()
        {
            StringCollection types = new StringCollection();
            foreach (PnPTable table in m_database.Tables)
            {
                if (table.Name != EngineeringItemsTable && table.IsKindOf(EngineeringItemsTable) && !table.HasDerivedTables)
                    types.Add(table.Name);
            }
            return types;
        }

        /// <summary>The distinct PartCategory values of the repository's parts, in the order first met.</summary>
        public StringCollection GetAvailablePartCategories()
        {
            StringCollection categories = new StringCollection();
            PnPTable table = GetPartTable(EngineeringItemsTable);
            if (table == null || !table.AllColumns.Contains("PartCategory"))
                return categories;
            foreach (PnPRow row in table.Select(null))
            {
                string category = row["PartCategory"] as string;
                if (!string.IsNullOrEmpty(category) && !categories.Contains(category))
                    categories.Add(category);
            }
            return categories;
        }

        /// <summary>A part type's display name (its table's DisplayName attribute), else the type's name.</summary>
        public string GetPartTypeDisplayName(string partType)
        {
            PnPTable table = GetPartTable(partType);
            string displayName = table == null ? null : table.GetTableAttributeValue("DisplayName");
            return string.IsNullOrEmpty(displayName) ? partType : displayName;
        }

        public StringCollection GetPartPropertyNames(string partType, bool includeInternal)
        {
            return GetPartPropertyNames(partType, includeInternal, false);
        }

        /// <summary>
        /// The properties of a part type (its non-system columns); internal ones only with includeInternal,
        /// query-only ones only with includeQueryOnly.
        /// </summary>
        public StringCollection GetPartPropertyNames(string partType, bool includeInternal, bool includeQueryOnly)
        {
            return PropertyNames(GetPartTable(partType), includeInternal, includeQueryOnly);
        }

        public PartProperty GetPartProperty(string partType, string propertyName)
        {
            return PartProperty.Find(GetPartTable(partType), propertyName);
        }

        /// <summary>The description of a property of a part type; an internal one only with includeInternal.</summary>
        public PartProperty GetPartProperty(string partType, string propertyName, bool includeInternal)
        {
            PartProperty property = GetPartProperty(partType, propertyName);
            return property != null && property.IsInternal && !includeInternal ? null : property;
        }

        public StringCollection GetPortPropertyNames(string partType)
        {
            return GetPortPropertyNames(partType, false);
        }

        /// <summary>The properties of the ports (the Port table's non-system columns), the same for every part type.</summary>
        public StringCollection GetPortPropertyNames(string partType, bool includeInternal)
        {
            return PropertyNames(GetPortTable(), includeInternal, false);
        }

        public PartProperty GetPortProperty(string partType, string propertyName)
        {
            return PartProperty.Find(GetPortTable(), propertyName);
        }

        /// <summary>The Port table, or null when the repository has none.</summary>
        public PnPTable GetPortTable()
        {
            return GetPartTable(PortTable);
        }

        /// <summary>The relationship type that relates a part (role Part) to its ports (role Port), or null.</summary>
        public PnPRelationshipType GetPortPortRelationshipType()
        {
            return m_database.RelationshipTypes.Contains(PartPortRelationship) ? m_database.RelationshipTypes[PartPortRelationship] : null;
        }

        internal IEnumerable<PnPRow> GetPortRows(int partId)
        {
            PnPTable ports = GetPortTable();
            PnPRelationshipType relationship = GetPortPortRelationshipType();
            if (ports == null || relationship == null)
                return new PnPRow[0];
            return relationship.FindRelatedRows(new KeyValuePair<string, int>("Part", partId), "Port")
                .Select(id => ports.Rows.Find(id)).Where(row => row != null).OrderBy(row => row.RowId).ToList();
        }

        /// <summary>
        /// The parts of a type that pass the filter and, with a port filter, have a port that passes it; with
        /// row ids, only those parts; with sort properties, ordered by their values.
        /// </summary>
        public PartQueryResults SelectParts(string partType, string filter, string portFilter, PnPRowIdArray rowIds, StringCollection sortProperties)
        {
            IEnumerable<Part> parts = SelectParts(partType, filter);
            if (!string.IsNullOrEmpty(portFilter))
            {
                HashSet<int> passing = PartsWithPortPassing(portFilter);
                parts = parts.Where(part => passing.Contains(part.RowId));
            }
            if (rowIds != null)
            {
                HashSet<int> keep = new HashSet<int>(rowIds);
                parts = parts.Where(part => keep.Contains(part.RowId));
            }
            if (sortProperties != null)
            {
                foreach (string property in sortProperties.Cast<string>().Reverse())
                    parts = parts.OrderBy(part => part[property], new ObjectComparer());
            }
            return new PartQueryResults(parts.ToArray());
        }

        /// <summary>
        /// A family reduces when one of its parts has ports of different sizes.
        /// </summary>
        public bool IsReducingPartFamily(string partType, string partFamilyId)
        {
            foreach (Part part in SelectPartsByFamilyGuid(partType, partFamilyId))
            {
                List<NominalDiameter> sizes = part.Ports.Select(port => port.NominalDiameter).Where(nd => !nd.IsNull).ToList();
                if (sizes.Any(nd => nd.CompareTo(sizes[0]) != 0))
                    return true;
            }
            return false;
        }

        public PnPDataView CreateDataView(string partType, StringCollection partProperties, StringCollection portProperties, string filter, string portFilter, int portCount)
        {
            return CreateDataView(partType, partProperties, portProperties, filter, portFilter, portCount, null, false);
        }

        /// <summary>
        /// A view of a type's parts (its part properties; all with none) that pass the filter and the port filter,
        /// limited to the row ids when given. The port properties are not columns of the view: a part's ports
        /// are read through Part.Ports.
        /// </summary>
        public PnPDataView CreateDataView(string partType, StringCollection partProperties, StringCollection portProperties, string filter,
                                          string portFilter, int portCount, PnPRowIdArray rowIds, bool includeDerived)
        {
            PnPRowIdArray ids = rowIds;
            if (!string.IsNullOrEmpty(portFilter))
            {
                HashSet<int> passing = PartsWithPortPassing(portFilter);
                ids = new PnPRowIdArray((rowIds ?? (IEnumerable<int>)passing).Where(passing.Contains));
            }
            StringCollection select = null;
            if (partProperties != null && partProperties.Count > 0)
            {
                PnPTable table = GetPartTable(partType);
                select = new StringCollection();
                foreach (string name in partProperties)
                {
                    if (table != null && table.AllColumns.Contains(name) && !select.Contains(name))
                        select.Add(name);
                }
            }
            PnPQuery query = new PnPQuery(m_database, new PnPQueryDefinition(select, new PnPTableQuerySpecification(partType, filter)));
            return new PnPDataView(query, null, ids);
        }

        /// <summary>Every entry of the valve actuator map.</summary>
        public ValveActuatorMapEntry[] SelectValveActuatorMapEntries()
        {
            PnPTable table = GetPartTable(ValveActuatorMapTable);
            return table == null ? new ValveActuatorMapEntry[0] : table.Select(null).Select(row => new ValveActuatorMapEntry(this, row)).ToArray();
        }

        /// <summary>The valve actuator map's entries (rows, also read as parts) for one valve body family.</summary>
        public ValveActuatorMapEntry[] SelectValveActuatorMapEntries(Guid valveBodyFamilyId)
        {
            return SelectValveActuatorMapEntries().Where(entry => entry.ValveBodyFamilyId == valveBodyFamilyId).ToArray();
        }

        /// <summary>Undoes an operation the repository reported (a part added: the part is deleted).</summary>
        public void RevertOperation(byte[] operation)
        {
            using (BinaryReader reader = new BinaryReader(new MemoryStream(operation)))
            {
                byte kind = reader.ReadByte();
                if (kind != PartAddedOperation)
                    throw new PnPException(PnPCompletionStatus.PnPES_FAIL, "Unknown repository operation " + kind + ".");
                PnPRow row = m_database.GetRow(reader.ReadInt32());
                if (row != null)
                    row.Delete();
            }
            OnChanged();
        }

        private void OnPartAdded(Part part)
        {
            RepositoryOperationOccurredEventHandler handler = OperationOccurred;
            if (handler == null)
                return;
            MemoryStream buffer = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(buffer))
            {
                writer.Write(PartAddedOperation);
                writer.Write(part.RowId);
            }
            handler(this, new RepositoryOperationOccurredEventArgs(buffer.ToArray()));
        }

        private HashSet<int> PartsWithPortPassing(string portFilter)
        {
            HashSet<int> parts = new HashSet<int>();
            PnPTable ports = GetPortTable();
            PnPRelationshipType relationship = GetPortPortRelationshipType();
            if (ports == null || relationship == null)
                return parts;
            foreach (PnPRow port in ports.Select(portFilter))
            {
                foreach (int partId in relationship.FindRelatedRows(new KeyValuePair<string, int>("Port", port.RowId), "Part"))
                    parts.Add(partId);
            }
            return parts;
        }

        private static StringCollection PropertyNames(PnPTable table, bool includeInternal, bool includeQueryOnly)
        {
            StringCollection names = new StringCollection();
            if (table == null)
                return names;
            foreach (PnPColumn column in table.AllColumns)
            {
                if (column.IsSystem)
                    continue;
                PartProperty property = new PartProperty(table, column);
                if ((property.IsInternal && !includeInternal) || (property.IsQueryOnly && !includeQueryOnly))
                    continue;
                names.Add(column.Name);
            }
            return names;
        }

        private sealed class ObjectComparer : IComparer<object>
        {
            public int Compare(object x, object y)
            {
                return System.Collections.Comparer.DefaultInvariant.Compare(x, y);
            }
        }
    }

    public delegate void RepositoryOperationOccurredEventHandler(object sender, RepositoryOperationOccurredEventArgs args);

    /// <summary>An operation a repository made: the buffer its RevertOperation undoes it by.</summary>
    public class RepositoryOperationOccurredEventArgs : EventArgs
    {
        public RepositoryOperationOccurredEventArgs(byte[] buffer)
        {
            Buffer = buffer;
        }

        public byte[] Buffer { get; private set; }
    }
}

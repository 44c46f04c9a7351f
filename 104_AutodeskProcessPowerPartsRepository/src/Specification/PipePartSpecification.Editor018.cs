using System.Collections.Specialized;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PartsRepository.Specification
{
    /// <summary>
    /// The spec side of the editor: a new spec from a template, a valve made of a body and its actuator, its standard
    /// bolt lengths, the spec parts a catalog gave (for updating them from it) and their order of use.
    /// </summary>
    public partial class PipePartSpecification
    {
        /// <summary>
        /// A new spec file (the template's tables, without parts) under the given name; a template without part tables
        /// is not a spec template (eIncorrectFileType).
        /// </summary>
        public static PipePartSpecification CreateSpecificationPackage(string name, string fileName, string templateFileName)
        {
            using (PipePartSpecification template = OpenSpecification(templateFileName))
            {
                if (!template.PartTypeExists(EngineeringItemsTable))
                    throw new PartRepositoryException(ErrorStatus.eIncorrectFileType);
                PipePartSpecification spec = CreateCopy(name, fileName, template);
                foreach (PnPTable table in spec.Database.Tables.Where(t => t.IsKindOf(EngineeringItemsTable) || t.Name == StandardBoltLengthTable))
                    foreach (PnPRow row in table.Select(null).ToList())
                        new Part(spec, row).Delete();
                spec.AcceptChanges();
                return spec;
            }
        }

        /// <summary>
        /// Adds a spec valve made from the catalog valve body (its values and ports) and, when given, its actuator (the
        /// actuator's values the body has not set); the valve keeps the GUIDs of both (ValveBodyPartSizeId,
        /// ActuatorPartSizeId where the spec has those properties).
        /// </summary>
        public Part CreateValveFromValveBobyActuator(Part valveBody, Part actuator)
        {
            Part valve = NewPartFromCatalogPart(valveBody);
            StringCollection names = valve.PropertyNames;
            if (actuator != null)
            {
                foreach (string name in actuator.PropertyNames)
                {
                    if (names.Contains(name) && (valve[name] == null || valve[name] is DBNull) && actuator[name] != null)
                        valve[name] = actuator[name];
                }
                if (names.Contains("ActuatorPartSizeId"))
                    valve["ActuatorPartSizeId"] = actuator.PartGuid;
            }
            if (names.Contains("ValveBodyPartSizeId"))
                valve["ValveBodyPartSizeId"] = valveBody.PartGuid;
            AddPart(valve);
            return valve;
        }

        /// <summary>The spec's standard bolt lengths of that standard, bolt size, length and length unit.</summary>
        public PnPRow[] FindStandardBoltLengthEntry(string standard, string boltSize, double length, string lengthUnit)
        {
            return SelectStandardBoltLengthRows(row => Convert.ToString(row["BoltCompatibleStd"]) == standard
                && Convert.ToString(row["BoltSize"]) == boltSize
                && SameNumber(row["StandardLength"], length)
                && Convert.ToString(row["LengthUnit"]) == lengthUnit);
        }

        /// <summary>
        /// The ids of the spec parts of the class that came from the catalog (their CatalogId); catalogFilter gets the
        /// filter selecting the catalog parts they were made from (by SizeRecordId).
        /// </summary>
        public PnPRowIdArray SelectPartIdsByCatalogName(string className, string catalogName, ref string catalogFilter)
        {
            List<Part> parts = PartsFromCatalog(className, catalogName);
            catalogFilter = SizeRecordFilter("SizeRecordId", parts.Select(p => p["SizeRecordId"]));
            PnPRowIdArray ids = new PnPRowIdArray();
            foreach (Part part in parts)
                ids.AddLast(part.RowId);
            return ids;
        }

        /// <summary>
        /// The ids of the spec valves that came from the catalog; valveSizeFilter gets the filter selecting their catalog
        /// valve bodies (by SizeRecordId from the valves' ValveBodyPartSizeId), catalogFilter that of their actuators
        /// (ActuatorPartSizeId), and catalogIds the same valve ids.
        /// </summary>
        public PnPRowIdArray SelectValveIdsByCatalogName(string catalogName, ref string valveSizeFilter, PnPRowIdArray catalogIds, ref string catalogFilter)
        {
            List<Part> valves = PartsFromCatalog("Valve", catalogName);
            valveSizeFilter = SizeRecordFilter("SizeRecordId", valves.Select(p => p.PropertyNames.Contains("ValveBodyPartSizeId") ? p["ValveBodyPartSizeId"] : null));
            catalogFilter = SizeRecordFilter("SizeRecordId", valves.Select(p => p.PropertyNames.Contains("ActuatorPartSizeId") ? p["ActuatorPartSizeId"] : null));
            PnPRowIdArray ids = new PnPRowIdArray();
            foreach (Part valve in valves)
            {
                ids.AddLast(valve.RowId);
                if (catalogIds != null)
                    catalogIds.AddLast(valve.RowId);
            }
            return ids;
        }

        private List<Part> PartsFromCatalog(string className, string catalogName)
        {
            if (!PartTypeExists(className))
                return new List<Part>();
            return SelectParts(className, null).Where(part => part.PropertyNames.Contains(CatalogIdProperty)
                && string.Equals(Convert.ToString(part[CatalogIdProperty]), catalogName, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        private static string SizeRecordFilter(string column, IEnumerable<object> values)
        {
            List<string> quoted = values.Where(v => v != null && !(v is DBNull)).Select(v => "'" + Convert.ToString(v).Replace("'", "''") + "'").Distinct().ToList();
            return quoted.Count == 0 ? column + " IS NULL AND 1 = 0" : column + " IN (" + string.Join(",", quoted) + ")";
        }

        /// <summary>Puts the part's family last in the order of use of its class and size, where an order is set and lacks it.</summary>
        public void UpdatePartUsePriority(Part part)
        {
            NominalDiameter size = part.NominalDiameter;
            if (size.IsNull || !PartPriorities.PartUsePriorites.Contains(part.PartType, size))
                return;
            System.Collections.ArrayList order = PartPriorities.PartUsePriorites[part.PartType, size].PartFamilyUseOrder;
            if (order.Cast<SpecPartReference>().Any(r => string.Equals(r.PartFamilyId, part.PartFamilyID, StringComparison.OrdinalIgnoreCase)))
                return;
            object name = part.PropertyNames.Contains("PartFamilyLongDesc") ? part["PartFamilyLongDesc"] : null;
            order.Add(new SpecPartReference(part.PartType, Convert.ToString(name), part.PartFamilyID));
        }
    }
}

using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PartsRepository
{
    /// <summary>
    /// One entry of the valve actuator map (a ValveActuatorMap row): the actuator size (ActuatorSizeRecordId)
    /// that fits a valve body family (ValveBodyFamilyId) from size NdFrom to NdTo (NominalDiameterFrom,
    /// NominalDiameterTo, both in NominalUnit), also read as a part of that table.
    /// </summary>
    public class ValveActuatorMapEntry : Part
    {
        internal ValveActuatorMapEntry(PartsRepository repository, PnPRow row)
            : base(repository, row)
        {
            ValveBodyFamilyId = ReadGuid(row, "ValveBodyFamilyId");
            ActuatorSizeRecordId = ReadGuid(row, "ActuatorSizeRecordId");
            string units = row.Table.AllColumns.Contains("NominalUnit") ? row["NominalUnit"] as string : null;
            NdFrom = ReadSize(row, "NominalDiameterFrom", units);
            NdTo = ReadSize(row, "NominalDiameterTo", units);
        }

        public Guid ValveBodyFamilyId { get; private set; }
        public Guid ActuatorSizeRecordId { get; private set; }
        public NominalDiameter NdFrom { get; private set; }
        public NominalDiameter NdTo { get; private set; }

        private static Guid ReadGuid(PnPRow row, string column)
        {
            if (!row.Table.AllColumns.Contains(column) || row[column] == null)
                return Guid.Empty;
            return row[column] is Guid guid ? guid : new Guid(row[column].ToString());
        }

        private static NominalDiameter ReadSize(PnPRow row, string column, string units)
        {
            if (string.IsNullOrEmpty(units) || !row.Table.AllColumns.Contains(column) || row[column] == null)
                return default(NominalDiameter);
            return new NominalDiameter(units, Convert.ToDouble(row[column], System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}

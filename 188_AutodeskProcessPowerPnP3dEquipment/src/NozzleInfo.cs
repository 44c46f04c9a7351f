using System.Linq;
using System.Xml.Serialization;
using Autodesk.ProcessPower.ACPUtils;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnPCommonDbx;

namespace Autodesk.ProcessPower.PnP3dEquipment
{
    /// <summary>Where a nozzle sits on the equipment (NozzleInfo.LocationIndex).</summary>
    public enum NozzleLocation
    {
        Side = 0,
        Top = 1,
        Bottom = 2,
        Radial = 3,
        Tangential = 4,
        Coaxial = 5,
        CenterFromTop = 6,
        Custom = 7,
        Value = 8,
    }

    /// <summary>
    /// A nozzle of an equipment: its port (PortIndex, the port "N" + index on the equipment), the port it is set on
    /// (ParentPortIndex, -1 for the equipment's body), where it sits (LocationIndex) and its parameters there (H height,
    /// A angle in degrees, L length from the axis, R offset; LX1/LY1/LZ1 for imported equipment), its catalog part
    /// (PartSubType, size, end type, pressure class) and port properties, and its tag.
    /// </summary>
    [XmlType("NozzleInfo")]
    public class NozzleInfo : BaseInfo, IComparable
    {
        public enum ElevationLocationType
        {
            Absolute = 0,
            Relative = 1,
        }

        [XmlAttribute] public int PortIndex { get; set; }
        [XmlAttribute] public int ParentPortIndex { get; set; } = -1;
        [XmlAttribute] public int LocationIndex { get; set; }
        [XmlAttribute] public int AlignCaseIndex { get; set; } = -1;
        [XmlAttribute] public string PartSubType { get; set; }
        public string NozzleTag { get; set; }
        public string LongDescription { get; set; }
        public string NozzleEndType { get; set; }
        public string PressureClass { get; set; }
        public string SizeRecordId { get; set; }
        public PropertyList PortProperties { get; set; } = new PropertyList();
        public List<NozzleType> NozzleTypes { get; set; } = new List<NozzleType>();

        /// <summary>The nominal size, from the port properties NominalDiameter and NominalUnit.</summary>
        [XmlIgnore]
        public NominalDiameter NozzleSize
        {
            get
            {
                double nd;
                PropertyInfo value = PortProperties["NominalDiameter"];
                PropertyInfo unit = PortProperties["NominalUnit"];
                if (value == null || !double.TryParse(value.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out nd))
                    return new NominalDiameter(unit?.Value, 0);
                return new NominalDiameter(unit?.Value, nd);
            }
        }

        public override object Clone()
        {
            NozzleInfo copy = (NozzleInfo)base.Clone();
            copy.PortProperties = PortProperties.Copy();
            copy.NozzleTypes = NozzleTypes.Select(t => (NozzleType)t.Clone()).ToList();
            return copy;
        }

        public int CompareTo(object obj)
        {
            NozzleInfo other = obj as NozzleInfo;
            return other == null ? 1 : PortIndex.CompareTo(other.PortIndex);
        }

        /// <summary>The port's name on the equipment.</summary>
        [XmlIgnore]
        public string PortName
        {
            get { return "N" + PortIndex; }
        }

        /// <summary>Adds the parameters the nozzle's location needs and it lacks (Side: H, A, L; Top/Bottom: R, A, L).</summary>
        public void InitSubTypeSpecificParameters()
        {
            string[] names;
            switch ((NozzleLocation)LocationIndex)
            {
                case NozzleLocation.Top:
                case NozzleLocation.Bottom:
                    names = new[] { "R", "A", "L" };
                    break;
                case NozzleLocation.Custom:
                    names = new[] { "LX1", "LY1", "LZ1" };
                    break;
                default:
                    names = new[] { "H", "A", "L" };
                    break;
            }
            foreach (string name in names)
            {
                if (Parameters[name] == null)
                    Parameters.Add(new ParameterInfo(name, name == "A" ? ParameterInfo.mgdTypeAngle : ParameterInfo.mgdTypeLengthAllowZero, "0"));
            }
        }

        /// <summary>Drops the tag (and the tag's port property), which belonged to another equipment's nozzle.</summary>
        public void ResetTagRelatedProperties(DataLinksManager dlm)
        {
            NozzleTag = null;
            PropertyInfo tag = PortProperties["Tag"];
            if (tag != null)
                tag.Value = tag.DefaultValue;
        }

        /// <summary>
        /// Takes size, end type, pressure class and description from the nozzle's catalog row (SizeRecordId in the
        /// PartSubType table); false when the repository has no such row.
        /// </summary>
        public bool RetrieveFromCatalog(PartsRepository.PartsRepository repository, EquipmentType eqt)
        {
            if (repository == null || string.IsNullOrEmpty(SizeRecordId) || string.IsNullOrEmpty(PartSubType))
                return false;
            PnPTable table = repository.Database.Tables[PartSubType];
            if (table == null)
                return false;
            PnPRow row = table.Columns.Contains("PnPGuid") ? table.Select().FirstOrDefault(r => string.Equals(Convert.ToString(r["PnPGuid"]), SizeRecordId, StringComparison.OrdinalIgnoreCase)) : null;
            if (row == null)
                return false;
            foreach (string name in new[] { "NominalDiameter", "NominalUnit", "EndType", "PressureClass", "Facing" })
            {
                if (row.Table.Columns.Contains(name))
                    PortProperties.Set(name, Convert.ToString(row[name], System.Globalization.CultureInfo.InvariantCulture));
            }
            NozzleEndType = PortProperties["EndType"]?.Value;
            PressureClass = PortProperties["PressureClass"]?.Value;
            if (row.Table.Columns.Contains("PartSizeLongDesc"))
                LongDescription = Convert.ToString(row["PartSizeLongDesc"]);
            return true;
        }

        /// <summary>The catalog rows of the nozzle class with the size, end type, pressure class and facing given (empty ones match any).</summary>
        public static PnPRow[] SelectFromNozzleCatalog(PartsRepository.PartsRepository repository, string partSubType, ValueType size, string endType, string pressureClass, string facing)
        {
            NominalDiameter nd = (NominalDiameter)size;
            PnPTable table = repository == null || string.IsNullOrEmpty(partSubType) ? null : repository.Database.Tables[partSubType];
            if (table == null)
                return new PnPRow[0];
            return table.Select().Where(r =>
                Matches(r, "NominalDiameter", nd.Value) && Matches(r, "NominalUnit", nd.Units) &&
                Matches(r, "EndType", endType) && Matches(r, "PressureClass", pressureClass) && Matches(r, "Facing", facing)).ToArray();
        }

        private static bool Matches(PnPRow row, string column, object value)
        {
            if (value == null || (value is string s && s.Length == 0) || !row.Table.Columns.Contains(column))
                return true;
            object cell = row[column];
            if (value is double d)
            {
                double c;
                return double.TryParse(Convert.ToString(cell, System.Globalization.CultureInfo.InvariantCulture), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out c) && Math.Abs(c - d) < 1e-9;
            }
            return string.Equals(Convert.ToString(cell), (string)value, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The nozzle tag split along the project's nozzle tag format (the Nozzle class's TagFormat).</summary>
        public static FormatField[] RetrieveNozzleTagFields(DataLinksManager dlm, PpObjectId nozzleId, string nozzleTag)
        {
            return new FormatToolsUtil().TokenizeValueAgainstFormatString(NozzleTagFormat, nozzleTag ?? string.Empty, false, -1, dlm);
        }

        /// <summary>The nozzle tag format: the equipment's tag and the nozzle number.</summary>
        public static string NozzleTagFormat { get; set; } = "{Equipment.Tag}-{Number}";

        /// <summary>The tag made from the nozzle's tag split along the nozzle tag format.</summary>
        public string MakeNozzleTag(DataLinksManager dlm, PpObjectId nozzleId, bool assign)
        {
            return MakeNozzleTag(dlm, nozzleId, RetrieveNozzleTagFields(dlm, nozzleId, NozzleTag), assign);
        }

        /// <summary>The tag made from the fields' values (the tag itself when there are none); kept as the nozzle's tag when assign.</summary>
        public string MakeNozzleTag(DataLinksManager dlm, PpObjectId nozzleId, FormatField[] fields, bool assign)
        {
            string tag = fields == null || fields.Length == 0 ? NozzleTag : string.Concat(fields.Select(f => f.msValue));
            if (assign)
                NozzleTag = tag;
            return tag;
        }
    }
}

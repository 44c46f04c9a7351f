using System.Collections.Specialized;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PartsRepository.Catalog
{
    /// <summary>
    /// A catalog's wall thickness map (the WallThicknessMap table): the wall thicknesses (WallThickness, with
    /// their Schedule) each size (NominalDiameter in NominalUnit) comes in, further keyed by other columns
    /// (material, standard ...).
    /// </summary>
    public partial class WallThicknessMappingTable
    {
        public const string TableName = "WallThicknessMap";
        private readonly PipePartCatalog m_catalog;

        internal WallThicknessMappingTable(PipePartCatalog catalog)
        {
            m_catalog = catalog;
        }

        /// <summary>
        /// The distinct thicknesses (with schedule) the map holds for the size and the given values (a value
        /// is matched when the map has its column), thinnest first.
        /// </summary>
        public KeyValuePair<double, string>[] SelectDistinctThicknesses(NominalDiameter size, KeyValuePair<string, object>[] values)
        {
            PnPTable table = m_catalog.GetPartTable(TableName);
            if (table == null || size.IsNull)
                return new KeyValuePair<double, string>[0];
            bool hasSchedule = table.AllColumns.Contains("Schedule");
            return table.Select(null)
                .Where(row => Part.ReadNominalDiameter(row).CompareTo(size) == 0 && row["WallThickness"] != null)
                .Where(row => values.All(pair => !table.AllColumns.Contains(pair.Key) || Equals(Convert.ToString(row[pair.Key]), Convert.ToString(pair.Value))))
                .Select(row => new KeyValuePair<double, string>(Convert.ToDouble(row["WallThickness"], System.Globalization.CultureInfo.InvariantCulture),
                                                                hasSchedule ? Convert.ToString(row["Schedule"]) : string.Empty))
                .Distinct().OrderBy(pair => pair.Key).ToArray();
        }
    }

    public partial class PipePartCatalog
    {
        public WallThicknessMappingTable WallThicknessMappingTable
        {
            get { return new WallThicknessMappingTable(this); }
        }
    }
}

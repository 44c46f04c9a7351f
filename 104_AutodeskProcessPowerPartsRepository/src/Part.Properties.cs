using System.Collections.Specialized;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PartsRepository
{
    public partial class Part
    {
        public int PartId
        {
            get { return m_row.RowId; }
        }

        /// <summary>The part's properties: its type's non-system columns.</summary>
        public override StringCollection PropertyNames
        {
            get { return ColumnNames(m_row.Table); }
        }

        /// <summary>The part's size (NominalDiameter in NominalUnit); null without a size.</summary>
        public NominalDiameter NominalDiameter
        {
            get { return ReadNominalDiameter(m_row); }
        }

        /// <summary>The description of one of the part's properties, or null.</summary>
        public override PartProperty GetPropertyDesc(string propertyName)
        {
            return PartProperty.Find(m_row.Table, propertyName);
        }

        /// <summary>The content domain and shape that draw the part.</summary>
        public PartGeometry Geometry
        {
            get
            {
                return new PartGeometry(this, ReadString(m_row, "ContentDomain"), ReadString(m_row, "ContentGeometryTemplate"));
            }
        }

        /// <summary>The part's ports (Port rows related to it by the PartPort relationship).</summary>
        public PortCollection Ports
        {
            get { return new PortCollection(this, m_repository.GetPortRows(RowId).Select(row => new Port(this, row)).Concat(m_newPorts)); }
        }

        internal static StringCollection ColumnNames(PnPTable table)
        {
            StringCollection names = new StringCollection();
            foreach (PnPColumn column in table.AllColumns)
            {
                if (!column.IsSystem)
                    names.Add(column.Name);
            }
            return names;
        }

        internal static NominalDiameter ReadNominalDiameter(PnPRow row)
        {
            if (!row.Table.AllColumns.Contains("NominalDiameter") || !row.Table.AllColumns.Contains("NominalUnit")
                || row["NominalDiameter"] == null || string.IsNullOrEmpty(row["NominalUnit"] as string))
                return default(NominalDiameter);
            return new NominalDiameter((string)row["NominalUnit"], Convert.ToDouble(row["NominalDiameter"], System.Globalization.CultureInfo.InvariantCulture));
        }

        private static string ReadString(PnPRow row, string column)
        {
            return row.Table.AllColumns.Contains(column) ? Convert.ToString(row[column]) : string.Empty;
        }
    }
}

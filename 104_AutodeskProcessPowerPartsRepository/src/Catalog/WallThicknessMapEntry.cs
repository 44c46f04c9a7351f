using System.Collections.Specialized;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PartsRepository.Catalog
{
    /// <summary>One row of a catalog's wall thickness map: its size and its values by column name.</summary>
    public class WallThicknessMapEntry
    {
        private readonly PipePartCatalog m_catalog;
        private readonly PnPRow m_row;

        internal WallThicknessMapEntry(PipePartCatalog catalog, PnPRow row)
        {
            m_catalog = catalog;
            m_row = row;
        }

        internal PnPRow Row
        {
            get { return m_row; }
        }

        /// <summary>The row's id.</summary>
        public int Id
        {
            get { return m_row.RowId; }
        }

        public NominalDiameter NominalDiameter
        {
            get { return Part.ReadNominalDiameter(m_row); }
            set
            {
                m_row["NominalDiameter"] = value.Value;
                m_row["NominalUnit"] = value.Units;
            }
        }

        public object this[string column]
        {
            get { return m_row[column]; }
            set { m_row[column] = value; }
        }

        /// <summary>Removes the entry from the map.</summary>
        public void Delete()
        {
            m_row.Delete();
            if (m_catalog.AutoAccept)
                m_catalog.AcceptChanges();
        }
    }

    /// <summary>The entries a selection of the map found, one by one (Next gives null after the last).</summary>
    public class WallThicknessMapResults
    {
        private readonly Queue<WallThicknessMapEntry> m_entries;

        internal WallThicknessMapResults(IEnumerable<WallThicknessMapEntry> entries)
        {
            m_entries = new Queue<WallThicknessMapEntry>(entries);
        }

        public WallThicknessMapEntry Next()
        {
            return m_entries.Count == 0 ? null : m_entries.Dequeue();
        }
    }

    public partial class WallThicknessMappingTable
    {
        /// <summary>The map's columns (not the system ones).</summary>
        public StringCollection PropertyNames
        {
            get
            {
                PnPTable table = m_catalog.GetPartTable(TableName);
                return table == null ? new StringCollection() : Part.ColumnNames(table);
            }
        }

        public WallThicknessMapResults Select()
        {
            PnPTable table = m_catalog.GetPartTable(TableName);
            return table == null ? null : new WallThicknessMapResults(table.Select(null).Select(row => new WallThicknessMapEntry(m_catalog, row)));
        }

        /// <summary>The entry of that row id, or null.</summary>
        public WallThicknessMapEntry Find(int id)
        {
            PnPTable table = m_catalog.GetPartTable(TableName);
            PnPRow row = table == null ? null : table.Select(null).FirstOrDefault(r => r.RowId == id);
            return row == null ? null : new WallThicknessMapEntry(m_catalog, row);
        }

        /// <summary>A new entry, not yet in the map (see Add); null when the catalog has no map.</summary>
        public WallThicknessMapEntry NewMapEntry()
        {
            PnPTable table = m_catalog.GetPartTable(TableName);
            return table == null ? null : new WallThicknessMapEntry(m_catalog, table.NewRow());
        }

        public void Add(WallThicknessMapEntry entry)
        {
            entry.Row.Table.Rows.Add(entry.Row);
            if (m_catalog.AutoAccept)
                m_catalog.AcceptChanges();
        }
    }
}

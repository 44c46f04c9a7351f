using System.Collections;
using System.Collections.Specialized;

namespace Autodesk.ProcessPower.Common
{
    /// <summary>A changed cell: the row id and the property (column) name.</summary>
    public struct MapCellKey : IEquatable<MapCellKey>
    {
        public int id;
        public string colName;

        public bool Equals(MapCellKey other)
        {
            return id == other.id && string.Equals(colName, other.colName, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return obj is MapCellKey && Equals((MapCellKey)obj);
        }

        public override int GetHashCode()
        {
            return id * 397 ^ (colName == null ? 0 : colName.GetHashCode());
        }
    }

    /// <summary>The old (target) and new (imported) value of a changed cell and the file it came from.</summary>
    public class MapCellValue
    {
        public string cellOldValue;
        public string cellNewValue;
        public string excelFileName;
    }

    /// <summary>What an import goes into (a grid, a table): its rows by index and its property names.</summary>
    public interface PnPImportTarget
    {
        void Prepare(PnPMap map);
        void Finish();
        void Reset();
        bool Next();
        string this[string col] { get; }
        string this[int col] { get; }
        string this[int col, int row] { get; }
        string this[string col, int row] { get; }
        StringCollection getPropertyNames();
        string GetBoundPropertyName(string propName);

        /// <summary>The key of the cell of a property in a row; id -1 when the cell takes no import.</summary>
        MapCellKey MakeDiffKey(string keyCol, string colname, int rowIdx);
    }

    /// <summary>The cells an import would change (MapCellKey to MapCellValue), and whether the source held rows the target lacks.</summary>
    public class PnPDifferances
    {
        private readonly Hashtable m_hashTable = new Hashtable();

        public Hashtable HashTable
        {
            get { return m_hashTable; }
        }

        public bool MoreDateFromSource { get; set; }
    }

    /// <summary>
    /// Compares an import source with its target. A source row goes with the target row of the same key
    /// (keyColumn; else the second key); each property both hold, not ignored, whose values differ is a change.
    /// </summary>
    public class PnPImportManager
    {
        private readonly string m_keyColumn;
        private readonly string m_secondKeyColumn;
        private readonly PnPImportTarget m_target;
        private readonly PnPImportSource m_source;
        private readonly PnPMap m_map;

        public PnPImportManager(string keyColumn, string secondKeyColumn, PnPImportTarget target, PnPImportSource source)
            : this(keyColumn, secondKeyColumn, target, source, null)
        {
        }

        public PnPImportManager(string keyColumn, string secondKeyColumn, PnPImportTarget target, PnPImportSource source, PnPMap map)
        {
            m_keyColumn = keyColumn;
            m_secondKeyColumn = secondKeyColumn;
            m_target = target;
            m_source = source;
            m_map = map;
            IgnoringColumns = new List<string>();
            IgnoringValues = new List<string>();
        }

        /// <summary>Properties left out of the comparison.</summary>
        public List<string> IgnoringColumns { get; set; }

        /// <summary>Properties whose values are not compared.</summary>
        public List<string> IgnoringValues { get; set; }

        public PnPDifferances FindDifferances()
        {
            m_source.Prepare(m_map);
            m_target.Prepare(m_map);
            StringCollection sourceProps = m_source.getPropertyNames();
            StringCollection targetProps = m_target.getPropertyNames();

            Dictionary<string, int> byKey = new Dictionary<string, int>();
            Dictionary<string, int> bySecondKey = new Dictionary<string, int>();
            bool hasSecondKey = m_secondKeyColumn != m_keyColumn && targetProps.Contains(m_secondKeyColumn) && sourceProps.Contains(m_secondKeyColumn);
            m_target.Reset();
            int rowCount = 0;
            while (m_target.Next())
                rowCount++;
            for (int row = 0; row < rowCount; row++)
            {
                byKey[m_target[m_keyColumn, row]] = row;
                if (hasSecondKey)
                    bySecondKey[m_target[m_secondKeyColumn, row]] = row;
            }

            PnPDifferances diff = new PnPDifferances();
            m_source.Reset();
            while (m_source.Next())
            {
                int row;
                if (!byKey.TryGetValue(m_source[m_keyColumn] ?? string.Empty, out row)
                    && !(hasSecondKey && bySecondKey.TryGetValue(m_source[m_secondKeyColumn] ?? string.Empty, out row)))
                {
                    diff.MoreDateFromSource = true;
                    continue;
                }
                foreach (string prop in sourceProps)
                {
                    if (prop == m_keyColumn || !targetProps.Contains(prop) || IgnoringColumns.Contains(prop) || IgnoringValues.Contains(prop))
                        continue;
                    string newValue = m_source[prop] ?? string.Empty;
                    string oldValue = m_target[prop, row];
                    if (string.Equals(newValue, oldValue, StringComparison.Ordinal))
                        continue;
                    MapCellKey key = m_target.MakeDiffKey(m_keyColumn, prop, row);
                    if (key.id == -1 || string.IsNullOrEmpty(key.colName))
                        continue;
                    diff.HashTable[key] = new MapCellValue { cellOldValue = oldValue, cellNewValue = newValue, excelFileName = m_source.FileName };
                }
            }
            m_target.Finish();
            return diff;
        }
    }
}

using System.Collections.Generic;

namespace Autodesk.ProcessPower.PartsRepository.Catalog
{
    /// <summary>One row of a catalog's wall thickness map: its size and its values by column name.</summary>
    public class WallThicknessMapEntry
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public NominalDiameter NominalDiameter { get; set; }

        public object this[string column]
        {
            get { return m_values.TryGetValue(column, out object value) ? value : null; }
            set { m_values[column] = value; }
        }
    }
}

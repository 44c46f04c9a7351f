using System.Collections;
using System.Collections.Specialized;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PartsRepository
{
    /// <summary>A port of a part: a row of the Port table related to the part (PartPort), its values by property name.</summary>
    public class Port
    {
        private readonly PnPRow m_row;

        internal Port(PnPRow row)
        {
            m_row = row;
        }

        public object this[string propertyName]
        {
            get { return m_row[propertyName]; }
            set { m_row[propertyName] = value; }
        }

        public int RowId
        {
            get { return m_row.RowId; }
        }

        /// <summary>The port's properties (the Port table's non-system columns).</summary>
        public StringCollection PropertyNames
        {
            get { return Part.ColumnNames(m_row.Table); }
        }

        /// <summary>The port's size (NominalDiameter in NominalUnit); null without a size.</summary>
        public NominalDiameter NominalDiameter
        {
            get { return Part.ReadNominalDiameter(m_row); }
        }
    }

    /// <summary>The ports of a part, in row id order.</summary>
    public class PortCollection : IEnumerable<Port>
    {
        private readonly List<Port> m_ports;

        internal PortCollection(IEnumerable<Port> ports)
        {
            m_ports = ports.ToList();
        }

        public int Count
        {
            get { return m_ports.Count; }
        }

        public Port this[int index]
        {
            get { return m_ports[index]; }
        }

        public IEnumerator<Port> GetEnumerator()
        {
            return m_ports.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

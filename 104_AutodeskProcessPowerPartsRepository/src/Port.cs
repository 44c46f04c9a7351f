using System.Collections;
using System.Collections.Specialized;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PartsRepository
{
    /// <summary>A port of a part: a row of the Port table related to the part (PartPort), its values by property name.</summary>
    public partial class Port : PropertyContainer
    {
        private readonly PnPRow m_row;

        internal Port(Part part, PnPRow row)
        {
            Part = part;
            m_row = row;
        }

        /// <summary>The part the port belongs to.</summary>
        public Part Part { get; private set; }

        /// <summary>The port's end condition (its EndType: FL, BW ...).</summary>
        public string EndCondition
        {
            get { return PropertyNames.Contains("EndType") ? Convert.ToString(m_row["EndType"]) : string.Empty; }
            set { m_row["EndType"] = value; }
        }

        public override PartProperty GetPropertyDesc(string propertyName)
        {
            return PartProperty.Find(m_row.Table, propertyName);
        }

        public override object this[string propertyName]
        {
            get { return m_row[propertyName]; }
            set { m_row[propertyName] = value; }
        }

        public int RowId
        {
            get { return m_row.RowId; }
        }

        /// <summary>The port's properties (the Port table's non-system columns).</summary>
        public override StringCollection PropertyNames
        {
            get { return Part.ColumnNames(m_row.Table); }
        }

        /// <summary>The port's size (NominalDiameter in NominalUnit); null without a size.</summary>
        public NominalDiameter NominalDiameter
        {
            get { return Part.ReadNominalDiameter(m_row); }
            set
            {
                m_row["NominalDiameter"] = value.Value;
                m_row["NominalUnit"] = value.Units;
            }
        }
    }

    /// <summary>The ports of a part, in row id order.</summary>
    public partial class PortCollection : IEnumerable<Port>
    {
        private readonly List<Port> m_ports;
        private readonly Part m_part;

        internal PortCollection(IEnumerable<Port> ports)
        {
            m_ports = ports.ToList();
        }

        internal PortCollection(Part part, IEnumerable<Port> ports)
            : this(ports)
        {
            m_part = part;
        }

        public int Count
        {
            get { return m_ports.Count; }
        }

        /// <summary>Whether one of the ports has the name (its PortName).</summary>
        public bool Contains(string portName)
        {
            return this.Any(port => port.Name == portName);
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

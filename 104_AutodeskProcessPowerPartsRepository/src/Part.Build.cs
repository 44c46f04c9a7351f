using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PartsRepository
{
    /// <summary>
    /// Building a part: ports made for it (NewPort, then Ports.Add) wait with the part and are written, each
    /// related to it by PartPort, when the part is added; Delete removes a part and its ports.
    /// </summary>
    public partial class Part
    {
        internal const string PortNameProperty = "PortName";

        private readonly List<Port> m_newPorts = new List<Port>();

        /// <summary>A new port of the part, named (its PortName); it is the part's once added to its Ports.</summary>
        public Port NewPort(string portName)
        {
            PnPTable ports = m_repository.GetPortTable();
            if (ports == null)
                throw new PnPException(PnPCompletionStatus.TableNotFound, "Port table not found in " + m_repository.Name);
            Port port = new Port(this, ports.NewRow());
            if (ports.AllColumns.Contains(PortNameProperty))
                port[PortNameProperty] = portName;
            return port;
        }

        internal void AddNewPort(Port port)
        {
            if (!m_newPorts.Contains(port))
                m_newPorts.Add(port);
            if (m_row.RowState != System.Data.DataRowState.Detached)
                AddNewPorts();
        }

        /// <summary>Writes the waiting ports, each related to the part by PartPort.</summary>
        internal void AddNewPorts()
        {
            PnPRelationshipType relationshipType = m_repository.GetPortPortRelationshipType();
            foreach (Port port in m_newPorts)
            {
                port.Row.Table.Rows.Add(port.Row);
                if (relationshipType == null)
                    continue;
                PnPRelationship relationship = new PnPRelationship(relationshipType);
                relationship["Part"] = RowId;
                relationship["Port"] = port.RowId;
                relationshipType.Relationships.Add(relationship);
            }
            m_newPorts.Clear();
        }

        /// <summary>Deletes the part and its ports.</summary>
        public void Delete()
        {
            foreach (PnPRow portRow in m_repository.GetPortRows(RowId).ToList())
                portRow.Delete();
            m_row.Delete();
        }
    }

    public partial class Port
    {
        internal PnPRow Row
        {
            get { return m_row; }
        }
    }

    public partial class PortCollection
    {
        /// <summary>Adds a port made by the part's NewPort to the part.</summary>
        public void Add(Port port)
        {
            m_ports.Add(port);
            if (m_part != null)
                m_part.AddNewPort(port);
        }

        /// <summary>The port of the given name (PortName, without case), or null.</summary>
        public Port this[string portName]
        {
            get { return m_ports.FirstOrDefault(p => p.PropertyNames.Contains(Part.PortNameProperty) && string.Equals(Convert.ToString(p[Part.PortNameProperty]), portName, StringComparison.OrdinalIgnoreCase)); }
        }
    }
}

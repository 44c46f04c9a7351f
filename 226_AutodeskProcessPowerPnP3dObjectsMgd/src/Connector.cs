using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.PnP3dObjects
{
    /// <summary>
    /// A part that joins two others (a weld, a gasket with its bolt set ...), made of sub parts. Its ports come from its
    /// first sub part that has a length: S1 at its position facing -X and S2 at the sub part's width (length) along X, or
    /// a block sub part's symbol ports. The last port may be put where the part it joins has its port.
    /// </summary>
    public class Connector : Part
    {
        private readonly List<SubPart> m_subParts = new List<SubPart>();

        public double SlopeTolerance { get; set; }

        public double OffsetTolerance { get; set; }

        public void AddSubPart(SubPart subPart)
        {
            m_subParts.Add(subPart);
            if (GetPorts().Count > 0)
                return;
            PortCollection ports = new PortCollection();
            BlockSubPart block = subPart as BlockSubPart;
            if (block != null && !block.SymbolId.IsNull)
            {
                ports = SymbolPorts(block.SymbolId);
            }
            else if (subPart.Length >= 0 && !(subPart is BoltSetSubPart))
            {
                ports.Add(new Port("S1", Position, -Vector3d.XAxis) { NominalDiameter = subPart.PartSizeProperties.NominalDiameter });
                ports.Add(new Port("S2", Position + Vector3d.XAxis * subPart.Length, Vector3d.XAxis) { NominalDiameter = subPart.PartSizeProperties.NominalDiameter });
            }
            if (ports.Count > 0)
                SetPorts(ports);
        }

        public IList<SubPart> SubParts
        {
            get { return m_subParts.AsReadOnly(); }
        }

        /// <summary>Moves the last port to the position, facing the direction.</summary>
        public void SetOverrideLastPort(Point3d position, Vector3d direction)
        {
            PortCollection ports = GetPorts();
            if (ports.Count == 0)
                return;
            Port last = ports.Last();
            last.Position = position;
            last.Direction = direction;
            SetPorts(ports);
        }
    }

    /// <summary>A piece of a connector, with its own part size.</summary>
    public abstract class SubPart
    {
        public PartSizeProperties PartSizeProperties { get; } = new NonSpecPart();

        internal virtual double Length
        {
            get { return 0; }
        }
    }

    /// <summary>A sub part drawn by a block (a gasket).</summary>
    public class BlockSubPart : SubPart
    {
        public ObjectId SymbolId { get; set; }
    }

    /// <summary>A weld of a width.</summary>
    public class WeldSubPart : SubPart
    {
        public double Width { get; set; }

        internal override double Length
        {
            get { return Width; }
        }
    }

    /// <summary>The bolts of a flanged joint, of a length.</summary>
    public class BoltSetSubPart : SubPart
    {
        public new double Length { get; set; }
    }

    /// <summary>The connections of parts' ports, as the parts keep them (see <see cref="Part.Connect"/>).</summary>
    public class ConnectionManager
    {
        /// <summary>Connects the two ports (each part opened for write here).</summary>
        public void Connect(Pair first, Pair second)
        {
            using (Transaction tr = first.ObjectId.Database.TransactionManager.StartTransaction())
            {
                Part part1 = (Part)tr.GetObject(first.ObjectId, OpenMode.ForWrite);
                Part part2 = (Part)tr.GetObject(second.ObjectId, OpenMode.ForWrite);
                part1.Connect(first.Port.Name, part2, second.Port.Name);
                tr.Commit();
            }
        }

        /// <summary>Whether the part has a connection at the port.</summary>
        public bool IsConnected(Pair pair)
        {
            if (pair == null || pair.Port == null || pair.ObjectId.IsNull || pair.ObjectId.IsErased)
                return false;
            using (Transaction tr = pair.ObjectId.Database.TransactionManager.StartOpenCloseTransaction())
            {
                Part part = tr.GetObject(pair.ObjectId, OpenMode.ForRead) as Part;
                return part != null && part.GetConnections().Any(c => string.Equals(c.Port, pair.Port.Name, StringComparison.OrdinalIgnoreCase));
            }
        }
    }
}

using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.P3dConnectionManager;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnP3dPipeRouting
{
    // The routing parts as managed objects over the 3D objects (226); the native wrappers of the same names
    // (PipePart_Managed.cs, ElbowPart_Managed.cs, PipeWrapper.cs, ElbowWrapper.cs, BentPipe.cs, ConnectorWrapper_Managed.cs)
    // stay out of the build.

    /// <summary>A pipe spec part, making straight pipes and bent pipes of it.</summary>
    public class PipePart : IDisposable
    {
        private readonly SpecPart m_specPart;

        public PipePart(SpecPart specPart)
        {
            m_specPart = specPart;
        }

        public PipeWrapper CreatePipe()
        {
            return new PipeWrapper(m_specPart);
        }

        /// <summary>A bent pipe of the angle (radians).</summary>
        public BentPipe CreateBend(double angle)
        {
            return new BentPipe(m_specPart, angle * 180 / Math.PI);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A straight pipe of a spec part, not yet in the drawing: its ports S1 and S2 (end types and sizes of the spec part's
    /// first two ports) are at its start and end point, facing away from each other.
    /// </summary>
    public class PipeWrapper : Pipe
    {
        private Point3d m_start;
        private Point3d m_end;

        internal PipeWrapper(SpecPart specPart)
        {
            PartSizeProperties = specPart;
            m_end = m_start + Vector3d.XAxis;
            Place();
        }

        public new Point3d StartPoint
        {
            get { return m_start; }
            set { m_start = value; Place(); }
        }

        public new Point3d EndPoint
        {
            get { return m_end; }
            set { m_end = value; Place(); }
        }

        /// <summary>The ids of what Append added (the pipe).</summary>
        public ObjectId[] CreatedIds { get; private set; } = new ObjectId[0];

        /// <summary>Adds the pipe to the drawing on the line group, connecting its start and end to the given ports (when given).</summary>
        public void Append(Pair startConnection, Pair endConnection, int lineGroupId)
        {
            ObjectId id = RoutingParts.Append(this, lineGroupId);
            CreatedIds = new[] { id };
            if (startConnection != null)
                new ConnectionManager().Connect(new Pair { ObjectId = id, Port = FindPort("S1", PortType.Static) }, startConnection);
            if (endConnection != null)
                new ConnectionManager().Connect(new Pair { ObjectId = id, Port = FindPort("S2", PortType.Static) }, endConnection);
        }

        private void Place()
        {
            Vector3d axis = m_end - m_start;
            Vector3d direction = axis.IsZeroLength() ? Vector3d.XAxis : axis.GetNormal();
            PortCollection ports = RoutingParts.SpecPorts(PartSizeProperties, 2);
            ports[0].Position = m_start;
            ports[0].Direction = -direction;
            ports[1].Position = m_end;
            ports[1].Direction = direction;
            Position = m_start;
            SetPorts(ports);
        }
    }

    /// <summary>An elbow spec part, making elbows of its angle or of another (cut back).</summary>
    public class ElbowPart : IDisposable
    {
        private readonly SpecPart m_specPart;

        public ElbowPart(SpecPart specPart)
        {
            m_specPart = specPart;
        }

        public ElbowWrapper CreateElbow()
        {
            return new ElbowWrapper(m_specPart, null);
        }

        /// <summary>An elbow cut back to the angle (radians).</summary>
        public CutbackElbow CreateCutbackElbow(double angle)
        {
            return new CutbackElbow(m_specPart, angle * 180 / Math.PI);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>An elbow of a spec part, not yet in the drawing, its ports laid out as its symbol's (see ContentManager), at the origin.</summary>
    public class ElbowWrapper : PipeInlineAsset
    {
        internal ElbowWrapper(SpecPart specPart, double? angle)
        {
            PartSizeProperties = specPart;
            SetPorts(ContentManager.GetSymbolPorts(specPart, specPart.NominalDiameter.EUnits, angle));
        }

        /// <summary>Adds the elbow to the drawing on the line group; its id.</summary>
        public virtual ObjectId Append(int lineGroupId)
        {
            return RoutingParts.Append(this, lineGroupId);
        }
    }

    /// <summary>An elbow cut back to an angle (degrees), making elbows of that angle.</summary>
    public class CutbackElbow : ElbowWrapper
    {
        private readonly SpecPart m_specPart;
        private readonly double m_angle;

        internal CutbackElbow(SpecPart specPart, double angle)
            : base(specPart, angle)
        {
            m_specPart = specPart;
            m_angle = angle;
        }

        public ElbowWrapper CreateElbow()
        {
            return new ElbowWrapper(m_specPart, m_angle);
        }
    }

    /// <summary>
    /// A pipe bent by an angle (degrees) at its position: each port is the bend's tangent length (radius 1.5 ND times
    /// tan(angle/2)) plus its straight length (L1, L2; ND each at first) away from the bend.
    /// </summary>
    public class BentPipe : CutbackElbow
    {
        private readonly double m_tangent;
        private double m_l1;
        private double m_l2;

        internal BentPipe(SpecPart specPart, double angle)
            : base(specPart, angle)
        {
            m_tangent = 1.5 * ND * Math.Tan(angle * Math.PI / 360);
            m_l1 = m_l2 = ND;
            Place();
        }

        public double ND
        {
            get { return PartSizeProperties.NominalDiameter.Value; }
        }

        public double L1
        {
            get { return m_l1; }
            set { m_l1 = value; Place(); }
        }

        public double L2
        {
            get { return m_l2; }
            set { m_l2 = value; Place(); }
        }

        private void Place()
        {
            PortCollection ports = GetPorts();
            if (ports.Count != 2)
                return;
            ports[0].Position = Position + ports[0].Direction * (m_tangent + m_l1);
            ports[1].Position = Position + ports[1].Direction * (m_tangent + m_l2);
            SetPorts(ports);
        }
    }

    /// <summary>The joints a piping project knows between end conditions (its DefaultConnectorsConfig.xml).</summary>
    public class ConnectorWrapper : Connector
    {
        public const string JointsConfigXmlFileName = "DefaultConnectorsConfig.xml";

        /// <summary>
        /// Whether a joint of the current project joins the two end conditions (one on each side, either way round, without
        /// case); false without a project or joints file.
        /// </summary>
        public static bool HasConnection(string endCondition1, string endCondition2)
        {
            Project piping = PlantApplication.CurrentProject == null ? null : PlantApplication.CurrentProject.ProjectParts["Piping"];
            string file = piping == null ? null : Path.Combine(piping.ProjectDirectory, JointsConfigXmlFileName);
            if (file == null || !File.Exists(file))
                return false;
            foreach (P3dJoint joint in P3dConnectorsConfiguration.FromXmlFile(file).Joints)
            {
                if ((Has(joint.EndConditions1, endCondition1) && Has(joint.EndConditions2, endCondition2))
                    || (Has(joint.EndConditions1, endCondition2) && Has(joint.EndConditions2, endCondition1)))
                    return true;
            }
            return false;
        }

        private static bool Has(System.Collections.ArrayList endConditions, string endCondition)
        {
            return endConditions.Cast<object>().Any(e => e != null && string.Equals(e.ToString(), endCondition, StringComparison.OrdinalIgnoreCase));
        }
    }

    public partial class RoutingHelper
    {
        public static Vector3d CalculateNormal(Port port)
        {
            return CalculateNormal(port, null);
        }

        /// <summary>
        /// Connects two parts' ports that meet (within the tolerance's point tolerance, at least the global one); parts
        /// are not moved. Throws when the ports are apart.
        /// </summary>
        public static void Connect(Pair first, Pair second, bool moveFirst, bool moveSecond, bool addJoint, int lineGroupId, ObjectIdCollection createdIds, Tolerance tolerance)
        {
            double distance = first.Port.Position.DistanceTo(second.Port.Position);
            if (distance > Math.Max(tolerance.EqualPoint, Tolerance.Global.EqualPoint))
                throw new InvalidOperationException("The ports " + first.Port.Name + " and " + second.Port.Name + " are " + distance + " apart.");
            new ConnectionManager().Connect(first, second);
        }
    }

    internal static class RoutingParts
    {
        /// <summary>The first ports of the part size as ports at the origin (facing -X, then +X, ...), with end types and sizes.</summary>
        internal static PortCollection SpecPorts(PartSizeProperties size, int count)
        {
            PortCollection ports = new PortCollection();
            foreach (string name in size.PortNames.Cast<string>().Take(count))
            {
                SpecPort specPort = size.Port(name);
                ports.Add(new Port(name, Point3d.Origin, ports.Count == 0 ? -Vector3d.XAxis : Vector3d.XAxis) { EndType = specPort.EndCondition, NominalDiameter = specPort.NominalDiameter });
            }
            while (ports.Count < count)
                ports.Add(new Port("S" + (ports.Count + 1), Point3d.Origin, ports.Count == 0 ? -Vector3d.XAxis : Vector3d.XAxis) { NominalDiameter = size.NominalDiameter });
            return ports;
        }

        internal static ObjectId Append(Part part, int lineGroupId)
        {
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            PipingObjectAdder adder = new PipingObjectAdder(null, db) { LineGroupId = lineGroupId };
            return adder.Add(part.PartSizeProperties as SpecPart ?? new SpecPart(), part);
        }
    }
}

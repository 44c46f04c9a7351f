using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.ProcessPower.PnP3dObjects
{
    /// <summary>
    /// A plant 3D part in the drawing. Its plant data is kept as xdata, so the drawing files it as it is:
    /// "AcPp3dPart" (1000 part type, size, script name, line number; 1010 position), its ports as
    /// <see cref="Db3dXData"/> lists them ("AcPp3dPorts"), and its connections ("AcPp3dConnections": per
    /// connection 1000 its own port, 1005 the other part's handle, 1000 the other part's port).
    /// Drawn as lines from its position to each port.
    /// </summary>
    public partial class Part : Entity
    {
        public const string PartApplication = "AcPp3dPart";
        public const string ConnectionsApplication = "AcPp3dConnections";

        public string PartType { get => Field(1); set => SetField(1, value); }
        public string Size { get => Field(2); set => SetField(2, value); }
        public string ScriptName { get => Field(3); set => SetField(3, value); }
        public string LineNumberTag { get => Field(4); set => SetField(4, value); }

        public Point3d Position
        {
            get
            {
                TypedValue[] values = Values(PartApplication);
                return values.Length > 5 ? (Point3d)values[5].Value : Point3d.Origin;
            }
            set
            {
                TypedValue[] values = PartValues();
                values[5] = new TypedValue((int)DxfCode.ExtendedDataXCoordinate, value);
                XData = new ResultBuffer(values);
            }
        }

        /// <summary>The part's ports (name, position, direction).</summary>
        public PortCollection GetPorts()
        {
            PortCollection ports = new PortCollection();
            TypedValue[] values = Values(Db3dXData.PortsApplication);
            for (int i = 1; i + 2 < values.Length; i += 3)
            {
                Point3d direction = (Point3d)values[i + 2].Value;
                ports.Add(new Port((string)values[i].Value, (Point3d)values[i + 1].Value, new Vector3d(direction.X, direction.Y, direction.Z)));
            }
            ReadPortData(ports);
            return ports;
        }

        public void SetPorts(PortCollection ports)
        {
            List<TypedValue> values = new List<TypedValue> { new TypedValue((int)DxfCode.ExtendedDataRegAppName, Db3dXData.PortsApplication) };
            foreach (Port port in ports)
            {
                values.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, port.Name));
                values.Add(new TypedValue((int)DxfCode.ExtendedDataXCoordinate, port.Position));
                values.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXCoordinate, new Point3d(port.Direction.X, port.Direction.Y, port.Direction.Z)));
            }
            XData = new ResultBuffer(values.ToArray());
            WritePortData(ports);
        }

        /// <summary>The port nearest to a point (null for a part without ports).</summary>
        public Port NearestPort(Point3d point)
        {
            return GetPorts().OrderBy(p => p.Position.DistanceTo(point)).FirstOrDefault();
        }

        /// <summary>The part's connections, the other parts that are still in the drawing.</summary>
        public List<PartConnection> GetConnections()
        {
            List<PartConnection> connections = new List<PartConnection>();
            TypedValue[] values = Values(ConnectionsApplication);
            for (int i = 1; i + 2 < values.Length; i += 3)
            {
                ObjectId other;
                if (Database.TryGetObjectId(Handle.Parse((string)values[i + 1].Value), out other) && !other.IsErased)
                    connections.Add(new PartConnection((string)values[i].Value, other, (string)values[i + 2].Value));
            }
            return connections;
        }

        /// <summary>Connects a port of this part to a port of another (both open for write); both parts record it.</summary>
        public void Connect(string port, Part other, string otherPort)
        {
            Record(new PartConnection(port, other.ObjectId, otherPort));
            other.Record(new PartConnection(otherPort, ObjectId, port));
        }

        /// <summary>Drops every connection between this part and the other (both open for write); false when there was none.</summary>
        public bool Disconnect(Part other)
        {
            bool dropped = Keep(GetConnections().Where(c => c.OtherPartId != other.ObjectId).ToList());
            other.Keep(other.GetConnections().Where(c => c.OtherPartId != ObjectId).ToList());
            return dropped;
        }

        private void Record(PartConnection connection)
        {
            List<PartConnection> connections = GetConnections();
            connections.RemoveAll(c => c.Port == connection.Port && c.OtherPartId == connection.OtherPartId);
            connections.Add(connection);
            Keep(connections);
        }

        private bool Keep(List<PartConnection> connections)
        {
            bool changed = connections.Count != (Values(ConnectionsApplication).Length - 1) / 3;
            List<TypedValue> values = new List<TypedValue> { new TypedValue((int)DxfCode.ExtendedDataRegAppName, ConnectionsApplication) };
            foreach (PartConnection c in connections)
            {
                values.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, c.Port));
                values.Add(new TypedValue((int)DxfCode.ExtendedDataHandle, c.OtherPartId.Handle.ToString()));
                values.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, c.OtherPort));
            }
            XData = new ResultBuffer(values.ToArray());
            return changed;
        }

        protected override bool SubWorldDraw(WorldDraw wd)
        {
            foreach (Port port in GetPorts())
                wd.Geometry.WorldLine(Position, port.Position);
            return true;
        }

        /// <summary>The box of what it draws: its position and its ports.</summary>
        public override Extents3d GeometricExtents
        {
            get
            {
                Extents3d extents = new Extents3d(Position, Position);
                foreach (Port port in GetPorts())
                    extents.AddPoint(port.Position);
                return extents;
            }
        }

        private TypedValue[] Values(string application)
        {
            ResultBuffer data = GetXDataForApplication(application);
            return data == null ? new TypedValue[0] : data.AsArray();
        }

        private string Field(int index)
        {
            TypedValue[] values = Values(PartApplication);
            return values.Length > index ? (string)values[index].Value : string.Empty;
        }

        private void SetField(int index, string value)
        {
            TypedValue[] values = PartValues();
            values[index] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, value ?? string.Empty);
            XData = new ResultBuffer(values);
        }

        private TypedValue[] PartValues()
        {
            TypedValue[] values = Values(PartApplication);
            if (values.Length == 6)
                return values;
            return new[]
            {
                new TypedValue((int)DxfCode.ExtendedDataRegAppName, PartApplication),
                new TypedValue((int)DxfCode.ExtendedDataAsciiString, Field(1)),
                new TypedValue((int)DxfCode.ExtendedDataAsciiString, Field(2)),
                new TypedValue((int)DxfCode.ExtendedDataAsciiString, Field(3)),
                new TypedValue((int)DxfCode.ExtendedDataAsciiString, Field(4)),
                new TypedValue((int)DxfCode.ExtendedDataXCoordinate, Position),
            };
        }
    }

    /// <summary>A straight pipe: ports S1 and S2 at its ends.</summary>
    public partial class Pipe : Part
    {
        public Point3d StartPoint => GetPorts().FirstOrDefault()?.Position ?? Position;
        public Point3d EndPoint => GetPorts().LastOrDefault()?.Position ?? Position;

        /// <summary>The point of the pipe's axis nearest to a point.</summary>
        public Point3d GetClosestPointTo(Point3d point)
        {
            Vector3d axis = EndPoint - StartPoint;
            if (axis.Length == 0)
                return StartPoint;
            double t = Math.Max(0, Math.Min(1, (point - StartPoint).DotProduct(axis) / axis.DotProduct(axis)));
            return StartPoint + axis * t;
        }
    }

    /// <summary>A part in a pipe run (an elbow, a flange, a valve ...): its ports join pipes.</summary>
    public partial class PipeInlineAsset : Part
    {
    }

    /// <summary>A pipe support: its port S1 is where it carries the pipe it is attached to.</summary>
    public class Support : Part
    {
    }

    /// <summary>One connection of a part: its own port, the other part and that part's port.</summary>
    public class PartConnection
    {
        public PartConnection(string port, ObjectId otherPartId, string otherPort)
        {
            Port = port;
            OtherPartId = otherPartId;
            OtherPort = otherPort;
        }

        public string Port { get; }
        public ObjectId OtherPartId { get; }
        public string OtherPort { get; }
    }
}

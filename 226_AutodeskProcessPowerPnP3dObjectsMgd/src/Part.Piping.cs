using System.Collections.Specialized;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.PnP3dObjects
{
    /// <summary>Which of a part's ports to take: those of its spec part (static), those added later (dynamic), or all.</summary>
    [Flags]
    public enum PortType
    {
        Static = 1,
        Dynamic = 2,
        Both = Static | Dynamic,
        All = Both,
        ePiping = Both,
        CATEGORY_RUN_OR_BRANCH = Both,
        CATEGORY_ANY_CONNECTION = Both
    }

    /// <summary>
    /// A part's piping data: per port its end type, size and whether it is dynamic (xdata "AcPp3dPortData": 1000 name,
    /// 1000 end type, 1000 size units, 1040 size, 1070 dynamic), and the spec part size it was made from
    /// ("AcPp3dPartSize", see <see cref="PartSizeProperties"/>).
    /// </summary>
    public partial class Part
    {
        public const string PortDataApplication = "AcPp3dPortData";
        public const string PartSizeApplication = "AcPp3dPartSize";

        public PortCollection GetPorts(PortType type)
        {
            PortCollection ports = new PortCollection();
            foreach (Port port in GetPorts())
            {
                if ((type & (port.IsDynamic ? PortType.Dynamic : PortType.Static)) != 0)
                    ports.Add(port);
            }
            return ports;
        }

        /// <summary>The port of that name (without case) among the ports of the type; null when there is none.</summary>
        public Port FindPort(string name, PortType type)
        {
            return GetPorts(type).FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public void AddPort(Port port)
        {
            PortCollection ports = GetPorts();
            ports.Add(port);
            SetPorts(ports);
        }

        public void RemovePort(string name)
        {
            PortCollection ports = GetPorts();
            ports.RemoveAll(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            SetPorts(ports);
        }

        /// <summary>The first free dynamic port name (D1, D2 ...); with reuse off, one past the highest in use.</summary>
        public string GenerateDynamicPortName(bool reuse)
        {
            PortCollection ports = GetPorts();
            int number = 1;
            if (reuse)
            {
                while (ports.Any(p => string.Equals(p.Name, "D" + number, StringComparison.OrdinalIgnoreCase)))
                    number++;
            }
            else
            {
                foreach (Port port in ports)
                {
                    int used;
                    if (port.Name != null && port.Name.StartsWith("D", StringComparison.OrdinalIgnoreCase) && int.TryParse(port.Name.Substring(1), out used) && used >= number)
                        number = used + 1;
                }
            }
            return "D" + number;
        }

        /// <summary>The part size the part was made from (a SpecPart when it names a spec); null for a part made without one.</summary>
        public virtual PartSizeProperties PartSizeProperties
        {
            get { return PartSizeProperties.FromXData(GetXDataForApplication(PartSizeApplication)); }
            set
            {
                XData = value.ToXData(PartSizeApplication);
                PartType = value.Type;
                Size = value.NominalDiameter.ToDisplayString();
            }
        }

        protected override void SubTransformBy(Matrix3d transform)
        {
            PortCollection ports = GetPorts();
            foreach (Port port in ports)
            {
                port.Position = port.Position.TransformBy(transform);
                port.Direction = port.Direction.TransformBy(transform);
            }
            Position = Position.TransformBy(transform);
            SetPorts(ports);
        }

        internal void ReadPortData(PortCollection ports)
        {
            ReadPortData(this, ports);
        }

        internal static void ReadPortData(DBObject obj, PortCollection ports)
        {
            ResultBuffer data = obj.GetXDataForApplication(PortDataApplication);
            TypedValue[] values = data == null ? new TypedValue[0] : data.AsArray();
            for (int i = 1; i + 4 < values.Length; i += 5)
            {
                Port port = ports.FirstOrDefault(p => p.Name == (string)values[i].Value);
                if (port == null)
                    continue;
                port.EndType = (string)values[i + 1].Value;
                string units = (string)values[i + 2].Value;
                port.NominalDiameter = string.IsNullOrEmpty(units) ? default(NominalDiameter) : new NominalDiameter(units, (double)values[i + 3].Value);
                port.IsDynamic = Convert.ToInt32(values[i + 4].Value) != 0;
            }
        }

        /// <summary>A block's (symbol's) ports with their end types and sizes.</summary>
        internal static PortCollection SymbolPorts(ObjectId symbolId)
        {
            using (Transaction tr = symbolId.Database.TransactionManager.StartOpenCloseTransaction())
            using (Db3dXData data = new Db3dXData(symbolId))
            {
                PortCollection ports = data.GetBlockStaticPorts();
                ReadPortData(tr.GetObject(symbolId, OpenMode.ForRead), ports);
                return ports;
            }
        }

        internal void WritePortData(PortCollection ports)
        {
            XData = PortData(ports);
        }

        internal static ResultBuffer PortData(IEnumerable<Port> ports)
        {
            List<TypedValue> values = new List<TypedValue> { new TypedValue((int)DxfCode.ExtendedDataRegAppName, PortDataApplication) };
            foreach (Port port in ports)
            {
                values.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, port.Name));
                values.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, port.EndType ?? string.Empty));
                values.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, port.NominalDiameter.Units ?? string.Empty));
                values.Add(new TypedValue((int)DxfCode.ExtendedDataReal, port.NominalDiameter.Value));
                values.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, (short)(port.IsDynamic ? 1 : 0)));
            }
            return new ResultBuffer(values.ToArray());
        }
    }

    public partial class PipeInlineAsset
    {
        private ObjectId m_symbolId;

        /// <summary>The block (symbol) that draws the part; setting it gives the part the block's ports, as it stands.</summary>
        public ObjectId SymbolId
        {
            get { return m_symbolId; }
            set
            {
                m_symbolId = value;
                SetPorts(SymbolPorts(value));
                using (Transaction tr = value.Database.TransactionManager.StartOpenCloseTransaction())
                {
                    BlockTableRecord block = tr.GetObject(value, OpenMode.ForRead) as BlockTableRecord;
                    if (block != null)
                        ScriptName = block.Name;
                }
            }
        }
    }

    /// <summary>A port of a part and the part's id: one side of a connection.</summary>
    public class Pair
    {
        public ObjectId ObjectId { get; set; }

        public Port Port { get; set; }
    }

    /// <summary>
    /// A spec part's size: its type, spec, size, properties (by name, as the spec's row has them) and ports. Kept with a
    /// part as xdata: 1000 name, type, spec, size units, 1040 size, 1070 property count then per property 1000 name and its
    /// value (1040 a number, else 1000), 1070 port count then per port 1000 name, end condition, size units, 1040 size.
    /// </summary>
    public class PartSizeProperties
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> m_names = new List<string>();
        private readonly List<SpecPort> m_ports = new List<SpecPort>();

        public string Name { get; set; }

        public string Type { get; set; }

        public string Spec { get; set; }

        public NominalDiameter NominalDiameter { get; set; }

        /// <summary>The part's geometry parameters ("L=150,D=114.3"), its ContentGeometryParamDefinition.</summary>
        public string Definition
        {
            get { return Convert.ToString(PropValue("ContentGeometryParamDefinition")); }
            set { SetPropValue("ContentGeometryParamDefinition", value); }
        }

        public StringCollection PropNames
        {
            get
            {
                StringCollection names = new StringCollection();
                names.AddRange(m_names.ToArray());
                return names;
            }
        }

        /// <summary>A property's value; null when the part has no such property or it is not set.</summary>
        public object PropValue(string name)
        {
            object value;
            return m_values.TryGetValue(name, out value) ? value : null;
        }

        public void SetPropValue(string name, object value)
        {
            if (!m_values.ContainsKey(name))
                m_names.Add(name);
            m_values[name] = value is DBNull ? null : value;
        }

        public StringCollection PortNames
        {
            get
            {
                StringCollection names = new StringCollection();
                names.AddRange(m_ports.Select(p => p.Name).ToArray());
                return names;
            }
        }

        /// <summary>The port of that name (without case), or null.</summary>
        public SpecPort Port(string name)
        {
            return m_ports.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The first port (S1), whose size is the part's.</summary>
        public SpecPort PrincipalPort
        {
            get { return m_ports.FirstOrDefault(); }
        }

        public void AddPort(SpecPort port)
        {
            m_ports.Add(port);
        }

        internal ResultBuffer ToXData(string application)
        {
            List<TypedValue> values = new List<TypedValue>
            {
                new TypedValue((int)DxfCode.ExtendedDataRegAppName, application),
                Text(Name), Text(Type), Text(Spec), Text(NominalDiameter.Units),
                new TypedValue((int)DxfCode.ExtendedDataReal, NominalDiameter.Value),
                new TypedValue((int)DxfCode.ExtendedDataInteger16, (short)m_names.Count)
            };
            foreach (string name in m_names)
            {
                object value = m_values[name];
                values.Add(Text(name));
                values.Add(value is double ? new TypedValue((int)DxfCode.ExtendedDataReal, value) : Text(Convert.ToString(value)));
            }
            values.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, (short)m_ports.Count));
            foreach (SpecPort port in m_ports)
            {
                values.Add(Text(port.Name));
                values.Add(Text(port.EndCondition));
                values.Add(Text(port.NominalDiameter.Units));
                values.Add(new TypedValue((int)DxfCode.ExtendedDataReal, port.NominalDiameter.Value));
            }
            return new ResultBuffer(values.ToArray());
        }

        internal static PartSizeProperties FromXData(ResultBuffer data)
        {
            if (data == null)
                return null;
            TypedValue[] values = data.AsArray();
            PartSizeProperties size = string.IsNullOrEmpty((string)values[3].Value) ? (PartSizeProperties)new NonSpecPart() : new SpecPart();
            size.Name = (string)values[1].Value;
            size.Type = (string)values[2].Value;
            size.Spec = (string)values[3].Value;
            size.NominalDiameter = Size((string)values[4].Value, values[5].Value);
            int i = 7;
            for (int n = Convert.ToInt32(values[6].Value); n > 0; n--, i += 2)
                size.SetPropValue((string)values[i].Value, values[i + 1].Value);
            for (int n = Convert.ToInt32(values[i++].Value); n > 0; n--, i += 4)
                size.AddPort(new SpecPort((string)values[i].Value, (string)values[i + 1].Value, Size((string)values[i + 2].Value, values[i + 3].Value)));
            return size;
        }

        private static NominalDiameter Size(string units, object value)
        {
            return string.IsNullOrEmpty(units) ? default(NominalDiameter) : new NominalDiameter(units, (double)value);
        }

        private static TypedValue Text(string value)
        {
            return new TypedValue((int)DxfCode.ExtendedDataAsciiString, value ?? string.Empty);
        }
    }

    /// <summary>A part size taken from a spec (see <see cref="SpecManager"/>).</summary>
    public class SpecPart : PartSizeProperties
    {
    }

    /// <summary>A part size made up by the caller, not taken from a spec (a weld, a gasket ...).</summary>
    public class NonSpecPart : PartSizeProperties
    {
    }

    /// <summary>A port of a spec part: its name, end condition, size and the port row's other properties.</summary>
    public class SpecPort
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public SpecPort(string name, string endCondition, NominalDiameter nominalDiameter)
        {
            Name = name;
            EndCondition = endCondition;
            NominalDiameter = nominalDiameter;
        }

        public string Name { get; }

        public string EndCondition { get; }

        public NominalDiameter NominalDiameter { get; }

        public StringCollection PropNames
        {
            get
            {
                StringCollection names = new StringCollection();
                names.AddRange(m_values.Keys.ToArray());
                return names;
            }
        }

        public object PropValue(string name)
        {
            object value;
            return m_values.TryGetValue(name, out value) ? value : null;
        }

        public void SetPropValue(string name, object value)
        {
            m_values[name] = value is DBNull ? null : value;
        }
    }

    /// <summary>Part sizes handed on together (a connector's gasket and bolt set ...).</summary>
    public class PartSizePropertiesCollection : List<PartSizeProperties>
    {
    }
}

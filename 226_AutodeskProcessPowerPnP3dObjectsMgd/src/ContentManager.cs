using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.ACPUtils;
using Autodesk.ProcessPower.PnP3dDataLinks;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.PnP3dObjects
{
    /// <summary>
    /// The content that draws spec parts: for a spec part a block (symbol) of the drawing carrying the part's ports, laid out
    /// from its geometry parameters (its Definition, lengths in its sizes' units): one port S1 at the origin facing -X; two
    /// ports S1 at -L/2 and S2 at L/2 along X, or for an elbow or bend (a Type naming one, angle A) S1 at -L1 facing -X and
    /// S2 at L2 along the direction A from X (in XY); three ports S1 at -L1, S2 at L2 and the branch S3 at L3 along Y.
    /// The block is made once per part type, spec, size and definition.
    /// </summary>
    public class ContentManager : IDisposable
    {
        public static ContentManager GetContentManager()
        {
            return new ContentManager();
        }

        public ObjectId GetSymbol(SpecPart specPart, Database db, Units units)
        {
            string name = BlockName(specPart, units);
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable table = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                if (table.Has(name))
                    return table[name];
                BlockTableRecord block = new BlockTableRecord();
                block.Name = name;
                table.UpgradeOpen();
                ObjectId id = table.Add(block);
                tr.AddNewlyCreatedDBObject(block, true);
                PortCollection ports = GetSymbolPorts(specPart, units, null);
                List<TypedValue> values = new List<TypedValue> { new TypedValue((int)DxfCode.ExtendedDataRegAppName, Db3dXData.PortsApplication) };
                foreach (Port port in ports)
                {
                    values.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, port.Name));
                    values.Add(new TypedValue((int)DxfCode.ExtendedDataXCoordinate, port.Position));
                    values.Add(new TypedValue((int)DxfCode.ExtendedDataWorldXCoordinate, new Point3d(port.Direction.X, port.Direction.Y, port.Direction.Z)));
                }
                block.XData = new ResultBuffer(values.ToArray());
                block.XData = Part.PortData(ports);
                tr.Commit();
                return id;
            }
        }

        /// <summary>The spec part's ports as its symbol places them (see the class); angle, in degrees, overrides its A.</summary>
        public static PortCollection GetSymbolPorts(SpecPart specPart, Units units, double? angle)
        {
            List<SpecPort> specPorts = SpecPorts(specPart);
            double scale = specPorts.Count == 0 ? 1 : NominalDiameter.GetScale(specPorts[0].NominalDiameter.EUnits, units);
            ParameterList parameters = ParameterList.FromDefinition(specPart.Definition);
            double size = specPart.NominalDiameter.Value * scale;
            double l = Parameter(parameters, "L", double.NaN) * scale;
            double l1 = Parameter(parameters, "L1", double.NaN) * scale;
            double l2 = Parameter(parameters, "L2", double.NaN) * scale;
            double a = angle ?? Parameter(parameters, "A", 90);
            double r = Parameter(parameters, "R", double.NaN) * scale;
            string type = specPart.Type ?? string.Empty;
            bool bend = type.IndexOf("Elbow", StringComparison.OrdinalIgnoreCase) >= 0 || type.IndexOf("Bend", StringComparison.OrdinalIgnoreCase) >= 0;
            if (double.IsNaN(l1))
                l1 = !double.IsNaN(r) && bend ? r * Math.Tan(a * Math.PI / 360) : !double.IsNaN(l) ? l / 2 : size;
            if (double.IsNaN(l2))
                l2 = !double.IsNaN(l) && !bend ? l - l1 : l1;
            if (double.IsNaN(l))
                l = l1 + l2;

            List<Tuple<Point3d, Vector3d>> places = new List<Tuple<Point3d, Vector3d>>();
            if (specPorts.Count == 1)
            {
                places.Add(Tuple.Create(Point3d.Origin, -Vector3d.XAxis));
            }
            else if (specPorts.Count == 2 && bend)
            {
                Vector3d out2 = Vector3d.XAxis.RotateBy(a * Math.PI / 180, Vector3d.ZAxis);
                places.Add(Tuple.Create(new Point3d(-l1, 0, 0), -Vector3d.XAxis));
                places.Add(Tuple.Create(Point3d.Origin + out2 * l2, out2));
            }
            else if (specPorts.Count == 2)
            {
                places.Add(Tuple.Create(new Point3d(-l / 2, 0, 0), -Vector3d.XAxis));
                places.Add(Tuple.Create(new Point3d(l / 2, 0, 0), Vector3d.XAxis));
            }
            else if (specPorts.Count > 2)
            {
                double l3 = Parameter(parameters, "L3", l / 2 / scale) * scale;
                places.Add(Tuple.Create(new Point3d(-l1, 0, 0), -Vector3d.XAxis));
                places.Add(Tuple.Create(new Point3d(l2, 0, 0), Vector3d.XAxis));
                places.Add(Tuple.Create(new Point3d(0, l3, 0), Vector3d.YAxis));
            }

            PortCollection ports = new PortCollection();
            for (int i = 0; i < places.Count; i++)
            {
                SpecPort specPort = specPorts[i];
                ports.Add(new Port(specPort.Name, places[i].Item1, places[i].Item2) { EndType = specPort.EndCondition, NominalDiameter = specPort.NominalDiameter });
            }
            return ports;
        }

        public void Dispose()
        {
        }

        private static List<SpecPort> SpecPorts(SpecPart specPart)
        {
            List<SpecPort> ports = new List<SpecPort>();
            foreach (string name in specPart.PortNames)
                ports.Add(specPart.Port(name));
            return ports;
        }

        private static double Parameter(ParameterList parameters, string name, double otherwise)
        {
            ParameterInfo parameter = parameters[name];
            double value;
            return parameter != null && double.TryParse(parameter.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : otherwise;
        }

        private static string BlockName(SpecPart specPart, Units units)
        {
            string name = string.Join("_", specPart.Type, specPart.Spec, specPart.NominalDiameter.ToDisplayString(), units, specPart.Definition);
            return new string(name.Select(c => char.IsLetterOrDigit(c) || c == '.' || c == '-' ? c : '_').ToArray());
        }
    }

    /// <summary>
    /// Adds parts made for spec parts to the drawing (its current space): each part gets its spec part size and the line
    /// group (LineGroupId, the row id of the project's P3dLineGroup) as its line number.
    /// </summary>
    public class PipingObjectAdder
    {
        private readonly DataLinksManager3d m_dataLinks;
        private readonly Database m_database;

        public PipingObjectAdder(DataLinksManager3d dataLinks, Database database)
        {
            m_dataLinks = dataLinks;
            m_database = database;
        }

        public int LineGroupId { get; set; } = -1;

        public ObjectId Add(SpecPart specPart, Part part)
        {
            part.PartSizeProperties = specPart;
            return Append(part);
        }

        /// <summary>Adds a connector of the connection type, made of the sizes (its first size is its own).</summary>
        public ObjectId Add(string connectionType, PartSizePropertiesCollection sizes, Connector connector)
        {
            if (sizes.Count > 0)
                connector.PartSizeProperties = sizes[0];
            connector.PartType = connectionType;
            return Append(connector);
        }

        private ObjectId Append(Part part)
        {
            if (LineGroupId >= 0)
                part.LineNumberTag = LineGroupId.ToString(CultureInfo.InvariantCulture);
            using (Transaction tr = m_database.TransactionManager.StartTransaction())
            {
                BlockTableRecord space = (BlockTableRecord)tr.GetObject(m_database.CurrentSpaceId, OpenMode.ForWrite);
                ObjectId id = space.AppendEntity(part);
                tr.AddNewlyCreatedDBObject(part, true);
                tr.Commit();
                return id;
            }
        }
    }
}

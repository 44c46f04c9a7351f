using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.PnP3dObjects
{
    /// <summary>
    /// The 3D plant data an object carries as xdata of the application "AcPp3dPorts": the ports a block defines
    /// (its static ports), each a name (1000), a position (1010) and a direction (1011).
    /// </summary>
    public class Db3dXData : IDisposable
    {
        public const string PortsApplication = "AcPp3dPorts";
        private readonly ObjectId m_objectId;

        public Db3dXData(ObjectId objectId)
        {
            m_objectId = objectId;
        }

        /// <summary>The block's ports as its xdata lists them; none when it has no port data.</summary>
        public PortCollection GetBlockStaticPorts()
        {
            PortCollection ports = new PortCollection();
            DBObject obj = m_objectId.GetObject(OpenMode.ForRead);
            ResultBuffer data = obj.GetXDataForApplication(PortsApplication);
            if (data == null)
                return ports;
            TypedValue[] values = data.AsArray();
            for (int i = 1; i + 2 < values.Length; i += 3)
            {
                if (values[i].TypeCode != (short)DxfCode.ExtendedDataAsciiString)
                    break;
                Point3d position = (Point3d)values[i + 1].Value;
                Point3d direction = (Point3d)values[i + 2].Value;
                ports.Add(new Port((string)values[i].Value, position, new Vector3d(direction.X, direction.Y, direction.Z)));
            }
            return ports;
        }

        public void Dispose()
        {
        }
    }
}

using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.PnP3dObjects
{
    /// <summary>A connection point of a 3D plant object: its name, position and the direction it faces.</summary>
    public partial class Port
    {
        public Port(string name, Point3d position, Vector3d direction)
        {
            Name = name;
            Position = position;
            Direction = direction;
        }

        public string Name { get; set; }
        public Point3d Position { get; set; }
        public Vector3d Direction { get; set; }

        /// <summary>Whether the port is unset (it has no name).</summary>
        public bool IsNull
        {
            get { return string.IsNullOrEmpty(Name); }
        }
    }

    /// <summary>The ports of a 3D plant object (or of a block that stands for one).</summary>
    public class PortCollection : List<Port>
    {
        public PortCollection()
        {
        }

        public PortCollection(Port[] ports) : base(ports)
        {
        }
    }
}

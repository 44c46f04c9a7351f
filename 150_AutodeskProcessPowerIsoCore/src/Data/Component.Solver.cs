using System.Xml.Serialization;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Iso.Data
{
    public partial class Component
    {
        /// <summary>
        /// The centre point as a named point (the corner of an elbow, the middle of a tee).
        /// </summary>
        [XmlIgnore]
        public IsoPoint3d Center
        {
            get => new IsoPoint3d { Name = "Center", Point = CenterPoint };
            set => CenterPoint = value.Point;
        }
    }

    public partial class Fitting
    {
        /// <summary>
        /// The turn of the symbol about its normal, in radians, set from the branch it sits on.
        /// </summary>
        [XmlAttribute]
        public double Rotation { get; set; }
    }
}

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// The flange face drawn on a flanged end of a component (a flanged valve's end).
    /// </summary>
    public class EndFlange : Flange
    {
    }
}

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// Where an annotation goes against its pipe: where there is room, above or below it.
    /// </summary>
    public enum Positioning
    {
        Auto,
        Above,
        Below
    }
}

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// A world axis.
    /// </summary>
    public enum Coordinate3D
    {
        X,
        Y,
        Z
    }
}

using System.ComponentModel;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>Where on the annotation the leader starts (074's annotation style page: corner, middle or centre).</summary>
    public enum LeaderConnectionPoint
    {
        [Description("Corner")]
        Corner,
        [Description("Middle")]
        Middle,
        [Description("Center")]
        Center
    }
}

namespace Autodesk.ProcessPower.Iso.Config
{
    using Autodesk.ProcessPower.Iso.Data;

    public partial class IsoAnnoLeaderStyle
    {
        [XmlAttribute] public LeaderConnectionPoint LeaderConnectionPoint { get; set; }
    }
}

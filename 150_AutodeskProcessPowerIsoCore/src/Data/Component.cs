using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// One PCF component as read: its class (the PCF block header), its end points, centre point,
    /// attributes, and the PCF text of its block, which writers copy out again.
    /// </summary>
    [XmlInclude(typeof(PipeRunComponent)), XmlInclude(typeof(Pipe)), XmlInclude(typeof(Fitting)), XmlInclude(typeof(Elbow)),
     XmlInclude(typeof(ThreePortFitting)), XmlInclude(typeof(BendComponent)), XmlInclude(typeof(AngleValveBody)), XmlInclude(typeof(FourPortFitting)), XmlInclude(typeof(Flange)), XmlInclude(typeof(Bolt)),
     XmlInclude(typeof(AnchorFitting)), XmlInclude(typeof(Connector)), XmlInclude(typeof(EndConnection)),
     XmlInclude(typeof(AnnotationText)), XmlInclude(typeof(MultiPortValve)), XmlInclude(typeof(MultiPortValveSubComponent)), XmlInclude(typeof(Reducer)), XmlInclude(typeof(EndFlange))]
    public partial class Component
    {
        // The point names are the port names of the parts made of them (S1, S2, branches S3, S4), as PCF import (075) connects them.
        public const string StartName = "S1";
        public const string EndName = "S2";

        public IsoPoint3d Start;
        public IsoPoint3d End;

        [XmlIgnore]
        public Point3d CenterPoint;

        public Component()
        {
            Start.Name = StartName;
            End.Name = EndName;
            Attributes = new AttributeDictionary();
            DynamicConnectionPoints = new List<IsoPoint3d>();
        }

        [XmlAttribute]
        public string ClassName { get; set; }

        [XmlAttribute]
        public string OrigClassName { get; set; }

        [XmlAttribute]
        public string LayerName { get; set; }

        /// <summary>
        /// The component continues on another drawing (drawn, not listed).
        /// </summary>
        [XmlAttribute]
        public bool Continuation { get; set; }

        /// <summary>
        /// The component exists already (drawn dotted, not listed).
        /// </summary>
        [XmlAttribute]
        public bool Existing { get; set; }

        public string BlockText { get; set; }

        [XmlIgnore]
        public AttributeDictionary Attributes { get; set; }

        /// <summary>
        /// The attributes as name/value items, for XML.
        /// </summary>
        [XmlArray("Attributes"), XmlArrayItem("Attribute")]
        public AttributeItem[] AttributeItems
        {
            get => Attributes.AllKeys.SelectMany(key => Attributes.GetValues(key) ?? new string[] { null }, (key, value) => new AttributeItem { Name = key, Value = value }).ToArray();
            set
            {
                Attributes.Clear();
                foreach (AttributeItem item in value)
                    Attributes.Add(item.Name, item.Value);
            }
        }

        [XmlElement("CenterPoint")]
        public IsoPoint3d CenterPointItem
        {
            get => new IsoPoint3d { Name = "Center", Point = CenterPoint };
            set => CenterPoint = value.Point;
        }

        [XmlIgnore]
        public List<IsoPoint3d> DynamicConnectionPoints { get; set; }

        /// <summary>
        /// The points other components connect to: start and end, and the branches of a fitting with more ports.
        /// </summary>
        [XmlIgnore]
        public virtual IEnumerable<IsoPoint3d> ConnectionPoints => new[] { Start, End }.Concat(DynamicConnectionPoints);

        public IEnumerable<Point3d> GetConnectionPoints()
        {
            return ConnectionPoints.Select(p => p.Point);
        }

        [XmlIgnore]
        public double Length => Start.Point.DistanceTo(End.Point);

        public bool IsWeld()
        {
            return IsClass("WELD") || IsClass("FieldFitWeld") || IsClass("FieldWeld");
        }

        public bool IsGasket() => IsClass("GASKET");

        public bool IsBolt() => this is Bolt || IsClass("BOLT");

        public bool IsReinforcementPad() => IsClass("REINFORCEMENT-PAD");

        /// <summary>
        /// A component with no length: its start and end are one point (weld, support ...).
        /// </summary>
        public bool IsPointComponent() => Start.Point.IsEqualTo(End.Point);

        private bool IsClass(string name) => string.Equals(ClassName, name, System.StringComparison.OrdinalIgnoreCase);

        public void SwapStartEndPoints()
        {
            IsoPoint3d start = Start;
            Start = End;
            End = start;
            Start.Name = StartName;
            End.Name = EndName;
        }

        public virtual Component Clone()
        {
            var clone = (Component)MemberwiseClone();
            clone.Attributes = new AttributeDictionary(Attributes);
            clone.DynamicConnectionPoints = new List<IsoPoint3d>(DynamicConnectionPoints);
            return clone;
        }

        public override string ToString() => ClassName ?? GetType().Name;
    }

    public class AttributeItem
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// A component of the pipe run itself (pipe, fitting, bolt ...), with its material item code.
    /// </summary>
    public partial class PipeRunComponent : Component
    {
        [XmlAttribute]
        public string Code { get; set; }

        /// <summary>
        /// The way the component faces: its DIRECTION attribute (EAST +X, NORTH +Y, UP +Z and their
        /// opposites), else up.
        /// </summary>
        [XmlIgnore]
        public Vector3d YAxis
        {
            get
            {
                switch ((Attributes["DIRECTION"] ?? string.Empty).Trim().ToUpperInvariant())
                {
                    case "EAST": return Vector3d.XAxis;
                    case "WEST": return Vector3d.XAxis.Negate();
                    case "NORTH": return Vector3d.YAxis;
                    case "SOUTH": return Vector3d.YAxis.Negate();
                    case "DOWN": return Vector3d.ZAxis.Negate();
                    default: return Vector3d.ZAxis;
                }
            }
        }
    }

    public partial class Pipe : PipeRunComponent
    {
    }

    public partial class Fitting : PipeRunComponent
    {
        [XmlAttribute]
        public string SymbolName { get; set; }

        /// <summary>
        /// A fitting set onto a host rather than in line (a point component, e.g. a support).
        /// </summary>
        [XmlIgnore]
        public bool IsAddOn => IsPointComponent();

        /// <summary>
        /// The fitting's point lies on the pipe, between its ends.
        /// </summary>
        public bool IsFittingConnectedOnPipe(Pipe pipe) => OnSegment(Start.Point, pipe.Start.Point, pipe.End.Point);

        /// <summary>
        /// The fitting's point lies on the other fitting's body: a leg from its centre to one of its connection points.
        /// </summary>
        public bool IsFittingConnectedOnFitting(Fitting fitting) => fitting.OnBody(Start.Point);

        public bool IsAnchorFittingConnectedOnFitting(Component fitting, Component anchor)
        {
            return fitting is Fitting host && host.OnBody(anchor.Start.Point);
        }

        private bool OnBody(Point3d point)
        {
            return ConnectionPoints.Any(p => OnSegment(point, CenterPoint, p.Point));
        }

        private static bool OnSegment(Point3d point, Point3d a, Point3d b)
        {
            return System.Math.Abs(point.DistanceTo(a) + point.DistanceTo(b) - a.DistanceTo(b)) <= Tolerance.Global.EqualPoint + 1e-9;
        }
    }

    /// <summary>
    /// A branch of a pipeline: a run of components leaving another run.
    /// </summary>
    public partial class Branch : Component
    {
    }

    public partial class Elbow : Fitting
    {
    }

    public interface IFlange
    {
    }

    public class Flange : Fitting, IFlange
    {
    }

    public class Bolt : PipeRunComponent
    {
    }

    public class AnchorFitting : Fitting
    {
    }

    public partial class Connector : Fitting
    {
    }

    /// <summary>
    /// A fitting with a branch (tee, olet ...): its third connection point is Branch1.
    /// </summary>
    public partial class ThreePortFitting : Elbow
    {
        public const string Branch1Name = "S3";

        public IsoPoint3d Branch1;

        public ThreePortFitting()
        {
            Branch1.Name = Branch1Name;
        }

        public override IEnumerable<IsoPoint3d> ConnectionPoints => base.ConnectionPoints.Concat(new[] { Branch1 });
    }

    public class FourPortFitting : ThreePortFitting
    {
        public const string Branch2Name = "S4";

        public IsoPoint3d Branch2;

        public FourPortFitting()
        {
            Branch2.Name = Branch2Name;
        }

        public override IEnumerable<IsoPoint3d> ConnectionPoints => base.ConnectionPoints.Concat(new[] { Branch2 });
    }

    /// <summary>
    /// A pipeline's end: where it meets equipment, another pipeline or (split-marked) another drawing.
    /// </summary>
    public partial class EndConnection : Fitting
    {
        [XmlAttribute]
        public bool SplitMark { get; set; }
    }


    public class MultiPortValve : Fitting
    {
        [XmlIgnore]
        public List<MultiPortValveSubComponent> SubComponents { get; set; } = new List<MultiPortValveSubComponent>();
    }

    public partial class MultiPortValveSubComponent : Fitting
    {
        [XmlAttribute]
        public long ParentMPVID { get; set; }
    }
}

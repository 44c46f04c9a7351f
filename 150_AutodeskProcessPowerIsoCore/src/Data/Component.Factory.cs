using System.Collections.Generic;
using System.Xml.Serialization;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// A bend made in the pipe itself (PCF BEND); drawn and set up as an elbow.
    /// </summary>
    public partial class BendComponent : Elbow
    {
    }

    /// <summary>
    /// An angle valve (PCF VALVE-ANGLE): its ends at right angles about its centre point.
    /// </summary>
    public class AngleValveBody : ThreePortFitting
    {
    }

    /// <summary>
    /// How an elbow's corner is drawn: round at 1.5 times the bore, or square.
    /// </summary>
    public enum BendElbowRepresentation
    {
        R1_5,
        Square,
        Round,
        Simple,
        NoBend,
        WithBend
    }

    public partial class Elbow
    {
        [XmlAttribute]
        public BendElbowRepresentation CornerType { get; set; }
    }

    public partial class Fitting
    {
        /// <summary>
        /// The symbol's scale; 0 lets the factory size the symbol to the fitting.
        /// </summary>
        [XmlAttribute]
        public double Scale { get; set; }

        /// <summary>
        /// Where the symbol sits off the fitting's centre point.
        /// </summary>
        [XmlIgnore]
        public Vector3d Offset { get; set; }

        /// <summary>
        /// The direction of a valve's spindle (its SPINDLE-DIRECTION attribute: EAST +X, NORTH +Y,
        /// UP +Z and their opposites), or null when it has none.
        /// </summary>
        [XmlIgnore]
        public double[] SpindleDirection
        {
            get
            {
                switch ((Attributes?["SPINDLE-DIRECTION"] ?? string.Empty).Trim().ToUpperInvariant())
                {
                    case "EAST": return new double[] { 1, 0, 0 };
                    case "WEST": return new double[] { -1, 0, 0 };
                    case "NORTH": return new double[] { 0, 1, 0 };
                    case "SOUTH": return new double[] { 0, -1, 0 };
                    case "UP": return new double[] { 0, 0, 1 };
                    case "DOWN": return new double[] { 0, 0, -1 };
                    default: return null;
                }
            }
        }
    }

    /// <summary>
    /// A break drawn in a pipe where another line crosses it: from StartOffset along the pipe, Length long.
    /// </summary>
    public class PipeGap
    {
        public PipeGap(double startOffset, double length)
        {
            StartOffset = startOffset;
            Length = length;
        }

        public double StartOffset { get; }

        public double Length { get; }

        /// <summary>
        /// The component whose line crosses the pipe here.
        /// </summary>
        public object Another { get; set; }

        public Point3d IntersectPoint { get; set; }
    }

    public partial class Pipe
    {
        private readonly List<PipeGap> _gaps = new List<PipeGap>();

        /// <summary>
        /// The pipe's gaps by StartOffset.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<PipeGap> Gaps => _gaps;

        public void AddGap(PipeGap gap)
        {
            int index = _gaps.FindIndex(g => g.StartOffset > gap.StartOffset);
            _gaps.Insert(index < 0 ? _gaps.Count : index, gap);
        }
    }
}

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// A component drawn with a symbol block.
    /// </summary>
    public interface ISymbolComponent
    {
        string SymbolName { get; }
    }

    public partial class Fitting : ISymbolComponent
    {
    }

    public partial class PipeRunComponent
    {
        /// <summary>
        /// The attribute names of a component's part number, size and description.
        /// </summary>
        public const string PartNumber = "ITEM-CODE";
        public const string Size = "SIZE";
        public const string Description = "ITEM-DESCRIPTION";

        /// <summary>
        /// The component has an insulation spec (PCF INSULATION-SPEC).
        /// </summary>
        public bool HasInsulation => !string.IsNullOrEmpty(Attributes?["INSULATION-SPEC"]);

        /// <summary>
        /// The component has a heat tracing spec (PCF TRACING-SPEC).
        /// </summary>
        public bool HasHeatTracing => !string.IsNullOrEmpty(Attributes?["TRACING-SPEC"]);
    }

    public partial class Connector
    {
        /// <summary>
        /// The attribute holding how many of a weld there are.
        /// </summary>
        public const string DuplicateNumber = "DUPLICATE-NUMBER";
    }

    public partial class ThreePortFitting
    {
        /// <summary>
        /// The branch makes the same angle with both run legs (a Y), as against a lateral.
        /// </summary>
        public bool IsTrueWye
        {
            get
            {
                Vector3d start = Start.Point - CenterPoint, end = End.Point - CenterPoint, branch = Branch1.Point - CenterPoint;
                if (start.IsZeroLength() || end.IsZeroLength() || branch.IsZeroLength())
                    return false;
                return System.Math.Abs(branch.GetAngleTo(start) - branch.GetAngleTo(end)) < 1e-6 && !start.IsParallelTo(end);
            }
        }
    }
}

namespace Autodesk.ProcessPower.Iso.Config
{
    /// <summary>
    /// A named filter expression over the model's component table (as the model data views take).
    /// </summary>
    public partial class IsoFilter : IFilterDefinition
    {
        public string Name { get; set; }

        public string Filter { get; set; }
    }
}

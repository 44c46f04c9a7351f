using System.Linq;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// A part of a larger component (a multi-port valve's body or spindle), drawn on its own.
    /// </summary>
    public interface ISubComponent
    {
        long ParentMPVID { get; }
    }

    public partial class MultiPortValveSubComponent : ISubComponent
    {
        /// <summary>
        /// The body is drawn from the other end (set where its start is not on the parent valve).
        /// </summary>
        [XmlAttribute]
        public bool ToBeReversed { get; set; }

        /// <summary>
        /// The body carries the valve's ports: connection points with a bore.
        /// </summary>
        [XmlIgnore]
        public bool IsBody => ConnectionPoints.Any(p => p.Diameter != 0.0);

        /// <summary>
        /// A body with a single port.
        /// </summary>
        [XmlIgnore]
        public bool IsOnePortMPVBody => ConnectionPoints.Count(p => p.Diameter != 0.0) == 1;

        /// <summary>
        /// The spindle (stem) has no bored connection point.
        /// </summary>
        [XmlIgnore]
        public bool IsSpindle => !IsBody;
    }
}

namespace Autodesk.ProcessPower.Iso.Data
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using Autodesk.AutoCAD.Geometry;

    /// <summary>
    /// A component that changes the bore along the run.
    /// </summary>
    public interface IReducer
    {
    }

    /// <summary>
    /// A concentric or eccentric reducer (PCF REDUCER-CONCENTRIC / REDUCER-ECCENTRIC).
    /// </summary>
    public class Reducer : Fitting, IReducer
    {
    }

    public partial class EndConnection
    {
        /// <summary>
        /// The drawing the run goes on to from this end, and its sheet number (0 while unknown).
        /// </summary>
        [XmlAttribute]
        public string ReferenceDrawingName { get; set; }

        [XmlAttribute]
        public int SheetIndex { get; set; }

        /// <summary>
        /// The reference text out of a reference line: with a pattern (a regular expression), its
        /// first group (or the whole match) of the first match, else the line trimmed.
        /// </summary>
        public static string ParseReferenceLineWithPatten(string line, string pattern)
        {
            if (line == null)
                return null;
            if (string.IsNullOrEmpty(pattern))
                return line.Trim();
            Match match = Regex.Match(line, pattern);
            if (!match.Success)
                return line.Trim();
            return (match.Groups.Count > 1 ? match.Groups[1].Value : match.Value).Trim();
        }

        /// <summary>
        /// Finds the drawing, other than this one, holding a component that meets this end, and
        /// writes its name as the connection reference.
        /// </summary>
        public void SetStringReference(IsoModel model, Dictionary<long, IsoModel> compInModel)
        {
            if (compInModel == null)
                return;
            foreach (IsoModel other in compInModel.Values.Distinct().Where(m => m != model))
            {
                bool meets = other.Components.Any(c => c.Model is PipeRunComponent && !(c.Model is EndConnection)
                    && c.Model.GetConnectionPoints().Any(p => p.IsEqualTo(Start.Point)));
                if (!meets)
                    continue;
                ReferenceDrawingName = other.DrawingName;
                Attributes["CONNECTION-REFERENCE"] = other.DrawingName;
                return;
            }
        }

        /// <summary>
        /// The sheet number of the referenced drawing.
        /// </summary>
        public void SetSheetIndex(Dictionary<string, int> sheetIndices)
        {
            if (sheetIndices != null && ReferenceDrawingName != null && sheetIndices.TryGetValue(ReferenceDrawingName, out int index))
                SheetIndex = index;
        }

        /// <summary>
        /// Turns the symbol in the plane of its normal to the way the reference component runs
        /// (an end connection: its start direction).
        /// </summary>
        public void SetOrientation(Component reference)
        {
            Vector3d axis = reference is EndConnection ? reference.Start.Direction : reference.XAxis;
            Vector3d normal = NormalVector.IsZeroLength() ? Vector3d.ZAxis : NormalVector.GetNormal();
            if (axis.IsZeroLength() || axis.IsParallelTo(normal))
                return;
            Rotation = normal.GetPerpendicularVector().GetAngleTo(axis, normal);
        }
    }
}

namespace Autodesk.ProcessPower.Iso.Data
{
    using System;
    using System.Data;
    using Autodesk.AutoCAD.Geometry;

    /// <summary>
    /// How a connector (weld, gasket ...) sits on the run: Static at a fixed point (a tap weld),
    /// Dynamic on a component's dynamic connection point.
    /// </summary>
    public enum ConnectorType
    {
        Static,
        Dynamic
    }

    public partial class Connector
    {
        /// <summary>
        /// The direction the connector's symbol is shown facing (the view direction when laid flat).
        /// </summary>
        [XmlIgnore]
        public Vector3d DisplayVector { get; set; }
    }

    public partial class Fitting
    {
        /// <summary>
        /// A reinforcement pad faces along its branch: its start direction, else its normal.
        /// </summary>
        [XmlIgnore]
        public Vector3d RepadNormalVector => Start.Direction.IsZeroLength() ? NormalVector : Start.Direction.GetNormal();

        /// <summary>
        /// A pad whose branch comes from below keeps 0 degrees, otherwise it is turned half round.
        /// </summary>
        [XmlIgnore]
        public double RepadRotation => RepadNormalVector.Z < 0 ? 0.0 : Math.PI;
    }

    public partial class PipeRunComponent
    {
        /// <summary>
        /// The two ends differ in bore (a reducer, a swage), so the symbol has a way round.
        /// </summary>
        [XmlIgnore]
        public bool IsAsymmetric => !Start.Diameter.FuzzyEqual(End.Diameter);
    }

    public partial class Pipe
    {
        /// <summary>
        /// The normal of the upright plane through the pipe (its axis across the vertical); zero
        /// for a vertical pipe.
        /// </summary>
        public Vector3d SetFloorNormal()
        {
            Vector3d normal = XAxis.CrossProduct(Vector3d.ZAxis);
            return normal.IsZeroLength() ? normal : normal.GetNormal();
        }
    }

    public partial class ThreePortFitting
    {
        /// <summary>
        /// A tee on an elbow: the run legs (centre to start and to end) turn instead of lying on one line.
        /// </summary>
        [XmlIgnore]
        public bool IsElbowTeed
        {
            get
            {
                Vector3d a = Start.Point - CenterPoint, b = End.Point - CenterPoint;
                return !a.IsZeroLength() && !b.IsZeroLength() && !a.IsParallelTo(b);
            }
        }
    }

    public partial class IsoModel
    {
        /// <summary>
        /// The model's data fields: a row per component with its Id, Type (class as read) and attributes.
        /// </summary>
        [XmlIgnore]
        public DataTable Data { get; private set; }

        public void ResetDataFields()
        {
            var table = new DataTable("DataFields") { CaseSensitive = false };
            table.Columns.Add("Id", typeof(long));
            table.Columns.Add("Type", typeof(string));
            var components = Components.Where(c => c.Model != null).ToList();
            foreach (string key in components.SelectMany(c => c.Model.Attributes.AllKeys).Where(k => k != null).Distinct(StringComparer.OrdinalIgnoreCase))
                if (!table.Columns.Contains(key))
                    table.Columns.Add(key, typeof(string));
            foreach (IsoComponent c in components)
            {
                DataRow row = table.NewRow();
                row["Id"] = c.Id;
                row["Type"] = c.Model.ClassName;
                foreach (string key in c.Model.Attributes.AllKeys.Where(k => k != null && !string.Equals(k, "Id", StringComparison.OrdinalIgnoreCase) && !string.Equals(k, "Type", StringComparison.OrdinalIgnoreCase)))
                    row[key] = c.Model.Attributes[key];
                table.Rows.Add(row);
            }
            Data = table;
        }
    }
}

namespace Autodesk.ProcessPower.Iso.Data
{
    public partial class Connector
    {
        /// <summary>
        /// The length the connector adds to the run it joins: from its start to its end.
        /// </summary>
        [XmlIgnore]
        public double AdditionalLength => Start.Point.DistanceTo(End.Point);
    }

    public partial class Dimension
    {
        /// <summary>
        /// The same measure: the same two points (either way round) and the same value.
        /// </summary>
        public bool IsEqualTo(Dimension other) =>
            other != null && GetType() == other.GetType() && ActualLength.FuzzyEqual(other.ActualLength)
            && ((Start.Point.IsEqualTo(other.Start.Point) && End.Point.IsEqualTo(other.End.Point))
                || (Start.Point.IsEqualTo(other.End.Point) && End.Point.IsEqualTo(other.Start.Point)));
    }

    public partial class IsoModel
    {
        /// <summary>
        /// Gives each leg of the model (building them when there are none) a fitting-connects-to
        /// relation to its members, as the theme passes read them.
        /// </summary>
        public void ReplicateBranches()
        {
            var branches = Find(RelationType.BRANCH).Where(c => c.Representation is Branch).ToList();
            if (branches.Count == 0)
                branches = Branch.BuildBranches(this, ModelType.Representation);
            foreach (IsoComponent branch in branches)
                foreach (IsoComponent member in FindRelatedTo(RelationType.BRANCH, branch).ToList())
                    Relate(RelationType.FittingConnectsTo, branch, member);
        }
    }
}

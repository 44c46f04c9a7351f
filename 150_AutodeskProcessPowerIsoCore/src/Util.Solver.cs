using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso
{
    /// <summary>
    /// The helpers the layout solvers and generators ask: directions, offsets seen in the view, and
    /// what kind of component a component is.
    /// </summary>
    public static partial class Util
    {
        // Directions within this angle of each other count as the same.
        private const double AngleTolerance = 1e-3;

        public static bool FuzzyZero(double value, double tolerance) => Math.Abs(value) < tolerance;

        public static bool FuzzyZeroAngle(double angle) => Math.Abs(angle) < AngleTolerance;

        public static void Swap<T>(ref T a, ref T b)
        {
            T t = a;
            a = b;
            b = t;
        }

        /// <summary>
        /// A direction along none of the world axes.
        /// </summary>
        public static bool IsSkewed(Vector3d direction) => IsSkewed(direction, out bool _);

        /// <summary>
        /// A direction along none of the world axes; is3dSkew when it leaves all three axis planes.
        /// </summary>
        public static bool IsSkewed(Vector3d direction, out bool is3dSkew)
        {
            is3dSkew = false;
            if (direction.IsZeroLength())
                return false;
            Vector3d d = direction.GetNormal();
            int zeros = new[] { d.X, d.Y, d.Z }.Count(v => Math.Abs(v) < AngleTolerance);
            is3dSkew = zeros == 0;
            return zeros < 2;
        }

        public static bool IsApproxParallelTo(Vector3d a, Vector3d b, double tolerance)
        {
            if (a.IsZeroLength() || b.IsZeroLength())
                return false;
            return a.GetNormal().CrossProduct(b.GetNormal()).Length < tolerance;
        }

        public static bool IsApproxPerpendicularTo(Vector3d a, Vector3d b)
        {
            if (a.IsZeroLength() || b.IsZeroLength())
                return false;
            return Math.Abs(a.GetNormal().DotProduct(b.GetNormal())) < AngleTolerance;
        }

        /// <summary>
        /// A vector across the direction in the plane with the given normal.
        /// </summary>
        public static Vector3d GetPerpendicularVector(Vector3d direction, Vector3d normal)
        {
            Vector3d v = normal.CrossProduct(direction);
            return v.IsZeroLength() ? direction.GetPerpendicularVector() : v.GetNormal();
        }

        /// <summary>
        /// The length along the direction that shows as the distance in a drawing seen along the view
        /// direction (a line toward the viewer shows shorter than it is).
        /// </summary>
        public static double Get3dOffsetDistance(double distance, Vector3d direction, Vector3d viewDirection)
        {
            if (direction.IsZeroLength() || viewDirection.IsZeroLength())
                return distance;
            Vector3d d = direction.GetNormal(), v = viewDirection.GetNormal();
            double shown = (d - v * d.DotProduct(v)).Length;
            return shown < AngleTolerance ? distance : distance / shown;
        }

        /// <summary>
        /// The vector along the direction that shows as the distance in the drawing.
        /// </summary>
        public static Vector3d Get3dOffset(double distance, Vector3d direction, Vector3d viewDirection)
        {
            if (direction.IsZeroLength())
                return direction;
            return direction.GetNormal() * Get3dOffsetDistance(distance, direction, viewDirection);
        }

        public static bool IsApproxOn(LinearEntity3d line, Point3d point) => line.GetDistanceTo(point) <= Tolerance.Global.EqualPoint + 1e-6;

        /// <summary>
        /// A measurement written in the named units style (a plain number when there is no such style).
        /// scale applies the style's scale; an angle (in radians) is written in degrees.
        /// </summary>
        public static string FormatMeasurement(IsoUnitsConfig units, double value, string styleName, bool isMetric, bool scale, SymbolService symbols, bool isAngle)
        {
            if (isAngle)
                value = value * 180 / Math.PI;
            IsoUnitsStyle style = units?.FindStyle(styleName, isMetric);
            return style == null ? value.ToString(isMetric || isAngle ? "F0" : "F2", System.Globalization.CultureInfo.InvariantCulture) : style.Format(value, scale);
        }

        public static string FormatMeasurement(IsoUnitsConfig units, double value, string styleName, bool scale, SymbolService symbols, bool stripZeros, bool isMetric, bool isAngle)
        {
            string text = FormatMeasurement(units, value, styleName, isMetric, scale, symbols, isAngle);
            return stripZeros && text.Contains(".") ? text.TrimEnd('0').TrimEnd('.') : text;
        }

        /// <summary>
        /// A measurement of the kind in the style the kind takes in the model's units.
        /// </summary>
        public static string FormatMeasurement(double value, MeasurementType type, IsoUnitsConfig units, MeasurementSystems systems, SymbolService symbols)
        {
            bool isMetric = systems[type].IsMetric;
            return FormatMeasurement(units, value, units?[type][isMetric], isMetric, true, symbols, type == MeasurementType.Angle);
        }

        /// <summary>
        /// The model's property values (its pipeline attributes, else its global ones; LineNumber is the
        /// line number) joined by '-'; the line number when none is named or none has a value. Made fit
        /// for a file name when asked.
        /// </summary>
        public static string GetModelPropertyComposition(IsoModel model, IEnumerable<Config.IsoModelPropertyInName> properties, bool forFileName)
        {
            // each value is followed by its property's delimiter ("-" when it has none), the last one by nothing
            var values = (properties ?? Enumerable.Empty<Config.IsoModelPropertyInName>())
                .Select(p => new { Value = p.Name == "LineNumber" ? model.LineNumber : model.PipelienReferenceAttributes[p.Name] ?? model.GlobalAttributes[p.Name], Delimiter = p.Delimiter ?? "-" })
                .Where(v => !string.IsNullOrEmpty(v.Value)).ToList();
            string name = values.Count > 0 ? string.Concat(values.Select((v, i) => i < values.Count - 1 ? v.Value + v.Delimiter : v.Value)) : model.LineNumber ?? string.Empty;
            return forFileName ? RemoveInvalidFileNameChars(name) : name;
        }

        /// <summary>
        /// The drawing file's name: the configured model properties, with the sheet's number (from 1)
        /// when the line takes several sheets.
        /// </summary>
        public static string GenerateFileName(IsoModel model, uint index = 0)
        {
            string name = GetModelPropertyComposition(model, model.Controller?.Config?.Settings?.FileNameFormat?.PrefixModelProperties, true);
            return index > 0 ? string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}_{1:000}", name, index) : name;
        }

        /// <summary>
        /// The drawing's name: the line with its sheet number when it has one.
        /// </summary>
        public static string GenerateDrawingName(IsoModel model, uint index = 0)
        {
            string name = GetModelPropertyComposition(model, model.Controller?.Config?.Settings?.FileNameFormat?.PrefixModelProperties, false);
            return index > 0 ? name + "-" + index.ToString(System.Globalization.CultureInfo.InvariantCulture) : name;
        }

        /// <summary>
        /// The model's branches that have a length to dimension.
        /// </summary>
        public static List<IsoComponent> GetBranchesToDimension(IsoModel model) =>
            model.Find(RelationType.BRANCH).Where(b => (b.Representation ?? b.Model) is Branch branch && branch.Components.Any(c => !c.IsPointComponent())).ToList();

        /// <summary>
        /// A skew lying level: along no axis, with no rise.
        /// </summary>
        public static bool HasSkewOnXYPlane(Vector3d direction) =>
            IsSkewed(direction) && Math.Abs(direction.GetNormal().Z) < AngleTolerance;

        public static bool IsHorizontalSkew(Component branch) => branch != null && HasSkewOnXYPlane(branch.XAxis);

        /// <summary>
        /// A run that rises gently: its angle to the level is above nothing and at most the configured
        /// largest slope angle (degrees, by default the skew settings' default).
        /// </summary>
        public static bool IsSlope(Component branch)
        {
            double radian = 0, ratio = 0;
            return IsSlope(branch, new IsoSkewConfig().MaxSlopeAngle, 0, ref radian, ref ratio);
        }

        /// <summary>
        /// A run rising at most maxAngle degrees and at least minRatio (rise over run); slopeRadian and
        /// slopeRatio give its slope.
        /// </summary>
        public static bool IsSlope(Component branch, double maxAngle, double minRatio, ref double slopeRadian, ref double slopeRatio)
        {
            if (branch == null || branch.XAxis.IsZeroLength())
                return false;
            Vector3d x = branch.XAxis.GetNormal();
            double run = Math.Sqrt(x.X * x.X + x.Y * x.Y);
            if (run < AngleTolerance || Math.Abs(x.Z) < AngleTolerance)
                return false;
            double angle = Math.Atan2(Math.Abs(x.Z), run);
            if (angle * 180 / Math.PI > maxAngle + 1e-9 || Math.Abs(x.Z) / run < minRatio)
                return false;
            slopeRadian = angle;
            slopeRatio = Math.Abs(x.Z) / run;
            return true;
        }

        /// <summary>
        /// A fitting turning or branching the run in one plane (elbow, tee).
        /// </summary>
        public static bool IsPlanarComponent(Component component) =>
            (component is Elbow || component is ThreePortFitting) && !component.IsPointComponent();

        public static bool IsCap(Component component) => ClassStartsWith(component, "CAP");

        public static bool IsPlug(Component component) => ClassStartsWith(component, "PLUG");

        public static bool IsFloor(Component component) => ClassStartsWith(component, "FLOOR");

        public static bool IsStubEnd(Component component) => ClassStartsWith(component, "STUB-END");

        /// <summary>
        /// An elbow with ends of two sizes.
        /// </summary>
        public static bool IsElbowReducing(Component component) =>
            component is Elbow && (ClassStartsWith(component, "ELBOW-REDUCING") || !FuzzyEqual(component.Start.Diameter, component.End.Diameter));

        /// <summary>
        /// A flange with ends of two sizes.
        /// </summary>
        public static bool IsReduceFlange(Component component) =>
            IsFlange(component) && (ClassStartsWith(component, "FLANGE-REDUCING") || !FuzzyEqual(component.Start.Diameter, component.End.Diameter));

        public static bool IsReduceFlange(IsoComponent component) => component != null && IsReduceFlange(component.Model);

        /// <summary>
        /// A component with a flanged end (flanges included).
        /// </summary>
        public static bool IsFlangedComponent(Component component) => component != null && component.ConnectionPoints.Any(IsFlangeConnectionType);

        /// <summary>
        /// The straight line of the component between the two points the end point types name; none
        /// when either is not a point of it.
        /// </summary>
        public static LinearEntity3d GetComponentSegment(Component component, EndPointType from, EndPointType to)
        {
            if (component == null || !component.TryGetEndPoint(from, out Point3d a) || !component.TryGetEndPoint(to, out Point3d b) || a.IsEqualTo(b))
                return null;
            return new LineSegment3d(a, b);
        }

        /// <summary>
        /// A message the PCF places on the run (MESSAGE-SQUARE, MESSAGE-ROUND ...).
        /// </summary>
        public static bool IsMessage(Component component) => ClassStartsWith(component, "MESSAGE");

        public static bool IsEndPositionClosed(Component component) => ClassStartsWith(component, "END-POSITION-CLOSED");

        /// <summary>
        /// An end connection to another pipeline.
        /// </summary>
        public static bool IsEndConnectionPipe(Component component) =>
            component is EndConnection && ClassStartsWith(component, "END-CONNECTION-PIPELINE");

        /// <summary>
        /// The sheet's drawing area (its Drawing areas together), no-draw areas not taken out, less the
        /// left and right margins.
        /// </summary>
        public static Autodesk.AutoCAD.DatabaseServices.Extents3d GetDrawingAreaExtentsWithoutRestriction(IsoViewConfig view, double rightMargin, double leftMargin)
        {
            var areas = (view?.TitleBlockArea?.DrawingAreas ?? Enumerable.Empty<IsoTitleBlockArea>()).Where(a => a.AreaType == AreaType.Drawing).ToList();
            if (areas.Count == 0)
                return new Autodesk.AutoCAD.DatabaseServices.Extents3d();
            double minX = areas.Min(a => a.Extents.MinPoint.X), minY = areas.Min(a => a.Extents.MinPoint.Y);
            double maxX = areas.Max(a => a.Extents.MaxPoint.X), maxY = areas.Max(a => a.Extents.MaxPoint.Y);
            return new Autodesk.AutoCAD.DatabaseServices.Extents3d(new Point3d(minX + leftMargin, minY, 0), new Point3d(maxX - rightMargin, maxY, 0));
        }

        /// <summary>
        /// The kinds of end point of the component lying at the point (start, end, middle, centre).
        /// </summary>
        public static IEnumerable<EndPointType> GetEndPointType(Component component, Point3d point)
        {
            foreach (EndPointType type in new[] { EndPointType.Start, EndPointType.End, EndPointType.Middle, EndPointType.Origin })
                if (component.TryGetEndPoint(type, out Point3d p) && p.IsEqualTo(point))
                    yield return type;
        }

        /// <summary>
        /// The straight parts of the component: centre to each connection point for a fitting that
        /// turns or branches the run, else start to end.
        /// </summary>
        public static List<LinearEntity3d> GetComponentSegments(Component component)
        {
            var segments = new List<LinearEntity3d>();
            if (component is Elbow || component is ThreePortFitting)
            {
                foreach (Point3d p in component.GetConnectionPoints().Where(p => !p.IsEqualTo(component.CenterPoint)))
                    segments.Add(new LineSegment3d(component.CenterPoint, p));
            }
            else if (!component.IsPointComponent())
                segments.Add(new LineSegment3d(component.Start.Point, component.End.Point));
            return segments;
        }

        /// <summary>
        /// The largest elbow of the model as drawn, in drawing units (the resize limits are multiples
        /// of it): its symbol at its theme's scale, else (no symbol) its centre to its farthest end.
        /// </summary>
        public static double GetElbowSize(IsoModel model) =>
            model.Components.Where(c => (c.Representation ?? c.Model) is Elbow).Select(c => GetElbowSize(model, c)).DefaultIfEmpty(0).Max();

        private static double GetElbowSize(IsoModel model, IsoComponent component)
        {
            var elbow = (Elbow)(component.Representation ?? component.Model);
            var symbol = model.Controller == null ? Autodesk.AutoCAD.DatabaseServices.ObjectId.Null : model.Controller.Symbol.FindBlock(elbow.SymbolName, true);
            if (symbol.IsNull)
                return elbow.GetConnectionPoints().Max(p => p.DistanceTo(elbow.CenterPoint));
            Autodesk.AutoCAD.DatabaseServices.Extents3d e = model.Controller.Symbol.GetBlockExtents(symbol, elbow);
            return Math.Max(e.MaxPoint.X - e.MinPoint.X, e.MaxPoint.Y - e.MinPoint.Y) * (component.Config?.Symbols?.Scale ?? 1);
        }

        /// <summary>
        /// Reads the XML file written by Serialize.
        /// </summary>
        public static T Deserialize<T>(string path)
        {
            using (var stream = System.IO.File.OpenRead(path))
                return (T)new System.Xml.Serialization.XmlSerializer(typeof(T)).Deserialize(stream);
        }

        public static bool IsWeld(Component component) => component != null && component.IsWeld();

        public static bool IsGasket(Component component) => component != null && component.IsGasket();

        public static bool IsBolt(Component component) => component != null && component.IsBolt();

        public static bool IsPointComponent(Component component) => component != null && component.IsPointComponent();

        public static bool IsConnector(Component component) => component is Connector;

        public static bool IsFlange(Component component) => component is IFlange || ClassStartsWith(component, "FLANGE");

        public static bool IsSupport(Component component) => ClassStartsWith(component, "SUPPORT");

        public static bool IsReinforcementPad(Component component) => component != null && component.IsReinforcementPad();

        /// <summary>
        /// A flanged end: connection type FL.
        /// </summary>
        public static bool IsFlangeConnectionType(string connectionType) =>
            string.Equals((connectionType ?? string.Empty).Trim(), "FL", StringComparison.OrdinalIgnoreCase);

        public static bool IsFlangeConnectionType(IsoPoint3d point) => IsFlangeConnectionType(point.ConnectionType);

        /// <summary>
        /// A pipe run component, not a flange itself, with a flanged end.
        /// </summary>
        public static bool IsFlangedPipeRunComponent(Component component) =>
            component is PipeRunComponent && !IsFlange(component) && component.ConnectionPoints.Any(IsFlangeConnectionType);

        public static bool IsReferenceDimensionStuff(Component component) => component is ReferenceDimensionComponent;

        /// <summary>
        /// A connection point of a kind that screws into or over its neighbour.
        /// </summary>
        public static bool IsMaleOrFemaleEndType(IsoPoint3d point) =>
            (point.ConnectionType ?? string.Empty).IndexOf("MALE", StringComparison.OrdinalIgnoreCase) >= 0;

        /// <summary>
        /// A connection point added to a component where another joins it along its length (not its
        /// start, end or branch points).
        /// </summary>
        public static bool IsDynamicPoint(string pointName) =>
            !string.IsNullOrEmpty(pointName) && pointName != Component.StartName && pointName != Component.EndName
            && pointName != ThreePortFitting.Branch1Name && pointName != FourPortFitting.Branch2Name;

        /// <summary>
        /// A weld joining a branch onto the side of a pipe: it lies on a pipe of the model between the
        /// pipe's ends.
        /// </summary>
        public static bool IsTapWeld(Component weld, IsoModel model, ModelType type = ModelType.Model)
        {
            if (!IsWeld(weld) || model == null)
                return false;
            Point3d p = weld.Start.Point;
            return model.Components.Select(c => c[type]).OfType<Pipe>().Any(pipe =>
                !p.IsEqualTo(pipe.Start.Point) && !p.IsEqualTo(pipe.End.Point)
                && Math.Abs(p.DistanceTo(pipe.Start.Point) + p.DistanceTo(pipe.End.Point) - pipe.Length) <= Tolerance.Global.EqualPoint + 1e-9);
        }

        public static bool IsTapWeld(IsoComponent weld, IsoModel model) => weld != null && IsTapWeld(weld.Model, model);

        /// <summary>
        /// Turns a component end for end, with the point names of its connections.
        /// </summary>
        public static void SwapStartEndPoints(Component component, IsoModel model)
        {
            component.SwapStartEndPoints();
            IsoComponent iso = model?.Components.FirstOrDefault(c => c.Model == component || c.Representation == component);
            if (iso == null)
                return;
            foreach (Connection<IsoComponent> c in model.FindRelations(RelationType.Connect, iso).OfType<Connection<IsoComponent>>())
            {
                if (c.Source == iso)
                    c.SourcePointName = Swapped(c.SourcePointName);
                else
                    c.TargetPointName = Swapped(c.TargetPointName);
            }
        }

        public static void SwapStartEndPoints(IsoComponent component, IsoModel model) => SwapStartEndPoints(component.Model, model);

        /// <summary>
        /// The iso component holding the component in the model type, else in the other one.
        /// </summary>
        public static IsoComponent GetIsoComponent(IsoModel model, Component component, ModelType type)
        {
            return model.Components.FirstOrDefault(c => c[type] == component) ?? GetIsoComponent(model, component);
        }

        private static string Swapped(string name) =>
            name == Component.StartName ? Component.EndName : name == Component.EndName ? Component.StartName : name;

        private static bool ClassStartsWith(Component component, string name) =>
            component?.ClassName != null && component.ClassName.StartsWith(name, StringComparison.OrdinalIgnoreCase);
    }
}

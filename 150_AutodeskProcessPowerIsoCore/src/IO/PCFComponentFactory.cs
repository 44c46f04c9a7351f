/*
 * Turns one parsed PCF block into a typed component, or returns null when the block has neither
 * END-POINT nor CO-ORDS lines. The header picks the component class, and the END-POINT lines (or
 * the single CO-ORDS point) give its start and end. The centre comes from CENTRE-POINT, then
 * CO-ORDS, then the midpoint of the ends, and missing branch points fall back to that centre.
 * Directions are set last, once every point is known, and CreatedCount counts the components made
 * since Init.
 */
using System;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.IO
{
    /// <summary>
    /// Makes the component a PCF block describes: its class from the block's header, its end
    /// points (END-POINT lines, or CO-ORDS for point components), centre and branch points, the
    /// attributes, the item code and the block's text.
    /// </summary>
    public class PCFComponentFactory
    {
        /// <summary>
        /// The number of components made since Init.
        /// </summary>
        public int CreatedCount { get; private set; }

        public void Init()
        {
            CreatedCount = 0;
        }

        /// <summary>
        /// The component of the block, or null for a block that is no component (headers,
        /// materials, item codes).
        /// </summary>
        public Component CreateComponent(PCFBlock block)
        {
            if (block == null)
                throw new ArgumentNullException(nameof(block));

            string[] ends = block.Attributes.GetValues("END-POINT") ?? new string[0];
            double[] coords = block.Coordinate;
            // Blocks with no position at all are skipped without being counted. This test runs
            // before the class choice, so an unknown header that has points still becomes a plain
            // Fitting.
            if (ends.Length == 0 && coords == null)
                return null;

            // The empty-string fallback keeps NewComponent's StartsWith calls from failing on a
            // null header; such a block falls through to a generic Fitting.
            Component component = NewComponent(block.HeaderName ?? string.Empty);
            component.ClassName = block.HeaderName;
            component.OrigClassName = block.HeaderName;
            component.Attributes = new AttributeDictionary(block.Attributes);
            component.BlockText = block.ToText();

            if (ends.Length > 0)
            {
                component.Start = ParseIsoPoint(Component.StartName, ends[0]);
                // With only one END-POINT line, End repeats Start. With no centre line either, the
                // centre is that same point, so both directions come out zero length.
                component.End = ParseIsoPoint(Component.EndName, ends.Length > 1 ? ends[1] : ends[0]);
            }
            else
            {
                // A point component gets its start and end at the same place, with bore 0 and no
                // connection type. The reader's Connect skips zero-bore points unless the
                // component is an EndConnection.
                component.Start = new IsoPoint3d(Component.StartName, new Point3d(coords), 0, null);
                component.End = new IsoPoint3d(Component.EndName, new Point3d(coords), 0, null);
            }

            // Example: with no CENTRE-POINT or CO-ORDS, a start of (0,0,0) and an end of (100,0,0)
            // give a centre of (50,0,0).
            double[] center = block.CenterPoint ?? coords;
            component.CenterPoint = center != null
                ? new Point3d(center)
                : component.Start.Point + (component.End.Point - component.Start.Point) * 0.5;

            // These branch steps must follow the centre assignment, because a missing
            // BRANCH1-POINT or BRANCH2-POINT defaults to the centre.
            if (component is ThreePortFitting threePort)
            {
                string branch = block.Attributes.GetValues("BRANCH1-POINT")?.FirstOrDefault();
                threePort.Branch1 = branch != null ? ParseIsoPoint(ThreePortFitting.Branch1Name, branch) : new IsoPoint3d(ThreePortFitting.Branch1Name, component.CenterPoint, 0, null);
            }
            if (component is FourPortFitting fourPort)
            {
                string branch = block.Attributes.GetValues("BRANCH2-POINT")?.FirstOrDefault();
                fourPort.Branch2 = branch != null ? ParseIsoPoint(FourPortFitting.Branch2Name, branch) : new IsoPoint3d(FourPortFitting.Branch2Name, component.CenterPoint, 0, null);
            }
            // The type checks are independent, so a component matching several types receives each
            // of these values.
            if (component is PipeRunComponent run)
                run.Code = block.Attributes["ITEM-CODE"];
            if (component is Fitting fitting)
                fitting.SymbolName = block.Attributes["SKEY"];
            if (component is AnnotationText text)
                text.Content = block.Attributes["TEXT"] ?? block.HeaderValue;

            // This step runs last because the directions depend on the start, end, centre and
            // branch points.
            SetDirections(component);
            CreatedCount++;
            return component;
        }

        /// <summary>
        /// Exact header names are matched first, then the prefix tests in order; any other header
        /// yields a generic Fitting.
        /// </summary>
        private static Component NewComponent(string header)
        {
            switch (header)
            {
                case "PIPE":
                case "PIPE-FIXED":
                    return new Pipe();
                case "ELBOW":
                    return new Elbow();
                case "BEND":
                    return new BendComponent();
                case "TEE":
                case "TEE-SET-ON":
                case "TEE-STUB":
                case "OLET":
                    return new ThreePortFitting();
                case "VALVE-ANGLE":
                    return new AngleValveBody();
                case "VALVE-3WAY":
                case "INSTRUMENT-ANGLE":
                case "INSTRUMENT-3WAY":
                    return new ThreePortFitting();
                case "CROSS":
                case "VALVE-4WAY":
                    return new FourPortFitting();
                case "FLANGE":
                case "FLANGE-BLIND":
                    return new Flange();
                case "BOLT":
                    return new Bolt();
                case "VALVE-MULTIWAY":
                    return new MultiPortValve();
                case "REDUCER-CONCENTRIC":
                case "REDUCER-ECCENTRIC":
                    return new Reducer();
            }
            if (header.StartsWith("END-CONNECTION", StringComparison.Ordinal) || header.StartsWith("END-POSITION", StringComparison.Ordinal))
                return new EndConnection();
            if (header.StartsWith("MESSAGE", StringComparison.Ordinal))
                return new AnnotationText();
            if (header.StartsWith("CONNECTOR", StringComparison.Ordinal))
                return new Connector();
            if (header.StartsWith("ANCI", StringComparison.Ordinal))
                return new AnchorFitting();
            return new Fitting();
        }

        /// <summary>
        /// "x y z [bore [connection type]]".
        /// </summary>
        private static IsoPoint3d ParseIsoPoint(string name, string value)
        {
            string[] fields = PCFBlock.Fields(value);
            // A point that doesn't parse becomes the origin instead of failing. An unreadable bore
            // stays 0, because TryParse writes 0 on failure. Example: "10 20 30 150 BW" gives
            // (10,20,30), bore 150 and connection type "BW".
            double[] point = PCFBlock.ParsePoint(value) ?? new double[3];
            double bore = 0;
            if (fields.Length > 3)
                double.TryParse(fields[3], NumberStyles.Float, CultureInfo.InvariantCulture, out bore);
            return new IsoPoint3d(name, new Point3d(point), bore, fields.Length > 4 ? fields[4] : null);
        }

        /// <summary>
        /// Each connection point faces away from the centre; with the centre on the point, away from the other end.
        /// </summary>
        private static void SetDirections(Component component)
        {
            component.Start.Direction = Away(component.Start.Point, component.CenterPoint, component.End.Point);
            component.End.Direction = Away(component.End.Point, component.CenterPoint, component.Start.Point);
            if (component is ThreePortFitting threePort)
                threePort.Branch1.Direction = Away(threePort.Branch1.Point, component.CenterPoint, component.CenterPoint);
            if (component is FourPortFitting fourPort)
                fourPort.Branch2.Direction = Away(fourPort.Branch2.Point, component.CenterPoint, component.CenterPoint);
        }

        private static Vector3d Away(Point3d point, Point3d center, Point3d other)
        {
            Vector3d direction = point - center;
            // Example: with a start of (0,0,0), an end of (100,0,0) and a centre of (50,0,0), the
            // start faces (-1,0,0) and the end faces (1,0,0). The fallback only matters when the
            // point sits on the centre.
            if (direction.IsZeroLength())
                direction = point - other;
            // A zero-length vector is returned unnormalized, so callers can receive a zero
            // direction.
            return direction.IsZeroLength() ? direction : direction.GetNormal();
        }
    }
}

/*
 * Turns insulation components into drawing entities for isometric output. Init registers
 * CreateInsulation as an entity creator. Each call skips filtered-out insulation, corrects its
 * layer, and gives the shared FlattenUtil the current settings. Insulation attached to a plain
 * R1_5 elbow is drawn tangent-style: its segments are sorted into four groups around the elbow and
 * cut where they meet rays through points placed by the ratio from GetDistanceVsAxis. The cut
 * pieces are then joined by cubic Bezier splines. All other insulation becomes one two-point
 * polyline per drawable segment.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Component = Autodesk.ProcessPower.Iso.Data.Component;
namespace Autodesk.ProcessPower.Iso.Factory
{
    class InsulationFactory : DynamicEntityFactory
    {
        /// <summary>
        /// Shared flattener. Its Config is reset from Controller settings at the start of every
        /// CreateInsulation call, and it is terminated along with this factory.
        /// </summary>
        private FlattenUtil _flatten;

        public InsulationFactory(Controller controller) : base(controller)
        {
            _flatten = new FlattenUtil(_log);
        }

        public override void Init()
        {
            base.Init();

            // add the factory methods we define here: that typically will be ones not defined in Base
            EntityCreators.Add(CreateInsulation);
        }

        /// <summary>
        /// Tears down the base first, then the flattener created in the constructor.
        /// </summary>
        public override void Terminate()
        {
            base.Terminate();
            _flatten.Terminate();
        }

        /// <summary>
        /// Returns an empty list for filtered-out insulation. The cast throws for any component
        /// that is not Insulation.
        /// </summary>
        [ComponentType(typeof(Insulation))]
        protected virtual List<DrawingEntity> CreateInsulation(Component component)
        {
            var insulation = (Insulation)component;
            var list = new List<DrawingEntity>();

            if (insulation.IsFilterOut) return list;

            insulation.CorrectLayerName(Controller.Config.Settings.DefaultTheme.Insulation);
            // Set here so the round-elbow path flattens elbow points with the current settings.
            _flatten.Config = Controller.Config.Settings;
            if (IsInsulationForRoundElbow(insulation))
            {
                CreateInsulationForRoundElbow(insulation, list);
            }
            else
            {
                // A segment is drawn only if its flattened length is not fuzzy-zero, it is not
                // marked Opposite, it has a layer name, and it is not for a stub-in.
                list.AddRange(insulation.Segs.Where(seg => !Util.FuzzyZero((seg.FlattenedPointEnd - seg.FlattenedPointStart).Length) && !seg.Opposite && seg.LayerName != null && !seg.IsForStubIn)
                    .Select(seg => (GetSegmentPolyline(insulation, seg.FlattenedPointStart, seg.FlattenedPointEnd, seg.LayerName))));
            }
            return list;
        }

        /// <summary>
        /// Wraps a two-vertex polyline from start to end, with zero bulge and width, in a
        /// ModelEntity on the given layer.
        /// </summary>
        private ModelEntity GetSegmentPolyline(Insulation insulation, Point2d start, Point2d end, string layerName)
        {
            var polyline = new Polyline();
            polyline.AddVertexAt(polyline.NumberOfVertices, start, 0, 0, 0);
            polyline.AddVertexAt(polyline.NumberOfVertices, end, 0, 0, 0);
            return new ModelEntity(insulation, polyline) { LayerName = layerName };
        }

        /// <summary>
        /// True only when the attached component is an IsoComponent whose Model is an Elbow with
        /// the R1_5 corner representation that is not a three- or four-port fitting.
        /// </summary>
        private bool IsInsulationForRoundElbow(Insulation insulation)
        {
            var comp = insulation.AttachedComponent as IsoComponent;
            if (comp == null) return false;
            var elbow = comp.Model as Elbow;
            if (elbow == null) return false;
            if (elbow is FourPortFitting || elbow is ThreePortFitting) return false;
            return elbow.CornerType == BendElbowRepresentation.R1_5;
        }

        /// <summary>
        /// This method created insulation segment(s) along tangent method for a piece of insulation before/after the round elbow it belongs to.
        /// </summary>
        /// <param name="insulation">Insulation before/after a round elbow.</param>
        /// <param name="entities">List of entities for entire insulation.</param>
        protected void CreateInsulationForRoundElbow(Insulation insulation, List<DrawingEntity> entities)
        {
            // Reads the attached component's Representation, not its Model as the check above
            // does. Without an elbow that has a symbol name, nothing is added.
            var comp = insulation.AttachedComponent;
            if (comp == null) return;
            var db_elbow = comp.Representation as Elbow;
            if (db_elbow == null || string.IsNullOrEmpty(db_elbow.SymbolName)) return;
            // Ratio that places the tangent rays along each leg; it is 1.0 when the symbol
            // supplies none.
            double distance = GetDistanceVsAxis(db_elbow);

            IList<Insulation.InsulationSegment> segs = insulation.Segs;
            Insulation.InsulationSegment segStart1 = null; //starts from arc start point
            Insulation.InsulationSegment segStart2 = null; //starts from arc start point
            Insulation.InsulationSegment segEnd1 = null; //starts from arc end point
            Insulation.InsulationSegment segEnd2 = null; //starts from arc end point
            Point2d elbowBep = _flatten.GetXY2D(db_elbow.Start.Point);
            Point2d elbowEep = _flatten.GetXY2D(db_elbow.End.Point);
            Point2d elbowCP = _flatten.GetXY2D(db_elbow.Center.Point);
            // Segments whose original start matches the elbow start are start segments; all others
            // are end segments. Each group is split by which side of its leg line (start point to
            // center, or center to end point) the segment's flattened start lies on, compared with
            // the opposite elbow end point.
            foreach (var seg in segs)
            {
                if (Vector3dEquals(seg.OriginalPointStart, (Point3d)db_elbow.Start))
                {
                    if (IsSameSide(elbowBep, elbowCP, seg.FlattenedPointStart, elbowEep))
                        segStart1 = seg;
                    else
                        segStart2 = seg;
                }
                else
                {
                    // End segments are compared against the elbow start, so segEnd2 lies on the
                    // same side as segStart1, and segEnd1 pairs with segStart2.
                    if (IsSameSide(elbowCP, elbowEep, seg.FlattenedPointStart, elbowBep))
                        segEnd2 = seg;
                    else
                        segEnd1 = seg;
                }
            }

            // The leg vectors are not normalized, so distance acts as a fraction of leg length.
            // With the default 1.0, bep and eep both land on the center point. With 0.5, start
            // (0,0) and center (4,0), bep is (2,0).
            var dimLine = elbowBep.GetVectorTo(elbowCP);
            var dimLineEnd = elbowCP.GetVectorTo(elbowEep);
            Point2d bep = elbowBep + dimLine * distance;
            Point2d eep = elbowEep - dimLineEnd * distance;

            bool intersectionFound1 = false, beyondStart1 = false;
            bool intersectionFound2 = false, beyondStart2 = false;
            Autodesk.AutoCAD.Geometry.Point2d intersection1 = new Point2d(), intersection2 = new Point2d();

            // First pair: segStart1 is cut by a ray from bep parallel to the outgoing leg. If
            // there is no cut, the whole segment is drawn straight.
            if (!Util.FuzzyZero((segStart1.FlattenedPointEnd - segStart1.FlattenedPointStart).Length) && !segStart1.Opposite && !string.IsNullOrEmpty(segStart1.LayerName))
            {
                intersectionFound1 = GetIntersection(segStart1.FlattenedPointStart, segStart1.FlattenedPointEnd, bep, dimLineEnd, out intersection1, out beyondStart1);
                if (!intersectionFound1)
                    entities.Add(GetSegmentPolyline(insulation,
                        segStart1.FlattenedPointStart, segStart1.FlattenedPointEnd, segStart1.LayerName));
            }

            if (!Util.FuzzyZero((segEnd2.FlattenedPointEnd - segEnd2.FlattenedPointStart).Length) && !segEnd2.Opposite && !string.IsNullOrEmpty(segEnd2.LayerName))
            {
                // The arguments are swapped, so the ray runs from segEnd2's flattened start
                // through its end, and beyondStart2 means the cut lies past that end.
                intersectionFound2 = GetIntersection(segEnd2.FlattenedPointEnd, segEnd2.FlattenedPointStart, eep, -dimLine, out intersection2, out beyondStart2);
                if (!intersectionFound2)
                    entities.Add(GetSegmentPolyline(insulation,
                        segEnd2.FlattenedPointStart, segEnd2.FlattenedPointEnd, segEnd2.LayerName));
            }

            // The corner is rebuilt only when both cuts exist. segStart1 is kept from its start to
            // the cut and segEnd2 from the cut to its end. A cut beyond its segment drops that
            // straight piece, and the curve ends at the segment point instead.
            if (intersectionFound1 && intersectionFound2)
            {
                if (!beyondStart1 && !string.IsNullOrEmpty(segStart1.LayerName)) entities.Add(GetSegmentPolyline(insulation,
                       segStart1.FlattenedPointStart, intersection1, segStart1.LayerName));
                else intersection1 = segStart1.FlattenedPointStart;
                if (!beyondStart2 && !string.IsNullOrEmpty(segEnd2.LayerName)) entities.Add(GetSegmentPolyline(insulation,
                        intersection2, segEnd2.FlattenedPointEnd, segEnd2.LayerName));
                else intersection2 = segEnd2.FlattenedPointEnd; 
                // One cubic Bezier from intersection1 to intersection2. Both inner control points
                // sit on segStart1's end, which pulls the curve toward that corner.
                if (!string.IsNullOrEmpty(segStart1.LayerName))
                    entities.Add(GetCurve(new Point3d(intersection1.X, intersection1.Y, 0), new Point3d(segStart1.FlattenedPointEnd.X, segStart1.FlattenedPointEnd.Y, 0),
                        new Point3d(segStart1.FlattenedPointEnd.X, segStart1.FlattenedPointEnd.Y, 0), new Point3d(intersection2.X, intersection2.Y, 0), insulation, segStart1.LayerName));
            }

            bool intersectionFound3 = false, intersectionFound4 = false;
            bool beyondStart3 = false, beyondStart4 = false;
            Autodesk.AutoCAD.Geometry.Point2d intersection3 = new Point2d(), intersection4 = new Point2d();

            // Second pair: mirrors the first on the other side, with both ray directions reversed.
            if (!Util.FuzzyZero((segStart2.FlattenedPointEnd - segStart2.FlattenedPointStart).Length) && !segStart2.Opposite && !string.IsNullOrEmpty(segStart2.LayerName))
            {
                intersectionFound3 = GetIntersection(segStart2.FlattenedPointStart, segStart2.FlattenedPointEnd, bep, -dimLineEnd, out intersection3, out beyondStart3);
                if (!intersectionFound3)
                    entities.Add(GetSegmentPolyline(insulation,
                        segStart2.FlattenedPointStart, segStart2.FlattenedPointEnd, segStart2.LayerName));
            }

            if (!Util.FuzzyZero((segEnd1.FlattenedPointEnd - segEnd1.FlattenedPointStart).Length) && !segEnd1.Opposite && !string.IsNullOrEmpty(segEnd1.LayerName))
            {
                intersectionFound4 = GetIntersection(segEnd1.FlattenedPointEnd, segEnd1.FlattenedPointStart, eep, dimLine, out intersection4, out beyondStart4);
                if (!intersectionFound4)
                    entities.Add(GetSegmentPolyline(insulation,
                        segEnd1.FlattenedPointStart, segEnd1.FlattenedPointEnd, segEnd1.LayerName));
            }

            // Unlike the first pair, a missing layer on segStart2 skips this whole corner, and
            // segEnd1's own layer is used for its straight piece.
            if (intersectionFound3 && intersectionFound4 && !string.IsNullOrEmpty(segStart2.LayerName))
            {
                if (!beyondStart3) 
                    entities.Add(GetSegmentPolyline(insulation,
                        segStart2.FlattenedPointStart, intersection3, segStart2.LayerName));
                else intersection3 = segStart2.FlattenedPointStart; 
                if (!beyondStart4 )
                    entities.Add(GetSegmentPolyline(insulation,
                        intersection4, segEnd1.FlattenedPointEnd, segEnd1.LayerName));
                else intersection4 = segEnd1.FlattenedPointEnd;
                entities.Add(GetCurve(new Point3d(intersection3.X, intersection3.Y, 0), new Point3d(segStart2.FlattenedPointEnd.X, segStart2.FlattenedPointEnd.Y, 0),
                    new Point3d(segStart2.FlattenedPointEnd.X, segStart2.FlattenedPointEnd.Y, 0), new Point3d(intersection4.X, intersection4.Y, 0), insulation, segStart2.LayerName));
            }
        }

        /// <summary>
        /// Compares the signs of two 2D cross products. Both points on the line counts as the same
        /// side; exactly one on the line does not. Example: line (0,0)→(1,0), one (0.5,1) gives -1
        /// and other (2,3) gives -3; the product 3 is positive, so the result is true.
        /// </summary>
        private bool IsSameSide(Point2d start, Point2d end, Point2d one, Point2d other)
        {
            var line = start.GetVectorTo(end);
            var toOne = start.GetVectorTo(one);
            var toOther = start.GetVectorTo(other);

            var left1 = line.Y * toOne.X - line.X * toOne.Y;
            var left2 = line.Y * toOther.X - line.X * toOther.Y;
            if (Util.FuzzyZero(left1)) return Util.FuzzyZero(left2);
            else if (Util.FuzzyZero(left2)) return false;
            return left2 * left1 > 0;
        }

        /// <summary>
        /// Degree 3 with clamped knots 0,0,0,0,1,1,1,1 and four control points gives exactly one
        /// cubic Bezier span. Its ends are tangent to start→midPoint1 and midPoint2→end.
        /// </summary>
        private static ModelEntity GetCurve(Point3d start, Point3d midPoint1, Point3d midPoint2, Point3d end, Insulation insulation, string layerName)
        {
            var curve = new Spline(3, false, false, false,
                new Point3dCollection(new[] { start, midPoint1, midPoint2, end }),
                new DoubleCollection(new[] { 0.0, 0.0, 0.0, 0.0, 1.0, 1.0, 1.0, 1.0 }),
                new DoubleCollection(), 0.0, 0.0);
            return new ModelEntity(insulation, curve) { LayerName = layerName };
        }

        /// <summary>
        /// Intersects the ray from rayOrigin with a ray that starts at end and passes through
        /// start, so a hit may lie past start but never behind end. beyondStart is true when the
        /// hit is farther from end than start is. With no hit, intersection is the origin and false
        /// is returned.
        /// </summary>
        private static bool GetIntersection(Point2d start, Point2d end, Point2d rayOrigin, Vector2d rayDirection, out Point2d intersection, out bool beyondStart)
        {
            beyondStart = false;
            var seg = new Ray2d(end, start);
            var ray = new Ray2d(rayOrigin, rayDirection);
            var intersections = seg.IntersectWith(ray);
            if (intersections == null || intersections.Length == 0)
            {
                intersection = new Point2d();
                return false;
            }
            intersection = intersections[0];
            beyondStart = intersection.GetDistanceTo(end) > start.GetDistanceTo(end);
            return true;
        }

        /// <summary>
        /// Point equality within Util.FuzzyEqual tolerance on each coordinate.
        /// </summary>
        private bool Vector3dEquals(Point3d one, Point3d another)
        {
            return Util.FuzzyEqual(one.X, another.X) && Util.FuzzyEqual(one.Y, another.Y) && Util.FuzzyEqual(one.Z, another.Z);
        }

        /// <summary>
        /// Reads the elbow's dynamic block to get the ratio of its editable distance to the length
        /// of the Port1–CP axis. Any missing piece yields 1.0.
        /// </summary>
        protected double GetDistanceVsAxis(Elbow elbow)
        {
            var defaultRatio = 1.0;
            if (elbow == null || string.IsNullOrEmpty(elbow.SymbolName)) return defaultRatio;

            var db = Database;
            var symbols = Controller.Symbol;
            // Clones the symbol block into the target database when there is one; otherwise it
            // looks the block up.
            ObjectId id = db != null
                ? symbols.CloneBlock(elbow.SymbolName, db, true)
                : symbols.FindBlock(elbow.SymbolName, true);
            if (id.IsNull) return defaultRatio;

            double total = 0;
            var dict = new Dictionary<string, double[]>();
            var pos = elbow.CenterPoint + elbow.Offset;
            var block = new BlockReference(pos, id);
            if (null == block || !block.IsDynamicBlock) return defaultRatio;
            // Distance property names of the form "<part> x" or "<part> y" (case ignored) collect
            // point coordinates for each part. Any other second word is logged.
            using (var props = block.DynamicBlockReferencePropertyCollection)

                foreach (DynamicBlockReferenceProperty prop in props)
                {
                    if (DynamicBlockReferencePropertyUnitsType.Distance == prop.UnitsType)
                    {
                        var name = prop.PropertyName.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                        name = name.Select(p => p.ToLower()).ToArray();
                        if (name.Length == 2)
                        {
                            var part = name[0];
                            var type = name[1];
                            if (!dict.ContainsKey(part))
                                dict.Add(part, new[] { 0.0, 0.0 });
                            if (string.Equals("x", type))
                                dict[part][0] = (double)prop.Value;
                            else if (string.Equals("y", type))
                                dict[part][1] = (double)prop.Value;
                            else
                                _log.MessageFormat(LogLevel.Info, "Symbol '{0}' has an invalid point parameter '{1}={2}'.",
                                     block.Name, prop.PropertyName, prop.Value);
                        }
                        // Every writable distance property overwrites total, so the last one in
                        // collection order wins.
                        if (!prop.ReadOnly)
                            total = (double)prop.Value;
                    }
                }
            if (block != null)
            {
                block.Dispose();
                block = null;
            }
            var part1 = "Port1".ToLower();
            var part2 = "CP".ToLower();
            // Example: Port1 (0,0) and CP (3,4) give an axis of 5, so a total of 2.5 yields 0.5.
            if (total <= 0) return defaultRatio;
            if (!dict.ContainsKey(part1) || !dict.ContainsKey(part2)) return defaultRatio;

            var axis = new Autodesk.AutoCAD.Geometry.Point2d(dict[part1]).GetDistanceTo(new Autodesk.AutoCAD.Geometry.Point2d(dict[part2]));
            if (axis <= 0) return defaultRatio;
            defaultRatio = total / axis;
            return defaultRatio;
        }
    }
}

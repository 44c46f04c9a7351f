using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Solver
{
    /// <summary>
    /// Cuts a model into drawings at points of its pipe run: a point inside a pipe cuts the pipe in
    /// two, a point where components meet parts them there. Each piece of pipe run left joined
    /// becomes a model of its own, with the components related to it.
    /// </summary>
    public class BasicIsoModelSplitter
    {
        public BasicIsoModelSplitter(Controller controller)
        {
            Controller = controller;
            CongestionSplitPointInfos = new List<string>();
        }

        public Controller Controller { get; private set; }

        /// <summary>
        /// The split is made to ease a crowded drawing: each cut is recorded in CongestionSplitPointInfos.
        /// </summary>
        public bool IsCongestionSplit { get; set; }

        /// <summary>
        /// The points cut at (x,y,z), one per cut, in the order made.
        /// </summary>
        public List<string> CongestionSplitPointInfos { get; set; }

        /// <summary>
        /// The break points asked for and the tie-in points found for them on the drawn run, as pairs.
        /// </summary>
        public static List<Point3d[]> BreakPointPairs { get; } = new List<Point3d[]>();

        /// <summary>
        /// The component goes on in another drawing.
        /// </summary>
        public static bool IsContinuationComponent(Component component) => component != null && component.Continuation;

        public static void ClearContinuationAttribute(Component component)
        {
            if (component != null)
                component.Continuation = false;
        }

        /// <summary>
        /// The point lies on the component's straight part, between its ends.
        /// </summary>
        public static bool IsPointOnLineSegment(Component component, Point3d point) =>
            component != null && !component.IsPointComponent() && Inside(component, point);

        /// <summary>
        /// The point of the other (drawn) component lying as far along it as the point lies along the
        /// component; none when the point is not on the component.
        /// </summary>
        public static Point3d? GetPointOnLineSegment(Component component, Point3d point, Component other)
        {
            if (!IsPointOnLineSegment(component, point) || other == null)
                return null;
            double ratio = point.DistanceTo(component.Start.Point) / component.Length;
            return other.Start.Point + (other.End.Point - other.Start.Point) * ratio;
        }

        /// <summary>
        /// Marks an end connection where the run goes on in another drawing as a split mark (on its
        /// model, its drawn symbol or both).
        /// </summary>
        public void CreateSplitMark(IsoModel model, IsoComponent endConnection, IsoModel otherModel, Connection<IsoComponent> connection, bool onModel, bool onRepresentation)
        {
            if (onModel && endConnection.Model is EndConnection m)
                m.SplitMark = true;
            if (onRepresentation && endConnection.Representation is EndConnection r)
                r.SplitMark = true;
        }

        public IEnumerable<IsoModel> Split(IsoModel model, Point3d point) => Split(model, new[] { point });

        /// <summary>
        /// The models the cuts leave (the model itself is left as it was); none when no point lies on
        /// the pipe run.
        /// </summary>
        public IEnumerable<IsoModel> Split(IsoModel model, IEnumerable<Point3d> points)
        {
            if (model == null || points == null)
                return null;
            IsoModel work = model.Clone();
            bool cut = false;
            foreach (Point3d point in points)
            {
                if (!Cut(work, point))
                    continue;
                cut = true;
                if (IsCongestionSplit)
                    CongestionSplitPointInfos.Add(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", point.X, point.Y, point.Z));
            }
            return cut ? Parts(work) : null;
        }

        private static bool Cut(IsoModel model, Point3d point)
        {
            IsoComponent pipe = model.Components.FirstOrDefault(c => c.Model is Pipe p && Inside(p, point));
            if (pipe != null)
            {
                // The pipe ends at the point; a new pipe goes on from it and takes the old end's joints.
                var rest = (Pipe)pipe.Model.Clone();
                rest.Start = new IsoPoint3d(Component.StartName, point, pipe.Model.End.Diameter, pipe.Model.End.ConnectionType);
                pipe.Model.End = new IsoPoint3d(Component.EndName, point, pipe.Model.End.Diameter, pipe.Model.End.ConnectionType);
                pipe.Model.CenterPoint = pipe.Model.Start.Point + (point - pipe.Model.Start.Point) / 2;
                rest.CenterPoint = point + (rest.End.Point - point) / 2;
                var restIso = new IsoComponent(rest) { Config = pipe.Config };
                if (pipe.Representation != null)
                    restIso.Representation = rest.Clone();
                model.Add(restIso);
                foreach (Connection<IsoComponent> joint in model.FindRelations(RelationType.Connect, pipe).OfType<Connection<IsoComponent>>().ToList())
                {
                    bool atEnd = joint.Source == pipe ? joint.SourcePointName == Component.EndName : joint.TargetPointName == Component.EndName;
                    if (!atEnd)
                        continue;
                    model.RemoveRelation(joint);
                    if (joint.Source == pipe)
                        model.Relate(joint.Type, restIso, joint.Target, joint.SourcePointName, joint.TargetPointName);
                    else
                        model.Relate(joint.Type, joint.Source, restIso, joint.SourcePointName, joint.TargetPointName);
                }
                return true;
            }

            // Components meeting at the point are parted there.
            var joints = model.FindRelations(RelationType.Connect).OfType<Connection<IsoComponent>>()
                .Where(j => PointOf(j.Source.Model, j.SourcePointName).IsEqualTo(point)).ToList();
            foreach (Connection<IsoComponent> joint in joints)
                model.RemoveRelation(joint);
            return joints.Count > 0;
        }

        /// <summary>
        /// One model for each piece of pipe run still joined, with the other components related to it.
        /// </summary>
        private List<IsoModel> Parts(IsoModel model)
        {
            var part = new Dictionary<IsoComponent, int>();
            int count = 0;
            foreach (IsoComponent start in model.Components.Where(c => c.Model is PipeRunComponent))
            {
                if (part.ContainsKey(start))
                    continue;
                var queue = new Queue<IsoComponent>(new[] { start });
                part[start] = count;
                while (queue.Count > 0)
                {
                    IsoComponent c = queue.Dequeue();
                    foreach (IsoComponent n in model.FindRelated(RelationType.Connect, c))
                    {
                        if (!part.ContainsKey(n))
                        {
                            part[n] = count;
                            queue.Enqueue(n);
                        }
                    }
                }
                count++;
            }
            foreach (IsoComponent other in model.Components.Where(c => !part.ContainsKey(c)).ToList())
            {
                IsoComponent related = model.FindRelated(RelationType.All & ~RelationType.BRANCH, other).FirstOrDefault(part.ContainsKey);
                if (related != null)
                    part[other] = part[related];
            }

            var models = Enumerable.Range(0, count).Select(i => NewModel(model)).ToList();
            foreach (var pair in part)
                models[pair.Value].Add(pair.Key);
            foreach (Relation<IsoComponent> relation in model.Relations)
            {
                if (part.TryGetValue(relation.Source, out int a) && part.TryGetValue(relation.Target, out int b) && a == b)
                    models[a].AddRelation(relation);
            }
            return models;
        }

        private IsoModel NewModel(IsoModel from)
        {
            return new IsoModel(Controller ?? from.Controller)
            {
                LineNumber = from.LineNumber,
                FileName = from.FileName,
                DrawingName = from.DrawingName,
                Units = from.Units,
                GlobalAttributes = new AttributeDictionary(from.GlobalAttributes),
                PipelienReferenceAttributes = new AttributeDictionary(from.PipelienReferenceAttributes),
                Materials = from.Materials,
                IsSplitModel = true
            };
        }

        private static bool Inside(Component pipe, Point3d point)
        {
            if (point.IsEqualTo(pipe.Start.Point) || point.IsEqualTo(pipe.End.Point))
                return false;
            return System.Math.Abs(point.DistanceTo(pipe.Start.Point) + point.DistanceTo(pipe.End.Point) - pipe.Length) <= Tolerance.Global.EqualPoint + 1e-9;
        }

        private static Point3d PointOf(Component component, string name) =>
            component.ConnectionPoints.FirstOrDefault(p => p.Name == name).Point;
    }
}

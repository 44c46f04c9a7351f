using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using QuickGraph;

namespace Autodesk.ProcessPower.Iso.Solver
{
    /// <summary>
    /// The questions the split solvers ask about where a model may be split and how evenly a split
    /// shares its components out.
    /// </summary>
    public static class SplitterBase
    {
        /// <summary>
        /// The preferred split points the split settings list (a filter each), most preferred first.
        /// </summary>
        public static IEnumerable<PreferredSplitPoint> GetAllPreferredSplitPointFilters(IsoModel model)
        {
            var filters = model?.Controller?.Config?.Settings?.Split?.Auto?.PreferredSplitPoints;
            return (filters ?? Enumerable.Empty<string>()).Where(f => !string.IsNullOrWhiteSpace(f)).Select(f => new PreferredSplitPoint(f)).ToList();
        }

        /// <summary>
        /// Takes out the welds a split left behind: welds joined to fewer than two components.
        /// </summary>
        public static void ProcessWelds(IsoModel model)
        {
            foreach (IsoComponent weld in model.Components.Where(c => Util.IsWeld(c.Model)).ToList())
                if (model.FindRelated(RelationType.Connect, weld).Count() < 2)
                    model.Remove(weld);
        }

        /// <summary>
        /// The model's pipe run: its components joined by their connections.
        /// </summary>
        public static BidirectionalGraph<IsoComponent, Relation<IsoComponent>> GetGraph(IsoModel model)
        {
            if (model == null)
                return null;
            var graph = new BidirectionalGraph<IsoComponent, Relation<IsoComponent>>();
            graph.AddVertexRange(model.Components.Where(c => c.Model is PipeRunComponent));
            foreach (Relation<IsoComponent> joint in model.FindRelations(RelationType.Connect))
                if (graph.ContainsVertex(joint.Source) && graph.ContainsVertex(joint.Target))
                    graph.AddEdge(joint);
            return graph;
        }

        /// <summary>
        /// The point is a connection point of a component of the run or lies on one of its pipes.
        /// </summary>
        public static bool PointInGraph(BidirectionalGraph<IsoComponent, Relation<IsoComponent>> graph, Point3d point)
        {
            return graph.Vertices.Any(c => c.Model.GetConnectionPoints().Any(p => p.IsEqualTo(point))
                || (c.Model is Pipe && BasicIsoModelSplitter.IsPointOnLineSegment(c.Model, point)));
        }

        public static SplitRatio GetSplitRatioWithGivenPoint(IsoModel model, Point3d point, List<Point3d> otherSplitPoints, int minComponents)
        {
            return GetSplitRatioWithCombinedPoints(model, new[] { point }, false, null, minComponents);
        }

        /// <summary>
        /// How evenly a split at the points shares out the pipe run components: the smallest part
        /// against the largest; 0 when the split makes no parts or a part with fewer than minComponents.
        /// </summary>
        public static SplitRatio GetSplitRatioWithCombinedPoints(IsoModel model, IEnumerable<Point3d> points, bool isModelInLoops, HashSet<IsoComponent> componentsInLoops, int minComponents)
        {
            IEnumerable<IsoModel> parts = new BasicIsoModelSplitter(model.Controller).Split(model, points);
            if (parts == null || parts.Count() < 2)
                return new SplitRatio(0);
            int[] sizes = parts.Select(m => m.Components.Count(c => c.Model is PipeRunComponent)).ToArray();
            if (sizes.Min() < minComponents || sizes.Max() == 0)
                return new SplitRatio(0);
            return new SplitRatio((double)sizes.Min() / sizes.Max());
        }

        /// <summary>
        /// Every choice of count points from the points.
        /// </summary>
        public static IEnumerable<IEnumerable<Point3d>> GetSplitPointsCombinations(IsoModel model, int count, List<Point3d> points)
        {
            if (count == 0)
                return new[] { Enumerable.Empty<Point3d>() };
            return Enumerable.Range(0, points.Count - count + 1).SelectMany(i =>
                GetSplitPointsCombinations(model, count - 1, points.Skip(i + 1).ToList()).Select(rest => new[] { points[i] }.Concat(rest).ToList()));
        }

        /// <summary>
        /// The components on the model's loops; whether there are any.
        /// </summary>
        public static bool FindComponentsInLoops(IsoModel model, out HashSet<IsoComponent> components)
        {
            components = new HashSet<IsoComponent>(SplitUtilities.GetComponentsOnLoops(model).SelectMany(loop => loop));
            return components.Count > 0;
        }

        /// <summary>
        /// The connections between components on the model's loops.
        /// </summary>
        public static IEnumerable<Connection<IsoComponent>> FindLoopsInModel(IsoModel model)
        {
            FindComponentsInLoops(model, out HashSet<IsoComponent> components);
            return model.FindRelations(RelationType.Connect).OfType<Connection<IsoComponent>>()
                .Where(c => components.Contains(c.Source) && components.Contains(c.Target)).ToList();
        }

        /// <summary>
        /// The connection points of the components on the model's loops.
        /// </summary>
        public static IEnumerable<Point3d> GetPointsInLoops(IsoModel model)
        {
            FindComponentsInLoops(model, out HashSet<IsoComponent> components);
            return components.SelectMany(c => c.Model.GetConnectionPoints()).ToList();
        }

        /// <summary>
        /// The connection points of the components the preferred split point at the level chooses.
        /// </summary>
        public static IEnumerable<Point3d> GetPotentialSplitPoints(IsoModel model, IEnumerable<PreferredSplitPoint> preferredPoints, int level)
        {
            PreferredSplitPoint preferred = preferredPoints?.ElementAtOrDefault(level);
            if (preferred == null)
                return Enumerable.Empty<Point3d>();
            return model.FilterComponents(preferred.Filter).Where(c => c.Model is PipeRunComponent)
                .SelectMany(c => c.Model.GetConnectionPoints()).Concat(preferred.Points).ToList();
        }

        /// <summary>
        /// The points a split can be made at: on the run, and not at one of its open ends.
        /// </summary>
        public static IEnumerable<Point3d> ExceptSplitPoints(IsoModel model, IEnumerable<Point3d> points)
        {
            BidirectionalGraph<IsoComponent, Relation<IsoComponent>> graph = GetGraph(model);
            return points.Where(p => graph.Vertices.Count(c => c.Model.GetConnectionPoints().Any(q => q.IsEqualTo(p))) >= 2
                || graph.Vertices.Any(c => c.Model is Pipe && BasicIsoModelSplitter.IsPointOnLineSegment(c.Model, p)))
                .Distinct(new PointComparer()).ToList();
        }

        private class PointComparer : IEqualityComparer<Point3d>
        {
            public bool Equals(Point3d a, Point3d b) => a.IsEqualTo(b);

            public int GetHashCode(Point3d p) => 0;
        }
    }
}

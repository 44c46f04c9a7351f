using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso
{
    public static partial class Util
    {
        /// <summary>
        /// The angle (degrees) a run may slope and still count as lying along an axis: the skew
        /// settings' default maximum slope.
        /// </summary>
        private const double SlopeFactorDegrees = 5.0;

        /// <summary>
        /// Files the component under each of its connection points (as seen in the model type).
        /// </summary>
        public static void AddToComponentDictionary(Dictionary<Point3d, List<IsoComponent>> dictionary, IsoComponent component, ModelType type)
        {
            Component c = component[type];
            if (c == null)
                return;
            foreach (Point3d p in c.GetConnectionPoints().Distinct(Point3dComparer.Default))
            {
                if (!dictionary.TryGetValue(p, out var here))
                    dictionary[p] = here = new List<IsoComponent>();
                if (!here.Contains(component))
                    here.Add(component);
            }
        }

        /// <summary>
        /// Relates the components filed under one point, each with the ones filed before it.
        /// </summary>
        public static void AddComponentsToComponentGraph(Dictionary<Point3d, List<IsoComponent>> dictionary, IsoModel model, RelationType type)
        {
            foreach (List<IsoComponent> here in dictionary.Values)
                for (int i = 0; i < here.Count; i++)
                    for (int j = 0; j < i; j++)
                        model.Relate(type, here[j], here[i]);
        }

        /// <summary>
        /// Puts reference-dimension components back into the model, related (logical) to the
        /// components they share a point with.
        /// </summary>
        public static void AddReferenceDimensionToGraph(IsoModel model, List<IsoComponent> referenceDimensions)
        {
            foreach (IsoComponent refDim in referenceDimensions)
            {
                if (!model.Contains(refDim))
                    model.Add(refDim);
                Point3d[] points = refDim.Model.GetConnectionPoints().ToArray();
                foreach (IsoComponent other in model.Components.Where(c => c != refDim && c.Model is PipeRunComponent).ToList())
                    if (other.Model.GetConnectionPoints().Any(p => points.Any(q => q.IsEqualTo(p))))
                        model.Relate(RelationType.LOGICAL, other, refDim);
            }
        }

        /// <summary>
        /// Every two components related as piping still meet in the drawn model (their
        /// representations share a connection point). Logs each pair that came apart.
        /// </summary>
        public static bool VerifyComponentConnections(IsoModel model, ILogger log)
        {
            bool ok = true;
            foreach (var relation in model.FindRelations(RelationType.Piping))
            {
                Component a = relation.Source.Representation, b = relation.Target.Representation;
                if (a == null || b == null)
                    continue;
                if (!a.GetConnectionPoints().Any(p => b.GetConnectionPoints().Any(q => q.IsEqualTo(p))))
                {
                    log?.MessageFormat(LogLevel.INFO, "Components {0} and {1} are no longer connected", relation.Source.Id, relation.Target.Id);
                    ok = false;
                }
            }
            return ok;
        }

        /// <summary>
        /// Each drawn pipe still runs the way its model pipe runs. Logs each pipe turned round.
        /// </summary>
        public static bool VerifyPipeRunDirections(IsoModel model, ILogger log)
        {
            bool ok = true;
            foreach (IsoComponent pipe in model.Components.Where(c => c.Model is Pipe && c.Representation is Pipe))
            {
                Vector3d m = pipe.Model.XAxis, r = pipe.Representation.XAxis;
                if (m.IsZeroLength() || r.IsZeroLength())
                    continue;
                if (m.DotProduct(r) < 0)
                {
                    log?.MessageFormat(LogLevel.INFO, "Pipe {0} is drawn reversed", pipe.Id);
                    ok = false;
                }
            }
            return ok;
        }

        /// <summary>
        /// In a model with loops: the vent/drain pipes that are open ended (one end meets nothing).
        /// </summary>
        public static List<IsoComponent> GetVentDrainPipesFromModelWithLoop(IsoModel model)
        {
            var result = new List<IsoComponent>();
            foreach (IsoComponent pipe in model.Components.Where(c => c.Model is Pipe && c.Config is IIsoVentAndDrainConfig))
            {
                bool OpenAt(Point3d p) => !model.Components.Any(c => c != pipe && c.Model is PipeRunComponent && c.Model.GetConnectionPoints().Any(q => q.IsEqualTo(p)));
                if (OpenAt(pipe.Model.Start.Point) || OpenAt(pipe.Model.End.Point))
                    result.Add(pipe);
            }
            return result;
        }

        /// <summary>
        /// The parent ids of the multi-port valves with a skewed part, in a model with loops.
        /// </summary>
        public static List<int> GetSkewedMPVIdsOnLoop(IsoModel model)
        {
            if (!SplitUtilities.HasLoop(model))
                return new List<int>();
            return model.Components.Where(c => c.Model is MultiPortValveSubComponent && IsSkewed(c.Model))
                .Select(c => GetMPVParentId(c.Model)).Distinct().ToList();
        }

        /// <summary>
        /// The id of the valve a multi-port valve part belongs to; -1 for any other component.
        /// </summary>
        public static int GetMPVParentId(Component component) =>
            component is MultiPortValveSubComponent sub ? (int)sub.ParentMPVID : -1;

        /// <summary>
        /// The largest part of the canvas left beside the area (left, right, below or above it);
        /// the canvas itself when they do not overlap.
        /// </summary>
        public static Extents3d SubtractExtents(Extents3d canvas, IsoTitleBlockArea area)
        {
            Extents3d e = area.Extents;
            Point3d min = canvas.MinPoint, max = canvas.MaxPoint;
            if (e.MaxPoint.X <= min.X || e.MinPoint.X >= max.X || e.MaxPoint.Y <= min.Y || e.MinPoint.Y >= max.Y)
                return canvas;
            var parts = new[]
            {
                new Extents3d(min, new Point3d(Math.Max(min.X, e.MinPoint.X), max.Y, max.Z)),
                new Extents3d(new Point3d(Math.Min(max.X, e.MaxPoint.X), min.Y, min.Z), max),
                new Extents3d(min, new Point3d(max.X, Math.Max(min.Y, e.MinPoint.Y), max.Z)),
                new Extents3d(new Point3d(min.X, Math.Min(max.Y, e.MaxPoint.Y), min.Z), max),
            };
            return parts.OrderByDescending(p => (p.MaxPoint.X - p.MinPoint.X) * (p.MaxPoint.Y - p.MinPoint.Y)).First();
        }

        /// <summary>
        /// The line number the model was read with (its PIPELINE-REFERENCE), else its current one.
        /// </summary>
        public static string GetLineNumber(IsoModel model)
        {
            string read = model.GlobalAttributes?["PIPELINE-REFERENCE"];
            return string.IsNullOrEmpty(read) ? model.LineNumber : read;
        }

        /// <summary>
        /// Parallel, allowing the slope a sloped run may have.
        /// </summary>
        public static bool IsApproxParallelTo_WithSlopeFactor(Vector3d a, Vector3d b)
        {
            if (a.IsZeroLength() || b.IsZeroLength())
                return false;
            double angle = a.GetAngleTo(b);
            angle = Math.Min(angle, Math.PI - angle);
            return angle <= SlopeFactorDegrees * Math.PI / 180.0 + 1e-9;
        }

        /// <summary>
        /// A formatted dimension text that shows no length: no digit other than 0.
        /// </summary>
        public static bool IsFormatedDimensionTextZero(string text, bool isMetric) =>
            string.IsNullOrEmpty(text) || !text.Any(ch => ch >= '1' && ch <= '9');

        /// <summary>
        /// The denominator that, over the numerator, makes the ratio (numerator / ratio, rounded).
        /// </summary>
        public static void GetFraction(double ratio, int numerator, out int denominator)
        {
            denominator = ratio.FuzzyZero() ? 0 : (int)Math.Round(numerator / ratio);
        }

        /// <summary>
        /// A stand-in representation: none, not a pipe run component, or one without attributes.
        /// </summary>
        public static bool IsPlaceHolder(Component component) =>
            !(component is PipeRunComponent) || component.Attributes == null || component.Attributes.Count == 0;

        /// <summary>
        /// The value of the property differs between the two components (both present).
        /// </summary>
        public static bool IsPropertyChanged(string propertyName, ref IsoComponent first, ref IsoComponent second, IsoModel model)
        {
            if (first == null || second == null || string.IsNullOrEmpty(propertyName))
                return false;
            string a = first.Model.Attributes[propertyName], b = second.Model.Attributes[propertyName];
            return !string.Equals(a ?? string.Empty, b ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The iso component whose geometry (model) or drawn (representation) component is one of the two.
        /// </summary>
        public static IsoComponent GetIsoComponent(IsoModel model, Component geometry, Component representation) =>
            model.Components.FirstOrDefault(c => c.Model == geometry || c.Representation == representation);

        /// <summary>
        /// The branches on the way from one branch to the other (the two left out), going from
        /// branch to branch where their ends meet; empty when they do not join.
        /// </summary>
        public static List<IsoComponent> GetBranchesInBetween(IsoComponent from, IsoComponent to, IsoModel model)
        {
            var branches = model.Components.Where(c => c.Representation is Branch).ToList();
            bool Meet(IsoComponent a, IsoComponent b)
            {
                Component x = a.Representation, y = b.Representation;
                return new[] { x.Start.Point, x.End.Point }.Any(p => p.IsEqualTo(y.Start.Point) || p.IsEqualTo(y.End.Point));
            }
            var previous = new Dictionary<IsoComponent, IsoComponent> { { from, null } };
            var queue = new Queue<IsoComponent>();
            queue.Enqueue(from);
            while (queue.Count > 0 && !previous.ContainsKey(to))
            {
                IsoComponent current = queue.Dequeue();
                foreach (IsoComponent next in branches.Where(b => !previous.ContainsKey(b) && Meet(current, b)))
                {
                    previous[next] = current;
                    queue.Enqueue(next);
                }
            }
            var path = new List<IsoComponent>();
            if (!previous.ContainsKey(to))
                return path;
            for (IsoComponent c = previous[to]; c != null && c != from; c = previous[c])
                path.Insert(0, c);
            return path;
        }

        /// <summary>
        /// A leg running fitting to fitting (no pipe on it, two or more fittings) whose components
        /// the theme's filter chooses.
        /// </summary>
        public static bool IsFittingToFittingBranch(IsoModel model, Branch branch, IIsoFittingToFittingConfig theme)
        {
            if (branch == null || branch.Components.Any(c => c is Pipe) || branch.Components.Count(c => c is Fitting && !c.IsPointComponent()) < 2)
                return false;
            var chosen = model.FilterComponents((theme as IFilterDefinition)?.Filter).ToList();
            return branch.Components.Any(c => chosen.Any(i => i.Model == c || i.Representation == c));
        }

        /// <summary>
        /// The leg components that a fitting-to-fitting theme of the model takes.
        /// </summary>
        public static HashSet<IsoComponent> GetFittingToFittingBranches(IsoModel model)
        {
            var themes = model.ComponentsByTheme.Select(g => g.Key).OfType<IIsoFittingToFittingConfig>().ToList();
            return new HashSet<IsoComponent>(model.Components.Where(c => c.Representation is Branch b && themes.Any(t => IsFittingToFittingBranch(model, b, t))));
        }
    }
}

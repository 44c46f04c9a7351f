using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Core
{
    /// <summary>
    /// What the splitters ask of a model's pipe run: its loops (runs joined back onto themselves) and
    /// where a split may be made.
    /// </summary>
    public static class SplitUtilities
    {
        public static bool HasLoop(IsoModel model) => GetComponentsOnLoops(model).Count > 0;

        /// <summary>
        /// A loop whose components do not all lie in one plane.
        /// </summary>
        public static bool HasLoopAcrossPlanes(IsoModel model)
        {
            foreach (List<IsoComponent> loop in GetComponentsOnLoops(model))
            {
                List<Point3d> points = loop.SelectMany(c => c.Model.GetConnectionPoints()).ToList();
                Point3d a = points[0];
                Vector3d u = points.Select(p => p - a).FirstOrDefault(v => !v.IsZeroLength());
                Vector3d normal = points.Select(p => u.CrossProduct(p - a)).FirstOrDefault(n => n.Length > 1e-6);
                if (u.IsZeroLength() || normal.IsZeroLength())
                    continue;
                normal = normal.GetNormal();
                if (points.Any(p => Math.Abs((p - a).DotProduct(normal)) > Tolerance.Global.EqualPoint))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The loops of the pipe run, each as the components around it: one loop for each joint that
        /// closes a ring of joined components.
        /// </summary>
        public static List<List<IsoComponent>> GetComponentsOnLoops(IsoModel model)
        {
            var loops = new List<List<IsoComponent>>();
            var parent = new Dictionary<IsoComponent, IsoComponent>();
            var depth = new Dictionary<IsoComponent, int>();
            var treeJoints = new HashSet<Relation<IsoComponent>>();
            foreach (IsoComponent root in model.Components.Where(c => c.Model is PipeRunComponent))
            {
                if (depth.ContainsKey(root))
                    continue;
                parent[root] = null;
                depth[root] = 0;
                var queue = new Queue<IsoComponent>(new[] { root });
                while (queue.Count > 0)
                {
                    IsoComponent c = queue.Dequeue();
                    foreach (Relation<IsoComponent> joint in model.FindRelations(RelationType.Connect, c))
                    {
                        IsoComponent n = joint.Source == c ? joint.Target : joint.Source;
                        if (depth.ContainsKey(n))
                            continue;
                        parent[n] = c;
                        depth[n] = depth[c] + 1;
                        treeJoints.Add(joint);
                        queue.Enqueue(n);
                    }
                }
            }
            foreach (Relation<IsoComponent> joint in model.FindRelations(RelationType.Connect).Where(j => !treeJoints.Contains(j)))
            {
                if (!depth.ContainsKey(joint.Source) || !depth.ContainsKey(joint.Target))
                    continue;
                // The ring: up the tree from both ends of the closing joint to where the paths meet.
                var one = new List<IsoComponent>();
                var other = new List<IsoComponent>();
                IsoComponent a = joint.Source, b = joint.Target;
                while (a != b)
                {
                    if (depth[a] >= depth[b])
                    {
                        one.Add(a);
                        a = parent[a];
                    }
                    else
                    {
                        other.Add(b);
                        b = parent[b];
                    }
                    if (a == null || b == null)
                        break;
                }
                if (a == null || b == null)
                    continue;
                one.Add(a);
                other.Reverse();
                loops.Add(one.Concat(other).ToList());
            }
            return loops;
        }

        /// <summary>
        /// Where a loop may be cut: the middle of each pipe on a loop.
        /// </summary>
        public static IEnumerable<Point3d> GetPotentialLoopSplitPoints(IsoModel model)
        {
            return GetComponentsOnLoops(model).SelectMany(loop => loop).Distinct()
                .Where(c => c.Model is Pipe && !c.Model.IsPointComponent())
                .Select(c => c.Model.Start.Point + (c.Model.End.Point - c.Model.Start.Point) / 2)
                .ToList();
        }

        /// <summary>
        /// The point is a connection point of the model's pipe run or lies on one of its pipes.
        /// </summary>
        public static bool IsPointOnModel(Point3d point, IsoModel model)
        {
            return model.Components.Select(c => c.Model).OfType<PipeRunComponent>().Any(c =>
                c.GetConnectionPoints().Any(p => p.IsEqualTo(point))
                || (c is Pipe && Math.Abs(point.DistanceTo(c.Start.Point) + point.DistanceTo(c.End.Point) - c.Length) <= Tolerance.Global.EqualPoint + 1e-9));
        }

        /// <summary>
        /// Each model a loop was cut into keeps at least the configured fewest components for a drawing.
        /// </summary>
        public static bool CheckMinCompCriteriaForLoopSplit(IEnumerable<IsoModel> models)
        {
            return models.All(m =>
            {
                int min = m.Controller?.Config?.Settings?.LayoutOptimization?.SplitOptimization?.MinComponents ?? 1;
                return m.Components.Count(c => c.Model is PipeRunComponent) >= min;
            });
        }
    }
}

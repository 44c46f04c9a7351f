using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// A straight leg of a pipe run: the components lying along one line, from its Start to its End,
    /// the fittings that turn or branch the run (elbows, tees) included at the leg's ends.
    /// </summary>
    public partial class Branch
    {
        public Branch()
        {
            Components = new List<PipeRunComponent>();
        }

        public List<PipeRunComponent> Components { get; set; }

        public int Count => Components.Count;

        public PipeRunComponent this[int index] => Components[index];

        public bool Contains(PipeRunComponent component) => Components.Contains(component);

        /// <summary>
        /// The way out from the leg to its dimension lines: across it and level for a run that is not
        /// vertical, along world X for a vertical one.
        /// </summary>
        public Vector3d YAxis
        {
            get
            {
                Vector3d x = XAxis;
                if (x.IsZeroLength())
                    return x;
                Vector3d y = Vector3d.ZAxis.CrossProduct(x);
                return y.IsZeroLength() ? Vector3d.XAxis : y.GetNormal();
            }
        }

        private RibbonPlane _ribbonPlane;

        /// <summary>
        /// The strip beside the leg where its dimensions go.
        /// </summary>
        public RibbonPlane RibbonPlane
        {
            get => _ribbonPlane ?? (_ribbonPlane = new RibbonPlane(Start, End, XAxis, YAxis));
            set => _ribbonPlane = value;
        }

        /// <summary>
        /// The components ordered along the leg, from Start to End, by where they lie on it.
        /// </summary>
        public List<PipeRunComponent> OrderedComponents => Components.OrderBy(c => ParameterOf(Middle(c))).ToList();

        public bool IsOn(Point3d point)
        {
            if (Length <= Tolerance.Global.EqualPoint)
                return point.IsEqualTo(Start.Point);
            return Math.Abs(point.DistanceTo(Start.Point) + point.DistanceTo(End.Point) - Length) <= Tolerance.Global.EqualPoint + 1e-9;
        }

        /// <summary>
        /// The point of the leg an anchor names for the component at index in the ordered components.
        /// </summary>
        public Point3d GetPointOnBranch(int index, EndPointType type) => GetPointOnBranch(OrderedComponents[index], type);

        /// <summary>
        /// A component's point on the leg: its end nearer the leg's start (Start), the other (End, or
        /// BOTH: from Start to it the component spans the leg), its centre (Origin, for a fitting that
        /// turns the run) or the middle between its ends.
        /// </summary>
        public Point3d GetPointOnBranch(PipeRunComponent component, EndPointType type)
        {
            Point3d[] ends = PointsOnLeg(component).OrderBy(ParameterOf).ToArray();
            switch (type)
            {
                case EndPointType.Start:
                    return ends.First();
                case EndPointType.End:
                case EndPointType.BOTH:
                    return ends.Last();
                case EndPointType.Origin:
                    return IsOn(component.CenterPoint) && !(component is Pipe) ? component.CenterPoint : Middle(component);
                default:
                    return Middle(component);
            }
        }

        /// <summary>
        /// The component of the leg covering the point: a component with length before a point one.
        /// </summary>
        public PipeRunComponent GetComponentAtPoint(Point3d point)
        {
            double t = ParameterOf(point);
            return OrderedComponents
                .Where(c => { Point3d[] e = PointsOnLeg(c).ToArray(); double a = e.Min(ParameterOf), b = e.Max(ParameterOf); return t >= a - 1e-9 && t <= b + 1e-9; })
                .OrderBy(c => c.IsPointComponent() ? 1 : 0)
                .FirstOrDefault();
        }

        /// <summary>
        /// The components of the type lying strictly between two components of the leg.
        /// </summary>
        public IEnumerable<PipeRunComponent> GetComponentsBetween(PipeRunComponent first, PipeRunComponent second, Type type)
        {
            List<PipeRunComponent> ordered = OrderedComponents;
            int a = ordered.IndexOf(first), b = ordered.IndexOf(second);
            if (a < 0 || b < 0)
                return Enumerable.Empty<PipeRunComponent>();
            return ordered.Skip(Math.Min(a, b) + 1).Take(Math.Abs(a - b) - 1).Where(type.IsInstanceOfType).ToList();
        }

        /// <summary>
        /// Whether the legs meet at an end of this one; the point is where.
        /// </summary>
        public bool IsConnectedTo(Branch other, out Point3d point)
        {
            point = Start.Point;
            foreach (Point3d p in new[] { Start.Point, End.Point })
            {
                if (other.IsOn(p))
                {
                    point = p;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Turns a fitting of the leg (a weld, a point fitting) in its plane to lie along the leg:
        /// its rotation is the angle about its normal from the normal's reference direction to the leg.
        /// </summary>
        public void SetComponentOrientation(Fitting fitting) => fitting.Rotation = AngleInPlaneOf(fitting);

        /// <summary>
        /// Turns a support of the leg: it stands across the leg, a quarter turn from it.
        /// </summary>
        public void SetSupportOrientation(Fitting support) => support.Rotation = AngleInPlaneOf(support) + Math.PI / 2;

        private double AngleInPlaneOf(Fitting fitting)
        {
            Vector3d normal = fitting.NormalVector.IsZeroLength() ? Vector3d.ZAxis : fitting.NormalVector.GetNormal();
            if (XAxis.IsZeroLength() || XAxis.IsParallelTo(normal))
                return fitting.Rotation;
            return normal.GetPerpendicularVector().GetAngleTo(XAxis, normal);
        }

        public override Component Clone()
        {
            var clone = (Branch)base.Clone();
            clone.Components = new List<PipeRunComponent>(Components);
            clone._ribbonPlane = _ribbonPlane?.Clone();
            return clone;
        }

        private double ParameterOf(Point3d point) => XAxis.IsZeroLength() ? 0 : (point - Start.Point).DotProduct(XAxis);

        private IEnumerable<Point3d> PointsOnLeg(PipeRunComponent component)
        {
            Point3d[] on = component.GetConnectionPoints().Concat(new[] { component.CenterPoint }).Where(IsOn).ToArray();
            return on.Length > 0 ? on : new[] { component.Start.Point, component.End.Point };
        }

        private Point3d Middle(PipeRunComponent component)
        {
            Point3d[] ends = PointsOnLeg(component).ToArray();
            Point3d a = ends.OrderBy(ParameterOf).First(), b = ends.OrderBy(ParameterOf).Last();
            return a + (b - a) / 2;
        }

        /// <summary>
        /// A leg through the given segments, from the first segment's direction back to front.
        /// </summary>
        private static Branch MakeBranch(List<Tuple<Point3d, Point3d>> segments)
        {
            Vector3d dir = (segments[0].Item2 - segments[0].Item1).GetNormal();
            var ends = segments.SelectMany(m => new[] { m.Item1, m.Item2 }).ToList();
            Point3d origin = ends[0];
            var branch = new Branch { ClassName = "BRANCH" };
            branch.Start.Point = ends.OrderBy(p => (p - origin).DotProduct(dir)).First();
            branch.End.Point = ends.OrderBy(p => (p - origin).DotProduct(dir)).Last();
            branch.CenterPoint = branch.Start.Point + (branch.End.Point - branch.Start.Point) / 2;
            return branch;
        }

        /// <summary>
        /// Builds the legs of a model from its pipe run components (as seen in the given model type)
        /// and adds each as a component related to its members (RelationType.BRANCH, branch to member).
        /// Legs already in the model are removed first. Returns the new branch components.
        /// </summary>
        public static List<IsoComponent> BuildBranches(IsoModel model, ModelType type)
        {
            foreach (IsoComponent old in model.Components.Where(c => c.Model is Branch || c.Representation is Branch).ToList())
                model.Remove(old);

            // Each component gives its legs: a straight part from start to end, or for a fitting that
            // turns or branches the run, one leg from its centre to each connection point.
            ModelType otherType = type == ModelType.Representation ? ModelType.Model : ModelType.Representation;
            var legs = new List<Tuple<IsoComponent, Point3d, Point3d, Tuple<Point3d, Point3d>>>();
            var points = new List<IsoComponent>();
            foreach (IsoComponent iso in model.Components)
            {
                var c = iso[type] as PipeRunComponent;
                if (c == null)
                    continue;
                var o = iso[otherType] as PipeRunComponent ?? c;
                bool turns = c is Elbow || c is ThreePortFitting;
                if (turns && !c.IsPointComponent())
                {
                    Point3d[] own = c.GetConnectionPoints().ToArray(), theirs = o.GetConnectionPoints().ToArray();
                    for (int i = 0; i < own.Length; i++)
                        if (!own[i].IsEqualTo(c.CenterPoint))
                            legs.Add(Tuple.Create(iso, c.CenterPoint, own[i], Tuple.Create(o.CenterPoint, i < theirs.Length ? theirs[i] : own[i])));
                }
                else if (!c.IsPointComponent())
                    legs.Add(Tuple.Create(iso, c.Start.Point, c.End.Point, Tuple.Create(o.Start.Point, o.End.Point)));
                else
                    points.Add(iso);
            }

            // Legs meeting end to end along one line make one branch.
            int[] group = Enumerable.Range(0, legs.Count).ToArray();
            Func<int, int> root = null;
            root = i => group[i] == i ? i : (group[i] = root(group[i]));
            for (int i = 0; i < legs.Count; i++)
            {
                for (int j = i + 1; j < legs.Count; j++)
                {
                    Vector3d a = legs[i].Item3 - legs[i].Item2, b = legs[j].Item3 - legs[j].Item2;
                    bool meet = new[] { legs[i].Item2, legs[i].Item3 }.Any(p => p.IsEqualTo(legs[j].Item2) || p.IsEqualTo(legs[j].Item3));
                    if (meet && a.IsParallelTo(b))
                        group[root(i)] = root(j);
                }
            }

            var result = new List<IsoComponent>();
            foreach (var g in Enumerable.Range(0, legs.Count).GroupBy(root))
            {
                var members = g.Select(i => legs[i]).ToList();
                Branch branch = MakeBranch(members.Select(m => Tuple.Create(m.Item2, m.Item3)).ToList());
                foreach (IsoComponent iso in members.Select(m => m.Item1).Distinct())
                    branch.Components.Add((PipeRunComponent)iso[type]);
                List<IsoComponent> onBranch = points.Where(p => branch.IsOn(p[type].Start.Point)).ToList();
                foreach (IsoComponent iso in onBranch)
                    branch.Components.Add((PipeRunComponent)iso[type]);

                // The same leg as the other model type has it (the PCF geometry beside its drawn copy),
                // its components in the same order, so dimensions measure the model's lengths.
                Branch other = MakeBranch(members.Select(m => m.Item4).ToList());
                foreach (IsoComponent iso in members.Select(m => m.Item1).Distinct().Concat(onBranch))
                    other.Components.Add((PipeRunComponent)iso[otherType]);
                // Both legs hold their components in this leg's order along it, so an index names the
                // same component in either (generators index a leg as ordered).
                int[] order = Enumerable.Range(0, branch.Count).OrderBy(i => branch.ParameterOf(branch.Middle(branch[i]))).ToArray();
                branch.Components = order.Select(i => branch[i]).ToList();
                other.Components = order.Select(i => other[i]).ToList();

                var isoBranch = type == ModelType.Representation
                    ? new IsoComponent(other) { Representation = branch }
                    : new IsoComponent(branch) { Representation = other };
                model.Add(isoBranch);
                foreach (IsoComponent iso in model.Components.Where(c => c[type] is PipeRunComponent p && branch.Contains(p)).ToList())
                    model.Relate(RelationType.BRANCH, isoBranch, iso);
                result.Add(isoBranch);
            }
            return result;
        }
    }
}

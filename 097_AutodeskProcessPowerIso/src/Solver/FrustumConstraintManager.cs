using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Solver
{
    /// <summary>
    /// Wraps an iso model for the layout solvers: moves its components (in one model type) so that
    /// they stay joined when a pipe is stretched, a fitting scaled or a skew opened, and keeps the
    /// last evaluated layout to roll back to.
    /// </summary>
    public class FrustumConstraintManager : IDisposable
    {
        // Skews flatter than this (to the nearest axis) are drawn opened up to it.
        private const double MinSkewAngle = Math.PI / 12;
        // Slopes flatter than this are drawn level (the slope symbol tells of them).
        private const double MaxFlattenedSlope = Math.PI / 36;

        private readonly ModelType _type;
        private readonly Vector3d _viewDirection;
        private readonly ILogger _log;
        private Dictionary<IsoComponent, Component> _evaluated;
        private bool _changed;

        public FrustumConstraintManager(IsoModel model, ModelType type, Vector3d viewDirection, ILogger log)
        {
            Model = model ?? throw new ArgumentNullException(nameof(model));
            _type = type;
            _viewDirection = viewDirection.IsZeroLength() ? new Vector3d(1, 1, 1) : viewDirection.GetNormal();
            _log = log;
            Snapshot();
        }

        public IsoModel Model { get; private set; }

        /// <summary>
        /// The pipe run's connections close a loop somewhere.
        /// </summary>
        public bool ModelHasLoops => SplitUtilities.HasLoop(Model);

        /// <summary>
        /// (Re)builds the model's branches from its pipe runs.
        /// </summary>
        public void SetBranches() => Branch.BuildBranches(Model, _type);

        /// <summary>
        /// Lengthens a pipe by the amount: at its end, its start, or half at each (BOTH); whatever is
        /// joined beyond the moved end moves with it.
        /// </summary>
        public void StretchPipe(IsoComponent pipe, double amount, EndPointType ends)
        {
            Component c = pipe[_type];
            Vector3d dir = c.XAxis;
            if (dir.IsZeroLength() || Util.FuzzyZero(amount))
                return;
            double atEnd = ends == EndPointType.BOTH ? amount / 2 : ends == EndPointType.Start ? 0 : amount;
            double atStart = amount - atEnd;
            if (!Util.FuzzyZero(atEnd))
                MoveEnd(pipe, c.End.Point, dir * atEnd);
            if (!Util.FuzzyZero(atStart))
                MoveEnd(pipe, c.Start.Point, dir.Negate() * atStart);
        }

        public void ShrinkPipe(IsoComponent pipe, double amount, EndPointType ends) => StretchPipe(pipe, -amount, ends);

        /// <summary>
        /// Scales a fitting by the factors (its symbol's size over its own): an elbow's or a tee's ends
        /// moved from its centre, others stretched by (factor - 1) x length, half at each end; what lies
        /// beyond a moved end moves with it.
        /// </summary>
        public void ScaleFitting(IsoComponent fitting, double factorW, double factorH)
        {
            Component c = fitting[_type];
            if (c is Elbow)
            {
                foreach (Point3d end in c.GetConnectionPoints().Where(p => !p.IsEqualTo(c.CenterPoint)).ToList())
                    MoveEnd(fitting, end, (end - c.CenterPoint) * (factorW - 1));
            }
            else
                StretchPipe(fitting, (factorW - 1) * c.Length, EndPointType.BOTH);
            c.Height *= factorH;
            _changed = true;
        }

        /// <summary>
        /// Opens up skews so flat that they would look like a straight run.
        /// </summary>
        public void ExaggerateSkews() => Exaggerate(c => true);

        /// <summary>
        /// Opens up skews that run toward the viewer and so shrink in the drawing.
        /// </summary>
        public void ExaggerateSkewsInViewDirection() => Exaggerate(c => !Util.FuzzyZero(c.XAxis.DotProduct(_viewDirection)));

        /// <summary>
        /// Draws nearly level sloped pipes level.
        /// </summary>
        public void ManipulateSlopes()
        {
            foreach (IsoComponent pipe in Pipes().ToList())
            {
                Component c = pipe[_type];
                Vector3d dir = c.XAxis;
                double slope = Math.Asin(Math.Min(1, Math.Abs(dir.Z)));
                if (slope <= 0 || slope > MaxFlattenedSlope)
                    continue;
                Vector3d level = new Vector3d(dir.X, dir.Y, 0).GetNormal() * c.Length;
                MoveEnd(pipe, c.End.Point, c.Start.Point + level - c.End.Point);
            }
        }

        public void TransformModel(Matrix3d transform, bool evaluate)
        {
            foreach (IsoComponent iso in Model.Components)
                iso[_type]?.TransformBy(transform);
            _changed = true;
            if (evaluate)
                Evaluate();
        }

        /// <summary>
        /// Checks the layout: unchanged since the last evaluation, a pipe run folded over itself (a pipe
        /// shrunk to nothing) or laid out well. A good layout becomes the one to roll back to.
        /// </summary>
        public GeomStatus Evaluate()
        {
            if (!_changed)
                return GeomStatus.Unchanged;
            if (Pipes().Any(p => p[_type].Length <= Tolerance.Global.EqualPoint))
            {
                _log?.Message(LogLevel.INFO, "Layout folds a pipe to nothing");
                return GeomStatus.CanvasOverlap;
            }
            Snapshot();
            return GeomStatus.Success;
        }

        /// <summary>
        /// Puts every component back where the last good evaluation found it.
        /// </summary>
        public void RollbackEvaluation()
        {
            foreach (var pair in _evaluated)
                pair.Key[_type] = pair.Value.Clone();
            _changed = false;
        }

        public void Dispose()
        {
            _evaluated = null;
        }

        private IEnumerable<IsoComponent> Pipes() => Model.Components.Where(c => c[_type] is Pipe);

        private void Snapshot()
        {
            _evaluated = Model.Components.Where(c => c[_type] != null).ToDictionary(c => c, c => c[_type].Clone());
            _changed = false;
        }

        private void Exaggerate(Func<Component, bool> which)
        {
            foreach (IsoComponent pipe in Pipes().ToList())
            {
                Component c = pipe[_type];
                Vector3d dir = c.XAxis;
                if (dir.IsZeroLength() || !which(c))
                    continue;
                Vector3d axis = new[] { Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis }
                    .Select(a => a.DotProduct(dir) < 0 ? a.Negate() : a).OrderBy(a => a.GetAngleTo(dir)).First();
                double angle = axis.GetAngleTo(dir);
                if (angle < 1e-6 || angle >= MinSkewAngle)
                    continue;
                Vector3d opened = axis.RotateBy(MinSkewAngle, axis.CrossProduct(dir).GetNormal()) * c.Length;
                MoveEnd(pipe, c.End.Point, c.Start.Point + opened - c.End.Point);
            }
        }

        /// <summary>
        /// Moves the component's end at the point by the vector, and with it every component joined
        /// beyond that end (reached through the connections without passing back through this one)
        /// and the components related to a moved one axially (its end flanges).
        /// </summary>
        private void MoveEnd(IsoComponent component, Point3d end, Vector3d move)
        {
            const RelationType joined = RelationType.Connect | RelationType.AxialCollinear;
            var moved = new HashSet<IsoComponent> { component };
            var queue = new Queue<IsoComponent>(Model.FindRelated(joined, component)
                .Where(n => n[_type] != null && n[_type].GetConnectionPoints().Any(p => p.IsEqualTo(end))));
            while (queue.Count > 0)
            {
                IsoComponent next = queue.Dequeue();
                if (!moved.Add(next))
                    continue;
                next[_type].TransformBy(Matrix3d.Displacement(move));
                foreach (IsoComponent n in Model.FindRelated(joined, next))
                    if (!moved.Contains(n))
                        queue.Enqueue(n);
            }
            Component c = component[_type];
            if (c.Start.Point.IsEqualTo(end))
                c.Start.Point = c.Start.Point + move;
            else if (c is ThreePortFitting tee && tee.Branch1.Point.IsEqualTo(end))
                tee.Branch1.Point = end + move;
            else if (c is FourPortFitting cross && cross.Branch2.Point.IsEqualTo(end))
                cross.Branch2.Point = end + move;
            else
                c.End.Point = c.End.Point + move;
            if (c is Pipe)
                c.CenterPoint = c.Start.Point + (c.End.Point - c.Start.Point) / 2;
            _changed = true;
        }
    }
}

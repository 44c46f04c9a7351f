using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Factory;

namespace Autodesk.ProcessPower.Iso.Generator
{
    /// <summary>
    /// What takes room in a drawing.
    /// </summary>
    public enum WSGridComponentType
    {
        Component,
        AnnotationWhitespace,
        Dimension,
        NoDraw
    }

    /// <summary>
    /// Keeps the room the drawing's pipe run, tables and placed annotations take (boxes in the drawing
    /// plane) and finds free room for annotations: beside their point, out along a leader when needed.
    /// An annotation that finds no free room goes to its first place and counts its overlaps as severity.
    /// </summary>
    public class WhiteSpaceManager
    {
        // Leader lengths tried, in minimum leader lengths.
        private static readonly int[] LeaderSteps = { 0, 1, 2, 3, 4 };

        private readonly Controller _controller;
        private List<Box> _boxes = new List<Box>();

        public WhiteSpaceManager(Controller controller, IsoEntityFactory factory3d, IsoEntityFactory successFactory)
        {
            _controller = controller;
            Factory3d = factory3d;
            SuccessFactory = successFactory;
            DimBranchStats = new List<WSBranchStats>();
            // The factories draw the annotations they measure into a database of their own (as the
            // dimension generator's does); clones of this manager share them.
            var scratch = new Database(true, true);
            foreach (IsoEntityFactory factory in new[] { factory3d, successFactory }.Where(f => f != null))
            {
                factory.Init();
                factory.Database = scratch;
            }
        }

        public IsoEntityFactory Factory3d { get; private set; }

        public IsoEntityFactory SuccessFactory { get; private set; }

        public IsoModel Model { get; set; }

        /// <summary>
        /// Dimensions take only the room of their lines, not of their texts.
        /// </summary>
        public bool UseShallowDimensionInit { get; set; }

        /// <summary>
        /// The distance between the lines of a group of annotations.
        /// </summary>
        public double GroupLinesSpacing { get; set; }

        public int CombinedSeverity { get; private set; }

        public int AnnotationsPlaced { get; private set; }

        public int DimLayoutSeverity { get; private set; }

        public int DimPlaced { get; private set; }

        public List<WSBranchStats> DimBranchStats { get; private set; }

        /// <summary>
        /// Starts over with the annotations (annotationsOnly) or with everything: the pipe run and the
        /// dimensions take their room again.
        /// </summary>
        public void Init(bool annotationsOnly)
        {
            CombinedSeverity = 0;
            AnnotationsPlaced = 0;
            _boxes.RemoveAll(b => b.Type == WSGridComponentType.AnnotationWhitespace);
            if (annotationsOnly || Model == null)
                return;
            _boxes.RemoveAll(b => b.Type != WSGridComponentType.NoDraw);
            DimPlaced = 0;
            DimLayoutSeverity = 0;
            foreach (IsoComponent c in Model.Components.Where(c => c.Representation is PipeRunComponent))
                AddComponent(c.Representation, WSGridComponentType.Component);
            foreach (IsoComponent d in Model.Components.Where(c => c.Representation is Data.Dimension))
            {
                int overlaps = Overlaps(BoxOf(d.Representation, WSGridComponentType.Dimension));
                DimLayoutSeverity += overlaps;
                DimPlaced++;
                AddComponent(d.Representation, WSGridComponentType.Dimension);
            }
        }

        /// <summary>
        /// As Init, with the drawing's tables taking their room too.
        /// </summary>
        public void Init(IDrawAreaUtils drawArea, bool annotationsOnly)
        {
            _boxes.RemoveAll(b => b.Type == WSGridComponentType.NoDraw);
            if (drawArea != null && Model != null)
                foreach (Extents3d table in drawArea.GetAllTablesExtents(Model))
                    _boxes.Add(new Box(new Point2d(table.MinPoint.X, table.MinPoint.Y), new Point2d(table.MaxPoint.X, table.MaxPoint.Y), WSGridComponentType.NoDraw, null));
            Init(annotationsOnly);
        }

        public void Terminate()
        {
            _boxes.Clear();
        }

        public WhiteSpaceManager DeepClone(bool cloneModel)
        {
            var clone = (WhiteSpaceManager)MemberwiseClone();
            clone._boxes = new List<Box>(_boxes);
            clone.DimBranchStats = new List<WSBranchStats>(DimBranchStats);
            clone.Model = cloneModel && Model != null ? Model.DeepClone() : Model;
            return clone;
        }

        public void LogAnnotationPlacementHeader()
        {
            _controller?.Log?.GetLogger(GetType())?.MessageFormat(LogLevel.INFO,
                "Annotation placement of {0}: {1} boxes taken", Model, _boxes.Count);
        }

        /// <summary>
        /// The component (as drawn) takes its room.
        /// </summary>
        public void AddComponent(Component component, WSGridComponentType type)
        {
            if (component != null)
                _boxes.Add(BoxOf(component, type));
        }

        public void AddAnnotationToWhiteSpace(Component target, Annotation annotation, Point3d position)
        {
            annotation.Position = position;
            CombinedSeverity += Overlaps(BoxOf(annotation, WSGridComponentType.AnnotationWhitespace));
            _boxes.Add(BoxOf(annotation, WSGridComponentType.AnnotationWhitespace));
            AnnotationsPlaced++;
        }

        public bool IsSpaceAvailable(Annotation annotation, Point3d point)
        {
            Point3d old = annotation.Position;
            annotation.Position = point;
            bool free = Overlaps(BoxOf(annotation, WSGridComponentType.AnnotationWhitespace)) == 0;
            annotation.Position = old;
            return free;
        }

        /// <summary>
        /// Half the annotation's width and height as drawn.
        /// </summary>
        public Pair<double> EvaluateSize(Annotation annotation)
        {
            var extents = new List<Extents3d>();
            try
            {
                IEnumerable<DrawingEntity> entities = Factory3d?.AsEntities(annotation);
                if (entities != null)
                    foreach (DrawingEntity e in entities.Where(e => e.Entity != null))
                        extents.Add(e.Entity.GeometricExtents);
            }
            catch (System.Exception)
            {
                extents.Clear();
            }
            if (extents.Count > 0)
            {
                double w = extents.Max(e => e.MaxPoint.X) - extents.Min(e => e.MinPoint.X);
                double h = extents.Max(e => e.MaxPoint.Y) - extents.Min(e => e.MinPoint.Y);
                return Pair.Create(w / 2, h / 2);
            }
            // Without entities: a text of the annotation's scale as its height, blocks a square of it.
            double height = annotation.Scale;
            int letters = (annotation as AnnotationText)?.Content?.Length ?? 1;
            return Pair.Create(letters * height * 0.4, height / 2);
        }

        /// <summary>
        /// Places the annotation at the first free place: at the point, then out across the pipe (on
        /// the side the positioning asks) and around it at growing leader lengths. Returns the position.
        /// </summary>
        public Point3d GetAnnotationPosition(Annotation annotation, Point3d point, IsoComponent component, IsoAnnoLeaderStyle style,
            double leaderMin, bool keepOnSide, Positioning positioning, bool fixedBasePoint, Vector3d layoutDirection, bool searchAll)
        {
            Vector3d along = component?.Representation?.XAxis ?? Vector3d.XAxis;
            if (along.IsZeroLength())
                along = layoutDirection.IsZeroLength() ? Vector3d.XAxis : layoutDirection;
            Vector3d normal = Model?.ViewDirection ?? Vector3d.ZAxis;
            Vector3d across = normal.CrossProduct(along);
            across = across.IsZeroLength() ? Vector3d.YAxis : across.GetNormal();
            if (positioning == Positioning.Below)
                across = across.Negate();

            var directions = new List<Vector3d> { across };
            if (positioning == Positioning.Auto || !keepOnSide)
            {
                directions.Add(across.Negate());
                directions.AddRange(new[] { along, along.Negate(), across + along, across - along, -across + along, -across - along }
                    .Where(v => !v.IsZeroLength()).Select(v => v.GetNormal()));
            }

            double step = Math.Max(leaderMin, EvaluateSize(annotation).Second * 2);
            Point3d first = point + across * step;
            foreach (int k in LeaderSteps)
            {
                foreach (Vector3d d in k == 0 ? new[] { new Vector3d() } : directions.ToArray())
                {
                    Point3d candidate = point + d * (step * k);
                    if (IsSpaceAvailable(annotation, candidate))
                    {
                        AddAnnotationToWhiteSpace(component?.Representation, annotation, candidate);
                        return candidate;
                    }
                }
                if (!searchAll && k >= 2)
                    break;
            }
            AddAnnotationToWhiteSpace(component?.Representation, annotation, first);
            return first;
        }

        /// <summary>
        /// Places a group of annotations as lines one under the other, the first where it finds room.
        /// </summary>
        public void GetGroupAnnotationPosition(Dictionary<IsoComponent, IsoAnnoLeaderStyle> components, Point3d position, IsoComponent parent,
            IsoAnnoLeaderStyle style, double minLeaderLength, GroupAlignment alignment, Vector3d layoutDirection, bool searchAll)
        {
            Point3d? next = null;
            foreach (var pair in components)
            {
                var annotation = pair.Key.Representation as Annotation;
                if (annotation == null)
                    continue;
                if (next == null)
                {
                    next = GetAnnotationPosition(annotation, position, parent, pair.Value ?? style, minLeaderLength, false, Positioning.Auto, false, layoutDirection, searchAll);
                }
                else
                {
                    AddAnnotationToWhiteSpace(parent?.Representation, annotation, next.Value);
                }
                double line = GroupLinesSpacing > 0 ? GroupLinesSpacing : EvaluateSize(annotation).Second * 2;
                next = annotation.Position - Vector3d.YAxis * line;
            }
        }

        /// <summary>
        /// Places every annotation of the model again, in the order of their components.
        /// </summary>
        public IsoModel GenerateAnnotationLayout()
        {
            Init(true);
            foreach (IsoComponent iso in Model.Components.Where(c => c.Representation is Annotation).ToList())
            {
                var annotation = (Annotation)iso.Representation;
                IsoComponent target = Model.FindRelated(RelationType.Annotation, iso).FirstOrDefault();
                GetAnnotationPosition(annotation, annotation.Position, target, null, 0, false, annotation.Scheme?.Positioning ?? Positioning.Auto, false, new Vector3d(), true);
            }
            return Model;
        }

        /// <summary>
        /// For each branch of the model: how many of the annotations of its components overlap
        /// something.
        /// </summary>
        public List<WSBranchStats> GenerateBranchStatistics()
        {
            var stats = new List<WSBranchStats>();
            if (Model == null)
                return stats;
            foreach (IsoComponent branchIso in Model.Find(RelationType.BRANCH))
            {
                var branch = (branchIso.Representation ?? branchIso.Model) as Branch;
                if (branch == null)
                    continue;
                int severity = Model.FindRelated(RelationType.BRANCH, branchIso)
                    .SelectMany(member => Model.FindRelated(RelationType.Annotation, member))
                    .Select(a => a.Representation).OfType<Annotation>().Distinct()
                    .Sum(a => Overlaps(BoxOf(a, WSGridComponentType.AnnotationWhitespace), a));
                stats.Add(new WSBranchStats(branch.Start, branch.End, severity));
            }
            return stats;
        }

        private int Overlaps(Box box, Component self = null) => _boxes.Count(b => b.Owner != self && b.Overlaps(box));

        private Box BoxOf(Component component, WSGridComponentType type)
        {
            Matrix3d toPlane = Model?.ViewTransform ?? Matrix3d.Identity;
            if (component is Annotation annotation)
            {
                Pair<double> size = EvaluateSize(annotation);
                Point3d p = annotation.Position.TransformBy(toPlane);
                return new Box(new Point2d(p.X - size.First, p.Y - size.Second), new Point2d(p.X + size.First, p.Y + size.Second), type, component);
            }
            Point3d[] points = component.GetConnectionPoints().Concat(new[] { component.CenterPoint }).Select(p => p.TransformBy(toPlane)).ToArray();
            return new Box(new Point2d(points.Min(p => p.X), points.Min(p => p.Y)), new Point2d(points.Max(p => p.X), points.Max(p => p.Y)), type, component);
        }

        private struct Box
        {
            public Box(Point2d min, Point2d max, WSGridComponentType type, Component owner)
            {
                Min = min;
                Max = max;
                Type = type;
                Owner = owner;
            }

            public Point2d Min { get; }

            public Point2d Max { get; }

            public WSGridComponentType Type { get; }

            public Component Owner { get; }

            public bool Overlaps(Box other) =>
                Min.X < other.Max.X && other.Min.X < Max.X && Min.Y < other.Max.Y && other.Min.Y < Max.Y;
        }
    }
}

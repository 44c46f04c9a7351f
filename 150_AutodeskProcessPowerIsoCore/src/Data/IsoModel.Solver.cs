using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Config;

namespace Autodesk.ProcessPower.Iso.Data
{
    public partial class IsoModel : IDisposable
    {
        private Vector3d? _viewDirection;

        /// <summary>
        /// The model is the drawing of one spool.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool Spool { get; set; }

        /// <summary>
        /// The configured view the model is drawn in.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public IsoViewConfig View => Controller?.Config?.Settings?.View ?? new IsoViewConfig();

        /// <summary>
        /// The direction the drawing looks along: set for the model, else the configured view's.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Vector3d ViewDirection
        {
            get => _viewDirection ?? View.Direction;
            set => _viewDirection = value;
        }

        /// <summary>
        /// The drawing plane: through the origin, across the view direction.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Plane ViewPlane => new Plane(Point3d.Origin, ViewDirection.GetNormal());

        /// <summary>
        /// From the model's world to the drawing plane.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Matrix3d ViewTransform => Matrix3d.WorldToPlane(ViewPlane);

        /// <summary>
        /// The components grouped by the theme settings they are drawn with.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public ILookup<IsoConfig, IsoComponent> ComponentsByTheme => Components.Where(c => c.Config != null).ToLookup(c => c.Config);

        /// <summary>
        /// The related components the predicate takes.
        /// </summary>
        public IEnumerable<IsoComponent> FindRelated(RelationType type, IsoComponent component, Func<IsoComponent, bool> predicate) =>
            FindRelated(type, component).Where(predicate);

        /// <summary>
        /// The dimension settings of the default theme.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public IsoDimensionConfig Dimensions => Controller?.Config?.Settings?.Themes.FirstOrDefault()?.Dimensions ?? new IsoDimensionConfig();

        /// <summary>
        /// The relations from one component to the other (of the type).
        /// </summary>
        public IEnumerable<Relation<IsoComponent>> FindRelations(IsoComponent source, IsoComponent target) =>
            FindRelations(RelationType.All, source, target);

        public IEnumerable<Relation<IsoComponent>> FindRelations(RelationType type, IsoComponent source, IsoComponent target) =>
            ToRelations(type, source).Where(r => r.Target == target);

        /// <summary>
        /// The components related to the component with the type, downstream and upstream; whether both
        /// were found.
        /// </summary>
        public bool Find(RelationType type, IsoComponent component, out IEnumerable<IsoComponent> relatedTo, out IEnumerable<IsoComponent> relatedFrom)
        {
            relatedTo = FindRelatedTo(type, component);
            relatedFrom = FindRelatedFrom(type, component);
            return relatedTo != null && relatedFrom != null;
        }

        public IsoComponent FindComponentById(long id) => Components.FirstOrDefault(c => c.Id == id);

        public IsoModel DeepClone() => Clone();

        /// <summary>
        /// Builds the model's branches (straight legs) from its pipe runs as laid out.
        /// </summary>
        public void SetBranches() => Branch.BuildBranches(this, ModelType.Representation);

        /// <summary>
        /// Lets go of the components and relations.
        /// </summary>
        public void Dispose() => ComponentGraph.Clear();

        /// <summary>
        /// The components a filter chooses. The filter is a row filter expression over the
        /// components' properties (Type: the component's class as read, e.g. ELBOW, or its kind,
        /// e.g. EndConnection, either matching; SymbolName, ClassName, and every
        /// attribute by name), e.g. "Type LIKE 'Elbow*' OR Type = 'Olet'"; a single word names a filter of
        /// the configuration's Filters (e.g. WeldShopItem), else a type.
        /// An empty filter chooses none.
        /// </summary>
        public IEnumerable<IsoComponent> FilterComponents(IFilterDefinition filter) => FilterComponents(filter?.Filter);

        public IEnumerable<IsoComponent> FilterComponents(string filter)
        {
            if (string.IsNullOrWhiteSpace(filter))
                return Enumerable.Empty<IsoComponent>();
            string expression = filter.Trim();
            if (expression.All(ch => char.IsLetterOrDigit(ch) || ch == '-' || ch == '_'))
            {
                string word = expression;
                expression = Controller?.Config?.Settings?.Filters?.FirstOrDefault(f => string.Equals(f.Name, word, StringComparison.OrdinalIgnoreCase))?.Filter
                    ?? "Type = '" + word + "' OR ClassName = '" + word + "'";
            }

            var table = new DataTable { CaseSensitive = false };
            table.Columns.Add("Type", typeof(string));
            table.Columns.Add("ClassName", typeof(string));
            table.Columns.Add("SymbolName", typeof(string));
            table.Columns.Add("Component", typeof(IsoComponent));
            var components = Components.Where(c => c.Model != null).ToList();
            foreach (string key in components.SelectMany(c => c.Model.Attributes.AllKeys).Where(k => k != null).Distinct(StringComparer.OrdinalIgnoreCase))
                if (!table.Columns.Contains(key))
                    table.Columns.Add(key, typeof(string));
            foreach (IsoComponent c in components)
            foreach (string type in new[] { c.Model.ClassName, c.Model.GetType().Name })
            {
                DataRow row = table.NewRow();
                row["Type"] = type;
                row["ClassName"] = c.Model.ClassName;
                row["SymbolName"] = (c.Model as Fitting)?.SymbolName;
                row["Component"] = c;
                foreach (string key in c.Model.Attributes.AllKeys.Where(k => k != null && table.Columns.Contains(k) && !IsOwnColumn(k)))
                    row[key] = c.Model.Attributes[key];
                table.Rows.Add(row);
            }
            try
            {
                return table.Select(expression).Select(r => (IsoComponent)r["Component"]).Distinct().ToList();
            }
            catch (Exception ex) when (ex is EvaluateException || ex is SyntaxErrorException)
            {
                return Enumerable.Empty<IsoComponent>();
            }
        }

        /// <summary>
        /// The configured data lists (bill of materials, weld list ...) computed from the model: for each
        /// group of a list, the components its row filter chooses (no filter: the PCF's material, the
        /// pipe run components less the welds, which the "Welds" list with filter Weld numbers, and the
        /// end flanges drawn on flanged ends), one row per distinct set of label values (read from the
        /// component's attributes, else its material's; no labels: a row per component), with the group's name
        /// (GroupTitle), the ids of the components (Id), how many they are (Count) and the row's number
        /// (the list's index column).
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Dictionary<IsoDataListConfig, DataTable> AggregatedLists
        {
            get
            {
                var lists = new Dictionary<IsoDataListConfig, DataTable>();
                foreach (IsoDataListConfig list in Controller?.Config?.Settings?.Data?.AggregatedLists ?? Enumerable.Empty<IsoDataListConfig>())
                    lists[list] = Aggregate(list);
                return lists;
            }
        }

        private DataTable Aggregate(IsoDataListConfig list)
        {
            var groups = list is IsoCompositeDataListConfig composite ? composite.Groups.ToList()
                : list is IsoGeneralDataListConfig general ? new List<IsoGeneralDataListConfig> { general } : new List<IsoGeneralDataListConfig>();
            string indexName = string.IsNullOrEmpty(list.Index?.Name) ? Core.Service.DataService.Index : list.Index.Name;
            var table = new DataTable(list.Name);
            table.Columns.Add(DataColumns.GroupTitle.ToString(), typeof(string));
            foreach (string label in groups.SelectMany(g => g.Labels).Select(l => l.Name).Where(n => !string.IsNullOrEmpty(n)).Distinct(StringComparer.OrdinalIgnoreCase))
                if (!table.Columns.Contains(label))
                    table.Columns.Add(label, typeof(string));
            if (!table.Columns.Contains(Core.Service.DataService.Id))
                table.Columns.Add(Core.Service.DataService.Id, typeof(object));
            if (!table.Columns.Contains(Core.Service.DataService.Count))
                table.Columns.Add(Core.Service.DataService.Count, typeof(int));
            if (!table.Columns.Contains(indexName))
                table.Columns.Add(indexName, typeof(int));

            int index = Controller?.Data.FirstIndex(list.Name, list.Index?.ContinuousIndexing == true) ?? 1;
            foreach (IsoGeneralDataListConfig group in groups)
            {
                string[] labels = group.Labels.Select(l => l.Name).Where(n => !string.IsNullOrEmpty(n)).ToArray();
                IEnumerable<IsoComponent> chosen = string.IsNullOrWhiteSpace(group.RowFilter?.Filter)
                    ? Components.Where(c => c.Model is PipeRunComponent && !c.Model.IsWeld() && !(c.Model is EndFlange))
                    : FilterComponents(group.RowFilter);
                foreach (var row in chosen.GroupBy(c => labels.Length == 0 ? c.Id.ToString() : string.Join("", labels.Select(l => ValueOf(c, l)))))
                {
                    DataRow r = table.NewRow();
                    r[DataColumns.GroupTitle.ToString()] = string.IsNullOrEmpty(group.DispName) ? group.Name : group.DispName;
                    foreach (string label in labels)
                        r[label] = ValueOf(row.First(), label);
                    r[Core.Service.DataService.Id] = row.Select(c => c.Id).ToList();
                    // The row's pipe run components are the ones the data solver numbers (a row is no
                    // component of the model: each counted component is related to itself by Models).
                    foreach (IsoComponent c in row.Where(c => c.Model is PipeRunComponent && c.Representation is PipeRunComponent && !HasToRelations(RelationType.Models, c)))
                        AddRelation(new Relation<IsoComponent>(c, c, RelationType.Models));
                    r[Core.Service.DataService.Count] = row.Count();
                    r[indexName] = index++;
                    table.Rows.Add(r);
                }
            }
            Controller?.Data.SetLastIndex(list.Name, index - 1);
            return table;
        }

        private string ValueOf(IsoComponent component, string name)
        {
            Component c = component.Model;
            string value = c.Attributes[name];
            if (value == null && c is PipeRunComponent run && run.Code != null && Materials.TryGetValue(run.Code, out AttributeDictionary material))
                value = material[name];
            return value ?? string.Empty;
        }

        public bool IncludesComponent(IFilterDefinition filter, IsoComponent component) => FilterComponents(filter).Contains(component);

        private static bool IsOwnColumn(string name) =>
            new[] { "Type", "ClassName", "SymbolName", "Component" }.Contains(name, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The box around the points of the components (in the model type), as laid out, in the
        /// drawing plane's coordinates (the view's X/Y; Z along the view direction), where the
        /// solvers compare it with the drawing area. A centre counts where the run turns there
        /// (elbows, tees); others lie between their ends or are unset (dimensions).
        /// </summary>
        public Extents3d GetExtents(ModelType type)
        {
            var extents = new Extents3d();
            bool any = false;
            Matrix3d toPlane = ViewTransform;
            foreach (Component c in Components.Select(i => i[type]).Where(c => c != null))
            {
                foreach (Point3d p in c.GetConnectionPoints().Concat(c is Elbow ? new[] { c.CenterPoint } : new Point3d[0]).Select(q => q.TransformBy(toPlane)))
                {
                    if (any)
                        extents.AddPoint(p);
                    else
                        extents = new Extents3d(p, p);
                    any = true;
                }
            }
            return extents;
        }

        /// <summary>
        /// Where the straight components (in the model type; pipes only if asked) meet as the drawing
        /// shows them, seen along the view direction: with crossing, runs drawn across each other
        /// that are not joined; else runs drawn lying one on the other.
        /// </summary>
        public List<LinearIntersection> GetIntersections(ModelType type, bool pipesOnly, bool crossing)
        {
            var plane = new Plane(Point3d.Origin, ViewDirection.GetNormal());
            List<IsoComponent> runs = Components.Where(i => i[type] is PipeRunComponent c && !c.IsPointComponent() && (!pipesOnly || c is Pipe)).ToList();
            var result = new List<LinearIntersection>();
            for (int i = 0; i < runs.Count; i++)
            {
                for (int j = i + 1; j < runs.Count; j++)
                {
                    Component a = runs[i][type], b = runs[j][type];
                    if (a.GetConnectionPoints().Any(p => b.GetConnectionPoints().Any(q => q.IsEqualTo(p))))
                        continue;
                    var sa = new LineSegment2d(a.Start.Point.Convert2d(plane), a.End.Point.Convert2d(plane));
                    var sb = new LineSegment2d(b.Start.Point.Convert2d(plane), b.End.Point.Convert2d(plane));
                    if (sa.Length <= Tolerance.Global.EqualPoint || sb.Length <= Tolerance.Global.EqualPoint)
                        continue;
                    bool parallel = sa.Direction.IsParallelTo(sb.Direction);
                    if (crossing && !parallel)
                    {
                        Point2d[] x = sa.IntersectWith(sb);
                        if (x.Length == 0)
                            continue;
                        double ta = sa.GetParameterOf(x[0]), tb = sb.GetParameterOf(x[0]);
                        result.Add(new LinearIntersection(runs[i], runs[j], a, b, a.Start.Point + (a.End.Point - a.Start.Point) * ta, b.Start.Point + (b.End.Point - b.Start.Point) * tb));
                    }
                    else if (!crossing && parallel)
                    {
                        double t0 = sa.GetParameterOf(sb.StartPoint), t1 = sa.GetParameterOf(sb.EndPoint);
                        Point2d foot = sa.StartPoint + sa.Direction * (sa.Length * t0);
                        if (foot.GetDistanceTo(sb.StartPoint) > Tolerance.Global.EqualPoint || System.Math.Max(t0, t1) <= 1e-9 || System.Math.Min(t0, t1) >= 1 - 1e-9)
                            continue;
                        double t = System.Math.Min(1, System.Math.Max(0, System.Math.Min(t0, t1)));
                        Point3d pa = a.Start.Point + (a.End.Point - a.Start.Point) * t;
                        double tb = sb.GetParameterOf(sa.StartPoint + sa.Direction * (sa.Length * t));
                        result.Add(new LinearIntersection(runs[i], runs[j], a, b, pa, b.Start.Point + (b.End.Point - b.Start.Point) * System.Math.Min(1, System.Math.Max(0, tb))));
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Two components drawn across (or along) each other: the components, their iso components and
    /// the point on each where the drawing shows them meet.
    /// </summary>
    public class LinearIntersection
    {
        public LinearIntersection(IsoComponent first, IsoComponent second, Component firstComponent, Component secondComponent, Point3d firstPoint, Point3d secondPoint)
        {
            IsoComponents = Pair.Create(first, second);
            IntersectingComponents = Pair.Create(firstComponent, secondComponent);
            Points = Pair.Create(firstPoint, secondPoint);
        }

        public Pair<IsoComponent> IsoComponents { get; }

        public Pair<Component> IntersectingComponents { get; }

        public Pair<Point3d> Points { get; }

        /// <summary>
        /// The ways to part the two: stretch the pipes of one side by the depth between the points (or
        /// the other's length when they lie in one plane), each with the pipes that take the stretch.
        /// </summary>
        public IEnumerable<KeyValuePair<double, IEnumerable<IsoComponent>>> GetStretchOptions()
        {
            double gap = System.Math.Max(Points.First.DistanceTo(Points.Second), System.Math.Min(IntersectingComponents.First.Length, IntersectingComponents.Second.Length));
            foreach (IsoComponent iso in new[] { IsoComponents.First, IsoComponents.Second })
            {
                if (iso.Representation is Pipe || iso.Model is Pipe)
                    yield return new KeyValuePair<double, IEnumerable<IsoComponent>>(gap, new[] { iso });
            }
        }

        /// <summary>
        /// The stretch that takes a fitting off a run drawn across it: when one of the two is a fitting,
        /// the other's pipe stretched by the fitting's length; else no pipes.
        /// </summary>
        public KeyValuePair<double, IEnumerable<IsoComponent>> GetFittingStretchOption()
        {
            if (IntersectingComponents.First is Fitting && IsPipe(IsoComponents.Second))
                return new KeyValuePair<double, IEnumerable<IsoComponent>>(IntersectingComponents.First.Length, new[] { IsoComponents.Second });
            if (IntersectingComponents.Second is Fitting && IsPipe(IsoComponents.First))
                return new KeyValuePair<double, IEnumerable<IsoComponent>>(IntersectingComponents.Second.Length, new[] { IsoComponents.First });
            return new KeyValuePair<double, IEnumerable<IsoComponent>>(0, Enumerable.Empty<IsoComponent>());
        }

        private static bool IsPipe(IsoComponent iso) => iso.Representation is Pipe || iso.Model is Pipe;
    }
}

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// Columns the data lists and the drawings' sheet data add of their own.
    /// </summary>
    public enum DataColumns
    {
        GroupTitle,
        NumberInBatch
    }
}

namespace Autodesk.ProcessPower.Iso.Data
{
    public static class ConnectionExtensions
    {
        /// <summary>
        /// The connection point of the source (in the model type) the connection is made at; none when
        /// the source has no point of that name.
        /// </summary>
        public static IsoPoint3d? GetSourcePoint(this Connection<IsoComponent> connection, ModelType type) =>
            PointOf(connection.Source[type], connection.SourcePointName);

        public static IsoPoint3d? GetTargetPoint(this Connection<IsoComponent> connection, ModelType type) =>
            PointOf(connection.Target[type], connection.TargetPointName);

        private static IsoPoint3d? PointOf(Component component, string name)
        {
            if (component == null)
                return null;
            foreach (IsoPoint3d point in component.ConnectionPoints)
                if (point.Name == name)
                    return point;
            return null;
        }
    }
}

using System;
using QuickGraph;

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// Kinds of relation between two components; a relation holds one or more of these flags.
    /// </summary>
    [Flags]
    public enum RelationType : ulong
    {
        None = 0,
        Void = None,
        Connect = 1,
        Connected = Connect,
        Connection = Connect,
        Connects = Connect,
        ConnectedTo = Connect,
        IsConnectedTo = Connect,
        Mechanical = 1 << 1,
        Two = Mechanical,
        Piping = Connect | Mechanical,
        PIPINGELEMENT = Piping,
        /// <summary>A flange joint: a connection (PCF import looks up a gland's connections by it).</summary>
        Flange = Connect,
        Annotation = 1 << 2,
        ANNOTATION = Annotation,
        HAS_ANNOTATION = Annotation,
        AnnotatedBy = Annotation,
        Dimension = 1 << 3,
        Dimensional = Dimension,
        LOGICAL = 1 << 4,
        BRANCH = 1 << 5,
        Branch = BRANCH,
        OWNS_BRANCH = BRANCH,
        BranchMembership = BRANCH,
        BranchToComponent = BRANCH,
        REFDIM = 1 << 9,
        REFDIM_CONNECTION = 1 << 10,
        /// <summary>An annotation's leader: it points at the component the annotation is related to.</summary>
        LEADER = Annotation,
        CHILD = 1 << 12,
        ChildToParent = 1 << 13,
        CONTAINS_REVERSE = BRANCH,
        AxialCollinear = 1 << 15,
        RIP = 1 << 16,
        FittingConnectsTo = 1 << 17,
        Topological = 1 << 18,
        PipeAttachedToPipeRun = 1 << 19,
        Connectivity = 1 << 20,
        Reference = 1 << 21,
        EndEquipmentNextToFlange = 1 << 22,
        StartEquipmentNextToFlange = 1 << 23,
        DoNotCombineAndMergeWith = 1 << 24,
        AlignedInBranch = 1 << 25,
        PipeRun = 1 << 26,
        BranchedRelation = 1UL << 27,
        Branching = BRANCH,
        ContainedIn = 1UL << 29,
        Contains = 1UL << 30,
        Dimension2Component = 1UL << 31,
        DimensionsReferencingBaseLine = 1UL << 32,
        EndConnectionsLooseDrain = 1UL << 33,
        EndConnectionsLooseVent = 1UL << 34,
        EndDimRef = 1UL << 35,
        GROUP = 1UL << 36,
        HAS_NOTE = 1UL << 37,
        HAS_REPRESENTATION = 1UL << 38,
        INLINE = 1UL << 39,
        IsParallelTo = 1UL << 40,
        IsSubtendedBy = 1UL << 41,
        Line = 1UL << 42,
        Models = 1UL << 43,
        OptionalStart = 1UL << 44,
        Pipe2Skew = 1UL << 45,
        RefDimsRelation = 1UL << 46,
        SequentialConnection = 1UL << 47,
        Skews = 1UL << 48,
        SlopeSymbol = 1UL << 49,
        StartDimRef = 1UL << 50,
        StartsAt = 1UL << 51,
        WeldOrFlange = 1UL << 52,
        Linear = Piping | Line | SequentialConnection,
        All = ulong.MaxValue
    }

    /// <summary>
    /// Which of a component's models is meant: its model as read, or the symbol drawn for it.
    /// </summary>
    public enum ModelType
    {
        Model,
        Symbol,
        Representation = Symbol,
        Model3D = Model,
        // the component as read: the pipe run in world coordinates
        PIPERUN = Model,
        PHYSICAL = Model,
        Spatial = Model,
        PnID = Model,
        IsoModel = Model,
        Pipe = Model,
        Boss = Model,
        Plane = Model,
        Unknown = Model,
        // the laid-out symbol: the logical drawing model the solvers stretch and place
        LOGICAL = Symbol,
        Logical = Symbol,
        Drawing = Symbol,
        WORLD_2D = Symbol,
        Isometric = Symbol,
        Centerline = Symbol
    }

    /// <summary>
    /// A typed edge between two components of a model's graph; the type flags may be changed.
    /// </summary>
    public class Relation<T> : IEdge<T>
    {
        public Relation(T source, T target, RelationType type)
        {
            if (source == null || target == null)
                throw new ArgumentNullException();
            Source = source;
            Target = target;
            Type = type;
        }

        public T Source { get; }

        public T Target { get; }

        public RelationType Type { get; set; }

        public RelationType Tag
        {
            get => Type;
            set => Type = value;
        }

        public virtual Relation<T> Clone()
        {
            return new Relation<T>(Source, Target, Type);
        }

        public override string ToString() => $"{Source} -{Type}-> {Target}";
    }

    /// <summary>
    /// A relation between two named connection points of two components.
    /// </summary>
    public class Connection<T> : Relation<T>
    {
        public Connection(T source, T target, string sourcePointName, string targetPointName, RelationType type)
            : base(source, target, type)
        {
            SourcePointName = sourcePointName;
            TargetPointName = targetPointName;
        }

        public string SourcePointName { get; set; }

        public string TargetPointName { get; set; }

        public override Relation<T> Clone()
        {
            return new Connection<T>(Source, Target, SourcePointName, TargetPointName, Type);
        }
    }
}

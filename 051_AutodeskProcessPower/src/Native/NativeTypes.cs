using System;
using System.Runtime.InteropServices;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

// The native P&ID objects the wrappers hold pointers to, with the fields their members read and write. A derived
// layout starts with its base, so a pointer to a derived object is also a pointer to its base.

/// <summary>The host's native status (Acad::ErrorStatus); it converts to and from the managed status as the wrappers pass it.</summary>
internal static class Acad
{
    internal readonly struct ErrorStatus : IEquatable<ErrorStatus>
    {
        private readonly Autodesk.AutoCAD.Runtime.ErrorStatus m_value;

        private ErrorStatus(Autodesk.AutoCAD.Runtime.ErrorStatus value) { m_value = value; }

        public static readonly ErrorStatus OK = new ErrorStatus(Autodesk.AutoCAD.Runtime.ErrorStatus.OK);

        public static implicit operator Autodesk.AutoCAD.Runtime.ErrorStatus(ErrorStatus status) => status.m_value;
        public static implicit operator ErrorStatus(Autodesk.AutoCAD.Runtime.ErrorStatus status) => new ErrorStatus(status);
        public static bool operator ==(ErrorStatus a, ErrorStatus b) => a.m_value == b.m_value;
        public static bool operator !=(ErrorStatus a, ErrorStatus b) => a.m_value != b.m_value;
        public bool Equals(ErrorStatus other) => m_value == other.m_value;
        public override bool Equals(object obj) => obj is ErrorStatus other && Equals(other);
        public override int GetHashCode() => (int)m_value;
    }
}

/// <summary>The data links status the native side reports (its values come with their callers).</summary>
public enum _EPpDataLinksStatus
{
}

/// <summary>A native runtime class: its name, its parent and the size of its objects.</summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct AcRxClass
{
    public IntPtr Name;
    public AcRxClass* Parent;
    public int Size;
}

/// <summary>
/// A native object id: the database (a handle of the managed database) and the object's handle in it.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct AcDbObjectId
{
    public IntPtr Database;
    public long Handle;

    public bool isNull() => Database == IntPtr.Zero;

    /// <summary>Whether the object's class is pClass or derives from it.</summary>
    internal bool isKindOf(AcRxClass* pClass) => Module1.IsKindOf(Module1.ToObjectId(this), pClass);
}

/// <summary>A growable native array of object ids.</summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct AcDbObjectIdArray
{
    public AcDbObjectId* Items;
    public int Count;
    public int Capacity;
}

/// <summary>A growable native array of points.</summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct AcGePoint3dArray
{
    public Point3d* Items;
    public int Count;
    public int Capacity;
}

/// <summary>A native database object (known here by its address only).</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct AcDbObject
{
    public int Reserved;
}

/// <summary>The native data links manager: the managed one (a handle of it) over the project's data.</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct AcPpDataLinksManager
{
    public IntPtr DataLinksManager;
}

/// <summary>Every P&amp;ID entity: its data cache id, the style it draws with and which style settings it overrides.</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct AcPpImpEntity
{
    public int CacheId;
    public int StyleOverrideFlags;
    public AcDbObjectId StyleId;
}

/// <summary>
/// An asset: insertion point, rotation, type and flags, its annotation (by id), and the line segments attached to it
/// per asset context (unassigned, inline, start, end).
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct AcPpAsset
{
    internal enum AssetType
    {
        UnAssigned = -1,
        Nozzle = 0,
        InlineAsset = 1,
        EndAsset = 2,
        OffPageConnector = 3,
        FlowArrow = 4,
        SpecBreak = 5,
        ControlValve = 6,
        Actuator = 7,
        Flag = 8
    }

    public AcPpImpEntity Entity;
    public Point3d Position;
    public double XAxisAngle;
    public AssetType Type;
    public byte IsFlipped;
    public byte IsWithSline;
    public byte Highlighted;
    public AcDbObjectId AnnotationId;
    public AcDbObjectIdArray UnassignedLines;
    public AcDbObjectIdArray InlineLines;
    public AcDbObjectIdArray StartLines;
    public AcDbObjectIdArray EndLines;
    public AcGePoint3dArray AttachmentPoints;
    public AcDbObjectId BlockTableRecord;
    public AcDbObjectId OwnerAssetId;
    // The style of the asset's tag annotation, and the scale its block is drawn at (0 as 1: never set).
    public AcDbObjectId TagStyleId;
    public double ScaleX, ScaleY, ScaleZ;
}

[StructLayout(LayoutKind.Sequential)]
internal struct AcPpDynamicAsset
{
    public AcPpAsset Asset;
}

[StructLayout(LayoutKind.Sequential)]
internal struct AcPpOffPage
{
    public AcPpAsset Asset;
}

[StructLayout(LayoutKind.Sequential)]
internal struct AcPpDynamicOffPage
{
    public AcPpDynamicAsset DynamicAsset;
}

/// <summary>An asset's annotation: whether it draws a leader line to its asset.</summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct AcPpPnIDAnnotation
{
    public byte HasLeaderLine;
    public byte FreeStanding;
    public AcDbObjectId TargetId;
    public AcDbObjectId StyleId;
    public Point3d Position;
    /// <summary>The annotation's format strings (one a line of the annotation), joined by newlines.</summary>
    public char* FormatStrings;
    /// <summary>The angle of a simple annotation's text.</summary>
    public double Rotation;
}

/// <summary>A line segment: its vertices and the line objects placed along it.</summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct AcPpLineSegment
{
    public AcPpImpEntity Entity;
    public AcGePoint3dArray Vertices;
    public AcPpLineObject* LineObjects;
    public int LineObjectCount;
    public AcDbObjectIdArray Annotations;
}

/// <summary>
/// A line object of a segment. The kinds share this layout: which vertex span it sits on, whether it joins an asset
/// or another segment and the object it joins, and whether a gap draws its symbols.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct AcPpLineObject
{
    internal enum ObjectKind
    {
        Endline = 0,
        InlineEntity = 1,
        InlineGap = 2,
        InlineIntersection = 3
    }

    public ObjectKind Kind;
    public int SegmentIndex;
    public byte IsAsset;
    public byte IsLineSegment;
    public byte CreateGapSymbols;
    public AcDbObjectId ObjectId;
    public Point3d Position;
    public AcDbObjectId GapSymbol1Id;
    public AcDbObjectId GapSymbol2Id;
}

[StructLayout(LayoutKind.Sequential)]
internal struct AcPpEndlineObject
{
    public AcPpLineObject LineObject;
}

[StructLayout(LayoutKind.Sequential)]
internal struct AcPpInlineObject
{
    public AcPpLineObject LineObject;
}

[StructLayout(LayoutKind.Sequential)]
internal struct AcPpInlineEntity
{
    public AcPpInlineObject InlineObject;
}

[StructLayout(LayoutKind.Sequential)]
internal struct AcPpInlineGap
{
    public AcPpInlineObject InlineObject;
}

[StructLayout(LayoutKind.Sequential)]
internal struct AcPpInlineIntersection
{
    public AcPpInlineObject InlineObject;
}

/// <summary>A gap of a line: its type, the vertex span it sits on and the tolerance it is found with.</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct AcPpGap
{
    public int GapType;
    public int Index;
    public double Tolerance;
}

/// <summary>A granular object: its place in the order of its line's pieces.</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct AcPpGranularObject
{
    public uint SequenceNumber;
}

[StructLayout(LayoutKind.Sequential)]
internal struct AcPpGranularInlineAsset
{
    public AcPpGranularObject GranularObject;
}

[StructLayout(LayoutKind.Sequential)]
internal struct AcPpGranularTee
{
    public AcPpGranularObject GranularObject;
}

[StructLayout(LayoutKind.Sequential)]
internal struct AcPpGranularTubing
{
    public AcPpGranularObject GranularObject;
}

/// <summary>The granular pieces of a line, kept until Save writes them (Saved counts the saves).</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct AcPpGranularInfo
{
    public int Saved;
}

/// <summary>A tag format: the class it tags, its format string, description (native UTF-16 strings) and flags.</summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct AcPpTagFormat
{
    public char* ClassName;
    public char* FormatString;
    public char* Description;
    public uint FlagValue;
}

/// <summary>A style: its name, the class of the objects it draws, description and scale mode.</summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct AcPpStyle
{
    internal enum ScaleMode
    {
        none = 0,
        Absolute = 1
    }

    public char* Name;
    public char* ClassName;
    public char* Description;
    public ScaleMode Scale;
    public AcDbObjectId BlockTableRecord;
    // The settings 047's import sets: the block's name, the tag kind, and which entity properties come from the drawing
    // (UseDatabase* flags, one bit each: color, layer, linetype, linetype scale, lineweight, plot style).
    public char* SymbolName;
    public int TagType;
    public int UseDatabaseFlags;
    // The symbol's library path and the style's colour (method, index, packed RGB; method 0 = not set, by layer).
    public char* SymbolPath;
    public int ColorMethod;
    public short ColorIndex;
    public int ColorRgb;
}

/// <summary>An asset style: how assets join lines, how they are inserted, and the style of the nozzles it adds.</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct AcPpAssetStyle
{
    internal enum JoinType
    {
        EndLine = 0,
        InLine = 1,
        SegmentBreaker = 2,
        NoJoin = 3,
        SegmentGroupBreaker = 4
    }

    public AcPpStyle Style;
    public JoinType Join;
    public byte RotateOnInsert;
    public byte ScaleOnInsert;
    public byte MirrorOnInsert;
    public byte AutoNozzle;
    public double ScaleFactor;
    public AcDbObjectId AutoNozzleStyleId;
}

/// <summary>An off-page connector style.</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct AcPpOffPageConnectorStyle
{
    public AcPpAssetStyle AssetStyle;
}

/// <summary>
/// A line style: the priority its gaps take, whether it shows its flow direction, its flag and sline types, and the
/// styles of its flow arrows and multilines.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct AcPpLineStyle
{
    internal enum FlagType
    {
        PromptToInsertFlag = 0,
        NoFlag = 1
    }

    internal enum SlineType
    {
        PolylineType = 0,
        MultilineType = 1
    }

    public AcPpStyle Style;
    public int GapPriority;
    public byte ShowFlowDirection;
    public FlagType Flag;
    public SlineType Sline;
    public AcDbObjectId FlowArrowStyleId;
    public AcDbObjectId MlineStyleId;
    // The entity properties the line style draws with (color: its method, index and RGB; method 0 when never set).
    public byte ColorMethod;
    public short ColorIndex;
    public byte Red, Green, Blue;
    public AcDbObjectId LayerId;
    public AcDbObjectId LinetypeId;
    public double LinetypeScale;
    public int LineWeight;
    public char* PlotStyleName;
}

/// <summary>An annotation style: how its annotations are inserted, led, turned, offset and scaled.</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct AcPpAnnotationStyle
{
    public AcPpStyle Style;
    public byte Simple;
    public int AutoInsert;
    public int Leader;
    public int Orientation;
    public byte Linked;
    public byte UseTargetProps;
    public byte ScaleOnInsert;
    public Point2d PositionalOffset;
    public double ScaleFactor;
}

/// <summary>The line group manager: the data links manager (a handle of it) whose project holds the groups.</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct AcPpLineGroupManager
{
    public IntPtr DataLinksManager;
}

/// <summary>The off-page connection manager: the data links manager (a handle of it) whose project holds the connections.</summary>
[StructLayout(LayoutKind.Sequential)]
internal struct AcPpOffpageConnectionManager
{
    public IntPtr DataLinksManager;
}

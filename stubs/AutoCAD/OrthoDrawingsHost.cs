// Stand-in for the CAD host's members the ortho drawings plug-in calls beyond the rest of this stand-in:
// nested entity and distance prompts, transient graphics, layouts and the layout manager, external references
// (attach/detach by file, the xref graph), table hit tests and row types, drawing traits, and small database values.
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.EditorInput
{
    public class PromptNestedEntityOptions : PromptEntityOptions
    {
        public PromptNestedEntityOptions(string message) : base(message) { }
        public bool UseNonInteractivePickPoint { get; set; }
        public Point3d NonInteractivePickPoint { get; set; }
    }

    /// <summary>A picked entity; the stand-in picks top-level entities, so there are no containers.</summary>
    public sealed class PromptNestedEntityResult : PromptResult
    {
        internal PromptNestedEntityResult(PromptEntityResult result) : base(result.Status, result.StringResult)
        {
            ObjectId = result.ObjectId;
            PickedPoint = result.PickedPoint;
        }
        public ObjectId ObjectId { get; }
        public Point3d PickedPoint { get; }
        /// <summary>
        /// The transform is always identity and there are never containers, because only top-level
        /// entities are picked here. The host returns the block nesting and the transform to world
        /// coordinates for a nested pick.
        /// </summary>
        public Matrix3d Transform => Matrix3d.Identity;
        public ObjectId[] GetContainers() => new ObjectId[0];
    }

    public class PromptDistanceOptions : PromptDoubleOptions
    {
        public PromptDistanceOptions(string message) : base(message) { }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
        public bool Only2d { get; set; }
    }

    public class PickPointDescriptor
    {
        internal PickPointDescriptor(Point3d pointOnLine, Vector3d direction) { PointOnLine = pointOnLine; Direction = direction; }
        public Point3d PointOnLine { get; }
        public Vector3d Direction { get; }
    }

    public class PickPointSelectedSubObject : SelectedSubObject
    {
        public PickPointSelectedSubObject(FullSubentityPath path, Point3d pointOnLine, Vector3d direction) : base(path) { PickPoint = new PickPointDescriptor(pointOnLine, direction); }
        public PickPointDescriptor PickPoint { get; }
    }

    public sealed partial class Editor
    {
        /// <summary>The current viewport: the first viewport of the current layout, else null.</summary>
        public ObjectId ActiveViewportId
        {
            get
            {
                Database db = Document.Database;
                ObjectId layoutId = LayoutManager.Current.GetLayoutId(LayoutManager.Current.CurrentLayout);
                if (!(layoutId.Object is Layout layout) || !(layout.BlockTableRecordId.Object is BlockTableRecord space))
                    return ObjectId.Null;
                // Takes the first viewport entity in the current layout's block, which need not be
                // the viewport the host treats as active.
                return space.Entities().OfType<Viewport>().Select(v => v.ObjectId).FirstOrDefault();
            }
        }

        public PromptNestedEntityResult GetNestedEntity(PromptNestedEntityOptions options) => new PromptNestedEntityResult(GetEntity(options));
        /// <summary>
        /// BasePoint, UseBasePoint and Only2d are never read, so the distance can only be typed as
        /// a number. The host also lets the user pick two points.
        /// </summary>
        public PromptDoubleResult GetDistance(string message) => GetDouble(new PromptDistanceOptions(message));
        public PromptDoubleResult GetDistance(PromptDistanceOptions options) => GetDouble(options);
    }
}

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public enum TransientDrawingMode { DirectShortTerm = 0, DirectTopmost = 1, Highlight = 2, Main = 3, Sprite = 4, Contrast = 5 }

    /// <summary>Transient graphics: the drawables shown over the drawing until erased.</summary>
    public class TransientManager
    {
        private readonly List<Drawable> m_transients = new List<Drawable>();
        public static TransientManager CurrentTransientManager { get; } = new TransientManager();
        /// <summary>
        /// Only records the drawable, and the mode, sub-mode and viewport numbers are ignored.
        /// Nothing is drawn, unlike in the host, and UpdateTransient does nothing.
        /// </summary>
        public bool AddTransient(Drawable drawable, TransientDrawingMode mode, int subDrawingMode, Autodesk.AutoCAD.Geometry.IntegerCollection viewportNumbers) { m_transients.Add(drawable); return true; }
        public bool EraseTransient(Drawable drawable, Autodesk.AutoCAD.Geometry.IntegerCollection viewportNumbers) => m_transients.Remove(drawable);
        public void UpdateTransient(Drawable drawable, Autodesk.AutoCAD.Geometry.IntegerCollection viewportNumbers) { }
        internal IReadOnlyList<Drawable> Transients => m_transients;
    }

}

namespace Autodesk.AutoCAD.Geometry
{
    public class IntegerCollection : List<int>
    {
        public IntegerCollection() { }
        public IntegerCollection(int[] values) : base(values) { }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum XrefStatus { NotAnXref = 0, Resolved = 1, Unloaded = 2, Unreferenced = 3, FileNotFound = 4, Unresolved = 5 }

    public enum TableHitTestType { None = 0, Cell = 1, RowGrip = 2, ColumnGrip = 3, GripPoint = 4 }

    public class TableHitTestInfo
    {
        internal TableHitTestInfo(TableHitTestType type, int row, int column) { Type = type; Row = row; Column = column; }
        public TableHitTestType Type { get; }
        public int Row { get; }
        public int Column { get; }
    }

    public partial class Table
    {
        /// <summary>Title and header rows are the rows whose cells carry the _TITLE/_HEADER cell style.</summary>
        public RowType RowType(int row)
        {
            string style = CellAt(row, 0).Style ?? string.Empty;
            if (style.Equals("_TITLE", StringComparison.OrdinalIgnoreCase)) return DatabaseServices.RowType.TitleRow;
            if (style.Equals("_HEADER", StringComparison.OrdinalIgnoreCase)) return DatabaseServices.RowType.HeaderRow;
            return DatabaseServices.RowType.DataRow;
        }

        /// <summary>The cell under a point (table rows grow downwards from the insertion point).</summary>
        public TableHitTestInfo HitTest(Point3d point, Vector3d viewVector)
        {
            // Treats every row as RowHeight tall and every column as ColumnWidth wide, and ignores
            // viewVector, so it reports cells, never grips. With Position.Y 10, RowHeight 2 and
            // point.Y 7, row = floor(1.5) = 1.
            int row = (int)Math.Floor((Position.Y - point.Y) / RowHeight), column = (int)Math.Floor((point.X - Position.X) / ColumnWidth);
            if (row < 0 || row >= Rows.Count || column < 0 || column >= Columns.Count)
                return new TableHitTestInfo(TableHitTestType.None, -1, -1);
            return new TableHitTestInfo(TableHitTestType.Cell, row, column);
        }

        public void ClearSubSelection() { SubSelection = null; }
    }

    public partial class TableStyle : Autodesk.AutoCAD.Interop.Common.IAcadTableStyle
    {
        private readonly Dictionary<int, double> m_textHeights = new Dictionary<int, double>();
        private readonly Dictionary<string, Autodesk.AutoCAD.Interop.Common.AcCellAlignment> m_alignments = new Dictionary<string, Autodesk.AutoCAD.Interop.Common.AcCellAlignment>(StringComparer.OrdinalIgnoreCase);
        /// <summary>The style's COM face (cell styles by name).</summary>
        public object AcadObject => this;
        public void SetAlignment2(string cellStyle, Autodesk.AutoCAD.Interop.Common.AcCellAlignment alignment) => m_alignments[cellStyle] = alignment;
        public Autodesk.AutoCAD.Interop.Common.AcCellAlignment GetAlignment2(string cellStyle) => m_alignments.TryGetValue(cellStyle, out var alignment) ? alignment : Autodesk.AutoCAD.Interop.Common.AcCellAlignment.acTopLeft;
        public void CreateCellStyleFromStyle(string cellStyle, string sourceCellStyle)
        {
            if (!CellStyles.Contains(cellStyle)) CellStyles.Add(cellStyle);
            if (m_alignments.TryGetValue(sourceCellStyle, out var alignment)) m_alignments[cellStyle] = alignment;
        }
        /// <summary>The text height of the row types in the mask (1 data, 2 header, 4 title).</summary>
        public void SetTextHeight(double height, int rowTypes)
        {
            foreach (int rowType in new[] { 1, 2, 4 }.Where(t => (rowTypes & t) != 0))
                m_textHeights[rowType] = height;
        }
    }

    public partial class Viewport
    {
        public Point3d CenterPoint { get; set; }
        public double Width { get; set; } = 1;
        public double Height { get; set; } = 1;
        public double CustomScale { get; set; } = 1;
        public ObjectId NonRectClipEntityId { get; set; }
    }

    public sealed partial class BlockTableRecord
    {
        private string m_pathName;
        public string PathName { get => m_pathName; set { AssertWriteEnabled(); m_pathName = value; } }
        public XrefStatus XrefStatus { get; set; } = XrefStatus.NotAnXref;
    }

    public class XrefGraphNode
    {
        internal XrefGraphNode(string name, ObjectId blockTableRecordId, XrefStatus status) { Name = name; BlockTableRecordId = blockTableRecordId; XrefStatus = status; }
        public string Name { get; }
        public ObjectId BlockTableRecordId { get; }
        public XrefStatus XrefStatus { get; }
    }

    /// <summary>The host drawing (node 0) and the drawings it references.</summary>
    public class XrefGraph
    {
        private readonly List<XrefGraphNode> m_nodes;
        internal XrefGraph(List<XrefGraphNode> nodes) { m_nodes = nodes; }
        public int NumNodes => m_nodes.Count;
        public XrefGraphNode GetXrefNode(int index) => m_nodes[index];
        public XrefGraphNode HostDrawing => m_nodes[0];
    }

    public sealed partial class Database
    {
        public ObjectId Cmaterial { get; set; }

        /// <summary>The extents of the paper space entities (origin when there are none).</summary>
        public Point3d Pextmin => PaperExtents().MinPoint;
        public Point3d Pextmax => PaperExtents().MaxPoint;

        private Extents3d PaperExtents()
        {
            var space = ((BlockTable)BlockTableId.Object).Cast<ObjectId>().Select(id => id.Object).OfType<BlockTableRecord>()
                .FirstOrDefault(b => string.Equals(b.Name, BlockTableRecord.PaperSpace, StringComparison.OrdinalIgnoreCase));
            Extents3d? extents = null;
            foreach (Entity entity in space == null ? Enumerable.Empty<Entity>() : space.Entities())
            {
                Extents3d e;
                try { e = entity.GeometricExtents; } catch (Runtime.Exception) { continue; }
                if (extents.HasValue) e.AddExtents(extents.Value);
                extents = e;
            }
            return extents ?? new Extents3d(Point3d.Origin, Point3d.Origin);
        }
        public int Luprec { get; set; } = 4;
        public event EventHandler DatabaseToBeDestroyed;

        /// <summary>The ACAD_LAYOUT dictionary: the drawing's layouts by name.</summary>
        public ObjectId LayoutDictionaryId
        {
            get
            {
                var named = (DBDictionary)NamedObjectsDictionaryId.Object;
                if (named.Contains("ACAD_LAYOUT")) return named.GetAt("ACAD_LAYOUT");
                var layouts = new DBDictionary();
                AddDBObject(layouts, NamedObjectsDictionaryId);
                named.AddEntry("ACAD_LAYOUT", layouts.ObjectId);
                return layouts.ObjectId;
            }
        }

        /// <summary>An external reference: a block named blockName that stands for the drawing file.</summary>
        public ObjectId AttachXref(string fileName, string blockName)
        {
            var block = new BlockTableRecord { Name = blockName, PathName = fileName };
            var table = (BlockTable)BlockTableId.Object;
            AddDBObject(block, BlockTableId);
            table.AddRecord(block);
            // Only a block record holding the path is made, and the drawing file is not read. The
            // status comes from whether the file exists.
            block.XrefStatus = File.Exists(fileName) ? XrefStatus.Resolved : XrefStatus.FileNotFound;
            return block.ObjectId;
        }

        public void DetachXref(ObjectId xrefId)
        {
            if (xrefId.Object is BlockTableRecord block && block.PathName != null)
                block.Erase();
        }

        /// <summary>
        /// includeGhosts is ignored and nested references are not followed. Node 0 is this drawing,
        /// and each later node is a block of this database that has a path.
        /// </summary>
        public XrefGraph GetHostDwgXrefGraph(bool includeGhosts)
        {
            var nodes = new List<XrefGraphNode> { new XrefGraphNode(Filename, ObjectId.Null, XrefStatus.NotAnXref) };
            foreach (BlockTableRecord block in ((BlockTable)BlockTableId.Object).Cast<ObjectId>().Where(id => !id.IsErased).Select(id => id.Object).OfType<BlockTableRecord>())
                if (!string.IsNullOrEmpty(block.PathName))
                    nodes.Add(new XrefGraphNode(block.Name, block.ObjectId, block.XrefStatus));
            return new XrefGraph(nodes);
        }
    }

    /// <summary>The layouts of the active drawing and the current one (CTAB).</summary>
    public class LayoutManager
    {
        public static LayoutManager Current { get; } = new LayoutManager();

        public string CurrentLayout
        {
            get => Convert.ToString(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CTAB"));
            set => Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("CTAB", value);
        }

        public ObjectId GetLayoutId(string name)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            var layouts = (DBDictionary)db.LayoutDictionaryId.Object;
            return layouts.Contains(name) ? layouts.GetAt(name) : ObjectId.Null;
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class WhoHasInfo
    {
        internal WhoHasInfo(string fileName) { FileName = fileName; }
        public string FileName { get; }
        public string UserName { get; set; } = string.Empty;
        public string ComputerName { get; set; } = string.Empty;
        public DateTime OpenTime { get; set; }
        public bool IsFileLocked { get; set; }
    }

    public sealed partial class Document
    {
        public event EventHandler CloseWillStart;
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static partial class Application
    {
        /// <summary>Who holds a drawing file open: the stand-in keeps no lock files, so nobody.</summary>
        public static WhoHasInfo GetWhoHasInfo(string fileName) => new WhoHasInfo(fileName);
    }
}

namespace Autodesk.AutoCAD.Interop.Common
{
    public enum AcCellAlignment { acTopLeft = 1, acTopCenter = 2, acTopRight = 3, acMiddleLeft = 4, acMiddleCenter = 5, acMiddleRight = 6, acBottomLeft = 7, acBottomCenter = 8, acBottomRight = 9 }

    public interface IAcadTableStyle
    {
        void SetAlignment2(string cellStyle, AcCellAlignment alignment);
        AcCellAlignment GetAlignment2(string cellStyle);
        void CreateCellStyleFromStyle(string cellStyle, string sourceCellStyle);
    }
}

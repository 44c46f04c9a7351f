// Stand-in for the CAD host's viewport table and symbol name services (Autodesk.AutoCAD.DatabaseServices.ViewportTable /
// ViewportTableRecord / SymbolUtilityServices) and the drawing's text size and undo switch (Database.Textsize,
// DisableUndoRecording).
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed class ViewportTable : SymbolTable { }

    public sealed class ViewportTableRecord : SymbolTableRecord
    {
        public Vector3d ViewDirection { get; set; } = Vector3d.ZAxis;
        public Point3d Target { get; set; }
        public Point2d CenterPoint { get; set; }
        public double Height { get; set; } = 10;
        public double Width { get; set; } = 10;
        public double ViewTwist { get; set; }
        public CoordinateSystem3d Ucs { get; private set; } = CoordinateSystem3d.Identity;

        public void SetUcs(Point3d origin, Vector3d xAxis, Vector3d yAxis) => Ucs = new CoordinateSystem3d(origin, xAxis, yAxis);
    }

    public sealed class UcsTableRecord : SymbolTableRecord
    {
        public Point3d Origin { get; set; }
        public Vector3d XAxis { get; set; } = Vector3d.XAxis;
        public Vector3d YAxis { get; set; } = Vector3d.YAxis;
    }

    public partial class Viewport
    {
        public Vector3d ViewDirection { get; set; } = Vector3d.ZAxis;
        public Point3d ViewTarget { get; set; }
        public CoordinateSystem3d Ucs { get; private set; } = CoordinateSystem3d.Identity;

        public void SetUcs(Point3d origin, Vector3d xAxis, Vector3d yAxis) => Ucs = new CoordinateSystem3d(origin, xAxis, yAxis);
    }

    public sealed partial class Database
    {
        public double Textsize { get; set; } = 0.2;
        public double Dimtxt { get; set; } = 0.18;
        public ObjectId Ucsname { get; set; }
        public bool UndoRecording { get; private set; } = true;

        public void DisableUndoRecording(bool disable) => UndoRecording = !disable;

        /// <summary>The layout viewports of the drawing's paper spaces.</summary>
        public ObjectIdCollection GetViewports(bool allowDuplicates)
        {
            var ids = new ObjectIdCollection();
            foreach (BlockTableRecord space in ((BlockTable)BlockTableId.Object).Cast<ObjectId>().Select(id => id.Object).OfType<BlockTableRecord>().Where(b => b.IsLayout))
                foreach (Entity entity in space.Entities().Where(e => e is Viewport))
                    ids.Add(entity.ObjectId);
            return ids;
        }

        /// <summary>The viewport table, made with its "*Active" viewport when first asked for.</summary>
        public ObjectId ViewportTableId
        {
            get
            {
                ViewportTable table = Objects.OfType<ViewportTable>().FirstOrDefault();
                if (table == null)
                {
                    table = new ViewportTable();
                    AddDBObject(table, ObjectId.Null);
                    var active = new ViewportTableRecord { Name = SymbolUtilityServices.ViewportActiveName };
                    AddDBObject(active, table.ObjectId);
                    table.AddRecord(active);
                }
                return table.ObjectId;
            }
        }
    }

    public static class SymbolUtilityServices
    {
        public const string TextStyleStandardName = "Standard";
        public const string ViewportActiveName = "*Active";
        public static bool IsBlockLayoutName(string name) => name != null && (name.StartsWith("*Model_Space", StringComparison.OrdinalIgnoreCase) || name.StartsWith("*Paper_Space", StringComparison.OrdinalIgnoreCase));

        private static readonly char[] s_invalidSymbolChars = "<>/\\\":;?*|,=`".ToCharArray();

        private static bool IsInvalidSymbolChar(char c, bool allowVerticalBar) => Array.IndexOf(s_invalidSymbolChars, c) >= 0 && !(allowVerticalBar && c == '|');

        /// <summary>Throws eInvalidInput for a name a symbol table record cannot take (blank, or holding &lt;&gt;/\":;?*|,=`).</summary>
        public static void ValidateSymbolName(string name, bool allowVerticalBar)
        {
            if (string.IsNullOrWhiteSpace(name) || name.Any(c => IsInvalidSymbolChar(c, allowVerticalBar)))
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput);
        }

        /// <summary>The name with each character a symbol name cannot hold replaced by an underscore.</summary>
        public static string RepairSymbolName(string name, bool allowVerticalBar) =>
            new string((name ?? string.Empty).Select(c => IsInvalidSymbolChar(c, allowVerticalBar) ? '_' : c).ToArray());

        public const string LayerZeroName = "0";

        public static bool IsTextStyleStandardName(string name) => string.Equals(name, TextStyleStandardName, StringComparison.OrdinalIgnoreCase);

        public static ObjectId GetBlockModelSpaceId(Database database) => ((BlockTable)database.BlockTableId.Object)[BlockTableRecord.ModelSpace];

        public static ObjectId GetBlockPaperSpaceId(Database database) => ((BlockTable)database.BlockTableId.Object)[BlockTableRecord.PaperSpace];
    }

    public sealed partial class DimStyleTableRecord
    {
        private ObjectId m_dimtxsty;

        /// <summary>The style's text style; the drawing's current text style until one is set.</summary>
        public ObjectId Dimtxsty { get => m_dimtxsty.IsNull && Database != null ? Database.Textstyle : m_dimtxsty; set => m_dimtxsty = value; }
        public int Dimlunit { get; set; } = 2;
    }

    public sealed partial class TextStyleTableRecord
    {
        public double ObliquingAngle { get; set; }
        public double XScale { get; set; } = 1;
    }
}

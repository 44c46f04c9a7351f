/*
 * Reads a small P&ID drawing text into an AutoCAD database and checks, through the typed wrappers,
 * an inline asset, an off-page connector, their styles, a tag format and two line segments. It
 * then edits the asset, saves the drawing and reads it again to check that the edits persist. Each
 * test works on its own temporary copy of the same drawing text, with objects opened in a
 * transaction and found by handle.
 */
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.Styles;
using Autodesk.ProcessPower.TagFormats;
using Xunit;

namespace PnIDObjects.Tests
{
    /// <summary>A P&amp;ID drawing read and edited through the wrappers, as the P&amp;ID commands (006, 034, 047 ...) use them.</summary>
    public class PnIDDrawingTests
    {
        private const string Drawing =
            "AcPpLineSegment handle=20 vertex=0,0,0 vertex=10,0,0\n" +
            "AcPpLineSegment handle=21 vertex=10,0,0 vertex=10,8,0\n" +
            "DBDictionary handle=40 key=Autodesk_PNP\n" +
            "DBDictionary handle=41 owner=40 key=PNP_TAGFORMAT\n" +
            "DBDictionary handle=42 owner=40 key=PNP_STYLES\n" +
            "AcPpTagFormat owner=41 key=Pump class=Pump format=\"P-{Number}\"\n" +
            "AcPpAssetStyle handle=50 owner=42 key=PumpStyle name=PumpStyle class=Pump join=InLine scalefactor=2 rotate=true\n" +
            "AcPpOffPageConnectorStyle handle=51 owner=42 key=OPC name=OPC class=OffPageConnector join=EndLine\n" +
            "AcPpPnIDAnnotation handle=32 leader=true\n" +
            "AcPpAsset handle=30 position=5,0,0 angle=1.5 type=InlineAsset inline=#20 style=#50 annotation=#32\n" +
            "AcPpOffPage handle=31 position=10,8,0 type=OffPageConnector end=#21 style=#51\n";

        private static string NewDrawing()
        {
            string drawing = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".txt");
            File.WriteAllText(drawing, Drawing);
            return drawing;
        }

        private static Database Read(string drawing)
        {
            // An empty database with no default objects, which ReadDwgFile then fills from the
            // file.
            var db = new Database(false, true);
            db.ReadDwgFile(drawing, FileOpenMode.OpenForReadAndAllShare, false, null);
            return db;
        }

        /// <summary>
        /// Turns a handle into an ObjectId and opens it for read; the cast throws if the object is
        /// not a T.
        /// </summary>
        private static T Get<T>(Transaction tr, Database db, long handle) where T : DBObject =>
            (T)tr.GetObject(db.GetObjectId(false, new Handle(handle), 0), OpenMode.ForRead);

        /// <summary>
        /// Handle values keep the collection's own order, so the asserts compare order as well as
        /// contents.
        /// </summary>
        private static long[] Handles(ObjectIdCollection ids) => ids.Cast<ObjectId>().Select(id => id.Handle.Value).ToArray();

        [Fact]
        public void DrawingIsReadThroughTheWrappers()
        {
            Database db = Read(NewDrawing());

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var pump = Get<Asset>(tr, db, 0x30);
                // The text gives the asset no flip, so IsFlipped is false; HasLeaderLine is true,
                // and the asset's annotation 32 carries leader=true.
                Assert.Equal(new object[] { AssetType.InlineAsset, new Point3d(5, 0, 0), 1.5, false, true, "PumpStyle" },
                    new object[] { pump.Type, pump.Position, pump.XAxisAngle, pump.IsFlipped, pump.HasLeaderLine, ((Style)tr.GetObject(pump.StyleId, OpenMode.ForRead)).Name });
                Assert.Equal(new long[] { 0x20 }, Handles(pump.GetLineSegmentIds(AssetContext.ContextInline)));
                Assert.Empty(Handles(pump.GetLineSegmentIds(AssetContext.ContextEnd)));
                var offPage = Get<OffPage>(tr, db, 0x31);
                Assert.Equal(new long[] { 0x21 }, Handles(offPage.GetLineSegmentIds(AssetContext.ContextEnd)));
                var opcStyle = (AssetStyle)tr.GetObject(offPage.StyleId, OpenMode.ForRead);
                // The off-page style is read through AssetStyle but is an OffPageConnectorStyle at
                // run time.
                Assert.Equal(new object[] { "OffPageConnectorStyle", "OffPageConnector" }, new object[] { opcStyle.GetType().Name, opcStyle.ClassName });

                Assert.Equal(0, Get<LineSegment>(tr, db, 0x20).GetIndexAtPoint(false, new Point3d(5, 0, 0)));
                Assert.Equal(-1, Get<LineSegment>(tr, db, 0x21).GetIndexAtPoint(false, new Point3d(5, 0, 0)));

                // The tag format is reached by key: named objects, then Autodesk_PNP, then
                // PNP_TAGFORMAT, then Pump.
                var nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                var pnp = (DBDictionary)tr.GetObject(nod.GetAt("Autodesk_PNP"), OpenMode.ForRead);
                var tagFormat = (TagFormat)tr.GetObject(((DBDictionary)tr.GetObject(pnp.GetAt("PNP_TAGFORMAT"), OpenMode.ForRead)).GetAt("Pump"), OpenMode.ForRead);
                Assert.Equal(new[] { "Pump", "P-{Number}" }, new[] { tagFormat.ClassName, tagFormat.FormatString });
                var pumpStyle = (AssetStyle)tr.GetObject(pump.StyleId, OpenMode.ForRead);
                // join=InLine comes back as the JoinType named InLine, scalefactor=2 as 2.0 and
                // rotate=true as RotateOnInsert.
                Assert.Equal(new object[] { "Pump", "InLine", 2.0, true }, new object[] { pumpStyle.ClassName, pumpStyle.JoinType.ToString(), pumpStyle.ScaleFactor, pumpStyle.RotateOnInsert });
                tr.Commit();
            }
        }

        [Fact]
        public void EditedAssetKeepsItsValuesWhenTheSavedDrawingIsReadAgain()
        {
            string drawing = NewDrawing();
            Database db = Read(drawing);
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var pump = (Asset)tr.GetObject(db.GetObjectId(false, new Handle(0x30), 0), OpenMode.ForWrite);
                pump.Position = new Point3d(2, 3, 0);
                pump.IsFlipped = true;
                pump.AddLineSegmentId(db.GetObjectId(false, new Handle(0x21), 0), AssetContext.ContextEnd);
                tr.Commit();
            }
            // The drawing is saved over the same file and then read into a new database, so the
            // values come from the file and not from memory.
            db.SaveAs(drawing, DwgVersion.Current);

            db = Read(drawing);

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var pump = Get<Asset>(tr, db, 0x30);
                Assert.Equal(new object[] { new Point3d(2, 3, 0), 1.5, true, "PumpStyle" },
                    new object[] { pump.Position, pump.XAxisAngle, pump.IsFlipped, ((Style)tr.GetObject(pump.StyleId, OpenMode.ForRead)).Name });
                // Adding 21 in the end context leaves the inline list at 20, and the angle, which
                // was never set, keeps 1.5.
                Assert.Equal(new long[] { 0x20 }, Handles(pump.GetLineSegmentIds(AssetContext.ContextInline)));
                Assert.Equal(new long[] { 0x21 }, Handles(pump.GetLineSegmentIds(AssetContext.ContextEnd)));
                tr.Commit();
            }
        }
    }
}

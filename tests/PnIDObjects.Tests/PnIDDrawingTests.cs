using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.Styles;
using Autodesk.ProcessPower.TagFormats;
using Xunit;

namespace PnIDObjects.Tests
{
    /// <summary>Stands in for a P&amp;ID command (as 006's or 034's): lists and edits the drawing's P&amp;ID objects through the wrappers.</summary>
    public class PnIDCommands
    {
        private static void Write(string text) => Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(text + "\n");

        private static string Handles(ObjectIdCollection ids) => string.Join(",", ids.Cast<ObjectId>().Select(id => id.Handle.ToString()));

        [CommandMethod("PIDLIST")]
        public static void List()
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var modelSpace = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                foreach (ObjectId id in modelSpace)
                {
                    DBObject obj = tr.GetObject(id, OpenMode.ForRead);
                    if (obj is Asset asset)
                    {
                        var style = asset.StyleId.IsNull ? null : (Style)tr.GetObject(asset.StyleId, OpenMode.ForRead);
                        Write($"{id.Handle} {asset.GetType().Name} {asset.Type} at {asset.Position} angle={asset.XAxisAngle} flipped={asset.IsFlipped} leader={asset.HasLeaderLine} style={style?.Name}" +
                              $" unassigned={Handles(asset.LineSegmentIds)} inline={Handles(asset.GetLineSegmentIds(AssetContext.ContextInline))}" +
                              $" start={Handles(asset.GetLineSegmentIds(AssetContext.ContextStart))} end={Handles(asset.GetLineSegmentIds(AssetContext.ContextEnd))}");
                    }
                    else if (obj is LineSegment segment)
                    {
                        Write($"{id.Handle} LineSegment {segment.StartPoint}-{segment.EndPoint} span at (5,0,0)={segment.GetIndexAtPoint(false, new Point3d(5, 0, 0))}");
                    }
                }
                var nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                var pnp = (DBDictionary)tr.GetObject(nod.GetAt("Autodesk_PNP"), OpenMode.ForRead);
                foreach (DBDictionaryEntry entry in (DBDictionary)tr.GetObject(pnp.GetAt("PNP_TAGFORMAT"), OpenMode.ForRead))
                {
                    var tagFormat = (TagFormat)tr.GetObject(entry.Value, OpenMode.ForRead);
                    Write($"tag format {entry.Key}: {tagFormat.ClassName} {tagFormat.FormatString}");
                }
                foreach (DBDictionaryEntry entry in (DBDictionary)tr.GetObject(pnp.GetAt("PNP_STYLES"), OpenMode.ForRead))
                {
                    if (tr.GetObject(entry.Value, OpenMode.ForRead) is AssetStyle assetStyle)
                        Write($"style {assetStyle.Name} ({assetStyle.GetType().Name}, {assetStyle.ClassName}): join={assetStyle.JoinType} scale={assetStyle.ScaleFactor} rotate={assetStyle.RotateOnInsert}");
                }
                tr.Commit();
            }
        }

        /// <summary>Moves and flips an asset and attaches a segment at its end.</summary>
        [CommandMethod("PIDEDIT")]
        public static void Edit()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            ObjectId assetId = doc.Editor.GetEntity("Select asset").ObjectId;
            Point3d position = doc.Editor.GetPoint("New position").Value;
            ObjectId segmentId = doc.Editor.GetEntity("Select line segment").ObjectId;
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                var asset = (Asset)tr.GetObject(assetId, OpenMode.ForWrite);
                asset.Position = position;
                asset.IsFlipped = true;
                asset.AddLineSegmentId(segmentId, AssetContext.ContextEnd);
                tr.Commit();
            }
        }
    }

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

        private static string RunHost(string drawing, string answers, params string[] commands)
        {
            var args = new[] { drawing, typeof(Asset).Assembly.Location, typeof(PnIDCommands).Assembly.Location }.Concat(commands).ToArray();
            var output = new StringWriter();
            int exitCode = HostRunner.Program.Run(args, new StringReader(answers), output);
            Assert.True(exitCode == 0, output.ToString());
            return output.ToString().Replace("\r", "");
        }

        private static string NewDrawing()
        {
            string drawing = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".txt");
            File.WriteAllText(drawing, Drawing);
            return drawing;
        }

        [Fact]
        public void DrawingIsReadThroughTheWrappers()
        {
            string output = RunHost(NewDrawing(), "", "PIDLIST");

            Assert.Contains("30 Asset InlineAsset at (5,0,0) angle=1.5 flipped=False leader=True style=PumpStyle unassigned= inline=20 start= end=\n", output);
            Assert.Contains("31 OffPage OffPageConnector at (10,8,0) angle=0 flipped=False leader=False style=OPC unassigned= inline= start= end=21\n", output);
            Assert.Contains("20 LineSegment (0,0,0)-(10,0,0) span at (5,0,0)=0\n", output);
            Assert.Contains("21 LineSegment (10,0,0)-(10,8,0) span at (5,0,0)=-1\n", output);
            Assert.Contains("tag format Pump: Pump P-{Number}\n", output);
            Assert.Contains("style PumpStyle (AssetStyle, Pump): join=InLine scale=2 rotate=True\n", output);
            Assert.Contains("style OPC (OffPageConnectorStyle, OffPageConnector): join=EndLine scale=1 rotate=False\n", output);
        }

        [Fact]
        public void EditedAssetKeepsItsValuesWhenTheSavedDrawingIsReadAgain()
        {
            string drawing = NewDrawing();
            RunHost(drawing, "30\n2,3\n21\n", "PIDEDIT", "QSAVE");

            string output = RunHost(drawing, "", "PIDLIST");

            Assert.Contains("30 Asset InlineAsset at (2,3,0) angle=1.5 flipped=True leader=True style=PumpStyle unassigned= inline=20 start= end=21\n", output);
            Assert.Contains("tag format Pump: Pump P-{Number}\n", output);
            Assert.Contains("style PumpStyle (AssetStyle, Pump): join=InLine scale=2 rotate=True\n", output);
        }
    }
}

/*
 * Builds a small orthographic sheet from end to end and checks the 2D lines it produces. The test
 * writes a text model of a wire box plus a distant line. It creates a SQLite database with a
 * drawings table, creates the sheet-definition schema on it, and defines one sheet with a front
 * view whose box query reads that model. A clipper made from the view is checked against the
 * extents of both objects. A generator built from the sheet, the view name and that clipper then
 * returns the projected lines, which are compared as rounded, sorted strings.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Drawings2d;
using Xunit;

namespace Drawings2dSheets.Tests
{
    public class DwgGeneratorTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own random folder under the temp path. The constructor
        /// creates it and Dispose deletes it with all its contents, so the model text and database
        /// file of one run never meet another's.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public DwgGeneratorTests() { Directory.CreateDirectory(m_folder); }

        public void Dispose() { Directory.Delete(m_folder, true); }

        [Fact]
        public void FrontViewOfAWireBoxIsItsOutlineClippedToTheView()
        {
            // A 10x4x2 wire box at the origin and a line far away from it.
            string model = Path.Combine(m_folder, "Model.txt");
            // Twelve edges, four each along X, Y and Z, spanning x 0..10, y 0..4 and z 0..2.
            string[] box = { "0,0,0 end=10,0,0", "0,4,0 end=10,4,0", "0,0,2 end=10,0,2", "0,4,2 end=10,4,2",
                             "0,0,0 end=0,4,0", "10,0,0 end=10,4,0", "0,0,2 end=0,4,2", "10,0,2 end=10,4,2",
                             "0,0,0 end=0,0,2", "10,0,0 end=10,0,2", "0,4,0 end=0,4,2", "10,4,0 end=10,4,2" };
            // Each entry becomes one "Line start=... end=..." record, and the appended record at x
            // 50..60, y 50 lies outside the view's query box.
            File.WriteAllText(model, string.Concat(box.Select(l => "Line start=" + l + "\n")) + "Line start=50,50,0 end=60,50,0\n");
            PnPDatabaseLink link = new PnPDatabaseLink();
            link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
            link.Add("Data Source", Path.Combine(m_folder, "Ortho.dcf"));
            using (PnPDatabase db = PnPDatabase.Create(link))
            {
                // The drawings table (kept by the project part's cache) holds the sheets.
                PnPTable drawings = new PnPTable("PnPDrawings", db.Tables[PnPDatabase.PnPBase], false);
                foreach (string name in new[] { "Dwg Name", "Path", "PnPDrawingGuid", "DwgTemplateName" })
                    drawings.Columns.Add(new PnPColumn(name, typeof(string), 255));
                drawings.Columns.Add(new PnPColumn("DwgVersion", typeof(int), 0));
                db.Tables.Add(drawings);
                IDwgSheetDefs sheetDefs = Dwg2dDef.CreateDatabaseSchema(new DataLinksManager(db));
                Type sheetType = typeof(Dwg2dDef).Assembly.GetType("Autodesk.ProcessPower.Drawings2d.DwgSheetDef");
                // The sheet type is looked up by name in the definitions assembly and constructed
                // with the sheet-defs object, the sheet name and the template file.
                IDwgSheetDef sheet = (IDwgSheetDef)Activator.CreateInstance(sheetType, sheetDefs, "Ortho1", "orthoTemp.dwt");
                IDwgViewDef.ViewParams viewParams = new IDwgViewDef.ViewParams
                {
                    m_eyePoint = new Point3d(5, -10, 1), m_viewDirection = new Vector3d(0, -1, 0), m_upVector = Vector3d.ZAxis,
                    m_frontClip = 5, m_backClip = -5, m_width = 20, m_height = 10, m_centerPoint = new Point3d(5, 2, 1),
                };
                IDwgViewDef view = Dwg2dDef.NewViewDef(sheetDefs, "Front", ref viewParams);
                Point3d origin = new Point3d(-5, -3, -4);
                Vector3d xAxis = new Vector3d(20, 0, 0), yAxis = new Vector3d(0, 10, 0);
                // The query box starts at (-5,-3,-4) and spans 20 along X and 10 along Y, so it
                // holds the wire box (x 0..10, y 0..4) but not the line at x 50..60.
                view.DwgQuery = Dwg2dDef.NewQueryByBox(sheetDefs, ref origin, ref xAxis, ref yAxis, 10, 0);
                view.DwgQuery.ModelFiles = new[] { new ModelFile(model, Matrix3d.Identity, false, "G1") };
                sheet.DwgViewDefs.Add(view);

                IDwgSetClipper clipper = Dwg2dGen.NewDwgSetClipper(view, 0);
                bool overlap = false;
                // For the box, the call returns true and also sets the ref flag; for the far
                // line's extents it does neither.
                Assert.True(clipper.ExtentsOverlap(new Extents3d(Point3d.Origin, new Point3d(10, 4, 2)), ref overlap));
                Assert.True(overlap);
                Assert.False(clipper.ExtentsOverlap(new Extents3d(new Point3d(50, 50, 0), new Point3d(60, 50, 0)), ref overlap));
                Assert.False(overlap);

                // Looking along -Y, model x maps to sheet X and model z to sheet Y. Relative to
                // the centre (5,2,1) the box spans x -5..5 and z -1..1, and the (100,0,0) offset
                // moves that to 95..105 by -1..1.
                IDwgGenerator generator = Dwg2dGen.NewDwgGenerator(null, sheet, "Front", true, false, clipper, 0,
                    new StringCollection(), new StringCollection(), new StringCollection(), new Vector3d(100, 0, 0), 0);
                // Ordinal sorting puts "(105" before "(95" because '1' sorts below '9', and the
                // expected array follows that order.
                string[] lines = generator.Generate()
                    .Select(l => string.Format("({0:0.##},{1:0.##})-({2:0.##},{3:0.##})", l.StartPoint.X, l.StartPoint.Y, l.EndPoint.X, l.EndPoint.Y))
                    .OrderBy(s => s, StringComparer.Ordinal).ToArray();

                // Seen from the front the box is a 10x2 rectangle about the view centre, moved by the offset.
                Assert.Equal(new[] { "(105,-1)-(105,1)", "(95,-1)-(105,-1)", "(95,-1)-(95,1)", "(95,1)-(105,1)" }, lines);
            }
        }
    }
}

/*
 * Checks how sheet definitions are stored and edited in a SQLite project database. Each test makes
 * a database file in its own temp folder through the shared link helper and creates the
 * sheet-definition schema on it. One test commits a view configuration and a view, reopens the
 * file and reads the configuration back. Another checks that removing a view touches only the
 * sheet that holds it. The third runs a box query over a text model and checks which handles it
 * selects by position, layer and model transform.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Drawings2d;
using Xunit;

namespace Drawings2dSheets.Tests
{
    public class SheetDefsTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public SheetDefsTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// Every call builds a new link to the same Ortho.dcf file in the test folder, so a test
        /// can create the database and later reopen it.
        /// </summary>
        private PnPDatabaseLink Link()
        {
            PnPDatabaseLink link = new PnPDatabaseLink();
            link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
            link.Add("Data Source", Path.Combine(m_folder, "Ortho.dcf"));
            return link;
        }

        /// <summary>
        /// Returns a box query from the origin spanning 10 along X and 10 along Y, shared by the
        /// persistence and selection tests.
        /// </summary>
        private IDwgQueryByBox NewBox(IDwgSheetDefs sheetDefs)
        {
            Point3d origin = Point3d.Origin;
            Vector3d xAxis = new Vector3d(10, 0, 0), yAxis = new Vector3d(0, 10, 0);
            return Dwg2dDef.NewQueryByBox(sheetDefs, ref origin, ref xAxis, ref yAxis, 10, 0);
        }

        [Fact]
        public void SheetDefinitionsAreKeptInThePartDatabase()
        {
            using (PnPDatabase db = PnPDatabase.Create(Link()))
            {
                IDwgSheetDefs sheetDefs = Dwg2dDef.CreateDatabaseSchema(new DataLinksManager(db));
                Dwg2dDef.NewViewConfiguration(sheetDefs, "Front");
                // Adding a second configuration with the same name is refused with a plain
                // Exception.
                Assert.Throws<Exception>(() => Dwg2dDef.NewViewConfiguration(sheetDefs, "Front"));
                IDwgViewDef.ViewParams viewParams = new IDwgViewDef.ViewParams
                {
                    m_eyePoint = new Point3d(0, 0, 10), m_viewDirection = new Vector3d(0, 0, -1), m_upVector = Vector3d.YAxis,
                    m_frontClip = 1, m_backClip = -1, m_width = 20, m_height = 10, m_centerPoint = Point3d.Origin,
                };
                IDwgViewDef view = Dwg2dDef.NewViewDef(sheetDefs, "Top", ref viewParams);
                view.DwgQuery = NewBox(sheetDefs);
                // The changes are accepted here, and the reopened database below finds the "Front"
                // configuration.
                sheetDefs.AcceptChanges();
                // The box's X length equals the length of its 10-unit X axis vector, compared to
                // six decimal places.
                Assert.Equal(10, ((IDwgQueryByBox)view.DwgQuery).XLength, 6);
            }

            // Open reads the existing file rather than making a new one, and
            // CreateSheetDefsInstance attaches to the schema already in it.
            using (PnPDatabase db = PnPDatabase.Open(Link()))
            {
                IDwgSheetDefs sheetDefs = Dwg2dDef.CreateSheetDefsInstance(new DataLinksManager(db));
                // Only "Front" is listed: "Top" was made as a view definition, not as a
                // configuration.
                Assert.Equal(new[] { "Front" }, sheetDefs.ViewConfigurations.Select(c => c.ViewConfigurationName).ToArray());
                sheetDefs.ViewConfigurations.Remove("Front");
                Assert.False(sheetDefs.ViewConfigurations.Contains("Front"));
            }
        }

        [Fact]
        public void RemovingAViewOfAnotherSheetWithTheSameNameKeepsThatView()
        {
            using (PnPDatabase db = PnPDatabase.Create(Link()))
            {
                // The drawings table (kept by the project part's cache) holds the sheets.
                PnPTable drawings = new PnPTable("PnPDrawings", db.Tables[PnPDatabase.PnPBase], false);
                foreach (string name in new[] { "Dwg Name", "Path", "PnPDrawingGuid", "DwgTemplateName" })
                    drawings.Columns.Add(new PnPColumn(name, typeof(string), 255));
                drawings.Columns.Add(new PnPColumn("DwgVersion", typeof(int), 0));
                db.Tables.Add(drawings);
                IDwgSheetDefs sheetDefs = Dwg2dDef.CreateDatabaseSchema(new DataLinksManager(db));
                Type sheetType = typeof(Dwg2dDef).Assembly.GetType("Autodesk.ProcessPower.Drawings2d.DwgSheetDef");
                IDwgViewDef.ViewParams viewParams = new IDwgViewDef.ViewParams
                {
                    m_eyePoint = new Point3d(0, 0, 10), m_viewDirection = new Vector3d(0, 0, -1), m_upVector = Vector3d.YAxis,
                    m_frontClip = 1, m_backClip = -1, m_width = 20, m_height = 10, m_centerPoint = Point3d.Origin,
                };
                // Both sheets get a view named "Front" built from the same parameters, so the two
                // views differ only in the sheet that holds them.
                IDwgSheetDef[] sheets = new IDwgSheetDef[2];
                IDwgViewDef[] views = new IDwgViewDef[2];
                for (int i = 0; i < 2; i++)
                {
                    sheets[i] = (IDwgSheetDef)Activator.CreateInstance(sheetType, sheetDefs, "Ortho" + i, "orthoTemp.dwt");
                    views[i] = Dwg2dDef.NewViewDef(sheetDefs, "Front", ref viewParams);
                    sheets[i].DwgViewDefs.Add(views[i]);
                }

                // Although views[1] shares its name with sheet 0's view, removing it from sheet 0
                // returns false, and sheet 1 keeps its only view.
                Assert.False(sheets[0].DwgViewDefs.Remove(views[1]));
                Assert.Single(sheets[1].DwgViewDefs.AsArray());
            }
        }

        [Fact]
        public void BoxQuerySelectsModelObjectsInsideTheBoxOnShownLayers()
        {
            string model = Path.Combine(m_folder, "Model.txt");
            // Handle 2A lies inside the 10x10 box and 2B at x 20..30 lies outside it. 2C is inside
            // the box but on layer Hidden.
            File.WriteAllText(model,
                "LayerTableRecord name=Hidden\n" +
                "Line handle=2A start=1,1,1 end=5,5,1\n" +
                "Line handle=2B start=20,20,0 end=30,20,0\n" +
                "Line handle=2C start=2,2,2 end=3,3,2 layer=Hidden\n");
            using (PnPDatabase db = PnPDatabase.Create(Link()))
            {
                IDwgSheetDefs sheetDefs = Dwg2dDef.CreateDatabaseSchema(new DataLinksManager(db));
                IDwgQueryByBox query = NewBox(sheetDefs);
                // The second model file has an empty path and is dropped from the list, leaving
                // only G1.
                query.ModelFiles = new[] { new ModelFile(model, Matrix3d.Identity, false, "G1"), new ModelFile("", Matrix3d.Identity, false, "G2") };
                Assert.Equal("G1", query.ModelFiles.Single().ModelFileGuid);

                // Passing "Hidden" as the layer list leaves out 2C, so only 2A is selected.
                IDwgSet set = query.Execute(new StringCollection { "Hidden" }, null);

                Assert.Equal(1u, set.Count);
                MdObjectId id = new MdObjectId();
                Assert.True(set.GetItem(0, ref id));
                Assert.Equal(0x2A, id.DbHandle);
                // Moving the model by (-25,-20,0) puts 2B at x -5..5, y 0, crossing into the box.
                // 2A (now x -24..-20) and 2C fall outside, so with no layer list the result is 2B
                // alone.
                query.ModelFiles = new[] { new ModelFile(model, Matrix3d.Displacement(new Vector3d(-25, -20, 0)), false, "G1") };
                set = query.Execute(null, null);
                Assert.Equal(new long[] { 0x2B }, Enumerable.Range(0, (int)set.Count).Select(i => { MdObjectId item = new MdObjectId(); set.GetItem(i, ref item); return item.DbHandle; }).ToArray());
            }
        }
    }
}

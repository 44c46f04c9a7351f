/*
 * Tests of the iso entity and table factories: each test builds and initialises a Controller, may
 * point its settings at a drawing template or property map written into a per-test temp folder,
 * then turns iso components into drawing entities and checks them. For some tests the entities are
 * appended to a fresh output database, sometimes saved and read back from disk, so the checks see
 * the drawing as written. The constructor creates the folder and Dispose deletes it, so every file
 * a test writes shares that one folder's lifetime.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Factory;
using Xunit;
using IsoDimension = Autodesk.ProcessPower.Iso.Data.Dimension;

namespace IsoFactory.Tests
{
    /// <summary>
    /// 096's entity factory as the iso writers use it: components in, drawing entities in the output drawing.
    /// </summary>
    public class IsoFactoryTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so the Guid in "N" form gives every test its
        /// own folder and tests cannot see each other's template.dwg, iso.dwg or map.xml.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "IsoFactoryTests-" + Guid.NewGuid().ToString("N"));

        public IsoFactoryTests() => Directory.CreateDirectory(m_folder);

        public void Dispose() => Directory.Delete(m_folder, true);

        /// <summary>A drawing template whose symbol library holds a VALVE block and TAG, FLAG and RISER blocks with a NUM
        /// attribute (FLAG with a line in its plane, RISER with a line along its Z axis).</summary>
        private string WriteTemplate()
        {
            // Database(true, true) builds the default tables without a document, so the BlockTable
            // already exists for the symbol blocks to be added to.
            var template = new Database(true, true);
            using (Transaction tr = template.TransactionManager.StartTransaction())
            {
                // Opened for write because four new block records are added to it below.
                var blocks = (BlockTable)tr.GetObject(template.BlockTableId, OpenMode.ForWrite);
                var valve = new BlockTableRecord { Name = "VALVE" };
                blocks.Add(valve);
                tr.AddNewlyCreatedDBObject(valve, true);
                // VALVE holds one line from (-1,-0.5) to (1,0.5), giving the symbol a non-zero
                // extent.
                var line = new Line(new Point3d(-1, -0.5, 0), new Point3d(1, 0.5, 0));
                valve.AppendEntity(line);
                tr.AddNewlyCreatedDBObject(line, true);
                var tag = new BlockTableRecord { Name = "TAG" };
                blocks.Add(tag);
                tr.AddNewlyCreatedDBObject(tag, true);
                // NUM's default text is "0", so the annotation test's expected "7" can only come
                // from the filled attribute.
                var num = new AttributeDefinition(Point3d.Origin, "0", "NUM", "Number", ObjectId.Null);
                tag.AppendEntity(num);
                tr.AddNewlyCreatedDBObject(num, true);
                // FLAG's stem lies along X, inside the block's own XY plane; RISER's runs along Z,
                // so RISER alone has depth out of that plane, which the flattened annotation test
                // depends on.
                foreach (var (name, end) in new[] { ("FLAG", new Point3d(1, 0, 0)), ("RISER", new Point3d(0, 0, 1)) })
                {
                    var label = new BlockTableRecord { Name = name };
                    blocks.Add(label);
                    tr.AddNewlyCreatedDBObject(label, true);
                    var stem = new Line(Point3d.Origin, end);
                    label.AppendEntity(stem);
                    tr.AddNewlyCreatedDBObject(stem, true);
                    var labelNum = new AttributeDefinition(Point3d.Origin, "0", "NUM", "Number", ObjectId.Null);
                    label.AppendEntity(labelNum);
                    tr.AddNewlyCreatedDBObject(labelNum, true);
                }
                // Committed before SaveAs so the new records are in the saved file.
                tr.Commit();
            }
            string path = Path.Combine(m_folder, "template.dwg");
            template.SaveAs(path, DwgVersion.Current);
            return path;
        }

        /// <summary>
        /// Builds a factory over an initialised Controller and returns it with a new output
        /// database; with flatten true the tests below see iso-view geometry (foreshortened X,
        /// 120-degree right angles), with false model geometry.
        /// </summary>
        private static (IsoEntityFactory factory, Database db) NewFactory(bool flatten, string template)
        {
            var controller = new Controller();
            controller.Init();
            // The template path is set after Init and before the factory is created and
            // initialised; a null template is used by the tests that need no symbol blocks.
            controller.Config.Settings.Files.DrawingTemplate = template;
            var factory = new IsoEntityFactory(controller, flatten);
            factory.Init();
            // Entities the factory makes beside its output, such as the oblique text style checked
            // below, are found through this database.
            var db = new Database(true, true);
            factory.Database = db;
            return (factory, db);
        }

        /// <summary>
        /// AppendEntity then AddNewlyCreatedDBObject is the AutoCAD order for the transaction to
        /// own each new object; the returned ObjectId is stored on the DrawingEntity so later
        /// lookups can reopen it.
        /// </summary>
        private static void Append(Database db, System.Collections.Generic.IEnumerable<DrawingEntity> entities)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Model space opened for write because the entities are appended to it.
                var model = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                foreach (DrawingEntity entity in entities)
                {
                    entity.ObjectId = model.AppendEntity(entity.Entity);
                    tr.AddNewlyCreatedDBObject(entity.Entity, true);
                }
                tr.Commit();
            }
        }

        [Fact]
        public void PipeDimensionAndFittingBecomeEntitiesOfTheDrawingFile()
        {
            var (factory, db) = NewFactory(false, WriteTemplate());
            var pipe = new Pipe { Start = new IsoPoint3d(new Point3d(0, 0, 0)), End = new IsoPoint3d(new Point3d(1000, 0, 0)) };
            var plane = new RibbonPlane(pipe.Start, pipe.End, Vector3d.XAxis, Vector3d.YAxis);
            var dimension = new IsoDimension(new Point3d(0, 0, 0), new Point3d(1000, 0, 0), plane, 1000, "1000", "Standard");
            var valve = new Fitting { SymbolName = "VALVE", Start = new IsoPoint3d(new Point3d(1000, 0, 0)), End = new IsoPoint3d(new Point3d(1200, 0, 0)), CenterPoint = new Point3d(1100, 0, 0) };
            // Each component's entities are appended before ApplyEntitySettings runs on them, so
            // the settings are applied to entities already in the database.
            foreach (Component component in new Component[] { pipe, dimension, valve })
            {
                var entities = factory.AsEntities(component).ToList();
                Append(db, entities);
                factory.ApplyEntitySettings(component, entities);
            }
            string path = Path.Combine(m_folder, "iso.dwg");
            db.SaveAs(path, DwgVersion.Current);

            // Database(false, true) starts without default contents, so after ReadDwgFile it holds
            // only what the saved file holds.
            var read = new Database(false, true);
            read.ReadDwgFile(path, FileOpenMode.OpenForReadAndAllShare, true, null);
            using (Transaction tr = read.TransactionManager.StartTransaction())
            {
                var model = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(read.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                var entities = model.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).ToList();
                // The 0 to 1000 pipe along X is drawn unflattened as a single polyline of model
                // length 1000, compared to six decimal places.
                Assert.Equal(1000, entities.OfType<Polyline>().Single().Length, 6);
                Assert.Equal("1000", entities.OfType<RotatedDimension>().Single().FormatMeasurement());
                var symbol = entities.OfType<BlockReference>().Single();
                Assert.Equal("VALVE", symbol.Name);
            }
        }

        [Fact]
        public void FlattenedDimensionsShowTheModelValuesInTheIsoView()
        {
            // Flattened, and with no template, since the dimensions use no symbol blocks.
            var (factory, db) = NewFactory(true, null);
            var start = new IsoPoint3d(new Point3d(0, 0, 0));
            var end = new IsoPoint3d(new Point3d(1000, 0, 0));
            var dimension = new IsoDimension(start, end, new RibbonPlane(start, end, Vector3d.XAxis, Vector3d.YAxis), 1000, "1000", "Standard");
            var angle = new AngDimension(new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(0, 10, 0), new Point3d(5, 5, 0), "Standard");

            var linear = factory.AsEntities(dimension).ToList();
            Append(db, linear);
            factory.ApplyEntitySettings(dimension, linear);
            var drawn = (RotatedDimension)linear.Single().Entity;
            // The model X axis is foreshortened in the iso view; the text keeps the model length.
            Assert.True(drawn.Measurement < 1000);
            // Dimlfac scales the drawn measurement back up, so the shown text reads the model
            // length of 1000.
            Assert.Equal(1000, drawn.Measurement * drawn.Dimlfac, 6);

            // A right angle in the model's XY plane opens to 120 degrees in the iso view.
            var angular = (Point3AngularDimension)factory.AsEntities(angle).Single().Entity;
            // Measurement is in radians; times 180 over pi gives degrees.
            Assert.Equal(120, angular.Measurement * 180 / Math.PI, 6);
        }

        [Fact]
        public void MovingARowBlockBackKeepsItsOrder()
        {
            // Six rows in one column, holding A to F in order.
            var table = new Autodesk.AutoCAD.DatabaseServices.Table();
            table.SetSize(6, 1);
            for (int r = 0; r < 6; r++)
                table.Cells[r, 0].TextString = "ABCDEF".Substring(r, 1);

            // Worked result: B and C, taken from index 1, land after D and E, so ABCDEF becomes
            // ADEBCF with F still last.
            Assert.Equal(1, TableEntityFactory.TableMoveRows(table, 1, 3, 2));
            Assert.Equal("ADEBCF", string.Concat(Enumerable.Range(0, 6).Select(r => table.Cells[r, 0].TextString)));
        }

        [Fact]
        public void MergedTableKeepsTheBlankRowsOfASubTableWithoutData()
        {
            var controller = new Controller();
            controller.Init();
            var factory = new TableEntityFactory(controller) { TableTemplate = true };
            SubTable Group(string title, params string[] data)
            {
                // NumRows of 3 counts the title row too, leaving two data rows per group, which is
                // why each group fills exactly three rows below.
                var group = new SubTable { Title = title, TitleVisible = true, NumRows = 3 };
                group.SetColumnHeaders(new[] { "NO", "ITEM" });
                // An empty data list is passed as null, which is how the BOLTS group is made to
                // carry no data.
                group.SetData(data.Length == 0 ? null : data);
                return group;
            }
            var table = new Autodesk.ProcessPower.Iso.Data.Table(Vector3d.ZAxis) { Start = new IsoPoint3d(new Point3d(0, 0, 0)) };
            // PIPE's data gives two NO/ITEM pairs (1 P100, 2 P80) and WELDS's two (W1 BW, W2 SW);
            // BOLTS has none.
            table.AddSubTables(new[] { Group("PIPE", "1", "P100", "2", "P80"), Group("BOLTS"), Group("WELDS", "W1", "BW", "W2", "SW") });
            // SingleTable over sub-tables 0 to 2 merges all three groups into one drawn table,
            // hence the Single below.
            table.AddTableInfo(new TableInfo { StyleName = "Standard", SingleTable = true, FirstSubTable = 0, LastSubTable = 2 });

            var drawn = (Autodesk.AutoCAD.DatabaseServices.Table)factory.GenerateTableEntities(new Database(true, true), table).Single().Entity;

            // Each group takes its three rows: the empty BOLTS group keeps its two blank rows.
            Assert.Equal(new[] { "PIPE", "1", "2", "BOLTS", "", "", "WELDS", "W1", "W2" },
                Enumerable.Range(0, drawn.Rows.Count).Select(r => drawn.Cells[r, 0].TextString));
        }

        [Fact]
        public void AnnotationBlockKeepsItsFilledAttributes()
        {
            var (factory, db) = NewFactory(false, WriteTemplate());
            // ResizeBlock.None keeps the block at its defined size; only the NUM attribute is
            // filled.
            var label = new AnnotationBlock(new System.Collections.Generic.Dictionary<string, string> { ["NUM"] = "7" }) { BlockName = "TAG", ResizeBlock = ResizeBlock.None };

            var entities = factory.AsEntities(label).ToList();
            Append(db, entities);
            factory.ApplyEntitySettings(label, entities);

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Reopened through the ObjectId that Append stored, since the attribute references
                // are reached through the appended block reference.
                var bref = (BlockReference)tr.GetObject(entities.Single(e => e.Entity is BlockReference).ObjectId, OpenMode.ForRead);
                // TAG defines one attribute, NUM, so exactly one attribute reference is expected.
                var attribute = (AttributeReference)tr.GetObject(bref.AttributeCollection.Cast<ObjectId>().Single(), OpenMode.ForRead);
                Assert.Equal("7", attribute.TextString);
            }
        }

        [Fact]
        public void FlattenedAnnotationBlockThatDoesNotLieFlatIsDrawnWhereAFlatOneIs()
        {
            // Flattened, with the template so FLAG and RISER exist.
            var (factory, _) = NewFactory(true, WriteTemplate());
            Point3d Drawn(string block)
            {
                // Facing the viewer: the block's Z axis runs along the view direction, so it is flattened in place.
                var label = new AnnotationBlock(new System.Collections.Generic.Dictionary<string, string> { ["NUM"] = "7" })
                {
                    // The direction (1,-1,0) is perpendicular to the normal (1,1,1): 1 - 1 + 0 =
                    // 0.
                    BlockName = block, ResizeBlock = ResizeBlock.None,
                    Position = new IsoPoint3d(new Point3d(1000, 200, 0)), NormalVector = new Vector3d(1, 1, 1), DirectionVector = new Vector3d(1, -1, 0),
                };
                // Both blocks get the same position, normal and direction, so any difference in
                // where they are drawn comes from the blocks' own geometry.
                return ((BlockReference)factory.AsEntities(label).Single(e => e.Entity is BlockReference).Entity).Position;
            }

            // RISER keeps depth after the in-place flatten and is drawn from a projected definition instead.
            Assert.True(Drawn("RISER").IsEqualTo(Drawn("FLAG"), new Tolerance(1e-6, 1e-6)));
        }

        [Fact]
        public void FlattenedDimensionTextTakesAnObliqueStyleKeptInTheDrawing()
        {
            // No Append is done here: the text style is read straight from the factory's output
            // database through the dimension's TextStyleId.
            var (factory, db) = NewFactory(true, null);
            var start = new IsoPoint3d(new Point3d(0, 0, 0));
            var end = new IsoPoint3d(new Point3d(1000, 0, 0));
            var dimension = new IsoDimension(start, end, new RibbonPlane(start, end, Vector3d.XAxis, Vector3d.YAxis), 1000, "1000", "Standard");

            var drawn = (RotatedDimension)factory.AsEntities(dimension).Single().Entity;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var style = (TextStyleTableRecord)tr.GetObject(drawn.TextStyleId, OpenMode.ForRead);
                Assert.NotEqual(0, style.ObliquingAngle);
            }
        }

        [Fact]
        public void PropertyMapEntryWithoutValueRemovesItsKeyFromTheText()
        {
            string map = Path.Combine(m_folder, "map.xml");
            // The Spec entry has a key and no value attribute.
            File.WriteAllText(map, "<PropertyTranslationMap><Property Key=\"Spec\" /></PropertyTranslationMap>");
            var controller = new Controller();
            controller.Init();
            // The map path is set before the translator is created and initialised.
            controller.Config.Settings.Files.PropertyNameMap = map;
            var translator = new Autodesk.ProcessPower.Iso.PropertyTranslator(controller);
            translator.Init();

            // "100 Spec" becomes "100 ": the key is removed and the space before it stays.
            Assert.Equal("100 ", translator.Translate("100 Spec"));
        }

        [Fact]
        public void FittingWithoutItsSymbolDrawsNothing()
        {
            var (factory, _) = NewFactory(false, WriteTemplate());
            // GATE is not one of the template's blocks, so the factory finds no symbol for it and
            // returns an empty sequence.
            var gate = new Fitting { SymbolName = "GATE", Start = new IsoPoint3d(new Point3d(0, 0, 0)), End = new IsoPoint3d(new Point3d(200, 0, 0)), CenterPoint = new Point3d(100, 0, 0) };

            Assert.Empty(factory.AsEntities(gate));
        }
    }
}

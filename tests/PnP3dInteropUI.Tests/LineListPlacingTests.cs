/*
 * Builds a plant project with a P&ID part (line L-100-1 in group L-100, carrying valve V-101) and
 * a piping part whose spec CS150 has a 4" pipe and valve, and maps the P&ID Valve class and its
 * Manufacturer to the 3D ones. Two CommandMethod commands call PnP3dInterop's placement for the
 * line row and the valve row. MakeProject stores those row ids in statics, and HostRunner then
 * runs the commands with point answers. The tests check the resulting 3D rows, the geometry and
 * connections, and the view after zooming to the valve by tag.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Interop;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.ProjectManager;
using PnIDGUIUtil.Tests;
using Xunit;

namespace PnP3dInteropUI.Tests
{
    /// <summary>The line list's Place button (a WPF palette, not run under Mono) as it calls the interop module for a line and for a valve.</summary>
    public class LinePlacingCommandsUnderTest
    {
        /// <summary>
        /// Command methods take no arguments, so MakeProject stores the P&amp;ID row ids here
        /// before the runner calls the commands.
        /// </summary>
        public static int LineRow, ValveRow;

        [CommandMethod("TESTPLACELINE")]
        public static void PlaceLine()
        {
            // The size and spec must match the entries added to CS150, or there is no spec part to
            // place.
            PnP3dInterop.PlacePipe(LineRow, "4\"", "CS150");
        }

        [CommandMethod("TESTPLACEVALVE")]
        public static void PlaceValve()
        {
            PnP3dInterop.PlacePart(ValveRow, "Valve", null, "4\"", "CS150", null);
        }
    }

    /// <summary>
    /// A plant project with a P&amp;ID part (line L-100-1 of line group L-100 carrying valve V-101, 4", CS150, made by
    /// Acme) and a piping part whose spec CS150 has a 4" pipe and a 4" valve; the P&amp;ID valve maps to the 3D valve,
    /// its Manufacturer to the 3D Manufacturer. The model Model1.dwg is empty.
    /// </summary>
    public class LineListPlacingTests : IDisposable
    {
        /// <summary>
        /// A unique folder for each test instance, removed recursively in Dispose.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "lineplace-" + Guid.NewGuid().ToString("N"));
        private static readonly string Interop = typeof(PnP3dInterop).Assembly.Location;

        public void Dispose()
        {
            foreach (var doc in Application.DocumentManager.ToList())
                doc.CloseAndDiscard();
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        private string MakeProject()
        {
            new P3dProjectPartsApplication().Initialize();
            // Makes a project with a P&ID drawing holding one line segment, and that project
            // becomes PlantApplication.CurrentProject, which is read next.
            PnIdDrawing.Make(m_folder, "AcPpLineSegment handle=20 vertex=0,0,0 vertex=10,0,0 color=7\n", ("20", "Water"));
            PlantProject plant = PlantApplication.CurrentProject;
            PnPDatabase pid = plant.ProjectPart("PnId").CacheDatabase;
            Table(pid, "PipeLines", "Tag");
            Table(pid, "PipeLineGroup", "Tag");
            Table(pid, "Valve", "Tag", "Size", "Spec", "Manufacturer");
            Relationship(pid, "PipeLineGroupRelationship", "PipeLineGroup", "PipeLineGroup", "PipeLine", "PipeLines");
            Relationship(pid, "LineInlineAsset", "Line", "PipeLines", "Asset", "Valve");
            // The line segment gave PipeLines exactly one row, the line that gets the tag and the
            // relationships.
            int line = pid.Tables["PipeLines"].Select().Single().RowId;
            pid.GetRow(line)["Tag"] = "L-100-1";
            int valve = PnIdDrawing.AddRow(pid, "Valve", "Tag", "V-101", "Size", "4\"", "Spec", "CS150", "Manufacturer", "Acme");
            Relate(pid, "PipeLineGroupRelationship", "PipeLineGroup", PnIdDrawing.AddRow(pid, "PipeLineGroup", "Tag", "L-100"), "PipeLine", line);
            Relate(pid, "LineInlineAsset", "Line", line, "Asset", valve);
            // Saving makes the P&ID rows and relationships available when the interop module reads
            // the P&ID part.
            plant.ProjectPart("PnId").Save();
            LinePlacingCommandsUnderTest.LineRow = line;
            LinePlacingCommandsUnderTest.ValveRow = valve;

            string template = Path.Combine(m_folder, "PipingTemplate");
            Directory.CreateDirectory(template);
            File.WriteAllText(Path.Combine(template, "Piping.xml"), "<Project Units=\"Imperial\" />");
            PipingProject pipingTemplate = new PipingProject();
            pipingTemplate.InitializeNewContent(Path.Combine(template, "Piping.xml"));
            string plantFolder = Path.Combine(m_folder, "Plant");
            PipingProject piping = (PipingProject)plant.CreateProjectPart("Piping", new PipingPartFactory(), new CreateProjectSettings
            {
                Name = "P3D",
                ProjectFolder = Path.Combine(plantFolder, "Piping"),
                DrawingFolder = Path.Combine(plantFolder, "Piping", "Models"),
                Template = pipingTemplate
            });
            // The spec file's location comes from the piping part, so the interop lookup for CS150
            // finds it there.
            string specFile = piping.GetSpecFileName("CS150");
            Directory.CreateDirectory(Path.GetDirectoryName(specFile));
            SpecProject.MakeRepository(specFile, false);
            using (PipePartSpecification spec = PipePartSpecification.OpenSpecification(specFile))
            {
                // Valve is added under PipeRunComponent before the parts, and its PartFamilyId
                // values P1 and V1 are what the tests read back.
                spec.Database.Tables.Add(new PnPTable("Valve", spec.Database.Tables["PipeRunComponent"], false));
                spec.Database.AcceptSchemaChanges();
                SpecProject.Add(spec, "Pipe", "P1", 4, "BW", 10.0, "KG");
                SpecProject.Add(spec, "Valve", "V1", 4, "FL", 20.0, "KG");
                spec.AcceptChanges();
            }
            PnPDatabase model = piping.CacheDatabase;
            Table(model, "Pipe", "Tag", "Size", "Spec", "PartFamilyId", "SpecRecordId");
            Table(model, "Valve", "Tag", "Size", "Spec", "PartFamilyId", "SpecRecordId", "Manufacturer");
            Table(model, "P3dLineGroup", "Tag");
            // The Part role points to PnPBase, so rows of any class, pipe or valve, can join a
            // line group.
            Relationship(model, "P3dLineGroupPartRelationship", "LineGroup", "P3dLineGroup", "Part", PnPDatabase.PnPBase);
            PnPInteropMapping mapping = PnPInteropMapping.GetInteropMapping();
            mapping.MapPIDClassTo3dClass("Valve", "Valve");
            mapping.MapPIDPropertyTo3dProperty("Valve", "Manufacturer", "Manufacturer", true);
            mapping.CommitChanges();

            string drawing = Path.Combine(plantFolder, "Piping", "Models", "Model1.dwg");
            Directory.CreateDirectory(Path.GetDirectoryName(drawing));
            // The model starts as an empty file, read into a side database only to enlist it; the
            // runner opens it later.
            File.WriteAllText(drawing, string.Empty);
            var db = new Database(false, true);
            db.ReadDwgFile(drawing, FileShare.Read, true, null);
            piping.DataLinksManager.EnlistDrawing(db);
            return drawing;
        }

        /// <summary>
        /// Adds the class only when it is missing and then only the missing columns, so calling it
        /// on a class that already exists just extends that class.
        /// </summary>
        private static void Table(PnPDatabase db, string name, params string[] columns)
        {
            if (!db.Tables.Contains(name))
                db.Tables.Add(new PnPTable(name, db.Tables[PnPDatabase.PnPBase], false));
            foreach (string column in columns.Where(c => !db.Tables[name].Columns.Contains(c)))
                db.Tables[name].Columns.Add(new PnPColumn(column, typeof(string), PnPDatabase.DefaultStringValueLength));
            db.AcceptSchemaChanges();
        }

        private static void Relationship(PnPDatabase db, string name, string role1, string class1, string role2, string class2)
        {
            // Both roles are Many, so one line group can hold many lines and one line many assets.
            PnPRelationshipType type = new PnPRelationshipType(name);
            type.RoleTypes.Add(new PnPRoleType(role1, class1, RoleCardinality.Many));
            type.RoleTypes.Add(new PnPRoleType(role2, class2, RoleCardinality.Many));
            db.RelationshipTypes.Add(type);
            db.AcceptSchemaChanges();
        }

        private static void Relate(PnPDatabase db, string name, string role1, int row1, string role2, int row2)
        {
            PnPRelationship relationship = new PnPRelationship(db.RelationshipTypes[name]);
            relationship[role1] = row1;
            relationship[role2] = row2;
            db.RelationshipTypes[name].Relationships.Add(relationship);
            // AcceptChanges commits each relationship as soon as it is added.
            db.AcceptChanges();
        }

        private static string Value(DataLinksManager dlm, int rowId, string property)
        {
            // Reads one property of a row; the collection holds one name, so index 0 is its value.
            return dlm.GetProperties(rowId, new StringCollection { property }, false)[0];
        }

        /// <summary>
        /// The line routed from 100,0,0 to 100,60,0, its valve placed at 100,20,0 on it: the valve lies along the pipe, which
        /// is cut at the valve's ends into two pipes joined to it; the new pipe has its row on the line group too.
        /// </summary>
        [Fact]
        public void PlacingTheLineAndItsValveOnItCutsThePipeForTheSpecValveWithTheRowsDataOnLineGroupL100()
        {
            string drawing = MakeProject();
            var output = new StringWriter();

            // The first two points route the line from 100,0,0 to 100,60,0; the third places the
            // valve at 100,20,0 on it.
            int exit = HostRunner.Program.Run(new[] { drawing, Interop, typeof(LinePlacingCommandsUnderTest).Assembly.Location, "TESTPLACELINE", "TESTPLACEVALVE" },
                new StringReader("100,0,0\n100,60,0\n100,20,0\n"), output);

            // Carriage returns are removed so the Contains checks match line endings on any
            // platform.
            string text = output.ToString().Replace("\r", "");
            Assert.True(exit == 0, text);
            Assert.Contains("Command: INTEROPPLACEPIPE", text);
            Assert.Contains("Command: INTEROPPLACEPART", text);
            DataLinksManager dlm = PnP3dInterop.Get3dLinksManager();
            int valve = PnP3dInterop.FindTaggedItemIn3d("V-101");
            int pipe = PnP3dInterop.FindTaggedItemIn3d("L-100-1");
            // Placing the line doesn't count; only the valve appears among the placed items.
            Assert.Equal(new[] { valve }, PnP3dInterop.PlacedItems().Cast<int>());
            Assert.Equal(new[] { "Valve", "4\"", "CS150", "V1", "Acme" },
                new[] { dlm.GetObjectClassname(valve), Value(dlm, valve, "Size"), Value(dlm, valve, "Spec"), Value(dlm, valve, "PartFamilyId"), Value(dlm, valve, "Manufacturer") });
            Assert.Equal("Pipe", dlm.GetObjectClassname(pipe));
            // The routed pipe, the valve and the piece cut off after the valve make three parts in
            // group L-100; rest is the one that is neither the pipe nor the valve.
            int[] parts = PnP3dInterop.Get3dLineGroupPartIds(PnP3dInterop.FindTaggedItemIn3d("L-100")).Cast<int>().OrderBy(id => id).ToArray();
            Assert.Equal(3, parts.Length);
            int rest = parts.Single(id => id != pipe && id != valve);
            Assert.Equal(new[] { "Pipe", "4\"", "CS150", "P1" }, new[] { dlm.GetObjectClassname(rest), Value(dlm, rest, "Size"), Value(dlm, rest, "Spec"), Value(dlm, rest, "PartFamilyId") });
            using (Transaction tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartOpenCloseTransaction())
            {
                // Maps a row to its first linked object id and opens that part read-only.
                Func<int, Part> part = row => (Part)tr.GetObject(dlm.MakeAcDbObjectId(dlm.FindAcPpObjectIds(row).First.Value), OpenMode.ForRead);
                PipeInlineAsset placed = (PipeInlineAsset)part(valve);
                Pipe routed = (Pipe)part(pipe), after = (Pipe)part(rest);
                Assert.Equal(new object[] { "Valve", "L-100" }, new object[] { placed.PartType, placed.LineNumberTag });
                // The valve starts at the placed point 100,20,0 and reaches 1 along the line to
                // 100,21,0.
                Assert.Equal(new[] { new Point3d(100, 20, 0), new Point3d(100, 21, 0) }, placed.GetPorts().Select(p => p.Position));
                // The routed pipe now ends where the valve starts, and the new pipe runs from the
                // valve's end to the line's original end 100,60,0.
                Assert.Equal(new[] { new Point3d(100, 0, 0), new Point3d(100, 20, 0), new Point3d(100, 21, 0), new Point3d(100, 60, 0) },
                    new[] { routed.StartPoint, routed.EndPoint, after.StartPoint, after.EndPoint });
                // The valve's S1 joins the routed pipe's S2 and its S2 joins the new pipe's S1.
                // Sorting the strings fixes the order.
                Assert.Equal(new[] { "S1 " + routed.Handle + " S2", "S2 " + after.Handle + " S1" },
                    placed.GetConnections().Select(c => c.Port + " " + c.OtherPartId.Handle + " " + c.OtherPort).OrderBy(c => c));
            }
        }

        [Fact]
        public void ZoomingToAPlacedValveByItsTagCentresTheViewOnIt()
        {
            string drawing = MakeProject();
            // With no line to lie on, the valve is placed at 5,3,0.
            HostRunner.Program.Run(new[] { drawing, Interop, typeof(LinePlacingCommandsUnderTest).Assembly.Location, "TESTPLACEVALVE" },
                new StringReader("5,3,0\n"), new StringWriter());

            PnP3dInterop.ZoomTo3dItemByTag("V-101", string.Empty, LinePlacingCommandsUnderTest.ValveRow, false);

            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                // The view centre is checked on the active viewport record: the midpoint of 5 and
                // 6 along X is 5.5, with Y unchanged at 3.
                SymbolTable viewports = (SymbolTable)tr.GetObject(db.ViewportTableId, OpenMode.ForRead);
                ViewportTableRecord active = (ViewportTableRecord)tr.GetObject(viewports[SymbolUtilityServices.ViewportActiveName], OpenMode.ForRead);
                Assert.Equal(new Point2d(5.5, 3), active.CenterPoint);   // the valve reaches 1 (its length) along X from 5,3,0
            }
        }
    }
}

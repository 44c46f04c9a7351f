/*
 * Each test gets a new plant project in a temporary folder. Its piping part's data model gains an
 * Equipment class with a Tag column and a Pump class under it, one pump package is written to the
 * equipment package folder, and a one-pipe model drawing is enlisted in the piping data links.
 * Tests then run the equipment commands in two ways: in process, with HostConsole supplying prompt
 * answers line by line, or through HostRunner.Program.Run, which opens the drawing, loads the
 * named modules and runs the listed commands. Results are checked against the entities in the
 * active drawing's current space and against the data-link rows. The constructor resets the static
 * UIWrapper and Commands fields, and Dispose closes every document and the project and removes the
 * folder.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.ACPUtils;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dEquipment;
using Autodesk.ProcessPower.PnP3dEquipmentUI;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.ProjectManager;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Part = Autodesk.ProcessPower.PnP3dObjects.Part;

namespace PnP3dEquipmentUI.Tests
{
    /// <summary>
    /// The equipment commands (011's Commands, as the equipment module's commands call them) on a piping project whose
    /// data model has the class Pump under Equipment (tagged), with one equipment package: a pump tagged P-201 with nozzles
    /// N1 (side, 10 from the axis at 180 degrees) and N2 (top, 5 up). The part's drawing holds pipe 100 ending at 10,0,0.
    /// </summary>
    public class EquipmentTests : IDisposable
    {
        /// <summary>
        /// The host reads this one-line text drawing: a Pipe with handle 100 (read back as
        /// Get(0x100)) and ports S1 at the origin facing -X and S2 at 10,0,0 facing +X, so a pump
        /// at 20,0,0 whose N1 sits 10 out at 180 degrees lands exactly on S2.
        /// </summary>
        private const string PipingDrawing =
            "Autodesk.ProcessPower.PnP3dObjects.Pipe,PnP3dObjectsMgd handle=100 x=1001:AcPp3dPart x=1000:Pipe x=1000:100mm x=1000:P x=1000:P-101 x=1010:0,0,0" +
            " x=1001:AcPp3dPorts x=1000:S1 x=1010:0,0,0 x=1011:-1,0,0 x=1000:S2 x=1010:10,0,0 x=1011:1,0,0\n";

        /// <summary>
        /// A fresh GUID makes the folder unique to each test instance, and Dispose deletes it
        /// recursively.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "equipment-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Set by the constructor and reopened by Open and the runner calls, so every test works on
        /// this same file.
        /// </summary>
        private string m_drawing;

        public EquipmentTests()
        {
            // The template's Piping.xml holds only an empty Project element, and
            // InitializeNewContent builds the template part from it.
            string templateFolder = Path.Combine(m_folder, "Template");
            Directory.CreateDirectory(templateFolder);
            File.WriteAllText(Path.Combine(templateFolder, "Piping.xml"), "<Project />");
            PipingProject template = new PipingProject();
            template.InitializeNewContent(Path.Combine(templateFolder, "Piping.xml"));
            string plantFolder = Path.Combine(m_folder, "Plant");
            // The project is created, given its piping part and closed, then opened again from its
            // project file, so tests see it as PlantApplication's current project.
            PlantProject plant = PlantProject.CreateProject(plantFolder, "Plant1", "equipment");
            plant.CreateProjectPart("Piping", new PipingPartFactory(), new CreateProjectSettings
            {
                Name = "P3D",
                ProjectFolder = Path.Combine(plantFolder, "Piping"),
                DrawingFolder = Path.Combine(plantFolder, "Piping", "Models"),
                Template = template
            });
            plant.Close();
            new P3dProjectPartsApplication().Initialize();
            PlantApplication.OpenProject(Path.Combine(plantFolder, PlantProject.ProjectFileName));

            PnPDatabase db = PlantApplication.ProjectPart("Piping").DataLinksManager.GetPnPDatabase();
            // Pump derives from Equipment, so it inherits the Tag column. AcceptSchemaChanges
            // commits both classes together, and the type dialog and the command-line keyword both
            // look for Pump beneath them.
            PnPTable equipment = new PnPTable("Equipment", db.Tables[PnPDatabase.PnPBase], false);
            equipment.Columns.Add(new PnPColumn("Tag", typeof(string), PnPDatabase.DefaultStringValueLength));
            db.Tables.Add(equipment);
            db.Tables.Add(new PnPTable("Pump", equipment, false));
            db.AcceptSchemaChanges();

            // All tests share this package file name, and the parametric test overwrites it with
            // its own variant.
            Directory.CreateDirectory(EquipmentHelper.PackageFolder);
            EquipmentHelper.Write(Pump(), Path.Combine(EquipmentHelper.PackageFolder, "Pump.eqp"));

            m_drawing = Path.Combine(plantFolder, "Piping", "Models", "Model1.dwg");
            Directory.CreateDirectory(Path.GetDirectoryName(m_drawing));
            // The text is written, opened, enlisted with the piping data links and closed without
            // saving, so the file on disk stays as written while the drawing becomes known to the
            // project.
            File.WriteAllText(m_drawing, PipingDrawing);
            Document doc = Application.DocumentManager.Open(m_drawing);
            PlantApplication.ProjectPart("Piping").DataLinksManager.EnlistDrawing(doc.Database);
            doc.CloseAndDiscard();
            // These statics live across tests in one process. The new helper's EquipmentPackages
            // is expected to hold only the pump, and clearing the chosen type and the dialogs
            // keeps one test's choice from reaching the next.
            UIWrapper.m_EquipmentHelper = new EquipmentHelper();
            UIWrapper.m_selectedType = null;
            Commands.createDlg = null;
            Commands.selectTypeDlg = null;
        }

        public void Dispose()
        {
            // ToList takes a snapshot first, because closing a document changes the collection
            // being looped over.
            foreach (Document doc in Application.DocumentManager.ToList())
                doc.CloseAndDiscard();
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// Builds the fixed-shape pump (Type "F") with a cylinder body D 8, H 12 and tag P-201. The
        /// parametric test reuses it, changing Type to "P" and swapping the categories for a
        /// parameter.
        /// </summary>
        private static EquipmentType Pump()
        {
            EquipmentType pump = new EquipmentType { Name = "CentrifugalPump", DisplayName = "Centrifugal Pump", Type = "F", PartType = "Pump", PartSubType = "CentrifugalPump", GUID = "8f1c6a52-1d5e-4c43-9e0b-3b8b1d2f7a10", Orientation = "H", EquipmentTag = "P-201" };
            pump.PartProperties.Add(new PropertyInfo("Elevation", "0"));
            pump.PartProperties.Add(new PropertyInfo("Tag", ""));
            CategoryInfo body = new CategoryInfo { Name = "EQCYLINDER", DisplayName = "Cylinder" };
            body.Parameters.Add(new ParameterInfo("D", ParameterInfo.mgdTypeLength, "8"));
            body.Parameters.Add(new ParameterInfo("H", ParameterInfo.mgdTypeLength, "12"));
            pump.Categories.Add(body);
            // PortIndex 1 and 2 give the port order N1, N2 that the tests assert.
            NozzleInfo suction = new NozzleInfo { Name = "N1", DisplayName = "N1", PortIndex = 1, PartSubType = "StraightNozzle", LocationIndex = (int)NozzleLocation.Side };
            suction.Parameters.Add(new ParameterInfo("H", ParameterInfo.mgdTypeLengthAllowZero, "0"));
            suction.Parameters.Add(new ParameterInfo("A", ParameterInfo.mgdTypeAngle, "180"));
            suction.Parameters.Add(new ParameterInfo("L", ParameterInfo.mgdTypeLengthAllowZero, "10"));
            // With the pump at 20,0,0, a top nozzle with L 5 puts N2 at 20,0,5, the point the
            // Modify test routes a pipe to.
            NozzleInfo discharge = new NozzleInfo { Name = "N2", DisplayName = "N2", PortIndex = 2, PartSubType = "StraightNozzle", LocationIndex = (int)NozzleLocation.Top };
            discharge.Parameters.Add(new ParameterInfo("R", ParameterInfo.mgdTypeLengthAllowZero, "0"));
            discharge.Parameters.Add(new ParameterInfo("A", ParameterInfo.mgdTypeAngle, "0"));
            discharge.Parameters.Add(new ParameterInfo("L", ParameterInfo.mgdTypeLengthAllowZero, "5"));
            pump.Nozzles.Add(suction);
            pump.Nozzles.Add(discharge);
            return pump;
        }

        /// <summary>Opens the drawing in the host stand-in with the prompt answers; messages go to the returned writer.</summary>
        private StringWriter Open(string answers)
        {
            StringWriter output = new StringWriter();
            // The input and output are set before the drawing opens, so every prompt from a
            // command run afterwards reads these answers and writes to the returned writer.
            HostConsole.In = new StringReader(answers);
            HostConsole.Out = output;
            // The opened drawing becomes MdiActiveDocument, which EquipmentInDrawing and Get read
            // from.
            Application.DocumentManager.Open(m_drawing);
            return output;
        }

        private static Equipment[] EquipmentInDrawing()
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            // A read-only scan of the current space that keeps only the Equipment entities, so
            // pipes are left out of the result.
            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                return ((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead)).Cast<ObjectId>()
                    .Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<Equipment>().ToArray();
        }

        private static Part Get(long handle)
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            ObjectId id;
            // A handle not in the drawing fails the test here rather than reaching GetObject with
            // an empty id.
            Assert.True(db.TryGetObjectId(new Handle(handle), out id));
            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                return (Part)tr.GetObject(id, OpenMode.ForRead);
        }

        /// <summary>Works the dialog when it shows (a timer, as a user would): the action gets the dialog.</summary>
        private static void WhenShown(Action<Form> act)
        {
            // ShowDialog blocks the caller, so this must be set up before the command runs. The
            // tick looks every 100 ms for the last visible form, disposes the timer once it finds
            // one so the action runs only once, and queues the action on that form with
            // BeginInvoke.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                Form top = System.Windows.Forms.Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (top == null)
                    return;
                timer.Dispose();
                top.BeginInvoke(new Action(() => act(top)));
            };
            timer.Start();
        }

        // Under Mono a closed dialog's tree loses its selected node (its handle is destroyed), so the dialog's choice
        // can't be read back after Select; the type dialog is worked up to its choice and cancelled.
        [Fact]
        public void TheTypeDialogOffersTheEquipmentClassesButNotEquipmentItselfAndCancelLeavesNoType()
        {
            Open(string.Empty);
            // A type is set first, so the check that Cancel leaves m_selectedType null proves it
            // was cleared and not just never set.
            UIWrapper.m_selectedType = UIWrapper.m_EquipmentHelper.EquipmentPackages.Single();
            string caption = null;
            // Each flag starts at the opposite of its expected value, so the assertions fail if
            // the action never ran.
            bool selectableAtRoot = true, selectableAtPump = false;
            WhenShown(f =>
            {
                caption = f.Text;
                TreeView tree = (TreeView)f.Controls.Find("m_TypeTree", true).Single();
                Button select = (Button)f.Controls.Find("m_Select", true).Single();
                // The root node is Equipment itself, which must not be selectable; its child Pump
                // must be.
                tree.SelectedNode = tree.Nodes[0];
                selectableAtRoot = select.Enabled;
                tree.SelectedNode = tree.Nodes[0].Nodes.Find("Pump", false).Single();
                selectableAtPump = select.Enabled;
                ((Button)f.Controls.Find("m_Cancel", true).Single()).PerformClick();
            });

            // This blocks inside the modal dialog until the action clicks Cancel.
            Commands.eqSelectType();

            Assert.Equal("Select Equipment Type", caption);
            Assert.False(selectableAtRoot);
            Assert.True(selectableAtPump);
            Assert.Null(UIWrapper.m_selectedType);
        }

        // The create/modify dialogs (EquBaseDlg) don't run under Mono: their theme buttons and colours are the host
        // theme's WPF colours. The jobs run through the command-line equipment commands, which share the dialogs'
        // calls into UIWrapper (type choice, insert, apply). Creating starts as a user starts it: the piping module's
        // -PlantEquipmentCreate (028's Module1.createEquipmentCLI), which reaches 011's Commands.eqCreateCLI by name.
        [Fact]
        public void CreateFromTheCommandLinePlacesThePumpAndItsSuctionNozzleTakesThePipeEndingThere()
        {
            StringWriter output = new StringWriter();
            string pipingModule = typeof(Autodesk.ProcessPower.PnP3dSpecUI.PnP3dSpecCheckUpdateUtilMgd).Assembly.Location;

            // The arguments are the drawing, the piping module, the equipment module, then the
            // commands. The answers are the type keyword, Create, the insertion point 20,0,0 and
            // End, and QSAVE writes the drawing so it can be reopened below.
            int exit = HostRunner.Program.Run(new[] { m_drawing, pipingModule, typeof(Commands).Assembly.Location, "-PlantEquipmentCreate", "QSAVE" },
                new StringReader(string.Join("\n", "1.CentrifugalPump", "Create", "20,0,0", "End") + "\n"), output);

            Assert.Equal(0, exit);

            Equipment pump = EquipmentInDrawing().Single();
            Assert.Equal(new[] { "Pump", "CentrifugalPump" }, new[] { pump.PartType, pump.ScriptName });
            Assert.Equal(new Point3d(20, 0, 0), pump.Position);
            Assert.Equal(new[] { "N1", "N2" }, pump.GetPorts().Select(p => p.Name));
            // N2 is the top nozzle: the insertion point 20,0,0 plus 5 up gives 20,0,5.
            Assert.Equal(new Point3d(20, 0, 5), pump.GetPorts()[1].Position);
            PartConnection suction = pump.GetConnections().Single();
            // N1 lies at 20 - 10 = 10,0,0, which is pipe 100's S2 end, so the connection is
            // recorded on the pump and, as checked next, on the pipe.
            Assert.Equal(new[] { "N1", "100", "S2" }, new[] { suction.Port, suction.OtherPartId.Handle.ToString(), suction.OtherPort });
            Assert.Contains(Get(0x100).GetConnections(), c => c.OtherPartId == pump.ObjectId && c.OtherPort == "N1");
            Assert.Contains("Centrifugal Pump " + pump.Handle + " created.", output.ToString());
            Assert.Equal("Pump", UIWrapper.retrieveFromInstance(pump.ObjectId).PartType);
            // Its row in the piping part's data: class and tag.
            DataLinksManager dlm = PlantApplication.ProjectPart("Piping").DataLinksManager;
            // The class comes from the package's PartType and the tag from its EquipmentTag.
            int row = dlm.FindAcPpRowId(pump.ObjectId);
            Assert.Equal("Pump", dlm.GetObjectClassname(row));
            Assert.Equal("P-201", dlm.GetProperties(row, new StringCollection { "Tag" }, false)[0]);
            // Saved and opened again: the pump keeps its type (XML of several lines) as it was.
            Application.DocumentManager.Open(m_drawing);
            Assert.Equal(pump.TypeData, EquipmentInDrawing().Single().TypeData);
        }

        [Fact]
        public void CreateInADrawingOutsideAProjectIsRefusedAndEnds()
        {
            // Closing the project first leaves the new drawing outside any project, which starts
            // the drawing check.
            PlantApplication.CloseCurrentProject();
            string loose = Path.Combine(m_folder, "Loose", "Model1.dwg");
            Directory.CreateDirectory(Path.GetDirectoryName(loose));
            File.WriteAllText(loose, PipingDrawing);
            StringWriter output = new StringWriter();
            string asked = null;
            WhenShown(f =>   // the command check asks to add the drawing to the current project: No
            {
                asked = f.Text;
                // The button text is compared without "&", so a mnemonic in the caption doesn't
                // matter.
                f.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == "No").PerformClick();
            });

            int exit = HostRunner.Program.Run(new[] { loose, typeof(Autodesk.ProcessPower.PnP3dSpecUI.PnP3dSpecCheckUpdateUtilMgd).Assembly.Location,
                typeof(Commands).Assembly.Location, "-PlantEquipmentCreate" }, new StringReader("1.CentrifugalPump\nCreate\n20,0,0\nEnd\n"), output);

            Assert.Equal(0, exit);
            Assert.Equal("Checkdwg", asked);
            Assert.Contains("CHECKDWG command Cancelled.", output.ToString());
            // EquipmentInDrawing reads the active document, here the loose drawing the runner left
            // open.
            Assert.Empty(EquipmentInDrawing());
        }

        [Fact]
        public void CreateIsEndedWhenTheTypePromptIsCancelled()
        {
            // The input is empty, so the runner cancels the type prompt; Create ends there instead of asking again.
            StringWriter output = new StringWriter();
            string pipingModule = typeof(Autodesk.ProcessPower.PnP3dSpecUI.PnP3dSpecCheckUpdateUtilMgd).Assembly.Location;
            int exit = -1;
            // The runner runs on its own thread, so a prompt that kept asking again can't hang the
            // test: after one minute the thread is aborted and the test fails on ended.
            var run = new System.Threading.Thread(() => exit = HostRunner.Program.Run(new[] { m_drawing, pipingModule, typeof(Commands).Assembly.Location, "-PlantEquipmentCreate" },
                new StringReader(string.Empty), output));
            run.Start();
            bool ended = run.Join(TimeSpan.FromMinutes(1));
            if (!ended)
                run.Abort();

            Assert.True(ended);
            Assert.Equal(0, exit);
            // Splitting on the prompt text gives one more piece than there are occurrences, so
            // this asserts the type prompt appeared exactly once.
            Assert.Equal(1, output.ToString().Split(new[] { "Select equipment type" }, StringSplitOptions.None).Length - 1);
            Assert.Empty(EquipmentInDrawing());
        }

        [Fact]
        public void ACancelledInsertionPointPlacesNothing()
        {
            // The type, Create, then the input ends at the insertion point (a cancel); the command ends too.
            Open(string.Join("\n", "1.CentrifugalPump", "Create"));

            Commands.eqCreateCLI();

            Assert.Empty(EquipmentInDrawing());
        }

        [Fact]
        public void ParametricEquipmentAsksAgainForAnInvalidParameterValue()
        {
            EquipmentType tank = Pump();
            tank.Type = "P";
            tank.Categories.Clear();
            // W gets the length type with default 2, so only positive lengths pass its check.
            tank.Parameters.Add(new ParameterInfo("W", ParameterInfo.mgdTypeLength, "2"));
            EquipmentHelper.Write(tank, Path.Combine(EquipmentHelper.PackageFolder, "Pump.eqp"));
            // After W is chosen, "abc" (not a number) and "-1" (not a positive length) are both
            // refused and "3" is taken, which yields the two Invalid input messages counted below.
            StringWriter output = Open(string.Join("\n", "1.CentrifugalPump", "Parameters", "W", "abc", "-1", "3", "End", "Create", "20,0,0", "End") + "\n");

            Commands.eqCreateCLI();

            Equipment pump = EquipmentInDrawing().Single();
            Assert.Equal("3", UIWrapper.retrieveFromInstance(pump.ObjectId).Parameters["W"].Value);
            Assert.Equal(2, output.ToString().Split(new[] { "Invalid input" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void ModifyFromTheCommandLineConnectsTheNozzleToAPipeDrawnToIt()
        {
            // The pump placed at 20,0,0 from the command line; then a pipe drawn up to its top nozzle N2 (20,0,5),
            // and Modify/Apply on the pump joins them.
            Open(string.Join("\n", "1.CentrifugalPump", "Create", "20,0,0", "End") + "\n");
            Commands.eqCreateCLI();
            Equipment pump = EquipmentInDrawing().Single();
            // Right after placing, only N1 is joined, to pipe 100, because nothing yet ends at N2.
            Assert.Equal("N1", pump.GetConnections().Single().Port);

            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            // A committed transaction is needed so the new pipe is in the drawing when Modify
            // looks for parts to join.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord ms = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                Pipe riser = new Pipe();
                ms.AppendEntity(riser);
                tr.AddNewlyCreatedDBObject(riser, true);
                riser.PartType = "Pipe";
                riser.Position = new Point3d(20, 0, 15);
                // S2 sits on N2's position 20,0,5 and faces down toward the pump, the end Modify
                // is expected to join.
                riser.SetPorts(new PortCollection { new Port("S1", new Point3d(20, 0, 15), Vector3d.ZAxis), new Port("S2", new Point3d(20, 0, 5), -Vector3d.ZAxis) });
                tr.Commit();
            }
            // Modify: the pipe picked first (no equipment), then the pump.
            HostConsole.In = new StringReader(string.Join("\n", "100", pump.Handle.ToString(), "Apply", "End") + "\n");
            // The first run reads "100", the pipe, which is not equipment, and ends without
            // change, as the next line checks. The second run reads the pump's handle, Apply and
            // End from the same reader.
            Commands.eqModifyCLI();
            Assert.Equal("N1", EquipmentInDrawing().Single().GetConnections().Single().Port);
            Commands.eqModifyCLI();

            Equipment modified = EquipmentInDrawing().Single();
            // Sorting makes the check independent of the order GetConnections returns.
            Assert.Equal(new[] { "N1:S2", "N2:S2" }, modified.GetConnections().Select(c => c.Port + ":" + c.OtherPort).OrderBy(s => s));
            // Linked once: the pump keeps the row it got when placed.
            Assert.Single(PlantApplication.ProjectPart("Piping").DataLinksManager.GetPnPDatabase().Tables["Pump"].Select());
        }

        /// <summary>
        /// The pump placed as P-201 (host runner, saved), its tag then changed to P-201A through its row: Modify/Apply from
        /// -PlantEquipmentModify leaves the row's tag as it now is.
        /// </summary>
        [Fact]
        public void ModifyKeepsTheTagTheRowHasNow()
        {
            // The drawing and both modules are shared by the two runner calls, and each call
            // appends its own commands.
            string[] plugins = { m_drawing, typeof(Autodesk.ProcessPower.PnP3dSpecUI.PnP3dSpecCheckUpdateUtilMgd).Assembly.Location, typeof(Commands).Assembly.Location };
            Assert.Equal(0, HostRunner.Program.Run(plugins.Concat(new[] { "-PlantEquipmentCreate", "QSAVE" }).ToArray(),
                new StringReader("1.CentrifugalPump\nCreate\n20,0,0\nEnd\n"), new StringWriter()));
            Equipment pump = EquipmentInDrawing().Single();
            DataLinksManager dlm = PlantApplication.ProjectPart("Piping").DataLinksManager;
            int row = dlm.FindAcPpRowId(pump.ObjectId);
            // The tag is changed on the row directly, not through the drawing, so the package's
            // P-201 and the row now differ.
            dlm.SetProperties(row, new StringCollection { "Tag" }, new StringCollection { "P-201A" });

            Assert.Equal(0, HostRunner.Program.Run(plugins.Concat(new[] { "-PlantEquipmentModify" }).ToArray(),
                new StringReader(pump.Handle + "\nApply\nEnd\n"), new StringWriter()));

            // The row still reads P-201A, so Apply didn't write the package's tag back.
            Assert.Equal("P-201A", dlm.GetProperties(row, new StringCollection { "Tag" }, false)[0]);
        }

        [Fact]
        public void TheCommandLineTypeChoiceTakesTheProjectsEquipmentClassByKeyword()
        {
            // The keyword is the project class name in capitals.
            Open("PUMP\n");

            Commands.eqSelectTypeCLI();

            Assert.Equal("Pump", UIWrapper.m_selectedType.PartType);
            // The chosen type must be a separate object from the loaded package, so later changes
            // to it leave the package as it is.
            Assert.NotSame(UIWrapper.m_EquipmentHelper.EquipmentPackages.Single(), UIWrapper.m_selectedType);
        }

    }
}

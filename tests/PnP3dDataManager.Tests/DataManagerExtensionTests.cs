/*
 * Builds a plant project on disk with a piping part, two specs and a drawing whose pipe is linked
 * to a project row. It then runs the data manager extension's commands through HostRunner and
 * checks the project database row and the saved drawing text. The Spec cell edit is simulated by
 * writing private static fields of PnP3dDataManagerApplication through reflection. Dispose closes
 * every document and the project, then deletes the folder, so each test starts fresh.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataGrid;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnPDataManager;
using Autodesk.ProcessPower.ProjectManager;
using PnP3dDataManager;
using Xunit;
using RepositoryPart = Autodesk.ProcessPower.PartsRepository.Part;

namespace PnP3dDataManager.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test and calls Dispose after it, so each test gets its
    /// own m_folder.
    /// </summary>
    public class DataManagerExtensionTests : IDisposable
    {
        // A pipe (100) of spec CS150, 100 mm, on line P-101.
        private const string Model =
            "Autodesk.ProcessPower.PnP3dObjects.Pipe,PnP3dObjectsMgd handle=100 x=1001:AcPp3dPart x=1000:Pipe x=1000:100mm x=1000:P x=1000:P-101 x=1010:0,0,0" +
            " x=1001:AcPp3dPorts x=1000:S1 x=1010:0,0,0 x=1011:-1,0,0 x=1000:S2 x=1010:1000,0,0 x=1011:1,0,0" +
            " x=1001:AcPp3dPartSize x=1000:CS-pipe x=1000:Pipe x=1000:CS150 x=1000:mm x=1040:100 x=1070:1 x=1000:PartFamilyLongDesc x=1000:CS-pipe x=1070:0\n";

        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "p3ddm-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// MakeProject sets these. m_rowId is the Pipe row linked to the pipe, and m_dwgId is the
        /// drawing's id in the project database.
        /// </summary>
        private string m_drawing;
        private int m_rowId;
        private int m_dwgId;

        public void Dispose()
        {
            // ToList takes a copy, so the loop does not walk the live collection while documents
            // are being closed.
            foreach (Document doc in Application.DocumentManager.ToList())
                doc.CloseAndDiscard();
            // The project is closed before its folder is deleted.
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// A plant project whose piping part has the specs CS150 and SS300 (a 100 mm pipe each), a Pipe class and an Area
        /// drawing property, and the drawing Model1.dwg with the pipe linked to a Pipe row of spec CS150.
        /// </summary>
        private void MakeProject()
        {
            string templateFolder = Path.Combine(m_folder, "Template");
            Directory.CreateDirectory(templateFolder);
            File.WriteAllText(Path.Combine(templateFolder, "Piping.xml"), "<Project Units=\"Metric\" />");
            PipingProject template = new PipingProject();
            template.InitializeNewContent(Path.Combine(templateFolder, "Piping.xml"));
            string projectFolder = Path.Combine(m_folder, "Plant");
            PlantProject plant = PlantProject.CreateProject(projectFolder, "Plant1", "3d data manager");
            // CreateProjectPart is given PipingPartFactory, so the result is cast to
            // PipingProject.
            PipingProject piping = (PipingProject)plant.CreateProjectPart("Piping", new PipingPartFactory(), new CreateProjectSettings
            {
                Name = "P3D",
                ProjectFolder = Path.Combine(projectFolder, "Piping"),
                DrawingFolder = Path.Combine(projectFolder, "Piping", "Models"),
                Template = template
            });
            // The two specs differ only in long description. The substitution test relies on
            // SS300's pipe being called "SS-pipe".
            MakeSpec(piping.GetSpecFileName("CS150"), "CS-pipe");
            MakeSpec(piping.GetSpecFileName("SS300"), "SS-pipe");
            PnPDatabase db = piping.DataLinksManager.GetPnPDatabase();
            // EngineeringItems is built on PnPBase, and Pipe is built on EngineeringItems. The
            // three string columns are the ones the link writes further down.
            PnPTable items = new PnPTable("EngineeringItems", db.Tables[PnPDatabase.PnPBase], false);
            foreach (string name in new[] { "Spec", "PartFamilyLongDesc", "Size" })
                items.Columns.Add(new PnPColumn(name, typeof(string), 255));
            db.Tables.Add(items);
            db.Tables.Add(new PnPTable("Pipe", items, false));
            // The Area column on PnPDrawings is what the area query test sorts by.
            db.Tables["PnPDrawings"].Columns.Add(new PnPColumn("Area", typeof(string), 255));
            // The schema is accepted before the project is closed and reopened.
            db.AcceptSchemaChanges();
            plant.Close();
            // The project parts application is initialized before the project is reopened and the
            // piping part is looked up.
            new P3dProjectPartsApplication().Initialize();
            PlantApplication.OpenProject(Path.Combine(projectFolder, PlantProject.ProjectFileName));

            m_drawing = Path.Combine(projectFolder, "Piping", "Models", "Model1.dwg");
            Directory.CreateDirectory(Path.GetDirectoryName(m_drawing));
            // The drawing is written from the Model text, so its contents are known exactly before
            // it is opened.
            File.WriteAllText(m_drawing, Model);
            DataLinksManager dlm = PlantApplication.ProjectPart("Piping").DataLinksManager;
            Document doc = Application.DocumentManager.Open(m_drawing);
            dlm.EnlistDrawing(doc.Database);
            ObjectId pipe;
            // The pipe is found by handle 0x100. The assertion fails if the opened drawing lacks
            // it.
            Assert.True(doc.Database.TryGetObjectId(new Handle(0x100), out pipe));
            // Links the pipe to a new Pipe row with spec CS150 and returns the row id that later
            // checks read back.
            m_rowId = dlm.CreateLinkSetProperties(pipe, "Pipe", new StringCollection { "Spec", "PartFamilyLongDesc", "Size" }, new StringCollection { "CS150", "CS-pipe", "100mm" });
            m_dwgId = dlm.GetDrawingId(doc.Database);
            // The row is committed before the drawing is closed without saving.
            dlm.GetPnPDatabase().AcceptChanges();
            doc.CloseAndDiscard();
        }

        /// <summary>
        /// Makes a minimal SQLite spec and then opens it as a PipePartSpecification to add one Pipe
        /// of 100 mm with the given long description.
        /// </summary>
        private static void MakeSpec(string fileName, string description)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            PnPDatabaseLink link = new PnPDatabaseLink();
            link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
            link.Add("Data Source", fileName);
            using (PnPDatabase db = PnPDatabase.Create(link))
            {
                PnPTable descriptor = new PnPTable("RepositoryDescriptor");
                descriptor.Columns.Add(new PnPColumn("Name", typeof(string), 255));
                db.Tables.Add(descriptor);
                PnPTable items = new PnPTable("EngineeringItems");
                foreach (string name in new[] { "PartFamilyLongDesc", "NominalUnit" })
                    items.Columns.Add(new PnPColumn(name, typeof(string), 255));
                items.Columns.Add(new PnPColumn("NominalDiameter", typeof(double), 0));
                db.Tables.Add(items);
                db.Tables.Add(new PnPTable("Pipe", items, false));
                db.AcceptChanges();
            }
            using (PipePartSpecification spec = PipePartSpecification.OpenSpecification(fileName))
            {
                RepositoryPart part = spec.NewPart("Pipe");
                part["PartFamilyLongDesc"] = description;
                part["NominalDiameter"] = 100.0;
                part["NominalUnit"] = "mm";
                spec.AddPart(part);
                spec.AcceptChanges();
            }
        }

        /// <summary>
        /// What the Spec cell's validation leaves for PLANTDMSUBSTITUTE (053's palette, which does not run under Mono):
        /// the linked object, its class, the column, the new value, the row and the data manager (one without its window).
        /// </summary>
        private void EditSpecCell(string value)
        {
            // These field names must match the private statics of PnP3dDataManagerApplication. If
            // one is not found, GetField returns null and SetValue throws.
            Type app = typeof(PnP3dDataManagerApplication);
            BindingFlags statics = BindingFlags.NonPublic | BindingFlags.Static;
            // The object id pairs the project's drawing id with the pipe's handle 0x100.
            app.GetField("s_ppid", statics).SetValue(null, new PpObjectId(m_dwgId, 0x100));
            app.GetField("s_classname", statics).SetValue(null, "Pipe");
            app.GetField("s_colname", statics).SetValue(null, "Spec");
            app.GetField("s_value", statics).SetValue(null, value);
            app.GetField("s_rowid", statics).SetValue(null, m_rowId);
            Type internalDm = typeof(PnPDataManager).Assembly.GetType("Autodesk.ProcessPower.PnPDataManager.InternalPnPDataManager");
            // InternalPnPDataManager is created through a non-public constructor with a single
            // null argument.
            object dm = Activator.CreateInstance(internalDm, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { null }, null);
            app.GetField("s_dm", statics).SetValue(null, dm);
        }

        /// <summary>
        /// The host gets the drawing path, then the extension's assembly path, then the commands in
        /// order, with an empty input stream. It returns its exit code.
        /// </summary>
        private int Run(StringWriter output, params string[] commands)
        {
            var args = new System.Collections.Generic.List<string> { m_drawing, typeof(PnP3dDataManagerApplication).Assembly.Location };
            args.AddRange(commands);
            return HostRunner.Program.Run(args.ToArray(), new StringReader(string.Empty), output);
        }

        /// <summary>
        /// Each call reads the row again from the project database, so it sees the values as they
        /// are after the run.
        /// </summary>
        private PnPRow Row() => PlantApplication.ProjectPart("Piping").DataLinksManager.GetPnPDatabase().GetRow(m_rowId);

        [Fact]
        public void SpecCellEditSubstitutesThePipeByTheNewSpecsPart()
        {
            MakeProject();
            EditSpecCell("SS300");
            var output = new StringWriter();

            // QSAVE writes the drawing, so the file text reflects the substitution.
            Assert.Equal(0, Run(output, "PLANTDMSUBSTITUTE", "QSAVE"));

            Assert.Contains("...PLANTDMSUBSTITUTE", output.ToString());
            Assert.Equal("SS300", Row()["Spec"]);
            Assert.Equal("SS-pipe", Row()["PartFamilyLongDesc"]);
            string saved = File.ReadAllText(m_drawing);
            // The part size entry in the saved drawing now carries SS300's long description and
            // spec.
            Assert.Contains("x=1001:AcPp3dPartSize x=1000:SS-pipe x=1000:Pipe x=1000:SS300", saved);
        }

        [Fact]
        public void SpecWithoutSuchAPartLeavesThePipeAndRow()
        {
            MakeProject();
            // NOSPEC has no spec file, so there is no part to substitute.
            EditSpecCell("NOSPEC");

            Assert.Equal(0, Run(new StringWriter(), "PLANTDMSUBSTITUTE", "QSAVE"));

            Assert.Equal("CS150", Row()["Spec"]);
            Assert.Contains("x=1000:CS-pipe x=1000:Pipe x=1000:CS150", File.ReadAllText(m_drawing));
            // The pending edit is used once: a second PLANTDMSUBSTITUTE has nothing to do.
            Assert.Null(typeof(PnP3dDataManagerApplication).GetField("s_dm", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
        }

        /// <summary>
        /// The data manager's extension list entry for piping (AcPpDataGrid's, loaded by 053 when its palette opens) loads
        /// 019's class from the file 053 finds beside its own, and the extension takes the piping part.
        /// </summary>
        [Fact]
        public void DataManagersPipingEntryLoadsTheExtensionForThePipingPart()
        {
            MakeProject();
            // Reads AcPpDataGrid's private static extension list. Single requires exactly one
            // entry named Piping.
            DMExtension entry = ((DMExtension[])typeof(AcPpDataGrid).GetField("extensions", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
                .Single(e => e.Name == "Piping");
            // LoadExtensionClass is private and static, so it is invoked through reflection with
            // the entry's assembly file and class name.
            MethodInfo load = typeof(PnPDataManager).GetMethod("LoadExtensionClass", BindingFlags.NonPublic | BindingFlags.Static);

            IDataManagerExtension extension = (IDataManagerExtension)load.Invoke(null, new object[] { entry.AssemblyFile, entry.ClassName });

            Assert.IsType<PnP3dDataManagerApplication>(extension);
            Assert.True(extension.HandlesProjectPart(PlantApplication.ProjectPart("Piping")));
        }

        /// <summary>
        /// The rows the project model's area nodes are made from (019's query: drawings, PnPType 'DWG', by Area): every
        /// enlisted drawing, in area order.
        /// </summary>
        [Fact]
        public void EnlistedDrawingsAreReadByAreaForTheAreaNodes()
        {
            MakeProject();
            DataLinksManager dlm = PlantApplication.ProjectPart("Piping").DataLinksManager;
            // Two empty drawings are enlisted, and Model2 gets Area U200 while Model3 gets U100.
            foreach (string name in new[] { "Model2.dwg", "Model3.dwg" })
            {
                string path = Path.Combine(Path.GetDirectoryName(m_drawing), name);
                File.WriteAllText(path, string.Empty);
                Document doc = Application.DocumentManager.Open(path);
                dlm.EnlistDrawing(doc.Database);
                dlm.SetProperties(dlm.GetDrawingId(doc.Database), new StringCollection { "Area" }, new StringCollection { name == "Model2.dwg" ? "U200" : "U100" });
                doc.CloseAndDiscard();
            }

            // Only rows whose PnPType is 'DWG' are returned, sorted by Area in ascending order.
            PnPRow[] rows = dlm.GetPnPDatabase().Tables["PnPDrawings"]
                .PrepareFilter("PnPType='DWG'", new System.Collections.Generic.List<PnPSortItem> { new PnPSortItem("Area", System.ComponentModel.ListSortDirection.Ascending) })
                .Execute(null, true, false);

            // Model1 was given no Area, and the expected order places it before U100 and U200.
            Assert.Equal(new[] { "Model1.dwg", "Model3.dwg", "Model2.dwg" }, rows.Select(r => (string)r["Dwg Name"]));
        }
    }
}

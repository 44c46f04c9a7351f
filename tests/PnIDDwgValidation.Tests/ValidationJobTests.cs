/*
 * Runs the VALIDATE command through HostRunner.Program.Run against a project built by MakeProject,
 * then inspects the static ValidationSingleton.Manager for the rules it holds and the errors it
 * found. MakeProject creates a plant project with a P&ID part, writes a text drawing with a line
 * and two pump block references, enlists the drawing to get its id, and links both blocks to
 * equipment rows that share the tag P-101, leaving the line unlinked. Only the rule names passed
 * in are switched on, so each test decides which checks run. The manager is read after Run
 * returns, so the results are those of the last VALIDATE run. One test adds a piping part to reach
 * the interop rules, and one runs with no project open at all.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Interop;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIdProjectParts;
using Autodesk.ProcessPower.PnIDDwgValidation;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Validation;
using PnIdProject.Tests;
using Xunit;
using PnIdPart = Autodesk.ProcessPower.ProjectManager.PnIdProject;

namespace PnIDDwgValidation.Tests
{
    public class ValidationJobTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "pnidval-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// A plant project with a P&amp;ID part (made from a template by 054's factory) and one drawing, D1.dwg: a pump
        /// (block reference 2B) and a valve (2C) linked to equipment rows, both tagged P-101, and a plain line (2A)
        /// no row is linked to. The rules named are on in the part.
        /// </summary>
        private string MakeProject(params string[] enabledRules)
        {
            new PnIdProjectPartsApplication().Initialize();
            string projectFolder = Path.Combine(m_folder, "Plant");
            PlantProject plant = PlantProject.CreateProject(projectFolder, "Plant", "P&ID plant");
            PnIdTemplate.AddPart(plant, projectFolder, Path.Combine(m_folder, "Template"));
            // The plant is closed and reopened through PlantApplication so that it becomes the
            // current project, which Dispose later closes.
            plant.Close();

            Project part = PlantApplication.OpenProject(Path.Combine(projectFolder, PlantProject.ProjectFileName)).ProjectPart("PnId");
            string drawing = Path.Combine(projectFolder, "PnId", "Drawings", "D1.dwg");
            Directory.CreateDirectory(Path.GetDirectoryName(drawing));
            File.WriteAllText(drawing,
                "BlockTableRecord handle=100 name=PUMP\n" +
                "Line handle=2A start=0,0,0 end=10,0,0\n" +
                "BlockReference handle=2B block=PUMP position=20,0,0\n" +
                "BlockReference handle=2C block=PUMP position=30,0,0\n");
            var db = new Autodesk.AutoCAD.DatabaseServices.Database(false, true);
            db.ReadDwgFile(drawing, FileShare.Read, true, null);
            DataLinksManager dlm = part.DataLinksManager;
            // Enlisting registers the drawing with the part, which gives it the drawing id and
            // guid used below.
            dlm.EnlistDrawing(db);
            int drawingId = dlm.GetDrawingId(db);
            // The drawing carries the guid the part knows it by.
            File.WriteAllText(drawing, "# fingerprint " + dlm.GetDrawingGuid(drawingId) + "\n" + File.ReadAllText(drawing));

            PnPDatabase cache = part.CacheDatabase;
            // Equipment derives from the PnPBase table and gets a Tag column 64 characters long.
            PnPTable equipment = new PnPTable("Equipment", cache.Tables[PnPDatabase.PnPBase], false);
            equipment.Columns.Add(new PnPColumn("Tag", typeof(string), 64));
            cache.Tables.Add(equipment);
            // Both rows carry P-101 on purpose: the duplicated-tag test lists both.
            int pump = AddRow(cache, "Equipment", "Tag", "P-101");
            int valve = AddRow(cache, "Equipment", "Tag", "P-101");
            // The links tie each row to a block by drawing id and handle string; 2A gets none, so
            // the line stays unclassified.
            AddRow(cache, "PnPDataLinks", "DwgId", drawingId, "RowId", pump, "DwgHandle", "2B");
            AddRow(cache, "PnPDataLinks", "DwgId", drawingId, "RowId", valve, "DwgHandle", "2C");
            // Rows are accepted into the cache before the part is saved.
            cache.AcceptChanges();
            foreach (string rule in enabledRules)
                part.SetReportErrorStateString(rule, true);
            part.Save();
            return drawing;
        }

        private static int AddRow(PnPDatabase db, string table, params object[] values)
        {
            PnPRow row = db.Tables[table].NewRow();
            // values are name and value pairs: for ("DwgId", 5, "RowId", 3, "DwgHandle", "2B") i
            // takes 0, 2 and 4; an odd count indexes past the end and throws.
            for (int i = 0; i < values.Length; i += 2)
                row[(string)values[i]] = values[i + 1];
            db.Tables[table].Rows.Add(row);
            // The RowId is read after the row is added to the table.
            return row.RowId;
        }

        [Fact]
        public void ValidateFindsTheUnclassifiedLineButNotTheLinkedBlocks()
        {
            string drawing = MakeProject("line", "block");
            var output = new StringWriter();

            HostRunner.Program.Run(new[] { drawing, typeof(ValidateCommands).Assembly.Location, "VALIDATE" }, new StringReader(string.Empty), output);

            // Exactly one error is expected, and it must be a DrawingError; the next line narrows
            // it to the primitive kind.
            DrawingError error = Assert.IsAssignableFrom<DrawingError>(Assert.Single(ValidationSingleton.Manager.Errors.Cast<object>()));
            Assert.IsType<DrawingErrorAcadPrimitive>(error);
            Assert.Equal("Line", error.DisplayName);
            // 0x2A is handle 2A, the unlinked line.
            Assert.Equal(0x2A, error.ObjectId.DwgHandle);
            Assert.Equal("line", error.RuleGuid);
            // The report palette that follows (and its CSV export) themes itself with WPF colours: not under Mono.
            Assert.Contains("PresentationCore", output.ToString());
        }

        [Fact]
        public void ValidateDoesNotReportAFreeStandingAnnotationAsOrphaned()
        {
            string drawing = MakeProject("orphanedAnnotation");
            // The annotation is appended after the fingerprint and links are written, so it is
            // part of the drawing VALIDATE reads, yet no row links to it.
            File.AppendAllText(drawing, "AcPpPnIDAnnotation handle=2D freestanding=true position=40,0,0\n");

            HostRunner.Program.Run(new[] { drawing, typeof(ValidateCommands).Assembly.Location, "VALIDATE" }, new StringReader(string.Empty), new StringWriter());

            Assert.Empty(ValidationSingleton.Manager.Errors.Cast<object>());
        }

        /// <summary>
        /// VALIDATE started as the README starts it, 034's assembly alone: the interop module beside it adds its nine
        /// rules, and with a piping part holding the duplicated P&amp;ID tags rule on, both items tagged P-101 are listed.
        /// </summary>
        [Fact]
        public void ValidateFindsTheInteropRulesBesideItAndListsTheDuplicatedTag()
        {
            // No P&ID rule is on here; the duplicated-tag rule is switched on in the piping part
            // instead.
            string drawing = MakeProject();
            new P3dProjectPartsApplication().Initialize();
            string template = Path.Combine(m_folder, "PipingTemplate");
            Directory.CreateDirectory(template);
            // A minimal project file is enough for InitializeNewContent to make the piping
            // template.
            File.WriteAllText(Path.Combine(template, "Piping.xml"), "<Project />");
            PipingProject pipingTemplate = new PipingProject();
            pipingTemplate.InitializeNewContent(Path.Combine(template, "Piping.xml"));
            string plantFolder = Path.Combine(m_folder, "Plant");
            // The piping part joins the current plant project, with its folders under the plant
            // folder beside the P&ID part.
            Project piping = PlantApplication.CurrentProject.CreateProjectPart("Piping", new PipingPartFactory(), new CreateProjectSettings
            {
                Name = "P3D",
                ProjectFolder = Path.Combine(plantFolder, "Piping"),
                DrawingFolder = Path.Combine(plantFolder, "Piping", "Models"),
                Template = pipingTemplate
            });
            piping.SetReportErrorStateString(DuplicatedPIDTagsRule.ConstGuid(), true);
            piping.Save();

            HostRunner.Program.Run(new[] { drawing, typeof(ValidateCommands).Assembly.Location, "VALIDATE" }, new StringReader(string.Empty), new StringWriter());

            AcPpValidationManager manager = ValidationSingleton.Manager;
            // The rules are counted by the assembly that defines DuplicatedPIDTagsRule, so only
            // the interop module's rules are counted.
            Assert.Equal(9, manager.Rules.Count(rule => rule.GetType().Assembly == typeof(DuplicatedPIDTagsRule).Assembly));
            // Handles are sorted so the order in which the errors were found does not matter; 2B
            // and 2C are the two P-101 blocks.
            Assert.Equal(new long[] { 0x2B, 0x2C }, manager.Errors.OfType<DuplicatedPIDTagsError>().Select(e => e.ObjectId.DwgHandle).OrderBy(h => h));
        }

        [Fact]
        public void ValidateWithoutAnOpenProjectOnlySaysSo()
        {
            // Only the folder exists: no project is opened and D1.dwg is never written.
            Directory.CreateDirectory(m_folder);
            var output = new StringWriter();

            int exit = HostRunner.Program.Run(new[] { Path.Combine(m_folder, "D1.dwg"), typeof(ValidateCommands).Assembly.Location, "VALIDATE" }, new StringReader(string.Empty), output);

            Assert.Equal(0, exit);
            // Exit code 0 plus this message show that the command stops early instead of failing.
            Assert.Contains("No projects loaded", output.ToString());
        }
    }
}

/*
 * Tests the PLANTSPECNOTIFYTIME and PLANTSPECNOTIFY commands by running them through HostRunner on
 * drawing P-001 of a project built fresh for each test. MakeProject creates the P&ID and piping
 * parts and gives two spec files the same last-write time. It also writes the drawing as text,
 * with an Xrecord of per-spec sync ticks, enlists it, links its lines to PipeLines rows by Spec,
 * and finally closes and reopens the project so the host run finds it as the current project. Each
 * test chooses the sync ticks from Before and After, which lie earlier and later than the spec
 * files' write time, and then checks the command transcript. Dispose closes the project and
 * deletes the temp folder.
 */
using System;
using System.IO;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIDSpecUI;
using Autodesk.ProcessPower.PnIdProjectParts;
using Autodesk.ProcessPower.ProjectManager;
using Xunit;

namespace PnIDSpecUI.Tests
{
    /// <summary>
    /// A plant project made in a temp folder: a P&amp;ID part (054's factory, from a template) whose pipe lines carry
    /// a Spec, and a piping part whose "Spec Sheets" folder holds the specs. The P&amp;ID drawing P-001 has two lines
    /// linked to rows of specs CS150 and CS300 (and, when asked, a third of a spec the project lacks), and records
    /// in its named objects dictionary the time each spec was last synchronized into it.
    /// </summary>
    public class SpecNotifyTests : IDisposable
    {
        /// <summary>
        /// Unique per test instance (32 hex digits), so parallel tests never share a project;
        /// removed recursively in Dispose.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "pidspec-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// The two tick values are written into the drawing as the last sync times of CS150 and
        /// CS300. With both After, the check finds every spec up to date; with Before in the mix,
        /// it reports updates. withUnknownSpec adds a third linked line whose spec has no file.
        /// </summary>
        private string MakeProject(long cs150Synced, long cs300Synced, bool withUnknownSpec)
        {
            new PnIdProjectPartsApplication().Initialize();   // as the host loads the parts' assemblies
            // The piping part's application is initialized too, since the spec files are looked up
            // through that part.
            new P3dProjectPartsApplication().Initialize();
            string projectFolder = Path.Combine(m_folder, "Plant");
            PlantProject plant = PlantProject.CreateProject(projectFolder, "Plant", "P&ID plant");
            // global:: is needed because, inside this namespace with ProjectManager imported,
            // PnIdProject would bind to the part type rather than to the test namespace that holds
            // PnIdTemplate.
            Project pid = global::PnIdProject.Tests.PnIdTemplate.AddPart(plant, projectFolder, Path.Combine(m_folder, "Template"));
            string pipingTemplate = Path.Combine(m_folder, "PipingTemplate");
            Directory.CreateDirectory(pipingTemplate);
            // A minimal piping template: only a root element with Imperial units, enough for
            // InitializeNewContent to build a template part from.
            File.WriteAllText(Path.Combine(pipingTemplate, "Piping.xml"), "<Project Units=\"Imperial\" />");
            PipingProject pipingTemplatePart = new PipingProject();
            pipingTemplatePart.InitializeNewContent(Path.Combine(pipingTemplate, "Piping.xml"));
            PipingProject piping = (PipingProject)plant.CreateProjectPart("Piping", new PipingPartFactory(), new CreateProjectSettings
            {
                Name = "P3D",
                ProjectFolder = Path.Combine(projectFolder, "Piping"),
                DrawingFolder = Path.Combine(projectFolder, "Piping", "Models"),
                Template = pipingTemplatePart
            });
            // One fixed UTC write time for both spec files; Before and After are placed around it,
            // and that placement decides what the check reports.
            DateTime specTime = new DateTime(2026, 6, 1, 12, 0, 0, DateTimeKind.Utc);
            foreach (string spec in new[] { "CS150", "CS300" })
            {
                // The spec file's path comes from the piping part; its folder may not exist yet,
                // the file stays empty, and only its last-write time matters here.
                string file = piping.GetSpecFileName(spec);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, string.Empty);
                File.SetLastWriteTimeUtc(file, specTime);
            }

            string drawing = Path.Combine(pid.ProjectDwgDirectory, "P-001.dwg");
            Directory.CreateDirectory(Path.GetDirectoryName(drawing));
            // The drawing is a text file of entities: three lines with handles 2A to 2C, and an
            // Xrecord under SpecSyncTimesKey holding, as data=1 items, spec name then ticks for
            // each spec, e.g. "data=1:CS150 data=1:<ticks>".
            File.WriteAllText(drawing,
                "Line handle=2A start=0,0,0 end=10,0,0\n" +
                "Line handle=2B start=0,5,0 end=10,5,0\n" +
                "Line handle=2C start=0,9,0 end=10,9,0\n" +
                "Xrecord key=" + PipingProject.SpecSyncTimesKey + " data=1:CS150 data=1:" + cs150Synced + " data=1:CS300 data=1:" + cs300Synced + "\n");
            // A database with no default contents and no document is read from the file only so it
            // can be enlisted; the id it gets is what the PnPDataLinks rows refer to.
            var db = new Autodesk.AutoCAD.DatabaseServices.Database(false, true);
            db.ReadDwgFile(drawing, FileShare.Read, true, null);
            pid.DataLinksManager.EnlistDrawing(db);
            int dwgId = pid.DataLinksManager.GetDrawingId(db);

            PnPDatabase cache = pid.CacheDatabase;
            // The Spec column is added to PipeLines and the schema change accepted before any row
            // writes a Spec value.
            cache.Tables["PipeLines"].Columns.Add(new PnPColumn("Spec", typeof(string), PnPDatabase.DefaultStringValueLength));
            cache.AcceptSchemaChanges();
            Link(cache, dwgId, "2A", "CS150");
            Link(cache, dwgId, "2B", "CS300");
            // CS900 has no spec file in the piping part, so its line is what makes the check
            // report an unavailable spec.
            if (withUnknownSpec)
                Link(cache, dwgId, "2C", "CS900");
            plant.Close();
            // Reopening makes the project current for the host run; Dispose closes it.
            PlantApplication.OpenProject(Path.Combine(projectFolder, PlantProject.ProjectFileName));
            return drawing;
        }

        /// <summary>
        /// Commits a PipeLines row with the given Spec first, then adds a PnPDataLinks row tying
        /// the drawing id and entity handle to that row's RowId, and commits again.
        /// </summary>
        private static void Link(PnPDatabase cache, int dwgId, string handle, string spec)
        {
            PnPRow row = cache.Tables["PipeLines"].NewRow();
            row["Spec"] = spec;
            cache.Tables["PipeLines"].Rows.Add(row);
            cache.AcceptChanges();
            PnPRow link = cache.Tables["PnPDataLinks"].NewRow();
            link["DwgId"] = dwgId;
            link["RowId"] = row.RowId;
            link["DwgHandle"] = handle;
            cache.Tables["PnPDataLinks"].Rows.Add(link);
            cache.AcceptChanges();
        }

        /// <summary>
        /// Builds the host's arguments as the drawing, the path of the command assembly, then each
        /// command in order; answers is fed as console input, one line per prompt. A non-zero exit
        /// code fails the test with the whole transcript as its message, and "\r" is removed so
        /// asserts can match "\n" on any platform.
        /// </summary>
        private static string RunHost(string drawing, string answers, params string[] commands)
        {
            string[] args = new string[commands.Length + 2];
            args[0] = drawing;
            args[1] = typeof(SpecUIApp).Assembly.Location;
            commands.CopyTo(args, 2);
            var output = new StringWriter();
            int exitCode = HostRunner.Program.Run(args, new StringReader(answers), output);
            Assert.True(exitCode == 0, output.ToString());
            return output.ToString().Replace("\r", "");
        }

        /// <summary>
        /// Ticks of two UTC times, one earlier and one later than the spec files' write time;
        /// MakeProject stores them as each spec's last sync.
        /// </summary>
        private static readonly long Before = new DateTime(2026, 5, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;
        private static readonly long After = new DateTime(2026, 7, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;

        [Fact]
        public void NotifyTimeIsSetAndNotifyReportsTheSpecThatChangedAfterTheDrawingsSync()
        {
            // CS150 was last synced Before its file changed and CS300 After; both appear in the
            // reported bubble below.
            string drawing = MakeProject(Before, After, false);

            // An empty answer to PLANTSPECNOTIFY takes the default (On).
            string output = RunHost(drawing, "2Hours\n\n", "PLANTSPECNOTIFYTIME", "PLANTSPECNOTIFY");

            Assert.Contains("Spec update check: 2Hours", output);
            // The "2Hours" answer is stored as eTwo and can be read back after the host run ends.
            Assert.Equal(PnPSpecUIHelper.CheckNotifyTime.eTwo, PnPSpecUIHelper.GetNotifyTime());
            Assert.Contains("[bubble] PLANT Spec(s) Update(s) Available: Updates are available for project specifications: CS150.pspx, CS300.pspx", output);
            Assert.DoesNotContain("up to date", output);
        }

        [Fact]
        public void NotifyFindsNothingToUpdateWhenEverySpecWasSyncedAfterItsFileChanged()
        {
            string drawing = MakeProject(After, After, false);
            // Taken before the run, so a stamp written by the check cannot be earlier than this.
            DateTime before = DateTime.Now;

            string output = RunHost(drawing, "On\n", "PLANTSPECNOTIFY");

            Assert.Contains("All assigned specifications are up to date", output);
            Assert.DoesNotContain("[bubble]", output);
            Assert.True(PnPSpecUIHelper.GetProjectEnvUpdateTimeStamp() >= before);   // the check is stamped
        }

        [Fact]
        public void ASpecTheProjectLacksIsReportedUnavailable()
        {
            // Both known specs are synced After their files changed, so only the CS900 line has
            // anything to report.
            string drawing = MakeProject(After, After, true);

            string output = RunHost(drawing, "On\n", "PLANTSPECNOTIFY");

            Assert.Contains("[bubble] Spec Check Unavailable: Spec Check(s) Unavailable: CS900.pspx", output);
            Assert.Contains("All assigned specifications are up to date", output);   // CS150 and CS300 are still checked
        }

        [Fact]
        public void TurningNotifyOffChecksNothing()
        {
            // Both specs are synced Before their files changed, so with the check on there would
            // be updates; with "Off" nothing is reported at all.
            string drawing = MakeProject(Before, Before, false);

            string output = RunHost(drawing, "Off\n", "PLANTSPECNOTIFY");

            Assert.Equal(PnPSpecUIHelper.CheckNotifyFlag.eOff, PnPSpecUIHelper.GetNotifyFlag());
            Assert.DoesNotContain("[bubble]", output);
            Assert.DoesNotContain("up to date", output);
            // The flag is still Off after the host run, so it outlives the run; it is set back to
            // On so later tests start from the default.
            PnPSpecUIHelper.SetNotifyFlag(PnPSpecUIHelper.CheckNotifyFlag.eOn);
        }
    }
}

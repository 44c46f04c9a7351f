/*
 * Runs quick isometrics end to end against a small metric piping project. The constructor points
 * the product registry root and the iso system variables at this test's setup, and OpenModel
 * builds the project, the "Quick" style folder and the model drawing. CreateQuickIso sets the
 * static iso user settings, takes the iso lock, starts the job and blocks on the IsoJobFinished
 * event. The tests check the written PCF and drawing, the error flag of failed jobs, and how a
 * style's config loads and saves. Dispose stops the iso service, closes the documents and the
 * project, and clears the user settings and the lock before it deletes the temporary folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.ProjectManager;
using Microsoft.Win32;
using Xunit;

namespace PnP3dIsoUI.Tests
{
    /// <summary>
    /// A quick isometric of one pipeline of a 3D piping model, run as the quick iso window's Create does
    /// (QuickIsoCreate.buttonCreateClick): the line's parts are written as PCF and sent to the iso job service
    /// (012, started by 030's PnPIsoService), which makes the drawing with the iso generator (057).
    /// </summary>
    public class QuickIsoTests : IDisposable
    {
        // Line L-100 (metric, mm): a weld neck flange, a pipe, an elbow and a riser pipe; a pipe of line L-200 beside it.
        public const string PipingDrawing =
            "Autodesk.ProcessPower.PnP3dObjects.PipeInlineAsset,PnP3dObjectsMgd handle=100 x=1001:AcPp3dPart x=1000:Flange x=1000:100mm x=1000:FL x=1000:L-100 x=1010:50,0,0" +
            " x=1001:AcPp3dPorts x=1000:S1 x=1010:0,0,0 x=1011:-1,0,0 x=1000:S2 x=1010:100,0,0 x=1011:1,0,0\n" +
            "Autodesk.ProcessPower.PnP3dObjects.Pipe,PnP3dObjectsMgd handle=101 x=1001:AcPp3dPart x=1000:Pipe x=1000:100mm x=1000:P x=1000:L-100 x=1010:100,0,0" +
            " x=1001:AcPp3dPorts x=1000:S1 x=1010:100,0,0 x=1011:-1,0,0 x=1000:S2 x=1010:1000,0,0 x=1011:1,0,0\n" +
            "Autodesk.ProcessPower.PnP3dObjects.PipeInlineAsset,PnP3dObjectsMgd handle=102 x=1001:AcPp3dPart x=1000:Elbow x=1000:100mm x=1000:E x=1000:L-100 x=1010:1150,0,0" +
            " x=1001:AcPp3dPorts x=1000:S1 x=1010:1000,0,0 x=1011:-1,0,0 x=1000:S2 x=1010:1150,150,0 x=1011:0,1,0\n" +
            "Autodesk.ProcessPower.PnP3dObjects.Pipe,PnP3dObjectsMgd handle=103 x=1001:AcPp3dPart x=1000:Pipe x=1000:100mm x=1000:P x=1000:L-100 x=1010:1150,150,0" +
            " x=1001:AcPp3dPorts x=1000:S1 x=1010:1150,150,0 x=1011:0,-1,0 x=1000:S2 x=1010:1150,1000,0 x=1011:0,1,0\n" +
            "Autodesk.ProcessPower.PnP3dObjects.Pipe,PnP3dObjectsMgd handle=104 x=1001:AcPp3dPart x=1000:Pipe x=1000:80mm x=1000:P x=1000:L-200 x=1010:0,2000,0" +
            " x=1001:AcPp3dPorts x=1000:S1 x=1010:0,2000,0 x=1011:-1,0,0 x=1000:S2 x=1010:500,2000,0 x=1011:1,0,0\n";

        /// <summary>
        /// Registry path handed over as ProductRegRoot; the constructor creates it under the local
        /// machine hive.
        /// </summary>
        private const string Root = @"SOFTWARE\PnP3dIsoUITests\R24.3\ACAD-8017:409";
        /// <summary>
        /// A fresh GUID per test instance keeps each test's project, style and output files apart;
        /// Dispose deletes the folder recursively.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "quickiso-" + Guid.NewGuid().ToString("N"));

        public QuickIsoTests()
        {
            // the product's install folder (where the iso service program is) is this assembly's
            Environment.SetEnvironmentVariable("ProductRegRoot", Root);
            // CreateSubKey opens the key when it already exists, so repeated runs reuse it;
            // SetValue with a null name writes the key's default value.
            using (var machine = Registry.LocalMachine.CreateSubKey(Root))
                machine.CreateSubKey("VerticalEnvPath").SetValue(null, AppDomain.CurrentDomain.BaseDirectory);
            Application.SetSystemVariable("PLANTISOPORT", -1);
            Application.SetSystemVariable("PLANTISOTIMEOUT", 600000);
        }

        /// <summary>
        /// Runs even when a test fails part way, so a job's service, open drawings, static user
        /// settings and lock do not carry into the next test.
        /// </summary>
        public void Dispose()
        {
            PnPIsoService.CloseIsoServiceProcess();
            // ToList takes a snapshot, so closing documents does not change the collection being
            // enumerated.
            foreach (Document doc in Application.DocumentManager.ToList())
                doc.CloseAndDiscard();
            PlantApplication.CloseCurrentProject();
            IsoUserSettings.ClearUserSettings();
            Commands.unLockIso();
            // Deleted last, after the service, documents and project that use files in it are
            // closed.
            Directory.Delete(m_folder, true);
        }

        /// <summary>A metric plant project with its piping part, the drawing open, and an iso style "Quick" (the shipped metric configuration).</summary>
        private void OpenModel(string drawingText)
        {
            string templateFolder = Path.Combine(m_folder, "Template");
            Directory.CreateDirectory(templateFolder);
            // The template only declares metric units, which gives the project its millimetre
            // setup.
            File.WriteAllText(Path.Combine(templateFolder, "Piping.xml"), "<Project Units=\"Metric\" />");
            var template = new PipingProject();
            template.InitializeNewContent(Path.Combine(templateFolder, "Piping.xml"));
            string projectFolder = Path.Combine(m_folder, "Plant");
            PlantProject plant = PlantProject.CreateProject(projectFolder, "Plant1", "quick iso");
            plant.CreateProjectPart("Piping", new PipingPartFactory(), new CreateProjectSettings
            {
                Name = "P3D",
                ProjectFolder = Path.Combine(projectFolder, "Piping"),
                DrawingFolder = Path.Combine(projectFolder, "Piping", "Models"),
                Template = template
            });
            // The project is closed after its part is created and reopened below through
            // PlantApplication, the path the rest of the tests use.
            plant.Close();
            // The piping parts application is set up before OpenProject, in that order.
            new P3dProjectPartsApplication().Initialize();
            PlantApplication.OpenProject(Path.Combine(projectFolder, PlantProject.ProjectFileName));
            // The folder name matches the IsoType "Quick" that CreateQuickIso sets and the name
            // LoadIsoSettings is given.
            string style = Path.Combine(projectFolder, "Isometric", "Quick");
            Directory.CreateDirectory(style);
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // The shipped metric configuration becomes the style's IsoConfig.xml, the same file
            // that one test later overwrites with broken XML.
            File.Copy(Path.Combine(bin, "IsoConfigMetric.xml"), Path.Combine(style, "IsoConfig.xml"));
            File.Copy(Path.Combine(bin, "Iso.dwt"), Path.Combine(style, "Iso.dwt"));
            // The drawing goes under the DrawingFolder given to the part, and opening it makes it
            // the document the quick iso works on.
            string drawing = Path.Combine(projectFolder, "Piping", "Models", "Model1.dwg");
            Directory.CreateDirectory(Path.GetDirectoryName(drawing));
            File.WriteAllText(drawing, drawingText);
            Application.DocumentManager.Open(drawing);
        }

        /// <summary>What the quick iso window's Create does, then waits for the iso job's end.</summary>
        private bool CreateQuickIso(string line, string outputDir)
        {
            var finished = new ManualResetEventSlim();
            bool errors = false;
            // The handler records the job's error flag and releases the wait, and it is subscribed
            // before the job starts so a job that ends quickly is still seen.
            IsoResultToGUIEventHandler done = (s, e) => { errors = e.bRunWithErr; finished.Set(); };
            Commands.IsoJobFinished += done;
            try
            {
                // These settings are static, which is why Dispose clears them; only the one line
                // is selected.
                IsoUserSettings.PipelinesNames = new System.Collections.Generic.List<string> { line };
                IsoUserSettings.IsoType = "Quick";
                // OutputDir receives both the PCFs subfolder and the iso drawing.
                var settings = new ContextDependentIsoUserSettings { OutputDir = outputDir };
                IsoUserSettings.ContextDependentSettings = settings;
                ISOUIUtils.IsQuickIso = true;
                // The job needs the iso lock; if it cannot be taken the test fails here instead of
                // starting a job.
                Assert.True(Commands.LockIso());
                Commands.callArx_StartQuickIso();
                ISOUIUtils.WriteISOConfigContentToMlt("QISO", "Quick", settings.IsoInOneDWG);
                // Wait returns false after two minutes without the event, and the assertion then
                // fails with the message instead of hanging.
                Assert.True(finished.Wait(TimeSpan.FromMinutes(2)), "the iso job did not finish");
            }
            finally
            {
                // Unsubscribed in finally, even when an assertion throws, so the static event
                // keeps no handler from a finished test.
                Commands.IsoJobFinished -= done;
            }
            // Read after Wait returned, so it holds the value the handler set before signalling.
            return errors;
        }

        [Fact]
        public void QuickIsoOfALine_DrawsItsComponentsThroughTheIsoService()
        {
            OpenModel(PipingDrawing);
            string output = Path.Combine(m_folder, "Isos");

            bool errors = CreateQuickIso("L-100", output);

            // The PCF is written under the output folder's PCFs subfolder and named after the
            // line.
            string pcf = File.ReadAllText(Path.Combine(output, "PCFs", "L-100.pcf"));
            Assert.Contains("PIPELINE-REFERENCE L-100", pcf);
            // "500 2000 0" is the far end of L-200's pipe, so its absence shows that only L-100's
            // parts were written.
            Assert.DoesNotContain("500 2000 0", pcf);
            // Single requires exactly one drawing among the job's results; the extension is
            // matched without regard to case.
            string drawing = Commands.LastResults.Single(r => r.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase));
            Assert.Equal(Path.Combine(output, "L-100.dwg"), drawing);
            string text = File.ReadAllText(drawing);
            // FLWN and ELBW are the symbol names for the weld neck flange and the elbow of L-100.
            Assert.Contains("name=FLWN", text);
            Assert.Contains("name=ELBW", text);
            // The lock is expected to be released by the time the job reports its end, so
            // unlocking again returns false.
            Assert.False(Commands.unLockIso());
        }

        [Fact]
        public void QuickIsoOfALineNotInTheModel_FinishesWithErrorsAndNoDrawing()
        {
            OpenModel(PipingDrawing);
            string output = Path.Combine(m_folder, "Isos");

            // The model holds parts only of L-100 and L-200, so L-300 yields a job that ends with
            // errors.
            Assert.True(CreateQuickIso("L-300", output));

            Assert.False(File.Exists(Path.Combine(output, "L-300.dwg")));
            Assert.False(Commands.unLockIso());
        }

        [Fact]
        public void AJobTheIsoServiceClientCannotRead_FinishesWithErrors()
        {
            OpenModel(PipingDrawing);
            var finished = new ManualResetEventSlim();
            bool errors = false;
            IsoResultToGUIEventHandler done = (s, e) => { errors = e.bRunWithErr; finished.Set(); };
            Commands.IsoJobFinished += done;
            try
            {
                Assert.True(Commands.LockIso());
                // A lone "{" is job text the client cannot read; the job is started directly
                // instead of through CreateQuickIso, with a 30-second wait.
                PnPIsoService.Start("{");
                Assert.True(finished.Wait(TimeSpan.FromSeconds(30)), "the iso job did not finish");
            }
            finally
            {
                Commands.IsoJobFinished -= done;
            }

            Assert.True(errors);
            Assert.False(Commands.unLockIso());
        }

        [Fact]
        public void AStyleWhoseConfigDoesNotLoad_IsNotGivenAsLoaded()
        {
            OpenModel(PipingDrawing);
            // The root element is never closed, so the style's config is not well-formed XML and
            // LoadIsoSettings gives null instead of a style.
            File.WriteAllText(Path.Combine(m_folder, "Plant", "Isometric", "Quick", "IsoConfig.xml"), "<IsoConfigDefinition>");

            Assert.Null(new PnPIsoSettingsManager().LoadIsoSettings("Quick"));
        }

        [Fact]
        public void ASavedStyle_LoadsAgainWithTheChange()
        {
            OpenModel(PipingDrawing);
            PnPIsoTypeSettings style = new PnPIsoSettingsManager().LoadIsoSettings("Quick");
            // The interactor writes the change into the loaded style's config, which SaveIsoStyle
            // then stores.
            new IsoSettingsInteractor(style).IsoInOneDWG = true;

            style.SaveIsoStyle();

            // A new manager loads the style again, so the value read comes from the saved style
            // rather than from the changed object.
            Assert.True(new IsoSettingsInteractor(new PnPIsoSettingsManager().LoadIsoSettings("Quick")).IsoInOneDWG);
        }
    }
}

/*
 * Drives the plant workspace plug-ins inside the host runner. WorkspaceTestCommands registers
 * commands that the host calls by name, so the test hands them data through static fields:
 * ModelFile for the ortho view and Body for checks run inside the host. A test must set these
 * before it starts the host. RunHost passes a drawing path, plug-in assembly paths and command
 * names, feeds a scripted input, and returns the transcript once the exit code is 0. Some tests
 * then reopen the saved drawing. Dispose closes any plant project a test opened before deleting
 * the test's temporary root.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Drawings2d;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnP3dOrthoDrawingsUI;
using Autodesk.ProcessPower.ProjectManager;
using MisaVia.PnP3dWorkspace;
using Xunit;

namespace MisaViaPnP3dWorkspace.Tests
{
    /// <summary>Test commands run by the host runner beside the plug-ins.</summary>
    public class WorkspaceTestCommands
    {
        /// <summary>
        /// Static because the host creates and invokes the command itself. The test sets the value
        /// before RunHost, and it stays in place for later runs in the same process.
        /// </summary>
        internal static string ModelFile;
        /// <summary>
        /// Whatever the test assigns here runs as the body of TESTRULES. If nothing has been
        /// assigned, invoking the null delegate throws.
        /// </summary>
        internal static Action<Editor> Body;

        /// <summary>A centre-of-gravity snapshot of no parts (at the origin), as PLANTSNAPSHOTCOG places one.</summary>
        [CommandMethod("TESTPLACECOG")]
        public static void PlaceCoG()
        {
            // The host's working drawing, opened from the path given as the runner's first
            // argument.
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Model space is opened for write because a new entity is appended to it.
                var modelSpace = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
                var cog = new CenterOfGravity();
                modelSpace.AppendEntity(cog);
                // Registers the new object with the transaction, so Commit writes it into the
                // database along with model space.
                tr.AddNewlyCreatedDBObject(cog, true);
                tr.Commit();
            }
        }

        /// <summary>
        /// Stands in for PlantOrthoView, which -PLANTORTHOCREATE starts and which does not load under Mono (its progress
        /// dialog is WPF): makes the view the command-line ortho editor set up (UISettings OrthoViewName, OrthoView) of the
        /// model, through 022's UIUtils as PlantOrthoView.CreateOrthoView does, in a fixed cube around the model.
        /// </summary>
        [CommandMethod("TESTORTHOVIEWFROMSETTINGS")]
        public static void OrthoViewFromSettings()
        {
            var settings = new UISettings();
            // The view is built from the name and kind that the command-line ortho editor stored
            // in UISettings. The box runs from (-5,-3,-2) to (14,12,2). It encloses the test
            // model, which spans x -4..12, y -1..10 and z -1..1, and its X and Y spans (19 and 15)
            // are the two sizes passed before the corners.
            PnP3dOrthoDrawingsUI.Tests.OrthoPlantProject.MakeView(ModelFile, settings.OrthoViewName, settings.OrthoView, 4, new Point3d(4, 4, 0), 19, 15, new Point3d(-5, -3, -2), new Point3d(14, 12, 2));
        }

        /// <summary>Runs the test's checks inside the host (the settings live in the working drawing).</summary>
        [CommandMethod("TESTRULES")]
        public static void Rules()
        {
            // Runs the test's delegate with the host's editor, so any prompts it issues read from
            // the runner's scripted input.
            Body(Application.DocumentManager.MdiActiveDocument.Editor);
        }
    }

    public class WorkspaceJobTests : IDisposable
    {
        /// <summary>
        /// Every test gets its own root, holding the drawings and the plant project.
        /// </summary>
        private readonly string m_root = Path.Combine(Path.GetTempPath(), "workspace029-" + Guid.NewGuid().ToString("N"));

        public WorkspaceJobTests()
        {
            Directory.CreateDirectory(m_root);
        }

        public void Dispose()
        {
            // The current project is process-wide, so an ortho project left open would be
            // inherited by the next test run in this process.
            if (PlantApplication.CurrentProject != null)
                PlantApplication.CloseCurrentProject();
            if (Directory.Exists(m_root))
                Directory.Delete(m_root, true);
        }

        /// <summary>
        /// The host loads plug-ins by assembly path.
        /// </summary>
        private static string Plugin(Type type) => type.Assembly.Location;

        private string RunHost(string drawing, string input, string[] plugins, params string[] commands)
        {
            var output = new StringWriter();
            // The runner takes the drawing first, then the plug-in paths, then the commands, in
            // the order they should run.
            string[] args = new[] { drawing }.Concat(plugins).Concat(commands).ToArray();
            int exitCode = HostRunner.Program.Run(args, new StringReader(input), output);
            // A nonzero exit fails the test, with the whole transcript as the message.
            Assert.True(exitCode == 0, output.ToString());
            // Drops carriage returns, so callers can split the transcript on '\n' however the host
            // ends its lines.
            return output.ToString().Replace("\r", "");
        }

        /// <summary>
        /// Loads the UI utilities, the workspace frame and this file's test commands into a fresh
        /// drawing, d.txt.
        /// </summary>
        private string RunWorkspace(string input, params string[] commands) =>
            RunHost(Path.Combine(m_root, "d.txt"), input, new[] { Plugin(typeof(UIUtils)), Plugin(typeof(PnPAppFrame)), Plugin(typeof(WorkspaceTestCommands)) }, commands);

        [Fact]
        public void PnPAppFrame_RegistersTheCoGNameOverruleUntilTheSessionQuits()
        {
            // REGEN after placing the snapshot makes the host draw it, so its geometry shows up in
            // the transcript.
            string output = RunWorkspace("", "TESTPLACECOG", "REGEN");

            // the snapshot's cross, and beside it the name the overrule draws
            Assert.Contains(output.Split('\n'), l => l.Contains(" line (0,-1,0)-(0,1,0)"));
            // Exactly one name text: the overrule was registered once, and its text sits at
            // (1,1,0) next to the cross.
            Assert.Single(output.Split('\n'), l => l.Contains("text (1,1,0) \"COG\""));

            // the overrule went at quit: without the workspace plug-in a snapshot draws no name
            string after = RunHost(Path.Combine(m_root, "e.txt"), "", new[] { Plugin(typeof(UIUtils)), Plugin(typeof(WorkspaceTestCommands)) }, "TESTPLACECOG", "REGEN");
            Assert.DoesNotContain("\"COG\"", after);
        }

        [Fact]
        public void CommandLineOrthoCreation_ViewOfAPipingModel()
        {
            string orthoDrawing = OrthoProject();
            WorkspaceTestCommands.ModelFile = Path.Combine(m_root, "Piping.txt");
            // Builds eight box vertices from the bits of i: bit 0 picks x -4 or 0, bit 1 picks y
            // -1 or 1, bit 2 picks z -1 or 1. For example, i = 5 (binary 101) gives (0,-1,1). The
            // face lists below index these vertices.
            string box = string.Concat(Enumerable.Range(0, 8).Select(i => string.Format(" vertex={0},{1},{2}", (i & 1) == 0 ? -4 : 0, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)));
            // The arc is centred at (10,2) with radius 2, so it joins the first pipe's end (10,0)
            // to the second pipe's start (12,2).
            File.WriteAllText(WorkspaceTestCommands.ModelFile,
                "Solid3d handle=2A" + box + " face=0,2,3,1 face=4,5,7,6 face=0,1,5,4 face=2,6,7,3 face=0,4,6,2 face=1,3,7,5\n" +   // pump
                "Line handle=2B start=0,0,0 end=10,0,0\n" +                                                                          // pipe
                "Arc handle=2C center=10,2,0 radius=2 startAngle=4.71238898038469 endAngle=0\n" +                                     // elbow
                "Line handle=2D start=12,2,0 end=12,10,0\n" +                                                                        // pipe
                "Circle handle=2E center=12,6,0 radius=0.5\n");                                                                      // valve

            // The input lines answer the CLI editor's prompts in turn, setting the view name to
            // PipeTop and the view to Top before CreateOrthoView. QSAVE then writes the drawing so
            // it can be reopened below.
            string output = RunHost(orthoDrawing, "General\nName\nPipeTop\nView\nTop\n\n\nCreateOrthoView\n",
                new[] { Plugin(typeof(UIUtils)), Plugin(typeof(PnPAppFrame)), Plugin(typeof(WorkspaceTestCommands)) },
                "-PLANTORTHOCREATECLIRUN", "TESTORTHOVIEWFROMSETTINGS", "QSAVE");
            // The name prompt shows an empty default, and the transcript echoes the answer.
            Assert.Contains("Name <>: PipeTop", output);

            var db = new Database(false, true);
            db.ReadDwgFile(orthoDrawing, FileOpenMode.OpenForReadAndAllShare, true, null);
            // Looks up the created view by the name given at the prompt.
            IDwgView view = Dwg2dDbx.GetSheet(db).GetView("PipeTop");
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Pairs each 2D line with the handle of the model entity it was drawn from, so the
                // lines can be counted per source.
                var lines = view.DwgRepresentations.Cast<ObjectId>()
                    .Select(id => new { Handle = view.GetModelEntity(id).DbHandle, Line = (Line)tr.GetObject(id, OpenMode.ForRead) }).ToList();
                // seen from the top about the view centre (4,4): the pump's outline, each pipe one line, the elbow and
                // the valve as chords
                Assert.Equal(new[] { 4, 1, 16, 1, 16 }, new long[] { 0x2A, 0x2B, 0x2C, 0x2D, 0x2E }.Select(h => lines.Count(l => l.Handle == h)));
                Line pipe = lines.Single(l => l.Handle == 0x2B).Line;
                // The model pipe (0,0)-(10,0) is shifted by the view centre (4,4) to give
                // (-4,-4)-(6,-4).
                Assert.Equal("(-4,-4)-(6,-4)", string.Format("({0:0.##},{1:0.##})-({2:0.##},{3:0.##})", pipe.StartPoint.X, pipe.StartPoint.Y, pipe.EndPoint.X, pipe.EndPoint.Y));
                // The valve's centre (12,6) shifts to (8,2), and every chord starts on its 0.5
                // radius, compared to 6 decimal places.
                Assert.All(lines.Where(l => l.Handle == 0x2E), l => Assert.Equal(0.5, l.Line.StartPoint.DistanceTo(new Point3d(8, 2, 0)), 6));
            }
        }

        [Fact]
        public void CommandLineOrthoCreation_AViewNameNotOfferedIsAskedAgain()
        {
            string view = null;
            // Captures the view stored in the settings after the CLI command has run.
            WorkspaceTestCommands.Body = ed => view = new UISettings().OrthoView;

            // Diagonal is not one of the offered keywords, so the prompt rejects it and asks
            // again. Front is accepted.
            string output = RunWorkspace("General\nView\nDiagonal\nFront\n\n\nCreateOrthoView\n", "-PLANTORTHOCREATECLIRUN", "TESTRULES");

            Assert.Contains("Invalid option keyword.", output);
            Assert.Equal(UIUtils.s_FrontView, view);
        }

        [Fact]
        public void CompassButtons_FollowTheSettingsAndToleranceExcludesCutback()
        {
            bool[] seen = null;
            // Works through the compass buttons and the settings in one fixed order, since each
            // step depends on the state the one before left behind.
            WorkspaceTestCommands.Body = ed =>
            {
                var settings = new UISettings();
                settings.CompassEnabled = false;
                var compass = new CompassToggleButton();
                var tolerance = new CompassToleranceToggleButton();
                bool offAtStart = compass.IsChecked;
                settings.CompassEnabled = true;          // the compass button hears it under its own name
                bool onAfterSetting = compass.IsChecked;
                compass.IsChecked = false;               // and writes the user's click back
                bool settingAfterClick = settings.CompassEnabled;
                settings.CompassEnabled = true;
                tolerance.IsChecked = true;              // tolerance routing on ...
                settings.CutbackFlag = true;             // ... until cutback is turned on
                bool toleranceAfterCutback = settings.CompassToleranceRoutingEnabled, buttonAfterCutback = tolerance.IsChecked;
                // Turning tolerance routing back on clears the cutback flag, which is why the last
                // expected value is false.
                settings.CompassToleranceRoutingEnabled = true;
                seen = new[] { offAtStart, onAfterSetting, settingAfterClick, toleranceAfterCutback, buttonAfterCutback, settings.CutbackFlag };
            };

            RunWorkspace("", "TESTRULES");

            // Expected, in order: off before the button existed, on after the setting changed, off
            // after the click, tolerance and its button off once cutback was set, and cutback off
            // again.
            Assert.Equal(new[] { false, true, false, false, false, false }, seen);
        }

        [Fact]
        public void SlopeButton_MadeWhileSlopeIsOn_ShowsTheOnIcon()
        {
            bool isChecked = false;
            string image = null;
            _ = System.IO.Packaging.PackUriHelper.UriSchemePack;   // the pack: scheme of the icons, as the host's WPF registers it
            WorkspaceTestCommands.Body = ed =>
            {
                // The flag is set before the button is made, so the button's constructor must read
                // the current setting.
                new UISettings().SlopeFlag = true;
                var slope = new SlopeToggleButton();
                isChecked = slope.IsChecked;
                // The icon is an AdaptiveBitmap, and its URI names the image chosen for the
                // current state.
                image = ((Autodesk.Windows.Media.AdaptiveBitmap)slope.Image).UriSource.ToString();
            };

            RunWorkspace("", "TESTRULES");

            Assert.True(isChecked);
            Assert.EndsWith("/slope_settings_on_16x16.tif", image);
        }

        [Fact]
        public void BoundaryGeometryBox_IsThePickedCornerLessTheLowerCorner()
        {
            double[] sizes = null;
            WorkspaceTestCommands.Body = ed =>
            {
                // Lower corner (2,0,0) with unit sizes. The prompt's default is lower plus sizes:
                // (3,1,1).
                var cube = new OrthoCubeTextBoxData { LowerX = 2, LowerY = 0, LowerZ = 0, CubeLength = 1, CubeWidth = 1, CubeHeight = 1 };
                // The input 12,5,3 minus the lower corner (2,0,0) gives sizes 10, 5 and 3.
                CommandsCLI.PlantOrthoViewCLIrunBoundaryGeometryBox(ed, "Box", cube);
                sizes = new[] { cube.CubeLength, cube.CubeWidth, cube.CubeHeight };
                // The input 1,5,3 gives a length of 1 - 2 = -1; the point is taken as given.
                CommandsCLI.PlantOrthoViewCLIrunBoundaryGeometryBox(ed, "Box", cube);   // a point left of the corner
                sizes = sizes.Concat(new[] { cube.CubeLength }).ToArray();
                // An empty answer leaves the box as it was, so the length stays -1.
                CommandsCLI.PlantOrthoViewCLIrunBoundaryGeometryBox(ed, "Box", cube);   // Enter keeps the box
                sizes = sizes.Concat(new[] { cube.CubeLength }).ToArray();
            };

            string output = RunWorkspace("12,5,3\n1,5,3\n\n", "TESTRULES");

            Assert.Contains("Box (Upper Right Point) <3,1,1>", output);
            Assert.Equal(new[] { 10.0, 5, 3, -1, -1 }, sizes);
        }

        /// <summary>The plant project with its ortho part open as the current project; the ortho drawing's path.</summary>
        private string OrthoProject()
        {
            // Opens the plant project with its ortho part as the current project; Dispose closes
            // it again.
            string partFolder = PnP3dOrthoDrawingsUI.Tests.OrthoPlantProject.Open(m_root);
            string orthoDrawing = Path.Combine(partFolder, "Orthos", "Ortho1.dwg");
            // Creates the Orthos folder under the part folder and the file the host runner will
            // open as its drawing.
            Directory.CreateDirectory(Path.GetDirectoryName(orthoDrawing));
            File.WriteAllText(orthoDrawing, "");
            return orthoDrawing;
        }
    }
}

/*
 * Tests the PLANTSNAPSHOTCOG and PLANTCREATEREPORT commands, run through HostRunner on Model1.dwg
 * of a piping project built in the constructor. The constructor makes a piping template and a
 * plant with a Piping part, opens the project and writes the drawing as text. It briefly opens the
 * drawing to enlist it and get its id, then adds a "Piping" table with Tag, Weight and
 * LinearWeight columns and links each part handle to a row. After a run, Snapshots reads the
 * CenterOfGravity entities placed in model space, and CreateReport drives the report window from a
 * timer. Dispose closes every document, clears the static Commands.SnapshotCoGIds, closes the
 * project and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dCOGUI;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.ProjectManager;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace PnP3dCOGUI.Tests
{
    /// <summary>
    /// PLANTSNAPSHOTCOG and PLANTCREATEREPORT through the host runner on a piping drawing of a project: pipe 100 (0,0,0-10,0,0,
    /// linear weight 2) and pipe 101 (10,0,0-10,10,0, no linear weight) on line P-101 with elbow 102 (weight 5) between
    /// them, valve 103 (tag V-1, no weight) on line P-102; each part linked to its row in the project.
    /// </summary>
    public class COGTests : IDisposable
    {
        /// <summary>
        /// One entity per text line. The x= items are extended data by group code: 1001 starts an
        /// application's data, 1000 are strings, 1010 points and 1011 directions. Handle 104 is a
        /// plain line with no data and no link, so it is never a part.
        /// </summary>
        private const string Drawing =
            "Autodesk.ProcessPower.PnP3dObjects.Pipe,PnP3dObjectsMgd handle=100 x=1001:AcPp3dPart x=1000:Pipe x=1000:4in x=1000:P x=1000:P-101 x=1010:0,0,0" +
            " x=1001:AcPp3dPorts x=1000:S1 x=1010:0,0,0 x=1011:-1,0,0 x=1000:S2 x=1010:10,0,0 x=1011:1,0,0\n" +
            "Autodesk.ProcessPower.PnP3dObjects.Pipe,PnP3dObjectsMgd handle=101 x=1001:AcPp3dPart x=1000:Pipe x=1000:4in x=1000:P x=1000:P-101 x=1010:10,0,0" +
            " x=1001:AcPp3dPorts x=1000:S1 x=1010:10,0,0 x=1011:0,-1,0 x=1000:S2 x=1010:10,10,0 x=1011:0,1,0\n" +
            "Autodesk.ProcessPower.PnP3dObjects.PipeInlineAsset,PnP3dObjectsMgd handle=102 x=1001:AcPp3dPart x=1000:Elbow x=1000:4in x=1000:ELL90 x=1000:P-101 x=1010:10,0,0\n" +
            "Autodesk.ProcessPower.PnP3dObjects.PipeInlineAsset,PnP3dObjectsMgd handle=103 x=1001:AcPp3dPart x=1000:Valve x=1000:4in x=1000:GATE x=1000:P-102 x=1010:10,5,0\n" +
            "Line handle=104 start=0,0,0 end=0,5,0\n";

        /// <summary>
        /// Unique per test instance (32 hex digits); the project, drawing and report files live
        /// below it.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "cog-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Maps each linked handle to its row's RowId, so the dialog test can build the expected
        /// "Piping 1(&lt;RowId&gt;)" link.
        /// </summary>
        private readonly Dictionary<string, int> m_rows = new Dictionary<string, int>();
        private string m_drawing;

        public COGTests()
        {
            string templateFolder = Path.Combine(m_folder, "Template");
            Directory.CreateDirectory(templateFolder);
            File.WriteAllText(Path.Combine(templateFolder, "Piping.xml"), "<Project />");
            PipingProject template = new PipingProject();
            template.InitializeNewContent(Path.Combine(templateFolder, "Piping.xml"));
            string projectFolder = Path.Combine(m_folder, "Plant");
            PlantProject plant = PlantProject.CreateProject(projectFolder, "Plant1", "cog");
            plant.CreateProjectPart("Piping", new PipingPartFactory(), new CreateProjectSettings
            {
                Name = "P3D",
                ProjectFolder = Path.Combine(projectFolder, "Piping"),
                DrawingFolder = Path.Combine(projectFolder, "Piping", "Models"),
                Template = template
            });
            plant.Close();
            // The piping part's application is initialized after the plant is created and closed,
            // and before the project is opened.
            new P3dProjectPartsApplication().Initialize();
            PlantApplication.OpenProject(Path.Combine(projectFolder, PlantProject.ProjectFileName));
            m_drawing = Path.Combine(projectFolder, "Piping", "Models", "Model1.dwg");
            Directory.CreateDirectory(Path.GetDirectoryName(m_drawing));
            File.WriteAllText(m_drawing, Drawing);

            Project piping = PlantApplication.ProjectPart("Piping");
            // The document is opened only to enlist its database and get the drawing id; it is
            // closed again without saving.
            Document doc = Application.DocumentManager.Open(m_drawing);
            piping.DataLinksManager.EnlistDrawing(doc.Database);
            int drawingId = piping.DataLinksManager.GetDrawingId(doc.Database);
            doc.CloseAndDiscard();

            PnPDatabase cache = piping.CacheDatabase;
            // A table derived from PnPBase holding each part's tag and weights; the linear weight
            // is given per unit of length.
            PnPTable table = new PnPTable("Piping", cache.Tables[PnPDatabase.PnPBase], false);
            table.Columns.Add(new PnPColumn("Tag", typeof(string), 64));
            table.Columns.Add(new PnPColumn("Weight", typeof(double), 0));
            table.Columns.Add(new PnPColumn("LinearWeight", typeof(double), 0));
            cache.Tables.Add(table);
            // Pipe 100 gets only a linear weight (2), pipe 101 no values, elbow 102 a weight (5)
            // and valve 103 only its tag. A single AcceptChanges at the end commits them all.
            Link(cache, drawingId, "100", "LinearWeight", 2.0);
            Link(cache, drawingId, "101");
            Link(cache, drawingId, "102", "Weight", 5.0);
            Link(cache, drawingId, "103", "Tag", "V-1");
            cache.AcceptChanges();
        }

        /// <summary>
        /// values alternates column name and value, e.g. ("LinearWeight", 2.0); an odd count makes
        /// values[i + 1] throw. Each row is linked to the drawing by handle, and its RowId is kept
        /// in m_rows.
        /// </summary>
        private void Link(PnPDatabase db, int drawingId, string handle, params object[] values)
        {
            PnPRow row = db.Tables["Piping"].NewRow();
            for (int i = 0; i < values.Length; i += 2)
                row[(string)values[i]] = values[i + 1];
            db.Tables["Piping"].Rows.Add(row);
            PnPRow link = db.Tables["PnPDataLinks"].NewRow();
            link["DwgId"] = drawingId;
            link["RowId"] = row.RowId;
            link["DwgHandle"] = handle;
            db.Tables["PnPDataLinks"].Rows.Add(link);
            m_rows[handle] = row.RowId;
        }

        public void Dispose()
        {
            foreach (Document doc in Application.DocumentManager.ToList())
                doc.CloseAndDiscard();
            // The snapshot ids are static on Commands, so they are cleared or the next test would
            // start with this test's ids.
            Commands.SnapshotCoGIds.Clear();
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// The host's arguments are the drawing, the command assembly's path and one command;
        /// answers is the console input for the selection prompt, e.g. "100 102\n".
        /// </summary>
        private int Run(string command, string answers, StringWriter output) =>
            HostRunner.Program.Run(new[] { m_drawing, typeof(Commands).Assembly.Location, command }, new StringReader(answers), output);

        /// <summary>
        /// Reads, in a read-only open-close transaction, every CenterOfGravity in model space of
        /// the document left active after the run.
        /// </summary>
        private static List<CenterOfGravity> Snapshots()
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                return ((BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead)).Cast<ObjectId>()
                    .Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<CenterOfGravity>().ToList();
        }

        /// <summary>
        /// Handles in the collection's order, separated by single spaces, e.g. "100 101 102 103".
        /// </summary>
        private static string Handles(ObjectIdCollection ids) => string.Join(" ", ids.Cast<ObjectId>().Select(id => id.Handle.ToString()));

        [Fact]
        public void SnapshotOfPartsWithMissingWeightsIsPlacedAndItsValidationDialogListsThem()
        {
            var output = new StringWriter();
            Assert.Equal(0, Run("PLANTSNAPSHOTCOG", "100 101 102 103 104\n", output));

            CenterOfGravity cog = Assert.Single(Snapshots());
            Assert.Equal(CenterOfGravityType.PRE_PR_VALIDATION_FAILED, cog.Status);
            Assert.Equal("100 101 102 103", Handles(cog.Parts));
            // 20 (pipe 100: 2 x 10 at 5,0,0) + 5 (elbow at 10,0,0); pipe 101 and the valve weigh nothing.
            Assert.Equal(25, cog.Weight, 6);
            // The position is the weighted mean: (20 × 5 + 5 × 10) / 25 = 150 / 25 = 6 on X, with
            // Y and Z 0.
            Assert.Equal(new Point3d(6, 0, 0), cog.Position);
            // The valve has neither weight is listed under MissingWeightIds, and pipe 101 has no
            // linear weight under MissingLinearWeightIds; both make the status
            // PRE_PR_VALIDATION_FAILED.
            Assert.Equal("103", Handles(cog.MissingWeightIds));
            Assert.Equal("101", Handles(cog.MissingLinearWeightIds));
            Assert.Equal("SnapshotCOG", cog.Layer);
            Assert.Equal(new[] { cog.ObjectId }, Commands.SnapshotCoGIds.Cast<ObjectId>());

            // The validation dialog the snapshot opens from: one link per part, by tag or by class, count and PnPID.
            Utils.acppShowCenterOfGravityValidationDlg(cog.MissingWeightIds, cog.EditedIds, cog.MissingLinearWeightIds);
            Form dlg = CenterOfGravityValidationDlg.GetInstance();
            try
            {
                // LinkLabel derives from Label, so it is excluded here to leave only the plain
                // texts.
                List<string> texts = dlg.Controls.Cast<Control>().Where(c => c is Label && !(c is LinkLabel)).Select(c => c.Text).ToList();
                List<string> links = dlg.Controls.OfType<LinkLabel>().Select(l => l.Text).ToList();
                Assert.Equal(new[] { "V-1", "Piping 1(" + m_rows["101"] + ")" }, links);
                Assert.Contains(texts, t => t.StartsWith("Piping component with Part Number", StringComparison.Ordinal));
                Assert.Contains(texts, t => t.StartsWith("Piping linear component", StringComparison.Ordinal));
            }
            finally
            {
                // Closed in finally, so a failed assert does not leave the dialog open for later
                // tests.
                dlg.Close();
            }
        }

        [Fact]
        public void TheSameSnapshotTwiceIsPlacedOnceAndWeighedPartsAreUpToDate()
        {
            var output = new StringWriter();
            // The same two parts in the other order still give a single snapshot; both have
            // weights, so it is UPTODATE.
            Assert.Equal(0, Run("PLANTSNAPSHOTCOG", "102 100\n", output));
            Assert.Equal(0, Run("PLANTSNAPSHOTCOG", "100 102\n", output));

            CenterOfGravity cog = Assert.Single(Snapshots());
            Assert.Equal(CenterOfGravityType.UPTODATE, cog.Status);
        }

        [Fact]
        public void RemovingTheLastSnapshotIdClearsTheIdsStoredInTheDrawing()
        {
            Assert.Equal(0, Run("PLANTSNAPSHOTCOG", "102 100\n", new StringWriter()));
            Document doc = Application.DocumentManager.MdiActiveDocument;
            // Passing false removes the snapshot's id from those stored in the drawing.
            Utils.UpdateCOGId(Assert.Single(Snapshots()).ObjectId, false, doc.Database);

            // GetExistingSnapshotIds may return null; null and an empty collection both pass.
            Assert.Empty(Utils.GetExistingSnapshotIds(doc) ?? new ObjectIdCollection());
        }

        [Fact]
        public void NoSnapshotForAnEmptySelectionOrPartsWithoutWeight()
        {
            var output = new StringWriter();
            // An empty answer selects nothing, and 101, 103 and 104 carry no weight, so neither
            // run places a snapshot.
            Assert.Equal(0, Run("PLANTSNAPSHOTCOG", "\n", output));
            Assert.Empty(Snapshots());
            Assert.Equal(0, Run("PLANTSNAPSHOTCOG", "101 103 104\n", output));
            Assert.Empty(Snapshots());
        }

        /// <summary>Runs PLANTCREATEREPORT; on its window picks the grouping, enters the file and clicks OK; the status shown.</summary>
        private string CreateReport(int groupBy, string file)
        {
            // Run blocks while the report window is open, so a WinForms timer polls every 100 ms
            // for the latest visible form titled "COG Report". The done flag makes it act only
            // once. BeginInvoke then, on the window's thread, picks the grouping, enters the file,
            // clicks Create, reads the status and closes the window, which lets Run return.
            string status = null;
            var timer = new Timer { Interval = 100 };
            bool done = false;
            timer.Tick += (sender, e) =>
            {
                // LastOrDefault takes the most recently opened visible form, which is the report
                // window once it shows.
                Form top = System.Windows.Forms.Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (done || top == null || top.Text != "COG Report")
                    return;
                done = true;
                top.BeginInvoke(new Action(() =>
                {
                    ((ComboBox)top.Controls.Find("cbGroupBy", true).Single()).SelectedIndex = groupBy;
                    top.Controls.Find("tbFile", true).Single().Text = file;
                    ((Button)top.Controls.Find("btnCreate", true).Single()).PerformClick();
                    status = top.Controls.Find("lblStatus", true).Single().Text;
                    top.Close();
                }));
            };
            timer.Start();
            try
            {
                Assert.Equal(0, Run("PLANTCREATEREPORT", string.Empty, new StringWriter()));
            }
            finally
            {
                // Disposed even if Run fails, so the timer does not keep firing into later tests.
                timer.Dispose();
            }
            return status;
        }

        [Fact]
        public void ReportByLineNumberIsWrittenToTheChosenFile()
        {
            string report = Path.Combine(m_folder, "cog.csv");
            // Grouping index 1 groups by line number: P-101 carries the snapshot figures (weight
            // 25 at 6,0,0), and P-102's only part, the valve, weighs nothing, so its row is all
            // zeros.
            Assert.Equal("COG Report written to \"" + report + "\".", CreateReport(1, report));
            Assert.Equal(new[] { "Line Number,Weight,X,Y,Z", "P-101,25,6,0,0", "P-102,0,0,0,0" }, File.ReadAllLines(report));
        }

        [Fact]
        public void NoReportWithoutAFileName()
        {
            // With no file name the window only shows this status, and no CSV is written anywhere
            // in the folder.
            Assert.Equal("Select the COG Reports Directory", CreateReport(0, ""));
            Assert.Empty(Directory.GetFiles(m_folder, "*.csv"));
        }
    }
}

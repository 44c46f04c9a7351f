/*
 * Runs PLANTENDCODES through HostRunner.Program.Run on a drawing in a freshly built piping
 * project, then checks both what its dialogs showed and the XML it saves. The constructor writes
 * the end codes file under a temporary roaming folder and redirects RoamableRootFolder there. It
 * creates and closes the plant project, adds the part's connectors file and a drawing, and then
 * opens the project. Run queues steps of window title and action for a Windows Forms timer, which
 * acts on the topmost visible form once its title matches the next step. Dispose restores the
 * roaming folder, closes the project and removes the temporary tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.P3dConnectionManagerUI;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Xunit;

namespace P3dConnectionManagerUI.Tests
{
    /// <summary>
    /// PLANTENDCODES through the host runner on a piping project (joint Buttweld uses BV) whose host support folder holds
    /// the end codes BV and FL; the dialogs are worked by a timer as a user would.
    /// </summary>
    public class EndCodesTests : IDisposable
    {
        /// <summary>
        /// Every test instance gets its own folder, so tests never read each other's files.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "endcodes-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// RoamableRootFolder is process-wide, so its old value is kept here and put back in
        /// Dispose.
        /// </summary>
        private readonly string m_oldRoaming = HostApplicationServices.Current.RoamableRootFolder;
        /// <summary>
        /// Holds one entry per step acted on: the window title, then the texts of its direct Label
        /// children, joined with "|".
        /// </summary>
        private readonly List<string> m_seen = new List<string>();

        private string EndCodesFile => Path.Combine(m_folder, "Roaming", "Support", "EndCodesConfig.xml");

        public EndCodesTests()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(EndCodesFile));
            File.WriteAllText(EndCodesFile,
                "<P3dEndConditionsConfiguration><EndConditions>" +
                "<P3dEndCondition><Name>BV</Name><Description>Bevel</Description></P3dEndCondition>" +
                "<P3dEndCondition><Name>FL</Name><Description>Flange</Description><IsFlangeLike>true</IsFlangeLike></P3dEndCondition>" +
                "</EndConditions></P3dEndConditionsConfiguration>");
            // Pointing the roaming root here makes the command read, and save to, the
            // EndCodesConfig.xml written above.
            HostApplicationServices.Current.RoamableRootFolder = Path.Combine(m_folder, "Roaming");

            string plantFolder = Path.Combine(m_folder, "Plant");
            File.WriteAllText(Path.Combine(m_folder, "Piping.xml"), "<Project />");
            PipingProject template = new PipingProject();
            template.InitializeNewContent(Path.Combine(m_folder, "Piping.xml"));
            // The project is closed once created, so the connectors file and drawing below are
            // written into its folders before OpenProject loads it.
            PlantProject plant = PlantProject.CreateProject(plantFolder, "Plant1", "piping");
            plant.CreateProjectPart("Piping", new PipingPartFactory(), new CreateProjectSettings
            {
                Name = "P3D",
                ProjectFolder = Path.Combine(plantFolder, "Piping"),
                DrawingFolder = Path.Combine(plantFolder, "Piping", "Models"),
                Template = template
            });
            plant.Close();
            // Buttweld lists BV on both ends, and that use is what blocks deleting BV later.
            File.WriteAllText(Path.Combine(plantFolder, "Piping", "DefaultConnectorsConfig.xml"),
                "<P3dConnectorsConfiguration><Joints><P3dJoint><Name>Buttweld</Name>" +
                "<EndConditions1><EndCondition>BV</EndCondition></EndConditions1><EndConditions2><EndCondition>BV</EndCondition></EndConditions2>" +
                "</P3dJoint></Joints></P3dConnectorsConfiguration>");
            Directory.CreateDirectory(Path.Combine(plantFolder, "Piping", "Models"));
            // P1.dwg is the drawing Run passes to the host.
            File.WriteAllText(Path.Combine(plantFolder, "Piping", "Models", "P1.dwg"), "Line handle=2A start=0,0,0 end=10,0,0\n");
            new P3dProjectPartsApplication().Initialize();
            PlantApplication.OpenProject(Path.Combine(plantFolder, PlantProject.ProjectFileName));
        }

        public void Dispose()
        {
            HostApplicationServices.Current.RoamableRootFolder = m_oldRoaming;
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// Controls.Find with true also searches nested containers; Single fails the test if the
        /// name is missing or appears twice.
        /// </summary>
        private static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        private static void Click(Form form, string button) => Find<Button>(form, button).PerformClick();

        private static void Select(Form form, string endCode)
        {
            ListView list = Find<ListView>(form, "lvEndcodes");
            // The item text must match exactly, case included.
            list.Items.Cast<ListViewItem>().Single(i => i.Text == endCode).Selected = true;
        }

        /// <summary>
        /// Runs PLANTENDCODES; each step is done on the topmost window when it is the one named (a form's Text), and the
        /// window's texts are noted.
        /// </summary>
        private int Run(StringWriter output, params (string window, Action<Form> act)[] steps)
        {
            var queue = new Queue<(string window, Action<Form> act)>(steps);
            // A Windows Forms timer ticks on the thread that pumps its messages, so ticks arrive
            // inside the modal loops that the command's dialogs run during Program.Run.
            var timer = new Timer { Interval = 100 };
            int ticks = 0;
            timer.Tick += (sender, e) =>
            {
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                // At 100 ms per tick, 300 ticks is about 30 seconds; past that, every tick closes
                // the topmost form until the command returns.
                if (++ticks > 300 && top != null)
                    top.Close();   // a step that never came: end the run, the asserts tell
                // A step is dequeued only when its window is on top; otherwise the tick does
                // nothing and the step waits, so two steps with the same title need the window to
                // come back between them.
                if (top == null || queue.Count == 0 || top.Text != queue.Peek().window)
                    return;
                // The window is recorded before it is acted on, so m_seen[i] describes the window
                // of step i.
                m_seen.Add(top.Text + "|" + string.Join("|", top.Controls.Cast<Control>().Where(c => c is Label).Select(c => c.Text)));
                // Acted on from the window's own queue: a dialog it opens runs its loop outside this tick.
                Action<Form> act = queue.Dequeue().act;
                top.BeginInvoke(new Action(() => act(top)));
            };
            timer.Start();
            try
            {
                string drawing = Path.Combine(m_folder, "Plant", "Piping", "Models", "P1.dwg");
                // The arguments are the drawing to open, the assembly holding the dialogs and the
                // command to run; standard input is empty, so no prompt gets an answer. The result
                // is the exit code.
                return HostRunner.Program.Run(new[] { drawing, typeof(EndConditionsDlg).Assembly.Location, "PLANTENDCODES" }, new StringReader(string.Empty), output);
            }
            finally
            {
                // Disposing the timer in finally keeps ticks from this run away from a later
                // test's forms.
                timer.Dispose();
            }
        }

        /// <summary>
        /// Reads the file from disk anew each time, in document order.
        /// </summary>
        private List<XElement> SavedEndCodes() => XDocument.Load(EndCodesFile).Descendants("P3dEndCondition").ToList();

        [Fact]
        public void AnEndCodeIsAddedAndAnotherModifiedAndBothAreSaved()
        {
            var output = new StringWriter();
            bool nameReadOnly = false;
            // Five steps: add an end code, modify BV, then OK on the main dialog to save.
            int exitCode = Run(output,
                ("End Codes", f => Click(f, "btnAdd")),
                ("Add End Code", f =>
                {
                    // A lower-case name and a padded description, whose stored forms are checked
                    // below.
                    Find<TextBox>(f, "txtboxEndcode").Text = "sw";
                    Find<TextBox>(f, "txtboxDesc").Text = " Socket weld ";
                    Click(f, "btnOK");
                }),
                ("End Codes", f => { Select(f, "BV"); Click(f, "btnModify"); }),
                ("Modify End Code", f =>
                {
                    nameReadOnly = Find<TextBox>(f, "txtboxEndcode").ReadOnly;
                    Find<TextBox>(f, "txtboxDesc").Text = "Bevel end";
                    Find<CheckBox>(f, "cbCanCutback").Checked = true;
                    Click(f, "btnOK");
                }),
                ("End Codes", f => Click(f, "btnOK")));

            Assert.Equal(0, exitCode);
            // Each of the five steps found its window, so five entries were recorded.
            Assert.Equal(5, m_seen.Count);
            Assert.True(nameReadOnly);
            List<XElement> saved = SavedEndCodes();
            // The added code is stored upper-cased, after BV and FL.
            Assert.Equal(new[] { "BV", "FL", "SW" }, saved.Select(e => (string)e.Element("Name")));
            Assert.Equal("Bevel end", (string)saved[0].Element("Description"));
            // The description's leading and trailing spaces are dropped.
            Assert.Equal("Socket weld", (string)saved[2].Element("Description"));
            // The saved codes are the configuration routing asks.
            Assert.True(P3dEndConditionsUtils.IsCutbackAllowed("bv"));
            Assert.False(P3dEndConditionsUtils.IsCutbackAllowed("SW"));
            // FL keeps the IsFlangeLike flag it had in the original file.
            Assert.True(P3dEndConditionsUtils.IsFlangeLike("FL"));
        }

        [Fact]
        public void AnEmptyEndCodeCannotBeAcceptedAndCancelKeepsTheFile()
        {
            string before = File.ReadAllText(EndCodesFile);
            bool okEnabled = true;
            int exitCode = Run(new StringWriter(),
                ("End Codes", f => Click(f, "btnAdd")),
                ("Add End Code", f =>
                {
                    // A name of only spaces leaves OK disabled; its state is read before Cancel is
                    // clicked.
                    Find<TextBox>(f, "txtboxEndcode").Text = "   ";
                    Find<TextBox>(f, "txtboxDesc").Text = "Socket weld";
                    okEnabled = Find<Button>(f, "btnOK").Enabled;
                    Click(f, "btnCancel");
                }),
                ("End Codes", f => Click(f, "btnCancel")));

            Assert.Equal(0, exitCode);
            Assert.False(okEnabled);
            // Cancelling both dialogs leaves the file exactly as the constructor wrote it.
            Assert.Equal(before, File.ReadAllText(EndCodesFile));
        }

        [Fact]
        public void AnEndCodeAJointUsesIsNotDeletedAndAnUnusedOneIsAfterConfirmation()
        {
            // Steps 2 and 4 act on task dialogs that also carry the title End Codes, so m_seen[1]
            // and m_seen[3] hold their labels; step 4's Delete button sits one container down.
            int exitCode = Run(new StringWriter(),
                ("End Codes", f => { Select(f, "BV"); Click(f, "btnDelete"); }),
                ("End Codes", f => f.Close()),   // the task dialog refusing it
                ("End Codes", f => { Select(f, "FL"); Click(f, "btnDelete"); }),
                ("End Codes", f => f.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).OfType<Button>().Single(b => b.Text == "Delete").PerformClick()),
                ("End Codes", f => Click(f, "btnOK")));

            Assert.Equal(0, exitCode);
            Assert.Contains("End code BV cannot be deleted.\nIt is used by the joint Buttweld.", m_seen[1]);
            Assert.Contains("Delete end code FL?", m_seen[3]);
            // No joint uses FL, so it is removed after confirmation, while BV stays.
            Assert.Equal(new[] { "BV" }, SavedEndCodes().Select(e => (string)e.Element("Name")));
        }

        [Fact]
        public void NewEndCodesMustBeLettersOrUnderscoresNotLeadingAndNotTaken()
        {
            var refused = new List<string>();
            // Each refusal box is recorded by its title and closed, which returns to the Add
            // dialog that is still open.
            Action<Form> closeMessage = f => { refused.Add(f.Text); f.Close(); };
            int exitCode = Run(new StringWriter(),
                ("End Codes", f => Click(f, "btnAdd")),
                ("Add End Code", f =>
                {
                    // BW_2 holds a digit and _BW starts with an underscore, and both are refused
                    // as invalid; fl matches FL regardless of case and gets a warning instead.
                    Find<TextBox>(f, "txtboxEndcode").Text = "BW_2";
                    Find<TextBox>(f, "txtboxDesc").Text = "Butt weld";
                    Click(f, "btnOK");
                }),
                ("Invalid End Code", closeMessage),
                ("Add End Code", f => { Find<TextBox>(f, "txtboxEndcode").Text = "_BW"; Click(f, "btnOK"); }),
                ("Invalid End Code", closeMessage),
                ("Add End Code", f => { Find<TextBox>(f, "txtboxEndcode").Text = "fl"; Click(f, "btnOK"); }),
                ("Add End Code", closeMessage),   // the warning box has the dialog's title
                ("Add End Code", f => { Find<TextBox>(f, "txtboxEndcode").Text = "B_W"; Click(f, "btnOK"); }),
                ("End Codes", f => Click(f, "btnOK")));

            Assert.Equal(0, exitCode);
            // Three refusals, after which B_W is accepted and saved after the two existing codes.
            Assert.Equal(3, refused.Count);
            Assert.Equal(new[] { "BV", "FL", "B_W" }, SavedEndCodes().Select(e => (string)e.Element("Name")));
        }
    }
}

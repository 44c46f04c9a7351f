/*
 * Tests of P&ID line queries, database column upkeep, the class and size-mapping dialogs, the
 * project lock and the drawing preview. Each test builds its own PnIdPlant fixture and disposes it
 * at the end. Dialog tests find controls by name and click buttons directly. Where a call would
 * block on a modal dialog, a Windows Forms timer polls every 200 ms for that dialog. Once it is
 * open, the timer clicks the dialog's button, so the blocking call returns and its result can be
 * checked.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Interop;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.ProjectManager;
using Xunit;

namespace PnPCommonUIMgd.Tests
{
    public class PnPCommonUIMgdTests
    {
        [Fact]
        public void InlineAssetsOfADrawnLineAreItsInlineAndNonEquipmentEndAssets()
        {
            using (PnIdPlant plant = new PnIdPlant())
            {
                // The in-line asset ids of line "2A" are compared through their handles, written
                // in hex.
                ObjectIdCollection ids = LineUtils.GetInLineAssetIds(plant.Links, plant.Entity("2A"));

                // the pump at the line's start is equipment: left out
                Assert.Equal(new[] { "2B", "2D" }, ids.Cast<ObjectId>().Select(id => id.Handle.Value.ToString("X")).ToArray());
            }
        }

        [Fact]
        public void InlineAssetRowsLeaveOutEquipmentAndAnUnknownLineGivesNull()
        {
            using (PnIdPlant plant = new PnIdPlant())
            {
                // This checks the same line through the fixture's named ids: the in-line valve
                // comes before the end valve, and the start pump is left out.
                Assert.Equal(new[] { plant.InlineValve, plant.EndValve }, LineUtils.GetInLineAssetIds(plant.Links, plant.Line));
                Assert.True(LineUtils.IsEquipment(plant.StartPump, plant.Links));
                Assert.False(LineUtils.HasSpecPartProperty(plant.Links, plant.StartPump));
                Assert.True(LineUtils.HasSpecPartProperty(plant.Links, plant.InlineValve));
                // An id of -1 names no line, and the result is null rather than an empty
                // collection.
                Assert.Null(LineUtils.GetInLineAssetIds(plant.Links, -1));
            }
        }

        [Fact]
        public void IsSharedColumnIsAddedToThePicklistsAndKept()
        {
            using (PnIdPlant plant = new PnIdPlant())
            {
                DBUtils.VerifyAddIsSharedColumn(plant.Plant, true);
                DBUtils.VerifyAddIsSharedColumn(plant.Plant, true);   // a second time changes nothing

                PnPTable picklists = plant.Links.GetPnPDatabase().Tables["PnPPicklists"];
                Assert.Equal(typeof(bool), picklists.Columns["IsShared"].ColumnType);
                // Asking for a column on a table that does not exist gives false.
                Assert.False(DBUtils.VerifyAddTableColumn(plant.Part, "NoSuchTable", "IsShared", typeof(bool), 0));
            }
        }

        [Fact]
        public void ClassDialogListsTheProjectClassesAndReturnsALeafClass()
        {
            using (PnIdPlant plant = new PnIdPlant())
            {
                // The dialog is opened on "Pump". The tree's selected node shows the text
                // "Centrifugal Pump", while ClassDefintion gives the class name.
                using (SelectClassDefDlg dlg = new SelectClassDefDlg("Pump"))
                {
                    TreeView tree = dlg.Controls.Find("classTreeView", true).OfType<TreeView>().Single();
                    // The top-level node names are sorted before comparing, so the tree's own
                    // order does not matter.
                    Assert.Equal(new[] { "EngineeringItems", "Nozzles", "PipeLines" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Name).OrderBy(n => n).ToArray());
                    Assert.Equal("Centrifugal Pump", tree.SelectedNode.Text);
                    dlg.Show();
                    dlg.Controls.Find("btnOK", true).OfType<Button>().Single().PerformClick();
                    Assert.Equal("Pump", dlg.ClassDefintion);
                }
                using (SelectClassDefDlg dlg = new SelectClassDefDlg("Equipment"))
                {
                    // a class with subclasses at the second level is not accepted
                    dlg.Show();
                    dlg.Controls.Find("btnOK", true).OfType<Button>().Single().PerformClick();
                    // A refused class leaves ClassDefintion as an empty string, not null.
                    Assert.Equal(string.Empty, dlg.ClassDefintion);
                }
            }
        }
    
        [Fact]
        public void ProjectLockIsHadOnceAndTheRetryDialogCancelGivesNone()
        {
            using (PnIdPlant plant = new PnIdPlant())
            {
                // The first lock is taken with no other holder. It is kept for the whole using
                // block, so the request made inside it finds the project held.
                using (Autodesk.ProcessPower.Common.FileLock held = PnPCommonUtilClass.TryGetProjectLockWithRetry(new IntPtr(1), plant.Plant))
                {
                    Assert.True(held.Locked);

                    // held elsewhere: the retry dialog comes up; Cancel gives no lock
                    string shown = null;
                    // The second request blocks in a modal retry dialog. This timer ticks on the
                    // UI thread while that dialog's message loop runs, and it waits until the
                    // dialog is open.
                    Timer cancel = new Timer { Interval = 200 };
                    cancel.Tick += (s, e) =>
                    {
                        Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                        if (dialog == null)
                            return;
                        // The timer is stopped before the click, so a later tick cannot act on
                        // some other modal form.
                        cancel.Stop();
                        // The dialog's label texts are joined with "|" so one Contains check can
                        // search them all.
                        shown = string.Join("|", dialog.Controls.OfType<Label>().Select(l => l.Text));
                        dialog.Controls.OfType<FlowLayoutPanel>().SelectMany(p => p.Controls.OfType<Button>()).Single(b => b.Text == "Cancel").PerformClick();
                    };
                    cancel.Start();
                    // Cancel in the retry dialog makes the request give null.
                    Assert.Null(PnPCommonUtilClass.TryGetProjectLockWithRetry(new IntPtr(1), plant.Plant));
                    Assert.Contains("being changed by another user", shown);
                }
                // Once the first lock has been disposed, a new request gets the lock again.
                using (Autodesk.ProcessPower.Common.FileLock again = PnPCommonUtilClass.TryGetProjectLockWithRetry(new IntPtr(1), plant.Plant))
                    Assert.True(again.Locked);
            }
        }

        [Fact]
        public void SizeMappingKeptOpenAtAnUnassignedRowKeepsTheMappingItShows()
        {
            using (PnIdPlant plant = new PnIdPlant())
            {
                // the piping part, which keeps the size map, with 2" mapped
                new P3dProjectPartsApplication().Initialize();
                // A piping template folder with a minimal "<Project />" file, set up the same way
                // as for the ortho part.
                string template = Path.Combine(plant.Folder, "PipingTemplate");
                Directory.CreateDirectory(template);
                File.WriteAllText(Path.Combine(template, "Piping.xml"), "<Project />");
                PipingProject pipingTemplate = new PipingProject();
                pipingTemplate.InitializeNewContent(Path.Combine(template, "Piping.xml"));
                string plantFolder = Path.Combine(plant.Folder, "Plant");
                plant.Plant.CreateProjectPart("Piping", new PipingPartFactory(), new CreateProjectSettings
                {
                    Name = "P3D",
                    ProjectFolder = Path.Combine(plantFolder, "Piping"),
                    DrawingFolder = Path.Combine(plantFolder, "Piping", "Models"),
                    Template = pipingTemplate
                });
                // One mapping is added, so the dialog's grid starts with that size in its first
                // row.
                PnPInterop.MapPIDSizeTo3dSize("2\"", "2\"", true);

                using (SizeMappingDlg dlg = new SizeMappingDlg())
                {
                    dlg.Show();
                    DataGridView grid = dlg.Controls.Find("DataGridView_SizeMapping", true).OfType<DataGridView>().Single();
                    Assert.Equal("2\"", grid.Rows[0].Cells[1].Value);
                    // Adds a second row with no size assigned.
                    dlg.Controls.Find("Btn_AddRow", true).OfType<Button>().Single().PerformClick();

                    // closing with the new unassigned row: the invalid-size dialog comes up; its OK keeps editing
                    Timer ok = new Timer { Interval = 200 };
                    ok.Tick += (s, e) =>
                    {
                        // The size dialog itself is excluded, so only the message box raised on
                        // close can match.
                        Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f != dlg);
                        if (dialog == null)
                            return;
                        ok.Stop();
                        dialog.Controls.OfType<FlowLayoutPanel>().SelectMany(p => p.Controls.OfType<Button>()).Single(b => b.Text == "Ok").PerformClick();
                    };
                    ok.Start();
                    // The close is refused while the unassigned row is there. The timer's OK
                    // returns the user to the grid.
                    dlg.Close();

                    Assert.True(dlg.Visible);
                    // Both rows stay in the grid, and the stored map below still holds only the
                    // one mapping made at the start.
                    Assert.Equal(2, grid.RowCount);
                    StringCollection pidSizes = new StringCollection();
                    StringCollection sizes3d = new StringCollection();
                    PnPInterop.GetAllMappedPIDSizes(false, pidSizes, sizes3d);
                    Assert.Equal(new[] { "2\"" }, sizes3d.Cast<string>());

                    // Cancel closes the dialog without writing the grid.
                    dlg.Controls.Find("Btn_Cancel", true).OfType<Button>().Single().PerformClick();
                }
            }
        }
    
        [Fact]
        public void PreviewShowsTheThumbnailOfTheOpenProjectDrawing()
        {
            using (PnIdPlant plant = new PnIdPlant())
            using (PreviewImageCtrl preview = new PreviewImageCtrl())
            {
                // A bitmap set as the drawing's thumbnail. Assert.Same below checks that this same
                // instance is the one shown.
                System.Drawing.Bitmap thumbnail = new System.Drawing.Bitmap(16, 12);
                plant.Drawing.Database.ThumbnailBitmap = thumbnail;
                Autodesk.ProcessPower.ProjectManager.PnPProjectDrawing dwg = plant.Part.GetPnPDrawingFiles().Single(d => d.Name == "D1.dwg");

                preview.GetPreviewBitmap(dwg, plant.Part);

                PictureBox box = preview.Controls.Find("m_preview", true).OfType<PictureBox>().Single();
                Assert.Same(thumbnail, box.Image);
                // A null drawing clears the picture box.
                preview.GetPreviewBitmap(null, plant.Part);
                Assert.Null(box.Image);
            }
        }
    }
}

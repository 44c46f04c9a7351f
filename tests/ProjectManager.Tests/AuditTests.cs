/*
 * These tests cover the project audit, tag registries, data link commits and opening project
 * drawings on a real plant project. MakeAndOpenProject creates a project with one PnId part and
 * D1.dwg holding entity 2A. It lets the test fill the part's cache database, closes the project,
 * then loads it again from Project.xml and subscribes to the part's audit and error events. Each
 * repair the audit makes arrives through AuditEvents into m_events, and errors into m_errors.
 * Tests assert both on the repaired cache rows and on those events. Dispose closes the reloaded
 * project before deleting its folder.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnIdProjectParts;
using PnIdProject.Tests;
using Xunit;

namespace ProjectManager.Tests
{
    public class AuditTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "pm-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Every audit event of the reloaded part; tests search it for the one they expect rather
        /// than counting.
        /// </summary>
        private readonly List<PnPProjectAuditionEventArgs> m_events = new List<PnPProjectAuditionEventArgs>();
        private readonly List<string> m_errors = new List<string>();

        private PlantProject m_plant;

        private string Drawings => Path.Combine(m_folder, "PnId", "Drawings");

        public void Dispose()
        {
            if (m_plant != null)
                m_plant.Close();
            if (Directory.Exists(m_folder))
                Directory.Delete(m_folder, true);
        }

        // Makes a plant project with one part, a drawing holding entity 2A, and opens it again
        // from its Project.xml as a user would.
        private Project MakeAndOpenProject(Action<PnPDatabase> fill)
        {
            new PnIdProjectPartsApplication().Initialize();   // as the host loads the P&ID part's assembly
            PlantProject created = PlantProject.CreateProject(m_folder, "Plant1", "test plant");
            Project part = PnIdTemplate.AddPart(created, m_folder, Path.Combine(m_folder, "Template"), "Part1");
            Directory.CreateDirectory(Drawings);
            File.WriteAllText(Path.Combine(Drawings, "D1.dwg"), "Line handle=2A start=0,0,0 end=10,0,0\n");
            // The fill runs on the created project's cache, so its rows are written before the
            // close and read back on reload.
            fill(part.CacheDatabase);
            created.Close();

            m_plant = PlantProject.LoadProject(Path.Combine(m_folder, PlantProject.ProjectFileName), true);
            Project opened = m_plant.ProjectPart("PnId");
            opened.AuditEvents += OnAudit;
            opened.ErrorOccurred += (sender, e) => m_errors.Add(e.Exception.ToString());
            return opened;
        }

        private void OnAudit(object sender, PnPProjectAuditionEventArgs e)
        {
            m_events.Add(e);
        }

        /// <summary>
        /// values alternate column name and value: ("Tag", "P-101") sets Tag to P-101, and an odd
        /// count throws on the last index. Each row is committed at once and its RowId is returned
        /// for use in links.
        /// </summary>
        internal static int AddRow(PnPDatabase db, string table, params object[] values)
        {
            PnPRow row = db.Tables[table].NewRow();
            for (int i = 0; i < values.Length; i += 2)
                row[(string)values[i]] = values[i + 1];
            db.Tables[table].Rows.Add(row);
            db.AcceptChanges();
            return row.RowId;
        }

        // An Equipment table whose Tag is enlisted in the tag registry "Equipment".
        private static void AddEquipmentRegistry(PnPDatabase db)
        {
            // TAGREGISTRY names the registry Equipment, the name later calls use to switch
            // immediate commit and commit the tag cache.
            PnPTable equipment = new PnPTable("Equipment", db.Tables[PnPDatabase.PnPBase], false);
            equipment.Columns.Add(new PnPColumn("Tag", typeof(string), 64));
            equipment.SetTableAttribute("TAGREGISTRY", "Equipment", "string");
            db.Tables.Add(equipment);
            db.AcceptChanges();
        }

        [Fact]
        public void AuditFixesLinksRegistryAndParents()
        {
            Project project = MakeAndOpenProject(db =>
            {
                // The same table without the registry attribute, so no tag registry is involved in
                // this audit.
                PnPTable equipment = new PnPTable("Equipment", db.Tables[PnPDatabase.PnPBase], false);
                equipment.Columns.Add(new PnPColumn("Tag", typeof(string), 64));
                db.Tables.Add(equipment);
                db.AcceptChanges();
                int drawing = AddRow(db, Project.DRAWINGSTABLE, Project.DWGNAMECOLUMN, "D1.dwg", Project.DWGGUIDPROP, "g1");
                // A drawing row without a guid, which the audit removes.
                AddRow(db, Project.DRAWINGSTABLE, Project.DWGNAMECOLUMN, "Lost.dwg");
                // The parent guid names no drawing, so the audit clears it.
                AddRow(db, Project.DRAWINGSTABLE, Project.DWGNAMECOLUMN, "Child.dwg", Project.DWGGUIDPROP, "g3", Project.DWGPARENTGUIDPROP, "gone");
                int pump = AddRow(db, "Equipment", "Tag", "P-101");
                int tank = AddRow(db, "Equipment", "Tag", "T-1");
                AddRow(db, "PnPDataLinks", "DwgId", drawing, "RowId", pump, "DwgHandle", "2A");
                // 2B is not an entity of D1.dwg, so the audit drops this link.
                AddRow(db, "PnPDataLinks", "DwgId", drawing, "RowId", tank, "DwgHandle", "2B");
            });

            Project.CompressAuditError result = project.Audit(false, false);
            // Errors are checked before the result so a failure shows their text.
            Assert.True(m_errors.Count == 0, string.Join("\n", m_errors));
            Assert.Equal(Project.CompressAuditError.eOk, result);

            PnPDatabase cache = project.CacheDatabase;
            // The link to 2B (not in the drawing) is gone, the one to 2A stays.
            Assert.Equal(new[] { "2A" }, cache.Tables["PnPDataLinks"].Select().Select(r => (string)r["DwgHandle"]));
            Assert.Contains(m_events, e => e.ObjectType == PnPAuditObjectType.eDrawing && e.DataLinkManagerArgs != null);
            // The drawing row with no guid is removed; the child's invalid parent is cleared.
            string[] names = cache.Tables[Project.DRAWINGSTABLE].Select().Select(r => (string)r[Project.DWGNAMECOLUMN]).ToArray();
            Assert.Equal(new[] { "D1.dwg", "Child.dwg" }, names);
            Assert.Contains(m_events, e => e.DrawingStatus == DrawingAuditStatus.eDrawingNotFoundInProjectXml);
            Assert.Equal(string.Empty, cache.Tables[Project.DRAWINGSTABLE].Select().Single(r => (string)r[Project.DWGNAMECOLUMN] == "Child.dwg")[Project.DWGPARENTGUIDPROP]);
            Assert.Contains(m_events, e => e.DrawingStatus == DrawingAuditStatus.eDrawingInvalidParent && e.Name.Contains("Child.dwg"));
        }

        [Fact]
        public void AuditMarksDuplicateTagsOfTheRegistry()
        {
            int first = 0, second = 0;
            Project project = MakeAndOpenProject(db =>
            {
                AddEquipmentRegistry(db);
                File.AppendAllText(Path.Combine(Drawings, "D1.dwg"), "Line handle=2C start=0,0,0 end=0,10,0\n");
                int drawing = AddRow(db, Project.DRAWINGSTABLE, Project.DWGNAMECOLUMN, "D1.dwg", Project.DWGGUIDPROP, "g1");
                first = AddRow(db, "Equipment", "Tag", "P-101");
                // Two rows of one registry with the same tag, each linked to an entity of D1.dwg.
                // The audit keeps the first and marks the second by appending a question mark.
                second = AddRow(db, "Equipment", "Tag", "P-101");
                AddRow(db, "PnPDataLinks", "DwgId", drawing, "RowId", first, "DwgHandle", "2A");
                AddRow(db, "PnPDataLinks", "DwgId", drawing, "RowId", second, "DwgHandle", "2C");
            });

            Assert.Equal(Project.CompressAuditError.eOk, project.Audit(false, false));

            Assert.Equal("P-101", project.CacheDatabase.GetRow(first)["Tag"]);
            Assert.Equal("P-101?", project.CacheDatabase.GetRow(second)["Tag"]);
            Assert.Contains(m_events, e => e.ObjectType == PnPAuditObjectType.eTag && (int)e.CustomObjectValue == second);
        }

        /// <summary>
        /// A registry's tag set through the data links manager is written at once; with immediate commit off (as 059's tag
        /// update helper sets it) it stays pending until the registry's cache is committed.
        /// </summary>
        [Fact]
        public void RegistryTagIsWrittenAtOnceWhileImmediateCommitIsOn()
        {
            int pump = 0;
            Project project = MakeAndOpenProject(db =>
            {
                AddEquipmentRegistry(db);
                pump = AddRow(db, "Equipment", "Tag", "P-101");
            });
            var dlm = project.DataLinksManager;

            // With immediate commit on, the tag change is saved at once, leaving no pending
            // changes.
            dlm.SetProperties(pump, new StringCollection { "Tag" }, new StringCollection { "P-102" });
            Assert.False(project.CacheDatabase.HasChanges());

            // Returns true when the setting is applied; from here, Equipment tag changes wait for
            // CommitTagCache.
            Assert.True(dlm.SetImmediateCommitTags("Equipment", false));
            dlm.SetProperties(pump, new StringCollection { "Tag" }, new StringCollection { "P-103" });
            Assert.True(project.CacheDatabase.HasChanges());
            dlm.CommitTagCache("Equipment");
            Assert.False(project.CacheDatabase.HasChanges());
        }

        /// <summary>
        /// An edit of a row linked to a drawing enlisted side-loaded (as 059 reads drawings) stays pending while another
        /// object is linked and when the drawing is saved, and is written when its caller forces the save to complete.
        /// </summary>
        [Fact]
        public void ASideLoadedDrawingsSaveWritesItsRowsOnlyWhenForced()
        {
            int pump = 0;
            Project project = MakeAndOpenProject(db =>
            {
                AddEquipmentRegistry(db);
                File.AppendAllText(Path.Combine(Drawings, "D1.dwg"), "Line handle=2C start=0,0,0 end=0,10,0\n");
                int drawing = AddRow(db, Project.DRAWINGSTABLE, Project.DWGNAMECOLUMN, "D1.dwg", Project.DWGGUIDPROP, "g1");
                pump = AddRow(db, "Equipment", "Tag", "P-101");
                AddRow(db, "PnPDataLinks", "DwgId", drawing, "RowId", pump, "DwgHandle", "2A");
            });
            // Read from disk with no document, then enlisted with the side-loaded flag.
            var dwg = new Autodesk.AutoCAD.DatabaseServices.Database(false, true);
            dwg.ReadDwgFile(Path.Combine(Drawings, "D1.dwg"), FileShare.Read, true, null);
            project.DataLinksManager.EnlistDrawing(dwg, true);
            // First a linked row is edited directly, then entity 2C is linked to a new Equipment
            // row; both changes stay pending.
            project.CacheDatabase.GetRow(pump)["Tag"] = "P-201";
            Assert.True(dwg.TryGetObjectId(new Autodesk.AutoCAD.DatabaseServices.Handle(0x2C), out var tank));
            project.DataLinksManager.CreateLinkSetProperties(tank, "Equipment", new StringCollection { "Tag" }, new StringCollection { "T-1" });

            dwg.SaveAs(dwg.Filename, Autodesk.AutoCAD.DatabaseServices.DwgVersion.Current);
            Assert.True(project.CacheDatabase.HasChanges());
            // Pointing this static at the database makes its save write the pending rows. It is
            // reset right after so no later save is forced.
            Autodesk.ProcessPower.DataLinks.DataLinksManager.DatabaseToForceSaveComplete = dwg;
            dwg.SaveAs(dwg.Filename, Autodesk.AutoCAD.DatabaseServices.DwgVersion.Current);
            Autodesk.ProcessPower.DataLinks.DataLinksManager.DatabaseToForceSaveComplete = null;
            Assert.False(project.CacheDatabase.HasChanges());
        }

        [Fact]
        public void OpenOrActivateDrawingOpensTheProjectDrawingOnce()
        {
            Project project = MakeAndOpenProject(db =>
                AddRow(db, Project.DRAWINGSTABLE, Project.DWGNAMECOLUMN, "D1.dwg", Project.DWGGUIDPROP, "g1"));

            // The drawing is found by its guid in the part's drawing table and opened.
            Document doc = CommonUIUtils.acppOpenOrActivateDrawing("g1", project);
            bool exist = false;
            // The second call finds the document already open, returns the same one and sets
            // exist.
            Document again = CommonUIUtils.acppOpenOrActivateDrawing("g1", project, false, ref exist);

            Assert.Equal(Path.Combine(Drawings, "D1.dwg"), doc.Name);
            Assert.Same(doc, again);
            Assert.True(exist);
            Assert.True(CommonUIUtils.IsPnIdDrawing(doc));
            Assert.False(CommonUIUtils.IsP3DDrawing(doc));
            // An unknown guid returns null instead of opening anything.
            Assert.Null(CommonUIUtils.acppOpenOrActivateDrawing("unknown", project));
        }

        [Fact]
        public void AuditRefusesOutstandingChanges()
        {
            Project project = MakeAndOpenProject(db => { });
            // The row is added after opening, then renamed without AcceptChanges, leaving a
            // pending change.
            AddRow(project.CacheDatabase, Project.DRAWINGSTABLE, Project.DWGNAMECOLUMN, "D1.dwg", Project.DWGGUIDPROP, "g1");
            project.CacheDatabase.Tables[Project.DRAWINGSTABLE].Select().First()[Project.DWGNAMECOLUMN] = "X.dwg";

            // The audit refuses to run while changes are uncommitted and leaves the project in
            // read-write mode.
            Assert.Equal(Project.CompressAuditError.eOutstandingChanges, project.Audit(false, false));
            Assert.Equal(PnPDatabaseMode.ReadWrite, project.Mode);
        }
    }
}

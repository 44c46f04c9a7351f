using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.CloudService;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.P360.Data;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnIdProjectParts;
using PnIdProject.Tests;
using Xunit;

namespace CloudService.Tests
{
    // The cloud document server on a plant project made here (one P&ID part, a drawing and a tag registry).
    [Collection("cloud")]
    public class CloudServiceTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "cloud-" + Guid.NewGuid().ToString("N"));
        private PlantProject m_plant;

        public void Dispose()
        {
            m_plant?.Close();
            if (Directory.Exists(m_folder))
                Directory.Delete(m_folder, true);
        }

        private static int AddRow(PnPDatabase db, string table, params object[] values)
        {
            PnPRow row = db.Tables[table].NewRow();
            for (int i = 0; i < values.Length; i += 2)
                row[(string)values[i]] = values[i + 1];
            db.Tables[table].Rows.Add(row);
            db.AcceptChanges();
            return row.RowId;
        }

        private Project MakeProject(out int pump)
        {
            new PnIdProjectPartsApplication().Initialize();   // as the host loads the P&ID part's assembly
            PlantProject created = PlantProject.CreateProject(m_folder, "Plant1", "cloud test plant");
            Project part = PnIdTemplate.AddPart(created, m_folder, Path.Combine(m_folder, "Template"), "Part1");
            Directory.CreateDirectory(part.ProjectDwgDirectory);
            File.WriteAllText(Path.Combine(part.ProjectDwgDirectory, "PID-001.dwg"), "Line handle=2A start=0,0,0 end=10,0,0\n");
            PnPDatabase db = part.CacheDatabase;
            PnPTable equipment = new PnPTable("Equipment", db.Tables[PnPDatabase.PnPBase], false);
            equipment.Columns.Add(new PnPColumn("Tag", typeof(string), 64));
            equipment.SetTableAttribute("TAGREGISTRY", "Equipment", "string");
            db.Tables.Add(equipment);
            db.AcceptChanges();
            AddRow(db, Project.DRAWINGSTABLE, Project.DWGNAMECOLUMN, "PID-001.dwg", Project.DWGGUIDPROP, "g1", Project.DWGRELATIVEPATHCOLUMN, "PID-001.dwg");
            pump = AddRow(db, "Equipment", "Tag", "P-101");
            created.Close();

            m_plant = PlantProject.LoadProject(Path.Combine(m_folder, PlantProject.ProjectFileName), true);
            return m_plant.ProjectPart("PnId");
        }

        // A check-in answered with a duplicated-tag conflict (another copy of the project holds P-101 on the
        // service): the local row's tag gets the "?" of a duplicate, as accepted data, and the conflict comes back
        // as a DLM_DUPLICATED_TAG conflict naming the row.
        [Fact]
        public void CheckInConflictOnADuplicatedTagIsResolvedIntoTheLocalProject()
        {
            Project project = MakeProject(out int pump);
            PnPDatabase db = project.CacheDatabase;
            PnPRow row = db.GetRow(pump);
            var answer = new List<SyncConflictInfo>
            {
                new SyncConflictInfo { Type = "DUPL_TAG", Attributes = { ["ROWGUID"] = row.RowGuid.ToString(), ["TABLE_NAME"] = "Equipment", ["COLUMN_NAME"] = "Tag", ["COLUMN_VALUE"] = "P-101" } },
                new SyncConflictInfo { Type = "DUPL_TAG", Attributes = { ["ROWGUID"] = "not a guid" } },
            };

            PnPSyncConflicts conflicts = new CloudDocumentService().ReconcileConflicts(project, answer);

            PnPSyncConflict conflict = conflicts.Single();
            Assert.Equal(DataLinksManager.DLM_DUPLICATED_TAG, conflict.Status);
            TagConflictData data = Assert.IsType<TagConflictData>(conflict.Data);
            Assert.Equal(new object[] { "Equipment", "Tag", "P-101?", pump }, new object[] { data.TableName, data.ColumnName, data.TagValue, data.RowId });
            // The change was accepted: the project opened again reads it.
            m_plant.Close();
            m_plant = PlantProject.LoadProject(Path.Combine(m_folder, PlantProject.ProjectFileName), true);
            Assert.Equal("P-101?", m_plant.ProjectPart("PnId").CacheDatabase.GetRow(pump)["Tag"]);
        }

        // Merging the service's settings into a copy: a conflict on the copy's own cloud bookkeeping columns of the
        // drawings table is dropped (each copy keeps its own), any other changed column stays for the user to resolve.
        [Fact]
        public void MetadataMergeDropsConflictsOnTheCloudColumnsOnly()
        {
            PnPSyncConflicts conflicts = new PnPSyncConflicts();
            var cloudColumn = new PnPSyncMetadataConflict(PnPSyncMetadataConflictType.S2CValueCValueCDirty, "PnPDrawings", "CloudSequenceId");
            var checkedOut = new PnPSyncMetadataConflict(PnPSyncMetadataConflictType.S2CNullCDirty, "pnpdrawings", "CloudCheckedOut");
            var title = new PnPSyncMetadataConflict(PnPSyncMetadataConflictType.S2CValueCValueCDirty, "PnPDrawings", "Title");
            var tag = new PnPSyncMetadataConflict(PnPSyncMetadataConflictType.S2CValueCDirty, "Equipment", "CloudMasterId");
            foreach (var c in new[] { cloudColumn, checkedOut, title, tag })
                conflicts.AddMetadataConflict(c);

            Assert.True(new MetadataConflictResolver(PnPSyncDirection.PNP_SYNC_DIR_MERGE, PnPSyncConflictResolution.ServerWins).StartResolving(conflicts));

            Assert.Equal(new[] { title, tag }, Enumerable.Range(0, conflicts.MetadataConflictsCount).Select(conflicts.GetMetadataConflict));
        }

        // With nobody signed in (PLANT_SIGNIN_USER unset) the server's own sign-in is refused, and a check-in of the
        // drawing through it is refused as NotSignedIn before anything is sent, the drawing's row left as it was.
        [Fact]
        public void SignInAndCheckInWithNobodySignedInAreRefused()
        {
            Project project = MakeProject(out _);
            PnPProjectFile drawing = project.ProjectFiles.Single();
            new CloudServiceApplication().Initialize();
            DocumentServer server = PnPDocumentServerFactoryRegistry.GetFactory("P360").CreateInstance();
            string user = Environment.GetEnvironmentVariable("PLANT_SIGNIN_USER");
            Environment.SetEnvironmentVariable("PLANT_SIGNIN_USER", null);
            try
            {
                Assert.False(server.LogIn().LoggedIn);
                Assert.Equal(ErrorCode.UnableToSignIn, Assert.Throws<DocumentServiceException>(() => server.SignIn(server.LogIn())).Error);
                AggregateException ex = Assert.Throws<AggregateException>(() => server.CheckIn(drawing, "first", false, null, null, out PnPSyncConflicts _));
                Assert.Equal(ErrorCode.NotSignedIn, Assert.IsType<DocumentServiceException>(ex.InnerException).Error);
                Assert.False(server.WasAddedToServer(drawing));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PLANT_SIGNIN_USER", user);
            }
        }
    }
}

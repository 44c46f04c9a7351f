/*
 * Builds two SQLite plant databases that hold the same equipment and nozzle GUIDs under different
 * row ids. It then checks that a master nozzle tag, whose text carries the owner's row id, is
 * rewritten with the client's owner row id on insert into the client. The tag registry row and the
 * nozzle's own Tag column are both checked. Each test gets a fresh temporary folder, which Dispose
 * deletes.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.PlantDatabaseReplication;
using Xunit;

public class NozzleTagTests : IDisposable
{
    private readonly string m_folder = Path.Combine(Path.GetTempPath(), "nozzle-" + Guid.NewGuid().ToString("N"));
    private readonly Guid m_equipmentGuid = Guid.NewGuid();
    private readonly Guid m_nozzleGuid = Guid.NewGuid();

    public NozzleTagTests()
    {
        Directory.CreateDirectory(m_folder);
    }

    public void Dispose()
    {
        Directory.Delete(m_folder, true);
    }

    // Equipment E-1 owning nozzle N1 (same GUIDs in both databases); spare rows first shift the ids.
    private PnPDatabase MakePlant(string fileName, int spareRows, out int equipmentId, out int nozzleId)
    {
        // Each database gets Equipment and Nozzle tables with a Tag column, a PnPTagRegistry table
        // of Tag and RowId, and an AssetOwnership type with one Equipment owner and many owned
        // Nozzle rows.
        PnPDatabaseLink link = new PnPDatabaseLink();
        link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
        link.Add("Data Source", Path.Combine(m_folder, fileName));
        PnPDatabase db = PnPDatabase.Create(link);
        foreach (string name in new[] { "Equipment", "Nozzle" })
        {
            // AddRow also writes PnPGuid, a column these tables get only through the PnPBase
            // parent passed here.
            PnPTable t = new PnPTable(name, db.Tables[PnPDatabase.PnPBase], false);
            t.Columns.Add(new PnPColumn("Tag", typeof(string), PnPDatabase.DefaultStringValueLength));
            db.Tables.Add(t);
        }
        PnPTable registry = new PnPTable("PnPTagRegistry");
        registry.Columns.Add(new PnPColumn("Tag", typeof(string), PnPDatabase.DefaultStringValueLength));
        registry.Columns.Add(new PnPColumn("RowId", typeof(int), 0));
        db.Tables.Add(registry);
        PnPRelationshipType ownership = new PnPRelationshipType("AssetOwnership");
        ownership.RoleTypes.Add(new PnPRoleType("Owner", "Equipment", RoleCardinality.One));
        ownership.RoleTypes.Add(new PnPRoleType("Owned", "Nozzle", RoleCardinality.Many));
        db.RelationshipTypes.Add(ownership);

        // With spareRows 3, the rows E-10, E-11 and E-12 come before E-1, so the client's E-1 gets
        // a different row id than the master's, as the test later asserts.
        for (int i = 0; i < spareRows; i++)
            AddRow(db, "Equipment", "E-" + (10 + i), Guid.NewGuid());
        equipmentId = AddRow(db, "Equipment", "E-1", m_equipmentGuid);
        nozzleId = AddRow(db, "Nozzle", "N1", m_nozzleGuid);
        // The relationship joins owner and owned by row id, not by GUID.
        PnPRelationship owns = new PnPRelationship(ownership);
        owns["Owner"] = equipmentId;
        owns["Owned"] = nozzleId;
        ownership.Relationships.Add(owns);
        return db;
    }

    private static int AddRow(PnPDatabase db, string table, string tag, Guid guid)
    {
        PnPRow row = db.Tables[table].NewRow();
        row["Tag"] = tag;
        row["PnPGuid"] = guid;
        db.Tables[table].Rows.Add(row);
        // RowId is read after Rows.Add, so it is the id the database gave the row.
        return row.RowId;
    }

    [Fact]
    public void ANozzleTagCopiedToTheOtherDatabaseIsRekeyedToThatDatabasesOwner()
    {
        int masterEquipment, masterNozzle, clientEquipment, clientNozzle;
        using (PnPDatabase master = MakePlant("master.dcf", 0, out masterEquipment, out masterNozzle))
        using (PnPDatabase client = MakePlant("client.dcf", 3, out clientEquipment, out clientNozzle))
        {
            PnPSyncProviderCDC server = new PnPSyncProviderCDC(master, null, null, DateTime.Now, DateTime.Now);
            PnPSyncProviderCDC local = new PnPSyncProviderCDC(client, null, null, DateTime.Now, DateTime.Now);
            PnPSyncAgentCDC agent = new PnPSyncAgentCDC(PnPSyncDirection.PNP_SYNC_DIR_MERGE, PnPSyncConflictResolution.ServerWins);
            agent.ServerProvider = server;
            agent.ClientProvider = local;
            PnPSyncItemProviderCDC masterItems = new PnPSyncItemProviderCDC(server);
            PnPSyncItemProviderCDC clientItems = new PnPSyncItemProviderCDC(local);
            // The tag text is "N1_" followed by the master's equipment row id, and the tag also
            // holds the master nozzle row id.
            PnPTagSyncId tag = new PnPTagSyncId("N1_" + masterEquipment, -1, masterNozzle);

            Assert.True(masterItems.IsNozzleTag(tag));
            // The nozzle is looked up by GUID, and the pair holds the client's own row ids:
            // (nozzle, owner).
            Assert.Equal(Tuple.Create(clientNozzle, clientEquipment), clientItems.GetNozzleOwnerId(m_nozzleGuid));
            // The owner suffix is swapped for the client's owner id: if E-1 is row a in the master
            // and row b in the client, "N1_a" becomes "N1_b".
            PnPTagSyncId mapped = clientItems.MakeMappedNozzleTag(tag, -1);
            clientItems.InsertItem(mapped, null, false);
            // Invalidating sets the nozzle row's Tag to "N1?", while the registry keeps the mapped
            // tag and the nozzle row id.
            clientItems.InvalidateTag(clientNozzle);

            PnPRow entry = client.Tables["PnPTagRegistry"].Select().Single();
            Assert.NotEqual(masterEquipment, clientEquipment);
            Assert.Equal("N1_" + clientEquipment, entry["Tag"]);
            Assert.Equal(clientNozzle, entry["RowId"]);
            Assert.Equal("N1?", client.GetRow(clientNozzle)["Tag"]);
            // A tag with no owner suffix cannot be mapped, so the result is null.
            Assert.Null(masterItems.MakeMappedNozzleTag(new PnPTagSyncId("N1", -1, masterNozzle), 7));
        }
    }
}

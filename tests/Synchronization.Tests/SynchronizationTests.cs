/*
 * Runs the base synchronization agent between a SQLite server database and a copy of it acting as
 * client, in merge, client-to-server and table-based metadata modes. MakePair builds the common
 * start, a Pump table with one accepted row P-1, before copying. That way, later edits on either
 * side are the changes a sync sees. Tags reads a side's Pump tags sorted, so assertions don't
 * depend on row order. Agent wires plain providers with no translation provider to both sides.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Xunit;

public class SynchronizationTests : IDisposable
{
    /// <summary>
    /// A new GUID per instance keeps tests from sharing database files.
    /// </summary>
    private readonly string m_folder = Path.Combine(Path.GetTempPath(), "sync-" + Guid.NewGuid().ToString("N"));

    public SynchronizationTests()
    {
        Directory.CreateDirectory(m_folder);
    }

    public void Dispose()
    {
        Directory.Delete(m_folder, true);
    }

    private PnPDatabaseLink Link(string fileName)
    {
        PnPDatabaseLink link = new PnPDatabaseLink();
        link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
        link.Add("Data Source", Path.Combine(m_folder, fileName));
        return link;
    }

    // A server database with one pump P-1, accepted, and its copy as the client.
    private void MakePair(out PnPDatabase server, out PnPDatabase client)
    {
        // The caller receives both databases and disposes them with its using blocks.
        server = PnPDatabase.Create(Link("server.dcf"));
        PnPTable pump = new PnPTable("Pump", server.Tables[PnPDatabase.PnPBase], false);
        pump.Columns.Add(new PnPColumn("Tag", typeof(string), PnPDatabase.DefaultStringValueLength));
        server.Tables.Add(pump);
        PnPRow row = pump.NewRow();
        row["Tag"] = "P-1";
        pump.Rows.Add(row);
        // Accepted before CreateCopy, so P-1 is in both files as an unchanged row.
        server.AcceptChanges();
        client = PnPDatabase.CreateCopy(Link("client.dcf"), server);
    }

    private static string[] Tags(PnPDatabase db)
    {
        return db.Tables["Pump"].Select().Select(r => (string)r["Tag"]).OrderBy(t => t).ToArray();
    }

    private static PnPSyncAgent Agent(PnPDatabase server, PnPDatabase client, PnPSyncDirection dir, PnPSyncConflictResolution res)
    {
        PnPSyncAgent agent = new PnPSyncAgent(dir, res);
        agent.ServerProvider = new PnPSyncProvider(server, null);
        agent.ClientProvider = new PnPSyncProvider(client, null);
        return agent;
    }

    [Fact]
    public void MergeCarriesEachSidesChangesToTheOtherAndResolvesARowChangedOnBothByTheWinner()
    {
        PnPDatabase server, client;
        MakePair(out server, out client);
        using (server)
        using (client)
        {
            // A client-only new row, followed by two different edits to P-1, one on each side:
            // this is the row changed on both.
            PnPRow added = client.Tables["Pump"].NewRow();
            added["Tag"] = "P-2";
            client.Tables["Pump"].Rows.Add(added);
            server.Tables["Pump"].Select()[0]["Tag"] = "P-1S";
            client.Tables["Pump"].Select("Tag = 'P-1'")[0]["Tag"] = "P-1C";

            PnPSyncAgent agent = Agent(server, client, PnPSyncDirection.PNP_SYNC_DIR_MERGE, PnPSyncConflictResolution.ServerWins);
            agent.Synchronize();

            // Exactly two conflicts, of types t1 and t10; they are compared sorted, so their order
            // doesn't matter.
            Assert.Equal(new[] { PnPSyncConflictType.t1, PnPSyncConflictType.t10 }, agent.Conflicts.Select(c => c.ConflictType).OrderBy(t => t).ToArray());
            Assert.All(agent.Conflicts, c => Assert.True(c.Resolved));
            // With ServerWins, the server's P-1S beats the client's P-1C on both sides, and the
            // client's P-2 reaches the server.
            Assert.Equal(new[] { "P-1S", "P-2" }, Tags(server));
            Assert.Equal(new[] { "P-1S", "P-2" }, Tags(client));
            // The server's P-2 row carries the client row's RowGuid, so the row keeps its identity
            // across the sync.
            Assert.Equal(added.RowGuid, server.Tables["Pump"].Select("Tag = 'P-2'")[0].RowGuid);
            // The sync leaves no pending changes on the server.
            Assert.False(server.HasChanges());
        }
    }

    [Fact]
    public void ClientToServerWithClientWinsDeletesOnTheServerAndLeavesTheClientAsItWas()
    {
        PnPDatabase server, client;
        MakePair(out server, out client);
        using (server)
        using (client)
        {
            // The client deletes P-1 while the server adds P-3.
            client.Tables["Pump"].Select()[0].Delete();
            PnPRow added = server.Tables["Pump"].NewRow();
            added["Tag"] = "P-3";
            server.Tables["Pump"].Rows.Add(added);

            Agent(server, client, PnPSyncDirection.ClientToServer, PnPSyncConflictResolution.ClientWins).Synchronize();

            // The deletion reaches the server, which keeps its own P-3; nothing flows back, so the
            // client ends with no pumps.
            Assert.Equal(new[] { "P-3" }, Tags(server));
            Assert.Empty(Tags(client));
        }
    }

    /// <summary>
    /// A metadata sync, ServerToClient with the providers named as its callers name them, carries the client side's new
    /// class, new property (with its attributes) and rows of the configured tables into the server side, and nothing back.
    /// </summary>
    [Fact]
    public void MetadataSyncCarriesTheClientSidesClassesPropertiesAndRowsIntoTheServerSide()
    {
        PnPDatabase server, client;
        MakePair(out server, out client);
        using (server)
        using (client)
        {
            // The schema changes are client-only: a new Valve class with a Size column, and a
            // Vendor column on Pump with a display-name attribute.
            PnPTable valve = new PnPTable("Valve", client.Tables[PnPDatabase.PnPBase], false);
            client.Tables.Add(valve);
            valve.Columns.Add(new PnPColumn("Size", typeof(double), 0));
            client.Tables["Pump"].Columns.Add(new PnPColumn("Vendor", typeof(string), 64));
            client.Tables["Pump"].SetColumnAttribute("Vendor", PnPDatabase.DisplayNameAttribute, "Vendor Name");
            // Each side adds its own pump, P-2 on the client and P-3 on the server, so the checks
            // can tell which way rows moved.
            foreach (PnPDatabase db in new[] { client, server })
            {
                PnPRow row = db.Tables["Pump"].NewRow();
                row["Tag"] = db == client ? "P-2" : "P-3";
                db.Tables["Pump"].Rows.Add(row);
            }
            // Only Pump is configured as a synchronized table.
            PnPSyncConfigurationTable configuration = new PnPSyncConfigurationTable();
            configuration.Tables.Add(new PnPSyncTable("Pump"));

            new PnPSyncAgentTable(PnPSyncDirection.ServerToClient, PnPSyncConflictResolution.ServerWins)
            {
                ClientProvider = new PnPSyncProviderTable(client), ServerProvider = new PnPSyncProviderTable(server), Configuration = configuration, SynchronizeMetadata = true,
            }.Synchronize();
            server.AcceptChanges();

            Assert.True(server.Tables["Valve"].Columns.Contains("Size"));
            Assert.Equal("Vendor Name", server.Tables["Pump"].GetColumnAttribute("Vendor", PnPDatabase.DisplayNameAttribute));
            // The server ends with all three tags, and the client gains nothing from the server.
            Assert.Equal(new[] { "P-1", "P-2", "P-3" }, Tags(server));
            Assert.Equal(new[] { "P-1", "P-2" }, Tags(client));
        }
    }
}

/*
 * Checks that the direct filtered conflict resolver handles Valve conflicts before Pump conflicts
 * in a merge sync where the server provider's translation provider applies to Pump. Each test gets
 * its own temp folder, created in the constructor and deleted in Dispose. The folder holds the
 * SQLite server and client files. The test accepts a server schema, copies it to a client and adds
 * rows only on the client. It then records the table of every conflict that passes through the
 * overridden Resolve.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.SyncExtension;
using Xunit;

public class DirectFilteredConflictResolverTests : IDisposable
{
    /// <summary>
    /// A new GUID per instance keeps tests from sharing database files.
    /// </summary>
    private readonly string m_folder = Path.Combine(Path.GetTempPath(), "syncext-" + Guid.NewGuid().ToString("N"));

    public DirectFilteredConflictResolverTests()
    {
        Directory.CreateDirectory(m_folder);
    }

    public void Dispose()
    {
        Directory.Delete(m_folder, true);
    }

    // Pump rows hold ids that are translated, so their conflicts wait for the others.
    private class PumpXlate : IPnPSyncXlateProvider
    {
        public StringCollection GetColumns(string strTable) => new StringCollection();

        /// <summary>
        /// Only Pump counts as translated, and GetColumns names no columns.
        /// </summary>
        public bool IsApplicable(string strTable) => strTable == "Pump";
    }

    private class RecordingResolver : PnPSyncDirectFilteredConflictResolver
    {
        /// <summary>
        /// Table names in the order Resolve was called, which the test compares.
        /// </summary>
        public readonly List<string> Tables = new List<string>();

        public RecordingResolver() : base(PnPSyncDirection.PNP_SYNC_DIR_MERGE, PnPSyncConflictResolution.ServerWins)
        {
        }

        public override void Resolve(PnPSyncConflict conflict)
        {
            // A conflict may carry only one of the two sync ids, so the client's is used when
            // present and the server's otherwise.
            Tables.Add((conflict.ClientSyncId ?? conflict.ServerSyncId).TableName);
            // The override only records; the base class still does the resolving.
            base.Resolve(conflict);
        }
    }

    private PnPDatabaseLink Link(string fileName)
    {
        PnPDatabaseLink link = new PnPDatabaseLink();
        link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
        link.Add("Data Source", Path.Combine(m_folder, fileName));
        return link;
    }

    private static void AddTable(PnPDatabase db, string name)
    {
        // New tables derive from the PnPBase table and carry one string Tag column of the default
        // length.
        PnPTable table = new PnPTable(name, db.Tables[PnPDatabase.PnPBase], false);
        table.Columns.Add(new PnPColumn("Tag", typeof(string), PnPDatabase.DefaultStringValueLength));
        db.Tables.Add(table);
    }

    private static void AddRow(PnPDatabase db, string table, string tag)
    {
        PnPRow row = db.Tables[table].NewRow();
        row["Tag"] = tag;
        db.Tables[table].Rows.Add(row);
    }

    [Fact]
    public void ConflictsOnTranslatedTablesAreResolvedAfterTheOthers()
    {
        PnPDatabase server = PnPDatabase.Create(Link("server.dcf"));
        AddTable(server, "Pump");
        AddTable(server, "Valve");
        // Accepting before the copy gives both files the same baseline, so only the rows added
        // later are client changes.
        server.AcceptChanges();
        PnPDatabase client = PnPDatabase.CreateCopy(Link("client.dcf"), server);
        using (server)
        using (client)
        {
            // The rows are added Pump, Valve, Pump; resolving in insertion order would start with
            // Pump, so the expected Valve-first order shows the Pump conflicts were held back.
            AddRow(client, "Pump", "P-1");
            AddRow(client, "Valve", "V-1");
            AddRow(client, "Pump", "P-2");

            RecordingResolver resolver = new RecordingResolver();
            List<string> progress = new List<string>();
            resolver.Progress = progress.Add;
            PnPSyncAgent agent = new PnPSyncAgent(PnPSyncDirection.PNP_SYNC_DIR_MERGE, PnPSyncConflictResolution.ServerWins);
            // Only the server provider gets the translation provider; the client has none.
            agent.ServerProvider = new PnPSyncProvider(server, new PumpXlate());
            agent.ClientProvider = new PnPSyncProvider(client, null);
            agent.ConflictResolver = resolver;
            agent.Synchronize();

            Assert.Equal(new[] { "Valve", "Pump", "Pump" }, resolver.Tables);
            // Exactly one progress message is expected.
            Assert.Equal(new[] { "0 conflicts resolved" }, progress);
            // The client's rows still arrive on the server: two pumps and one valve.
            Assert.Equal(2, server.Tables["Pump"].Select().Length);
            Assert.Single(server.Tables["Valve"].Select());
        }
    }
}

/*
 * Runs the direct agent and provider filters over a SQLite project and a copy of it, checking how
 * the copy's deletions and duplicate tags land in the project. Each project holds Equipment,
 * PnPTagRegistry and PnPTagEnlistedColumns tables. The last of these has one row naming
 * Equipment's Tag column. After a merge, a tag that is already held in the project, or added
 * twice, leaves one row with the plain tag. The other row gets the tag followed by a question
 * mark.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.SyncExtension;
using Xunit;

public class DirectProviderFilterTests : IDisposable
{
    /// <summary>
    /// A new GUID per instance keeps tests from sharing database files.
    /// </summary>
    private readonly string m_folder = Path.Combine(Path.GetTempPath(), "syncdirect-" + Guid.NewGuid().ToString("N"));

    public DirectProviderFilterTests()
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

    /// <summary>
    /// Values alternate column name and value, so the array needs an even length; for ("Tag", "X")
    /// the loop runs once with i = 0 and sets Tag to X.
    /// </summary>
    private static PnPRow Add(PnPDatabase db, string table, params object[] values)
    {
        PnPRow row = db.Tables[table].NewRow();
        for (int i = 0; i < values.Length; i += 2)
            row[(string)values[i]] = values[i + 1];
        db.Tables[table].Rows.Add(row);
        return row;
    }

    private static void AddTable(PnPDatabase db, string name, params string[] columns)
    {
        PnPTable table = new PnPTable(name, db.Tables[PnPDatabase.PnPBase], false);
        foreach (string column in columns)
            table.Columns.Add(new PnPColumn(column, column == "RowId" ? typeof(int) : typeof(string), PnPDatabase.DefaultStringValueLength));
        db.Tables.Add(table);
    }

    // A project copied to a local file: the copy deletes a row and adds one whose tag the
    // project already has. Synchronized through the direct provider filter, the row is gone from
    // the project too and the project's earlier holder of the tag is marked "X?".
    [Fact]
    public void DirectSyncDeletesTheRowAndMarksTheDuplicateTag()
    {
        using (PnPDatabase server = PnPDatabase.Create(Link("project.dcf")))
        {
            AddTable(server, "Equipment", "Tag");
            AddTable(server, "PnPTagRegistry", "Tag", "RowId");
            AddTable(server, "PnPTagEnlistedColumns", "TableName", "ColumnName");
            // Names Equipment.Tag in the enlisted-columns table.
            Add(server, "PnPTagEnlistedColumns", "TableName", "Equipment", "ColumnName", "Tag");
            PnPRow holder = Add(server, "Equipment", "Tag", "X");
            // The registry records X against the holder's row id, so the project already owns tag
            // X before the copy adds another row with it.
            Add(server, "PnPTagRegistry", "Tag", "X", "RowId", holder.RowId);
            // The id of the row the client will delete, kept to look it up on both sides
            // afterwards.
            int goneId = Add(server, "Equipment", "Tag", "Y").RowId;
            // Accepting before the copy gives both files the same baseline, so only the client's
            // later edits are changes.
            server.AcceptChanges();

            using (PnPDatabase client = PnPDatabase.CreateCopy(Link("local.dcf"), server))
            {
                // Two client changes: the deletion of Y's row and a new row reusing tag X.
                client.GetRow(goneId).Delete();
                Add(client, "Equipment", "Tag", "X");

                PnPSyncDirectAgentFilter agent = new PnPSyncDirectAgentFilter(PnPSyncDirection.PNP_SYNC_DIR_MERGE, PnPSyncConflictResolution.ServerWins);
                agent.ServerProvider = new PnPSyncDirectProviderFilter(server, null, null, false);
                agent.ClientProvider = new PnPSyncDirectProviderFilter(client, null, null, false);
                agent.Synchronize();

                // Conflicts may be recorded, but none may carry an error.
                Assert.Empty(agent.Conflicts.Where(c => c.Error != null));
                Assert.Null(client.GetRow(goneId));
                Assert.Null(server.GetRow(goneId));
                // The project's earlier holder gets the mark, so the row with plain X afterwards
                // is the client's new one.
                Assert.Equal("X?", server.GetRow(holder.RowId)["Tag"]);
                Assert.Equal(2, server.Tables["Equipment"].Select("Tag = 'X'").Length + server.Tables["Equipment"].Select("Tag = 'X?'").Length);
            }
        }
        // Reopened from the file after both databases are disposed, to show the result was saved
        // and not only held in memory.
        using (PnPDatabase reopened = PnPDatabase.Open(Path.Combine(m_folder, "project.dcf")))
            Assert.Equal(new[] { "X", "X?" }, reopened.Tables["Equipment"].Select().Select(r => (string)r["Tag"]).OrderBy(t => t).ToArray());
    }

    // The copy adds two rows with one new tag: only one keeps it, the other is marked "Z?".
    [Fact]
    public void TwoNewRowsWithTheSameTagLeaveOneMarked()
    {
        using (PnPDatabase server = PnPDatabase.Create(Link("project.dcf")))
        {
            AddTable(server, "Equipment", "Tag");
            AddTable(server, "PnPTagRegistry", "Tag", "RowId");
            AddTable(server, "PnPTagEnlistedColumns", "TableName", "ColumnName");
            Add(server, "PnPTagEnlistedColumns", "TableName", "Equipment", "ColumnName", "Tag");
            server.AcceptChanges();

            using (PnPDatabase client = PnPDatabase.CreateCopy(Link("local.dcf"), server))
            {
                // Two new rows share tag Z, and the project has no holder of Z.
                Add(client, "Equipment", "Tag", "Z");
                Add(client, "Equipment", "Tag", "Z");

                PnPSyncDirectAgentFilter agent = new PnPSyncDirectAgentFilter(PnPSyncDirection.PNP_SYNC_DIR_MERGE, PnPSyncConflictResolution.ServerWins);
                agent.ServerProvider = new PnPSyncDirectProviderFilter(server, null, null, false);
                agent.ClientProvider = new PnPSyncDirectProviderFilter(client, null, null, false);
                agent.Synchronize();

                // One Z and one Z? are expected; which row gets the mark is not asserted.
                Assert.Equal(new[] { "Z", "Z?" }, server.Tables["Equipment"].Select().Select(r => (string)r["Tag"]).OrderBy(t => t).ToArray());
            }
        }
    }
}

/*
 * Tests the replication service and its parts. The service's non-public Main runs by reflection in
 * RUN and manage modes, with console output captured. Other tests cover making a replica and the
 * master's lock, resolving a column attribute change found only on the client, the config file
 * round trip with its password, and the data source control. All tests use one shared config file
 * path, which Dispose deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.PlantDatabaseReplication;
using Autodesk.ProcessPower.PlantReplicationManager;
using Xunit;

/// <summary>
/// xUnit does not run tests of the same collection in parallel, so the Console.Out redirection and
/// the shared config file are not raced by other classes in "console".
/// </summary>
[Collection("console")]
public class PlantReplicationTests : IDisposable
{
    private readonly string m_folder = Path.Combine(Path.GetTempPath(), "repl-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// This is the path the service reads, outside m_folder, so Dispose deletes it on its own.
    /// </summary>
    private readonly string m_configFile = PnPDbReplicator.ReplicationConfigFile;

    public PlantReplicationTests()
    {
        Directory.CreateDirectory(m_folder);
    }

    public void Dispose()
    {
        File.Delete(m_configFile);
        Directory.Delete(m_folder, true);
    }

    /// <summary>
    /// Only builds the link; the file is not created here.
    /// </summary>
    private PnPDatabaseLink LocalLink(string fileName)
    {
        PnPDatabaseLink link = new PnPDatabaseLink();
        link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
        link.Add("Data Source", Path.Combine(m_folder, fileName));
        return link;
    }

    /// <summary>
    /// Points at SQL Server on loopback with a SQL login and integrated security off; the tests
    /// expect this connection to fail.
    /// </summary>
    private static PnPDatabaseLink ServerLink(string catalog)
    {
        PnPDatabaseLink link = new PnPDatabaseLink();
        link.DatabaseEngine = PnPDatabase.MsSQLEngineClass;
        link.Add(PlantDatabaseReplicationManager.DataSource, "127.0.0.1");
        link.Add(PlantDatabaseReplicationManager.InitialCatalog, catalog);
        link.Add(PlantDatabaseReplicationManager.IntegratedSecurity, false);
        link.Add(PlantDatabaseReplicationManager.UserId, "sa");
        link.Add(PlantDatabaseReplicationManager.Password, "secret");
        return link;
    }

    private static string RunMain(params string[] args)
    {
        // Main is looked up by assembly-qualified type name, and args is wrapped in an object
        // array so it goes in as Main's single parameter.
        MethodInfo main = Type.GetType("Autodesk.ProcessPower.ReplicationService.PlantReplication, PlantReplication")
            .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
        TextWriter stdout = Console.Out;
        StringWriter output = new StringWriter();
        // TextWriter.Synchronized gives a thread-safe wrapper, and the finally block puts the old
        // writer back even if Main throws.
        Console.SetOut(TextWriter.Synchronized(output));
        try
        {
            main.Invoke(null, new object[] { args });
        }
        finally
        {
            Console.SetOut(stdout);
        }
        return output.ToString();
    }

    [Fact]
    public void RunOnDemandReportsAnUnreachableServerAndSkipsTheOfflineClient()
    {
        ReplicationConfig config = new ReplicationConfig();
        config.ReplicationInstances.Add(new ReplicationInstance { DbLink = ServerLink("Plant1_PnId") });
        // One server instance is written to the path the service reads.
        config.ToXmlFile(m_configFile);

        // A run on demand reports the unreachable server, skips the client, and must end its
        // output with Done.
        string output = RunMain("RUN", "verbose");

        Assert.Contains("Running on Demand", output);
        Assert.Contains("Cannot connect to SQL Server 127.0.0.1", output);
        Assert.Contains("Client is offline", output);
        Assert.Contains("Replication skipped", output);
        Assert.EndsWith("Done" + Environment.NewLine, output);
    }

    [Fact]
    public void ManageCreatesTheReplicaFromTheDialogAndReportsAFailureByMessage()
    {
        string dialogSeen = null;
        string messageSeen = null;
        // A Windows Forms timer ticks only while a message loop runs, here the one of the windows
        // that manage shows.
        Timer timer = new Timer { Interval = 200 };
        timer.Tick += (sender, e) =>
        {
            // OpenForms is copied to an array because closing a form while looping would change
            // the collection.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                // The first time the dialog is seen, its private fields are filled in and Create
                // is clicked; setting dialogSeen makes this happen once.
                if (form is CreateAndReplicateDatabase && dialogSeen == null)
                {
                    dialogSeen = form.Text;
                    Field<ComboBox>(form, "cmbSQLServerMaster").Text = "127.0.0.1";
                    Field<ComboBox>(form, "cmbBoxDbPrefixMaster").Text = "Plant1";
                    Field<TextBox>(form, "txtBoxDbPrefixClient").Text = "Plant1Copy";
                    Field<Button>(form, "btnCreate").PerformClick();
                }
                else if (!(form is CreateAndReplicateDatabase) && dialogSeen != null)
                {
                    // Any other form after that is treated as the failure message: its control
                    // texts are collected and it is closed so Main can go on.
                    messageSeen = string.Join(" ", form.Controls.Cast<Control>().Select(c => c.Text));
                    form.Close();
                }
            }
        };
        timer.Start();
        string output;
        try
        {
            output = RunMain("manage");
        }
        finally
        {
            // Disposing in finally keeps the timer from ticking after the test.
            timer.Dispose();
        }

        Assert.NotNull(dialogSeen);
        Assert.NotNull(messageSeen);
        Assert.Contains("Cannot connect to SQL Server 127.0.0.1", output);
        // A failed create writes no config file.
        Assert.False(File.Exists(m_configFile));
    }

    private static T Field<T>(object owner, string name)
    {
        // GetField returns null for an unknown name, and the test then fails with a
        // NullReferenceException.
        return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
    }

    [Fact]
    public void AReplicaRecordsItsMasterAndARunNeedsTheMastersLock()
    {
        PnPDatabaseLink masterLink = LocalLink("master.dcf");
        using (PnPDatabase master = PnPDatabase.Create(masterLink))
        {
            // The master file is created and its changes accepted before the replica is made from
            // it.
            master.AcceptChanges();
        }
        PnPDatabaseLink clientLink = LocalLink("client.dcf");

        // The replica records the master's link, so a replicator built from only the client link
        // gets MasterLink back from it, with the same SQLite engine and data source; ClientLink is
        // the very object that was passed in.
        PnPDbReplicator.CreateReplica(masterLink, clientLink);
        PnPDbReplicator replicator = new PnPDbReplicator(new ReplicationInstance { DbLink = clientLink });

        Assert.Equal(masterLink.GetParameter("Data Source"), replicator.MasterLink.GetParameter("Data Source"));
        Assert.Equal(PnPDatabase.SQLiteEngineClass, replicator.MasterLink.DatabaseEngine);
        Assert.Same(clientLink, replicator.ClientLink);

        StringWriter output = new StringWriter();
        TextWriter stdout = Console.Out;
        Console.SetOut(output);
        try
        {
            // Without the master's lock, Run prints "lock was not acquired" to the console.
            replicator.Run();
        }
        finally
        {
            Console.SetOut(stdout);
        }
        Assert.Contains("lock was not acquired", output.ToString());
    }

    [Fact]
    public void AColumnAttributeChangedOnTheClientOnlyReachesTheMaster()
    {
        PnPDatabase[] dbs = new PnPDatabase[2];
        for (int i = 0; i < 2; i++)
        {
            dbs[i] = PnPDatabase.Create(LocalLink(i == 0 ? "master.dcf" : "client.dcf"));
            PnPTable pipe = new PnPTable("Pipe", dbs[i].Tables[PnPDatabase.PnPBase], false);
            pipe.Columns.Add(new PnPColumn("Size", typeof(string), PnPDatabase.DefaultStringValueLength));
            dbs[i].Tables.Add(pipe);
            // Both databases get a Pipe table with a Size column whose DisplayName differs: "Size"
            // on the master, "Nominal size" on the client.
            pipe.SetColumnAttribute("Size", "DisplayName", i == 0 ? "Size" : "Nominal size");
        }
        using (PnPDatabase master = dbs[0])
        using (PnPDatabase client = dbs[1])
        {
            PnPSyncItemProviderCDC masterItems = new PnPSyncItemProviderCDC(new PnPSyncProviderCDC(master, null, null, DateTime.Now, DateTime.Now));
            PnPSyncItemProviderCDC clientItems = new PnPSyncItemProviderCDC(new PnPSyncProviderCDC(client, null, null, DateTime.Now, DateTime.Now));
            // As the agent pairs a change found on the client side only: no server id.
            PnPSyncConflict changed = new PnPSyncConflict(PnPSyncConflictType.ConflictClientPkNoneServerPkUpdate,
                new PnPMetadataSyncId("PnPColumnAttributes", new object[] { "Pipe", "Size", "DisplayName" }), null, clientItems, masterItems);

            // Even with ServerWins, the client's value is written to the master and the conflict
            // is marked resolved.
            new PnPConflictResolverCDC(PnPSyncDirection.PNP_SYNC_DIR_MERGE, PnPSyncConflictResolution.ServerWins).ResolveMetadata(new List<PnPSyncConflict> { changed });

            Assert.Equal("Nominal size", master.Tables["Pipe"].GetColumnAttribute("Size", "DisplayName"));
            Assert.True(changed.Resolved);
        }
    }

    [Fact]
    public void TheConfigurationFileKeepsPasswordsEncryptedAndReadsThemBackPlain()
    {
        ReplicationConfig config = new ReplicationConfig();
        config.ReplicationInstances.Add(new ReplicationInstance { DbLink = ServerLink("Plant1_PnId"), RunInterval = 5 });
        string file = Path.Combine(m_folder, "config.xml");

        // The file does not hold the password in plain text, but the config in memory keeps it,
        // and FromXmlFile gives it back plain along with RunInterval, data source and the boolean
        // IntegratedSecurity.
        config.ToXmlFile(file);
        ReplicationConfig read = ReplicationConfig.FromXmlFile(file);

        Assert.DoesNotContain("secret", File.ReadAllText(file));
        Assert.Equal("secret", config.ReplicationInstances[0].DbLink.GetParameter(PlantDatabaseReplicationManager.Password));
        ReplicationInstance inst = read.ReplicationInstances.Single();
        Assert.Equal(5, inst.RunInterval);
        Assert.Equal("secret", inst.DbLink.GetParameter(PlantDatabaseReplicationManager.Password));
        Assert.Equal("127.0.0.1", inst.DbLink.GetParameter(PlantDatabaseReplicationManager.DataSource));
        Assert.Equal(false, inst.DbLink.GetParameter(PlantDatabaseReplicationManager.IntegratedSecurity));
    }

    [Fact]
    public void DataSourceControlEditsALinkInThePanelOfItsEngine()
    {
        using (DataSourceControl control = new DataSourceControl())
        {
            // DatabaseLink throws FileNotFoundException while the SQLite file is missing, and it
            // returns a link once the file exists, even if empty.
            control.EditLink(LocalLink("plant.dcf"));

            Assert.Throws<FileNotFoundException>(() => control.DatabaseLink);
            File.WriteAllText(Path.Combine(m_folder, "plant.dcf"), string.Empty);
            PnPDatabaseLink link = control.DatabaseLink;
            Assert.Equal(PnPDatabase.SQLiteEngineClass, link.DatabaseEngine);
            Assert.Equal(Path.Combine(m_folder, "plant.dcf"), link.GetParameter("Data Source"));
        }
    }
}

/*
 * Tests for PnPDatabase that run against SQLite files in a temporary folder made for each test.
 * Each test builds a link with Link, fills an Equipment table and a Pump table derived from it
 * through AddPlant, and then checks one behaviour: filtered selects, rolling back changes, partial
 * accepts and reopening, copying, the raw SQLite layout, two opens of one file, and filling rows
 * from an outside XDB reference. Databases are closed by their using blocks before the same file
 * is opened again. The folder made in the constructor is deleted with everything in it by Dispose.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.DataObjects;
using Microsoft.Data.Sqlite;
using Xunit;

public class DataObjectsTests : IDisposable
{
    /// <summary>
    /// The Guid in "N" format makes the folder name unique. xUnit creates a new instance for each
    /// test, so no two tests write to the same files.
    /// </summary>
    private readonly string m_folder = Path.Combine(Path.GetTempPath(), "dataobjects-" + Guid.NewGuid().ToString("N"));

    public DataObjectsTests()
    {
        Directory.CreateDirectory(m_folder);
    }

    public void Dispose()
    {
        Directory.Delete(m_folder, true);
    }

    /// <summary>
    /// The link names the SQLite engine class and a Data Source inside the test folder.
    /// PnPDatabase.Create and CreateCopy take this link to make a new file.
    /// </summary>
    private PnPDatabaseLink Link(string fileName)
    {
        PnPDatabaseLink link = new PnPDatabaseLink();
        link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
        link.Add("Data Source", Path.Combine(m_folder, fileName));
        return link;
    }

    // Equipment <- Pump, each with a row; returns the pump row.
    private static PnPRow AddPlant(PnPDatabase db)
    {
        // Equipment is derived from the PnPBase table and Pump from Equipment, so a Pump row has
        // both Tag and FlowRate.
        PnPTable equipment = new PnPTable("Equipment", db.Tables[PnPDatabase.PnPBase], false);
        equipment.Columns.Add(new PnPColumn("Tag", typeof(string), PnPDatabase.DefaultStringValueLength));
        db.Tables.Add(equipment);
        PnPTable pump = new PnPTable("Pump", equipment, false);
        pump.Columns.Add(new PnPColumn("FlowRate", typeof(double), 0));
        db.Tables.Add(pump);
        PnPRow tank = equipment.NewRow();
        tank["Tag"] = "T-1";
        equipment.Rows.Add(tank);
        PnPRow row = pump.NewRow();
        // The tag holds single quotes so that the tests that search for it also check how literals
        // are quoted.
        row["Tag"] = "P-101 'A'";
        row["FlowRate"] = 12.5;
        pump.Rows.Add(row);
        return row;
    }

    [Fact]
    public void SelectByFilterReadsDerivedTablesAndLiterals()
    {
        using (PnPDatabase db = PnPDatabase.Create(Link("select.dcf")))
        {
            PnPRow pump = AddPlant(db);
            // The lower-case name still finds the table, so table lookup ignores case here.
            PnPTable equipment = db.Tables["equipment"];

            // The filter is built from ToSQLIdentifier and ToSQLLiteral. The literal has to escape
            // the quotes inside "P-101 'A'" for the Pump row to match.
            PnPRow[] found = equipment.Select(PnPDatabase.ToSQLIdentifier("Tag") + "=" + PnPDatabase.ToSQLLiteral("P-101 'A'"));
            Assert.Same(pump, found.Single());
            // Selecting on Equipment returns two rows, T-1 and the pump, because rows of the
            // derived Pump table count as Equipment rows.
            Assert.Equal(2, equipment.Select().Length);
            // With these arguments only one row comes back, where the plain Select returned two.
            Assert.Single(equipment.Select(null, null, false));
            // A filter on the derived Pump table can use its own column FlowRate together with the
            // base column PnPGuid.
            Assert.Same(pump, db.Tables["Pump"].Select("FlowRate > 10 AND PnPGuid = " + PnPDatabase.ToSQLLiteral(pump.RowGuid)).Single());
            // An unknown column in the filter throws PnPException instead of returning no rows.
            Assert.Throws<PnPException>(() => equipment.Select("NoSuchColumn = 1"));
        }
    }

    [Fact]
    public void RejectChangesRollsBackEditsAddsAndDeletes()
    {
        using (PnPDatabase db = PnPDatabase.Create(Link("edit.dcf")))
        {
            PnPRow pump = AddPlant(db);
            // Accepting here makes the freshly built plant the baseline that RejectChanges goes
            // back to.
            db.AcceptChanges();
            PnPTable table = pump.Table;

            pump["Tag"] = "P-102";
            PnPRow added = table.NewRow();
            table.Rows.Add(added);
            // The T-1 row is found by tag and then deleted through its id.
            db.GetRow(db.Tables["Equipment"].Select("Tag='T-1'").Single().RowId).Delete();
            Assert.True(db.HasChanges());

            db.RejectChanges();
            Assert.False(db.HasChanges());
            Assert.Equal("P-101 'A'", pump["Tag"]);
            // RejectChanges removes the added row entirely, while the deleted tank comes back, so
            // Equipment again has 2 rows.
            Assert.Null(db.GetRow(added.RowId));
            Assert.Equal(2, db.Tables["Equipment"].Select().Length);
        }
    }

    [Fact]
    public void CancelEditsRollsBackOnlyTheWritesSinceBeginEdits()
    {
        using (PnPDatabase db = PnPDatabase.Create(Link("edits.dcf")))
        {
            PnPRow pump = AddPlant(db);
            db.AcceptChanges();
            PnPRow tank = db.Tables["Equipment"].Select("Tag='T-1'").Single();
            // This edit and the new row come before BeginEdits, so CancelEdits must leave both of
            // them pending.
            pump["Tag"] = "P-102";
            PnPRow pending = pump.Table.NewRow();
            pump.Table.Rows.Add(pending);

            // BeginEdits marks the point that CancelEdits returns to. Every write after it,
            // including the add and the delete, is undone.
            db.BeginEdits();
            pump["Tag"] = "P-103";
            pending["FlowRate"] = 3.0;
            tank["Tag"] = "T-2";
            PnPRow added = pump.Table.NewRow();
            pump.Table.Rows.Add(added);
            tank.Delete();
            db.CancelEdits();

            Assert.Equal("P-102", pump["Tag"]);
            // The pending row is kept, but its FlowRate goes back to null. Only the value written
            // after BeginEdits is rolled back.
            Assert.Null(pending["FlowRate"]);
            Assert.NotNull(db.GetRow(pending.RowId));
            Assert.Null(db.GetRow(added.RowId));
            Assert.Equal("T-1", db.GetRow(tank.RowId)["Tag"]);
            // The tank was both edited and deleted after BeginEdits, so cancelling restores T-1
            // and leaves the row Unchanged.
            Assert.Equal(System.Data.DataRowState.Unchanged, tank.RowState);
        }
    }

    [Fact]
    public void AcceptedChangesAreSavedAndReopened()
    {
        int pumpId, tankId, pendingId;
        using (PnPDatabase db = PnPDatabase.Create(Link("plant.dcf")))
        {
            PnPRow pump = AddPlant(db);
            // The column attribute is stored in the file; the test reads it back after reopening.
            db.Tables["Pump"].SetColumnAttribute("FlowRate", "displayName", "Flow Rate");
            pumpId = pump.RowId;
            tankId = db.Tables["Equipment"].Select("Tag='T-1'").Single().RowId;
            // Both roles point at Equipment with Many cardinality. The one relationship makes the
            // pump the Owner and the tank the Owned.
            PnPRelationshipType ownership = new PnPRelationshipType("AssetOwnership");
            ownership.RoleTypes.Add(new PnPRoleType("Owner", "Equipment", RoleCardinality.Many));
            ownership.RoleTypes.Add(new PnPRoleType("Owned", "Equipment", RoleCardinality.Many));
            db.RelationshipTypes.Add(ownership);
            PnPRelationship relationship = new PnPRelationship(ownership);
            relationship["Owner"] = pumpId;
            relationship["Owned"] = tankId;
            ownership.Relationships.Add(relationship);
            db.AcceptChanges();

            // Only the pump's edit is accepted; the new row stays pending and is not written.
            pump["FlowRate"] = 20.0;
            PnPRow pending = db.Tables["Equipment"].NewRow();
            db.Tables["Equipment"].Rows.Add(pending);
            pendingId = pending.RowId;
            // Only the pump's id is passed, so the FlowRate edit is accepted and the pending row
            // is not.
            db.AcceptChanges(new PnPRowIdArray(new[] { pumpId }));
        }

        using (PnPDatabase db = PnPDatabase.Open(Path.Combine(m_folder, "plant.dcf")))
        {
            PnPRow pump = db.GetRow(pumpId);
            Assert.Equal(20.0, pump["FlowRate"]);
            // The reopened Pump table still knows it derives from Equipment.
            Assert.True(pump.Table.IsKindOf("Equipment"));
            Assert.Equal("Flow Rate", db.Tables["Pump"].GetColumnAttribute("FlowRate", "displayName"));
            Assert.Null(db.GetRow(pendingId));
            // Looking up from the pump in the Owner role finds the tank's id in the Owned role.
            Assert.Equal(new[] { tankId }, db.RelationshipTypes["AssetOwnership"].FindRelatedRows(new System.Collections.Generic.KeyValuePair<string, int>("Owner", pumpId), "Owned"));
        }
    }

    [Fact]
    public void CreateCopyKeepsIdsAndRefusesAnExistingTarget()
    {
        using (PnPDatabase db = PnPDatabase.Create(Link("source.dcf")))
        {
            PnPRow pump = AddPlant(db);
            db.AcceptChanges();
            // The copy keeps each row's id, Guid and table, so the pump is found under the same
            // RowId.
            using (PnPDatabase copy = PnPDatabase.CreateCopy(Link("copy.dcf"), db))
            {
                PnPRow copied = copy.GetRow(pump.RowId);
                Assert.Equal(pump.RowGuid, copied.RowGuid);
                Assert.Equal("Pump", copied.Table.Name);
            }
            // copy.dcf exists from the first copy, so a second CreateCopy to the same file fails
            // with PNPC_E_DB_ALREADY_EXISTS.
            PnPException ex = Assert.Throws<PnPException>(() => PnPDatabase.CreateCopy(Link("copy.dcf"), db));
            Assert.Equal(PnPCompletionStatus.PNPC_E_DB_ALREADY_EXISTS, ex.ErrorCode);
        }
    }

    // The file is an SQLite database: a plain reader sees each table's level as a table of its
    // own, the row's values split by the table that declares them.
    [Fact]
    public void AProjectFileOpensInAPlainSqliteReader()
    {
        int pumpId;
        using (PnPDatabase db = PnPDatabase.Create(Link("reader.dcf")))
        {
            pumpId = AddPlant(db).RowId;
            db.AcceptChanges();
        }

        // Pooling=False makes disposing the connection close the file instead of keeping it in a
        // pool.
        using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(m_folder, "reader.dcf") + ";Pooling=False"))
        {
            connection.Open();
            SqliteCommand command = connection.CreateCommand();
            // The three tables are joined on PnPID. PnPClassName in PnPBase holds the row's most
            // derived table, here Pump.
            command.CommandText = "SELECT b.PnPClassName, e.Tag, p.FlowRate FROM PnPBase b JOIN Equipment e ON e.PnPID = b.PnPID JOIN Pump p ON p.PnPID = b.PnPID WHERE b.PnPID = @id";
            command.Parameters.AddWithValue("@id", pumpId);
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                Assert.True(reader.Read());
                Assert.Equal("Pump", reader.GetString(0));
                Assert.Equal("P-101 'A'", reader.GetString(1));
                Assert.Equal(12.5, reader.GetDouble(2));
            }
        }
    }

    // A second open of an open file shares it; each takes its new rows' ids from the stored
    // counter, so rows added through both are all kept.
    [Fact]
    public void TwoOpensOfOneFileShareItAndItsIds()
    {
        using (PnPDatabase db = PnPDatabase.Create(Link("shared.dcf")))
        {
            AddPlant(db);
            db.AcceptChanges();
            using (PnPDatabase second = PnPDatabase.Open(Path.Combine(m_folder, "shared.dcf")))
            {
                // The second open already sees the two accepted Equipment rows.
                Assert.Equal(2, second.Tables["Equipment"].Select().Length);
                PnPRow first = db.Tables["Pump"].NewRow();
                db.Tables["Pump"].Rows.Add(first);
                PnPRow other = second.Tables["Pump"].NewRow();
                second.Tables["Pump"].Rows.Add(other);
                // Neither open reuses the other's id, so both new rows survive and the reopened
                // file has 3 Pump rows.
                Assert.NotEqual(first.RowId, other.RowId);
                second.AcceptChanges();
                db.AcceptChanges();
            }
        }
        using (PnPDatabase db = PnPDatabase.Open(Path.Combine(m_folder, "shared.dcf")))
            Assert.Equal(3, db.Tables["Pump"].Select().Length);
    }

    // A reference of the project's definition file (XDB.edf) fills the rows whose whole key matches an outside row
    // (compared as text, ignoring case); only the rows it changed are saved, other edits stay pending.
    [Fact]
    public void XDbReferenceFillsTheRowsMatchingItsWholeKey()
    {
        string outside = Path.Combine(m_folder, "vendors.db");
        using (SqliteConnection connection = new SqliteConnection("Data Source=" + outside))
        {
            connection.Open();
            SqliteCommand command = connection.CreateCommand();
            // The two outside rows differ in the case of their tag. Only the second also has Flow
            // 12.5, so the first, with Flow 99, fails the two-column key and its Maker "Wrong"
            // must not be used.
            command.CommandText = "CREATE TABLE Pumps (Tag TEXT, Flow REAL, Maker TEXT); INSERT INTO Pumps VALUES ('P-101 ''A''', 99, 'Wrong'), ('p-101 ''a''', 12.5, 'Acme')";
            command.ExecuteNonQuery();
        }
        string edf = Path.Combine(m_folder, "XDB.edf");
        // The definition names the Vendors data source and, for project part Piping, a Makers
        // reference. It maps Pump's Tag and FlowRate to the outside Tag and Flow and copies Maker
        // into Pump's Maker column.
        File.WriteAllText(edf, "<XDbReferences><XDbDatasource Name=\"Vendors\" ConnectionString=\"Provider=MSDASQL;Driver=SQLite3;Database=" + outside + "\" />" +
            "<XDbProjectReference ProjectPart=\"Piping\"><XDbReference Name=\"Makers\" IsExtension=\"false\">" +
            "<Referencing TableName=\"Pump\"><ForeignKey><Column>Tag</Column><Column>FlowRate</Column></ForeignKey></Referencing>" +
            "<Referenced DatasourceName=\"Vendors\" TableName=\"Pumps\"><PrimaryKey><Column>Tag</Column><Column>Flow</Column></PrimaryKey></Referenced>" +
            "<ColumnMap LocalColumn=\"Maker\" ExternalColumn=\"Maker\" /></XDbReference></XDbProjectReference></XDbReferences>");
        int pumpId, pendingId;
        using (PnPDatabase db = PnPDatabase.Create(Link("xdb.dcf")))
        {
            pumpId = AddPlant(db).RowId;
            // The Maker column is added before AcceptChanges, so it exists in the file for Fill to
            // write to.
            db.Tables["Pump"].Columns.Add(new PnPColumn("Maker", typeof(string), PnPDatabase.DefaultStringValueLength));
            db.AcceptChanges();
            // This row is added after the accept and stays pending, to show that Fill saves only
            // the rows it changed.
            PnPRow pending = db.Tables["Equipment"].NewRow();
            db.Tables["Equipment"].Rows.Add(pending);
            pendingId = pending.RowId;
            db.XDbReferenceManager.LoadXmlFile(edf);
            db.XDbReferenceManager.IsNewXDb = true;
            // Piping matches the ProjectPart in the XML, which is the project reference whose
            // Makers reference is filled next.
            db.XDbReferenceManager.ProjectPart = "Piping";

            db.XDbReferenceManager.ProjectReference.References["Makers"].Fill();
            Assert.Equal("Acme", db.GetRow(pumpId)["Maker"]);
            // The pending Equipment row is still unsaved after Fill.
            Assert.True(db.HasChanges());
        }
        using (PnPDatabase db = PnPDatabase.Open(Path.Combine(m_folder, "xdb.dcf")))
        {
            // The Maker value survives the reopen without an AcceptChanges, while the pending row
            // does not.
            Assert.Equal("Acme", db.GetRow(pumpId)["Maker"]);
            Assert.Null(db.GetRow(pendingId));
        }
    }
}

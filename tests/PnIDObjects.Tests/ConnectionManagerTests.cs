/*
 * Builds a small SQLite PnP database in a temporary folder, with connector and line-group tables
 * and their relationship types, and adds rows and relationships directly. It then checks what
 * OffpageConnectionManager and LineGroupManager report when given a DataLinksManager over that
 * database, and that a manager built without one refuses to work. Each test creates its own
 * database file inside the per-instance folder, which the constructor creates and Dispose removes
 * along with its contents.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Exceptions;
using Autodesk.ProcessPower.PnIDObjects;
using Xunit;

namespace PnIDObjects.Tests
{
    public class ConnectionManagerTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "pnidobjects-" + Guid.NewGuid().ToString("N"));

        public ConnectionManagerTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        private PnPDatabase CreateDatabase()
        {
            // The link names the SQLite engine and points Data Source at a ProcessPower.dcf file
            // in this instance's own folder, so no two tests share a file.
            var link = new PnPDatabaseLink();
            link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
            link.Add("Data Source", Path.Combine(m_folder, "ProcessPower.dcf"));
            PnPDatabase db = PnPDatabase.Create(link);
            // All five tables are built on the database's PnPBase table.
            foreach (string table in new[] { "Connectors", "PipeLineGroup", "PipeLine", "SignalLineGroup", "SignalLine" })
                db.Tables.Add(new PnPTable(table, db.Tables[PnPDatabase.PnPBase], false));
            AddRelationshipType(db, "ConnectorsRelationship", "Connector1", "Connector2", "Connectors", "Connectors");
            AddRelationshipType(db, "PipeLineGroupRelationship", "PipeLineGroup", "PipeLine", "PipeLineGroup", "PipeLine");
            AddRelationshipType(db, "SignalLineGroupRelationship", "SignalLineGroup", "SignalLine", "SignalLineGroup", "SignalLine");
            return db;
        }

        private static void AddRelationshipType(PnPDatabase db, string name, string role1, string role2, string table1, string table2)
        {
            var type = new PnPRelationshipType(name);
            // Both roles are Many, so a row may take part in several relationships of one type, as
            // the group related to both pipe1 and pipe3 does.
            type.RoleTypes.Add(new PnPRoleType(role1, table1, RoleCardinality.Many));
            type.RoleTypes.Add(new PnPRoleType(role2, table2, RoleCardinality.Many));
            db.RelationshipTypes.Add(type);
        }

        private static int AddRow(PnPDatabase db, string table)
        {
            PnPRow row = db.Tables[table].NewRow();
            db.Tables[table].Rows.Add(row);
            return row.RowId;
        }

        private static void Relate(PnPDatabase db, string type, string role1, int row1, string role2, int row2)
        {
            // Each role is filled by name with a row id before the relationship is added to its
            // type.
            var relationship = new PnPRelationship(db.RelationshipTypes[type]);
            relationship[role1] = row1;
            relationship[role2] = row2;
            db.RelationshipTypes[type].Relationships.Add(relationship);
        }

        [Fact]
        public void ConnectorIsConnectedFromEitherSideUntilDisconnected()
        {
            using (PnPDatabase db = CreateDatabase())
            {
                int a = AddRow(db, "Connectors"), b = AddRow(db, "Connectors"), c = AddRow(db, "Connectors");
                Relate(db, "ConnectorsRelationship", "Connector1", a, "Connector2", b);
                // The rows and the relationship are accepted before any manager reads them.
                db.AcceptChanges();

                using (var manager = new OffpageConnectionManager(new DataLinksManager(db)))
                {
                    Assert.True(manager.IsConnected(a));
                    Assert.True(manager.IsConnected(b));
                    Assert.False(manager.IsConnected(c));

                    // Disconnecting b ends the a–b relationship, so a, which is never passed to
                    // Disconnect, is no longer connected either.
                    manager.Disconnect(b);

                    Assert.False(manager.IsConnected(a));
                    Assert.False(manager.IsConnected(b));
                }
            }
        }

        [Fact]
        public void GroupHoldsItsPipeAndSignalLines()
        {
            using (PnPDatabase db = CreateDatabase())
            {
                int group = AddRow(db, "PipeLineGroup"), other = AddRow(db, "PipeLineGroup"), signalGroup = AddRow(db, "SignalLineGroup");
                int pipe1 = AddRow(db, "PipeLine"), pipe2 = AddRow(db, "PipeLine"), pipe3 = AddRow(db, "PipeLine"), signal = AddRow(db, "SignalLine");
                Relate(db, "PipeLineGroupRelationship", "PipeLineGroup", group, "PipeLine", pipe1);
                Relate(db, "PipeLineGroupRelationship", "PipeLineGroup", other, "PipeLine", pipe2);
                Relate(db, "PipeLineGroupRelationship", "PipeLineGroup", group, "PipeLine", pipe3);
                Relate(db, "SignalLineGroupRelationship", "SignalLineGroup", signalGroup, "SignalLine", signal);
                db.AcceptChanges();

                using (var manager = new LineGroupManager(new DataLinksManager(db)))
                {
                    // Only the rows related to this group come back, in the order pipe1, pipe3;
                    // pipe2 belongs to the other group and is left out.
                    Assert.Equal(new[] { pipe1, pipe3 }, manager.LineRowIds(group).ToArray());
                    // A signal-line group is resolved through SignalLineGroupRelationship by the
                    // same call.
                    Assert.Equal(new[] { signal }, manager.LineRowIds(signalGroup).ToArray());
                    // LinePpIds gives nothing for the group, even though two line rows belong to
                    // it.
                    Assert.Empty(manager.LinePpIds(group));
                }
            }
        }

        [Fact]
        public void WithoutAnOpenProjectTheManagersRefuse()
        {
            // Built with no DataLinksManager and no open project, the manager throws
            // PnIDInvalidDataLinksManagerException on its first query.
            using (var manager = new OffpageConnectionManager())
                Assert.Throws<PnIDInvalidDataLinksManagerException>(() => manager.IsConnected(1));
        }
    }
}

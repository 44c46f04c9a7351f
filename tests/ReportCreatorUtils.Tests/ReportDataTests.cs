using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ReportCreatorUtils.Database;
using Autodesk.ProcessPower.ReportCreatorUtils.Project;
using Xunit;

namespace ReportCreatorUtils.Tests
{
    public class ReportDataTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "rcu-" + Guid.NewGuid().ToString("N"));
        private PlantProject m_project;

        public void Dispose()
        {
            if (m_project != null)
                m_project.Dispose();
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

        // A plant project (Project.xml naming its PnId part, the part's settings naming its cache
        // database) whose database holds two drawings, three pumps and the links of two of them.
        private PlantProject MakeProject()
        {
            string part = Path.Combine(m_folder, "PnId");
            Directory.CreateDirectory(part);
            File.WriteAllText(Path.Combine(m_folder, "Project.xml"),
                "<Project><ProjectName>Demo</ProjectName><ProjectVersion>2013</ProjectVersion><ProjectParts>" +
                "<ProjectPart name=\"PnId\" fileName=\"ProcessPower.xml\" relativeFileName=\"PnId/ProcessPower.xml\" uncFileName=\"\" /></ProjectParts></Project>");
            File.WriteAllText(Path.Combine(part, "ProcessPower.xml"),
                "<ProjectPart><ProjectStandardType>ePIP_Imperial</ProjectStandardType><ProjectFiles>" +
                "<DataCacheFile fileName=\"ProcessPower.dcf\" relativeFileName=\"ProcessPower.dcf\" uncFileName=\"\" /></ProjectFiles></ProjectPart>");

            PnPDatabaseLink link = new PnPDatabaseLink();
            link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
            link.Add("Data Source", Path.Combine(part, "ProcessPower.dcf"));
            PnPDatabase db = PnPDatabase.Create(link);
            PnPTable baseTable = db.Tables[PnPDatabase.PnPBase];
            PnPTable drawings = new PnPTable("PnPDrawings", baseTable, false);
            drawings.Columns.Add(new PnPColumn("Dwg Name", typeof(string), 255));
            drawings.Columns.Add(new PnPColumn("PnPDrawingGuid", typeof(string), 255));
            drawings.Columns.Add(new PnPColumn("Title", typeof(string), 255));
            db.Tables.Add(drawings);
            PnPTable links = new PnPTable("PnPDataLinks", baseTable, false);
            links.Columns.Add(new PnPColumn("DwgId", typeof(int), -1));
            links.Columns.Add(new PnPColumn("RowId", typeof(int), -1));
            links.Columns.Add(new PnPColumn("DwgHandle", typeof(string), 64));
            db.Tables.Add(links);
            PnPTable equipment = new PnPTable("Equipment", baseTable, false);
            equipment.Columns.Add(new PnPColumn("Tag", typeof(string), 64));
            equipment.Columns.Add(new PnPColumn("Description", typeof(string), 255));
            db.Tables.Add(equipment);
            db.AcceptSchemaChanges();
            int d1 = AddRow(db, "PnPDrawings", "Dwg Name", "D1.dwg", "PnPDrawingGuid", "g1", "Title", "Feed");
            int d2 = AddRow(db, "PnPDrawings", "Dwg Name", "D2.dwg", "PnPDrawingGuid", "g2", "Title", "Return");
            int p1 = AddRow(db, "Equipment", "Tag", "P-101", "Description", "Feed pump");
            int p2 = AddRow(db, "Equipment", "Tag", "P-102", "Description", "Return pump");
            AddRow(db, "Equipment", "Tag", "P-103", "Description", "Spare pump");
            AddRow(db, "PnPDataLinks", "DwgId", d1, "RowId", p1, "DwgHandle", "2A");
            AddRow(db, "PnPDataLinks", "DwgId", d2, "RowId", p2, "DwgHandle", "2B");
            db.Close();

            m_project = new PlantProject(Path.Combine(m_folder, "Project.xml"), (out string user, out string password, string name) =>
            {
                user = password = null;
                return false;
            });
            return m_project;
        }

        [Fact]
        public void ClassReportListsEveryObjectOrOnlyThoseOfTheChosenDrawings()
        {
            PlantDatabase db = MakeProject().PidDatabase;

            MultiClassDataView all = new MultiClassDataView(db, true, true);
            all.AddClassDefinition("Equipment");
            DataTable table = all.GetDataTable();
            Assert.Equal(new[] { "P-101", "P-102", "P-103" }, table.Rows.Cast<DataRow>().Select(r => (string)r["Equipment_Tag"]).OrderBy(t => t));

            MultiClassDataView chosen = new MultiClassDataView(db, true, true);
            chosen.AddClassDefinition("Equipment");
            chosen.AddDrawing("g2");
            table = chosen.GetDataTable();
            Assert.Equal(new[] { "P-102" }, table.Rows.Cast<DataRow>().Select(r => (string)r["Equipment_Tag"]));
        }

        [Fact]
        public void ObjectDrawingsComeThroughItsLinksAndFiltersAreChecked()
        {
            PlantDatabase db = MakeProject().PidDatabase;
            MultiClassDataView view = new MultiClassDataView(db, true, true);
            view.AddClassDefinition("Equipment");
            DataTable table = view.GetDataTable();
            int p102 = table.Rows.Cast<DataRow>().Where(r => (string)r["Equipment_Tag"] == "P-102").Select(r => Convert.ToInt32(r["PnPID"])).Single();
            int p103 = table.Rows.Cast<DataRow>().Where(r => (string)r["Equipment_Tag"] == "P-103").Select(r => Convert.ToInt32(r["PnPID"])).Single();

            Assert.Equal(new[] { "g2" }, db.GetObjectDrawings(p102).Cast<string>());
            Assert.Empty(db.GetObjectDrawings(p103));

            Assert.True(db.IsValidFilter("Equipment", "Tag LIKE 'P-1%'"));
            Assert.False(db.IsValidFilter("Equipment", "NoSuchColumn = 1"));
            Assert.False(db.IsValidFilter("NoSuchClass", string.Empty));
        }
    }
}

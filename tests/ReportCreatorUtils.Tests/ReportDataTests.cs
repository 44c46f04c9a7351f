/*
 * Tests that build a plant project on disk, reopen it through PlantProject and check reports over
 * its P&ID database. MakeProject creates the project and fills its cache database with an
 * Equipment table, two drawings, three pumps and data links for two of them. It then closes the
 * project and reopens it from Project.xml. The reopened project is kept in m_project, so Dispose
 * can release it before deleting the folder. AddRow commits each row as soon as it is added and
 * returns its RowId, which later rows use as a key.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ReportCreatorUtils.Database;
using Autodesk.ProcessPower.ReportCreatorUtils.Project;
using Autodesk.ProcessPower.PnIdProjectParts;
using PnIdProject.Tests;
using Xunit;
using CreateProjectSettings = Autodesk.ProcessPower.ProjectManager.CreateProjectSettings;
using ManagedPlantProject = Autodesk.ProcessPower.ProjectManager.PlantProject;

namespace ReportCreatorUtils.Tests
{
    public class ReportDataTests : IDisposable
    {
        /// <summary>
        /// Each instance gets its own folder from a fresh GUID, and xUnit makes a new instance for
        /// each test, so tests never share project files.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "rcu-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Set by MakeProject. A test that disposes the project itself sets this to null so Dispose
        /// does not dispose it again.
        /// </summary>
        private PlantProject m_project;

        /// <summary>
        /// The project is disposed before the folder is deleted, so the project's files are
        /// released before the recursive delete.
        /// </summary>
        public void Dispose()
        {
            if (m_project != null)
                m_project.Dispose();
            if (Directory.Exists(m_folder))
                Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// The values are name/value pairs: "Tag", "P-101", "Description", "Feed pump" sets two
        /// columns. The count must be even, because each name is read with the value after it.
        /// </summary>
        private static int AddRow(PnPDatabase db, string table, params object[] values)
        {
            PnPRow row = db.Tables[table].NewRow();
            for (int i = 0; i < values.Length; i += 2)
                row[(string)values[i]] = values[i + 1];
            db.Tables[table].Rows.Add(row);
            // The row is committed at once, so its RowId can be returned for use in later rows,
            // such as the drawing and object ids of PnPDataLinks.
            db.AcceptChanges();
            return row.RowId;
        }

        // A plant project made by the project manager (070: Project.xml naming its PnId part, the part's settings naming
        // its cache database) whose database holds two drawings, three pumps and the links of two of them; more adds to
        // the database before the project is closed.
        private PlantProject MakeProject(Action<PnPDatabase> more = null)
        {
            new PnIdProjectPartsApplication().Initialize();   // as the host loads the P&ID part's assembly
            ManagedPlantProject created = ManagedPlantProject.CreateProject(m_folder, "Demo", "report test");
            PnPDatabase db = PnIdTemplate.AddPart(created, m_folder, Path.Combine(m_folder, "Template"), "PnId").CacheDatabase;
            // Equipment derives from the PnPBase table. AcceptSchemaChanges applies the new table
            // before any row is added to it.
            PnPTable equipment = new PnPTable("Equipment", db.Tables[PnPDatabase.PnPBase], false);
            equipment.Columns.Add(new PnPColumn("Tag", typeof(string), 64));
            equipment.Columns.Add(new PnPColumn("Description", typeof(string), 255));
            db.Tables.Add(equipment);
            db.AcceptSchemaChanges();
            int d1 = AddRow(db, "PnPDrawings", "Dwg Name", "D1.dwg", "PnPDrawingGuid", "g1");
            int d2 = AddRow(db, "PnPDrawings", "Dwg Name", "D2.dwg", "PnPDrawingGuid", "g2");
            int p1 = AddRow(db, "Equipment", "Tag", "P-101", "Description", "Feed pump");
            int p2 = AddRow(db, "Equipment", "Tag", "P-102", "Description", "Return pump");
            AddRow(db, "Equipment", "Tag", "P-103", "Description", "Spare pump");
            // P-101 is linked to D1 and P-102 to D2. P-103 gets no link, so it belongs to no
            // drawing, and the tests depend on that.
            AddRow(db, "PnPDataLinks", "DwgId", d1, "RowId", p1, "DwgHandle", "2A");
            AddRow(db, "PnPDataLinks", "DwgId", d2, "RowId", p2, "DwgHandle", "2B");
            // The extra rows go in after the default rows and before Close, so they are saved with
            // the rest.
            if (more != null)
                more(db);
            created.Close();

            // The project is reopened from the saved Project.xml. The credentials callback gives
            // no user or password and returns false.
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
            // With no drawing chosen, all three pumps are listed, including the unlinked P-103.
            // The tags are sorted because row order is not part of the check.
            Assert.Equal(new[] { "P-101", "P-102", "P-103" }, table.Rows.Cast<DataRow>().Select(r => (string)r["Equipment_Tag"]).OrderBy(t => t));

            MultiClassDataView chosen = new MultiClassDataView(db, true, true);
            chosen.AddClassDefinition("Equipment");
            // Choosing drawing guid g2 (D2) keeps only P-102, the one pump linked to D2.
            chosen.AddDrawing("g2");
            table = chosen.GetDataTable();
            Assert.Equal(new[] { "P-102" }, table.Rows.Cast<DataRow>().Select(r => (string)r["Equipment_Tag"]));
        }

        [Fact]
        public void APartWhoseRelativeFileNameIsAnAbsolutePathOpens()
        {
            // The first project is closed and the field cleared. Project.xml is then rewritten so
            // the PnId part's relativeFileName is an absolute path, with backslashes turned into
            // the platform separator.
            MakeProject().Dispose();
            m_project = null;
            string projectXml = Path.Combine(m_folder, "Project.xml");
            XmlDocument doc = new XmlDocument();
            doc.Load(projectXml);
            XmlElement part = (XmlElement)doc.SelectSingleNode("/Project/ProjectParts/ProjectPart[@name='PnId']");
            part.SetAttribute("relativeFileName", Path.Combine(m_folder, part.GetAttribute("relativeFileName").Replace('\\', Path.DirectorySeparatorChar)));
            doc.Save(projectXml);

            m_project = new PlantProject(projectXml, (out string user, out string password, string name) =>
            {
                user = password = null;
                return false;
            });
            MultiClassDataView view = new MultiClassDataView(m_project.PidDatabase, true, true);
            view.AddClassDefinition("Equipment");
            Assert.Equal(3, view.GetDataTable().Rows.Count);
        }

        [Fact]
        public void ADrawingRowWithoutPathsIsListedWithNoSize()
        {
            // The extra drawing row has a name, guid, PnPType and Title but no path columns.
            // Single() asserts that it is the only drawing GetDrawingsCol returns, not D1 or D2.
            PlantProject project = MakeProject(db => AddRow(db, "PnPDrawings", "Dwg Name", "D3.dwg", "PnPDrawingGuid", "g3", "PnPType", "DWG", "Title", "D3"));

            DrawingFileProjectItem d3 = project.GetDrawingsCol(PlantProject.PnId).Single();
            Assert.Equal("D3", d3.DrawingName);
            Assert.Equal(0, d3.Size);
        }

        [Fact]
        public void ObjectDrawingsComeThroughItsLinksAndFiltersAreChecked()
        {
            PlantDatabase db = MakeProject().PidDatabase;
            MultiClassDataView view = new MultiClassDataView(db, true, true);
            view.AddClassDefinition("Equipment");
            DataTable table = view.GetDataTable();
            // The PnPID values come from the view's rows, so the ids tested below are the ones the
            // database reports.
            int p102 = table.Rows.Cast<DataRow>().Where(r => (string)r["Equipment_Tag"] == "P-102").Select(r => Convert.ToInt32(r["PnPID"])).Single();
            int p103 = table.Rows.Cast<DataRow>().Where(r => (string)r["Equipment_Tag"] == "P-103").Select(r => Convert.ToInt32(r["PnPID"])).Single();

            // P-102's drawing is found through its data link to D2 (guid g2). P-103 has no link,
            // so it gets an empty result.
            Assert.Equal(new[] { "g2" }, db.GetObjectDrawings(p102).Cast<string>());
            Assert.Empty(db.GetObjectDrawings(p103));

            // The three checks cover a valid expression, an unknown column, and an unknown class
            // with an empty filter.
            Assert.True(db.IsValidFilter("Equipment", "Tag LIKE 'P-1%'"));
            Assert.False(db.IsValidFilter("Equipment", "NoSuchColumn = 1"));
            Assert.False(db.IsValidFilter("NoSuchClass", string.Empty));
        }

        /// <summary>A custom view with levels Description then Tag: a node per description, under each its pumps' tags.</summary>
        [Fact]
        public void CustomViewGroupsRowsByEachLevelsValues()
        {
            PlantProject project = MakeProject();
            CustomDataView.CustomViewInfo info = new CustomDataView.CustomViewInfo(DataViewScope.Project, "By description");
            info.AddLevel("Equipment", "Description");
            info.AddLevel("Equipment", "Tag");
            CustomDataView view = new CustomDataView(project.PidDatabase, true, info, Autodesk.ProcessPower.ProjectManager.PnPProjectUtils.IsProjectVersion2009OrOlder(project.Version));

            NodeViewCollection descriptions = view.GetRootNode().GetChildNodes();
            // Node names are "column - value". Each pump has a distinct description, so there are
            // three description nodes with one tag under each.
            Assert.Equal(new[] { "Description - Feed pump", "Description - Return pump", "Description - Spare pump" }, descriptions.Select(n => n.Name).OrderBy(n => n));
            NodeView feed = descriptions.Single(n => n.Name == "Description - Feed pump");
            Assert.Equal(new[] { "Tag - P-101" }, feed.GetChildNodes().Select(n => n.Name));
        }
    }
}

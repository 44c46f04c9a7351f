/*
 * Starts the report creator executable as a separate process under mono and checks the CSV files
 * it exports or the exit code it ends with. The constructor writes a product root under
 * HKEY_LOCAL_MACHINE whose values point into a per-test temp folder, and RunReportCreator passes
 * that root to the child through the ProductRegRoot variable. MakeProject builds a project with
 * equipment rows and one drawing linked to pump P-101, and WriteReportConfiguration writes
 * Pumps.rcfx into the report files folder. Both must run before the executable is started. Dispose
 * removes the registry tree and the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;
using Microsoft.Win32;
using Autodesk.ProcessPower.PnIdProjectParts;
using PnIdProject.Tests;
using Xunit;
using DrawingFileProjectItem = Autodesk.ProcessPower.ReportCreatorUtils.Project.DrawingFileProjectItem;
using ReportProject = Autodesk.ProcessPower.ReportCreatorUtils.Project.PlantProject;

namespace ReportCreator.Tests
{
    // The report creator as a user starts it: ReportCreator.exe /PROJECT <Project.xml> /CONFIG <name> /HIDDEN /QUIET,
    // under the product root (ProductRegRoot) whose registry values name its settings and report files folders.
    public class ReportExportTests : IDisposable
    {
        private const string Root = @"SOFTWARE\ReportCreatorTests\R1\ACAD-1:409";
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "rc-" + Guid.NewGuid().ToString("N"));

        public ReportExportTests()
        {
            using (RegistryKey app = Registry.LocalMachine.CreateSubKey(Root + @"\ReportCreator"))
            {
                app.SetValue("AppDataFolder", Path.Combine(m_folder, "AppData"));
                app.SetValue("ReportFilesFolder", Path.Combine(m_folder, "ReportFiles"));
                app.SetValue("UserAppDataFolderFormat", Path.Combine(m_folder, "UserData") + "/{1}");
            }
            using (RegistryKey product = Registry.LocalMachine.CreateSubKey(Root))
                product.SetValue("LangAbbrev", "enu");
            // The configuration file is written here later, and File.WriteAllText does not create
            // missing folders.
            Directory.CreateDirectory(Path.Combine(m_folder, "ReportFiles"));
        }

        public void Dispose()
        {
            // Passing false keeps Dispose from throwing when the tree is already missing.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\ReportCreatorTests", false);
            if (Directory.Exists(m_folder))
                Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// The values alternate between column name and value, for example ("Tag", "P-101",
        /// "Description", "Return pump"), so the loop steps by 2. Changes are accepted after each
        /// add, and the row's RowId is returned for use in data links.
        /// </summary>
        private static int AddRow(PnPDatabase db, string table, params object[] values)
        {
            PnPRow row = db.Tables[table].NewRow();
            for (int i = 0; i < values.Length; i += 2)
                row[(string)values[i]] = values[i + 1];
            db.Tables[table].Rows.Add(row);
            db.AcceptChanges();
            return row.RowId;
        }

        // A plant project made by the project manager (070) whose P&ID part holds the project's properties, a drawing
        // (added as the project manager adds one, titled Feed, drawing number P-101) and three pieces of equipment, one
        // of them on the drawing.
        private string MakeProject()
        {
            string folder = Path.Combine(m_folder, "Demo");
            new PnIdProjectPartsApplication().Initialize();   // as the host loads the P&ID part's assembly
            PlantProject created = PlantProject.CreateProject(folder, "Demo", "report test");
            Project part = PnIdTemplate.AddPart(created, folder, Path.Combine(m_folder, "Template"), "PnId");
            PnPDatabase db = part.CacheDatabase;
            // Both tables derive from the PnPBase table; their schema is committed by
            // AcceptSchemaChanges below before any row is added.
            PnPTable equipment = new PnPTable("Equipment", db.Tables[PnPDatabase.PnPBase], false);
            equipment.Columns.Add(new PnPColumn("Tag", typeof(string), 64));
            equipment.Columns.Add(new PnPColumn("Description", typeof(string), 255));
            db.Tables.Add(equipment);
            PnPTable project = new PnPTable("PnPProject", db.Tables[PnPDatabase.PnPBase], false);
            project.Columns.Add(new PnPColumn("Project_Name", typeof(string), 255));
            db.Tables.Add(project);
            // Marks Project_Name as the project property Name in category General.
            project.SetColumnAttribute("Project_Name", "PROJECTCATEGORY", "General");
            project.SetColumnAttribute("Project_Name", "PROJECTPROPERTY", "Name");
            db.AcceptSchemaChanges();
            AddRow(db, "PnPProject", "Project_Name", "Demo");
            Directory.CreateDirectory(part.ProjectDwgDirectory);
            // The drawing holds one line with handle 2A, the handle that the data link below
            // points at.
            File.WriteAllText(Path.Combine(part.ProjectDwgDirectory, "D1.dwg"), "Line handle=2A start=0,0,0 end=10,0,0\n");
            bool existing, added;
            part.AddPnPDrawingFile(Path.Combine(part.ProjectDwgDirectory, "D1.dwg"), string.Empty, "Feed", out existing, out added);
            int drawing = part.GetPnPDrawingFiles()[0].Id;
            // Sets the drawing's General/PnID property to P-101, which is the prefix of the
            // display name "P-101-Feed" checked later.
            part.SetDrawingPropertyValue(part.GetPnPDrawingFiles()[0].Guid, "General", "PnID", "P-101");
            // The comma and quotes in the description force CSV quoting, which appears in the
            // output as "Feed pump, ""main""".
            int pump = AddRow(db, "Equipment", "Tag", "P-101", "Description", "Feed pump, \"main\"");
            AddRow(db, "Equipment", "Tag", "P-102", "Description", "Return pump");
            AddRow(db, "Equipment", "Tag", "T-201", "Description", "Buffer tank");
            // Links only the P-101 row to the drawing, so in the exports only that row has a
            // drawing name.
            AddRow(db, "PnPDataLinks", "DwgId", drawing, "RowId", pump, "DwgHandle", "2A");
            // Closing the project before the executable opens it is required so the child sees the
            // saved state.
            created.Close();

            return Path.Combine(folder, "Project.xml");
        }

        // The pumps (tags P-...), latest tag first, with their description and drawing, to a CSV file in the project folder.
        private void WriteReportConfiguration(string output = "OneReportPerProject", string exportPath = "[PP][PN]_[RCFX]")
        {
            // The LIKE 'P-%' filter keeps P-101 and P-102 and drops T-201, and the descending sort
            // on Tag puts P-102 first. The layout is escaped XML inside the element. With the
            // default path, the export lands in the project folder as Demo_Pumps.csv.
            File.WriteAllText(Path.Combine(m_folder, "ReportFiles", "Pumps.rcfx"),
@"<ReportConfiguration>
  <Query><QueryType>PIDClasses</QueryType><Items><QueryDefinitionItem><ClassName>Equipment</ClassName><ColumnInfos>
    <ColumnInfo><ColumnName>Tag</ColumnName><Filter>LIKE 'P-%'</Filter><SortOrder>Descending</SortOrder></ColumnInfo>
  </ColumnInfos></QueryDefinitionItem></Items></Query>
  <ReportLayoutVerion>xml</ReportLayoutVerion>
  <ReportLayout>&lt;XtraReport Name=""Pumps""&gt;&lt;Field Name=""Equipment_Tag"" /&gt;&lt;Field Name=""Equipment_Description"" /&gt;&lt;Field Name=""PnPDrawings.Dwg Name"" /&gt;&lt;/XtraReport&gt;</ReportLayout>
  <OutputType>" + output + @"</OutputType>
  <TargetType>Csv</TargetType>
  <ExportFilePath>" + exportPath + @"</ExportFilePath>
  <ExportFileOverwrite>true</ExportFileOverwrite>
  <ShowPrintOptions>false</ShowPrintOptions>
</ReportConfiguration>");
        }

        private static int RunReportCreator(params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Autodesk.ProcessPower.ReportCreator.exe");
            // Each argument is wrapped in double quotes so temp paths containing spaces stay
            // single arguments.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")));
            start.UseShellExecute = false;
            // Points the child at the registry root written in the constructor.
            start.EnvironmentVariables["ProductRegRoot"] = Root;
            using (Process process = Process.Start(start))
            {
                // Waits up to 120000 ms, which is two minutes, then kills the process so a hung
                // run fails the test instead of blocking it.
                if (!process.WaitForExit(120000))
                {
                    process.Kill();
                    throw new TimeoutException("ReportCreator.exe did not end");
                }
                return process.ExitCode;
            }
        }

        [Fact]
        public void ExportsTheConfiguredReportOfTheProjectRowsToCsv()
        {
            string projectFile = MakeProject();
            WriteReportConfiguration();

            Assert.Equal(0, RunReportCreator("/PROJECT", projectFile, "/CONFIG", "Pumps", "/HIDDEN", "/QUIET"));

            // P-102 comes first because of the descending sort, and its drawing column is empty
            // because only P-101 is linked.
            string[] lines = File.ReadAllLines(Path.Combine(m_folder, "Demo", "Demo_Pumps.csv"));
            Assert.Equal(new[]
            {
                "Equipment_Tag,Equipment_Description,Drawings_Dwg Name",
                "P-102,Return pump,",
                "P-101,\"Feed pump, \"\"main\"\"\",D1.dwg"
            }, lines);
        }

        // One report per drawing: 046 lists the P&ID part's drawings through 014 (each row's Path, Title, PnPUnc), a file
        // in the drawing's folder named by its title; the report creator's tree names the drawing "<PnID>-<Title>", as
        // for every project since 2009 (this release's version, 10, carries no year).
        [Fact]
        public void ExportsOneReportPerDrawingNamedByItsTitle()
        {
            string projectFile = MakeProject();
            WriteReportConfiguration("OneReportPerDrawing", "[DP][DT]_[RCFX]");

            Assert.Equal(0, RunReportCreator("/PROJECT", projectFile, "/CONFIG", "Pumps", "/HIDDEN", "/QUIET"));

            // The P&ID part's drawing folder, which the resolved drawing path below confirms.
            string drawings = Path.Combine(m_folder, "Demo", "PnId", "Drawings");
            // Skip(1) drops the header; only the pump on D1.dwg appears, in a file named after the
            // drawing title "Feed".
            Assert.Equal(new[] { "P-101,\"Feed pump, \"\"main\"\"\",D1.dwg" }, File.ReadAllLines(Path.Combine(drawings, "Feed_Pumps.csv")).Skip(1));
            // The credential callback supplies no user or password and returns false.
            using (ReportProject project = new ReportProject(projectFile, (out string user, out string password, string name) => { user = password = null; return false; }))
            {
                DrawingFileProjectItem drawing = Assert.Single(project.GetDrawingsCol("PnId"));
                Assert.Equal(Path.Combine(drawings, "D1.dwg"), drawing.ResolvedFileName);
                Assert.Equal("P-101-Feed", project.GetDrawingDisplayName(drawing));
            }
        }

        // A counted folder right after the project path: each run exports into the next folder not yet there.
        [Fact]
        public void ExportsIntoTheNextFreeCountedFolderOfTheProject()
        {
            string projectFile = MakeProject();
            WriteReportConfiguration(exportPath: "[PP]Run[C]/[PN]_[RCFX]");

            Assert.Equal(0, RunReportCreator("/PROJECT", projectFile, "/CONFIG", "Pumps", "/HIDDEN", "/QUIET"));
            // The second run finds Run1 already present, so it exports into Run2.
            Assert.Equal(0, RunReportCreator("/PROJECT", projectFile, "/CONFIG", "Pumps", "/HIDDEN", "/QUIET"));

            Assert.True(File.Exists(Path.Combine(m_folder, "Demo", "Run1", "Demo_Pumps.csv")));
            Assert.True(File.Exists(Path.Combine(m_folder, "Demo", "Run2", "Demo_Pumps.csv")));
        }

        [Fact]
        public void MissingProjectEndsWithItsExitCodeAndExportsNothing()
        {
            WriteReportConfiguration();

            int exitCode = RunReportCreator("/PROJECT", Path.Combine(m_folder, "NoSuchProject", "Project.xml"), "/CONFIG", "Pumps", "/HIDDEN", "/QUIET");

            // -3 & 0xFF is 253, because the parent sees only the low 8 bits of the exit status: -3
            // is 0xFFFFFFFD, which keeps 0xFD.
            Assert.Equal(-3 & 0xFF, exitCode);
            // No CSV was written anywhere under the test folder.
            Assert.Empty(Directory.GetFiles(m_folder, "*.csv", SearchOption.AllDirectories));
        }

        [Fact]
        public void MissingReportConfigurationEndsWithItsExitCode()
        {
            string projectFile = MakeProject();

            // -4 & 0xFF is 252, the exit code for a configuration name with no matching file.
            Assert.Equal(-4 & 0xFF, RunReportCreator("/PROJECT", projectFile, "/CONFIG", "NoSuchReport", "/HIDDEN", "/QUIET"));
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;
using Microsoft.Win32;
using Autodesk.ProcessPower.PnIdProjectParts;
using PnIdProject.Tests;
using Xunit;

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
            Directory.CreateDirectory(Path.Combine(m_folder, "ReportFiles"));
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\ReportCreatorTests", false);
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

        // A plant project made by the project manager (070) whose P&ID part holds the project's properties, a drawing
        // and three pieces of equipment, one of them on the drawing.
        private string MakeProject()
        {
            string folder = Path.Combine(m_folder, "Demo");
            new PnIdProjectPartsApplication().Initialize();   // as the host loads the P&ID part's assembly
            PlantProject created = PlantProject.CreateProject(folder, "Demo", "report test");
            PnPDatabase db = PnIdTemplate.AddPart(created, folder, Path.Combine(m_folder, "Template"), "PnId").CacheDatabase;
            PnPTable equipment = new PnPTable("Equipment", db.Tables[PnPDatabase.PnPBase], false);
            equipment.Columns.Add(new PnPColumn("Tag", typeof(string), 64));
            equipment.Columns.Add(new PnPColumn("Description", typeof(string), 255));
            db.Tables.Add(equipment);
            PnPTable project = new PnPTable("PnPProject", db.Tables[PnPDatabase.PnPBase], false);
            project.Columns.Add(new PnPColumn("Project_Name", typeof(string), 255));
            db.Tables.Add(project);
            project.SetColumnAttribute("Project_Name", "PROJECTCATEGORY", "General");
            project.SetColumnAttribute("Project_Name", "PROJECTPROPERTY", "Name");
            db.AcceptSchemaChanges();
            AddRow(db, "PnPProject", "Project_Name", "Demo");
            int drawing = AddRow(db, "PnPDrawings", "Dwg Name", "D1.dwg", "PnPDrawingGuid", "g1");
            int pump = AddRow(db, "Equipment", "Tag", "P-101", "Description", "Feed pump, \"main\"");
            AddRow(db, "Equipment", "Tag", "P-102", "Description", "Return pump");
            AddRow(db, "Equipment", "Tag", "T-201", "Description", "Buffer tank");
            AddRow(db, "PnPDataLinks", "DwgId", drawing, "RowId", pump, "DwgHandle", "2A");
            created.Close();

            return Path.Combine(folder, "Project.xml");
        }

        // The pumps (tags P-...), latest tag first, with their description and drawing, to a CSV file in the project folder.
        private void WriteReportConfiguration()
        {
            File.WriteAllText(Path.Combine(m_folder, "ReportFiles", "Pumps.rcfx"),
@"<ReportConfiguration>
  <Query><QueryType>PIDClasses</QueryType><Items><QueryDefinitionItem><ClassName>Equipment</ClassName><ColumnInfos>
    <ColumnInfo><ColumnName>Tag</ColumnName><Filter>LIKE 'P-%'</Filter><SortOrder>Descending</SortOrder></ColumnInfo>
  </ColumnInfos></QueryDefinitionItem></Items></Query>
  <ReportLayoutVerion>xml</ReportLayoutVerion>
  <ReportLayout>&lt;XtraReport Name=""Pumps""&gt;&lt;Field Name=""Equipment_Tag"" /&gt;&lt;Field Name=""Equipment_Description"" /&gt;&lt;Field Name=""PnPDrawings.Dwg Name"" /&gt;&lt;/XtraReport&gt;</ReportLayout>
  <OutputType>OneReportPerProject</OutputType>
  <TargetType>Csv</TargetType>
  <ExportFilePath>[PP][PN]_[RCFX]</ExportFilePath>
  <ExportFileOverwrite>true</ExportFileOverwrite>
  <ShowPrintOptions>false</ShowPrintOptions>
</ReportConfiguration>");
        }

        private static int RunReportCreator(params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Autodesk.ProcessPower.ReportCreator.exe");
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")));
            start.UseShellExecute = false;
            start.EnvironmentVariables["ProductRegRoot"] = Root;
            using (Process process = Process.Start(start))
            {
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

            string[] lines = File.ReadAllLines(Path.Combine(m_folder, "Demo", "Demo_Pumps.csv"));
            Assert.Equal(new[]
            {
                "Equipment_Tag,Equipment_Description,Drawings_Dwg Name",
                "P-102,Return pump,",
                "P-101,\"Feed pump, \"\"main\"\"\",D1.dwg"
            }, lines);
        }

        [Fact]
        public void MissingProjectEndsWithItsExitCodeAndExportsNothing()
        {
            WriteReportConfiguration();

            int exitCode = RunReportCreator("/PROJECT", Path.Combine(m_folder, "NoSuchProject", "Project.xml"), "/CONFIG", "Pumps", "/HIDDEN", "/QUIET");

            Assert.Equal(-3 & 0xFF, exitCode);
            Assert.Empty(Directory.GetFiles(m_folder, "*.csv", SearchOption.AllDirectories));
        }

        [Fact]
        public void MissingReportConfigurationEndsWithItsExitCode()
        {
            string projectFile = MakeProject();

            Assert.Equal(-4 & 0xFF, RunReportCreator("/PROJECT", projectFile, "/CONFIG", "NoSuchReport", "/HIDDEN", "/QUIET"));
        }
    }
}

/*
 * Shares a project on a test vault, then lets a second signed-in copy check Area1 out, edit it,
 * check it in and add Area2. It then runs PlantOutOfSyncCheck through the host runner on the first
 * copy. The run must print a bubble line and leave the vault out-of-sync tray item in place. The
 * tray item outlives the test, so Dispose removes it before disposing the vault setup.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.ProjectManager;
using VaultService.Tests;
using Xunit;

namespace ProjectManagerUI.Tests
{
    public class OutOfSyncCheckTests : IDisposable
    {
        private readonly VaultSetup m_vault = new VaultSetup();

        private static readonly string PlugIn = Path.Combine(Path.GetDirectoryName(typeof(OutOfSyncCheckTests).Assembly.Location), "Autodesk.ProcessPower.ProjectManagerUI.dll");

        public void Dispose()
        {
            TrayItemManager.RemoveTrayItem(TrayItemManager.VaultOutOfSyncId);
            m_vault.Dispose();
        }

        /// <summary>
        /// POSC (global name PlantOutOfSyncCheck) on the current project shared on the vault shows the out-of-sync tray
        /// item after another copy of it checked Area1 out and in and added Area2.
        /// </summary>
        [Fact]
        public void PlantOutOfSyncCheckShowsTheTrayAfterAnotherCopyCheckedInAndAddedADrawing()
        {
            // The closed project is reopened so that it is the current project the command later
            // reads.
            m_vault.MakePlant().Close();
            PlantProject plant = PlantApplication.OpenProject(m_vault.ProjectXml);
            var server = m_vault.SignIn();
            server.EnableProject(plant, string.Empty, "$/Projects", null, null, CancellationToken.None);
            plant.DocumentService = server;
            PnPProjectDrawing area1 = m_vault.AddDrawing(plant, Path.Combine("Plant 3D Models", "Area1.dwg"), "L-1");
            server.AddProjectItem(area1, "added", false, null, null, out PnPSyncConflicts conflicts);
            // A second sign-in gives the other copy its own server. The changes made through it
            // are what the first copy falls behind on.
            var other = m_vault.SignIn("ProjectFolder=$/Projects/Plant1;MasterDbConnect=false");
            PlantProject copy = other.DownloadProject(other.GetDocProject(plant), Path.Combine(m_vault.Folder, "Copy"));
            copy.DocumentService = other;
            PnPProjectDrawing copyArea1 = copy.ProjectPart("Piping").GetPnPDrawingFiles().Single();
            other.CheckOut(copyArea1, "edit", true, null, out conflicts);
            // Appending a line changes the file, so the check-in records a new version.
            File.AppendAllText(copyArea1.AbsoluteFileName, "Line handle=2C start=0,0,0 end=5,0,0\n");
            other.CheckIn(copyArea1, "line added", false, null, null, out conflicts);
            other.AddProjectItem(m_vault.AddDrawing(copy, Path.Combine("Plant 3D Models", "Area2.dwg"), "L-2"), "added", false, null, null, out conflicts);
            var output = new StringWriter();

            // The command runs on the first copy's Area1, which has neither the other copy's
            // check-in nor any knowledge of Area2.
            int exit = HostRunner.Program.Run(new[] { area1.AbsoluteFileName, PlugIn, "PlantOutOfSyncCheck" }, new StringReader(string.Empty), output);

            Assert.Equal(0, exit);
            Assert.Contains("[bubble] ", output.ToString());
            Assert.NotNull(TrayItemManager.GetTrayItem(TrayItemManager.VaultOutOfSyncId));
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Threading;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.ProjectManager;
using Xunit;

namespace VaultService.Tests
{
    public class VaultJobTests : IDisposable
    {
        private readonly VaultSetup m_setup = new VaultSetup();

        public void Dispose()
        {
            m_setup.Dispose();
        }

        [Fact]
        public void ProjectIsSharedToTheVault()
        {
            PlantProject plant = m_setup.MakePlant();
            var server = m_setup.SignIn();
            DocFolder folder = server.EnableProject(plant, string.Empty, "$/Projects", null, null, CancellationToken.None);

            Assert.NotNull(folder);
            string[] names = server.GetDocItems(folder).Select(i => i.Name).OrderBy(n => n).ToArray();
            Assert.Contains(PlantProject.ProjectFileName, names);
            Assert.Equal("vault plant", server.GetDocProject(plant).Description);
        }

        [Fact]
        public void DrawingIsCheckedOutChangedCheckedInAndReadBackFromAnotherCopy()
        {
            PlantProject plant = m_setup.MakePlant();
            var server = m_setup.SignIn();
            server.EnableProject(plant, string.Empty, "$/Projects", null, null, CancellationToken.None);
            plant.DocumentService = server;
            PnPProjectDrawing dwg = m_setup.AddDrawing(plant, Path.Combine("Plant 3D Models", "Pipe1.dwg"), "L-1");
            PnPSyncConflicts conflicts;
            server.AddProjectItem(dwg, "added", false, null, null, out conflicts);

            server.CheckOut(dwg, "edit", true, null, out conflicts);
            Assert.True(server.CheckedOutByMe(dwg));
            File.AppendAllText(dwg.AbsoluteFileName, "Line handle=2C start=0,0,0 end=5,0,0\n");
            server.CheckIn(dwg, "line added", false, null, null, out conflicts);

            Assert.False(server.CheckedOutByMe(dwg));
            var other = m_setup.SignIn("ProjectFolder=$/Projects/Plant1;MasterDbConnect=false");
            PlantProject copy = other.DownloadProject(other.GetDocProject(plant), Path.Combine(m_setup.Folder, "Copy"));
            Project copyPart = copy.ProjectPart("Piping");
            PnPProjectDrawing copyDwg = copyPart.GetPnPDrawingFiles().Single();
            Assert.Contains("handle=2C", File.ReadAllText(copyDwg.AbsoluteFileName));
        }
    }
}

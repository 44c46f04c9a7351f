using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.ProjectManager;
using PnIDGUIUtil.Tests;
using Xunit;

namespace ProjectManagerUI.Tests
{
    /// <summary>A document service whose copy of the project has a newer version of each drawing named in Updated.</summary>
    public class ServerWithNewerDrawings : DocumentServer
    {
        public List<string> Updated = new List<string>();
        public override string Name => "Test";
        public override bool SignedIn => true;
        public override bool IsUnderDocumentControl(PnPProjectFile file) => true;
        public override DocFile GetDocFile(PnPProjectFile file) => null;
        public override bool CheckedOutByMe(PnPProjectFile file) => false;
        public override void CheckOut(PnPProjectFile file, string comment, bool download, SyncHandler syncHandler, out PnPSyncConflicts unresolvedConflicts) { unresolvedConflicts = null; }
        public override void CheckIn(PnPProjectItem item, string comment, bool keepCheckedOut, SyncHandler syncHandler, List<ProjectFileAssociation> associations, out PnPSyncConflicts conflicts) { conflicts = null; }
        public override bool WasAddedToServer(PnPProjectItem item) => true;
        public override ProjectDifferences GetToLocalDiffs(Project project)
        {
            var diffs = new ProjectDifferences();
            foreach (PnPProjectDrawing dwg in project.GetProjectItemsByType("DWG").OfType<PnPProjectDrawing>().Where(d => Updated.Contains(d.Name)))
                diffs.UpdatedFiles.Add(new PnPSyncConflict(0, "updated") { Data = dwg });
            return diffs;
        }
    }

    public class OutOfSyncCheckTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "posc-" + Guid.NewGuid().ToString("N"));

        private static readonly string PlugIn = Path.Combine(Path.GetDirectoryName(typeof(OutOfSyncCheckTests).Assembly.Location), "Autodesk.ProcessPower.ProjectManagerUI.dll");

        public void Dispose()
        {
            TrayItemManager.RemoveTrayItem(TrayItemManager.VaultOutOfSyncId);
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        /// <summary>POSC (global name PlantOutOfSyncCheck) shows the out-of-sync tray item when the service has a newer drawing.</summary>
        [Fact]
        public void PlantOutOfSyncCheckShowsTheTrayWhenTheServiceHasANewerDrawing()
        {
            string drawing = PnIdDrawing.Make(m_folder, "AcPpLineSegment handle=20 vertex=0,0,0 vertex=10,0,0 color=7\n", ("20", "Water"));
            PlantApplication.CurrentProject.DocumentService = new ServerWithNewerDrawings { Updated = { "D1.dwg" } };
            var output = new StringWriter();

            int exit = HostRunner.Program.Run(new[] { drawing, PlugIn, "PlantOutOfSyncCheck" }, new StringReader(string.Empty), output);

            Assert.Equal(0, exit);
            Assert.Contains("[bubble] ", output.ToString());
            Assert.NotNull(TrayItemManager.GetTrayItem(TrayItemManager.VaultOutOfSyncId));
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIDDataManager;
using Autodesk.ProcessPower.PnIdDataManager;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.ProjectManager;
using PnIDGUIUtil.Tests;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace PnIDDataManager.Tests
{
    /// <summary>
    /// LaunchAssignTag, as the Data Manager's grid starts it: editing the tag cell of an asset's row leaves the row
    /// pending and queues the command, which opens the tag dialog on the row. The grid (053's frame) needs WPF, which
    /// Mono lacks, so the test leaves the row pending as the grid's begin-edit handler leaves it and names the command
    /// to the host runner.
    /// </summary>
    public class LaunchAssignTagTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "pidtag-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            foreach (var doc in Application.DocumentManager.Cast<Autodesk.AutoCAD.ApplicationServices.Document>().ToList())
                doc.CloseAndDiscard();
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// Asset 30 linked to a PipeLines row of Service Water, whose tag format is "{Service}"; the user picks Steam in
        /// the dialog and assigns. The command runs twice: the second has no edit pending. The drawing is saved (QSAVE),
        /// and the project closed and opened again reads the row's tag and service back.
        /// </summary>
        [Fact]
        public void TagAssignedInTheDialogIsTheRowsTag()
        {
            string drawing = PnIdDrawing.Make(m_folder, "AcPpAsset handle=30 position=5,0,0 type=InlineAsset\n", ("30", "Water"));
            PnIdDrawing.AddLineTagFormat();
            PnPTable lines = PlantApplication.ProjectPart("PnId").CacheDatabase.Tables["PipeLines"];
            int rowId = lines.Select("Service='Water'").Single().RowId;
            typeof(DataManager).GetField("s_tagRowId", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, rowId);

            using (var user = new TaggingUser(dialog => TaggingUser.Pick(TaggingUser.Find<TagComboUserControl>(dialog).Single().TypeControl, "Steam")))
            {
                int exit = HostRunner.Program.Run(new[] { drawing, typeof(PnIDDataManagerApplication).Assembly.Location, "LaunchAssignTag", "LaunchAssignTag", "QSAVE" },
                    new StringReader(string.Empty), new StringWriter());

                Assert.Equal(0, exit);
                Assert.Equal(1, user.Answered);
            }
            PlantApplication.OpenProject(Path.Combine(m_folder, "Plant", PlantProject.ProjectFileName));
            PnPRow row = PlantApplication.ProjectPart("PnId").CacheDatabase.Tables["PipeLines"].Select("PnPID=" + rowId).Single();
            Assert.Equal("Steam", row["Tag"]);
            Assert.Equal("Steam", row["Service"]);
        }
    }
}

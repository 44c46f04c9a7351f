using System;
using System.IO;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIDDataManager;
using PnIDGUIUtil.Tests;
using Xunit;

namespace PnIDDataManager.Tests
{
    public class LocateAnnotationTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "pidmgr-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        // The plug-in's commands, started as the host starts them on a P&ID drawing. Both act on what the Data Manager
        // palette hands them (a dropped cell, a tag cell being edited); the palette (053's frame) needs WPF and can't be
        // made under Mono, so with none here each ends at once.
        [Fact]
        public void CommandsStartFromThePlugInAndEndQuietlyWithoutThePalette()
        {
            string drawing = PnIdDrawing.Make(m_folder, "AcPpAsset handle=30 position=5,0,0 type=InlineAsset\n", ("30", "Water"));
            var output = new StringWriter();

            int exit = HostRunner.Program.Run(new[] { drawing, typeof(PnIDDataManagerApplication).Assembly.Location, "LocateAnnotation", "LaunchAssignTag" },
                new StringReader(string.Empty), output);

            Assert.Equal(0, exit);
            Assert.Contains("Loaded: PnIDDataGrid", output.ToString());
        }
    }
}

using System;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.ProjectManager;
using Xunit;

namespace NewTabPage.Tests
{
    public class NewTabPageTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "ntp-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            PlantApplication.CloseCurrentProject();
            if (Directory.Exists(m_folder))
                Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// The new tab page's "open the sample project": the project manager is shown and the sample project (its folder
        /// from the user's settings) becomes the current project the page's links and texts read. AcPpNtpUiTools itself
        /// doesn't load under Mono (its brushes are WPF's), so its actionOpenSampleProject's two calls are made here as
        /// it makes them, and its currentProject's source (PlantApplication.CurrentProject) is read back.
        /// </summary>
        [Fact]
        public void OpenSampleProjectMakesItTheCurrentProject()
        {
            string folder = Path.Combine(m_folder, "Sample");
            PlantProject.CreateProject(folder, "Sample", "Sample plant").Close();
            Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\" + HostApplicationServices.Current.UserRegistryProductRootKey, "SampleProject", folder);
            Assert.Null(PlantApplication.CurrentProject);

            Commands.DoIt();
            Commands.OpenSampleProject();

            Assert.NotNull(PlantApplication.CurrentProject);
            Assert.Equal(Path.GetFullPath(folder).TrimEnd('/'), Path.GetFullPath(PlantApplication.CurrentProject.ProjectFolderPath).TrimEnd('/'));
        }
    }
}

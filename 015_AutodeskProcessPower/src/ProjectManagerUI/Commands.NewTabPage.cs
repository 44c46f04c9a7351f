using System.IO;
using System.Windows.Forms;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// The project manager's commands the new tab page calls: make, pick or open a project (it becomes the current
    /// project, shown in the project manager), and make a new drawing in the current project's P&amp;ID or Plant 3D part.
    /// </summary>
    public partial class Commands
    {
        /// <summary>A new project made through the create-project wizard, opened in the project manager.</summary>
        public static void CreateProject()
        {
            using (Autodesk.ProcessPower.PnPProjectSetup.CreateProjectWizard wizard = new Autodesk.ProcessPower.PnPProjectSetup.CreateProjectWizard())
            {
                if (AcadApp.ShowModalDialog(wizard) == DialogResult.OK)
                {
                    OpenProjectFileNoPrompt(PrjMgrBaseUsrCtrl.CreateProjectFromWizard(wizard));
                    if (wizard.DocumentServer != null && PlantApplication.CurrentProject != null)
                        PlantApplication.CurrentProject.DocumentService = wizard.DocumentServer;
                }
            }
        }

        /// <summary>Asks for a project file and opens it.</summary>
        public static void OpenProject()
        {
            using (OpenFileDialog dlg = new OpenFileDialog { Filter = "Project.xml|Project.xml" })
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                    OpenProjectFileNoPrompt(dlg.FileName);
            }
        }

        /// <summary>Opens the project file as the current project (the one open before is closed); nothing when the file is missing.</summary>
        public static void OpenProjectFileNoPrompt(string projectXmlFile)
        {
            if (string.IsNullOrEmpty(projectXmlFile) || !File.Exists(projectXmlFile))
                return;
            PrjMgrMainTab projectManager = (PrjMgrMainTab)GetProjectManager();
            if (projectManager.CloseProject())
                projectManager.RestorePreviousProject(projectXmlFile);
        }

        /// <summary>Opens the sample project (its path from the user's settings).</summary>
        public static void OpenSampleProject()
        {
            OpenProjectFileNoPrompt(Internal.Utilities.SampleProjectPath);
        }

        /// <summary>True when the vault client is installed.</summary>
        public static bool VaultClientExists()
        {
            return CheckVault.bVaultDllsExists;
        }

        public static void NewPnIDDrawing()
        {
            NewDrawing("PnId");
        }

        public static void NewPipingDrawing()
        {
            NewDrawing("Piping");
        }

        /// <summary>A new drawing of the current project's part, from the part's template in its drawing folder (the new-drawing dialog makes and saves it).</summary>
        private static void NewDrawing(string partType)
        {
            Project prj = PlantApplication.ProjectPart(partType);
            if (prj == null)
                return;
            using (frmNewDWG_Revised dlg = new frmNewDWG_Revised(prj.DwtTemplateFile, prj.ProjectDwgDirectory, partType))
            {
                if (AcadApp.ShowModalDialog(dlg) == DialogResult.OK)
                    dlg.CreateAndSaveNewDrawing();
            }
        }
    }
}

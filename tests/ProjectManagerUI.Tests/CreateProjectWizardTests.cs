using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnPProjectSetup;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;
using Xunit;

namespace ProjectManagerUI.Tests
{
    /// <summary>The create-project wizard shown as the project manager shows it, worked by a timer as a user would.</summary>
    public class CreateProjectWizardTests : IDisposable
    {
        private readonly string m_folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "newproject-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        private static T Field<T>(CreateProjectWizard wizard, string name)
        {
            return (T)typeof(CreateProjectWizard).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(wizard);
        }

        /// <summary>
        /// Shows the wizard (show), checks the server box named (the vault's or the cloud's, which signs in) and types
        /// the server folder (serverFolder), the name and folder, picks metric units (or the template project whose
        /// settings are copied, fromServer: "From A360" ticked, a server's project) and clicks Finish; a
        /// message box it shows is read (Mono's message box draws its text, kept in a field, not in a control) and
        /// closed, and the wizard is closed after it.
        /// </summary>
        internal static DialogResult Fill(Func<DialogResult> show, string name, string folder, Action<string> shown, string template = null, string serverBox = null, string serverFolder = null, bool fromServer = false)
        {
            Timer timer = new Timer { Interval = 100 };
            bool finished = false;
            timer.Tick += (s, e) =>
            {
                CreateProjectWizard wizard = Application.OpenForms.OfType<CreateProjectWizard>().FirstOrDefault();
                if (wizard == null)
                    return;
                Form top = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f != wizard);
                if (top != null)
                {
                    shown(string.Join("|", top.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Select(f => f.Name + "=" + f.GetValue(top))));
                    top.Close();
                    wizard.BeginInvoke(new Action(() => wizard.Close()));
                    timer.Dispose();
                    return;
                }
                if (finished || !wizard.Visible)
                    return;
                finished = true;
                if (serverBox != null)
                    Field<CheckBox>(wizard, serverBox).Checked = true;
                if (serverFolder != null)
                    Field<TextBox>(wizard, "m_vaultDirTB").Text = serverFolder;
                Field<TextBox>(wizard, "m_editName").Text = name;
                Field<TextBox>(wizard, "m_editProjDir").Text = folder;
                Field<RadioButton>(wizard, "m_metricRadioBtn").Checked = true;
                Field<CheckBox>(wizard, "m_checkBoxCopySettings").Checked = template != null;
                Field<CheckBox>(wizard, "m_browseVaultPrjCB").Checked = fromServer;
                Field<TextBox>(wizard, "m_editTemplateFile").Text = template ?? string.Empty;
                wizard.BeginInvoke(new Action(() => Field<GenericWizard>(wizard, "m_wizard").FinishButton.PerformClick()));
            };
            timer.Start();
            DialogResult result = show();
            timer.Dispose();
            return result;
        }

        /// <summary>Reads and closes each message box open (Mono's keeps its text in a field, not in a control).</summary>
        internal static void CloseMessageBoxes(List<string> shown)
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                shown.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                box.Close();
            }
        }

        [Fact]
        public void FinishGivesTheProjectsNameFolderAndUnits()
        {
            using (CreateProjectWizard wizard = new CreateProjectWizard())
            {
                Assert.Equal(DialogResult.OK, Fill(() => Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(wizard), " Plant One ", m_folder, m => Assert.True(false, m)));
                Assert.Equal("Plant One", wizard.ProjectName);
                Assert.Equal(m_folder, wizard.ProjectDirectory);
                Assert.True(wizard.IsMetric);
                Assert.True(wizard.IsSQLite);
            }
        }

        [Fact]
        public void FinishRefusesAnEmptyName()
        {
            string message = null;
            using (CreateProjectWizard wizard = new CreateProjectWizard())
            {
                Assert.NotEqual(DialogResult.OK, Fill(() => Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(wizard), "  ", m_folder, m => message = m));
                Assert.Contains("filename must be not empty", message);
            }
        }

        [Fact]
        public void FinishRefusesAMissingFolder()
        {
            string message = null;
            using (CreateProjectWizard wizard = new CreateProjectWizard())
            {
                Assert.NotEqual(DialogResult.OK, Fill(() => Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(wizard), "Plant One", Path.Combine(m_folder, "missing"), m => message = m));
                Assert.Contains("folder empty", message);
            }
        }

        /// <summary>
        /// The project list of a fresh project manager palette (no project opened yet) opens with the rows to open a
        /// project and to make a new one, and no recent projects.
        /// </summary>
        [Fact]
        public void TheProjectListOfAFreshPaletteOpensWithNoRecentProjects()
        {
            typeof(Commands).GetField("s_frmProjectManager", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            PrjMgrBaseUsrCtrl projectManager = Commands.GetProjectManager();
            ComboBox list = (ComboBox)typeof(PrjMgrBaseUsrCtrl).GetField("m_comboPrjFiles", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(projectManager);
            typeof(ComboBox).GetMethod("OnDropDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { EventArgs.Empty });

            Assert.Equal(new[] { "OpenProject", "Open from a360", "OpenFromVault", "NewProject" },
                list.Items.Cast<System.Data.DataRowView>().Select(r => (string)r["Display"]).ToArray());
            Assert.Empty(projectManager.MRU);
            // The list's own drawing uses the host's (WPF) theme colours, which Mono can't load: its paint is let go here.
            Application.DoEvents();
        }

        /// <summary>
        /// The project manager's new project: the wizard's project is made in a folder of its name, with the P&amp;ID part
        /// of the template project it copies, and opened in the project manager, which lists it first among the recent
        /// projects and shows it at the top of its tree.
        /// </summary>
        [Fact]
        public void NewProjectIsMadeFromTheTemplateAndOpenedInTheProjectManager()
        {
            new Autodesk.ProcessPower.PnIdProjectParts.PnIdProjectPartsApplication().Initialize();
            string templateFolder = Path.Combine(m_folder, "Template plant");
            PlantProject template = PlantProject.CreateProject(templateFolder, "Template plant", string.Empty);
            PnIdProject.Tests.PnIdTemplate.AddPart(template, templateFolder, Path.Combine(m_folder, "PnId template"));
            template.Close();
            string templateFile = Path.Combine(templateFolder, PlantProject.ProjectFileName);

            string message = null;
            Fill(() => { Commands.CreateProject(); return DialogResult.None; }, "Plant Two", m_folder, m => message = m, templateFile);

            Assert.Null(message);

            PlantProject project = PlantApplication.CurrentProject;
            Assert.Equal("Plant Two", project.Name);
            Assert.Equal(Path.Combine(m_folder, "Plant Two"), Path.GetFullPath(project.ProjectFolderPath).TrimEnd('/'));
            Assert.NotNull(project.ProjectPart("PnId"));
            PrjMgrBaseUsrCtrl projectManager = Commands.GetProjectManager();
            Assert.StartsWith(Path.Combine(m_folder, "Plant Two", PlantProject.ProjectFileName) + "?", (string)projectManager.MRU[0]);
            TreeView tree = (TreeView)typeof(PrjMgrBaseUsrCtrl).GetField("m_treeView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(projectManager);
            Assert.Contains("Plant Two", tree.Nodes[0].Text);
        }
    }
}

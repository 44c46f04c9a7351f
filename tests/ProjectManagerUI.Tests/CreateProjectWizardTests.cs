using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.ProcessPower.PnPProjectSetup;
using Xunit;

namespace ProjectManagerUI.Tests
{
    /// <summary>The create-project wizard shown as the project manager shows it, worked by a timer as a user would.</summary>
    public class CreateProjectWizardTests : IDisposable
    {
        private readonly string m_folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "newproject-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        private static T Field<T>(CreateProjectWizard wizard, string name)
        {
            return (T)typeof(CreateProjectWizard).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(wizard);
        }

        /// <summary>
        /// Types the name and folder, picks metric units and clicks Finish; a message box it shows is read (Mono's message
        /// box draws its text, kept in a field, not in a control) and closed, and the wizard is closed after it.
        /// </summary>
        private static DialogResult Fill(CreateProjectWizard wizard, string name, string folder, Action<string> shown)
        {
            Timer timer = new Timer { Interval = 100 };
            bool finished = false;
            timer.Tick += (s, e) =>
            {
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
                Field<TextBox>(wizard, "m_editName").Text = name;
                Field<TextBox>(wizard, "m_editProjDir").Text = folder;
                Field<RadioButton>(wizard, "m_metricRadioBtn").Checked = true;
                wizard.BeginInvoke(new Action(() => Field<GenericWizard>(wizard, "m_wizard").FinishButton.PerformClick()));
            };
            timer.Start();
            DialogResult result = wizard.ShowDialog();
            timer.Dispose();
            return result;
        }

        [Fact]
        public void FinishGivesTheProjectsNameFolderAndUnits()
        {
            using (CreateProjectWizard wizard = new CreateProjectWizard())
            {
                Assert.Equal(DialogResult.OK, Fill(wizard, " Plant One ", m_folder, m => Assert.True(false, m)));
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
                Assert.NotEqual(DialogResult.OK, Fill(wizard, "  ", m_folder, m => message = m));
                Assert.Contains("filename must be not empty", message);
            }
        }

        [Fact]
        public void FinishRefusesAMissingFolder()
        {
            string message = null;
            using (CreateProjectWizard wizard = new CreateProjectWizard())
            {
                Assert.NotEqual(DialogResult.OK, Fill(wizard, "Plant One", Path.Combine(m_folder, "missing"), m => message = m));
                Assert.Contains("folder empty", message);
            }
        }
    }
}

using System;
using System.Linq;
using System.Windows.Forms;

using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// The project setup page of the data manager's custom views (the part's ProjectDataViews settings): lists each
    /// view with its scope and levels, and deletes the selected one once the project's write lock is had.
    /// </summary>
    public class DataManagerConfigUserControl : UserControl
    {
        private readonly ListView m_listViews = new ListView();
        private readonly Button m_btnDelete = new Button();
        private Project m_project;
        private ProjectWriteLockProvider m_lockProvider;

        public DataManagerConfigUserControl()
        {
            m_listViews.View = View.Details;
            m_listViews.FullRowSelect = true;
            m_listViews.MultiSelect = false;
            m_listViews.HideSelection = false;
            m_listViews.Columns.Add("View", 180);
            m_listViews.Columns.Add("Scope", 90);
            m_listViews.Columns.Add("Levels", 320);
            m_listViews.Dock = DockStyle.Fill;
            m_listViews.SelectedIndexChanged += (s, e) => m_btnDelete.Enabled = m_listViews.SelectedItems.Count > 0;
            m_btnDelete.Text = "Delete";
            m_btnDelete.Dock = DockStyle.Bottom;
            m_btnDelete.Enabled = false;
            m_btnDelete.Click += (s, e) => DeleteView();
            Controls.Add(m_listViews);
            Controls.Add(m_btnDelete);
        }

        /// <summary>Whether the page serves a P&amp;ID (2D) part; a 3D part's page says so after Initialize.</summary>
        public bool Is2dProject { get; set; }

        public void Initialize(TreeNode node, Project docProject, ProjectWriteLockProvider provider)
        {
            m_project = docProject;
            m_lockProvider = provider;
            FillList();
        }

        private void FillList()
        {
            m_listViews.Items.Clear();
            if (m_project == null)
                return;
            foreach (ProjectDataView view in m_project.Views)
            {
                ListViewItem item = new ListViewItem(view.Name) { Tag = view.Id };
                item.SubItems.Add(view.Scope.ToString());
                item.SubItems.Add(string.Join(" > ", view.Levels.Select(l => l.Object + "." + l.Property)));
                m_listViews.Items.Add(item);
            }
            m_btnDelete.Enabled = false;
        }

        private void DeleteView()
        {
            if (m_listViews.SelectedItems.Count == 0 || !EditProjectSettingsDlg.AcquireProjectLock(m_lockProvider))
                return;
            m_project.RemoveDataView((string)m_listViews.SelectedItems[0].Tag);
            FillList();
        }
    }
}

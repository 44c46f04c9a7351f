/*
 * Hosts a single DataManagerConfigUserControl, forwards Initialize to it and then marks it as not
 * a 2D project.
 */
using System.ComponentModel;
using System.Windows.Forms;

using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public class DataManager3dConfigUserControl : UserControl
    {
        private IContainer components;
        private DataManagerConfigUserControl m_dataManagerConfigUserControl;

        public DataManager3dConfigUserControl()
        {
            InitializeComponent();
        }

        public void Initialize(TreeNode node, Project docProject, ProjectWriteLockProvider provider)
        {
            m_dataManagerConfigUserControl.Initialize(node, docProject, provider);
            // Set after the inner Initialize call, so Is2dProject ends false even though the
            // designer assigns true.
            m_dataManagerConfigUserControl.Is2dProject = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DataManager3dConfigUserControl));
            this.m_dataManagerConfigUserControl = new DataManagerConfigUserControl();
            this.SuspendLayout();
            // 
            // m_dataManagerConfigUserControl
            // 
            resources.ApplyResources(this.m_dataManagerConfigUserControl, "m_dataManagerConfigUserControl");
            this.m_dataManagerConfigUserControl.Is2dProject = true;
            this.m_dataManagerConfigUserControl.Name = "m_dataManagerConfigUserControl";
            // 
            // DataManager3dConfigUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.m_dataManagerConfigUserControl);
            this.Name = "DataManager3dConfigUserControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public delegate void SettingsSavedEventHandler(object sender, SettingsSavedEventArgs e);

    /// <summary>Gives project setup the right to write the project's files (a local project's always may).</summary>
    public interface ProjectWriteLockProvider
    {
        bool AcquireProjectLock();
    }

    /// <summary>
    /// The project setup dialog: a tree of setting pages (left) and the page of the selected node (right), with
    /// OK / Cancel / Help. The plug-ins that add pages (the 3D part's) hook in through the static Invoked event,
    /// raised when a dialog is made; they add their nodes on TreeViewPopulated and save on Saved.
    /// </summary>
    public class EditProjectSettingsDlg : Form, ProjectWriteLockProvider
    {
        /// <summary>Raised by each new dialog, with the dialog as sender.</summary>
        public static event EventHandler Invoked;

        /// <summary>Whether the open project is kept on a document vault.</summary>
        public static bool VaultEnabledProject { get; set; }

        /// <summary>Set to keep the iso setup preview from generating isometrics once.</summary>
        public static bool SuppressIsoGeneration { get; set; }

        public event EventHandler TreeViewPopulated;
        public event SettingsSavedEventHandler Saved;
        public event EventHandler Cancelled;

        public TreeView m_treeView = new TreeView() { Dock = DockStyle.Left, Width = 260, HideSelection = false };
        public bool m_bDatabaseModified;
        public bool m_bDatabase3dModified;
        public Project m_docProject;
        public Project m_doc3dProject;

        /// <summary>Page state kept while the dialog is closed for block editing (slot 2, 3: the 3D class page).</summary>
        public string[] projSetupHistory = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };

        public FileNameFormatDefinitionUserCtrl m_fileNameFormatUserCtrl;
        public ExportImportSettingsUserControl m_exportImportSettingsUserControl;

        /// <summary>Graphical style previews changed on the pages: style name -> (block name, image).</summary>
        public Dictionary<string, Tuple<string, byte[]>> SubstituteImages { get; } = new Dictionary<string, Tuple<string, byte[]>>();

        /// <summary>Set when a page asked to edit a block; the dialog closes for it.</summary>
        public bool EditBlockRequested { get; private set; }

        /// <summary>Set when a page changes the P&amp;ID class hierarchy; pages that copy the class tree rebuild their copy.</summary>
        public bool m_bPnidClassHierarchyModified;

        // The tree in the left panel, the pages in the right one.
        private readonly SplitContainer m_splitContainer = new SplitContainer() { Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel1, SplitterDistance = 260 };
        private readonly SplitterPanel m_userCtrlPanel;
        private readonly Button m_btnHelp = new Button() { Text = "Help" };

        public EditProjectSettingsDlg()
        {
            Text = "Project Setup";
            Width = 900;
            Height = 640;
            m_docProject = PlantApplication.ProjectPart("PnId");
            m_doc3dProject = PlantApplication.ProjectPart("Piping");

            Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel() { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { m_btnHelp, cancel, ok });
            m_userCtrlPanel = m_splitContainer.Panel2;
            m_treeView.Dock = DockStyle.Fill;
            m_splitContainer.Panel1.Controls.Add(m_treeView);
            Controls.Add(m_splitContainer);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            FormClosing += OnFormClosing;

            Invoked?.Invoke(this, EventArgs.Empty);
            Load += (s, e) => PopulateTree();
        }

        public TreeView DlgTreeView
        {
            get { return m_treeView; }
        }

        public SplitterPanel UserCtrlPanel
        {
            get { return m_userCtrlPanel; }
        }

        public Button DlgHelpButton
        {
            get { return m_btnHelp; }
        }

        /// <summary>Lists the P&amp;ID part's pages, then lets the plug-ins add theirs.</summary>
        private void PopulateTree()
        {
            m_treeView.Nodes.Clear();
            if (m_docProject != null)
            {
                TreeNode general = m_treeView.Nodes.Add("General", m_docProject.ProjectName);
                general.Nodes.Add("FileNameFormat", "File Name Format");
                general.Nodes.Add("ImportExport", "Import/Export Settings");
                TreeNode classes = general.Nodes.Add("PnIDClassDefinitions", "P&ID Class Definitions");
                BaseUserControl.PopulateTreeViewForClass(ref m_treeView, ref classes, true);
            }
            TreeViewPopulated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The node of the P&amp;ID class definitions (the P&amp;ID part's classes below it); null without a P&amp;ID part.</summary>
        public TreeNode PnIDClassDefinitionsNode
        {
            get
            {
                TreeNode[] found = m_treeView.Nodes.Find("PnIDClassDefinitions", true);
                return found.Length > 0 ? found[0] : null;
            }
        }

        /// <summary>Makes the import/export settings page once and puts it on the page panel.</summary>
        public void EnsureImpexPageLoaded()
        {
            if (m_exportImportSettingsUserControl == null)
            {
                m_exportImportSettingsUserControl = new ExportImportSettingsUserControl() { Dock = DockStyle.Fill };
                m_userCtrlPanel.Controls.Add(m_exportImportSettingsUserControl);
            }
        }

        /// <summary>Sorts the child nodes of node by their text, and theirs when bRecursive.</summary>
        public void SortTreeView(TreeNode node, bool bRecursive)
        {
            if (node == null)
                return;
            List<TreeNode> children = new List<TreeNode>();
            foreach (TreeNode child in node.Nodes)
                children.Add(child);
            children.Sort((a, b) => string.Compare(a.Text, b.Text, StringComparison.CurrentCultureIgnoreCase));
            node.Nodes.Clear();
            foreach (TreeNode child in children)
            {
                node.Nodes.Add(child);
                if (bRecursive)
                    SortTreeView(child, true);
            }
        }

        public void UpdateImageForClassInSubstituteXml(string styleName, string blockName, byte[] preview)
        {
            SubstituteImages[styleName] = Tuple.Create(blockName, preview);
        }

        public static bool IsNamedTreeNode(TreeNode node, string name)
        {
            return node != null && string.Equals(node.Text, name, StringComparison.CurrentCulture);
        }

        public static bool AcquireProjectLock(ProjectWriteLockProvider provider)
        {
            return provider == null || provider.AcquireProjectLock();
        }

        /// <summary>
        /// A local project's files are the user's to write. A project kept on a document service is not locked from
        /// here, so it is refused.
        /// </summary>
        public bool AcquireProjectLock()
        {
            return m_docProject == null || m_docProject.OwnerPlantProject == null || m_docProject.OwnerPlantProject.DocumentService == null;
        }

        public void m_class3dPropertySettingsUserCtrl_EditBlockClick(object sender, EventArgs e)
        {
            RequestBlockEdit();
        }

        public void m_isometricConfigureTBUserCtrl_EditBlockClick(object sender, EventArgs e)
        {
            RequestBlockEdit();
        }

        public void m_GeneralIsoSettingsUserCtrl_EditBlockClick(object sender, EventArgs e)
        {
            RequestBlockEdit();
        }

        public void m_orthographicConfigureTBUserCtrl_EditBlockClick(object sender, EventArgs e)
        {
            RequestBlockEdit();
        }

        /// <summary>A block is edited in the drawing: the settings are saved and the dialog closes.</summary>
        private void RequestBlockEdit()
        {
            EditBlockRequested = true;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                m_fileNameFormatUserCtrl?.SaveSettings();
                Saved?.Invoke(this, new SettingsSavedEventArgs(true));
                m_docProject?.Save();
                m_doc3dProject?.Save();
            }
            else
            {
                Cancelled?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}

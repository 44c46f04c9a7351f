using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.ProcessPower.ProjectManagerUI;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// The create-project wizard's pages: the project (name, folder, vault/cloud options, settings copied from
    /// a template project), units, the 3D folders and the database (SQLite, or SQL Server with its login). Finish
    /// closes it with OK once the name and folder are given; the caller creates the project from its values.
    /// </summary>
    public partial class CreateProjectWizard
    {
        private GenericWizard m_wizard;
        private GenericWizardPage m_pageUnits;
        private GenericWizardPage m_pagePaths;
        private GenericWizardPage m_pageDatabase;
        private Button m_btnTemplate;
        private ListBox m_listboxTemplate;
        private CheckBox m_chkBoxCloudPrj;
        private LinkLabel m_linkHelpChoose;
        private RadioButton m_imperialRadioBtn;
        private RadioButton m_metricRadioBtn;
        private Label m_nomialDiaUnitslbl;
        private RadioButton m_inchRadioBtn;
        private RadioButton m_mmRadioBtn;
        private TextBox m_edit3DDwgDir;
        private TextBox m_edit3DSheetsDir;
        private TextBox m_editOrthoDir;
        private TextBox m_editRelFilesDir;
        private RadioButton m_radioSQLite;
        private RadioButton m_radioSQLServer;
        private Button m_btnTestConnection;
        private TextBox m_tbDbName;
        private Button m_btnDbGenName;
        private ComboBox m_comboAuthent;
        private Label m_winAuthMsgLbl;
        private TextBox m_tbUsrName;
        private TextBox m_tbPwd;
        private PictureBox m_pbSqlInfo;
        private ToolTip m_sqlInfoTooltip;
        private LinkLabel m_linkHelpLbl;

        public CreateProjectWizard()
        {
            InitializeComponent();
        }

        /// <summary>The project's name, as entered.</summary>
        public string ProjectName { get { return m_editName.Text.Trim(); } }

        /// <summary>The folder the project's folder is made in.</summary>
        public string ProjectDirectory { get { return m_editProjDir.Text.Trim(); } }

        /// <summary>The project file whose settings are copied (a cloud or vault template's, its copy fetched at Finish), or empty.</summary>
        public string TemplateProjectFile
        {
            get { return !m_checkBoxCopySettings.Checked ? string.Empty : IsA360Template || IsVaultTemplate ? m_sTemplateProjPath : m_editTemplateFile.Text.Trim(); }
        }

        /// <summary>A cloud project whose settings are copied from a cloud project ("From A360" ticked).</summary>
        private bool IsA360Template { get { return m_cloudBasedProject && m_checkBoxCopySettings.Checked && m_browseVaultPrjCB.Checked; } }

        /// <summary>A vault project whose settings are copied from a vault project (its box ticked).</summary>
        private bool IsVaultTemplate { get { return m_vaultBasedProject && m_checkBoxCopySettings.Checked && m_browseVaultPrjCB.Checked; } }

        public bool IsMetric { get { return m_metricRadioBtn.Checked; } }

        /// <summary>Whether a metric project gives nominal diameters in inches.</summary>
        public bool IsMetricWithInchDiameters { get { return m_metricRadioBtn.Checked && m_inchRadioBtn.Checked; } }

        public string Dwg3dDirectory { get { return m_edit3DDwgDir.Text.Trim(); } }
        public string SpecSheetsDirectory { get { return m_edit3DSheetsDir.Text.Trim(); } }
        public string OrthoDirectory { get { return m_editOrthoDir.Text.Trim(); } }
        public string RelatedFilesDirectory { get { return m_editRelFilesDir.Text.Trim(); } }

        public bool IsSQLite { get { return m_radioSQLite.Checked; } }
        public string SqlServer { get { return m_comboServer.Text.Trim(); } }
        public string DatabasePrefix { get { return m_tbDbName.Text.Trim(); } }
        public string SqlUserName { get { return m_tbUsrName.Enabled ? m_tbUsrName.Text.Trim() : string.Empty; } }
        public string SqlPassword { get { return m_tbPwd.Enabled ? m_tbPwd.Text.Trim() : string.Empty; } }

        /// <summary>The signed-in server (vault or cloud) the new project is shared on, or null for a local project.</summary>
        public Autodesk.ProcessPower.ProjectManager.DocumentServer DocumentServer { get { return m_vaultBasedProject || m_cloudBasedProject ? m_docsrv : null; } }

        /// <summary>The server's folder the project goes in (the vault's), or the cloud hub project it goes in (by name).</summary>
        public string ServerFolder { get { return m_vaultDirTB.Text.Trim(); } }

        /// <summary>
        /// The cloud hub project the server box names, among the signed-in user's hubs (the new project's host); null
        /// for a vault or local project, or a name no hub holds.
        /// </summary>
        public Autodesk.ProcessPower.ProjectManager.DocA360Project HostProject
        {
            get
            {
                Autodesk.ProcessPower.ProjectManager.DocLogIn login = m_cloudBasedProject ? Commands.CloudLogIn : null;
                return login == null ? null : login.SelectA360Hubs(null).SelectMany(hub => login.SelectA360ProjectsFromHub(hub))
                    .FirstOrDefault(p => string.Equals(p.Name, ServerFolder, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>A vault project's folder names the project in the vault; it must start at the vault root ($/).</summary>
        private bool ValidateVaultDirectoryPath()
        {
            string folder = m_vaultDirTB.Text.Trim();
            return folder.StartsWith("$/", StringComparison.Ordinal) && folder.IndexOfAny(System.IO.Path.GetInvalidPathChars()) < 0;
        }

        /// <summary>Closing without Finish asks nothing: the wizard has made nothing yet.</summary>
        private void wizardSetup_Cancel(object sender, CancelEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
                DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Finish needs a project name, an existing folder and, for a cloud project, a hub project of that name among the
        /// signed-in user's hubs; the database page is checked as on leaving it; a cloud or vault template is then fetched.
        /// </summary>
        private void OnWizardFinish(object sender, CancelEventArgs e)
        {
            if (string.IsNullOrEmpty(ProjectName))
            {
                MessageBox.Show(this, LocalResources.IDS_ERR_FILENAME_MUST_BE_NOT_EMPTY, Text);
                m_wizard.SelectedIndex = 0;
                e.Cancel = true;
                return;
            }
            if (!System.IO.Directory.Exists(ProjectDirectory))
            {
                MessageBox.Show(this, LocalResources.IDS_ERR_FOLDER_EMPTY, Text);
                m_wizard.SelectedIndex = 0;
                e.Cancel = true;
                return;
            }
            if (m_cloudBasedProject && HostProject == null)
            {
                MessageBox.Show(this, LocalResources.IDS_ERR_NO_A360PROJECT, Text);
                m_wizard.SelectedIndex = 0;
                e.Cancel = true;
                return;
            }
            if (!ValidateDBPageSettings(new GenericWizard.BeforeSwitchPagesEventArgs(m_wizard.Pages.IndexOf(m_pageDatabase), -1)))
            {
                e.Cancel = true;
                return;
            }
            if ((IsA360Template || IsVaultTemplate) && !FetchTemplateProject())
            {
                m_wizard.SelectedIndex = 0;
                e.Cancel = true;
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// The cloud project named as the template, checked as VerifyA360TemplateProject checks it (a name no hub project
        /// holds is refused), or the vault project, checked by VerifyVaultTemplateProject (an empty path, one outside the
        /// vault root or a folder no project holds is refused), is fetched into the folder it names (an earlier fetch
        /// there replaced); the vault's through the template connection, whose project folder the vault fetches.
        /// False, with a message, when it is refused or can't be fetched.
        /// </summary>
        private bool FetchTemplateProject()
        {
            Autodesk.ProcessPower.ProjectManager.DocProject template = null;
            if (IsA360Template ? !VerifyA360TemplateProject(out template) : !VerifyVaultTemplateProject())
                return false;
            string folder = System.IO.Path.GetDirectoryName(m_sTemplateProjPath);
            try
            {
                if (System.IO.Directory.Exists(folder))
                    System.IO.Directory.Delete(folder, true);
                Autodesk.ProcessPower.ProjectManager.DocumentServer server = Autodesk.ProcessPower.ProjectManager.PnPDocumentServerFactoryRegistry.GetFactory(IsA360Template ? Commands.CloudServiceName : "Vault").CreateInstance();
                server.SignIn(IsA360Template ? Commands.CloudLogIn : Commands.VaultLogIn, IsA360Template ? null : m_templateVaultProj_bld.ConnectionString);
                Autodesk.ProcessPower.ProjectManager.PlantProject fetched = server.DownloadProject(template, folder);
                fetched.Close();
                m_sTemplateProjPath = fetched.FileName;
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, LocalResources.IDS_ERR_DIALOG_TITLE);
                return false;
            }
        }

        /// <summary>
        /// The template button: with "From A360" ticked, the cloud project picked in the open dialog (its name); with the
        /// vault template box ticked, the vault project picked there (its folder).
        /// </summary>
        private void btnTemplate_Click(object sender, EventArgs e)
        {
            string localPath, project;
            if (IsA360Template ? SelectA360TemplateProject(Commands.CloudLogIn, out localPath, out project) : IsVaultTemplate && SelectVaultTemplateProject(Commands.VaultLogIn, out localPath, out project))
                m_editTemplateFile.Text = project;
        }

        private void OnBeforeSwitchPages(object sender, GenericWizard.BeforeSwitchPagesEventArgs e)
        {
            if (e.OldIndex == m_wizard.Pages.IndexOf(m_pageDatabase) && e.NewIndex > e.OldIndex)
                e.Cancel = !ValidateDBPageSettings(e);
        }

        private static FlowLayoutPanel NewPageBody(GenericWizardPage page, string title)
        {
            page.Title = title;
            FlowLayoutPanel body = new FlowLayoutPanel() { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true, Padding = new Padding(8) };
            body.Controls.Add(new Label() { Text = title, AutoSize = true, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) });
            page.Controls.Add(body);
            return body;
        }

        private static void AddRow(FlowLayoutPanel body, params Control[] controls)
        {
            FlowLayoutPanel row = new FlowLayoutPanel() { AutoSize = true, FlowDirection = FlowDirection.LeftToRight, WrapContents = false };
            row.Controls.AddRange(controls);
            body.Controls.Add(row);
        }

        private void InitializeComponent()
        {
            components = new Container();
            toolTip = new ToolTip(components);
            m_sqlInfoTooltip = new ToolTip(components);
            m_wizard = new GenericWizard() { Dock = DockStyle.Fill };
            pageWelcome = new GenericWizardPage();
            m_pageUnits = new GenericWizardPage();
            m_pagePaths = new GenericWizardPage();
            m_pageDatabase = new GenericWizardPage();

            m_editName = new TextBox() { Width = 300 };
            m_projDirLbl = new Label() { Text = LocalResources.IDS_PROJECT_FILES_LBL, AutoSize = true };
            m_editProjDir = new TextBox() { Width = 300, Text = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) };
            m_btnProjDir = new Button() { Text = "...", Width = 30 };
            m_checkBoxVaultPrj = new CheckBox() { Text = "Vault", AutoSize = true };
            m_chkBoxCloudPrj = new CheckBox() { Text = "Cloud", AutoSize = true };
            m_vaultLocLbl = new Label() { AutoSize = true };
            m_vaultDirTB = new TextBox() { Width = 300, Enabled = false };
            m_btnVaultDir = new Button() { Text = "...", Width = 30, Enabled = false };
            m_checkBoxCopySettings = new CheckBox() { Text = "Copy settings from existing project", AutoSize = true };
            m_ProjectXMLLbl = new Label() { AutoSize = true };
            m_editTemplateFile = new TextBox() { Width = 300, Enabled = false };
            m_btnTemplate = new Button() { Text = "...", Width = 30, Enabled = false };
            m_browseVaultPrjCB = new CheckBox() { AutoSize = true, Enabled = false };
            m_listboxTemplate = new ListBox() { Width = 300, Height = 60 };
            m_linkHelpChoose = new LinkLabel() { Text = "Help", AutoSize = true };

            m_imperialRadioBtn = new RadioButton() { Text = "Imperial", AutoSize = true, Checked = true };
            m_metricRadioBtn = new RadioButton() { Text = "Metric", AutoSize = true };
            m_nomialDiaUnitslbl = new Label() { Text = "Nominal diameter:", AutoSize = true, Enabled = false };
            m_inchRadioBtn = new RadioButton() { Text = "Inch", AutoSize = true, Enabled = false };
            m_mmRadioBtn = new RadioButton() { Text = "mm", AutoSize = true, Checked = true, Enabled = false };

            m_edit3DDwgDir = new TextBox() { Width = 300 };
            m_edit3DSheetsDir = new TextBox() { Width = 300 };
            m_editOrthoDir = new TextBox() { Width = 300 };
            m_editRelFilesDir = new TextBox() { Width = 300 };

            m_radioSQLite = new RadioButton() { Text = "SQLite", AutoSize = true, Checked = true };
            m_radioSQLServer = new RadioButton() { Text = "SQL Server", AutoSize = true };
            m_comboServer = new ComboBox() { Width = 220, Enabled = false };
            m_btnTestConnection = new Button() { Text = "Test", AutoSize = true, Enabled = false };
            m_pbSqlInfo = new PictureBox() { Width = 16, Height = 16, Visible = false };
            m_tbDbName = new TextBox() { Width = 220, Enabled = false };
            m_btnDbGenName = new Button() { Text = "...", Width = 30, Enabled = false };
            m_comboAuthent = new ComboBox() { Width = 220, DropDownStyle = ComboBoxStyle.DropDownList, Enabled = false };
            m_comboAuthent.Items.AddRange(new object[] { LocalResources.IDS_AUTHENTICATION_WINDOWS, LocalResources.IDS_AUTHENTICATION_SQLSERVER });
            m_comboAuthent.SelectedIndex = 0;
            m_winAuthMsgLbl = new Label() { AutoSize = true, Visible = false };
            m_tbUsrName = new TextBox() { Width = 220, Enabled = false };
            m_tbPwd = new TextBox() { Width = 220, Enabled = false, UseSystemPasswordChar = true };
            m_linkHelpLbl = new LinkLabel() { Text = "Help", AutoSize = true };

            FlowLayoutPanel body = NewPageBody(pageWelcome, "Project");
            AddRow(body, new Label() { Text = "Name:", AutoSize = true }, m_editName);
            AddRow(body, m_projDirLbl, m_editProjDir, m_btnProjDir);
            AddRow(body, m_checkBoxVaultPrj, m_chkBoxCloudPrj);
            AddRow(body, m_vaultLocLbl, m_vaultDirTB, m_btnVaultDir);
            AddRow(body, m_checkBoxCopySettings, m_browseVaultPrjCB);
            AddRow(body, m_ProjectXMLLbl, m_editTemplateFile, m_btnTemplate);
            AddRow(body, m_listboxTemplate, m_linkHelpChoose);
            body = NewPageBody(m_pageUnits, "Units");
            AddRow(body, m_imperialRadioBtn, m_metricRadioBtn);
            AddRow(body, m_nomialDiaUnitslbl, m_inchRadioBtn, m_mmRadioBtn);
            body = NewPageBody(m_pagePaths, "Folders");
            Button btn3dDwg = new Button() { Text = "...", Width = 30 }, btnSheets = new Button() { Text = "...", Width = 30 };
            Button btnOrtho = new Button() { Text = "...", Width = 30 }, btnRelFiles = new Button() { Text = "...", Width = 30 };
            AddRow(body, new Label() { Text = "3D drawings:", AutoSize = true }, m_edit3DDwgDir, btn3dDwg);
            AddRow(body, new Label() { Text = "Spec sheets:", AutoSize = true }, m_edit3DSheetsDir, btnSheets);
            AddRow(body, new Label() { Text = "Orthographic drawings:", AutoSize = true }, m_editOrthoDir, btnOrtho);
            AddRow(body, new Label() { Text = "Related files:", AutoSize = true }, m_editRelFilesDir, btnRelFiles);
            body = NewPageBody(m_pageDatabase, "Database");
            AddRow(body, m_radioSQLite, m_radioSQLServer);
            AddRow(body, m_comboServer, m_btnTestConnection, m_pbSqlInfo);
            AddRow(body, m_tbDbName, m_btnDbGenName);
            AddRow(body, m_comboAuthent, m_winAuthMsgLbl);
            AddRow(body, m_tbUsrName, m_tbPwd, m_linkHelpLbl);
            m_wizard.Pages.AddRange(new GenericWizardPage[] { pageWelcome, m_pageUnits, m_pagePaths, m_pageDatabase });
            m_wizard.SelectedIndex = 0;

            m_btnProjDir.Click += (s, e) =>
            {
                using (FolderBrowserDialog dlg = new FolderBrowserDialog() { SelectedPath = m_editProjDir.Text })
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                        m_editProjDir.Text = dlg.SelectedPath;
                }
            };
            m_btnVaultDir.Click += btnVaultDir_Click;
            m_vaultDirTB.Leave += m_vaultDir_Leave;
            m_checkBoxVaultPrj.CheckedChanged += checboxVaultProject_CheckedChanged;
            m_chkBoxCloudPrj.CheckedChanged += m_chkBoxCloudPrj_CheckedChanged;
            m_browseVaultPrjCB.CheckedChanged += checboxBrowseFromVault_CheckedChanged;
            m_checkBoxCopySettings.CheckedChanged += checboxCopySettings_CheckedChanged;
            m_btnTemplate.Click += btnTemplate_Click;
            m_linkHelpChoose.LinkClicked += m_linkHelpChoose_LinkClicked;
            pageWelcome.MouseMove += pageWelcome_MouseMove;
            m_metricRadioBtn.CheckedChanged += metricRadioBtn_CheckedChanged;
            m_imperialRadioBtn.CheckedChanged += imperialRadioBtn_CheckedChanged;
            btn3dDwg.Click += btn3DDwgDir_Click;
            btnSheets.Click += btnSpecSheetsDir_Click;
            btnOrtho.Click += btnOrthoDwgDir_Click;
            btnRelFiles.Click += btnRelFilesjDir_Click;
            m_radioSQLite.CheckedChanged += sqLiteBtn_CheckedChanged;
            m_radioSQLServer.CheckedChanged += sqlServerBtn_CheckedChanged;
            m_comboServer.DropDown += comboServer_DropDown;
            m_btnTestConnection.Click += btnTestSQLServerConnection_Click;
            m_btnDbGenName.Click += btnAutoGenerateDbNamePrefix_Click;
            m_comboAuthent.SelectedIndexChanged += SQLServerAuthenticationSelectedIndexChanged;
            m_linkHelpLbl.LinkClicked += m_linkHelpLbl_LinkClicked;
            m_wizard.BeforeSwitchPages += OnBeforeSwitchPages;
            m_wizard.Finish += OnWizardFinish;
            m_wizard.Cancel += (s, e) => Close();
            Closing += CreateProjectWizard_OnClosing;

            Text = LocalResources.IDS_CREATE_PROJECT_PROMPT;
            ClientSize = new Size(560, 420);
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(m_wizard);
        }
    }
}

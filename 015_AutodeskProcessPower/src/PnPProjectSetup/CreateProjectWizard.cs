/*
 * Drives part of a Windows Forms project-creation wizard: it switches the welcome page between a
 * plain local project folder and a Vault-backed project, and lets the user pick a template project
 * from a file, from Vault or from a cloud service. Ticking the Vault box signs in through
 * Commands.VaultLogIn, creates a Vault DocumentServer kept in m_docsrv, and prefills the local
 * workspace and Vault folder boxes. Later handlers reuse that server and m_projPath to rebuild the
 * local project path whenever the Vault folder changes. A template is chosen either through a
 * dialog (SelectVaultTemplateProject, SelectA360TemplateProject) or by typed text checked by
 * VerifyVaultTemplateProject and validateVaultTemplateFile. Both routes fill the same m_sTemplate*
 * fields and m_templateVaultProj_bld, and each validation failure warns, selects and focuses the
 * template box, and returns false.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.PnPDataObjects;
using Autodesk.ProcessPower.PnPCIP;
using Autodesk.ProcessPower.DataLinks;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    using Exception = System.Exception;
    public partial class CreateProjectWizard : Form
    {
        /// <summary>
        /// Set only when Vault sign-in, Write permission and a usable document server all succeed;
        /// every failure path and unticking the Vault box clear it. The folder-browse and label
        /// handlers check it before acting as Vault.
        /// </summary>
        bool m_vaultBasedProject;
        // true if we are opening a cloud-based project
        private bool m_cloudBasedProject;
        /// <summary>
        /// Vault document server created when the Vault box is ticked. It stays null before that,
        /// and is disposed and reset to null when the admin check fails. It supplies the root
        /// folder name, the project list and any enforced working folder.
        /// </summary>
        DocumentServer m_docsrv;
        /// <summary>
        /// Connection parameters for the template Vault project (Server, Vault, UserId, Password,
        /// ProjectFolder, MasterDbConnect), built either from the dialog's values or from the
        /// current login.
        /// </summary>
        DbConnectionStringBuilder m_templateVaultProj_bld;

        /// <summary>
        /// Set once a dialog has picked the template, so VerifyVaultTemplateProject can skip a
        /// second lookup while the box text still equals the chosen server path.
        /// </summary>
        bool m_selectedTemplateProjFromDlg;

        // Used for keeping track of which control is currently showing tool tip on PageWelcome screen
        private Control currentToolTipControl;

        private GenericWizardPage pageWelcome;
        private CheckBox m_checkBoxCopySettings;
        private Label m_ProjectXMLLbl;
        private TextBox m_editTemplateFile;
        private Button m_btnProjDir;
        private TextBox m_editProjDir;
        private Label m_projDirLbl;
        private TextBox m_editName;
        private System.ComponentModel.IContainer components;
        private ComboBox m_comboServer;

        /// <summary>
        /// Toggles Vault mode; its CheckedChanged handler does the sign-in and resets the page when
        /// it is unticked.
        /// </summary>
        private CheckBox m_checkBoxVaultPrj;

        private Button m_btnVaultDir;
        /// <summary>
        /// Holds a Vault folder such as "$/Projects/P1"; its first two characters are dropped when
        /// it is mapped under the local workspace.
        /// </summary>
        private TextBox m_vaultDirTB;
        private Label m_vaultLocLbl;
        /// <summary>
        /// Switches the template box from a local project file to a Vault folder path or a cloud
        /// project name; it is enabled only in Vault mode with copy settings ticked.
        /// </summary>
        private CheckBox m_browseVaultPrjCB;

        /// <summary>
        /// Vault server name taken from the Server key of the login connection string.
        /// </summary>
        string m_sVaultServer;
        /// <summary>
        /// Local project.xml of the template: under the dialog's local workspace when picked by
        /// dialog, or under %TEMP%\&lt;project name&gt; when typed.
        /// </summary>
        string m_sTemplateProjPath;
        string m_sTemplateVaultProjName;
        /// <summary>
        /// Vault project folder path, or for a cloud template its ProjectId; compared against the
        /// template box text.
        /// </summary>
        string m_stemplateVaultProjServerPath;
        /// <summary>
        /// Workspace root without any Vault folder part; the Vault folder handlers append the
        /// chosen folder to it to form the project directory.
        /// </summary>
        string m_projPath;
        private ToolTip toolTip;

        /// <summary>
        /// When the box is ticked, signs in if needed, requires Write permission, then creates the
        /// Vault server and fills the path boxes. Every failure sets Checked back to false, which
        /// raises this handler again through the unticked branch, so labels and the local folder
        /// return to their non-Vault defaults.
        /// </summary>
        private void checboxVaultProject_CheckedChanged(object sender, EventArgs e)
        {

            if (m_checkBoxVaultPrj.Checked)
            {

                try
                {

                    // PlantVaultLogIn may still leave no active login, for example if sign-in is
                    // cancelled, so the result is checked again below.
                    if (Commands.VaultLogIn == null || !Commands.VaultLogIn.LoggedIn)
                    {
                        Commands.PlantVaultLogIn();
                    }

                    if (Commands.VaultLogIn != null && Commands.VaultLogIn.LoggedIn)
                    {

                        DocLogIn docLogIn = Commands.VaultLogIn;

                        if (!docLogIn.HasPermission(AccessPermission.Write))
                        {
                            MessageBox.Show(LocalResources.IDS_ERR_VAULT_PERMISSIONS);
                            m_checkBoxVaultPrj.Checked = false;
                            m_vaultBasedProject = false;
                        }
                        else
                        {
                            PnPDocumentServerFactory pnpDocServerFactory = PnPDocumentServerFactoryRegistry.GetFactory("Vault");
                            m_docsrv = pnpDocServerFactory.CreateInstance();
                            m_docsrv.SignIn(docLogIn);

                            // Rejects only a server that is both not ready for use and lacks Admin
                            // rights; a server that is ready passes whatever the user's rights.
                            if (!m_docsrv.ReadyForUse && !m_docsrv.HasPermissionTo(AccessPermission.Admin))
                            {
                                MessageBox.Show(LocalResources.IDS_ERR_VAULT_PERMISSIONS_ADMIN);

                                m_checkBoxVaultPrj.Checked = false;
                                m_vaultBasedProject = false;
                                // Disposing and nulling the server makes the later handlers, which
                                // test m_docsrv for null, treat the page as having no Vault
                                // server.
                                m_docsrv.Dispose();
                                m_docsrv = null;
                            }
                            else
                            {

                                // Extract Vault server from connection string
                                DbConnectionStringBuilder conStrBld = new DbConnectionStringBuilder();
                                conStrBld.ConnectionString = docLogIn.ConnectionString;
                                m_sVaultServer = (string)conStrBld["Server"];

                                if (m_docsrv != null)
                                {

                                    m_vaultBasedProject = true;
                                    m_projDirLbl.Text = LocalResources.IDS_VAULT_LOCAL_WORKSPACE_LBL;
                                    string locWorkSpaceDir = string.Empty;
                                    // Prefill the local workspace folder path text box
                                    if (m_docsrv.IsWorkingFolderEnforced)
                                    {
                                        locWorkSpaceDir = m_docsrv.RequiredWorkingFolder.Trim();
                                        m_editProjDir.Enabled = false;
                                        m_btnProjDir.Enabled = false;
                                        m_projPath = locWorkSpaceDir;
                                    }

                                    // With no enforced folder, the default is the Documents folder
                                    // plus the localized default Vault folder name.
                                    if (string.IsNullOrEmpty(locWorkSpaceDir))
                                    {
                                        string defaultDocsFolder =
                                            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

                                        locWorkSpaceDir = System.IO.Path.Combine(
                                            defaultDocsFolder, LocalResources.IDS_VAULT_DEFAULT_FOLDER);

                                        ServerProjectMappingFile sPMF = null;

                                        try
                                        {
                                            // A missing or unreadable mapping file leaves sPMF
                                            // null, which skips the collision check below.
                                            sPMF = ServerProjectMappingFile.FromXmlFile();
                                        }
                                        catch
                                        {
                                            // Can't deserialize from xml file for some reason. 
                                        }


                                        if (sPMF != null)
                                        {
                                            string projLocPath = System.IO.Path.Combine(locWorkSpaceDir, m_editName.Text.Trim());

                                            if (sPMF.FindByLocalPath(projLocPath) != null)
                                            {

                                                string userid = (string)conStrBld["UserId"];
                                                userid = userid.Replace("\\", "_");

                                                locWorkSpaceDir = System.IO.Path.Combine(
                                            defaultDocsFolder, LocalResources.IDS_VAULT_DEFAULT_FOLDER + " (" + userid + ")");
                                            }
                                        }
                                        // Only the non-enforced case sets m_projPath here; the
                                        // enforced case set it above.
                                        m_projPath = locWorkSpaceDir;
                                    }
                                    m_editProjDir.Text = locWorkSpaceDir;
                                    m_vaultDirTB.Enabled = true;
                                    m_btnVaultDir.Enabled = true;
                                    string vaultFolder = m_docsrv.RootFolderName;
                                    m_vaultDirTB.Text = vaultFolder;
                                    m_vaultLocLbl.Text = LocalResources.IDS_VAULT_FOLDER_LBL;

                                    // Browsing for a Vault template is offered only when settings
                                    // are copied from a template.
                                    if (m_checkBoxCopySettings.Checked)
                                    {
                                        m_browseVaultPrjCB.Enabled = true;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached when sign-in produced no active login; all Vault controls are
                        // disabled along with the flag.
                        m_checkBoxVaultPrj.Checked = false;
                        m_vaultBasedProject = false;
                        m_vaultDirTB.Enabled = false;
                        m_btnVaultDir.Enabled = false;
                        m_browseVaultPrjCB.Enabled = false;

                    }
                }
                catch (Exception eee)
                {
                    // Any exception during sign-in or server setup drops back to non-Vault mode
                    // the same way as a refused login.
                    Utils.AssertOnException(eee);
                    // Vault Server has not been recognized - hide Vault-related labels and editboxes
                    m_checkBoxVaultPrj.Checked = false;
                    m_vaultBasedProject = false;
                    m_vaultDirTB.Enabled = false;
                    m_btnVaultDir.Enabled = false;
                }
            }
            else
            {
                // Unticked: restores the project-files label and a local folder, taking
                // LASTUSEDPROJDIR from the process environment or else Documents. It also
                // re-enables the path controls that an enforced working folder may have locked.
                m_vaultBasedProject = false;
                // Clear up Vault-related labels and editboxes
                m_projDirLbl.Text = LocalResources.IDS_PROJECT_FILES_LBL;
                string locWSdir = Environment.GetEnvironmentVariable("LASTUSEDPROJDIR",
                             EnvironmentVariableTarget.Process);
                if (!String.IsNullOrEmpty(locWSdir))
                {
                    m_editProjDir.Text = locWSdir;
                }
                else
                {


                    m_editProjDir.Text
                           = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                }
                m_editProjDir.Enabled = true;
                m_btnProjDir.Enabled = true;
                m_vaultDirTB.Enabled = false;
                m_btnVaultDir.Enabled = false;
                m_browseVaultPrjCB.Enabled = false;
            }
        }

        private void btnVaultRootFolder_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Fills the server list lazily on the first drop-down. If enumeration throws, DataSource
        /// stays null, so the next drop-down tries again; the wait cursor is reset in every case.
        /// </summary>
        private void comboServer_DropDown(object sender, EventArgs e)
        {

            if (m_comboServer.DataSource == null)
            {
                //Enumerating all active SQL Instances could be extremely slow
                //We'll do that only if user selects a new server option
                try
                {
                    this.Cursor = Cursors.WaitCursor;

                    m_comboServer.DataSource = Utils.GetAllLocalSQLServerInstances();
                }
                catch
                {
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Rebuilds the local project folder when focus leaves the Vault folder box, but only if
        /// ValidateVaultDirectoryPath accepts it. Example: "$/Projects/P1" becomes "$\Projects\P1",
        /// then "Projects\P1", giving m_projPath\Projects\P1; texts of two characters or fewer,
        /// such as "$/", leave the local folder unchanged.
        /// </summary>
        private void m_vaultDir_Leave(object sender, EventArgs e)
        {
            if (ValidateVaultDirectoryPath())
            {
                string vaultFolder = m_vaultDirTB.Text.Trim();
                vaultFolder = vaultFolder.Replace("/", "\\");
                if (vaultFolder.Length > 2)
                {
                    string projFolder = vaultFolder.Substring(2); // skip $/ - the path from the root of vault project

                    m_editProjDir.Text = System.IO.Path.Combine(
                            m_projPath, projFolder); // Cut off $/ prefix when adding Vault folder to local workspace folder location

                }
            }
        }

        /// <summary>
        /// Works only in Vault mode with an active login and a server. It opens the login's folder
        /// picker; an empty result, as on cancel, leaves both boxes unchanged. Otherwise the chosen
        /// path is mapped under m_projPath the same way as in m_vaultDir_Leave.
        /// </summary>
        private void btnVaultDir_Click(object sender, EventArgs e)
        {
            if (m_vaultBasedProject)
            {
                DocLogIn docLogIn = null;
                if (Commands.VaultLogIn != null && Commands.VaultLogIn.LoggedIn)
                {
                    docLogIn = Commands.VaultLogIn;
                }

                if (docLogIn == null)
                {
                    return;
                }

                if (m_docsrv != null)
                {
                    string selectedVaultPath = docLogIn.SelectDocFolder(LocalResources.IDS_VAULT_SELECT_LOCATION);

                    if (!String.IsNullOrEmpty(selectedVaultPath))
                    {
                        m_vaultDirTB.Text = selectedVaultPath;

                        string vaultFolder = selectedVaultPath;
                        vaultFolder = vaultFolder.Replace("/", "\\");
                        string projFolder = string.Empty;
                        if (vaultFolder.Length > 2)
                        {
                            projFolder = vaultFolder.Substring(2); // skip $/ - the path from the root of vault project

                            m_editProjDir.Text = System.IO.Path.Combine(
                                m_projPath, projFolder);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Shows the open-from-server dialog for the cloud service to pick a template, returning
        /// false if SetProperties refuses or the user cancels. On success it stores the project's
        /// ProjectId, rather than a folder path, in the server-path field, points the template at
        /// project.xml under the dialog's local workspace, and sets the dialog flag. It returns the
        /// local path and the project name, and builds no connection parameters.
        /// </summary>
        public bool SelectA360TemplateProject(DocLogIn dlogin,
            out string sLocalProjPath, out string sA360Proj)
        {
            sA360Proj = String.Empty;
            sLocalProjPath = String.Empty;
            // The mapping file is optional; without it the dialog gets null.
            ServerProjectMappingFile sPMF = null;

            try
            {
                sPMF = ServerProjectMappingFile.FromXmlFile();
            }
            catch
            {
                // If we can't deserialize ServerProject mapping file from its local path
                // we just won't use it
            }


            frmOpenFromVault frmOpen
                = new frmOpenFromVault(Commands.CloudServiceName, dlogin, sPMF, false);

            bool cont = true;
            if (dlogin != null)
            {
                DbConnectionStringBuilder conStrBld = new DbConnectionStringBuilder();
                conStrBld.ConnectionString = dlogin.ConnectionString;
                cont = frmOpen.SetProperties(String.Empty, String.Empty, String.Empty, String.Empty, false);
            }

            // Short-circuit: when cont is false the dialog is never shown. It is shown modally
            // over the AutoCAD main window, and only Cancel aborts; any other result continues.
            if (!cont || Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle,
                frmOpen) == System.Windows.Forms.DialogResult.Cancel)
            {
                return false;
            }

            DocProject dProject = frmOpen.Project;
            // A cloud project is identified by its ProjectId, which VerifyA360TemplateProject also
            // stores in this field.
            m_stemplateVaultProjServerPath = dProject.ProjectId;
            m_sTemplateProjPath = System.IO.Path.Combine(
                frmOpen.LocalWSPath, "project.xml");
            m_sTemplateVaultProjName = frmOpen.Project.Name;
            m_selectedTemplateProjFromDlg = true;
            sLocalProjPath = m_sTemplateProjPath;
            sA360Proj = m_sTemplateVaultProjName;
            return true;
        }
        /// <summary>
        /// Vault counterpart of SelectA360TemplateProject: it prefills the dialog with the login's
        /// Server, Vault and UserId and an empty password. On success it records the project's
        /// folder path and rebuilds m_templateVaultProj_bld from the dialog, adding only non-empty
        /// values and always setting MasterDbConnect to false. Unlike the cloud variant, the second
        /// out value is the server folder path, not the project name.
        /// </summary>
        public bool SelectVaultTemplateProject(DocLogIn dlogin,
            out string sLocalProjPath, out string sVaultProj)
        {
            sVaultProj = String.Empty;
            sLocalProjPath = String.Empty;
            ServerProjectMappingFile sPMF = null;

            try
            {
                sPMF = ServerProjectMappingFile.FromXmlFile();
            }
            catch
            {
                // If we can't deserialize ServerProject mapping file from its local path
                // we just won't use it
            }


            frmOpenFromVault frmOpen
                = new frmOpenFromVault("Vault", dlogin, sPMF, false);

            bool cont = true;
            if (dlogin != null)
            {
                DbConnectionStringBuilder conStrBld = new DbConnectionStringBuilder();
                conStrBld.ConnectionString = dlogin.ConnectionString;
                cont = frmOpen.SetProperties((string)conStrBld["Server"],
                    (string)conStrBld["Vault"], (string)conStrBld["UserId"], "", false);
            }

            if (!cont || Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle,
                frmOpen) == System.Windows.Forms.DialogResult.Cancel)
            {
                return false;
            }

            m_stemplateVaultProjServerPath = frmOpen.Project.ProjectFolder.Path;
            m_sTemplateProjPath = System.IO.Path.Combine(frmOpen.LocalWSPath, "project.xml");
            m_sTemplateVaultProjName = frmOpen.Project.Name;

            // A new builder each time, so parameters from an earlier pick do not carry over.
            m_templateVaultProj_bld = new DbConnectionStringBuilder();

            if (!String.IsNullOrEmpty(frmOpen.VaultServer))
            {
                m_templateVaultProj_bld["Server"] = frmOpen.VaultServer;
            }
            if (!String.IsNullOrEmpty(frmOpen.VaultDatabase))
            {
                m_templateVaultProj_bld["Vault"] = frmOpen.VaultDatabase;
            }
            if (!String.IsNullOrEmpty(frmOpen.Username))
            {
                m_templateVaultProj_bld["UserId"] = frmOpen.Username;
            }
            if (!String.IsNullOrEmpty(frmOpen.Password))
            {
                m_templateVaultProj_bld["Password"] = frmOpen.Password;
            }
            if (frmOpen.Project != null)
            {
                m_templateVaultProj_bld["ProjectFolder"] = m_stemplateVaultProjServerPath;
            }
            else
            {
                Debug.Assert(false);
            }
            m_templateVaultProj_bld["MasterDbConnect"] = false;


            m_selectedTemplateProjFromDlg = true;
            sLocalProjPath = m_sTemplateProjPath;
            sVaultProj = m_stemplateVaultProjServerPath;
            return true;
        }

        /// <summary>
        /// Fast path: if the dialog picked the template and the box still shows the same server
        /// path, ignoring case, the stored values are kept. Otherwise the typed text is resolved
        /// through validateVaultTemplateFile, and a found project sets the template fields with
        /// project.xml under %TEMP%\&lt;name&gt;. Because validateVaultTemplateFile returns true
        /// with no project outside Vault browse mode, this method returns false in that case.
        /// </summary>
        private bool VerifyVaultTemplateProject()
        {
            if (m_selectedTemplateProjFromDlg
                && !String.IsNullOrEmpty(m_stemplateVaultProjServerPath)
                && String.Compare(m_stemplateVaultProjServerPath,
                m_editTemplateFile.Text.Trim(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }

            DocProject dProject = null;
            if (validateVaultTemplateFile(out dProject) && dProject != null)
            {
                m_stemplateVaultProjServerPath = dProject.ProjectFolder.Path;
                string tmpFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), dProject.Name);
                m_sTemplateProjPath = System.IO.Path.Combine(tmpFolder, "project.xml");
                m_sTemplateVaultProjName = dProject.Name;
                // With no builder yet, copies Server, Vault and UserId from the current login with
                // an empty password; with no login the builder stays null, yet the method still
                // returns true. An existing builder only gets its ProjectFolder updated, keeping
                // the dialog's credentials.
                if (m_templateVaultProj_bld == null)
                {
                    DocLogIn dlogin = Commands.VaultLogIn;
                    if (dlogin != null)
                    {
                        // extract some params from current vault logged in conn string
                        DbConnectionStringBuilder conStrBld = new DbConnectionStringBuilder();
                        conStrBld.ConnectionString = dlogin.ConnectionString;
                        m_templateVaultProj_bld = new DbConnectionStringBuilder();
                        m_templateVaultProj_bld["Server"] = (string)conStrBld["Server"];
                        m_templateVaultProj_bld["Vault"] = (string)conStrBld["Vault"];
                        m_templateVaultProj_bld["UserId"] = (string)conStrBld["UserId"];
                        m_templateVaultProj_bld["Password"] = string.Empty;
                        m_templateVaultProj_bld["ProjectFolder"] = m_stemplateVaultProjServerPath;
                        m_templateVaultProj_bld["MasterDbConnect"] = false;
                    }
                }
                else
                {
                    m_templateVaultProj_bld["ProjectFolder"] = m_stemplateVaultProjServerPath;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks only in Vault mode with browse ticked and a server, returning true with no
        /// project otherwise. The text must be non-empty, start with the root folder name
        /// (case-sensitive), have no invalid path characters, and after backslashes become slashes
        /// be the root itself or start with root + "/". It must then equal some project's folder
        /// path, ignoring case. Example: with root "$", "$\Projects\P1" becomes "$/Projects/P1" and
        /// must match a project folder exactly.
        /// </summary>
        private bool validateVaultTemplateFile(out DocProject dProject)
        {
            string templateProject = m_editTemplateFile.Text.Trim();

            dProject = null;

            if (m_vaultBasedProject && m_browseVaultPrjCB.Checked && m_docsrv != null)
            {
                if (String.IsNullOrEmpty(templateProject)
                    || !templateProject.StartsWith(m_docsrv.RootFolderName, StringComparison.Ordinal))
                {
                    MessageBox.Show(LocalResources.IDS_ERR_EMPTY_VAULT_TEMPLATE_PROJECT,
                        LocalResources.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    m_editTemplateFile.SelectAll();
                    m_editTemplateFile.Focus();
                    return false;
                }

                if (!String.IsNullOrEmpty(templateProject))
                {
                    char[] specChar = System.IO.Path.GetInvalidPathChars();
                    if (templateProject.IndexOfAny(specChar) != -1)
                    {
                        MessageBox.Show(LocalResources.IDS_ERR_PROJECT_PATH_INVALID,
                            LocalResources.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        m_editTemplateFile.SelectAll();
                        m_editTemplateFile.Focus();
                        return false;
                    }
                }

                templateProject = templateProject.Replace("\\", "/");
                if (String.Compare(templateProject,
                    m_docsrv.RootFolderName, StringComparison.OrdinalIgnoreCase) != 0
                    && !templateProject.StartsWith(m_docsrv.RootFolderName + "/",
                    StringComparison.Ordinal))
                    // it is not the project itself and project folder so it is not a valid vault folder
                {
                    MessageBox.Show(LocalResources.IDS_ERR_INVALID_VAULT_TEMPLATE_PROJECT,
                        LocalResources.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    m_editTemplateFile.SelectAll();
                    m_editTemplateFile.Focus();
                    return false;
                }

                // A linear search; the first project whose folder path matches wins.
                DocProject[] projects = m_docsrv.GetDocProjects();

                if (projects != null && projects.Length > 0)
                {
                    foreach (DocProject project in projects)
                    {
                        if (String.Compare(project.ProjectFolder.Path,
                            templateProject, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            dProject = project;
                            return true;
                        }
                    }
                }

                if (dProject == null)
                {
                    MessageBox.Show(LocalResources.IDS_ERR_INVALID_VAULT_TEMPLATE_PROJECT,
                        LocalResources.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    m_editTemplateFile.SelectAll();
                    m_editTemplateFile.Focus();
                    // Resets the cursor, which callers may have set to a wait cursor before the
                    // server query.
                    Cursor = Cursors.Default;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Cloud counterpart of validateVaultTemplateFile, active only when m_cloudBasedProject,
        /// browse and a server are all present; otherwise it returns true with no project. It
        /// matches the typed text against project names rather than folder paths, ignoring case,
        /// and on a match fills the template fields using the ProjectId and a
        /// %TEMP%\&lt;name&gt;\project.xml path. It sets neither the connection builder nor the
        /// dialog flag.
        /// </summary>
        private bool VerifyA360TemplateProject(out DocProject dProject)
        {
            string templateProject = m_editTemplateFile.Text.Trim();

            dProject = null;

            if (m_cloudBasedProject && m_browseVaultPrjCB.Checked && m_docsrv != null)
            {
                if (String.IsNullOrEmpty(templateProject))
                {
                    MessageBox.Show(LocalResources.IDS_ERR_EMPTY_VAULT_TEMPLATE_PROJECT,
                        LocalResources.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    m_editTemplateFile.SelectAll();
                    m_editTemplateFile.Focus();
                    return false;
                }

                DocProject[] projects = m_docsrv.GetDocProjects();

                if (projects != null && projects.Length > 0)
                {
                    foreach (DocProject project in projects)
                    {
                        // First project whose name matches wins.
                        if (String.Compare(project.Name,
                            templateProject, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            dProject = project;
                            m_stemplateVaultProjServerPath = project.ProjectId;
                            string tmpFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), project.Name);
                            m_sTemplateProjPath = System.IO.Path.Combine(tmpFolder, "project.xml");
                            m_sTemplateVaultProjName = project.Name;
                            return true;
                        }
                    }
                }

                if (dProject == null)
                {
                    MessageBox.Show(LocalResources.IDS_ERR_INVALID_VAULT_TEMPLATE_PROJECT,
                        LocalResources.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    m_editTemplateFile.SelectAll();
                    m_editTemplateFile.Focus();
                    Cursor = Cursors.Default;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only when the Vault assemblies are absent: it finds the child control under the pointer
        /// on the page and, if that control is disabled, shows its tooltip at the control's centre.
        /// currentToolTipControl stops the same tip from being shown again on every mouse move.
        /// </summary>
        private void pageWelcome_MouseMove(object sender, MouseEventArgs e)
        {
            if (!CheckVault.bVaultDllsExists)
            {
                Control cControl = pageWelcome.GetChildAtPoint(e.Location);
                if (cControl != null)
                {
                    if (!cControl.Enabled && currentToolTipControl == null)
                    {
                        string toolTipMessage = toolTip.GetToolTip(cControl);
                        toolTip.Show(toolTipMessage, cControl, cControl.Width / 2, cControl.Height / 2);
                        currentToolTipControl = cControl;
                    }
                }
                else
                {
                    // The pointer is over no child, so any shown tip is hidden and tracking
                    // resets, allowing the next disabled control to show its tip.
                    if (currentToolTipControl != null)
                    {
                        toolTip.Hide(currentToolTipControl);
                    }
                    currentToolTipControl = null;
                }
            }
        }

        /// <summary>
        /// Clears the template box on every toggle, because a file path, a Vault folder and a cloud
        /// project name are not interchangeable. In browse mode the label asks for a Vault folder
        /// in Vault mode and for a cloud project otherwise.
        /// </summary>
        private void checboxBrowseFromVault_CheckedChanged(object sender, EventArgs e)
        {
            m_editTemplateFile.Clear();
            if (m_browseVaultPrjCB.Checked)
            {
                if (m_vaultBasedProject)
                {
                    m_ProjectXMLLbl.Text = LocalResources.IDS_LBL_SELECT_VAULT_TEMPLATE_PROJ;
                }
                else
                {
                    m_ProjectXMLLbl.Text = LocalResources.IDS_A360_PROJECT_LBL;
                }
            }
            else
            {
                m_ProjectXMLLbl.Text = LocalResources.IDS_LBL_SELECT_TEMPLATE_PROJECT_FILE;
            }

        }

        private void m_linkHelpChoose_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {

            // Opens the help topic for this wizard's database settings page by its topic id.
            HelpClass.InvokeHelp("PROJECTSETUPWIZARD_DATABASESETTINGS");
        }

        /// <summary>
        /// Releases the components container that holds designer-created items such as the tooltip,
        /// then lets the form dispose itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}

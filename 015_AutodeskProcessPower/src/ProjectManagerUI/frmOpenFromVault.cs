/*
 * Lets the user pick a project from a document server, either a Vault server or a cloud service,
 * and settle the local workspace folder it will use. The constructor signs in through a server
 * factory. SetProperties then stores the connection settings, builds the list columns and fills
 * the list, and it must run before the list holds anything. Selecting a row looks the project up
 * in the mapping file or builds a default folder path. Open validates that path unless an existing
 * local folder was found, and closing the form signs out. A hosted search box filters the rows,
 * and owner drawing shows the matched part of each project name in bold.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.ProjectManager;
using OpenFileDialog = Autodesk.AutoCAD.Windows.OpenFileDialog;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public partial class frmOpenFromVault : Form
    {
        string m_connectionString = string.Empty;
        /// <summary>
        /// Connection defaults, kept until SetProperties replaces them. They feed the server label
        /// and the mapping-file lookups, which match on server, database, folder path and user.
        /// </summary>
        string m_strServer = "Localhost";
        string m_strVaultDatabase = "Vault";
        string m_UserName = "Administrator";
        string m_Password = string.Empty;
        bool m_bLocalLoginInfo = true; //By default Local login Info is true.
        /// <summary>
        /// Signed-in server session. It is assigned only after SignIn succeeds, so it stays null
        /// when sign-in failed, and the list then stays empty.
        /// </summary>
        DocumentServer m_docserver = null;
        DocLogIn m_logIn = null;
        string m_servertype;
        /// <summary>
        /// Projects currently listed, after cloaked folders and the search filter are removed. Each
        /// list row's Tag is an index into this array, so the array and the rows must be rebuilt
        /// together.
        /// </summary>
        DocProject[] m_projects;
        ServerProjectMappingFile m_prjmappingFile = null;
        /// <summary>
        /// Mapping record from the last lookup for a selected project, exposed through
        /// ServerPrjMap; null when the lookup found nothing.
        /// </summary>
        ServerProjectMapping m_prjws = null;
        bool m_bDownLoadAtTempLocation = false;
        /// <summary>
        /// Set when the selected project already has a mapping whose local folder exists;
        /// OnOpenProject then skips workspace validation.
        /// </summary>
        bool m_bLocalPrjFound = false;
        bool m_bSelectMode = false;
        SearchControl m_searchCtrl = null;
        /// <summary>
        /// Current search text. Null or empty means no filtering, and every cell is drawn the
        /// default way.
        /// </summary>
        string m_filter = null;
        /// <summary>
        /// Minimum column widths, one entry per column, chosen in PopulateProjectList: one entry
        /// for a cloud service, four otherwise.
        /// </summary>
        int[] MinColumnWidths = null;
        /// <summary>
        /// Column last clicked for sorting. Starting at -1 means the first click on any column
        /// sorts it ascending.
        /// </summary>
        int m_bSortColumn = -1;
        /// <summary>
        /// Signs in straight away, but leaves the list empty until SetProperties is called. When
        /// bOpenVaultPrj is false, the workspace path controls are hidden and the link is shown
        /// instead.
        /// </summary>
        public frmOpenFromVault(string servertype, DocLogIn login, ServerProjectMappingFile prjmapping, bool bOpenVaultPrj = true)
        {
            this.InitializeComponent();
            // Must follow InitializeComponent, because it places the search control into the
            // searchHost created there.
            this.ExtraInitialization();
            this.m_textBoxLocalWS.Text = string.Empty;
            this.m_servertype = servertype;
            this.m_logIn = login;
            this.m_prjmappingFile = prjmapping;  
            // LogIn swallows failures, so a failed sign-in only shows up later as an empty project
            // list.
            LogIn();
            this.m_listViewProjects.MultiSelect = false;
            this.m_listViewProjects.FullRowSelect = true;
            this.m_listViewProjects.HideSelection = false;
            if (!bOpenVaultPrj)
            {
                m_textBoxLocalWS.Hide();
                m_labelLocalWS.Hide();
                this.m_btnChange.Hide();
                this.m_A360ProjLink.Show();
                this.m_bDownLoadAtTempLocation = false; 
            }
            else
            {
                m_textBoxLocalWS.Show();
                m_labelLocalWS.Show();
                this.m_btnChange.Show();
                this.m_A360ProjLink.Hide();
                this.m_bDownLoadAtTempLocation = false;
            }

        }

        /// <summary>
        /// Hosts a WPF search box inside the ElementHost and turns on owner drawing so that matches
        /// can be drawn bold. With OwnerDraw set, both the header and the cell handlers are needed;
        /// the header handler simply asks for default drawing.
        /// </summary>
        private void ExtraInitialization()
        {
            m_searchCtrl = new SearchControl();
            m_searchCtrl.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            m_searchCtrl.Width = 138;
            searchHost.Child = m_searchCtrl;
            m_searchCtrl.SearchTextChanged += M_searchCtrl_SearchTextChanged;
            m_listViewProjects.OwnerDraw = true;
            m_listViewProjects.DrawColumnHeader += M_listViewProjects_DrawColumnHeader;
            m_listViewProjects.DrawSubItem += M_listViewProjects_DrawSubItem;
        }

        private void M_listViewProjects_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }

        /// <summary>
        /// Custom drawing applies only to the name cell, and only when a filter is set and occurs
        /// in the name. It draws the background, then the text in three runs: the part before the
        /// match in the normal font, the match in bold, then the rest. Each run starts at the
        /// measured width of the runs before it. Example: name "PlantA" with filter "ant" gives idx
        /// 2, so it draws "Pl", then bold "ant", then "A". Every other case falls back to default
        /// drawing.
        /// </summary>
        private void M_listViewProjects_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            if (string.IsNullOrEmpty(m_filter))
            {
                e.DrawDefault = true;
                return;
            }
            var listItem = e.Item;
            if (listItem is null)
                return;
            var subItem = e.SubItem;
            if (subItem is null)
                return;
            var subItems = listItem.SubItems;
            if (subItems is null || subItems.Count<= 0)
                return;
            // Description, date and path cells are drawn normally even when they contain the
            // filter text.
            if (subItem != subItems[0])
            {
                e.DrawDefault = true;
                return;
            }
            string text = subItem.Text;
            int idx = text.IndexOf(m_filter, StringComparison.InvariantCultureIgnoreCase);
            if(idx<0)
            {
                e.DrawDefault = true;
                return;
            }
            e.DrawBackground();
            // Once the cell is drawn by hand, the default selection highlight is not painted, so
            // selected rows get a fixed blue fill here.
            if(e.Item.Selected)
                e.Graphics.FillRectangle(new System.Drawing.SolidBrush(
                    System.Drawing.Color.FromArgb(0, 123, 214)), e.Bounds);
            System.Drawing.PointF pt = new System.Drawing.PointF(e.Bounds.Location.X, e.Bounds.Location.Y);
            System.Drawing.SolidBrush foreBrush = new System.Drawing.SolidBrush(subItem.ForeColor);
            string before = text.Substring(0, idx);
            if (!string.IsNullOrEmpty(before))
            {
                e.Graphics.DrawString(before, subItem.Font, foreBrush, pt);
                var size1 = e.Graphics.MeasureString(before, subItem.Font);
                pt.X += size1.Width;
            }
            // Takes the characters from the name itself, so the bold run keeps the name's own
            // casing rather than the filter's casing.
            string middle = text.Substring(idx, m_filter.Length);
            var boldFont = new System.Drawing.Font(subItem.Font, System.Drawing.FontStyle.Bold);
            e.Graphics.DrawString(middle, boldFont, foreBrush, pt);
            var size2 = e.Graphics.MeasureString(middle, boldFont);
            pt.X += size2.Width;
            string after = text.Substring(idx + m_filter.Length);
            if (!string.IsNullOrEmpty(after))
            {
                e.Graphics.DrawString(after, subItem.Font, foreBrush, pt);
            }
        }

        /// <summary>
        /// Ignores events whose sender is not a WPF TextBox. Otherwise it rebuilds the list, which
        /// asks the server for projects again on every text change.
        /// </summary>
        private void M_searchCtrl_SearchTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            var tb = sender as System.Windows.Controls.TextBox;
            if (tb is null)
                return;
            m_filter = tb.Text;
            UpdateProjectList();
        }

        /// <summary>
        /// Decides between the cloud and the Vault behaviour for labels, columns, mapping lookups,
        /// default folders and window width.
        /// </summary>
        private bool IsCloudService
        {
            get
            {
                return Commands.IsCloudService(m_servertype);
            }
        }

        /// <summary>
        /// The setter acts only on true: it retitles the dialog, records the mode and disables the
        /// workspace path controls. The selection handler reads the flag so those controls stay
        /// disabled.
        /// </summary>
        public bool SelectProjectMode
        {
            get
            { return m_bSelectMode; }
            set
            {
                if (value)
                {
                    Text = LocalResources.IDS_VAULT_SELECT_PROJECT;
                    m_bSelectMode = value;
                    if (!m_bSelectMode)
                    {
                        this.m_btnChange.Enabled = true;
                        m_textBoxLocalWS.Enabled = true;
                    }
                    else
                    {
                        this.m_btnChange.Enabled = false;
                        m_textBoxLocalWS.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns PopulateProjectList's result, which is false if building the list threw. Each
        /// call adds columns again, so calling it more than once would append duplicate columns.
        /// </summary>
        public bool SetProperties(string server, string vaultDatabase, string userName, string password, bool bLocalLoginInfo)
        {
            m_strServer = server;
            m_strVaultDatabase = vaultDatabase;
            m_UserName = userName;
            m_Password = password;
            m_bLocalLoginInfo = bLocalLoginInfo;
            if (IsCloudService)
            {
                m_labelServer.Text = LocalResources.IDS_A360_PLANT_PROJECTS_LBL;
            }
            else
            {
                m_labelServer.Text = string.Format(LocalResources.IDS_OFV_DLG_SERVER_LABEL_FMT, m_strServer);
            }
            return PopulateProjectList();
        }

        public string VaultServer
        {
            get { return m_strServer; }
        }

        public string VaultDatabase
        {
            get { return m_strVaultDatabase; }
        }

        public string Username
        {
            get { return m_UserName; }
        }

        public string Password
        {
            get { return m_Password; }
        }
        public ServerProjectMapping ServerPrjMap
        {
            get { return m_prjws; }
        }

        /// <summary>
        /// Reads the text box, so it returns either the auto-filled path or whatever the user
        /// typed.
        /// </summary>
        public string LocalWSPath
        {
            get { return m_textBoxLocalWS.Text; }
        }


        /// <summary>
        /// Maps the selected row back to m_projects through the index held in its Tag. This stays
        /// valid after sorting, because sorting moves rows but not their Tags.
        /// </summary>
        public DocProject Project
        {
            get
            {
                if (m_listViewProjects.SelectedIndices.Count == 0)
                {
                    return null;
                }

                int projectIndex = (int)m_listViewProjects.SelectedItems[0].Tag;
                return m_projects[projectIndex];
            }
        }

        /// <summary>
        /// Closes with OK without the selection and path checks that OnOpenProject performs.
        /// </summary>
        void buttonOk_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Fetches every project, drops those whose folder is cloaked, applies the search filter,
        /// and adds one row per project. Each row holds the name, description, formatted last
        /// check-in and folder path, and its Tag is the project's index in m_projects.
        /// </summary>
        void UpdateProjectList()
        {
            if (m_listViewProjects is null)
                return;
            if (m_listViewProjects.Items.Count > 0)
                m_listViewProjects.Items.Clear();
            m_listViewProjects.BeginUpdate();
            // Removing the sorter while rows are added avoids re-sorting on each Add. The sorter
            // restored afterwards always sorts the name column in the current direction.
            m_listViewProjects.ListViewItemSorter = null;

            if (m_docserver != null)
            {
                var projs = new List<DocProject>();
                var prjs = m_docserver.GetDocProjects();
                foreach (var p in prjs)
                {
                    var item = p.ProjectFolder as DocItem;
                    if(!item.IsCloaked)
                        projs.Add(p);
                }
                projs = FilterProjects(projs);
                m_projects = projs?.ToArray();
                // The counter matches positions in m_projects, because the rows and the array come
                // from the same list in the same order.
                int prjIndex = 0;
                projs?.ForEach(p =>
                {
                    ListViewItem lvi = new ListViewItem(new string[] { p.Name, p.Description, string.Format(LocalResources.IDS_OFV_DLG_LAST_MODIFIED_BY_FMT, p.CheckedInTime, p.CheckedInBy), p.ProjectFolder.Path });

                    lvi.Tag = prjIndex++;
                    m_listViewProjects.Items.Add(lvi);
                });
            }
            m_listViewProjects.ListViewItemSorter = new ListViewItemComparer(0, m_listViewProjects.Sorting);
            m_listViewProjects.Sort();
            m_listViewProjects.EndUpdate();
            // An empty list disables Open and the path controls. Otherwise the first row after
            // sorting is selected, which raises SelectedIndexChanged and fills in the workspace
            // path.
            if (m_listViewProjects.Items.Count < 1)
            {
                m_btnOpen.Enabled = false; 
                this.m_btnChange.Enabled = false;
                m_textBoxLocalWS.Enabled = false;
            }
            else
            {
                m_btnOpen.Enabled = true;
                m_listViewProjects.Items[0].Selected = true;
            } 
            // Sizes the columns to their content, then raises each to its minimum and stretches
            // the last column.
            m_listViewProjects.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            SizeLastColumn(this.m_listViewProjects);
        }

        /// <summary>
        /// Returns the input unchanged when it is null or empty, or when no filter is set.
        /// Otherwise it keeps the projects whose name DoesMatch accepts.
        /// </summary>
        List<DocProject> FilterProjects(List<DocProject> prjs)
        {
            if (prjs is null || prjs.Count <= 0 || string.IsNullOrEmpty(m_filter))
                return prjs;
            var renum = prjs.Where(p => PrjMgrBaseUsrCtrl.DoesMatch(m_filter, p.Name));
            return renum?.ToList();
        }

        /// <summary>
        /// A cloud service gets only the name column. A server type equal to "Vault", ignoring
        /// case, also gets description, last-modified and folder-path columns. Any exception is
        /// passed to Utils.AssertOnException and turns into a false result.
        /// </summary>
        private bool PopulateProjectList()
        {
            try
            {
                if (IsCloudService)
                {
                    m_labelServer.Text = LocalResources.IDS_A360_PLANT_PROJECTS_LBL;
                    MinColumnWidths = new int[] { 100 };
                }
                else
                {
                    m_labelServer.Text = string.Format(LocalResources.IDS_OFV_DLG_SERVER_LABEL_FMT, m_strServer);
                    MinColumnWidths = new int[] { 100, 220, 220, 220 };
                }

                this.m_listViewProjects.View = View.Details;
                // Column widths come from MinColumnWidths by position, so entry i belongs to
                // column i.
                this.m_listViewProjects.Columns.Add(LocalResources.IDS_OFV_DLG_PROJECT_NAME, MinColumnWidths[0], HorizontalAlignment.Left);
                if (string.Compare(this.m_servertype, "Vault", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    this.m_listViewProjects.Columns.Add(LocalResources.IDS_OFV_DLG_PRJ_DESC, MinColumnWidths[1], HorizontalAlignment.Left);
                    this.m_listViewProjects.Columns.Add(LocalResources.IDS_OFV_DLG_LAST_MODIFIED, MinColumnWidths[2], HorizontalAlignment.Left);
                    this.m_listViewProjects.Columns.Add(LocalResources.IDS_OFV_DLG_VAULT_FOLDER_PATH, MinColumnWidths[3], HorizontalAlignment.Left);
                }
                UpdateProjectList();
            }
            catch (System.Exception e)
            {
                Utils.AssertOnException(e, true, true, false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates the server through the factory registered for m_servertype and signs in with the
        /// constructor's login. Exceptions are swallowed. The null check means it signs in at most
        /// once.
        /// </summary>
        private void LogIn()
        {
            if (m_docserver == null)
            {
                try
                {
                    DocumentServer docserver = PnPDocumentServerFactoryRegistry.GetFactory(m_servertype).CreateInstance();
                    string connectionOptions = null;
                    connectionOptions = "MasterDbConnect=false";
                    docserver.SignIn(m_logIn, connectionOptions);
                    // Stored only after SignIn returns, so a failed sign-in leaves no session for
                    // FormClosed to sign out.
                    m_docserver = docserver;
                }
                catch
                {
                }
            }
        }


        /// <summary>
        /// Pairs with LogIn. Clearing the field stops a second close from signing out again.
        /// </summary>
        private void frmOpenFromVault_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (m_docserver != null)
            {
                m_docserver.SignOut();
                m_docserver = null;
            }
        }

        private void m_listViewProjects_DoubleClick(object sender, EventArgs e)
        {
            OnOpenProject();
        }

        private void m_btnOpen_Click(object sender, EventArgs e)
        {
            OnOpenProject();
        }

        /// <summary>
        /// Requires a selected row. Unless the selected project already has an existing local
        /// folder, the path in the text box must also pass validation. A failure sets DialogResult
        /// to None, which cancels the close the Open button's designer DialogResult would cause.
        /// </summary>
        private void OnOpenProject()
        {
            if (m_listViewProjects.SelectedIndices.Count < 1)
            {
                MessageBox.Show(this, LocalResources.IDS_OFV_DLG_ERR_NONE_SELECTED, LocalResources.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                m_listViewProjects.Focus();
                this.DialogResult = DialogResult.None;
                return;
            }

            if (!m_bLocalPrjFound)
            {
                // validate local workspace path    
                string sPath = LocalWSPath;
                if (!ValidateLocalWorkspacePath(sPath))
                {
                    this.DialogResult = DialogResult.None;
                    return;
                }
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Cancels every drag-resize by keeping the current width, so widths change only through
        /// AutoResizeColumns and SizeLastColumn.
        /// </summary>
        private void m_listViewProjects_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
            if (e.ColumnIndex < 0)
            {
                return;
            }
            e.Cancel = true;
            e.NewWidth = this.m_listViewProjects.Columns[e.ColumnIndex].Width;
        } 

        private void m_listViewProjects_Resize(object sender, EventArgs e)
        {
            SizeLastColumn(m_listViewProjects);
        }

        /// <summary>
        /// Resolves the workspace path for the new selection. It first looks the project up in the
        /// mapping file: by project ids for a cloud service, or by server, database, folder path
        /// and user for Vault. If the mapped folder exists, that folder is used. Otherwise a
        /// default path is built, and the path controls are enabled only for that default and only
        /// outside select mode.
        /// </summary>
        private void m_listViewProjects_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_listViewProjects.SelectedIndices.Count < 1)
            {
                return;
            }
            // Reset on each selection, so a found folder and disabled controls never carry over
            // from the previous row.
            m_bLocalPrjFound = false;
            DocProject prj = this.Project;

            m_btnChange.Enabled = false;
            m_textBoxLocalWS.Enabled = false;

            if (prj != null)
            {
                if (m_prjmappingFile != null)
                {
                    if (IsCloudService)
                    {
                        m_prjws = m_prjmappingFile.FindByServer(prj.ProjectId, "P360", prj.Id);

                    }
                    else
                    {
                        m_prjws = m_prjmappingFile.FindByServer(VaultServer, VaultDatabase, prj.ProjectFolder.Path, Username);
                    }

                    if (m_prjws != null && Directory.Exists(m_prjws.LocalPath))
                    {
                        m_bLocalPrjFound = true;
                        m_textBoxLocalWS.Text = m_prjws.LocalPath;
                        m_bDownLoadAtTempLocation = false;
                    }
                }
            }

            if (!m_bLocalPrjFound && !m_bDownLoadAtTempLocation)
            {
                string sfolderpath = string.Empty;
                // The folder path gets backslashes and its first two characters removed. Example:
                // "$/Projects/Plant1" becomes "$\Projects\Plant1", then "Projects\Plant1". A cloud
                // service uses the project name instead.
                string vfolderpath = prj.ProjectFolder.Path;
                vfolderpath = vfolderpath.Replace("/", "\\");

                string projectFolder = string.Empty;
                if (vfolderpath.Length > 2)
                {
                    projectFolder = vfolderpath.Substring(2);
                }
                if (IsCloudService)
                {
                    projectFolder = prj.Name;
                    if (Commands.P360EnforceWorkingFolder)
                    {
                        sfolderpath = Commands.P360WorkingFolder.Trim();
                        sfolderpath = Path.Combine(sfolderpath, projectFolder);
                    }
                }
                // A working folder required by the server is checked after the cloud setting, so
                // when both apply, the server's folder wins. In either case the project folder is
                // appended.
                if (m_docserver.IsWorkingFolderEnforced)
                {
                    sfolderpath = m_docserver.RequiredWorkingFolder.Trim();
                    sfolderpath = Path.Combine(sfolderpath, projectFolder);
                }

                // The default base is used only when no working folder is enforced: the shared
                // default location for a cloud service, or the default folder under Documents
                // otherwise.
                if (string.IsNullOrEmpty(sfolderpath))
                {
                    string sDocumentFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                    if (IsCloudService)
                    {
                        sfolderpath = ServerProjectMappingFile.DefaultLocalWorkspaceLocation;
                    }
                    else
                        sfolderpath = Path.Combine(sDocumentFolder, LocalResources.IDS_VAULT_DEFAULT_FOLDER);
                    sfolderpath = Path.Combine(sfolderpath, projectFolder);


                    if (m_prjmappingFile != null && !IsCloudService)
                    {
                        ServerProjectMapping prjWS = m_prjmappingFile.FindByServer(VaultServer, VaultDatabase, prj.ProjectFolder.Path);

                        if (prjWS != null && System.IO.Directory.Exists(prjWS.LocalPath))
                        {
                            string temp = Username;
                            temp = temp.Replace("\\", "_");
                            sfolderpath = Path.Combine(sDocumentFolder, LocalResources.IDS_VAULT_DEFAULT_FOLDER + " (" + temp + ")", projectFolder);
                        }
                        else
                        {
                            prjWS = m_prjmappingFile.FindByServer(VaultDatabase, prj.ProjectFolder.Path);
                            if (prjWS != null && System.IO.Directory.Exists(prjWS.LocalPath))
                            {
                                string temp = VaultServer;
                                temp = temp.Replace("\\", "_");
                                sfolderpath = Path.Combine(sDocumentFolder, LocalResources.IDS_VAULT_DEFAULT_FOLDER + " (" + temp + ")", projectFolder);
                            }

                        }
                    }

                    if (!m_bSelectMode)
                    {
                        this.m_btnChange.Enabled = true;
                        m_textBoxLocalWS.Enabled = true;
                    }
                    else
                    {
                        this.m_btnChange.Enabled = false;
                        m_textBoxLocalWS.Enabled = false;
                    }
                }
                m_textBoxLocalWS.Text = sfolderpath;
            }

            // For a temporary download, GetDirectoryName drops only the trailing separator of the
            // temp path, so the project name goes directly under the temp folder. If the temp path
            // is empty, the folder of the default mapping file is used instead.
            if (m_bDownLoadAtTempLocation)
            {
                string sfolderpath = System.IO.Path.GetTempPath();
                if (!string.IsNullOrEmpty(sfolderpath))
                {
                    string sdirectory = Path.GetDirectoryName(sfolderpath);
                    m_textBoxLocalWS.Text = Path.Combine(sdirectory, prj.Name);
                }
                else
                {
                    if (this.m_prjmappingFile != null)
                    {
                        string sMappingfilePath = ServerProjectMappingFile.DefaultMappingFile;
                        if (sMappingfilePath != null && sMappingfilePath != string.Empty)
                        {
                            string sdirectory = Path.GetDirectoryName(sMappingfilePath);
                            m_textBoxLocalWS.Text = Path.Combine(sdirectory, prj.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A click on a new column sorts it ascending; a repeated click on the same column flips
        /// the direction. A new comparer is built each time because it captures both the column and
        /// the direction.
        /// </summary>
        private void m_listViewProjects_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (e.Column != this.m_bSortColumn)
            {
                this.m_bSortColumn = e.Column;
                this.m_listViewProjects.Sorting = SortOrder.Ascending;
            }
            else
            {
                if (this.m_listViewProjects.Sorting == SortOrder.Ascending)
                    this.m_listViewProjects.Sorting = SortOrder.Descending;
                else
                    this.m_listViewProjects.Sorting = SortOrder.Ascending;

            }
            this.m_listViewProjects.ListViewItemSorter = new ListViewItemComparer(e.Column, this.m_listViewProjects.Sorting);

            this.m_listViewProjects.BeginUpdate();
            this.m_listViewProjects.Sort();
            this.m_listViewProjects.EndUpdate();
        }

        /// <summary>
        /// Repeats the folder dialog until the user cancels, which leaves the text unchanged, or
        /// until the chosen folder plus the project name passes validation. After a rejected
        /// choice, the dialog reopens at that rejected path.
        /// </summary>
        private void m_btnChange_Click(object sender, EventArgs e)
        {
            string strDefaultPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), LocalResources.IDS_VAULT_DEFAULT_FOLDER);

            for (;;)
            {
                OpenFileDialog.OpenFileDialogFlags flags = (OpenFileDialog.OpenFileDialogFlags)2960;
                OpenFileDialog dlg = new OpenFileDialog(LocalResources.IDS_BROWSE_FOLDER_DIALOG_TITLE, strDefaultPath, string.Empty, "PnPDrawingsFolder", flags);

                DialogResult res = dlg.ShowDialog();
                if (res != DialogResult.OK)
                    return;
                strDefaultPath = System.IO.Path.GetFullPath(dlg.Filename);
                strDefaultPath = Path.Combine(strDefaultPath, this.Project.Name);


                // validate local workspace path    
                if (ValidateLocalWorkspacePath(strDefaultPath))
                {
                    m_textBoxLocalWS.Text = strDefaultPath;
                    break;
                }
            }
        }

        private void frmOpenFromVault_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            HelpHookup.InvokeHelp("PlantVaultOpenProjectDialog");
        }

        /// <summary>
        /// The loop indexes columns by MinColumnWidths, so the list needs at least as many columns
        /// as that array has entries. The method returns early while the list has no columns. A
        /// width of -2 tells WinForms to size the last column to its header, which also stretches
        /// it over the remaining width.
        /// </summary>
        private void SizeLastColumn(ListView lv)
        {
            if (lv != null && lv.Columns != null && lv.Columns.Count > 0)
            {
                for (int i = 0; i < MinColumnWidths.Length; i++)
                {
                    if (lv.Columns[i].Width < MinColumnWidths[i])
                    {
                        lv.Columns[i].Width = MinColumnWidths[i];
                    }
                }

                lv.Columns[lv.Columns.Count - 1].Width = -2;
            }
        }

        /// <summary>
        /// Checks the path in order: not empty, no invalid path characters, and on a local drive
        /// unless the user accepts a shared network drive. If the folder exists it must be empty; a
        /// folder that does not exist passes. Each failure shows a message and returns false, and
        /// any exception is reported as an invalid folder name.
        /// </summary>
        private bool ValidateLocalWorkspacePath(string sPath)
        {
            try
            {
                if (string.IsNullOrEmpty(sPath))
                {
                    string strErrMsg = LocalResources.IDS_ERR_INVALID_FOLDER_NAME;
                    MessageBox.Show(this, strErrMsg, LocalResources.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                char[] invalidCharList = Path.GetInvalidPathChars();
                if (sPath.IndexOfAny(invalidCharList) != -1)
                {
                    string strErrMsg = LocalResources.IDS_PS_PROJECT_PATH_INVALID + "\\ / : * ? \" < > |";
                    MessageBox.Show(strErrMsg, LocalResources.IDS_PS_DLG_CAPTION_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
                DirectoryInfo directoryInfo = new DirectoryInfo(sPath);
                bool local = Utils.IsLocalDirectory(directoryInfo);
                if (!local)
                {
                    TaskDialogs.TaskDialogResult result = TaskDialogs.AllowSharedNetworkDriveForVaultWorspace(this, sPath);
                    if (result != TaskDialogs.TaskDialogResult.Yes)
                    {
                        string strErrMsg = LocalResources.IDS_WRN_SPECIFY_LOCAL_PATH;
                        MessageBox.Show(this, strErrMsg, LocalResources.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }

                // Ensure that the directory is empty on the first time workspace access,
                // this is required by the Vault to solve potential directory conflicts.
                if (Directory.Exists(sPath) && Directory.EnumerateFileSystemEntries(sPath).Any())
                {
                    string strErrMsg = string.Format(LocalResources.IDS_VAULT_PRJ_OPEN_FIRSTTIME_ERR1, sPath);
                    MessageBox.Show(this, strErrMsg, LocalResources.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            catch
            {
                string strErrMsg = LocalResources.IDS_ERR_INVALID_FOLDER_NAME;
                MessageBox.Show(this, strErrMsg, LocalResources.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens the help topic only on a left click; a click raised without mouse arguments is
        /// ignored.
        /// </summary>
        private void m_A360ProjectLink_click(object sender, EventArgs e)
        {
            var me = e as MouseEventArgs;
            if (me is not null)
            {
                if (me.Button == MouseButtons.Left)
                {
                    PnPProjectSetup.HelpClass.InvokeHelp("intro_pip");
                }
            }
        }

        /// <summary>
        /// Keeps the designer height and sets the width from the column layout: narrow for the
        /// single cloud column, wide for the four Vault columns. The minimum width is set three
        /// pixels below the starting width.
        /// </summary>
        private void frmOpenFromVault_Load(object sender, EventArgs e)
        {
            if(IsCloudService)
            {
                MinimumSize = new System.Drawing.Size(476, Height);
                Width = 479;
                Size = new System.Drawing.Size(Width, Height);
            }
            else
            {
                MinimumSize = new System.Drawing.Size(926, Height);
                Width = 929;
            }
                
        }
    }
}

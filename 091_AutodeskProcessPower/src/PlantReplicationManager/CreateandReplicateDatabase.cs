/*
 * A Windows Forms dialog that collects SQL Server connection settings for a master database and a
 * client database, plus a replication interval, and returns them as PnPDatabaseLink objects
 * through its properties. The parameterless constructor opens it in create mode. The other
 * constructor fills both groups from existing links and locks the server and database-name fields.
 * Drop-downs list SQL Server instances found on the network and, for the master, the databases
 * whose names end in _pnId; the master name chosen is copied into the client name field. Test
 * buttons open a short-lived connection with the entered settings and report the result in a
 * message box, and in create mode the client test also rejects a client name that already exists.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PlantReplicationManager
{
    public class CreateAndReplicateDatabase : Form
    {
        private IContainer components;
        private GroupBox groupBoxMaster;
        private Button btnTestMaster;
        private TextBox txtBoxPasswordMaster;
        private TextBox txtUserNameMaster;
        private ComboBox cmbBoxDbPrefixMaster;
        private ComboBox cmbSQLServerMaster;
        private Label label4;
        private Label label3;
        private CheckBox chkAutheticationMaster;
        private Label label2;
        private Label label1;
        private GroupBox groupBoxClient;
        private Label label6;
        private Label label5;
        private CheckBox chkBoxAuthenticationClient;
        private TextBox txtBoxDbPrefixClient;
        private ComboBox cmbSQLServerClient;
        private TextBox txtBoxPasswordClient;
        private TextBox txtBoxUserNameClient;
        private Label label8;
        private Label label7;
        private Button btnTestClient;
        private Label label9;
        private TextBox textBoxInterval;
        private Label label10;
        private Button btnCreate;
        private Button btnCancel;
        /// <summary>
        /// Set by the constructors: true for a new replication, false when editing existing links.
        /// Only btnTestClient_Click reads it, to decide whether to check that the client database
        /// does not already exist.
        /// </summary>
        private bool m_bCreateMode = true;

        /// <summary>
        /// Create mode: the interval defaults to 1 and all fields stay editable.
        /// UpdateAuthenticationStatus and ResizeControls run after InitializeComponent because they
        /// use the controls the designer code creates.
        /// </summary>
        public CreateAndReplicateDatabase()
        {
            InitializeComponent();
            m_bCreateMode = true;
            textBoxInterval.Text = "1";
            UpdateAuthenticationStatus();
            ResizeControls();
        }

        /// <summary>
        /// Edit mode: the link setters fill and lock the server and database-name fields, so they
        /// must run after InitializeComponent. UpdateAuthenticationStatus then matches the
        /// credential boxes to the checkbox states the setters restored.
        /// </summary>
        public CreateAndReplicateDatabase(PnPDatabaseLink master, PnPDatabaseLink client, int frequency)
        {
            InitializeComponent();
            m_bCreateMode = false;
            MasterDbLink = master;
            ClientDbLink = client;
            textBoxInterval.Text = frequency.ToString();
            UpdateAuthenticationStatus();
            ResizeControls();
        }

        /// <summary>
        /// Each get builds a new link from the current control values, so edits made in the form
        /// show up in the next read.
        /// </summary>
        public PnPDatabaseLink MasterDbLink
        {
            get
            {
                PnPDatabaseLink link = new PnPDatabaseLink();
                link.DatabaseEngine = PnPDatabase.MsSQLEngineClass;

                link.Add(PlantDatabaseReplicationManager.DataSource, cmbSQLServerMaster.Text);
                link.Add(PlantDatabaseReplicationManager.InitialCatalog, cmbBoxDbPrefixMaster.Text);
                // The checkbox value is stored as a bool, which the setter later casts back with
                // (bool).
                link.Add(PlantDatabaseReplicationManager.IntegratedSecurity, chkAutheticationMaster.Checked);

                // User name and password are added only for SQL authentication; with integrated
                // security the link carries no credentials.
                if (!chkAutheticationMaster.Checked)
                {
                    link.Add(PlantDatabaseReplicationManager.UserId, txtUserNameMaster.Text);
                    link.Add(PlantDatabaseReplicationManager.Password, txtBoxPasswordMaster.Text);
                }
                return link;
            }
            set
            {
                // DataSource and InitialCatalog are read without a Contains check, unlike the
                // optional keys below.
                cmbSQLServerMaster.Text = value[PlantDatabaseReplicationManager.DataSource].Value as string;
                var dbName = value[PlantDatabaseReplicationManager.InitialCatalog].Value as string;
                // The field shows the name without its suffix. If StripSuffix yields null or
                // empty, the full stored name is shown instead of an empty field.
                var stripName = PlantDatabaseReplicationManager.StripSuffix(dbName);
                if (string.IsNullOrEmpty(stripName))
                {
                    stripName = dbName;
                }
                cmbBoxDbPrefixMaster.Text = stripName;

                if (value.Contains(PlantDatabaseReplicationManager.UserId))
                {
                    txtUserNameMaster.Text = value[PlantDatabaseReplicationManager.UserId].Value as string;
                }
                if (value.Contains(PlantDatabaseReplicationManager.Password))
                {
                    txtBoxPasswordMaster.Text = value[PlantDatabaseReplicationManager.Password].Value as string;
                }
                if (value.Contains(PlantDatabaseReplicationManager.IntegratedSecurity))
                {
                    // Setting Checked raises CheckedChanged when the value changes, which re-runs
                    // UpdateAuthenticationStatus.
                    chkAutheticationMaster.Checked = (bool) value[PlantDatabaseReplicationManager.IntegratedSecurity].Value;
                }

                // Only the server and database-name fields are locked; credentials and the
                // authentication mode remain editable.
                cmbSQLServerMaster.Enabled = false;
                cmbBoxDbPrefixMaster.Enabled = false;
            }
        }

        /// <summary>
        /// Parses the interval box, and any text that is not an int, such as "abc" or an empty box,
        /// yields 1. Values that do parse are returned unchanged, so "0" gives 0.
        /// </summary>
        public int Frequency
        {
            get
            {
                int ret = 1;
                if (int.TryParse(textBoxInterval.Text, out ret))
                {
                    return ret;
                }
                return 1;
            }
        }
        /// <summary>
        /// Mirrors MasterDbLink, but the client database name comes from a plain text box rather
        /// than a drop-down.
        /// </summary>
        public PnPDatabaseLink ClientDbLink
        {
            get
            {
                PnPDatabaseLink link = new PnPDatabaseLink();
                link.DatabaseEngine = PnPDatabase.MsSQLEngineClass;

                link.Add(PlantDatabaseReplicationManager.DataSource, cmbSQLServerClient.Text);
                link.Add(PlantDatabaseReplicationManager.InitialCatalog, txtBoxDbPrefixClient.Text);
                link.Add(PlantDatabaseReplicationManager.IntegratedSecurity, chkBoxAuthenticationClient.Checked);

                if (!chkBoxAuthenticationClient.Checked)
                {
                    link.Add(PlantDatabaseReplicationManager.UserId, txtBoxUserNameClient.Text);
                    link.Add(PlantDatabaseReplicationManager.Password, txtBoxPasswordClient.Text);
                }

                return link;
            }
            set
            {
                cmbSQLServerClient.Text = value[PlantDatabaseReplicationManager.DataSource].Value as string;
                var dbName = value[PlantDatabaseReplicationManager.InitialCatalog].Value as string;
                var stripName = PlantDatabaseReplicationManager.StripSuffix(dbName);
                if (string.IsNullOrEmpty(stripName))
                {
                    stripName = dbName;
                }

                txtBoxDbPrefixClient.Text = stripName;
                if (value.Contains(PlantDatabaseReplicationManager.UserId))
                {
                    txtBoxUserNameClient.Text = value[PlantDatabaseReplicationManager.UserId].Value as string;
                }
                if (value.Contains(PlantDatabaseReplicationManager.Password))
                {
                    txtBoxPasswordClient.Text = value[PlantDatabaseReplicationManager.Password].Value as string;
                }
                if (value.Contains(PlantDatabaseReplicationManager.IntegratedSecurity))
                {
                    chkBoxAuthenticationClient.Checked = (bool) value[PlantDatabaseReplicationManager.IntegratedSecurity].Value;
                }

                // Same locking as the master setter: server and name are fixed, and credentials
                // stay editable.
                cmbSQLServerClient.Enabled = false;
                txtBoxDbPrefixClient.Enabled = false;
            }
        }

        /// <summary>
        /// Credential boxes are enabled only while the matching integrated-security checkbox is
        /// clear. Both groups are refreshed on every call, whichever checkbox changed.
        /// </summary>
        private void UpdateAuthenticationStatus()
        {
            txtUserNameMaster.Enabled = !chkAutheticationMaster.Checked;
            txtBoxPasswordMaster.Enabled = !chkAutheticationMaster.Checked;
            txtBoxUserNameClient.Enabled = !chkBoxAuthenticationClient.Checked;
            txtBoxPasswordClient.Enabled = !chkBoxAuthenticationClient.Checked;
        }


        /// <summary>
        /// Lists visible SQL Server instances as names ready for a connection string. A default
        /// instance gives just the server name, and a named one gives server\instance, so server
        /// SRV1 with instance SQLEXPRESS becomes SRV1\SQLEXPRESS.
        /// </summary>
        private StringCollection GetSQLServerInstances()
        {
            var sqlSources = new StringCollection();
            DataTable instance = SqlDataSourceEnumerator.Instance.GetDataSources();
            foreach (DataRow row in instance.Rows)
            {
                var serverName = row["ServerName"].ToString();
                var instanceName = row["InstanceName"].ToString();
                if (string.IsNullOrEmpty(instanceName))
                {
                    sqlSources.Add(serverName);
                }
                else
                {
                    sqlSources.Add(serverName + "\\" + instanceName);
                }
            }
            return sqlSources;
        }

        /// <summary>
        /// Returns the master database names with their _pnId suffix removed, for the master name
        /// drop-down. Any failure to connect or query is swallowed and returns whatever was
        /// collected, which may be an empty list.
        /// </summary>
        private StringCollection GetSQLServerDatabases(string dataSource, bool winAuth, string username, string password)
        {
            StringCollection dbList = new StringCollection();

            try
            {
                using (SqlConnection sqlConnection = Connect(cmbSQLServerMaster.Text,
                    chkAutheticationMaster.Checked,
                    txtUserNameMaster.Text,
                    txtBoxPasswordMaster.Text))
                {
                    // In LIKE, [_] matches a literal underscore rather than any single character,
                    // so only names ending in _pnId are returned, sorted by name.
                    using (var sqlCommand = new SqlCommand("select name from sys.databases where name like '%[_]pnId' order by name", sqlConnection))
                    {
                        using (SqlDataReader rdr = sqlCommand.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                var db = rdr.GetString(0);
                                // The suffix is located in an upper-cased copy, so its case does
                                // not matter: "Plant1_PnId" becomes "PLANT1_PNID", the index is 6,
                                // and Substring(0, 6) returns "Plant1".
                                dbList.Add(db.Substring(0, db.ToUpper().IndexOf("_PNID")));
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            return dbList;
        }

        /// <summary>
        /// Builds a connection string from the arguments and returns a connection that is already
        /// open; the caller owns it and must dispose it. Open throws on a bad server or bad
        /// credentials, and the 10-second ConnectTimeout limits how long a login attempt waits.
        /// </summary>
        private SqlConnection Connect(string dataSource, bool winAuth, string username, string password)
        {
            var sqlBuilder = new SqlConnectionStringBuilder();
            sqlBuilder.DataSource = dataSource;
            sqlBuilder.IntegratedSecurity = winAuth;
            sqlBuilder.ConnectTimeout = 10;
            // User ID and password are set only for SQL authentication, so integrated logins send
            // no credentials.
            if (!sqlBuilder.IntegratedSecurity)
            {
                sqlBuilder.IntegratedSecurity = false;
                sqlBuilder.UserID = username;
                sqlBuilder.Password = password;
            }

            SqlConnection sqlConnection = new SqlConnection(sqlBuilder.ConnectionString);
            sqlConnection.Open();

            return sqlConnection;
        }

        /// <summary>
        /// Succeeds if a connection opens, and the empty using block disposes it at once.
        /// sMsgReturn is written only on failure and carries the exception message for display.
        /// </summary>
        private bool TestSQLServerConnection(string dataSource, bool winAuth, string username, string password, ref string sMsgReturn)
        {
            bool bConnectSucess = true;
            try
            {
                using (Connect(dataSource,winAuth, username, password))
                {
                }
            }
            catch (Exception exp)
            {
                sMsgReturn = exp.Message;                
                bConnectSucess = false;
            }
            return bConnectSucess;
        }

        /// <summary>
        /// Splits the form width between the two group boxes and stretches each input to 20 pixels
        /// short of its group's right edge. With a form width of 800 and a master Left of 12, the
        /// master width is 400 - 12 - 20 = 368, and the client box starts at 12 + 368 + 10 = 390
        /// with the same width. Test buttons are right-aligned to the password boxes, so those
        /// widths must be set first.
        /// </summary>
        private void ResizeControls()
        {
            groupBoxMaster.Width = Width / 2 - groupBoxMaster.Left - 20;
            groupBoxClient.Left = groupBoxMaster.Right + 10;
            groupBoxClient.Width = groupBoxMaster.Width;
            cmbSQLServerMaster.Width = groupBoxMaster.Width - cmbSQLServerMaster.Left - 20;
            cmbBoxDbPrefixMaster.Width = groupBoxMaster.Width - cmbBoxDbPrefixMaster.Left - 20;
            txtUserNameMaster.Width = groupBoxMaster.Width - txtUserNameMaster.Left - 20;
            txtBoxPasswordMaster.Width = groupBoxMaster.Width - txtBoxPasswordMaster.Left - 20;
            btnTestMaster.Left = txtBoxPasswordMaster.Right - btnTestMaster.Width;
            cmbSQLServerClient.Width = groupBoxClient.Width - cmbSQLServerClient.Left - 20;
            txtBoxDbPrefixClient.Width = groupBoxClient.Width - txtBoxDbPrefixClient.Left - 20;
            txtBoxUserNameClient.Width = groupBoxClient.Width - txtBoxUserNameClient.Left - 20;
            txtBoxPasswordClient.Width = groupBoxClient.Width - txtBoxPasswordClient.Left - 20;
            btnTestClient.Left = txtBoxPasswordClient.Right - btnTestClient.Width;
        }
        #region Event Handlers

        /// <summary>
        /// The instance list is fetched only while DataSource is null, so after one success the
        /// enumeration is not repeated. A failure leaves DataSource null, and the next drop-down
        /// tries again.
        /// </summary>
        private void cmbSQLServerMaster_DropDown(object sender, EventArgs e)
        {
            if (cmbSQLServerMaster.DataSource == null)
            {
                try
                {
                    cmbSQLServerMaster.DataSource = GetSQLServerInstances();
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Same one-time instance lookup, for the client server list.
        /// </summary>
        private void cmbSQLServerClient_DropDown(object sender, EventArgs e)
        {
            if (cmbSQLServerClient.DataSource == null)
            {
                try
                {
                    cmbSQLServerClient.DataSource = GetSQLServerInstances();
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Unlike the server lists, the database list is queried again on every drop-down.
        /// </summary>
        private void cmbBoxDbPrefixMaster_DropDown(object sender, EventArgs e)
        {
            try
            {
                cmbBoxDbPrefixMaster.DataSource = GetSQLServerDatabases(cmbSQLServerMaster.Text,
                    chkAutheticationMaster.Checked,
                    txtUserNameMaster.Text,
                    txtBoxPasswordMaster.Text);
            }
            catch
            { }
        }

        /// <summary>
        /// Reports the result of TestSQLServerConnection for the master settings and adds the
        /// exception text on failure.
        /// </summary>
        private void btnTestMaster_Click(object sender, EventArgs e)
        {
            string sMsgReturn = string.Empty;
            if (TestSQLServerConnection(cmbSQLServerMaster.Text, 
                chkAutheticationMaster.Checked,
                txtUserNameMaster.Text,
                txtBoxPasswordMaster.Text,
                ref sMsgReturn))
            {
                MessageBox.Show(ManagerResources.ConnectionSuccessful, ManagerResources.ConnectionTest);
            }
            else
            {
                MessageBox.Show(ManagerResources.ConnectionFailed + Environment.NewLine + sMsgReturn, ManagerResources.ConnectionTest);
            }
        }

        /// <summary>
        /// Copies a picked master name into the client name, so both default to the same database
        /// name. The index check ignores changes that leave nothing selected.
        /// </summary>
        private void cmbBoxDbPrefixMaster_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbBoxDbPrefixMaster.SelectedIndex >= 0)
            {
                txtBoxDbPrefixClient.Text = cmbBoxDbPrefixMaster.Text;
            }
        }

        /// <summary>
        /// Connects with the client settings, and in create mode also counts the databases named
        /// after the client prefix plus _PnId. connectSuccessful tells the catch block which stage
        /// failed. While it is false, the failure was the connection and its message is shown. Once
        /// it is true, any exception, including the deliberate one for a non-zero count, is
        /// reported as DatabaseExists.
        /// </summary>
        private void btnTestClient_Click(object sender, EventArgs e)
        {
            var dbList = new StringCollection();
            var connectSuccessful = false;
            try
            {
                using (SqlConnection sqlConnection = Connect(cmbSQLServerClient.Text, 
                    chkBoxAuthenticationClient.Checked,
                    txtBoxUserNameClient.Text,
                    txtBoxPasswordClient.Text))
                {

                    connectSuccessful = true;

                    if (m_bCreateMode)
                    {
                        var query = "select count (*) from sys.databases where name like @pattern";
                        using (var sqlCommand = new SqlCommand(query, sqlConnection))
                        {                            
                            // The pattern is passed as a command parameter rather than
                            // concatenated into the SQL text.
                            sqlCommand.Parameters.AddWithValue("@pattern", txtBoxDbPrefixClient.Text + "_PnId");
                            var count = (int) sqlCommand.ExecuteScalar();
                            if (count != 0)
                            {
                                // Throwing here jumps to the catch while connectSuccessful is
                                // true, which selects the DatabaseExists message.
                                throw new Exception();
                            }
                        }
                    }
                    
                }
                 MessageBox.Show(ManagerResources.ConnectionSuccessful, ManagerResources.ConnectionTest);    
            }
            catch (Exception exp)
            {
                if (!connectSuccessful)
                {
                    MessageBox.Show(ManagerResources.ConnectionFailed + Environment.NewLine + exp.Message, ManagerResources.ConnectionTest);
                }
                else
                {
                    MessageBox.Show(ManagerResources.DatabaseExists, ManagerResources.ConnectionTest);
                }
            }
        }

        private void chkAutheticationMaster_CheckedChanged(object sender, EventArgs e)
        {
            UpdateAuthenticationStatus();
        }

        private void chkBoxAuthenticationClient_CheckedChanged(object sender, EventArgs e)
        {
            UpdateAuthenticationStatus();
        }

        /// <summary>
        /// A new master server makes the database list, and the client name copied from it, out of
        /// date, so both are cleared.
        /// </summary>
        private void cmbSQLServerMaster_SelectedIndexChanged(object sender, EventArgs e)
        {
            cmbBoxDbPrefixMaster.DataSource = null;
            txtBoxDbPrefixClient.Text = string.Empty;
        }

        /// <summary>
        /// Covers names typed rather than picked: the client name is synced when focus leaves the
        /// box.
        /// </summary>
        private void cmbBoxDbPrefixMaster_Leave(object sender, EventArgs e)
        {
            txtBoxDbPrefixClient.Text = cmbBoxDbPrefixMaster.Text;
        }

        /// <summary>
        /// Re-runs the layout math on each resize; the constructors call it once for the initial
        /// size.
        /// </summary>
        private void CreateAndReplicateDatabase_Resize(object sender, EventArgs e)
        {
            ResizeControls();
        }
        #endregion

        /// <summary>
        /// Disposes the designer's component container, if there is one, before the base form
        /// releases its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateAndReplicateDatabase));
            this.groupBoxMaster = new System.Windows.Forms.GroupBox();
            this.btnTestMaster = new System.Windows.Forms.Button();
            this.txtBoxPasswordMaster = new System.Windows.Forms.TextBox();
            this.txtUserNameMaster = new System.Windows.Forms.TextBox();
            this.cmbBoxDbPrefixMaster = new System.Windows.Forms.ComboBox();
            this.cmbSQLServerMaster = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.chkAutheticationMaster = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBoxClient = new System.Windows.Forms.GroupBox();
            this.btnTestClient = new System.Windows.Forms.Button();
            this.txtBoxDbPrefixClient = new System.Windows.Forms.TextBox();
            this.cmbSQLServerClient = new System.Windows.Forms.ComboBox();
            this.txtBoxPasswordClient = new System.Windows.Forms.TextBox();
            this.txtBoxUserNameClient = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.chkBoxAuthenticationClient = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.textBoxInterval = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.btnCreate = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBoxMaster.SuspendLayout();
            this.groupBoxClient.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxMaster
            // 
            this.groupBoxMaster.Controls.Add(this.btnTestMaster);
            this.groupBoxMaster.Controls.Add(this.txtBoxPasswordMaster);
            this.groupBoxMaster.Controls.Add(this.txtUserNameMaster);
            this.groupBoxMaster.Controls.Add(this.cmbBoxDbPrefixMaster);
            this.groupBoxMaster.Controls.Add(this.cmbSQLServerMaster);
            this.groupBoxMaster.Controls.Add(this.label4);
            this.groupBoxMaster.Controls.Add(this.label3);
            this.groupBoxMaster.Controls.Add(this.chkAutheticationMaster);
            this.groupBoxMaster.Controls.Add(this.label2);
            this.groupBoxMaster.Controls.Add(this.label1);
            resources.ApplyResources(this.groupBoxMaster, "groupBoxMaster");
            this.groupBoxMaster.Name = "groupBoxMaster";
            this.groupBoxMaster.TabStop = false;
            // 
            // btnTestMaster
            // 
            resources.ApplyResources(this.btnTestMaster, "btnTestMaster");
            this.btnTestMaster.Name = "btnTestMaster";
            this.btnTestMaster.UseVisualStyleBackColor = true;
            this.btnTestMaster.Click += new System.EventHandler(this.btnTestMaster_Click);
            // 
            // txtBoxPasswordMaster
            // 
            resources.ApplyResources(this.txtBoxPasswordMaster, "txtBoxPasswordMaster");
            this.txtBoxPasswordMaster.Name = "txtBoxPasswordMaster";
            // 
            // txtUserNameMaster
            // 
            resources.ApplyResources(this.txtUserNameMaster, "txtUserNameMaster");
            this.txtUserNameMaster.Name = "txtUserNameMaster";
            // 
            // cmbBoxDbPrefixMaster
            // 
            this.cmbBoxDbPrefixMaster.FormattingEnabled = true;
            resources.ApplyResources(this.cmbBoxDbPrefixMaster, "cmbBoxDbPrefixMaster");
            this.cmbBoxDbPrefixMaster.Name = "cmbBoxDbPrefixMaster";
            this.cmbBoxDbPrefixMaster.DropDown += new System.EventHandler(this.cmbBoxDbPrefixMaster_DropDown);
            this.cmbBoxDbPrefixMaster.SelectedIndexChanged += new System.EventHandler(this.cmbBoxDbPrefixMaster_SelectedIndexChanged);
            this.cmbBoxDbPrefixMaster.Leave += new System.EventHandler(this.cmbBoxDbPrefixMaster_Leave);
            // 
            // cmbSQLServerMaster
            // 
            this.cmbSQLServerMaster.FormattingEnabled = true;
            resources.ApplyResources(this.cmbSQLServerMaster, "cmbSQLServerMaster");
            this.cmbSQLServerMaster.Name = "cmbSQLServerMaster";
            this.cmbSQLServerMaster.DropDown += new System.EventHandler(this.cmbSQLServerMaster_DropDown);
            this.cmbSQLServerMaster.SelectedIndexChanged += new System.EventHandler(this.cmbSQLServerMaster_SelectedIndexChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // chkAutheticationMaster
            // 
            resources.ApplyResources(this.chkAutheticationMaster, "chkAutheticationMaster");
            this.chkAutheticationMaster.Name = "chkAutheticationMaster";
            this.chkAutheticationMaster.UseVisualStyleBackColor = true;
            this.chkAutheticationMaster.CheckedChanged += new System.EventHandler(this.chkAutheticationMaster_CheckedChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupBoxClient
            // 
            resources.ApplyResources(this.groupBoxClient, "groupBoxClient");
            this.groupBoxClient.Controls.Add(this.btnTestClient);
            this.groupBoxClient.Controls.Add(this.txtBoxDbPrefixClient);
            this.groupBoxClient.Controls.Add(this.cmbSQLServerClient);
            this.groupBoxClient.Controls.Add(this.txtBoxPasswordClient);
            this.groupBoxClient.Controls.Add(this.txtBoxUserNameClient);
            this.groupBoxClient.Controls.Add(this.label8);
            this.groupBoxClient.Controls.Add(this.label7);
            this.groupBoxClient.Controls.Add(this.chkBoxAuthenticationClient);
            this.groupBoxClient.Controls.Add(this.label6);
            this.groupBoxClient.Controls.Add(this.label5);
            this.groupBoxClient.Name = "groupBoxClient";
            this.groupBoxClient.TabStop = false;
            // 
            // btnTestClient
            // 
            resources.ApplyResources(this.btnTestClient, "btnTestClient");
            this.btnTestClient.Name = "btnTestClient";
            this.btnTestClient.UseVisualStyleBackColor = true;
            this.btnTestClient.Click += new System.EventHandler(this.btnTestClient_Click);
            // 
            // txtBoxDbPrefixClient
            // 
            resources.ApplyResources(this.txtBoxDbPrefixClient, "txtBoxDbPrefixClient");
            this.txtBoxDbPrefixClient.Name = "txtBoxDbPrefixClient";
            // 
            // cmbSQLServerClient
            // 
            this.cmbSQLServerClient.FormattingEnabled = true;
            resources.ApplyResources(this.cmbSQLServerClient, "cmbSQLServerClient");
            this.cmbSQLServerClient.Name = "cmbSQLServerClient";
            this.cmbSQLServerClient.DropDown += new System.EventHandler(this.cmbSQLServerClient_DropDown);
            // 
            // txtBoxPasswordClient
            // 
            resources.ApplyResources(this.txtBoxPasswordClient, "txtBoxPasswordClient");
            this.txtBoxPasswordClient.Name = "txtBoxPasswordClient";
            // 
            // txtBoxUserNameClient
            // 
            resources.ApplyResources(this.txtBoxUserNameClient, "txtBoxUserNameClient");
            this.txtBoxUserNameClient.Name = "txtBoxUserNameClient";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // chkBoxAuthenticationClient
            // 
            resources.ApplyResources(this.chkBoxAuthenticationClient, "chkBoxAuthenticationClient");
            this.chkBoxAuthenticationClient.Name = "chkBoxAuthenticationClient";
            this.chkBoxAuthenticationClient.UseVisualStyleBackColor = true;
            this.chkBoxAuthenticationClient.CheckedChanged += new System.EventHandler(this.chkBoxAuthenticationClient_CheckedChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // textBoxInterval
            // 
            resources.ApplyResources(this.textBoxInterval, "textBoxInterval");
            this.textBoxInterval.Name = "textBoxInterval";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // btnCreate
            // 
            resources.ApplyResources(this.btnCreate, "btnCreate");
            this.btnCreate.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnCreate.Name = "btnCreate";
            this.btnCreate.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // CreateAndReplicateDatabase
            // 
            this.AcceptButton = this.btnCreate;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnCreate);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.textBoxInterval);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.groupBoxClient);
            this.Controls.Add(this.groupBoxMaster);
            this.Name = "CreateAndReplicateDatabase";
            this.Resize += new System.EventHandler(this.CreateAndReplicateDatabase_Resize);
            this.groupBoxMaster.ResumeLayout(false);
            this.groupBoxMaster.PerformLayout();
            this.groupBoxClient.ResumeLayout(false);
            this.groupBoxClient.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }


        #endregion

    }
}

/*
 * A panel that edits a SQL Server link. It offers server and database boxes and a check box that
 * picks Windows authentication, which disables the user and password boxes. Reading DatabaseLink
 * builds a new link from the controls. Assigning one fills the controls, and the check box change
 * then updates which boxes are enabled.
 */
using System;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PlantReplicationManager
{
    /// <summary>
    /// Edits a SQL Server link: server, database, and Windows or SQL Server authentication.
    /// </summary>
    public class SqlServerConnectionParameters : UserControl, IConnectionParameters
    {
        private TextBox txtServer = new TextBox();
        private TextBox txtCatalog = new TextBox();
        private CheckBox chkIntegratedSecurity = new CheckBox();
        private TextBox txtUserId = new TextBox();
        private TextBox txtPassword = new TextBox();

        public SqlServerConnectionParameters()
        {
            TableLayoutPanel layout = new TableLayoutPanel();
            layout.Dock = DockStyle.Fill;
            layout.ColumnCount = 2;
            AddRow(layout, "Server:", txtServer);
            AddRow(layout, "Database:", txtCatalog);
            chkIntegratedSecurity.Text = "Windows authentication";
            // Windows authentication is the default. This runs before the handler is attached, so
            // no event updates the boxes here.
            chkIntegratedSecurity.Checked = true;
            chkIntegratedSecurity.CheckedChanged += (sender, e) => UpdateAuthentication();
            // An empty label fills the first column, so the check box lines up under the text
            // boxes.
            AddRow(layout, string.Empty, chkIntegratedSecurity);
            AddRow(layout, "User name:", txtUserId);
            txtPassword.UseSystemPasswordChar = true;
            AddRow(layout, "Password:", txtPassword);
            this.Controls.Add(layout);
            this.Dock = DockStyle.Fill;
            // This explicit call is needed because the check box was set before its handler
            // existed, so the user and password boxes start disabled.
            UpdateAuthentication();
        }

        public bool CheckDbExistance { get; set; }

        public PnPDatabaseLink DatabaseLink
        {
            get
            {
                PnPDatabaseLink link = new PnPDatabaseLink();
                link.DatabaseEngine = PnPDatabase.MsSQLEngineClass;
                link.Add(PlantDatabaseReplicationManager.DataSource, txtServer.Text);
                link.Add(PlantDatabaseReplicationManager.InitialCatalog, txtCatalog.Text);
                // The flag is stored as a boolean rather than as text.
                link.Add(PlantDatabaseReplicationManager.IntegratedSecurity, chkIntegratedSecurity.Checked);
                // User name and password are stored only for SQL Server authentication.
                if (!chkIntegratedSecurity.Checked)
                {
                    link.Add(PlantDatabaseReplicationManager.UserId, txtUserId.Text);
                    link.Add(PlantDatabaseReplicationManager.Password, txtPassword.Text);
                }
                return link;
            }
            set
            {
                txtServer.Text = value.GetParameter(PlantDatabaseReplicationManager.DataSource) as string;
                txtCatalog.Text = value.GetParameter(PlantDatabaseReplicationManager.InitialCatalog) as string;
                // A link without the flag counts as Windows authentication. Changing Checked here
                // raises CheckedChanged, which updates the enabled boxes.
                chkIntegratedSecurity.Checked = Convert.ToBoolean(value.GetParameter(PlantDatabaseReplicationManager.IntegratedSecurity) ?? true);
                txtUserId.Text = value.GetParameter(PlantDatabaseReplicationManager.UserId) as string;
                txtPassword.Text = value.GetParameter(PlantDatabaseReplicationManager.Password) as string;
            }
        }

        /// <summary>
        /// Keeps the credential boxes editable only while SQL Server authentication is chosen.
        /// </summary>
        private void UpdateAuthentication()
        {
            txtUserId.Enabled = !chkIntegratedSecurity.Checked;
            txtPassword.Enabled = !chkIntegratedSecurity.Checked;
        }

        /// <summary>
        /// In a two-column table, the label takes the next free cell and the control the one after,
        /// so each call fills one row.
        /// </summary>
        internal static void AddRow(TableLayoutPanel layout, string label, Control control)
        {
            layout.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            control.Dock = DockStyle.Fill;
            layout.Controls.Add(control);
        }
    }
}

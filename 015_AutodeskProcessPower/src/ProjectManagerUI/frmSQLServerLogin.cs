/*
 * Collects a SQL Server user name and password and merges them into a connection string supplied
 * beforehand. The ConnectionString setter parses that string into a DbConnectionStringBuilder and
 * prefills the user name. The getter writes the typed credentials back, turns integrated security
 * off and keeps every other key from the original string.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Asks the SQL Server login (user name and password) of a project whose connection does not use Windows
    /// authentication; on OK ConnectionString carries them (User ID, Password).
    /// </summary>
    public class frmSQLServerLogin : Form
    {
        private readonly Label m_labelProject = new Label { AutoSize = true };
        private readonly TextBox m_tbUser = new TextBox { Width = 220 };
        private readonly TextBox m_tbPassword = new TextBox { Width = 220, UseSystemPasswordChar = true };
        /// <summary>
        /// Holds the keys from the last ConnectionString set; each read of ConnectionString
        /// overwrites only the three login keys in it.
        /// </summary>
        private readonly DbConnectionStringBuilder m_connection = new DbConnectionStringBuilder();

        public frmSQLServerLogin()
        {
            Text = "SQL Server Login";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            // Controls fill the two columns row by row: the project label across both, then the
            // label and box pairs, then OK and Cancel.
            var layout = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill };
            layout.Controls.Add(m_labelProject);
            layout.SetColumnSpan(m_labelProject, 2);
            layout.Controls.Add(new Label { Text = "User name:", AutoSize = true });
            layout.Controls.Add(m_tbUser);
            layout.Controls.Add(new Label { Text = "Password:", AutoSize = true });
            layout.Controls.Add(m_tbPassword);
            // Both buttons close through DialogResult alone, so an empty user name or password
            // still returns OK.
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            layout.Controls.Add(ok);
            layout.Controls.Add(cancel);
            Controls.Add(layout);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string ProjectName
        {
            get { return m_labelProject.Text; }
            set { m_labelProject.Text = value; }
        }

        public string ConnectionString
        {
            get
            {
                m_connection["User ID"] = m_tbUser.Text;
                m_connection["Password"] = m_tbPassword.Text;
                // Forced to false so a string that asked for Windows authentication uses the typed
                // SQL login instead.
                m_connection["Integrated Security"] = false;
                return m_connection.ConnectionString;
            }
            set
            {
                m_connection.ConnectionString = value;
                // Only the user name is shown again; the password box is not filled from the
                // string.
                m_tbUser.Text = m_connection.ContainsKey("User ID") ? Convert.ToString(m_connection["User ID"]) : string.Empty;
            }
        }
    }
}

/*
 * A modal Windows Forms dialog that shows a read-only project name and collects a SQL Server user
 * name and password. Clicking sign-in trims both fields, then validates the user name before the
 * password: each must be non-empty, free of disallowed characters and at most 255 characters long.
 * On the first failure it shows an error box and focuses the field at fault, leaving the dialog
 * open. Only when both checks pass does it set DialogResult to OK, which closes the dialog. Layout
 * and text come from the form's resources through InitializeComponent.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Autodesk.ProcessPower.PnPUtilMgd;

namespace Autodesk.ProcessPower.ProjectManager.Internal
{
    public class frmSqlServerSignIn : System.Windows.Forms.Form
    {
        public frmSqlServerSignIn(string sProjName) : base()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // The project name is for display only; the box is read-only and nothing reads it
            // back.
            m_textBox_ProjName.Text = sProjName;
        }

        #region Public properties
        /// <summary>
        /// Username that should appear in the username field. Should not
        /// be null.
        /// </summary>
        public string Username
        {
            // The getter trims, so "  sa " typed by the user comes back as "sa".
            get { return m_textBox_username.Text.Trim(); }
            set
            {
                // A null value is ignored rather than clearing the field.
                if (value != null)
                {
                    m_textBox_username.Text = value;
                }
            }
        }

        /// <summary>
        /// Password that should appear in the password field. Should not be
        /// null.
        /// </summary>
        public string Password
        {
            get { return m_textBox_pwd.Text.Trim(); }
            set
            {
                // As with Username, a null value leaves the current text unchanged.
                if (value != null)
                {
                    m_textBox_pwd.Text = value;
                }
            }
        }
        #endregion

        #region Form event handlers

        private void m_btnCancel_Click(object sender, System.EventArgs e)
        {
            // Closing a modal form with no result set makes ShowDialog return Cancel.
            Close();
        }

        /// <summary>
        /// DialogResult stays unset on any failure, so the dialog stays open and the user can
        /// correct the field. Because the user name is checked first, each click shows at most one
        /// error box.
        /// </summary>
        private void m_btnSignin_Click(object sender, System.EventArgs e)
        {
            string sUserName = m_textBox_username.Text.Trim();
            if (!ValidateUserName(sUserName))
            {
                return;
            }
            string sPassword = m_textBox_pwd.Text.Trim();
            if (!ValidatePassword(sPassword))
            {
                return;
            }
            // Assigning DialogResult on a modal form closes it, and ShowDialog returns OK.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Should validate user name field according to SQL Server rules.
        /// </summary>
        /// <param name="sUserName"></param>
        /// <returns></returns>
        private bool ValidateUserName(string sUserName)
        {
            // The input is already trimmed, so whitespace-only input counts as empty here.
            if (sUserName == string.Empty)
            {
                MessageBox.Show(SqlServerSignInResources.IDS_USERNAME_EMPTY, SqlServerSignInResources.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                m_textBox_username.SelectAll();
                m_textBox_username.Focus();
                return false;
            }
            // CheckForInvalidCharacters shows its own message, so this branch only selects and
            // focuses the field.
            bool bIsValid = CheckForInvalidCharacters(sUserName, FieldType.eUserName,
                                               SqlServerSignInResources.IDS_USERNAME_HAS_INVALID_CHAR, true);
            if (!bIsValid)
            {
                m_textBox_username.SelectAll();
                m_textBox_username.Focus();
                return false;
            }
            // The limit applies after trimming: 255 characters pass, 256 fail.
            if (sUserName.Length > 255)
            {
                MessageBox.Show(SqlServerSignInResources.IDS_USERNAME_IS_TOO_LONG, SqlServerSignInResources.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                m_textBox_username.SelectAll();
                m_textBox_username.Focus();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Should validate password field according to SQL Server rules.
        /// </summary>
        /// <param name="sPassword"></param>
        /// <returns></returns>
        private bool ValidatePassword(string sPassword)
        {
            if (sPassword == string.Empty)
            {
                MessageBox.Show(SqlServerSignInResources.IDS_PASSWORD_EMPTY, SqlServerSignInResources.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                m_textBox_pwd.SelectAll();
                m_textBox_pwd.Focus();
                return false;
            }
            bool bIsValid = CheckForInvalidCharacters(sPassword, FieldType.ePwd,
                                               SqlServerSignInResources.IDS_PWD_HAS_INVALID_CHAR, true);
            if (!bIsValid)
            {
                m_textBox_pwd.SelectAll();
                m_textBox_pwd.Focus();
                return false;
            }
            if (sPassword.Length > 255)
            {
                MessageBox.Show(SqlServerSignInResources.IDS_PWD_TOO_LONG, SqlServerSignInResources.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                m_textBox_pwd.SelectAll();
                m_textBox_pwd.Focus();
                return false;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Selects which set of characters CheckForInvalidCharacters rejects.
        /// </summary>
        public enum FieldType : int{eUserName=0,ePwd=1,eDatabase=2};
        /// <summary>
        /// Checks whether the string passed contains any invalid characters as specified by SQL Server.
        /// </summary>
        /// <param name="sInputName">string to be validated</param>
        /// <param name="type">type of string - UserName, password or Database</param>
        /// <param name="sErrTxt">Error text to display</param>
        /// <param name="bShowMsg">whether to display error message or not</param>
        /// <returns></returns>
        private bool CheckForInvalidCharacters(string sInputName, FieldType type, string sErrTxt, bool bShowMsg)
        {
            // Null or empty input passes, so both callers test for empty before calling this.
            bool bReturn = true;
            if (string.IsNullOrEmpty(sInputName))
            {
                return bReturn;
            }

            // There are three sets: the platform's invalid file-name characters, a lone '=' for
            // database names, and a fixed list for user names.
            char[] invalidFileChars = Path.GetInvalidFileNameChars();
            char[] invalidDBChars = '='.ToString().ToCharArray();
            char[] invalidTableAndColumnChars = "/:*?\"<>|".ToCharArray();

            if (type == FieldType.eDatabase)
            {
                // Database names fail on any invalid file-name character or '='.
                if (sInputName.IndexOfAny(invalidFileChars) != -1 || sInputName.IndexOfAny(invalidDBChars) != -1)
                {
                    if (bShowMsg)
                    {
                        // The appended suffix is a literal list shown to the user and is separate
                        // from the arrays, so changing one set also needs its message changed.
                        MessageBox.Show(sErrTxt + "\\ / : * ? \" < > | =", SqlServerSignInResources.IDS_PS_DLG_CAPTION_ERROR,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    bReturn = false;
                }
            }
            else if (type == FieldType.eUserName)
            {
                if (sInputName.IndexOfAny(invalidTableAndColumnChars) != -1)
                {
                    if (bShowMsg)
                    {
                        MessageBox.Show(sErrTxt + "/ : * ? \" < > |", SqlServerSignInResources.IDS_PS_DLG_CAPTION_ERROR,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    bReturn = false;
                }
            }
            else if (type == FieldType.ePwd && (sInputName.IndexOfAny(invalidFileChars) != -1))
            {
                // Passwords are checked against the invalid file-name characters, which include
                // backslash, unlike user names.
                if (bShowMsg)
                {
                    MessageBox.Show(sErrTxt + "\\ / : * ? \" < > |", SqlServerSignInResources.IDS_PS_DLG_CAPTION_ERROR,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                bReturn = false;
            }

            return bReturn;
        }
        #region INSTANCE MEMBERS AND WINDOWS CODE

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components field is never assigned in InitializeComponent, so the null check is
            // required before disposing it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private IContainer components;
        private Label m_label_username;
        private TextBox m_textBox_username;
        private Label m_label_pwd;
        private TextBox m_textBox_pwd;
        private Button m_btnCancel;
        private Button m_btnSignin;
        private TextBox m_textBox_ProjName;
        private Label m_label_projName;

        /// <summary>
        /// Control text and positions come from the form's resources through ApplyResources.
        /// AcceptButton makes Enter run the sign-in handler. CancelButton together with the Cancel
        /// button's DialogResult makes Escape close the dialog with Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager
                resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSqlServerSignIn));
            this.m_label_username = new System.Windows.Forms.Label();
            this.m_textBox_username = new System.Windows.Forms.TextBox();
            this.m_label_pwd = new System.Windows.Forms.Label();
            this.m_textBox_pwd = new System.Windows.Forms.TextBox();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_btnSignin = new System.Windows.Forms.Button();
            this.m_textBox_ProjName = new System.Windows.Forms.TextBox();
            this.m_label_projName = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_label_username
            // 
            resources.ApplyResources(this.m_label_username, "m_label_username");
            this.m_label_username.Name = "m_label_username";
            // 
            // m_textBox_username
            // 
            resources.ApplyResources(this.m_textBox_username, "m_textBox_username");
            this.m_textBox_username.Name = "m_textBox_username";
            // 
            // m_label_pwd
            // 
            resources.ApplyResources(this.m_label_pwd, "m_label_pwd");
            this.m_label_pwd.Name = "m_label_pwd";
            // 
            // m_textBox_pwd
            // 
            resources.ApplyResources(this.m_textBox_pwd, "m_textBox_pwd");
            this.m_textBox_pwd.Name = "m_textBox_pwd";
            // 
            // m_btnCancel
            // 
            resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
            // 
            // m_btnSignin
            // 
            resources.ApplyResources(this.m_btnSignin, "m_btnSignin");
            this.m_btnSignin.Name = "m_btnSignin";
            this.m_btnSignin.UseVisualStyleBackColor = true;
            this.m_btnSignin.Click += new System.EventHandler(this.m_btnSignin_Click);
            // 
            // m_textBox_ProjName
            // 
            resources.ApplyResources(this.m_textBox_ProjName, "m_textBox_ProjName");
            this.m_textBox_ProjName.Name = "m_textBox_ProjName";
            this.m_textBox_ProjName.ReadOnly = true;
            // 
            // m_label_projName
            // 
            resources.ApplyResources(this.m_label_projName, "m_label_projName");
            this.m_label_projName.Name = "m_label_projName";
            // 
            // frmSqlServerSignIn
            // 
            this.AcceptButton = this.m_btnSignin;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_btnCancel;
            this.Controls.Add(this.m_textBox_ProjName);
            this.Controls.Add(this.m_label_projName);
            this.Controls.Add(this.m_btnSignin);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_textBox_pwd);
            this.Controls.Add(this.m_label_pwd);
            this.Controls.Add(this.m_textBox_username);
            this.Controls.Add(this.m_label_username);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSqlServerSignIn";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #endregion
    }
}

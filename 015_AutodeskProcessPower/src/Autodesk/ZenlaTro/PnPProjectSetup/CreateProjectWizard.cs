using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Interop;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManager.LogIn;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.ProjectManagerUI.PlantProjectSetup;
using static Autodesk.ProcessPower.PnPProjectSetup.CreateProjectWizard;
using Autodesk.Windows;
using Microsoft.Win32;
using Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.Helpers.Packaging;
using Autodesk.ProcessPower.ProjectHelpers;
using Autodesk.ProcessPower.PnIDProject;
using HelpClass = Autodesk.ProcessPower.PnPProjectSetup.HelpClass;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
  public partial class CreateProjectWizard : System.Windows.Forms.Form
  {
    #region Private Methods
    /// <summary>
    /// Runs when the wizard tries to leave the database page. Returning false keeps the user on the
    /// page, and every failing check has already shown its own message. The checks run in order:
    /// server name, database prefix, then credentials, then a live connection. That way the slow
    /// connection test only happens once all the fields are well formed.
    /// </summary>
    bool ValidateDBPageSettings(GenericWizard.BeforeSwitchPagesEventArgs e)
    {
      // if the sqlite radio button is checked then there is no point
      // checking the other fields
      if (m_radioSQLite.Checked)
        return true;

      string serverName = m_comboServer.Text.Trim();

      // validate the server name. We only test the case where the server name is the default instance name
      // since if we cannot connect to it, then it doesn't exist.
      // We cannot test the other duplicate prefix name for this instance because we have no proof that this
      // instance is the same one that the prefix is on.
      if (false == ValidateServerNameTextBox(serverName))
        return false;

      // validate prefix name
      string dbName = m_tbDbName.Text.Trim();
      if (false == ValidateDBNameTextBox(dbName))
        return false;

      // if sql server authentication is specified, check the username and
      // password fields.

      string userName = string.Empty;
      string password = string.Empty;
      // The user name box is enabled only under SQL Server authentication. Otherwise both strings
      // stay empty, and the connection test gets no credentials.
      if (m_tbUsrName.Enabled)
      {
        userName = m_tbUsrName.Text.Trim();
        if (false == ValidateUserName(userName))
          return false;

        password = m_tbPwd.Text.Trim();
        if (false == ValidatePassword(password))
          return false;
      }

      // Do a test connection since the user be moving on to the next page (project and catalog directories)
      this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

      string errMsg = string.Empty;
      // The finally restores the normal cursor even if the connection test throws, so the form is
      // not left showing the wait cursor.
      try
      {
        // On failure errMsg holds the text to show, and focus returns to the server box because
        // the server is the likely cause.
        if (false == Util.TestSQLServerConnection(serverName, userName, password, ref errMsg))
        {
          MessageBox.Show(errMsg, LocalResources.IDS_ERR_DIALOG_TITLE, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
          m_comboServer.SelectAll();
          m_comboServer.Focus();
          return false;
        }
      }
      finally
      {
        this.Cursor = System.Windows.Forms.Cursors.Default;
      }

      return true;
    } 

    private void btn3DDwgDir_Click(System.Object sender, System.EventArgs e)
    {
      string result;
      // The box keeps its old text unless the user confirms a folder in the picker.
      if (Util.SelectDirectory(out result, LocalResources.IDS_PS_FILE_OPEN_TITLE_SELECT_3DDWG_DIR))
      {
        m_edit3DDwgDir.Text = result;
      }
    }

    private void btnSpecSheetsDir_Click(System.Object sender, System.EventArgs e)
    {
      string result;
      if (Util.SelectDirectory(out result, LocalResources.IDS_PS_FILE_OPEN_TITLE_SELECT_SS_DIR))
      {
        m_edit3DSheetsDir.Text = result;
      }
    }

    private void btnOrthoDwgDir_Click(System.Object sender, System.EventArgs e)
    {
      string result;
      if (Util.SelectDirectory(out result, LocalResources.IDS_PS_FILE_OPEN_TITLE_SELECT_ORTHO_DIR))
      {
        m_editOrthoDir.Text = result;
      }
    }

    private void btnRelFilesjDir_Click(System.Object sender, System.EventArgs e)
    {
      string result;
      if (Util.SelectDirectory(out result, LocalResources.IDS_PS_FILE_OPEN_TITLE_SELECT_RELFILES_DIR))
      {
        m_editRelFilesDir.Text = result;
      }
    }

    /// <summary>
    /// This function is called when Check Copy Settings is checked.
    /// Since we are copying settings, the settings related for selecting units are disabled.
    /// The copy setting will have already been set.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void checboxCopySettings_CheckedChanged(object sender, System.EventArgs e)
    {
      // When settings are copied, units come from the chosen template project. So the template
      // list and all unit controls are disabled, and only the template file box and its button
      // stay active.
      if (m_checkBoxCopySettings.Checked)
      {
        m_editTemplateFile.Enabled = true;
        m_btnTemplate.Enabled = true;
        m_listboxTemplate.Enabled = false;
        m_mmRadioBtn.Enabled = false;
        m_inchRadioBtn.Enabled = false;
        m_nomialDiaUnitslbl.Enabled = false;
        m_metricRadioBtn.Enabled = false;
        m_imperialRadioBtn.Enabled = false;
        m_ProjectXMLLbl.Text = LocalResources.IDS_LBL_SELECT_TEMPLATE_PROJECT_FILE;

        // The browse option is offered only for vault or cloud projects. For a plain local project
        // it keeps its current state.
        if (m_vaultBasedProject == true)
        {
          m_browseVaultPrjCB.Enabled = true;
          m_browseVaultPrjCB.Text = LocalResources.IDS_LBL_SELECT_VAULT_TEMPLATE_PROJ;
        }
        else if (m_cloudBasedProject == true)
        {
          m_browseVaultPrjCB.Enabled = true;
          m_browseVaultPrjCB.Text = LocalResources.IDS_FROM_A360;
        }
      }
      else
      {
        m_editTemplateFile.Enabled = false;
        m_btnTemplate.Enabled = false;
        m_listboxTemplate.Enabled = true;
        m_mmRadioBtn.Enabled = true;
        m_inchRadioBtn.Enabled = true;
        m_nomialDiaUnitslbl.Enabled = true;
        m_metricRadioBtn.Enabled = true;
        m_imperialRadioBtn.Enabled = true;
        // Copy settings is off, so browsing for a vault or cloud template project is disabled for
        // every project kind.
        m_browseVaultPrjCB.Enabled = false;
        
      }
    }

    private void CreateProjectWizard_OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // The closing event args go to the cancel handler, which can then cancel the close.
      wizardSetup_Cancel(sender, e);
    }

    /// <summary>
    /// Called when metric options are enabled. The related settings must also be enabled.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void metricRadioBtn_CheckedChanged(object sender, System.EventArgs e)
    {
      // Millimetre and inch apply only to metric projects. The copy settings check keeps this
      // handler from re-enabling controls that copy settings turned off.
      if (m_metricRadioBtn.Checked && !m_checkBoxCopySettings.Checked)
      {
        m_mmRadioBtn.Enabled = true;
        m_inchRadioBtn.Enabled = true;
        m_nomialDiaUnitslbl.Enabled = true;
      }
    }

    /// <summary>
    /// Called when imperial options are enabled. The related settings must also be disabled.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void imperialRadioBtn_CheckedChanged(object sender, System.EventArgs e)
    {
      // Imperial projects have no nominal diameter unit choice. The same copy settings guard
      // applies here.
      if (m_imperialRadioBtn.Checked && !m_checkBoxCopySettings.Checked)
      {
        m_mmRadioBtn.Enabled = false;
        m_inchRadioBtn.Enabled = false;
        m_nomialDiaUnitslbl.Enabled = false;
      }
    }

    /// <summary>
    /// Requirement:
    /// All controls related to SQL Server are disabled if the user selects SQLite
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void sqLiteBtn_CheckedChanged(object sender, System.EventArgs e)
    {
      if (m_radioSQLite.Checked)
      {
        m_comboServer.Enabled = false;
        m_btnTestConnection.Enabled = false;
        m_tbDbName.Enabled = false;
        m_btnDbGenName.Enabled = false;
        m_comboAuthent.Enabled = false;
        m_winAuthMsgLbl.Visible = false;
        m_tbUsrName.Enabled = false;
        m_tbPwd.Enabled = false;
        m_pbSqlInfo.Visible = false;
      }
    }

    /// <summary>
    /// Requirement:
    /// All controls related to SQL Server are enabled if the user selects SQL Server
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void sqlServerBtn_CheckedChanged(object sender, System.EventArgs e)
    {
      if (m_radioSQLServer.Checked)
      {
        m_comboServer.Enabled = true;
        m_btnTestConnection.Enabled = true;
        m_pbSqlInfo.Visible = true;
        string tooltip = string.Format(LocalResources.IDS_VAULT_DBPAGE_SQLTOOLTIP, Environment.NewLine);
        m_sqlInfoTooltip.SetToolTip(m_pbSqlInfo, tooltip);
        m_tbDbName.Enabled = true;
        m_btnDbGenName.Enabled = true;
        m_comboAuthent.Enabled = true;
        // SelectedItem must not be null here, or ToString throws. Under Windows authentication the
        // credential boxes keep whatever state they had.
        if (String.Compare(m_comboAuthent.SelectedItem.ToString(), LocalResources.IDS_AUTHENTICATION_SQLSERVER, StringComparison.OrdinalIgnoreCase) == 0)
        {
          m_tbUsrName.Enabled = true;
          m_tbPwd.Enabled = true;
          m_winAuthMsgLbl.Text = LocalResources.IDS_SQLSERVER_AUTH_MSG;
        }
        m_winAuthMsgLbl.Visible = true;

        // set a default database name
        string projectPath = Path.Combine(m_editProjDir.Text.Trim(), m_editName.Text.Trim());
        // Builds a default prefix from the project location and name. For a network path the host
        // is used: "\\srv1\Projects" with name "My Plant" gives "srv1_my_plant". For a local
        // folder the machine name is used: "WS01" with name "Plant A" gives "ws01_plant_a". Spaces
        // become underscores and the result is lowercased.
        DirectoryInfo directoryInfo = new DirectoryInfo(projectPath);
        if (directoryInfo != null)
        {
          if (!Utils.IsLocalDirectory(directoryInfo))
          {
            try
            {
              // If the path cannot be parsed as a Uri, the exception is swallowed and the prefix
              // box keeps its previous text.
              Uri uri = new Uri(projectPath);
              if (uri != null)
              {
                m_tbDbName.Text = uri.Host + "_" + m_editName.Text.Trim();
              }
            }
            catch
            {
            }

          }
          else
          {
            m_tbDbName.Text = System.Environment.MachineName + "_" + m_editName.Text.Trim();
          }
          if (!string.IsNullOrEmpty(m_tbDbName.Text))
          {
            m_tbDbName.Text = m_tbDbName.Text.Replace(" ", "_");
            m_tbDbName.Text = m_tbDbName.Text.ToLower();
          }
        }
      }
    }

    /// <summary>
    /// Called if the "Test Connection" button in the SQL Server section of the UI is pressed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnTestSQLServerConnection_Click(object sender, System.EventArgs e)
    {
      string comboServerText = m_comboServer.Text;
      // Only empty is rejected here. The text is not trimmed, so a name of blanks goes on to the
      // connection test.
      if (String.IsNullOrEmpty(comboServerText))
      {
        MessageBox.Show(LocalResources.IDS_NO_SERVERINSTANCE, LocalResources.IDS_TEST_CONNECTION_ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
        m_comboServer.SelectAll();
        m_comboServer.Focus();
        return;
      }

      string errMsg = string.Empty;
      string userName = string.Empty;
      string password = string.Empty;
      // Credentials are checked only under SQL Server authentication, the same rule the page
      // validation uses.
      if (m_tbUsrName.Enabled)
      {
        userName = m_tbUsrName.Text.Trim();
        if (false == ValidateUserName(userName))
          return;
        password = m_tbPwd.Text.Trim();
        if (false == ValidatePassword(password))
          return;
      }

      this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
      if (false == Util.TestSQLServerConnection(comboServerText, userName, password, ref errMsg))
      {
        MessageBox.Show(errMsg, LocalResources.IDS_TEST_CONNECTION_ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
        m_comboServer.SelectAll();
        m_comboServer.Focus();
      }
      else
      {
        MessageBox.Show(LocalResources.IDS_CONNECTION_SUCCESS_MSG, LocalResources.IDS_CONNECTION_SUCCESS_TITLE);
      }
      this.Cursor = System.Windows.Forms.Cursors.Default;
    }

    /// <summary>
    /// Returns true when the text is acceptable for the given field kind. Null or empty text
    /// passes, so callers must reject empty values themselves. Kinds other than database, user name
    /// and password always pass. When bShowMsg is set, the failing case shows a message listing the
    /// characters it rejects.
    /// </summary>
    private bool CheckForInvalidCharacters(string sInputName, FieldType type, string sErrTxt, bool bShowMsg)
    {
      if (string.IsNullOrEmpty(sInputName))
      {
        return true;
      }

      // Database prefixes reject every invalid file name character plus '='.
      char[] invalidFileChars = Path.GetInvalidFileNameChars();
      //additional invalid file characters for database validation
      char[] databaseInvalidChars = new char[] { '=' };
      char[] userNameInvalidChars = new char[] { '/', ':', '*', '?', '"', '<', '>', '|' };

      switch (type)
      {
        case FieldType.eDatabase:
          if (sInputName.IndexOfAny(invalidFileChars) != -1 || sInputName.IndexOfAny(databaseInvalidChars) != -1)
          {
            if (bShowMsg)
            {
              string databaseErrTxt = sErrTxt + "\\ / : * ? \" < > | =";
              MessageBox.Show(databaseErrTxt, LocalResources.IDS_DBNAME_PREFIX_TITLE, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return false;
          }
          break;
        default:
          if (type == FieldType.eUserName && sInputName.IndexOfAny(userNameInvalidChars) != -1)
          {
            if (bShowMsg)
            {
              MessageBox.Show(sErrTxt + "/ : * ? \" < > |", LocalResources.IDS_PS_DLG_CAPTION_ERROR, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return false;
          }
          else if ((type == FieldType.ePwd) && sInputName.IndexOfAny(invalidFileChars) != -1)
          {
            if (bShowMsg)
            {
              MessageBox.Show(sErrTxt + "\\ / : * ? \" < > |", LocalResources.IDS_PS_DLG_CAPTION_ERROR, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return false;
          }
          break;
      }
      return true;
    }

    /// <summary>
    /// Validate a SQL Server database instance string
    /// </summary>
    /// <param name="serverName"></param>
    /// <returns></returns>
    bool ValidateServerNameTextBox(string serverName)
    {
      // Invalid characters will cause MessageBox
      if (string.IsNullOrEmpty(serverName))
      {
        MessageBox.Show(LocalResources.IDS_NO_SERVERINSTANCE, LocalResources.IDS_ERR_DIALOG_TITLE, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
        m_comboServer.SelectAll();
        m_comboServer.Focus();
        return false;
      }
      // Server names are capped at 255 characters. The character check runs after the length
      // check, so an overlong name gets the length message first.
      if (serverName.Length > 255)
      {
        MessageBox.Show(LocalResources.IDS_SERVERNAME_TOO_LONG, LocalResources.IDS_ERR_DIALOG_TITLE, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
        m_comboServer.SelectAll();
        m_comboServer.Focus();
        return false;
      }
      // A backslash is not in this list, so a server\instance form is accepted.
      char[] invalidChars = new char[] { '/', ':', '*', '?', '<', '>', '|', '=' };
      if (serverName.IndexOfAny(invalidChars) != -1)
      {
        MessageBox.Show(LocalResources.IDS_SERVERNAME_HAS_INVALID_CHAR + "/ : * ? \" < > | =", LocalResources.IDS_PS_DLG_CAPTION_ERROR, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
        m_comboServer.SelectAll();
        m_comboServer.Focus();
        return false;
      }
      return true;
    }

    /// <summary>
    /// Validate a SQL Server database name string
    /// </summary>
    /// <param name="dbName"></param>
    /// <returns></returns>
    bool ValidateDBNameTextBox(string dbName)
    {

      // Invalid characters will cause MessageBox
      if (dbName == string.Empty)
      {
        MessageBox.Show(LocalResources.IDS_NO_DATABASENAME, LocalResources.IDS_DBNAME_PREFIX_TITLE, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
        m_tbDbName.SelectAll();
        m_tbDbName.Focus();
        return false;
      }
      // The character check runs before the length check, so a name that is both too long and has
      // bad characters reports the characters.
      if (false == CheckForInvalidCharacters(dbName, FieldType.eDatabase, LocalResources.IDS_DATABASENAME_HAS_INVALID_CHAR, true))
      {
        m_tbDbName.SelectAll();
        m_tbDbName.Focus();
        return false;
      }
      // first check if the prefix is too long
      if (dbName.Length > 110)
      {
        MessageBox.Show(LocalResources.IDS_DATABASE_PREFIX_TOO_LONG, LocalResources.IDS_DBNAME_PREFIX_TITLE, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
        m_tbDbName.SelectAll();
        m_tbDbName.Focus();
        return false;
      }

      // now test if the database name is already taken.
      string serverName = m_comboServer.Text;

      // if sql server authentication is going to be used, check the username and
      // password fields for correctness.

      string userName = string.Empty;
      string password = string.Empty;
      // Credentials are checked again here because this method is also called from the prefix
      // button, outside the page validation.
      if (m_tbUsrName.Enabled)
      {
        userName = m_tbUsrName.Text.Trim();
        if (false == ValidateUserName(userName))
          return false;

        password = m_tbPwd.Text.Trim();
        if (false == ValidatePassword(password))
          return false;
      }

      // list the database names to test for
      string[] dbsToTest = new string[] { "PnId", "Piping", "Ortho", "Iso", "Misc" };
      List<string> databaseNamesToTest = new List<string>();

      foreach (string aDbToTest in dbsToTest)
        databaseNamesToTest.Add(PlantProject.MakeSQLServerDatabaseName(m_tbDbName.Text, aDbToTest));

      // test these db names in one batch
      // this way there is no need to establish an initial connection for each database
      bool isThisInstaneOnSameMachineThanThatSpecInPrefix = false;
      string missingDBsMsg = string.Empty;
      this.Cursor = Cursors.WaitCursor;
      // testOK is false when the names cannot be used. The out flag chooses the message: when set,
      // missingDBsMsg is shown and focus goes to the server box. Otherwise a general prefix
      // failure dialog is shown and focus goes to the prefix box.
      bool testOK = Util.TestSQLServerDatabaseNames(serverName, userName, password, databaseNamesToTest.ToArray(), out isThisInstaneOnSameMachineThanThatSpecInPrefix, ref missingDBsMsg);
      this.Cursor = Cursors.Default;

      // test failed, most likely because one of the databases already exists
      if (false == testOK)
      {
        // Here the server is the field to correct, so this branch returns before focus moves to
        // the prefix box.
        if (isThisInstaneOnSameMachineThanThatSpecInPrefix)
        {
          MessageBox.Show(missingDBsMsg, LocalResources.IDS_TEST_CONNECTION_ERROR_TITLE, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
          m_comboServer.SelectAll();
          m_comboServer.Focus();
          return false;
        }
        else
        {
          TaskDialogs.ShowTaskDlg(Application.MainWindow.Handle, LocalResources.IDS_DBNAME_PREFIX_TITLE,
                                   LocalResources.IDS_DATABASE_PREFIX_FAILURE, LocalResources.IDS_WRN_DBNAME_PREFIX_ERR, TaskDialogIcon.Error);
        }

        m_tbDbName.SelectAll();
        m_tbDbName.Focus();
        return false;
      }

      return true;
    }

    private bool ValidateUserName(string sUserName)
    {
      // An empty user name is rejected here because CheckForInvalidCharacters lets empty text
      // through.
      if (sUserName == string.Empty)
      {
        MessageBox.Show(LocalResources.IDS_USERNAME_EMPTY, LocalResources.IDS_ERR_DIALOG_TITLE, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
        m_tbUsrName.SelectAll();
        m_tbUsrName.Focus();
        return false;
      }

      if (false == CheckForInvalidCharacters(sUserName, FieldType.eUserName, LocalResources.IDS_USERNAME_HAS_INVALID_CHAR, true))
      {
        m_tbUsrName.SelectAll();
        m_tbUsrName.Focus();
        return false;
      }

      if (sUserName.Length > 255)
      {
        MessageBox.Show(LocalResources.IDS_USERNAME_IS_TOO_LONG, LocalResources.IDS_ERR_DIALOG_TITLE, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
        m_tbUsrName.SelectAll();
        m_tbUsrName.Focus();
        return false;
      }

      return true;
    }

    private bool ValidatePassword(string sPassword)
    {
      // An empty password passes both checks, so a blank password is allowed.
      if (false == CheckForInvalidCharacters(sPassword, FieldType.ePwd, LocalResources.IDS_PWD_HAS_INVALID_CHAR, true))
      {
        m_tbPwd.SelectAll();
        m_tbPwd.Focus();
        return false;
      }

      // Passwords are capped at 255 characters, the same as user names.
      if (sPassword.Length > 255)
      {
        MessageBox.Show(LocalResources.IDS_PWD_TOO_LONG, LocalResources.IDS_ERR_DIALOG_TITLE, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
        m_tbPwd.SelectAll();
        m_tbPwd.Focus();
        return false;
      }

      return true;
    }

    /// <summary>
    /// Validate server name and then the prefix name
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnAutoGenerateDbNamePrefix_Click(object sender, System.EventArgs e)
    {
      // the most important check is for duplicates. This is because these databases names can be
      // very long, most of the times without the user's initial knowledge.

      // validate server name first
      if (string.IsNullOrEmpty(m_comboServer.Text))
      {
        MessageBox.Show(LocalResources.IDS_NO_SERVERINSTANCE, LocalResources.IDS_TEST_CONNECTION_ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
        m_comboServer.SelectAll();
        m_comboServer.Focus();
        return;
      }

      string prefix = m_tbDbName.Text.Trim();
      if (false == ValidateDBNameTextBox(prefix))
        return;

      // show a valid message
      TaskDialogs.ShowTaskDlg(Application.MainWindow.Handle, LocalResources.IDS_DBNAME_PREFIX_TITLE,
                                   LocalResources.IDS_DATABASE_PREFIX_SUCCESS, LocalResources.IDS_INFO_DBNAME_PREFIX_SUCCESS, TaskDialogIcon.Information);
    }

    private void SQLServerAuthenticationSelectedIndexChanged(object sender, System.EventArgs e)
    {
      // windows auth disables username and password
      // SQL server auth enables username and password
      string sSelectedItem = m_comboAuthent.SelectedItem.ToString();
      if (String.Compare(sSelectedItem, LocalResources.IDS_AUTHENTICATION_WINDOWS, StringComparison.OrdinalIgnoreCase) == 0)
      {
        m_tbUsrName.Enabled = false;
        m_tbPwd.Enabled = false;
        m_winAuthMsgLbl.Text = LocalResources.IDS_WINDOWS_AUTH_MSG;
      }
      else if (String.Compare(sSelectedItem, LocalResources.IDS_AUTHENTICATION_SQLSERVER, StringComparison.OrdinalIgnoreCase) == 0)
      {
        m_tbUsrName.Enabled = true;
        m_tbPwd.Enabled = true;
        m_winAuthMsgLbl.Text = LocalResources.IDS_SQLSERVER_AUTH_MSG;
      }
    }
    private void m_linkHelpLbl_LinkClicked(object sender,
                                   LinkLabelLinkClickedEventArgs e)
    {
      HelpClass.InvokeHelp("ProjectMaintenanceUtilityDialog");
    }

    /// <summary>
    /// Function to check if cloud based project "From A360" is selected in Create Project Wizard
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void m_chkBoxCloudPrj_CheckedChanged(object sender, EventArgs e)
    {
      CheckBox cloudCheckBox = sender as CheckBox;
      if (cloudCheckBox != null && !cloudCheckBox.Checked)
      {
        m_cloudBasedProject = false;
        return;
      }
      // A login is attempted when there is no session. Login can fail or be cancelled, so the
      // session is checked again before anything is changed. Without a session the wizard stays as
      // it was.
      if (Commands.CloudLogIn == null || !Commands.CloudLogIn.LoggedIn)
      {
        Commands.PlantCloudLogin();
      }
      if (Commands.CloudLogIn != null && Commands.CloudLogIn.LoggedIn)
      {
        DocLogIn cloudLogin = Commands.CloudLogIn;
        var cloudFactory = PnPDocumentServerFactoryRegistry.GetFactory(Commands.CloudServiceName);
        // A new document server is created and signed in on every check of the box, replacing any
        // earlier m_docsrv.
        m_docsrv = cloudFactory.CreateInstance();

        m_docsrv.SignIn(cloudLogin, null);

        m_cloudBasedProject = true;

        m_projDirLbl.Text = LocalResources.IDS_VAULT_LOCAL_WORKSPACE_LBL;
        string path = string.Empty;
        // Cloud projects use a local working folder under My Documents. Both m_projPath and the
        // project folder box are set, so the two stay the same.
        path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), LocalResources.IDS_A360_DEFAULT_FOLDER);
        m_projPath = path;
        m_editProjDir.Text = path;
        m_btnVaultDir.Enabled = true;
        m_vaultDirTB.Enabled = true;
        m_vaultLocLbl.Text = LocalResources.IDS_A360_PROJECT_LBL;

        // If copy settings is already checked, browsing for a cloud template project becomes
        // available at once, without waiting for the copy settings handler.
        if (m_checkBoxCopySettings.Checked == true)
        {
          m_browseVaultPrjCB.Enabled = true;
        }
      }
    }

    #endregion
  }
}

/*
 * Dialog where the user picks where report files are stored: a fixed general folder, a folder
 * relative to the project, or a custom absolute folder. On load it copies the shared
 * Manager.Instance.Settings into the controls, and the radio buttons enable only the inputs that
 * belong to the chosen location. OK first runs AreChangesValid, then SaveSettingsChanges writes
 * the values into the shared settings object and its XML file. An invalid entry shows an error and
 * keeps the dialog open. Cancel closes without touching the settings, and the folder browser only
 * fills the text box.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Autodesk.ProcessPower.PnPAcExeBrandRes;

namespace Autodesk.ProcessPower.ReportCreator
{
    public class SettingsForm : System.Windows.Forms.Form
    {
        #region fields

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel m_mainTableLayoutPanel;
        private System.Windows.Forms.RadioButton m_repFilesLocProjectRadioBtn;
        private System.Windows.Forms.RadioButton m_repFilesLocCustomRadioBtn;
        private System.Windows.Forms.RadioButton m_repFilesLocGeneralRadioBtn;
        private System.Windows.Forms.TextBox m_customPathTxtBox;
        private System.Windows.Forms.TextBox m_projectPathTxtBox;
        private System.Windows.Forms.Button m_customPathEditBtn;
        private System.Windows.Forms.Label m_repFilesLocationLbl;
        /// <summary>
        /// Shows the fixed general folder; it has no input because this dialog cannot change that
        /// location.
        /// </summary>
        private System.Windows.Forms.Label m_generalPathLabel;
        private System.Windows.Forms.Button m_okBtn;
        private System.Windows.Forms.Button m_cancelBtn;
        private System.Windows.Forms.ToolTip m_toolTip;

        #endregion

        #region constructor

        public SettingsForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            //
            // multi-language support
            //
            LocalizeForm();

            //Customize the tool tip timings
            m_toolTip.InitialDelay = 1000;
            m_toolTip.ReshowDelay = 500;
            m_toolTip.AutoPopDelay = 5000;
            // ShowAlways lets the tooltip appear even when the dialog is not the active window.
            // The delays above are in milliseconds.
            m_toolTip.ShowAlways = true;

            //Set the default report creator icon of the setting form.
            Icon = Resourses.RCAppIcon;
        }

        //Localize the strings on the form UI
        private void LocalizeForm()
        {
            Text = Resources.ReportCreator.SettingsForm_Title;
            m_repFilesLocationLbl.Text = Resources.ReportCreator.SettingsForm_ReportFilesLocation;
            m_repFilesLocGeneralRadioBtn.Text = Resources.ReportCreator.Location_General;
            m_repFilesLocProjectRadioBtn.Text = Resources.ReportCreator.Location_Project;
            m_repFilesLocCustomRadioBtn.Text = Resources.ReportCreator.Location_Custom;

            m_okBtn.Text = Resources.ReportCreator.OK;
            m_cancelBtn.Text = Resources.ReportCreator.Cancel;
        }

        //Get the project relative path specified on the UI
        private string GetProjectRelativePath()
        {
            //Check the empty value
            if (string.IsNullOrEmpty(m_projectPathTxtBox.Text))
            {
                // An empty box maps to an empty relative path, which AreChangesValid accepts
                // without error.
                return m_projectPathTxtBox.Text;
            }

            //Trim '\' and '/' from the path, since the text box value serves purely as a visual "locator".
            //On which the File.IsPathRooted() throws an exception.
            string projectRelPath = m_projectPathTxtBox.Text;
            // Strips every leading slash or backslash in any mix: "\ReportFiles" becomes
            // "ReportFiles", "/\a\b" becomes "a\b", and a lone "\" becomes empty.
            while (!string.IsNullOrEmpty(projectRelPath) &&
                   (projectRelPath.StartsWith("\\", StringComparison.Ordinal) || projectRelPath.StartsWith("/", StringComparison.Ordinal)))
            {
                projectRelPath = projectRelPath.Remove(0, 1); 
            }

            return projectRelPath;
        }

        //Check whether entered changes by the user are valid and may be saved.
        private bool AreChangesValid()
        {
            Settings settings = Manager.Instance.Settings;
            if (settings == null)
            {
                // Without loaded settings nothing can be saved, so OK neither saves nor closes the
                // dialog.
                return false;
            }

            //Check project relative path
            if (GetSelectedLocation() == LocationType.Project)
            {
                string oldProjectRelPath = settings.ReportFilesProjectRelativePath ?? "";
                string newProjectRelPath = GetProjectRelativePath();
                // An unchanged project path is not checked again, so the stored value is accepted
                // as it is.
                if (oldProjectRelPath != newProjectRelPath)
                {
                    try
                    {
                        // The result is discarded. The call is made only because it throws
                        // ArgumentException for a path it cannot parse, and that case is reported
                        // as an invalid project path.
                        Path.IsPathRooted(newProjectRelPath);
                    }
                    catch (ArgumentException)
                    {
                        MessageHelper.ShowError(Resources.ReportCreator.Msg_InvalidProjectRelativePath);
                        return false;
                    }
                }
            }

            //Check the custom path
            if (GetSelectedLocation() == LocationType.Custom)
            {
                // An empty custom path is rejected whenever Custom is selected, even if the stored
                // value was already empty.
                if (string.IsNullOrEmpty(m_customPathTxtBox.Text))
                {
                    MessageHelper.ShowError(Resources.ReportCreator.Msg_EmptyCustomPath);
                    return false;
                }

                string oldCustomPath = settings.ReportFilesCustomPath ?? string.Empty;
                string newCustomPath = m_customPathTxtBox.Text ?? string.Empty;
                if (oldCustomPath != newCustomPath)
                {
                    try
                    {
                        // A relative entry such as reports is rejected here, while C:\Reports
                        // passes this check.
                        if (!Path.IsPathRooted(newCustomPath))
                        {
                            MessageHelper.ShowError(Resources.ReportCreator.Msg_InvalidCustomPath);
                            return false;
                        }

                        //In case of a custom path string made only of a directory separator or a volume separator the
                        //Path.IsPathRooted returns true, so we need additional check
                        string root = Path.GetPathRoot(newCustomPath);
                        if (string.IsNullOrEmpty(root))
                        {
                            MessageHelper.ShowError(Resources.ReportCreator.Msg_InvalidCustomPath);
                            return false;
                        }
                    }
                    catch (ArgumentException)
                    {
                        MessageHelper.ShowError(Resources.ReportCreator.Msg_InvalidCustomPath);
                        return false;
                    }
                }
            }

            // Only the selected location is validated. The other path boxes are saved as they are,
            // whatever they hold.
            return true;
        }

        //Save the changes (in the setting form) to the settings and settings file
        private void SaveSettingsChanges()
        {
            Settings settings = Manager.Instance.Settings;
            if (settings == null)
            {
                return;
            }

            //Set the values from the UI
            settings.ReportFilesLocationType = GetSelectedLocation();
            // The location type has already been set and its event raised before the paths below
            // change, so a listener reacting to that event still reads the old paths.
            string newCustomPath = m_customPathTxtBox.Text ?? string.Empty;
            settings.ReportFilesCustomPath = newCustomPath;
            settings.ReportFilesProjectRelativePath = GetProjectRelativePath();

            //Save the settings to the settings file
            try
            {
                // The shared settings are already updated in memory when this write runs; the new
                // values reach the file only if it succeeds.
                settings.ToXmlFile(settings.FileName);
            }
            catch (ReportCreatorException exc)
            {
                // Any exception from the reload below is swallowed, so the dialog still goes on to
                // close.
                MessageHelper.ShowError(exc);

                //Restore the settings from the file - since saving failed.
                try
                {
                    Manager.Instance.LoadSettings();
                }
                catch
                {
                }
            }
        }

        //Get the report files location type selected by the user
        private LocationType GetSelectedLocation()
        {
            // Custom is the fallback whenever neither General nor Project is checked, including
            // when no button is checked at all.
            if (m_repFilesLocGeneralRadioBtn.Checked)
            {
                return LocationType.General;
            }
            else if (m_repFilesLocProjectRadioBtn.Checked)
            {
                return LocationType.Project;
            }

            return LocationType.Custom;
        }
        #endregion

        #region event handlers
        /// <summary>
        /// Runs both when Custom becomes checked and when it becomes unchecked, so the text box and
        /// the browse button follow the button's state.
        /// </summary>
        private void OnRepFilesLocCustomRadioBtn_CheckedChanged(object sender, EventArgs e)
        {
            m_customPathTxtBox.Enabled = m_repFilesLocCustomRadioBtn.Checked;
            m_customPathEditBtn.Enabled = m_repFilesLocCustomRadioBtn.Checked;
        }

        private void OnRepFilesLocProjectRadioBtn_CheckedChanged(object sender, EventArgs e)
        {
            m_projectPathTxtBox.Enabled = m_repFilesLocProjectRadioBtn.Checked;
        }

        private void OnSettingsForm_Load(object sender, EventArgs e)
        {
            Settings settings = Manager.Instance.Settings;
            if (settings == null)
            {
                return;
            }

            //Initialize the UI with settings values
            switch (settings.ReportFilesLocationType)
            {
                case LocationType.General:
                    m_repFilesLocGeneralRadioBtn.Checked = true;
                    break;
                case LocationType.Project:
                    m_repFilesLocProjectRadioBtn.Checked = true;
                    break;
                case LocationType.Custom:
                    m_repFilesLocCustomRadioBtn.Checked = true;
                    break;
            }

            m_projectPathTxtBox.Text = string.Empty;
            if (!string.IsNullOrEmpty(settings.ReportFilesProjectRelativePath))
            {
                // The stored value has no leading separator. The backslash is added for display
                // and stripped again by GetProjectRelativePath, so pressing OK without edits saves
                // the same string.
                m_projectPathTxtBox.Text = "\\" + settings.ReportFilesProjectRelativePath;
            }

            // A null custom path leaves the text box at its designer value.
            if (settings.ReportFilesCustomPath != null)
            {
                m_customPathTxtBox.Text = settings.ReportFilesCustomPath;
            }

            m_generalPathLabel.Text = ReportCreatorConstants.ReportFilesGeneralPath;

            // Enabled states are set here directly because CheckedChanged fires only on a change.
            // If the stored type matches no case above, the custom box, the browse button and the
            // project box all end up disabled.
            m_customPathTxtBox.Enabled = m_repFilesLocCustomRadioBtn.Checked;
            m_customPathEditBtn.Enabled = m_repFilesLocCustomRadioBtn.Checked;

            m_projectPathTxtBox.Enabled = m_repFilesLocProjectRadioBtn.Checked;

            //Initialize the tooltips
            m_toolTip.SetToolTip(m_generalPathLabel, m_generalPathLabel.Text);
         }

        private void OnCustomPathEditBtn_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.Description = Resources.ReportCreator.Settings_CustomFolderBrowserDescription;

            Settings settings = Manager.Instance.Settings;
            // The browser starts at the saved custom path, not at text typed in the box, and only
            // if that folder exists.
            string currentCustomPath = settings.ReportFilesCustomPath;
            if (!string.IsNullOrEmpty(currentCustomPath) && Directory.Exists(currentCustomPath))
            {
                dlg.SelectedPath = currentCustomPath;
            }

            // Cancelling the browser leaves the text box unchanged.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // The chosen folder is only shown in the text box; the settings take it on OK.
                m_customPathTxtBox.Text = dlg.SelectedPath;
            }
        }

        private void OnOkBtn_Click(object sender, EventArgs e)
        {
            //Check whether entered values are valid
            if (AreChangesValid())
            {
                //Save changes to the settings.
                SaveSettingsChanges();
            }
            else
            {
                // Returning here keeps the dialog open so the user can correct the entry named in
                // the error message.
                return;
            }

            // Reached after any save attempt, so the dialog returns OK even when writing the file
            // failed.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void OnCancelBtn_Click(object sender, EventArgs e)
        {
            // No values from the controls are applied, so the shared settings keep what they held
            // when the dialog opened.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    // components owns the tooltip, so disposing it releases the tooltip as well.
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsForm));
            this.m_mainTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_repFilesLocationLbl = new System.Windows.Forms.Label();
            this.m_repFilesLocGeneralRadioBtn = new System.Windows.Forms.RadioButton();
            this.m_repFilesLocProjectRadioBtn = new System.Windows.Forms.RadioButton();
            this.m_repFilesLocCustomRadioBtn = new System.Windows.Forms.RadioButton();
            this.m_customPathTxtBox = new System.Windows.Forms.TextBox();
            this.m_customPathEditBtn = new System.Windows.Forms.Button();
            this.m_generalPathLabel = new System.Windows.Forms.Label();
            this.m_projectPathTxtBox = new System.Windows.Forms.TextBox();
            this.m_okBtn = new System.Windows.Forms.Button();
            this.m_cancelBtn = new System.Windows.Forms.Button();
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_mainTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_mainTableLayoutPanel
            // 
            resources.ApplyResources(this.m_mainTableLayoutPanel, "m_mainTableLayoutPanel");
            this.m_mainTableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_mainTableLayoutPanel.Controls.Add(this.m_repFilesLocationLbl, 0, 0);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_repFilesLocGeneralRadioBtn, 1, 1);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_repFilesLocProjectRadioBtn, 1, 2);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_repFilesLocCustomRadioBtn, 1, 3);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_customPathTxtBox, 2, 3);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_customPathEditBtn, 3, 3);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_generalPathLabel, 2, 1);
            this.m_mainTableLayoutPanel.Controls.Add(this.m_projectPathTxtBox, 2, 2);
            this.m_mainTableLayoutPanel.Name = "m_mainTableLayoutPanel";
            // 
            // m_repFilesLocationLbl
            // 
            resources.ApplyResources(this.m_repFilesLocationLbl, "m_repFilesLocationLbl");
            this.m_mainTableLayoutPanel.SetColumnSpan(this.m_repFilesLocationLbl, 4);
            this.m_repFilesLocationLbl.Name = "m_repFilesLocationLbl";
            // 
            // m_repFilesLocGeneralRadioBtn
            // 
            resources.ApplyResources(this.m_repFilesLocGeneralRadioBtn, "m_repFilesLocGeneralRadioBtn");
            this.m_repFilesLocGeneralRadioBtn.BackColor = System.Drawing.Color.Transparent;
            this.m_repFilesLocGeneralRadioBtn.Name = "m_repFilesLocGeneralRadioBtn";
            this.m_repFilesLocGeneralRadioBtn.TabStop = true;
            this.m_repFilesLocGeneralRadioBtn.UseVisualStyleBackColor = false;
            // 
            // m_repFilesLocProjectRadioBtn
            // 
            resources.ApplyResources(this.m_repFilesLocProjectRadioBtn, "m_repFilesLocProjectRadioBtn");
            this.m_repFilesLocProjectRadioBtn.BackColor = System.Drawing.Color.Transparent;
            this.m_repFilesLocProjectRadioBtn.Name = "m_repFilesLocProjectRadioBtn";
            this.m_repFilesLocProjectRadioBtn.TabStop = true;
            this.m_repFilesLocProjectRadioBtn.UseVisualStyleBackColor = false;
            this.m_repFilesLocProjectRadioBtn.CheckedChanged += new System.EventHandler(this.OnRepFilesLocProjectRadioBtn_CheckedChanged);
            // 
            // m_repFilesLocCustomRadioBtn
            // 
            resources.ApplyResources(this.m_repFilesLocCustomRadioBtn, "m_repFilesLocCustomRadioBtn");
            this.m_repFilesLocCustomRadioBtn.BackColor = System.Drawing.Color.Transparent;
            this.m_repFilesLocCustomRadioBtn.Name = "m_repFilesLocCustomRadioBtn";
            this.m_repFilesLocCustomRadioBtn.TabStop = true;
            this.m_repFilesLocCustomRadioBtn.UseVisualStyleBackColor = false;
            this.m_repFilesLocCustomRadioBtn.CheckedChanged += new System.EventHandler(this.OnRepFilesLocCustomRadioBtn_CheckedChanged);
            // 
            // m_customPathTxtBox
            // 
            resources.ApplyResources(this.m_customPathTxtBox, "m_customPathTxtBox");
            this.m_customPathTxtBox.Name = "m_customPathTxtBox";
            // 
            // m_customPathEditBtn
            // 
            resources.ApplyResources(this.m_customPathEditBtn, "m_customPathEditBtn");
            this.m_customPathEditBtn.Name = "m_customPathEditBtn";
            this.m_customPathEditBtn.UseVisualStyleBackColor = true;
            this.m_customPathEditBtn.Click += new System.EventHandler(this.OnCustomPathEditBtn_Click);
            // 
            // m_generalPathLabel
            // 
            this.m_generalPathLabel.AutoEllipsis = true;
            resources.ApplyResources(this.m_generalPathLabel, "m_generalPathLabel");
            this.m_mainTableLayoutPanel.SetColumnSpan(this.m_generalPathLabel, 2);
            this.m_generalPathLabel.MaximumSize = new System.Drawing.Size(0, 17);
            this.m_generalPathLabel.Name = "m_generalPathLabel";
            // 
            // m_projectPathTxtBox
            // 
            resources.ApplyResources(this.m_projectPathTxtBox, "m_projectPathTxtBox");
            this.m_projectPathTxtBox.Name = "m_projectPathTxtBox";
            // 
            // m_okBtn
            // 
            resources.ApplyResources(this.m_okBtn, "m_okBtn");
            this.m_okBtn.Name = "m_okBtn";
            this.m_okBtn.UseVisualStyleBackColor = true;
            this.m_okBtn.Click += new System.EventHandler(this.OnOkBtn_Click);
            // 
            // m_cancelBtn
            // 
            resources.ApplyResources(this.m_cancelBtn, "m_cancelBtn");
            this.m_cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelBtn.Name = "m_cancelBtn";
            this.m_cancelBtn.UseVisualStyleBackColor = true;
            this.m_cancelBtn.Click += new System.EventHandler(this.OnCancelBtn_Click);
            // 
            // SettingsForm
            // 
            this.AcceptButton = this.m_okBtn;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cancelBtn;
            this.Controls.Add(this.m_mainTableLayoutPanel);
            this.Controls.Add(this.m_okBtn);
            this.Controls.Add(this.m_cancelBtn);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.OnSettingsForm_Load);
            this.m_mainTableLayoutPanel.ResumeLayout(false);
            this.m_mainTableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Autodesk.ProcessPower.ReportCreator.Resources;
using Autodesk.ProcessPower.PnPAcExeBrandRes;
using System.ComponentModel;

namespace Autodesk.ProcessPower.ReportCreator
{
    /// <summary>
    /// This dialog presents the view and options to configure a report configuration.
    /// </summary>
    public class ReportConfigurationForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// The report configuration currently being edited.
        /// </summary>
        ReportConfiguration m_currentReportConfig = null;

        /// <summary>
        /// When true, Load starts creating a new config at once and closes the form if the user
        /// cancels.
        /// </summary>
        bool m_selectNewOnStartup = false;

        /// <summary>
        /// Provides a non-blocking mechanism to remove combo box's current selection.
        /// </summary>
        bool m_forbidRepConfigCmbBoxIndexChange = false;
        private System.Windows.Forms.Label m_repConfigLbl;
        private System.Windows.Forms.TableLayoutPanel m_mainTableLayoutPanel;
        private System.Windows.Forms.Button m_okBtn;
        private System.Windows.Forms.ToolTip m_toolTip;
        private System.Windows.Forms.Button m_deleteBtn;
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TextBox m_exportFilePathTxtBox;
        private System.Windows.Forms.Label m_exportFilePathLbl;
        private System.Windows.Forms.Button m_exportDirBrowseBtn;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.RadioButton m_oneReportObjRadioBtn;
        private System.Windows.Forms.RadioButton m_oneReportDwgRadioBtn;
        private System.Windows.Forms.RadioButton m_oneReportRadioBtn;
        private System.Windows.Forms.Label m_outputTypeLbl;
        private AutoSizeComboBox m_repConfigCmbBox;
        private System.Windows.Forms.CheckBox m_overrideFileChkBox;
        private System.Windows.Forms.Button m_varsBtn;
        private System.Windows.Forms.CheckBox m_showPrintOptionsChkBox;
        private System.Windows.Forms.CheckBox m_allInOneChkBox;
        private System.Windows.Forms.Button m_cancelBtn;
        private System.Windows.Forms.Button m_saveBtn;
        private System.Windows.Forms.ComboBox m_targetCmbBox;
        private System.Windows.Forms.Label m_targetAttrLbl;
        private System.Windows.Forms.Button m_editQryBtn;
        private System.Windows.Forms.Button m_editReportLayoutBtn;
        private System.Windows.Forms.Panel m_repDataLinePanel;
        private System.Windows.Forms.PictureBox m_warningIcon;
        private System.Windows.Forms.Label Migrator_Description;

        /// <summary>
        /// Indicates that we claim to add a new report configuration on displaying.
        /// </summary>
        internal bool SelectNewOnStartup
        {
            get
            {
                return m_selectNewOnStartup;
            }
            set
            {
                m_selectNewOnStartup = value;
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ReportConfigurationForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Runs after InitializeComponent because the controls must exist. These texts replace
            // those applied from the form resources.
            LocalizeForm();
            SetVisualStyle();

            //
            // Configure tooltips
            //
            m_toolTip.InitialDelay = 1000;
            m_toolTip.ReshowDelay = 500;
            m_toolTip.AutoPopDelay = 5000;
            m_toolTip.ShowAlways = true;
            m_toolTip.SetToolTip(m_deleteBtn, Resources.ReportCreator.DeleteBtn_tooltip);
            m_toolTip.SetToolTip(m_saveBtn, Resources.ReportCreator.SaveBtn_tooltip);

            //Fill the target combo box with values from the enum TargetType
            m_targetCmbBox.DataSource = Enum.GetValues(typeof(TargetType));

            //Set form icon
            this.Icon = Resourses.RCAppIcon;
            // Hidden until a legacy config is selected.
            this.ShowMigratorWarning(false);

        }//ReportConfigurationForm()

        internal void SetVisualStyle()
        {
            //Setup visual style for Save and Delete buttons
            m_deleteBtn.ImageList = new System.Windows.Forms.ImageList();
            // A single image at index 0, scaled to 20x20, with white drawn as transparent.
            m_deleteBtn.ImageList.Images.Add(Resources.ReportCreator.DeleteBtn);
            m_deleteBtn.ImageList.TransparentColor = System.Drawing.Color.White;
            m_deleteBtn.ImageList.ImageSize = new System.Drawing.Size(20, 20);
            m_deleteBtn.ImageIndex = 0;
            m_deleteBtn.ImageAlign = ContentAlignment.MiddleCenter;

            m_saveBtn.ImageList = new System.Windows.Forms.ImageList();
            m_saveBtn.ImageList.Images.Add(Resources.ReportCreator.SaveBtn);
            m_saveBtn.ImageList.TransparentColor = System.Drawing.Color.White;
            m_saveBtn.ImageList.ImageSize = new System.Drawing.Size(20, 20);
            m_saveBtn.ImageIndex = 0;
            m_saveBtn.ImageAlign = ContentAlignment.MiddleCenter;
        }

        /// <summary>
        /// Localize the form
        /// </summary>
        internal void LocalizeForm()
        {
            this.Text = Resources.ReportCreator.RepConfigForm_Title;

            m_repConfigLbl.Text = Resources.ReportCreator.RepConfigForm_ReportConfigLbl;
            m_editReportLayoutBtn.Text = Resources.ReportCreator.RepConfigForm_EditReportLayout;
            m_editQryBtn.Text = Resources.ReportCreator.RepConfigForm_EditQuery;
            m_outputTypeLbl.Text = Resources.ReportCreator.RepConfig_OutputTypeField;
            m_targetAttrLbl.Text = Resources.ReportCreator.RepConfig_TargetField;
            m_exportFilePathLbl.Text = Resources.ReportCreator.RepConfigForm_ExportFile;
            m_okBtn.Text = Resources.ReportCreator.OK;
            m_cancelBtn.Text = Resources.ReportCreator.Cancel;
            m_overrideFileChkBox.Text = ReportCreator.Resources.ReportCreator.RepConfig_OverwriteField;
            m_showPrintOptionsChkBox.Text = Resources.ReportCreator.RepConfig_ShowPrintOptionsField;
            m_allInOneChkBox.Text = ReportCreator.Resources.ReportCreator.RepConfig_AllInOneField;
            Migrator_Description.Text = ReportCreator.Resources.ReportCreator.RCFConvert_Descrip;

        }//LocalizeForm()

        /// <summary>
        /// This function is used by outer module until fields of form are destroyed (after the dialog has been closed).
        /// </summary>
        /// <returns></returns>
        internal string LastEditedReportConfigurationName()
        {
            // Returns an empty string after a delete or when no config was ever chosen.
            if (m_currentReportConfig != null)
            {
                return m_currentReportConfig.Name;
            }

            return string.Empty;
        }//LastEditedReportConfigurationName()

        /// <summary>
        /// This function loads report configuration from designated file.
        /// </summary>
        internal void SetCurrentReportConfig(string name)
        {
            try
            {
                // A legacy file is not parsed. Every control stays disabled until the migrator
                // converts it and it is reloaded.
                if (Manager.Instance.IsLegacyReportConfig(name))
                {
                    //Show the RCF Migrator warning and disable all the function of currently selected RCF
                    this.ShowMigratorWarning(true);
                    m_currentReportConfig = null;
                    this.DisableAllFuntions();
                    UpdateSaveDeleteOkBtnState();
                }
                else
                {
                    this.ShowMigratorWarning(false);
                    // If this throws ReportCreatorException, the previous config and field values
                    // remain.
                    m_currentReportConfig = ReportConfiguration.FromXmlFile(Manager.Instance.GetCurrentReportFilesDirectory(), name);
                    UpdateCurrentRepConfigFields();
                }
            }
            catch (ReportCreatorException e)
            {
                MessageHelper.ShowError(e);
            }
        }//SetCurrentReportConfig()

        private void ShowMigratorWarning(bool value)
        {
            m_warningIcon.Visible = value;
            Migrator_Description.Visible = value;
        }//ShowMigratorWarning()

        private void DisableAllFuntions()
        {
            m_deleteBtn.Enabled = false;
            m_saveBtn.Enabled = false;
            m_editQryBtn.Enabled = false;
            m_editReportLayoutBtn.Enabled = false;

            m_oneReportDwgRadioBtn.Enabled = false;
            m_oneReportObjRadioBtn.Enabled = false;
            m_oneReportRadioBtn.Enabled = false;

            m_overrideFileChkBox.Enabled = false;
            m_showPrintOptionsChkBox.Enabled = false;
            m_allInOneChkBox.Enabled = false;

            m_targetCmbBox.Enabled = false;
            m_exportFilePathTxtBox.Enabled = false;
            m_exportDirBrowseBtn.Enabled = false;
            m_varsBtn.Enabled = false;

        }//DisableAllFunctions()

        /// <summary>
        /// This function update fields in form by fields in m_currentRepConfiguration.
        /// </summary>
        private void UpdateCurrentRepConfigFields()
        {
            if (m_currentReportConfig != null)
            {
                //Update combo box selection: Member RepConfigCmbBox_SelectionChange... can come here 
                if ((m_repConfigCmbBox.SelectedItem == null || ((!m_currentReportConfig.IsNew) &&
                    (m_currentReportConfig.Name != null) &&
                    ((m_repConfigCmbBox.SelectedItem as string) != m_currentReportConfig.Name))))
                {
                    int index = m_repConfigCmbBox.Items.IndexOf(m_currentReportConfig.Name);
                    m_repConfigCmbBox.SelectedIndex = index;

                    //In case index == -1 we stop here to avoid processing on empty data.
                    if (index == -1)
                    {
                        return;
                    }
                }
                if (m_currentReportConfig.IsNew)
                {
                    // Works only when DropDownStyle is DropDown, which both callers set
                    // beforehand. Selecting the name lets the user type over it.
                    m_repConfigCmbBox.Text = m_currentReportConfig.Name;
                    m_repConfigCmbBox.SelectAll();
                }

                //Buttons and fields
                m_editQryBtn.Enabled = true;
                m_editReportLayoutBtn.Enabled = true;

                m_oneReportRadioBtn.Enabled = true;
                m_oneReportDwgRadioBtn.Enabled = true;
                m_oneReportObjRadioBtn.Enabled = true;
                switch (m_currentReportConfig.OutputType)
                {
                    case OutputType.OneReportPerProject:
                        m_oneReportRadioBtn.Checked = true;
                        break;
                    case OutputType.OneReportPerDrawing:
                        m_oneReportDwgRadioBtn.Checked = true;
                        break;
                    case OutputType.OneReportPerObject:
                        m_oneReportObjRadioBtn.Checked = true;
                        break;
                }

                m_targetCmbBox.Enabled = true;
                m_targetCmbBox.SelectedItem = m_currentReportConfig.TargetType;

                m_exportFilePathTxtBox.Enabled = true;
                m_exportFilePathTxtBox.Text = m_currentReportConfig.ExportFilePath;
                m_exportDirBrowseBtn.Enabled = true;
                m_varsBtn.Enabled = true;

                m_overrideFileChkBox.Enabled = true;
                m_overrideFileChkBox.Checked = m_currentReportConfig.ExportFileOverwrite;
                m_showPrintOptionsChkBox.Enabled = true;
                m_showPrintOptionsChkBox.Checked = m_currentReportConfig.ShowPrintOptions;
                m_allInOneChkBox.Enabled = true;
                m_allInOneChkBox.Checked = m_currentReportConfig.AllInOne;

            }
            else
            {
                // No config: clear and disable everything, so the edit handlers have nothing to
                // write to.
                m_repConfigCmbBox.SelectedIndex = -1;

                m_editQryBtn.Enabled = false;
                m_editReportLayoutBtn.Enabled = false;

                m_oneReportRadioBtn.Enabled = false;
                m_oneReportDwgRadioBtn.Enabled = false;
                m_oneReportObjRadioBtn.Enabled = false;

                m_targetCmbBox.Enabled = false;
                m_targetCmbBox.SelectedIndex = -1;

                m_exportFilePathTxtBox.Enabled = false;
                m_exportFilePathTxtBox.Clear();
                m_exportDirBrowseBtn.Enabled = false;
                m_varsBtn.Enabled = false;

                m_overrideFileChkBox.Enabled = false;
                m_overrideFileChkBox.Checked = false;
                m_showPrintOptionsChkBox.Enabled = false;
                m_showPrintOptionsChkBox.Checked = false;
                m_allInOneChkBox.Enabled = false;
                m_allInOneChkBox.Checked = false;

            }// if current repConfig == null ... else

            // Runs for both branches except the early return above.
            UpdateSaveDeleteOkBtnState();
        }//UpdateCurrentRepConfigFields()

        /// <summary>
        /// This function updates combo box of available report configurations.
        /// </summary>
        private void UpdateAvailableRepConfigs()
        {
            // The selection is remembered by name because the items are rebuilt below.
            string lastSelected = null;
            if (m_repConfigCmbBox.SelectedItem != null)
            {
                lastSelected = m_repConfigCmbBox.SelectedItem as string;
            }

            m_repConfigCmbBox.Items.Clear();
            // "New" always sits at index 0, and saved configs follow in the order the Manager
            // returns them.
            m_repConfigCmbBox.Items.Add(Resources.ReportCreator.New);

            System.Collections.Specialized.StringCollection allReports = Manager.Instance.GetAllAvailableReportConfigs();
            // A null result is treated as no saved configs.
            if (allReports != null)
            {
                foreach (string repName in allReports)
                {
                    m_repConfigCmbBox.Items.Add(repName);
                }
            }

            //Restore selection
            if (!string.IsNullOrEmpty(lastSelected))
            {
                // IndexOf returns -1 if the name no longer exists, which clears the selection.
                m_repConfigCmbBox.SelectedIndex = m_repConfigCmbBox.Items.IndexOf(lastSelected);
            }
        }//UpdateAvailableRepConfigs()

        /// <summary>
        /// This function updates the State of Enabled property of save button.
        /// </summary>
        private void UpdateSaveDeleteOkBtnState()
        {
            // OK needs any config, Delete needs one that has a file, and Save needs unsaved
            // changes.
            m_okBtn.Enabled = (m_currentReportConfig != null);
            m_deleteBtn.Enabled = (m_currentReportConfig != null && !m_currentReportConfig.IsNew);
            m_saveBtn.Enabled = (m_currentReportConfig != null && m_currentReportConfig.ChangesUnsaved);
        }//UpdateSaveDeleteOkBtnState()

        /// <summary>
        /// This function create new report configuration
        /// </summary>
        /// <returns>Indicates whether new report configuration has been created</returns>
        private bool CreateNewReportConfig()
        {
            //Create first dialog - which case do we choose?
            NewReportForm selectionFormDlg = new NewReportForm();
            bool createdNewConfig = false;
            // On cancel the current config is kept, but the fields are still refreshed below.
            if (selectionFormDlg.ShowDialog() == DialogResult.OK)
            {
                createdNewConfig = true;
                if (selectionFormDlg.GetChoosenReportType() == NewReportType.Blank)
                {
                    m_currentReportConfig = ReportConfiguration.CreateBlankReport(Manager.Instance.GetCurrentReportFilesDirectory());
                }
                else
                {
                    string templateName = selectionFormDlg.TemplateReportName();
                    m_currentReportConfig = ReportConfiguration.CreateFromTemplate(templateName, Manager.Instance.GetCurrentReportFilesDirectory());
                }
            }

            UpdateCurrentRepConfigFields();
            return createdNewConfig;
        }//CreateNewReportConfig()

        /// <summary>
        /// This function perform saving of currently specified report configuration.
        /// </summary>
        /// <returns>Indicates if report configuration has been saved.</returns>
        private bool SaveCurrentReportConfig()
        {
            // Nothing to write counts as success, so OK still closes the dialog. Callers must
            // ensure m_currentReportConfig is not null.
            if (!m_currentReportConfig.ChangesUnsaved)
            {
                return true;
            }

            // The combo text is the name being saved. When it still equals the localized "New"
            // entry, the config keeps its own generated name.
            string reportName = m_repConfigCmbBox.Text; //resume on some particular string won't work because of possible translations.
            string newItemName = Resources.ReportCreator.New;

            bool reportSaved = false;
            try
            {
                //Now we need to save selected report.
                if (reportName != newItemName)
                {
                    // The setter may throw ValidationException, which is caught below and leaves
                    // the file unwritten.
                    m_currentReportConfig.Name = reportName; //it will check name for forbidden characters
                }

                // Written before the list is touched, so a failed write leaves the combo box
                // unchanged.
                m_currentReportConfig.ToXmlFile(Manager.Instance.GetCurrentReportFilesDirectory());


                int index = m_repConfigCmbBox.Items.Add(reportName);
                m_repConfigCmbBox.SelectedIndex = index;


                reportSaved = true;
            }
            catch (ValidationException e) //we had no way to know name was incorrect before
            {
                ValidationInfoForm infoForm = new ValidationInfoForm(e);
                infoForm.ShowDialog();
            }
            catch (ReportCreatorException e)
            {
                MessageHelper.ShowError(e);
            }

            // Refreshed after both success and failure so Save reflects ChangesUnsaved.
            UpdateSaveDeleteOkBtnState();

            return reportSaved;
        }//SaveCurrentReportConfig()

        /// <summary>
        /// This function handles the load event of the form.
        /// </summary>
        private void OnReportConfigurationForm_Load(object sender, System.EventArgs e)
        {
            UpdateAvailableRepConfigs();

            //Support outputType tooltips
            TypeConverter oneReportPerProjTC = TypeDescriptor.GetConverter(OutputType.OneReportPerProject);

            // Each radio button's Tag holds the OutputType it stands for.
            m_oneReportRadioBtn.Tag = OutputType.OneReportPerProject;
            m_oneReportRadioBtn.Text = oneReportPerProjTC.ConvertToString(OutputType.OneReportPerProject);

            m_oneReportDwgRadioBtn.Tag = OutputType.OneReportPerDrawing;
            m_oneReportDwgRadioBtn.Text = oneReportPerProjTC.ConvertToString(OutputType.OneReportPerDrawing);

            m_oneReportObjRadioBtn.Tag = OutputType.OneReportPerObject;
            m_oneReportObjRadioBtn.Text = oneReportPerProjTC.ConvertToString(OutputType.OneReportPerObject);

            // Assigning DataSource in the constructor selects the first TargetType, so clear it
            // until a config is shown.
            m_targetCmbBox.SelectedIndex = -1;

            //We also load one report if selected during creation.
            if (SelectNewOnStartup)
            {
                // Index 0 is always the "New" entry, added first by UpdateAvailableRepConfigs.
                m_repConfigCmbBox.SelectedIndex = 0; //need to entry from main menu

                // Makes the combo editable so the new config can be named.
                m_repConfigCmbBox.DropDownStyle = ComboBoxStyle.DropDown;
                // Cancelling the new-report dialog closes the whole form when it was opened to
                // create one.
                if (!CreateNewReportConfig())
                {
                    Close();
                    return;
                }
            }
            else
            {
                UpdateCurrentRepConfigFields();
            }

        }//OnReportConfigurationForm_Load()

        /// <summary>
        /// This function handles the selection change committed in combo box.
        /// </summary>
        private void OnRepConfigComboBox_SelectionChangeCommitted(object sender, System.EventArgs e)
        {
            //in this mode, call stack looks like: CurrentReportConfigs_SelectedIndexChanged -> OnRepConfigCmbBox_DropDown -> 
            //-> OnRepConfigComboBox_SelectionChange...
            //and we need to remove combo box selection when OnRepConfigCmbBox_DropDown called
            if (m_forbidRepConfigCmbBoxIndexChange)
            {
                return;
            }

            int i = m_repConfigCmbBox.SelectedIndex;
            if (i != -1)
            {
                if (i == 0)
                {
                    //special case: we would like to use "RepConfigCmbBox_SelectedIndexChanged()" on every selection change,
                    //              but for some reason it does not works when we select item we have selected before.
                    m_repConfigCmbBox.DropDownStyle = ComboBoxStyle.DropDownList;
                    m_repConfigCmbBox.DropDownStyle = ComboBoxStyle.DropDown;

                    CreateNewReportConfig();
                    return;
                }
                else
                {
                    //standard case: just load some file
                    m_repConfigCmbBox.DropDownStyle = ComboBoxStyle.DropDownList;
                    SetCurrentReportConfig(m_repConfigCmbBox.SelectedItem as string);
                }
            }

        }//OnRepConfigComboBox_SelectionChangeCommitted()

        /// <summary>
        /// This function handles dropped list of combo box.
        /// </summary>
        private void OnRepConfigCmbBox_DropDown(object sender, System.EventArgs e)
        {
            // Cleared on every opening so the suppression covers only the one commit that follows
            // a failed save.
            m_forbidRepConfigCmbBoxIndexChange = false;

            //we must validate current report config before switching modes
            if (m_currentReportConfig != null && m_currentReportConfig.ChangesUnsaved)
            {
                // A new config prompts for saving only once it has a query. A new config without
                // one is passed over and the list is rebuilt without asking.
                if (m_currentReportConfig.IsNew) //in this case we allow to perform dirty save.
                {
                    //temporary validation before we will find what's wrong by OO way
                    if (m_currentReportConfig.Query != null)
                    {
                        if (MessageHelper.ShowYNQuestion(Resources.ReportCreator.Msg_SaveModifiedRepConfig) == DialogResult.Yes)
                        {
                            if (!SaveCurrentReportConfig())
                            {
                                //restore previosly selected item
                                m_repConfigCmbBox.IntegralHeight = !m_repConfigCmbBox.IntegralHeight; //this method is undocumented,
                                m_repConfigCmbBox.IntegralHeight = !m_repConfigCmbBox.IntegralHeight; //but it is normal way to clear m_repConfigCmbBox dropped list.
                                // Set after a failed save so the SelectionChangeCommitted raised
                                // by this same drop-down returns early, and the unsaved config
                                // stays current instead of being replaced by the clicked entry.
                                m_forbidRepConfigCmbBoxIndexChange = true;
                                return;
                            }
                        }
                    }
                }
                else
                {
                    if (MessageHelper.ShowYNQuestion(Resources.ReportCreator.Msg_SaveModifiedRepConfig) == DialogResult.Yes)
                    {
                        if (!SaveCurrentReportConfig())
                        {
                            //restore previosly selected item
                            m_repConfigCmbBox.IntegralHeight = !m_repConfigCmbBox.IntegralHeight; //this method is undocumented,
                            m_repConfigCmbBox.IntegralHeight = !m_repConfigCmbBox.IntegralHeight; //but it is normal way to clear m_repConfigCmbBox dropped list.
                            m_forbidRepConfigCmbBoxIndexChange = true;
                            return;
                        }
                    }
                }

            }

            //update list every time it is viewed
            UpdateAvailableRepConfigs();

        }//OnRepConfigCmbBox_DropDown()

        /// <summary>
        /// This function handles the click event from edit report layout button.
        /// </summary>
        private void OnEditReportLayoutBtn_Click(object sender, System.EventArgs e)
        {
            // The layout designer opens only once a query exists. Otherwise the click does
            // nothing.
            if (m_currentReportConfig.Query != null)
            {
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    Manager.Instance.StartDesigner(m_currentReportConfig);
                }
                catch (ReportCreatorException ex)
                {
                    MessageHelper.ShowError(ex);
                }
                finally
                {
                    // Restored even when the designer throws something other than
                    // ReportCreatorException.
                    Cursor.Current = Cursors.Default;
                }
            }
        }//OnEditReportLayoutBtn

        /// <summary>
        /// This function shows query definition dialog
        /// </summary>
        private void OnEditQryBtn_Click(object sender, System.EventArgs e)
        {
            // This assignment happens before the dialog opens, so it persists even if the user
            // cancels.
            if (m_currentReportConfig.Query == null)
            {
                m_currentReportConfig.Query = new QueryDefinition();
            }

            //Copy query definition in order to avoid modification when user press cancel button
            QueryDefinition qry = m_currentReportConfig.Query.Clone();

            QueryDefinitionForm queryForm = new QueryDefinitionForm(qry);
            if (queryForm.ShowDialog() == DialogResult.OK)
            {
                // The edited clone replaces the original only on OK.
                m_currentReportConfig.Query = qry;

                //Directly save in order to avoid failed command execution (starting the report (rdlc) on an outdated ReportConfig.xml)
                if (m_currentReportConfig.IsNew == false)
                {
                    try
                    {
                        m_currentReportConfig.ToXmlFile(Manager.Instance.GetCurrentReportFilesDirectory());
                    }
                    catch (Exception)
                    {
                        //Nothing. Changes are registered in changeUnsaved

                        //If this save failed, it will eventually succeed.
                        //Doing nothing here prevents the user from seeing an error message,
                        //that he can't do anything with anyway. (the will be another message for invalid file later)
                    }//catch
                }//if

            }//OK pressed in QueryDefinition modal dialog
        }//OnEditQryBtn_Click()

        /// <summary>
        /// This function shows a browse for folder dialog to select the path where the report should be exported to.
        /// </summary>
        private void OnExportDirBrowseBtn_Click(object sender, System.EventArgs e)
        {
            FolderBrowserDialog folderBrowser = new FolderBrowserDialog();
            folderBrowser.Description = Resources.ReportCreator.OutputFolderBrowserDescription;

            string initSelectedPath = m_currentReportConfig.ExportFilePath;
            // Only an existing folder seeds the dialog. Otherwise it opens at its default
            // location.
            if (initSelectedPath != null && !String.IsNullOrEmpty(initSelectedPath) && System.IO.Directory.Exists(initSelectedPath))
            {
                folderBrowser.SelectedPath = initSelectedPath;
            }

            if (folderBrowser.ShowDialog() == DialogResult.OK)
            {
                string selectedPath = folderBrowser.SelectedPath;

                //Ensure selection has a trailing backslash
                //This prevents saving a file to incorrect place and allows to just append the file name in the report creation process.
                if (!selectedPath.EndsWith("/", StringComparison.Ordinal) && !selectedPath.EndsWith("\\", StringComparison.Ordinal))
                {
                    // Example: "C:\Reports" becomes "C:\Reports\". A path already ending in "/" or
                    // "\" is kept unchanged.
                    selectedPath = selectedPath + Path.DirectorySeparatorChar;
                }

                m_currentReportConfig.ExportFilePath = selectedPath;
                // Setting the text raises TextChanged, which writes the same value back and
                // refreshes the buttons.
                m_exportFilePathTxtBox.Text = m_currentReportConfig.ExportFilePath;
            }
        }//OnExportDirBrowseBtn_Click()

        /// <summary>
        /// This function handles the click event from OK button.
        /// </summary>
        private void OnOKBtn_Click(object sender, System.EventArgs e)
        {
            // The dialog stays open when saving fails, so the user can correct the name or path.
            if (SaveCurrentReportConfig())
            {
                this.DialogResult = DialogResult.OK;
                Close();
            }

        }//OnOKBtn_Click()

        /// <summary>
        /// This function handles the click event from delete button.
        /// </summary>
        private void OnDeleteBtn_Click(object sender, System.EventArgs e)
        {
            if (m_currentReportConfig == null)
            {
                return;
            }

            if (MessageHelper.ShowYNQuestion(Resources.ReportCreator.Msg_RepConfigDeleteConfirmation) == DialogResult.Yes)
            {
                // A new config has no file yet, so it is simply discarded.
                if (!m_currentReportConfig.IsNew)
                {
                    //If deleting the file fails, we need to store the path,
                    //to display it in the error message.
                    //(Currently, the info is removed in UpdateCurrentRepConfigFields)
                    string fullFilePath = m_currentReportConfig.FullFilePath; 

                    // DirectoryNotFoundException derives from IOException, so its catch must stay
                    // ahead of the IOException one. A missing file in an existing folder raises
                    // nothing from File.Delete.
                    try
                    {
                        // With no file path nothing is deleted, and the config and fields stay as
                        // they are.
                        if (m_currentReportConfig.FullFilePath != null)
                        {
                            File.Delete(m_currentReportConfig.FullFilePath);
                            // Cleared only after a successful delete. On any caught exception the
                            // form keeps showing the config.
                            m_currentReportConfig = null;
                            UpdateCurrentRepConfigFields();
                        }
                    }
                    catch (DirectoryNotFoundException)
                    {
                        MessageHelper.ShowError(String.Format(Resources.ReportCreator.Msg_FileNotFound, fullFilePath));
                    }
                    catch (IOException ioe)
                    {
                        MessageHelper.ShowError(Resources.ReportCreator.Msg_FileInUse, ioe);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        MessageHelper.ShowError(Resources.ReportCreator.Msg_DeletePermissionRequired);
                    }
                }
                else
                {
                    m_currentReportConfig = null;
                    UpdateCurrentRepConfigFields();
                }
            }//Deletion accepted
        }//OnDeleteBtn_Click()

        /// <summary>
        /// This function handles the changes of exportFilePathTxtBox.
        /// </summary>
        private void OnExportFilePathTxtBox_TextChanged(object sender, System.EventArgs e)
        {
            // These handlers also fire when fields are set or cleared in code. The null check
            // covers the cleared state.
            if (m_currentReportConfig != null)
            {
                m_currentReportConfig.ExportFilePath = m_exportFilePathTxtBox.Text;
            }

            UpdateSaveDeleteOkBtnState();
        }//OnExportFilePathTxtBox_TextChanged()

        /// <summary>
        /// This function handles the changes of Override File check box.
        /// </summary>
        private void OnOverrideFileChkBox_CheckedChanged(object sender, System.EventArgs e)
        {
            if (m_currentReportConfig != null)
            {
                m_currentReportConfig.ExportFileOverwrite = m_overrideFileChkBox.Checked;
            }

            UpdateSaveDeleteOkBtnState();
        }//OnOverrideFileChkBox_CheckedChanged()

        /// <summary>
        /// This function handles the changes of Show Print Options check box.
        /// </summary>
        private void OnShowPrintOptionsChkBox_CheckedChanged(object sender, System.EventArgs e)
        {
            if (m_currentReportConfig != null)
            {
                m_currentReportConfig.ShowPrintOptions = m_showPrintOptionsChkBox.Checked;
            }

            UpdateSaveDeleteOkBtnState();
        }//OnShowPrintOptionsChkBox_CheckedChanged()

        /// <summary>
        /// This function handles the changes of All In One check box.
        /// </summary>
        private void OnAllInOneChkBox_CheckedChanged(object sender, System.EventArgs e)
        {
            if (m_currentReportConfig != null)
            {
                m_currentReportConfig.AllInOne = m_allInOneChkBox.Checked;
            }

            UpdateSaveDeleteOkBtnState();
        }//OnAllInOneChkBox_CheckedChanged()

        /// <summary>
        /// This function handles the changes of One Report Per Project radio button.
        /// </summary>
        private void OnOneReportRadioBtn_CheckedChanged(object sender, System.EventArgs e)
        {
            // CheckedChanged fires for the button losing the check as well as for the one gaining
            // it. Only the gaining one writes, so each change is recorded once.
            if (m_currentReportConfig != null && m_oneReportRadioBtn.Checked)
            {
                m_currentReportConfig.OutputType = OutputType.OneReportPerProject;
                UpdateSaveDeleteOkBtnState();
            }
        }//OnOneReportRadioBtn_CheckedChanged()

        /// <summary>
        /// This function handles the changes of One Report Per Dwg radio button.
        /// </summary>
        private void OnOneReportDwgRadioBtn_CheckedChanged(object sender, System.EventArgs e)
        {
            if (m_currentReportConfig != null && m_oneReportDwgRadioBtn.Checked)
            {
                m_currentReportConfig.OutputType = OutputType.OneReportPerDrawing;
                UpdateSaveDeleteOkBtnState();
            }
        }//OnOneReportDwgRadioBtn_CheckedChanged()

        /// <summary>
        /// This function handles the changes of One Report Per Object radio button.
        /// </summary>
        private void OnOneReportObjRadioBtn_CheckedChanged(object sender, System.EventArgs e)
        {
            if (m_currentReportConfig != null && m_oneReportObjRadioBtn.Checked)
            {
                m_currentReportConfig.OutputType = OutputType.OneReportPerObject;
                UpdateSaveDeleteOkBtnState();
            }
        }//OnOneReportObjRadioBtn_CheckedChanged()

        /// <summary>
        /// Show a form with a description of global variables, that can be used to parameterize the report path.
        /// </summary>
        private void OnVarsBtn_Click(object sender, System.EventArgs e)
        {
            VariablesInfoForm infoForm = new VariablesInfoForm();
            infoForm.ShowDialog();
        }//OnVarsBtn_Click()

        /// <summary>
        /// This function handles the click event from cancel button.
        /// </summary>
        private void OnCancelBtn_Click(object sender, System.EventArgs e)
        {
            // The button is also the form's CancelButton, so Esc ends up here too.
            this.DialogResult = DialogResult.Cancel;
            Close();
        }//OnCancelBtn_Click()

        private void OnSaveBtn_Click(object sender, System.EventArgs e)
        {
            if (SaveCurrentReportConfig())
            {
                // Once saved, the entry is shown read-only like any other saved config.
                m_repConfigCmbBox.DropDownStyle = ComboBoxStyle.DropDownList;
            }
        }//OnSaveBtn_Click()

        /// <summary>
        /// This function handles the selection change committed event in target combo box.
        /// </summary>
        private void OnTargetCmbBox_SelectionChangeCommitted(object sender, System.EventArgs e)
        {
            if (m_currentReportConfig != null)
            {
                // Items are boxed TargetType values from the enum data source. This event fires
                // only on user action, so selections set in code are not written back.
                m_currentReportConfig.TargetType = (TargetType)m_targetCmbBox.SelectedItem;
                UpdateSaveDeleteOkBtnState();
            }
        }//OnTargetCmbBox_SelectionChangeCommitted()

        /// <summary>
        /// This function handles key down event in order to allow ctrl-s
        /// </summary>
        private void OnReportConfigurationForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            //check for ctrl-s
            if (e.KeyCode == Keys.S && e.Control && m_currentReportConfig != null)
            {
                SaveCurrentReportConfig();
            }

        }//OnReportConfigurationForm_KeyDown()

        /// <summary>
        /// This function handles the click event in warning icon in order to trigger the RCF Migrator
        /// </summary>
        private void m_warningIcon_Click(object sender, System.EventArgs e)
        {
            RCTriggerRCFMigrator();

        }//m_warningIcon_Click()

        /// <summary>
        /// This function handles the click event in Migrator_Description in order to trigger the RCF Migrator
        /// </summary>
        private void Migrator_Description_Click(object sender, System.EventArgs e)
        {
            RCTriggerRCFMigrator();

        }//Migrator_Description_Click()

        /// <summary>
        /// This function handles the trigger of the RCF Migrator tool
        /// </summary>
        private void RCTriggerRCFMigrator() 
        {
            //launch the RCF Migrator tool. Pass the selected RepConfig
            bool rcWasMigrated = MigratorTaskDialog.ShowRCFMigratorDialog(this.m_repConfigCmbBox.SelectedItem as string, this);

            //load the migrated repConfig
            if (rcWasMigrated)
            {
                // Reloaded through the legacy check again. A converted file now loads normally and
                // re-enables the fields.
                this.SetCurrentReportConfig(m_repConfigCmbBox.SelectedItem as string);
            }

        }//RCTriggerRCFMigrator()

        /// <summary>
        /// Clean up any resources being used.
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
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportConfigurationForm));
            m_repConfigCmbBox = new AutoSizeComboBox();
            m_repConfigLbl = new System.Windows.Forms.Label();
            m_targetAttrLbl = new System.Windows.Forms.Label();
            m_mainTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            m_varsBtn = new System.Windows.Forms.Button();
            m_overrideFileChkBox = new System.Windows.Forms.CheckBox();
            m_exportFilePathTxtBox = new System.Windows.Forms.TextBox();
            m_exportFilePathLbl = new System.Windows.Forms.Label();
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            m_okBtn = new System.Windows.Forms.Button();
            m_cancelBtn = new System.Windows.Forms.Button();
            panel1 = new System.Windows.Forms.Panel();
            m_oneReportObjRadioBtn = new System.Windows.Forms.RadioButton();
            m_oneReportDwgRadioBtn = new System.Windows.Forms.RadioButton();
            m_oneReportRadioBtn = new System.Windows.Forms.RadioButton();
            m_outputTypeLbl = new System.Windows.Forms.Label();
            m_repDataLinePanel = new System.Windows.Forms.Panel();
            m_exportDirBrowseBtn = new System.Windows.Forms.Button();
            m_showPrintOptionsChkBox = new System.Windows.Forms.CheckBox();
            m_allInOneChkBox = new System.Windows.Forms.CheckBox();
            m_saveBtn = new System.Windows.Forms.Button();
            m_deleteBtn = new System.Windows.Forms.Button();
            m_targetCmbBox = new System.Windows.Forms.ComboBox();
            m_editQryBtn = new System.Windows.Forms.Button();
            m_editReportLayoutBtn = new System.Windows.Forms.Button();
            m_warningIcon = new System.Windows.Forms.PictureBox();
            Migrator_Description = new System.Windows.Forms.Label();
            m_toolTip = new System.Windows.Forms.ToolTip(components);
            m_mainTableLayoutPanel.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)m_warningIcon).BeginInit();
            SuspendLayout();
            // 
            // m_repConfigCmbBox
            // 
            m_repConfigCmbBox.DropDownStyle = ComboBoxStyle.DropDownList;
            m_repConfigCmbBox.FormattingEnabled = true;
            resources.ApplyResources(m_repConfigCmbBox, "m_repConfigCmbBox");
            m_repConfigCmbBox.Name = "m_repConfigCmbBox";
            m_repConfigCmbBox.DropDown += new System.EventHandler(OnRepConfigCmbBox_DropDown);
            m_repConfigCmbBox.SelectionChangeCommitted += new System.EventHandler(OnRepConfigComboBox_SelectionChangeCommitted);
            // 
            // m_repConfigLbl
            // 
            resources.ApplyResources(m_repConfigLbl, "m_repConfigLbl");
            m_repConfigLbl.BackColor = System.Drawing.Color.Transparent;
            m_mainTableLayoutPanel.SetColumnSpan(m_repConfigLbl, 2);
            m_repConfigLbl.Name = "m_repConfigLbl";
            // 
            // m_targetAttrLbl
            // 
            resources.ApplyResources(m_targetAttrLbl, "m_targetAttrLbl");
            m_targetAttrLbl.BackColor = System.Drawing.Color.Transparent;
            m_mainTableLayoutPanel.SetColumnSpan(m_targetAttrLbl, 2);
            m_targetAttrLbl.ForeColor = System.Drawing.SystemColors.ControlText;
            m_targetAttrLbl.Name = "m_targetAttrLbl";
            // 
            // m_mainTableLayoutPanel
            // 
            resources.ApplyResources(m_mainTableLayoutPanel, "m_mainTableLayoutPanel");
            m_mainTableLayoutPanel.Controls.Add(m_varsBtn, 4, 10);
            m_mainTableLayoutPanel.Controls.Add(m_repConfigLbl, 0, 0);
            m_mainTableLayoutPanel.Controls.Add(m_overrideFileChkBox, 1, 11);
            m_mainTableLayoutPanel.Controls.Add(m_exportFilePathTxtBox, 1, 10);
            m_mainTableLayoutPanel.Controls.Add(m_exportFilePathLbl, 1, 9);
            m_mainTableLayoutPanel.Controls.Add(m_repConfigCmbBox, 1, 1);
            m_mainTableLayoutPanel.Controls.Add(m_targetAttrLbl, 0, 7);
            m_mainTableLayoutPanel.Controls.Add(tableLayoutPanel1, 1, 15);
            m_mainTableLayoutPanel.Controls.Add(panel1, 1, 6);
            m_mainTableLayoutPanel.Controls.Add(m_outputTypeLbl, 0, 5);
            m_mainTableLayoutPanel.Controls.Add(m_repDataLinePanel, 0, 14);
            m_mainTableLayoutPanel.Controls.Add(m_exportDirBrowseBtn, 2, 10);
            m_mainTableLayoutPanel.Controls.Add(m_showPrintOptionsChkBox, 1, 12);
            m_mainTableLayoutPanel.Controls.Add(m_allInOneChkBox, 1, 13);
            m_mainTableLayoutPanel.Controls.Add(m_saveBtn, 2, 1);
            m_mainTableLayoutPanel.Controls.Add(m_deleteBtn, 3, 1);
            m_mainTableLayoutPanel.Controls.Add(m_targetCmbBox, 1, 8);
            m_mainTableLayoutPanel.Controls.Add(m_editQryBtn, 1, 3);
            m_mainTableLayoutPanel.Controls.Add(m_editReportLayoutBtn, 1, 4);
            m_mainTableLayoutPanel.Controls.Add(m_warningIcon, 0, 1);
            m_mainTableLayoutPanel.Controls.Add(Migrator_Description, 1, 2);
            m_mainTableLayoutPanel.Name = "m_mainTableLayoutPanel";
            // 
            // m_varsBtn
            // 
            resources.ApplyResources(m_varsBtn, "m_varsBtn");
            m_varsBtn.Name = "m_varsBtn";
            m_varsBtn.UseVisualStyleBackColor = true;
            m_varsBtn.Click += new System.EventHandler(OnVarsBtn_Click);
            // 
            // m_overrideFileChkBox
            // 
            resources.ApplyResources(m_overrideFileChkBox, "m_overrideFileChkBox");
            m_overrideFileChkBox.BackColor = System.Drawing.Color.Transparent;
            m_overrideFileChkBox.Name = "m_overrideFileChkBox";
            m_overrideFileChkBox.UseVisualStyleBackColor = false;
            m_overrideFileChkBox.CheckedChanged += new System.EventHandler(OnOverrideFileChkBox_CheckedChanged);
            // 
            // m_exportFilePathTxtBox
            // 
            resources.ApplyResources(m_exportFilePathTxtBox, "m_exportFilePathTxtBox");
            m_exportFilePathTxtBox.Name = "m_exportFilePathTxtBox";
            m_exportFilePathTxtBox.TextChanged += new System.EventHandler(OnExportFilePathTxtBox_TextChanged);
            // 
            // m_exportFilePathLbl
            // 
            resources.ApplyResources(m_exportFilePathLbl, "m_exportFilePathLbl");
            m_exportFilePathLbl.BackColor = System.Drawing.Color.Transparent;
            m_exportFilePathLbl.ForeColor = System.Drawing.SystemColors.ControlText;
            m_exportFilePathLbl.Name = "m_exportFilePathLbl";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            tableLayoutPanel1.Controls.Add(m_okBtn, 0, 0);
            tableLayoutPanel1.Controls.Add(m_cancelBtn, 2, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // m_okBtn
            // 
            resources.ApplyResources(m_okBtn, "m_okBtn");
            m_okBtn.Name = "m_okBtn";
            m_okBtn.UseVisualStyleBackColor = true;
            m_okBtn.Click += new System.EventHandler(OnOKBtn_Click);
            // 
            // m_cancelBtn
            // 
            resources.ApplyResources(m_cancelBtn, "m_cancelBtn");
            m_cancelBtn.DialogResult = DialogResult.Cancel;
            m_cancelBtn.Name = "m_cancelBtn";
            m_cancelBtn.UseVisualStyleBackColor = true;
            m_cancelBtn.Click += new System.EventHandler(OnCancelBtn_Click);
            // 
            // panel1
            // 
            resources.ApplyResources(panel1, "panel1");
            panel1.BackColor = System.Drawing.Color.Transparent;
            panel1.Controls.Add(m_oneReportObjRadioBtn);
            panel1.Controls.Add(m_oneReportDwgRadioBtn);
            panel1.Controls.Add(m_oneReportRadioBtn);
            panel1.Name = "panel1";
            // 
            // m_oneReportObjRadioBtn
            // 
            resources.ApplyResources(m_oneReportObjRadioBtn, "m_oneReportObjRadioBtn");
            m_oneReportObjRadioBtn.ForeColor = System.Drawing.SystemColors.ControlText;
            m_oneReportObjRadioBtn.Name = "m_oneReportObjRadioBtn";
            m_oneReportObjRadioBtn.UseVisualStyleBackColor = true;
            m_oneReportObjRadioBtn.CheckedChanged += new System.EventHandler(OnOneReportObjRadioBtn_CheckedChanged);
            // 
            // m_oneReportDwgRadioBtn
            // 
            resources.ApplyResources(m_oneReportDwgRadioBtn, "m_oneReportDwgRadioBtn");
            m_oneReportDwgRadioBtn.ForeColor = System.Drawing.SystemColors.ControlText;
            m_oneReportDwgRadioBtn.Name = "m_oneReportDwgRadioBtn";
            m_oneReportDwgRadioBtn.UseVisualStyleBackColor = true;
            m_oneReportDwgRadioBtn.CheckedChanged += new System.EventHandler(OnOneReportDwgRadioBtn_CheckedChanged);
            // 
            // m_oneReportRadioBtn
            // 
            resources.ApplyResources(m_oneReportRadioBtn, "m_oneReportRadioBtn");
            m_oneReportRadioBtn.Checked = true;
            m_oneReportRadioBtn.ForeColor = System.Drawing.SystemColors.ControlText;
            m_oneReportRadioBtn.Name = "m_oneReportRadioBtn";
            m_oneReportRadioBtn.TabStop = true;
            m_oneReportRadioBtn.UseVisualStyleBackColor = true;
            m_oneReportRadioBtn.CheckedChanged += new System.EventHandler(OnOneReportRadioBtn_CheckedChanged);
            // 
            // m_outputTypeLbl
            // 
            resources.ApplyResources(m_outputTypeLbl, "m_outputTypeLbl");
            m_outputTypeLbl.BackColor = System.Drawing.Color.Transparent;
            m_mainTableLayoutPanel.SetColumnSpan(m_outputTypeLbl, 2);
            m_outputTypeLbl.ForeColor = System.Drawing.SystemColors.ControlText;
            m_outputTypeLbl.Name = "m_outputTypeLbl";
            // 
            // m_repDataLinePanel
            // 
            resources.ApplyResources(m_repDataLinePanel, "m_repDataLinePanel");
            m_repDataLinePanel.BackColor = System.Drawing.Color.Transparent;
            m_mainTableLayoutPanel.SetColumnSpan(m_repDataLinePanel, 4);
            m_repDataLinePanel.Name = "m_repDataLinePanel";
            // 
            // m_exportDirBrowseBtn
            // 
            m_exportDirBrowseBtn.ForeColor = System.Drawing.Color.Gray;
            resources.ApplyResources(m_exportDirBrowseBtn, "m_exportDirBrowseBtn");
            m_exportDirBrowseBtn.Name = "m_exportDirBrowseBtn";
            m_exportDirBrowseBtn.UseVisualStyleBackColor = true;
            m_exportDirBrowseBtn.Click += new System.EventHandler(OnExportDirBrowseBtn_Click);
            // 
            // m_showPrintOptionsChkBox
            // 
            resources.ApplyResources(m_showPrintOptionsChkBox, "m_showPrintOptionsChkBox");
            m_showPrintOptionsChkBox.BackColor = System.Drawing.Color.Transparent;
            m_showPrintOptionsChkBox.Name = "m_showPrintOptionsChkBox";
            m_showPrintOptionsChkBox.UseVisualStyleBackColor = false;
            m_showPrintOptionsChkBox.CheckedChanged += new System.EventHandler(OnShowPrintOptionsChkBox_CheckedChanged);
            // 
            // m_allInOneChkBox
            // 
            resources.ApplyResources(m_allInOneChkBox, "m_allInOneChkBox");
            m_allInOneChkBox.BackColor = System.Drawing.Color.Transparent;
            m_allInOneChkBox.Name = "m_allInOneChkBox";
            m_allInOneChkBox.UseVisualStyleBackColor = false;
            m_allInOneChkBox.CheckedChanged += new System.EventHandler(OnAllInOneChkBox_CheckedChanged);
            // 
            // m_saveBtn
            // 
            resources.ApplyResources(m_saveBtn, "m_saveBtn");
            m_saveBtn.Name = "m_saveBtn";
            m_saveBtn.UseVisualStyleBackColor = true;
            m_saveBtn.Click += new System.EventHandler(OnSaveBtn_Click);
            // 
            // m_deleteBtn
            // 
            resources.ApplyResources(m_deleteBtn, "m_deleteBtn");
            m_deleteBtn.Name = "m_deleteBtn";
            m_deleteBtn.TabStop = false;
            m_deleteBtn.UseVisualStyleBackColor = true;
            m_deleteBtn.Click += new System.EventHandler(OnDeleteBtn_Click);
            // 
            // m_targetCmbBox
            // 
            m_targetCmbBox.FormattingEnabled = true;
            resources.ApplyResources(m_targetCmbBox, "m_targetCmbBox");
            m_targetCmbBox.Name = "m_targetCmbBox";
            m_targetCmbBox.SelectionChangeCommitted += new System.EventHandler(OnTargetCmbBox_SelectionChangeCommitted);
            // 
            // m_editQryBtn
            // 
            resources.ApplyResources(m_editQryBtn, "m_editQryBtn");
            m_editQryBtn.Name = "m_editQryBtn";
            m_editQryBtn.UseVisualStyleBackColor = true;
            m_editQryBtn.Click += new System.EventHandler(OnEditQryBtn_Click);
            // 
            // m_editReportLayoutBtn
            // 
            resources.ApplyResources(m_editReportLayoutBtn, "m_editReportLayoutBtn");
            m_editReportLayoutBtn.Name = "m_editReportLayoutBtn";
            m_editReportLayoutBtn.UseVisualStyleBackColor = true;
            m_editReportLayoutBtn.Click += new System.EventHandler(OnEditReportLayoutBtn_Click);
            // 
            // m_warningIcon
            // 
            resources.ApplyResources(m_warningIcon, "m_warningIcon");
            m_warningIcon.Name = "m_warningIcon";
            m_warningIcon.TabStop = false;
            m_warningIcon.Click += new System.EventHandler(m_warningIcon_Click);
            // 
            // Migrator_Description
            // 
            resources.ApplyResources(Migrator_Description, "Migrator_Description");
            m_mainTableLayoutPanel.SetColumnSpan(Migrator_Description, 2);
            Migrator_Description.ForeColor = System.Drawing.SystemColors.Highlight;
            Migrator_Description.Name = "Migrator_Description";
            Migrator_Description.Click += new System.EventHandler(Migrator_Description_Click);
            // 
            // ReportConfigurationForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = m_cancelBtn;
            Controls.Add(m_mainTableLayoutPanel);
            DoubleBuffered = true;
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ReportConfigurationForm";
            ShowInTaskbar = false;
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            Load += new System.EventHandler(OnReportConfigurationForm_Load);
            KeyDown += new System.Windows.Forms.KeyEventHandler(OnReportConfigurationForm_KeyDown);
            m_mainTableLayoutPanel.ResumeLayout(false);
            m_mainTableLayoutPanel.PerformLayout();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)m_warningIcon).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }
        #endregion

    }// class ReportConfigurationForm
}

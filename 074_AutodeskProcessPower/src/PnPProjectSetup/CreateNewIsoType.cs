/*
 * Dialog that lets the user name a new isometric style and either copy an existing style folder or
 * build a new style in the configurator window. The constructor builds the controls, fills the
 * combo from IsometricPaths.FetchIsoStyleItems and enlarges sizes for the monitor DPI. The radio
 * buttons set m_IsoStyleType, which decides what the Create click does once validate_isotype
 * passes: copy the selected style folder under the iso path, or copy the default style and open
 * the configurator, deleting the new folder if that window is cancelled. Cancel instead stores the
 * chosen options in button_Cancel.Tag.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.IsoConfigurator;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// The Create New Isometric Item Dialog.
    /// </summary>
    public class CreateNewIsoType : Form
    {
        /// <summary>
        /// Picks the branch taken by click_buttonCreate and click_buttonCancel; its zero value,
        /// Copy, matches radioButton_CopyStyle being checked by default.
        /// </summary>
        private enum NewIsoStyleType
        {
            /// <summary>
            /// Isometric has to be created by copying.
            /// </summary>
            Copy = 0,

            /// <summary>
            /// Isometric has to be created by using isometric configurator
            /// </summary>
            Create = 1,
        }

        /// <summary>
        /// The variable that will store the name of the collected
        /// Isotypes from the Isotypeconfigurator    
        /// </summary>
        public string Basedtype { get; set; } = string.Empty;

        /// <summary>
        /// Starts as Copy, the enum default, because the designer checks radioButton_CopyStyle
        /// before its CheckedChanged handler is attached; it is changed only in
        /// radioButton_CheckedChanged.
        /// </summary>
        private NewIsoStyleType m_IsoStyleType;

        private IContainer components;
        private TextBox textBox_WSName;
        private Label label_NewName;
        private ComboBox comboBox_IsoType;
        private Label label_ExistingType;
        private Button button_Create;
        private Button button_Cancel;
        private Button button_Help;
        private CheckBox checkBox_SpoolFormat;
        private RadioButton radioButton_CreateNewStyle;
        private RadioButton radioButton_CopyStyle;

        /// <summary>
        /// Creates the New Isometric Item Dialog.
        /// </summary>
        public CreateNewIsoType()
        {
            InitializeComponent();
            // Must run after InitializeComponent so the combo exists; HippiScaleControls comes
            // last because it scales the Width and Height already applied from resources.
            setupExistingIsoTypes();
            HippiScaleControls();
        }

        private void HippiScaleControls()
        {
            // Example: an X scale of 1.5 gives HorizontalScale 1.5/20+1 = 1.075 and WidenScale
            // 1.5/15+1 = 1.1; a Y scale of 1.5 gives (1.5-1)/5+1 = 1.1, while a Y scale of 1
            // leaves the height factor at 1.
            double HorizontalScale = HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero) / 20d + 1d;
            double VerticalScale = (HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero) - 1d) / 5d + 1d;
            double WidenScale = HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero) / 15d + 1d;
            // Only the minimum size is raised, not the current size; the text box and combo widths
            // grow by WidenScale.
            MinimumSize = new Size(Convert.ToInt32(Width * HorizontalScale), Convert.ToInt32(Height * VerticalScale));
            textBox_WSName.Width = Convert.ToInt32(textBox_WSName.Width * WidenScale);
            comboBox_IsoType.Width = Convert.ToInt32(comboBox_IsoType.Width * WidenScale);
        }

        /// <summary>
        /// Setup the current Isometric Item Dialog to display the existing Types.
        /// </summary>
        private void setupExistingIsoTypes()
        {
            // Also returns the default style's index. The list order must match
            // PnPIsoFilePathsManager.GetIsoTypes(), because the Create and Cancel handlers map
            // SelectedIndex back through that array.
            List<AvailableIsoType> items = IsometricPaths.FetchIsoStyleItems(out int _defaultwsidx);

            // A null list leaves the combo empty, so SelectedIndex stays -1 and Copy mode then
            // fails validation.
            if (items == null)
                return; // just return.

            foreach (AvailableIsoType item in items)
            {
                comboBox_IsoType.Items.Add(item);
            }

            // A negative or past-the-end default index leaves nothing selected instead of
            // throwing.
            if (comboBox_IsoType.Items.Count > _defaultwsidx && _defaultwsidx >= 0)
            {
                comboBox_IsoType.SelectedIndex = _defaultwsidx;
            }
        }

        private void leave_Existing(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Collects the Isometric Design data from the dialog fields.
        /// </summary>
        private void click_buttonCreate(object sender, EventArgs e)
        {
            // On success, validation has trimmed the name and already created the destination
            // folder under the iso path.
            if (!validate_isotype())
            {
                return;
            }

            if (m_IsoStyleType.Equals(NewIsoStyleType.Copy))
            {
                string newType = textBox_WSName.Text;
                // Maps the combo index into the GetIsoTypes() array; in Copy mode, validation
                // guarantees the index is 0 or more.
                string sIsoType = PnPIsoFilePathsManager.GetIsoTypes()[comboBox_IsoType.SelectedIndex];

                // The path where the folders with styles are located
                string sIsoPath = PnPIsoFilePathsManager.GetIsoPath();

                // Source and destination are siblings under the iso path, built by plain
                // concatenation of that path with each style name.
                string sSourcePath = sIsoPath + sIsoType;
                string sDestPath = sIsoPath + newType;

                PnP3dUtils.CopyStyle(sSourcePath, sDestPath);

                // The base style is exposed both through the button's Tag and through Basedtype,
                // for the caller to read after OK.
                button_Create.Tag = sIsoType; // Store the base type
                Basedtype = sIsoType;
                // Setting DialogResult on a modal form closes it.
                DialogResult = DialogResult.OK;
            }
            else if (m_IsoStyleType.Equals(NewIsoStyleType.Create))
            {
                // Hides this dialog so the configurator can be shown on its own, modally over the
                // AutoCAD main window.
                this.Hide();
                PnP3dUtils.CopyDefaultStyle(textBox_WSName.Text);

                ConfiguratorWindow configWindow
                     = new ConfiguratorWindow(textBox_WSName.Text, checkBox_SpoolFormat.Checked);
                // ShowModalWindow returns a nullable bool; only an explicit true counts as
                // success, and both null and false take the cancel path.
                bool? bResult = AcApp.ShowModalWindow(AcApp.MainWindow.Handle, configWindow, false);
                if (bResult != null && bResult.Value == true)
                {
                    this.DialogResult = DialogResult.OK;
                }
                else
                {
                    //if cancel
                    if (!string.IsNullOrEmpty(textBox_WSName.Text))
                    {
                        // On cancel, removes the folder made for the new name; deletion errors are
                        // swallowed so the dialog still closes with Cancel.
                        DirectoryInfo refreshedCopiedStyleFileDirectory = new DirectoryInfo(PnPIsoFilePathsManager.GetIsoPath() + "\\" + textBox_WSName.Text);
                        if (refreshedCopiedStyleFileDirectory.Exists)
                        {
                            try { refreshedCopiedStyleFileDirectory.Delete(true); } catch { }
                        }
                    }

                    this.DialogResult = DialogResult.Cancel;
                }
            }
            // Runs after either branch, including a configurator cancel, and flags the settings
            // loaded for the new name as newly created.
            PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsManager.LoadIsoSettings(textBox_WSName.Text).IsNewCreated = true;
        }

        /// <summary>
        /// Gets the new Isometric Type.
        /// </summary>
        /// <returns>The name of the new Isometric Type.</returns>
        public string GetNewIsoType()
        {
            return textBox_WSName.Text;
        }

        private void click_buttonCancel(object sender, EventArgs e)
        {
            // Yields "CopyOpt,<style>" when a style is selected in Copy mode, "CreateOpt,1" or
            // "CreateOpt,0" from the spool check box in Create mode, and otherwise stays empty.
            string sDialogOptions = string.Empty; // <Option1>,<Option2>
            if (m_IsoStyleType.Equals(NewIsoStyleType.Copy) && comboBox_IsoType.SelectedIndex >= 0)
            {
                string sIsoType = PnPIsoFilePathsManager.GetIsoTypes()[comboBox_IsoType.SelectedIndex];
                sDialogOptions = "CopyOpt," + sIsoType;
            }
            else if (m_IsoStyleType.Equals(NewIsoStyleType.Create))
            {
                sDialogOptions = "CreateOpt," + (checkBox_SpoolFormat.Checked ? "1" : "0");
            }

            // The Tag carries these options out of the dialog; the form is closed by the button's
            // own DialogResult of Cancel.
            button_Cancel.Tag = sDialogOptions;
        }

        /// <summary>
        /// Validates the Isometric Type.
        /// </summary>
        /// <returns>false if the name is not valid.
        ///  true if the name is valid.</returns>
        private bool validate_isotype()
        {
            // Writes the trimmed text back, so later checks and GetNewIsoType see it; for example,
            // "  Spool A " becomes "Spool A".
            textBox_WSName.Text = textBox_WSName.Text.Trim();
            if (string.IsNullOrEmpty(textBox_WSName.Text))
            {
                MessageBox.Show(LocalResources.IDS_ISO_CREATEISOTYPE_EMPTY_NAME,
                        LocalResources.IDS_PS_DLG_CAPTION_ERROR, MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                textBox_WSName.Focus();
                return false;
            }
            String foldername = textBox_WSName.Text;
            // Rejects OS-invalid file-name characters plus '='; the warning text appends the list
            // of forbidden characters.
            Char[] invalidpath = System.IO.Path.GetInvalidFileNameChars();
            Char[] customChars = { '=' };
            if ((foldername.IndexOfAny(invalidpath) != -1) || (foldername.IndexOfAny(customChars) != -1))
            {
                MessageBox.Show(LocalResources.IDS_ISO_CREATEISOTYPE_WRONG_NAME + "\\ / : * ? \" < > | =",
                        LocalResources.IDS_PS_DLG_CAPTION_ERROR, MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                textBox_WSName.SelectAll();
                textBox_WSName.Focus();
                return false;
            }

            if (FileHelper.IsValidFilename(foldername) != FileHelper.ErrorStatus.OK)
            {
                MessageBox.Show(this,
                         LocalResources.IDS_ERR_INVALID_FILENAME,
                         LocalResources.IDS_ERR_DIALOG_TITLE,
                         MessageBoxButtons.OK,
                         MessageBoxIcon.Error);
                textBox_WSName.SelectAll();
                textBox_WSName.Focus();
                return false;
            }

            String isoPath = PnPIsoFilePathsManager.GetIsoPath();
            string strOutputfolder = isoPath + foldername;

            // Tests the path a "<name>.opl" file inside the new folder would have; only the
            // 260-character status blocks here.
            if (FileHelper.IsValidPathname(System.IO.Path.Combine(strOutputfolder, foldername + ".opl")) == FileHelper.ErrorStatus.PATH_EXCEEDS_260_CHARS)
            {
                MessageBox.Show(LocalResources.IDS_ISO_CREATEISOTYPE_LONG_NAME,
                        LocalResources.IDS_PS_DLG_CAPTION_ERROR, MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                textBox_WSName.SelectAll();
                textBox_WSName.Focus();
                return false;
            }

            // Copy mode needs a selected base style; no message is shown, and focus just moves to
            // the combo.
            if (comboBox_IsoType.SelectedIndex < 0 && m_IsoStyleType.Equals(NewIsoStyleType.Copy))
            {
                comboBox_IsoType.Focus();
                return false;
            }

            try
            {
                // Any failure to create the destination folder is reported with the long-name
                // warning.
                System.IO.Directory.CreateDirectory(strOutputfolder);
            }
            catch
            {
                MessageBox.Show(LocalResources.IDS_ISO_CREATEISOTYPE_LONG_NAME,
                        LocalResources.IDS_PS_DLG_CAPTION_ERROR, MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                textBox_WSName.SelectAll();
                textBox_WSName.Focus();
                return false;
            }
            string[] aszIsoPath = PnPIsoFilePathsManager.GetIsoTypes();
            // With no selection, sIsoType is null and the loop below runs over an empty array.
            string sIsoType = comboBox_IsoType.SelectedIndex >= 0 ? aszIsoPath[comboBox_IsoType.SelectedIndex] : null;

            DirectoryInfo opDir = new DirectoryInfo(isoPath + sIsoType);
            try
            {
                // Any exception while listing the source style's files or building each
                // destination FileInfo is reported with the long-name warning.
                foreach (FileInfo opFile in sIsoType == null ? new FileInfo[0] : opDir.GetFiles())
                {
                    string strOutputfile = Path.Combine(strOutputfolder, opFile.Name);
                    FileInfo fileOutput = new FileInfo(strOutputfile);
                }
            }
            catch
            {
                MessageBox.Show(LocalResources.IDS_ISO_CREATEISOTYPE_LONG_NAME,
                        LocalResources.IDS_PS_DLG_CAPTION_ERROR, MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                textBox_WSName.SelectAll();
                textBox_WSName.Focus();
                return false;
            }

            // Compares the new name with every existing style name, ignoring case in the current
            // culture; for example, "piping" matches "Piping".
            for (int i = 0; i < aszIsoPath.Length; i++)
            {
                if (string.Equals(aszIsoPath[i], textBox_WSName.Text, StringComparison.CurrentCultureIgnoreCase))
                {
                    MessageBox.Show(LocalResources.IDS_ISO_CREATEISOTYPE_DUPLICATE_NAME,
                                    LocalResources.IDS_PS_DLG_CAPTION_ERROR, MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                    textBox_WSName.SelectAll();
                    textBox_WSName.Focus();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// check for invalid characters in the new name of style
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox_WSName_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Swallows typed characters that are invalid in file names, except code 8 (backspace),
            // by marking the key handled. Pasted text and '=' are not filtered here;
            // validate_isotype catches them.
            char keychr = e.KeyChar;
            char[] invalidpath = Path.GetInvalidFileNameChars();

            foreach (char charInvPath in invalidpath)
            {
                if ((charInvPath == keychr) && (8 != keychr))
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Both radio buttons share this handler and are told apart by the Tag strings set in
            // InitializeComponent; it also runs for the button being unchecked.
            String strTag = (sender as RadioButton).Tag.ToString();
            if (strTag == "Create")
            {
                m_IsoStyleType = NewIsoStyleType.Create;
                checkBox_SpoolFormat.Enabled = true;
                comboBox_IsoType.Enabled = false;
            }
            else if (strTag == "Copy")
            {
                m_IsoStyleType = NewIsoStyleType.Copy;
                checkBox_SpoolFormat.Enabled = false;
                comboBox_IsoType.Enabled = true;
            }
        }

        private void button_Help_Click(object sender, EventArgs e)
        {
            HelpHookup.InvokeHelp("CreateIsoStyleDialog");
        }

        private void attachCIPMethods()
        {
            // Subscribed in Load, after the designer-wired handlers, so on each event the CIP
            // collector runs after the dialog's own handler.
            EventHandler CIPmethodToCall = PnP3dCIPIsometric.GetInstance().CollectCIPData;
            this.button_Create.Click += CIPmethodToCall;
            this.button_Cancel.Click += CIPmethodToCall;
            this.button_Help.Click += CIPmethodToCall;
            this.radioButton_CopyStyle.CheckedChanged += CIPmethodToCall;
            this.radioButton_CreateNewStyle.CheckedChanged += CIPmethodToCall;
        }

        private void CreateNewIsoType_Load(object sender, EventArgs e)
        {
            // Only when isometric CIP is enabled; the configurator dialog count is raised on each
            // load.
            if (PnP3dCIPIsometric.IsIsometricCIPEnabled())
            {
                PnP3dCIPIsometric.GetInstance().ConfiguratorDlgCntIncrease();
                attachCIPMethods();
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            const int WM_KEYDOWN = 0x100;
            if (msg.Msg == WM_KEYDOWN)
            {
                // F1 opens the same help topic as the Help button; the key is still passed to the
                // base class for normal processing.
                if (keyData == Keys.F1)
                {
                    HelpHookup.InvokeHelp("CreateIsoStyleDialog");
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CreateNewIsoType));
            this.textBox_WSName = new TextBox();
            this.label_NewName = new Label();
            this.comboBox_IsoType = new ComboBox();
            this.label_ExistingType = new Label();
            this.button_Create = new Button();
            this.button_Cancel = new Button();
            this.button_Help = new Button();
            this.checkBox_SpoolFormat = new CheckBox();
            this.radioButton_CreateNewStyle = new RadioButton();
            this.radioButton_CopyStyle = new RadioButton();
            this.SuspendLayout();
            // 
            // textBox_WSName
            // 
            resources.ApplyResources(this.textBox_WSName, "textBox_WSName");
            this.textBox_WSName.Name = "textBox_WSName";
            this.textBox_WSName.KeyPress += new KeyPressEventHandler(this.textBox_WSName_KeyPress);
            // 
            // label_NewName
            // 
            resources.ApplyResources(this.label_NewName, "label_NewName");
            this.label_NewName.Name = "label_NewName";
            // 
            // comboBox_IsoType
            // 
            this.comboBox_IsoType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_IsoType.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_IsoType, "comboBox_IsoType");
            this.comboBox_IsoType.Name = "comboBox_IsoType";
            this.comboBox_IsoType.Leave += new EventHandler(this.leave_Existing);
            // 
            // label_ExistingType
            // 
            resources.ApplyResources(this.label_ExistingType, "label_ExistingType");
            this.label_ExistingType.Name = "label_ExistingType";
            // 
            // button_Create
            // 
            resources.ApplyResources(this.button_Create, "button_Create");
            this.button_Create.Name = "button_Create";
            this.button_Create.UseVisualStyleBackColor = true;
            this.button_Create.Click += new EventHandler(this.click_buttonCreate);
            // 
            // button_Cancel
            // 
            resources.ApplyResources(this.button_Cancel, "button_Cancel");
            this.button_Cancel.DialogResult = DialogResult.Cancel;
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.UseVisualStyleBackColor = true;
            this.button_Cancel.Click += new EventHandler(this.click_buttonCancel);
            // 
            // button_Help
            // 
            resources.ApplyResources(this.button_Help, "button_Help");
            this.button_Help.Name = "button_Help";
            this.button_Help.UseVisualStyleBackColor = true;
            this.button_Help.Click += new EventHandler(this.button_Help_Click);
            // 
            // checkBox_SpoolFormat
            // 
            resources.ApplyResources(this.checkBox_SpoolFormat, "checkBox_SpoolFormat");
            this.checkBox_SpoolFormat.Name = "checkBox_SpoolFormat";
            this.checkBox_SpoolFormat.UseVisualStyleBackColor = true;
            // 
            // radioButton_CreateNewStyle
            // 
            resources.ApplyResources(this.radioButton_CreateNewStyle, "radioButton_CreateNewStyle");
            this.radioButton_CreateNewStyle.Name = "radioButton_CreateNewStyle";
            this.radioButton_CreateNewStyle.TabStop = true;
            this.radioButton_CreateNewStyle.Tag = "Create";
            this.radioButton_CreateNewStyle.UseVisualStyleBackColor = true;
            this.radioButton_CreateNewStyle.CheckedChanged += new EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButton_CopyStyle
            // 
            resources.ApplyResources(this.radioButton_CopyStyle, "radioButton_CopyStyle");
            this.radioButton_CopyStyle.Checked = true;
            this.radioButton_CopyStyle.Name = "radioButton_CopyStyle";
            this.radioButton_CopyStyle.TabStop = true;
            this.radioButton_CopyStyle.Tag = "Copy";
            this.radioButton_CopyStyle.UseVisualStyleBackColor = true;
            this.radioButton_CopyStyle.CheckedChanged += new EventHandler(this.radioButton_CheckedChanged);
            // 
            // CreateNewIsoType
            // 
            this.AcceptButton = this.button_Create;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.button_Cancel;
            this.Controls.Add(this.radioButton_CopyStyle);
            this.Controls.Add(this.radioButton_CreateNewStyle);
            this.Controls.Add(this.checkBox_SpoolFormat);
            this.Controls.Add(this.button_Help);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.button_Create);
            this.Controls.Add(this.comboBox_IsoType);
            this.Controls.Add(this.label_ExistingType);
            this.Controls.Add(this.textBox_WSName);
            this.Controls.Add(this.label_NewName);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateNewIsoType";
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.CreateNewIsoType_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

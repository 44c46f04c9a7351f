/*
 * A modal form that asks for a name for a new automation scheme and for the existing scheme it
 * starts from. The constructor fills the drop-down with the given scheme names and preselects the
 * one the layer-and-color control is editing, or else the first. It then proposes a name by
 * applying the copy-of format until the piping project reports it unused. Changing the selection
 * repeats that proposal. When the name box is validated, the text is trimmed and rejected if it is
 * empty, holds a reserved character or names a scheme the project already has.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.PlantInstance;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public class NewAutomationSchemeDlg : Form
    {
        #region Private Member
        /// <summary>
        /// Looked up in the constructor and may be null; when null, no name is proposed at
        /// construction, the selection handler keeps the source name unchanged and the duplicate
        /// check is skipped.
        /// </summary>
        private PipingProject m_prj;
        #endregion


        #region Public Methods
        /// <summary> 
        /// Gets the name of the scheme.
        /// </summary>
        /// <value> The name of the m_tb.</value>
        public string SchemeName
        {
            get
            {
                return m_tb_name.Text;
            }
        }
        /// <summary> 
        /// Gets the name of the Source scheme.
        /// </summary>
        /// <value> The name of the Source scheme.</value>
        public string SourceSchemeName
        {
            get
            {
                // The entries are the strings added in the constructor, so this yields the
                // selected scheme's own name.
                return (m_cb_start_with.SelectedItem != null) ? m_cb_start_with.SelectedItem.ToString() : string.Empty;
            }
        }

        /// <summary>
        /// Names of the existing schemes
        /// </summary>
        private StringCollection m_existedSchemes = new StringCollection();
        #endregion

        #region Constructor & Destructor

        public NewAutomationSchemeDlg(StringCollection schemes, LayerColorAssignmentUserCtrl colorAndLayerForm)
        {
            InitializeComponent();
            m_existedSchemes = schemes;

            foreach (string iter in m_existedSchemes)               
            {
                int index = this.m_cb_start_with.Items.Add(iter);
                // A null control means there is no preferred scheme; if several entries equal the
                // scheme being edited, the last one stays selected.
                if (colorAndLayerForm != null && string.Equals(iter, colorAndLayerForm.CurrentEditingScheme))
                {
                    this.m_cb_start_with.SelectedIndex = index;
                }
            }

            // The caller must pass at least one scheme, because selecting index 0 of an empty list
            // throws ArgumentOutOfRangeException.
            if (this.m_cb_start_with.SelectedIndex == -1)
            {
                this.m_cb_start_with.SelectedIndex = 0;
            }

            // Each SelectedIndex assignment above fires OnSelectedIndexChanged while m_prj is
            // still null, so the box first gets the raw source name; the block below then replaces
            // it with an unused name.
            m_prj = PlantApplication.ProjectPart("Piping") as PipingProject;
            if (null != m_prj)
            {
                if (m_cb_start_with.SelectedItem != null)
                {
                    string nm =m_cb_start_with.SelectedItem.ToString();
                    // Each pass formats the previous result again, so if the source name and its
                    // first copy name both exist, the copy format is nested twice; the loop ends
                    // at the first name the project lacks.
                    while (m_prj.CheckSchemeExists(nm))
                    {
                        nm = String.Format(LocalResources.IDS_COPY_OF_SCHEME_NAME, nm);
                    }
                    m_tb_name.Text = nm;
                    m_tb_name.Focus();  
                }
                HippiScaleControls();
            }
        }

        // Method to scale controls.
        private void HippiScaleControls()
        {
            double
            dpiXScale = HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero) / 20 + 1,
            dpiYScale = ((HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero) - 1) / 3) + 1;
             
            // The minimum size becomes the designer size multiplied by the two factors, so the
            // form cannot be shrunk below the scaled layout on a high-DPI monitor.
            this.MinimumSize = new System.Drawing.Size(
                Convert.ToInt32(Width  * dpiXScale),
                Convert.ToInt32(Height * dpiYScale)
            );
        }


        #endregion

        #region Events Process

        /// <summary> 
        /// Called when [validating m_tb].Validate panel name
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">Cancel event args</param>
        private void OnSchemeNameValidating(object sender, CancelEventArgs e)
        {
            string schemeName = this.m_tb_name.Text;
            if (schemeName == null)
            {
                return;
            }

            // Trim the leading or trailing whitespace 
            schemeName = schemeName.Trim();
            // Writing the trimmed text back means SchemeName returns the trimmed name once
            // validation passes.
            m_tb_name.Text = schemeName;

            // Check for empty scheme name
            if (string.IsNullOrEmpty(schemeName))
            {
                TaskDialogs.ShowErrorDialog(this,
                LocalResources.IDS_INVALID_INPUT_ERROR_TITLE,
                LocalResources.IDS_WRN_EMPTY_SCHEME_NAME);
                // Cancelling Validating keeps focus in the name box, so the OK click does not go
                // through and the dialog stays open.
                e.Cancel = true;
                return;
            }

            // Check for special characters
            if (HasSpecialCharacters(schemeName))
            {
                e.Cancel = true;
                // The characters listed in the message are the ones HasSpecialCharacters checks.
                string strMsgFormat = string.Format(LocalResources.IDS_WRN_AUTOMATION_SCHEME_INVALID_CHARACTER, @"\ / : * ? "" < > | ; , = '");
                TaskDialogs.ShowErrorDialog(this,
                LocalResources.IDS_INVALID_INPUT_ERROR_TITLE,
                strMsgFormat);
                return;
            }

            // Check for available scheme
            if (m_prj != null && m_prj.CheckSchemeExists(schemeName))
            {
                TaskDialogs.ShowDuplicateAutomationSchemeNameAlertDialog(this);
                // Validation failed if cancel is true.
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// Validate name for automation scheme
        /// </summary>
        /// <param name="name">name will be validate</param>
        /// <returns></returns>
        private bool HasSpecialCharacters(string name)
        {
            // In this verbatim string each pair of quote marks is one quote character, so the
            // quote mark is part of the reserved set.
            string sSpecialChar = @"\/:*?""""<>|;,='";
            string sCheck = string.Empty;
            try
            {
                for (int i = 0; i < name.Length; i++)
                {
                    // Each character is tested as a one-character string against the set; for
                    // example, "a:b" returns true at index 1.
                    sCheck = name.Substring(i, 1); // find each char
                    if (sSpecialChar.Contains(sCheck))
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Called when [selectedIndex changed of [m_cb_start_with]]. Set the name if the source automation scheme chaged
        /// </summary>
        /// <param name="sender"> The object sender.</param>
        /// <param name="e"> The Cancel Event Args.</param>
        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_cb_start_with.SelectedItem != null)
            {
                // Any name the user typed is overwritten whenever a different source scheme is
                // chosen.
                string nm = m_cb_start_with.SelectedItem.ToString();
                while (m_prj != null && m_prj.CheckSchemeExists(nm))
                {
                    nm = String.Format(LocalResources.IDS_COPY_OF_SCHEME_NAME, nm);
                }
                m_tb_name.Text = nm;
            }
        }

        private void OnHelpButtonClicked(object sender, EventArgs e)
        {
            InvokeHelp();
        }

        private void InvokeHelp()
        {
            string key = "ProjectSetupDialogPlant3DDWGSettingsLayerAndColorSettingsNewAutomationScheme";

            HelpHookup.InvokeHelp(key);
        }

        void OnHelp(object sender, HelpEventArgs hlpevent)
        {
            InvokeHelp();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
        }

        #endregion

        #region Implementation
        /// <summary>
        /// Releases the designer components before the base form disposes its controls.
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
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Label lb_name;
        private System.Windows.Forms.Label lb_startwith;
        private System.Windows.Forms.ComboBox m_cb_start_with;
        /// <summary>
        /// The custom text box handles Escape itself by closing its parent form, because the box is
        /// added directly to this form.
        /// </summary>
        private Pnp3dCustomTextBox m_tb_name;
        private System.Windows.Forms.Button m_bt_OK;
        private System.Windows.Forms.Button m_bt_Cancel;
        private System.Windows.Forms.Button m_bt_Help;

        /// <summary>
        /// Cancel and Help have CausesValidation turned off, so pressing them does not run the name
        /// checks; OK is the accept button and Cancel the cancel button.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewAutomationSchemeDlg));
            this.lb_name = new System.Windows.Forms.Label();
            this.lb_startwith = new System.Windows.Forms.Label();
            this.m_cb_start_with = new System.Windows.Forms.ComboBox();
            this.m_tb_name = new Pnp3dCustomTextBox();
            this.m_bt_OK = new System.Windows.Forms.Button();
            this.m_bt_Cancel = new System.Windows.Forms.Button();
            this.m_bt_Help = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lb_name
            // 
            resources.ApplyResources(this.lb_name, "lb_name");
            this.lb_name.Name = "lb_name";
            // 
            // lb_startwith
            // 
            resources.ApplyResources(this.lb_startwith, "lb_startwith");
            this.lb_startwith.Name = "lb_startwith";
            // 
            // m_cb_start_with
            // 
            resources.ApplyResources(this.m_cb_start_with, "m_cb_start_with");
            this.m_cb_start_with.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cb_start_with.FormattingEnabled = true;
            this.m_cb_start_with.Name = "m_cb_start_with";
            this.m_cb_start_with.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            // 
            // m_tb_name
            // 
            resources.ApplyResources(this.m_tb_name, "m_tb_name");
            this.m_tb_name.Name = "m_tb_name";
            this.m_tb_name.Validating += new CancelEventHandler(this.OnSchemeNameValidating);
            // 
            // m_bt_OK
            // 
            resources.ApplyResources(this.m_bt_OK, "m_bt_OK");
            this.m_bt_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_bt_OK.Name = "m_bt_OK";
            this.m_bt_OK.UseVisualStyleBackColor = true;
            // 
            // m_bt_Cancel
            // 
            resources.ApplyResources(this.m_bt_Cancel, "m_bt_Cancel");
            this.m_bt_Cancel.CausesValidation = false;
            this.m_bt_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_bt_Cancel.Name = "m_bt_Cancel";
            this.m_bt_Cancel.UseVisualStyleBackColor = true;
            // 
            // m_bt_Help
            // 
            resources.ApplyResources(this.m_bt_Help, "m_bt_Help");
            this.m_bt_Help.CausesValidation = false;
            this.m_bt_Help.Name = "m_bt_Help";
            this.m_bt_Help.UseVisualStyleBackColor = true;
            this.m_bt_Help.Click += new System.EventHandler(this.OnHelpButtonClicked);
            // 
            // NewAutomationSchemeDlg
            // 
            this.AcceptButton = this.m_bt_OK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_bt_Cancel;
            this.CausesValidation = false;
            this.Controls.Add(this.m_bt_Help);
            this.Controls.Add(this.m_bt_Cancel);
            this.Controls.Add(this.m_bt_OK);
            this.Controls.Add(this.m_tb_name);
            this.Controls.Add(this.m_cb_start_with);
            this.Controls.Add(this.lb_startwith);
            this.Controls.Add(this.lb_name);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewAutomationSchemeDlg";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnHelp);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion Windows Form Designer generated code

        #endregion Implementation
    }

}

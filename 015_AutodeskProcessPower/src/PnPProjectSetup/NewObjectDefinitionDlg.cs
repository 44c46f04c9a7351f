/*
 * Modal dialog that collects a name and a display name for a new object definition, then exposes
 * both through read-only properties. Typing in the name box copies the text into the display-name
 * box until the two differ. OK runs its checks in a fixed order and stops at the first failure,
 * showing a message and selecting and focusing the faulty box. Only when every check passes are
 * the trimmed values stored and DialogResult set to OK. The Help button and F1 both open the same
 * help topic.
 */
using System;
using System.Windows.Forms;
using Autodesk.ProcessPower.ProjectManagerUI;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public partial class NewObjectDefinitionDlg : Form
    {
        #region Data Members
        /// <summary>
        /// These stay empty until OK passes every check, so callers should read TableName and
        /// DisplayName only after ShowDialog returns OK.
        /// </summary>
        private string m_sName = string.Empty;
        private string m_sDisplayName = string.Empty;
        /// <summary>
        /// Name text from the previous TextChanged call, used to tell whether the display name
        /// still mirrors the name.
        /// </summary>
        private string m_sOldName = string.Empty;

        #endregion

        #region Constructor
        public NewObjectDefinitionDlg()
        {
            InitializeComponent();

            m_textBoxName.Focus();
        }

        #endregion

        #region Properties
        public string TableName
        {
            get { return m_sName; }
        }

        public string DisplayName
        {
            get { return m_sDisplayName; }
        }
        #endregion

        #region Event Handlers

        private void m_btnOk_Click(object sender, System.EventArgs e)
        {
            // make it a cleaner string, no leading or trailing blanks
            string name = m_textBoxName.Text.Trim();
            string displayName = m_textBoxDisplayName.Text.Trim();

            // Checks run on trimmed text, so a name of only spaces counts as empty, while the
            // selection still spans the untrimmed box.
            if (name.Length < 1)
            {
                MessageBox.Show(LocalResources.IDS_PS_OBJ_DEF_NAME_EMPTY_ERROR,
                    LocalResources.IDS_PS_DLG_CAPTION_INVALID_NAME, 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);

                m_textBoxName.Select(0, m_textBoxName.Text.Length);
                m_textBoxName.Focus();
                return;
            }

            if (displayName.Length < 1)
            {
                MessageBox.Show(LocalResources.IDS_PS_OBJ_DEF_DISPLAY_NAME_EMPTY_ERROR,
                    LocalResources.IDS_PS_DLG_CAPTION_INVALID_NAME,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);

                m_textBoxDisplayName.Select(0, m_textBoxDisplayName.Text.Length);
                m_textBoxDisplayName.Focus();
                return;
            }

            // Limits apply to trimmed lengths: 255 characters pass, 256 fail.
            if (name.Length > 255)
            {
                MessageBox.Show(LocalResources.IDS_PS_OBJ_DEF_NAME_TOO_LONG,
                    LocalResources.IDS_PS_DLG_CAPTION_INVALID_NAME,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);

                m_textBoxName.Select(0, m_textBoxName.Text.Length);
                m_textBoxName.Focus();
                return;
            }

            if (displayName.Length > 255)
            {
                MessageBox.Show(LocalResources.IDS_PS_OBJ_DEF_DISPLAY_NAME_TOO_LONG,
                    LocalResources.IDS_PS_DLG_CAPTION_INVALID_NAME,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);

                m_textBoxDisplayName.Select(0, m_textBoxDisplayName.Text.Length);
                m_textBoxDisplayName.Focus();
                return;
            }

            if (!Util.CheckValidCharactersForClassOrPropertyName(name))
            {
                MessageBox.Show(String.Format(LocalResources.IDS_PS_OBJ_DEF_NAME_INVALID),
                    LocalResources.IDS_PS_DLG_CAPTION_INVALID_NAME,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);

                m_textBoxName.Select(0, m_textBoxName.Text.Length);
                m_textBoxName.Focus();
                return;
            }

            // name[0] cannot fail here because the empty case already returned; char.IsNumber
            // matches any Unicode numeric character, not only 0 to 9.
            if (char.IsNumber(name[0]))
            {
                MessageBox.Show(LocalResources.IDS_PS_OBJ_NAME_STARTS_WITH_NUMBER,
                    LocalResources.IDS_PS_DLG_CAPTION_INVALID_NAME, 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);

                m_textBoxName.Select(0, m_textBoxName.Text.Length);
                m_textBoxName.Focus();
                return;
            }

            // The case-insensitive prefix check rejects "pnpValve" and "PNP" itself, while the
            // length guard lets two-character names such as "Pn" through.
            if ((name.Length > 2) && String.Compare(name, 0, "PnP", 0, 3, StringComparison.OrdinalIgnoreCase) == 0)
            {
                MessageBox.Show(LocalResources.IDS_PS_OBJ_NAME_STARTS_WITH_PNP,
                    LocalResources.IDS_PS_DLG_CAPTION_INVALID_NAME,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);

                m_textBoxName.Select(0, m_textBoxName.Text.Length);
                m_textBoxName.Focus();
                return;
            }

            // The duplicate lookup runs last, after all checks on the text itself have passed.
            if (Util.IsExistingClassName(name, true))
            {
                MessageBox.Show(LocalResources.IDS_PS_DEF_DUPLICATE_NAME,
                    LocalResources.IDS_PS_DLG_CAPTION_DUP_NAME,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);

                m_textBoxName.Select(0, m_textBoxName.Text.Length);
                m_textBoxName.Focus();
                return;
            }

            // Setting DialogResult on a modal form closes it, so the values must be stored first.
            m_sName = name;
            m_sDisplayName = displayName;
            DialogResult = DialogResult.OK;
        }

        private void m_btnCancel_Click(object sender, System.EventArgs e)
        {
            // The designer also gives this button DialogResult.Cancel and makes it the
            // CancelButton, so Esc ends up here too.
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void m_textBoxName_TextChanged(object sender, EventArgs e)
        {
            // Example: name "Pip" with display "Pip", then typing "e" makes the display "Pipe". If
            // the user had typed "Pipe run" as the display, the two differ and mirroring stops.
            // Both start empty, so the first keystroke mirrors.
            if (m_sOldName == m_textBoxDisplayName.Text)
            {
                m_textBoxDisplayName.Text = m_textBoxName.Text;
            }

            m_sOldName = m_textBoxName.Text;
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            // Any exception from the help call is swallowed, so the dialog stays open whatever the
            // help lookup does.
            try
            {
                string sHelpFileID = "CreateClassDialog";
                HelpClass.InvokeHelp(sHelpFileID);
            }
            catch (System.Exception)
            {
            }
        }

        private void NewObjectDefinitionDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // F1 is routed to the Help button handler so both reach the same topic.
            btnHelp_Click(this, EventArgs.Empty);
        }

        #endregion
    }

}

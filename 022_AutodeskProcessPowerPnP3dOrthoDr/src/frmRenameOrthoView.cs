/*
 * Dialog for renaming one ortho view. The caller passes the sheet and the current name, and Load
 * copies that name into the text box with all of it selected. Each edit re-checks the name and
 * stores the accepted form in ViewName. OK closes with DialogResult.OK only if that name is not
 * already a view on the sheet, and F1 or the Help button opens the same help topic.
 */
using System;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    public partial class frmRenameOrthoView : Form
    {
        public const string HELP_TOPIC_ID_PLANTORTHORVIEWENAME = "RenameOrthoViewDialog";

        public frmRenameOrthoView(string strSheetName, string strViewName)
        {
            InitializeComponent();

            this.SheetName = strSheetName;
            this.ViewName = strViewName;
        }

        #region Form Load/ Exit
        private void frmRenameOrthoView_Load(object sender, EventArgs e)
        {
            m_label_Warning.Visible = false;
            m_txt_ViewName.Text = this.ViewName;
            // With the whole name selected, typing replaces it at once.
            m_txt_ViewName.SelectAll();
        }
        #endregion

        #region Properties
        public string ViewName
        {
            get; set;
        }

        private string SheetName
        {
            get; set;
        }
        #endregion

        #region Private Helper Methods
        /// <summary>
        /// Cuts the name to its first 255 characters, so a 300-character name keeps characters 0 to
        /// 254; null, empty and shorter names come back unchanged.
        /// </summary>
        private string LimitsViewName(string strViewName)
        {
            if (!string.IsNullOrEmpty(strViewName)
                && strViewName.Length > 255)
            {
                strViewName = strViewName.Substring(0,
                    255);
            }

            return strViewName;
        }
        #endregion

        #region Dialog Event Handlers

        private void m_txt_ViewName_TextChanged(object sender, EventArgs e)
        {
            // An empty or illegal name only disables OK and leaves ViewName at its last accepted
            // value. A name already used on the sheet still becomes ViewName but leaves OK and the
            // warning as they were, so m_btn_OK_Click catches it.
            string strViewName = this.m_txt_ViewName.Text.Trim();
            strViewName = LimitsViewName(strViewName);

            if (string.IsNullOrEmpty(strViewName)
                || UIUtils.DoesContainIllegalChars(strViewName))
            {
                m_btn_OK.Enabled = false;
                return;
            }

            if (!UIUtils.DoesViewNameExist(strViewName, SheetName))
            {
                m_label_Warning.Visible = false;
                m_btn_OK.Enabled = true;
            }

            ViewName = strViewName;
        }

        // For invoking online help
        private void InvokeHelp()
        {

            HelpHookup.InvokeHelp(HELP_TOPIC_ID_PLANTORTHORVIEWENAME);


        }

        private void m_btn_OK_Click(object sender, EventArgs e)
        {
            // ViewName holds the trimmed text capped at 255 characters, so that form, not the raw
            // box text, is what gets checked and returned.
            if (UIUtils.DoesViewNameExist(ViewName, SheetName))
            {
                m_label_Warning.Visible = true;
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }
        private void frmRenameOrthoView_KeyUp(object sender,
            System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.F1)
            {
                InvokeHelp();
            }
        }

        private void m_btn_Help_Click(object sender, EventArgs e)
        {
            InvokeHelp();
        }

        #endregion
    }
}

/*
 * Shows a fixed-size modal dialog with one multi-line text box and OK and Cancel buttons;
 * CommentNotes both prefills and reads the comment.
 */
using System.Windows.Forms;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>The comment a user gives a vault checkout (the get-revision dialog's Comment button).</summary>
    public class frmVaultCheckoutComment : Form
    {
        private readonly TextBox m_textBoxComment;

        public frmVaultCheckoutComment()
        {
            Text = LocalResources.IDS_BOTTOM_PANEL_COMMENTS;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(360, 170);

            m_textBoxComment = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Left = 10, Top = 10, Width = 340, Height = 115 };
            // Both buttons close the form through their DialogResult, and the text is never
            // checked, so an empty comment also returns OK.
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 194, Top = 135, Width = 75 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 275, Top = 135, Width = 75 };
            Controls.AddRange(new Control[] { m_textBoxComment, ok, cancel });
            // The multi-line box does not accept Return, so pressing Enter submits through
            // AcceptButton instead of starting a new line.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>The comment as typed.</summary>
        public string CommentNotes
        {
            get { return m_textBoxComment.Text; }
            set { m_textBoxComment.Text = value; }
        }
    }
}

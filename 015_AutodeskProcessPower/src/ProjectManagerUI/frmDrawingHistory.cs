using System.Windows.Forms;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>Asks the status and a note of the work just done on a drawing, for its work history entry.</summary>
    public class frmDrawingHistory : Form
    {
        private readonly ComboBox m_cbStatus = new ComboBox { Width = 300 };
        private readonly TextBox m_tbNotes = new TextBox { Width = 300, Height = 80, Multiline = true };

        public frmDrawingHistory(string drawingName, string workHistoryId, Project project)
        {
            Text = "Work History - " + System.IO.Path.GetFileName(drawingName);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            // The list holds only the unassigned entry, but the combo's default style lets another
            // status be typed.
            m_cbStatus.Items.Add(PnPProjectUtils.DWGHIST_UNASSIGNED);
            // Setting Text makes unassigned the status shown first.
            m_cbStatus.Text = PnPProjectUtils.DWGHIST_UNASSIGNED;
            var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Dock = DockStyle.Fill };
            layout.Controls.Add(new Label { Text = "Status:", AutoSize = true });
            layout.Controls.Add(m_cbStatus);
            layout.Controls.Add(new Label { Text = "Notes:", AutoSize = true });
            layout.Controls.Add(m_tbNotes);
            // The DialogResult on each button closes the form with that result, without a handler.
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { AutoSize = true };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            layout.Controls.Add(buttons);
            Controls.Add(layout);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string Status
        {
            // The status is trimmed. Notes come back as typed, line breaks included.
            get { return m_cbStatus.Text.Trim(); }
        }

        public string Notes
        {
            get { return m_tbNotes.Text; }
        }
    }
}

/*
 * Prompts for a replacement name in a self-sizing dialog: a top-down flow of a label, a text box
 * prefilled with the old name, and a row of OK and Cancel buttons. The OK handler checks the
 * trimmed text with FileHelper and turns the outcome into the form's DialogResult, which closes
 * the modal form.
 */
using System;
using System.Windows.Forms;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// In the shown code this only chooses the window title.
    /// </summary>
    public enum RenameType
    {
        eRenameDrawing,
        eRenameFolder
    }

    /// <summary>Asks the new name of a drawing or folder; OK only with a valid name that differs from the old one.</summary>
    public class frmRenameDrawing : Form
    {
        private readonly TextBox m_tbName = new TextBox { Width = 300 };
        private readonly string m_oldName;

        public frmRenameDrawing(string oldName, RenameType type)
        {
            // Null becomes empty so the ordinal comparison on OK always has a string; a blank old
            // name then matches only a blank entry.
            m_oldName = oldName ?? string.Empty;
            Text = type == RenameType.eRenameFolder ? "Rename Folder" : "Rename Drawing";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            m_tbName.Text = m_oldName;
            var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Dock = DockStyle.Fill };
            layout.Controls.Add(new Label { Text = "New name:", AutoSize = true });
            layout.Controls.Add(m_tbName);
            var ok = new Button { Text = "OK" };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            ok.Click += (sender, e) =>
            {
                if (FileHelper.IsValidFilename(FileName) != FileHelper.ErrorStatus.OK)
                {
                    // The localized text is followed by the characters a file name cannot contain.
                    MessageBox.Show(this, LocalResources.IDS_PS_PROJECT_PATH_INVALID + "\\ / : * ? \" < > |", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    m_tbName.Focus();
                    return;
                }
                // Compared ordinally after trimming: " Pump-01 " against the old "Pump-01" gives
                // Cancel, while "pump-01" gives OK because case counts.
                DialogResult = string.Equals(FileName, m_oldName, StringComparison.Ordinal) ? DialogResult.Cancel : DialogResult.OK;
            };
            var buttons = new FlowLayoutPanel { AutoSize = true };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            layout.Controls.Add(buttons);
            Controls.Add(layout);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>The name entered (trimmed).</summary>
        public string FileName
        {
            get { return m_tbName.Text.Trim(); }
        }
    }
}

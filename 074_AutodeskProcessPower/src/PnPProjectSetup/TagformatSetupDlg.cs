/*
 * Creates or edits a named tag format for one class in a project part. The constructor picks the
 * part, loads the starting format string and builds the form. OnOK checks the input, saves it
 * through SetTagFormat and, only if that succeeds, records the name and closes the dialog. If
 * modification is not allowed, the dialog only lets the user look and cancel.
 */
using System;
using System.Windows.Forms;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// Sets up a tag format of a class: its name and format string (the properties of the tag in brackets, e.g.
    /// "[Tag.Prefix]-[Number]"). A new format starts from the base format's string; OK writes it to the project part
    /// (Project.SetTagFormat) and m_sStyleName names it.
    /// </summary>
    public class TagformatSetupDlg : Form
    {
        /// <summary>
        /// Starts as the format name passed in. It changes to the trimmed entered name only after a
        /// successful save, so callers should read it once the dialog returns OK.
        /// </summary>
        public string m_sStyleName;
        private readonly Project m_project;
        private readonly string m_sClassName;
        private readonly TextBox m_textName = new TextBox();
        private readonly TextBox m_textFormat = new TextBox();

        public TagformatSetupDlg(EditProjectSettingsDlg form, string sClassName, string sFormatName, string sBaseTagFormat, bool b3d, bool bNew,
            bool bEnableModification, bool b2d)
        {
            m_sClassName = sClassName;
            m_sStyleName = sFormatName;
            // The piping part is used only when b3d is true and b2d is false. For example,
            // b3d=true with b2d=true gives the P&ID part.
            m_project = PlantApplication.ProjectPart(b3d && !b2d ? "Piping" : "PnId");

            string sValue = null, sBaseClass;
            // A new format is filled from the base format's string, while an existing one reloads
            // its own string. The base class output is not used. If there is no part, the format
            // box stays empty.
            if (m_project != null)
                m_project.GetTagFormat(bNew ? sBaseTagFormat : sFormatName, out sValue, out sBaseClass);

            Text = bNew ? "New Tag Format" : "Modify Tag Format";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(420, 120);

            Controls.Add(new Label { Text = "Format name:", Left = 10, Top = 16, AutoSize = true });
            m_textName.SetBounds(110, 12, 300, 22);
            m_textName.Text = sFormatName ?? string.Empty;
            Controls.Add(m_textName);
            Controls.Add(new Label { Text = "Format:", Left = 10, Top = 48, AutoSize = true });
            m_textFormat.SetBounds(110, 44, 300, 22);
            m_textFormat.Text = sValue ?? string.Empty;
            // When modification is off, this read-only state and the disabled OK button below
            // leave Cancel as the only way out.
            m_textFormat.ReadOnly = !bEnableModification;
            Controls.Add(m_textFormat);

            // OK has no DialogResult, so neither clicking it nor pressing Enter (AcceptButton)
            // closes the form by itself. Only OnOK closes it, and only after a save succeeds.
            Button ok = new Button { Text = "OK", Enabled = bEnableModification };
            ok.SetBounds(254, 84, 75, 26);
            ok.Click += OnOK;
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            cancel.SetBounds(335, 84, 75, 26);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>Whether the format's name may be changed (not when an existing format is modified).</summary>
        public bool EnableModifyName
        {
            get { return m_textName.Enabled; }
            set { m_textName.Enabled = value; }
        }

        private void OnOK(object sender, EventArgs e)
        {
            string name = m_textName.Text.Trim();
            // A missing project part gets the same "enter a name and a format" message as blank
            // fields.
            if (name.Length == 0 || m_textFormat.Text.Trim().Length == 0 || m_project == null)
            {
                MessageBox.Show(this, "Enter a format name and a format.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The saved name and format are trimmed. On failure the dialog stays open and
            // m_sStyleName keeps its old value.
            if (!m_project.SetTagFormat(name, m_textFormat.Text.Trim(), m_sClassName, true))
            {
                MessageBox.Show(this, "The tag format could not be saved.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            m_sStyleName = name;
            DialogResult = DialogResult.OK;
        }
    }
}

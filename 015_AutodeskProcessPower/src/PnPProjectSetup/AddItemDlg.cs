using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.ProcessPower.ProjectManagerUI;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// Asks for a new item's name (or value) and description: a picklist row, a category or a property of the setup
    /// pages. OK is taken only with a name that is not empty and not one of the names given by SetList.
    /// </summary>
    public class AddItemDlg : Form
    {
        public TextBox m_textBoxName;
        public TextBox m_textBoxDesc;
        private Label m_labelName;
        private Label m_labelDesc;
        private Button m_btnOK;
        private Button m_btnCancel;
        private readonly string m_helpTopic;
        private PanelType m_type = PanelType.eProject;
        private string[] m_existing = new string[0];

        public AddItemDlg(string title, string nameLabel, string descriptionLabel, string helpTopic)
        {
            m_helpTopic = helpTopic;
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(360, 120);

            m_labelName = new Label { Text = nameLabel, Location = new System.Drawing.Point(10, 14), AutoSize = true };
            m_textBoxName = new TextBox { Location = new System.Drawing.Point(110, 10), Width = 240 };
            m_labelDesc = new Label { Text = descriptionLabel, Location = new System.Drawing.Point(10, 46), AutoSize = true };
            m_textBoxDesc = new TextBox { Location = new System.Drawing.Point(110, 42), Width = 240 };
            m_btnOK = new Button { Text = "OK", Location = new System.Drawing.Point(194, 84), Width = 75 };
            m_btnCancel = new Button { Text = "Cancel", Location = new System.Drawing.Point(275, 84), Width = 75, DialogResult = DialogResult.Cancel };
            m_btnOK.Click += m_btnOK_Click;
            Controls.AddRange(new Control[] { m_labelName, m_textBoxName, m_labelDesc, m_textBoxDesc, m_btnOK, m_btnCancel });
            AcceptButton = m_btnOK;
            CancelButton = m_btnCancel;
            HelpRequested += (sender, e) => HelpHookup.InvokeHelp(m_helpTopic);
        }

        /// <summary>What the item is added to; a picklist's values are compared with case, other names without.</summary>
        public void SetType(PanelType type)
        {
            m_type = type;
        }

        /// <summary>The names (values) that are taken already.</summary>
        public void SetList(string[] existing)
        {
            m_existing = existing ?? new string[0];
        }

        private void m_btnOK_Click(object sender, EventArgs e)
        {
            string name = m_textBoxName.Text.Trim();
            if (string.IsNullOrEmpty(name))
            {
                MessageBox.Show(this, LocalResources.IDS_PS_NAME_EMPTY_ERR, Text);
                m_textBoxName.Focus();
                return;
            }
            StringComparison comparison = m_type == PanelType.ePickList ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            if (m_existing.Any(x => string.Equals(x, name, comparison)))
            {
                MessageBox.Show(this, LocalResources.IDS_PS_DUP_KEY, Text);
                m_textBoxName.Focus();
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}

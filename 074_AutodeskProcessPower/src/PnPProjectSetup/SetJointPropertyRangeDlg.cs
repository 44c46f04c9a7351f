using System;
using System.Drawing;
using System.Windows.Forms;

using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P3dConnectionManagerUI;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// Edits the values a joint's property match accepts, one per line: a single value ("6") or a group ("(2, 4)").
    /// No values means the two ends must be equal. OK parses them into TheMatchCondition (values that are not
    /// numbers or groups of numbers, for a numeric property, keep the dialog open).
    /// </summary>
    public class SetJointPropertyRangeDlg : Form
    {
        private readonly TextBox m_textValues = new TextBox();
        private readonly Label m_labelProperty = new Label();
        private readonly Button m_btnOK = new Button();
        private readonly Button m_btnCancel = new Button();
        private readonly MatchString m_match;
        private readonly PnPDatabase m_db;

        public SetJointPropertyRangeDlg(MatchString match, PnPDatabase db)
        {
            m_match = match;
            m_db = db;
            InitializeComponent();
            m_labelProperty.Text = match?.Names?.DisplayName ?? string.Empty;
            MatchCondition condition = match == null ? null : MatchCondition.FromMatchString(match, db);
            if (condition?.Values != null)
                m_textValues.Lines = condition.Values.ToArray();
        }

        /// <summary>The property's match with the values entered (set on OK).</summary>
        public MatchCondition TheMatchCondition { get; private set; }

        private void OnOK(object sender, EventArgs e)
        {
            MatchCondition condition = new MatchCondition(m_db);
            condition.Prop = new PnP3dPropNamePair(m_match.Names.Name, m_match.Names.DisplayName, m_match.Names.ClassName);
            foreach (string line in m_textValues.Lines)
                if (line.Trim().Length > 0)
                    condition.AddValue(line.Trim());
            // a value the property's column can't hold makes no query
            if (condition.Values != null && condition.ToQueryString().Length == 0)
            {
                MessageBox.Show(this, "The values don't fit the property " + m_match.Names.DisplayName + ".", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                DialogResult = DialogResult.None;
                return;
            }
            TheMatchCondition = condition;
        }

        private void InitializeComponent()
        {
            Text = "Property Match Range";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 250);
            m_labelProperty.SetBounds(10, 10, 280, 20);
            m_textValues.Multiline = true;
            m_textValues.ScrollBars = ScrollBars.Vertical;
            m_textValues.SetBounds(10, 34, 280, 170);
            m_btnOK.SetBounds(130, 215, 75, 25);
            m_btnOK.Text = "OK";
            m_btnOK.DialogResult = DialogResult.OK;
            m_btnOK.Click += OnOK;
            m_btnCancel.SetBounds(215, 215, 75, 25);
            m_btnCancel.Text = "Cancel";
            m_btnCancel.DialogResult = DialogResult.Cancel;
            CancelButton = m_btnCancel;
            Controls.AddRange(new Control[] { m_labelProperty, m_textValues, m_btnOK, m_btnCancel });
        }
    }
}

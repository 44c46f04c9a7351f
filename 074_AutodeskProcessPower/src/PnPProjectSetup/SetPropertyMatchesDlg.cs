/*
 * Lets the user choose what a connection component's property must match and returns that choice
 * as one string. The constructor builds the form and reads the incoming match string to pre-select
 * a radio button. MatchString turns the selected button back into a string. The three end choices
 * are stored as fixed resource prefixes. Any other text is treated as a literal value.
 */
using Autodesk.ProcessPower.ProjectManagerUI;
using System;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// Chooses what a connection component's property must match: the property of both ends, of end 1, of end 2,
    /// or a fixed value. MatchString starts with the chosen end's prefix, or is the value.
    /// </summary>
    public class SetPropertyMatchesDlg : Form
    {
        private readonly RadioButton m_rbBoth = new RadioButton();
        private readonly RadioButton m_rbEnd1 = new RadioButton();
        private readonly RadioButton m_rbEnd2 = new RadioButton();
        private readonly RadioButton m_rbValue = new RadioButton();
        private readonly TextBox m_txtValue = new TextBox();

        /// <summary>
        /// checkedEnd1s and checkedEnd2s only appear in the End 1 and End 2 captions. The match
        /// string alone decides which button starts selected.
        /// </summary>
        public SetPropertyMatchesDlg(string match, string checkedEnd1s, string checkedEnd2s)
        {
            Text = "Property Matches";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(320, 170);

            m_rbBoth.Text = "Both ends";
            m_rbEnd1.Text = "End 1 (" + checkedEnd1s + ")";
            m_rbEnd2.Text = "End 2 (" + checkedEnd2s + ")";
            m_rbValue.Text = "Value:";
            RadioButton[] buttons = { m_rbBoth, m_rbEnd1, m_rbEnd2, m_rbValue };
            for (int i = 0; i < buttons.Length; i++)
            {
                // The buttons are stacked 26 pixels apart from top 12, so the fourth one (Value)
                // lands at top 90. That puts it on the same row as the value text box.
                buttons[i].SetBounds(12, 12 + i * 26, 200, 22);
                Controls.Add(buttons[i]);
            }
            m_txtValue.SetBounds(90, 90, 218, 22);
            // Typing in the box selects Value. WinForms auto-check clears the other radio buttons
            // because they share this form as their container.
            m_txtValue.TextChanged += (s, e) => m_rbValue.Checked = true;
            Controls.Add(m_txtValue);

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            ok.SetBounds(152, 132, 75, 26);
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            cancel.SetBounds(233, 132, 75, 26);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;

            match = match ?? string.Empty;
            // The prefixes are checked in order with ordinal StartsWith. Any text after a prefix
            // is dropped, because MatchString returns only the prefix. For example, the both-ends
            // prefix followed by "X" reopens as plain "Both ends".
            if (match.StartsWith(LocalResources.IDS_PROPERTY_MATCH_BOTH_PREFIX, StringComparison.Ordinal))
                m_rbBoth.Checked = true;
            else if (match.StartsWith(LocalResources.IDS_PROPERTY_MATCH_END1_PREFIX, StringComparison.Ordinal))
                m_rbEnd1.Checked = true;
            else if (match.StartsWith(LocalResources.IDS_PROPERTY_MATCH_END2_PREFIX, StringComparison.Ordinal))
                m_rbEnd2.Checked = true;
            else
            {
                m_txtValue.Text = match;
                // This runs after the text is set, so an empty or null match leaves every button
                // unchecked instead of selecting Value.
                m_rbValue.Checked = match.Length > 0;
            }
        }

        /// <summary>The chosen match: an end prefix, the value typed, or empty when nothing is chosen.</summary>
        public string MatchString
        {
            get
            {
                if (m_rbBoth.Checked) return LocalResources.IDS_PROPERTY_MATCH_BOTH_PREFIX;
                if (m_rbEnd1.Checked) return LocalResources.IDS_PROPERTY_MATCH_END1_PREFIX;
                if (m_rbEnd2.Checked) return LocalResources.IDS_PROPERTY_MATCH_END2_PREFIX;
                // An empty string comes back both when nothing is selected and when Value is
                // selected with an empty box.
                return m_rbValue.Checked ? m_txtValue.Text : string.Empty;
            }
        }
    }
}

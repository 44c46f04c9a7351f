/*
 * A modal error list whose layout is built entirely in code. The messages fill a list box, and a
 * continue check box and an OK/Cancel row are docked at the bottom. The check box's state is
 * copied to bContinueAdd as the form closes, however it closes, so callers read it after the
 * dialog returns.
 */
using System.Collections.Specialized;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    /// <summary>
    /// Lists the problems found in the symbol settings; OK with "continue adding" checked lets the caller go on
    /// (bContinueAdd).
    /// </summary>
    public class SymbolSettingErrorMessageDlg : Form
    {
        private readonly CheckBox m_continueAdd = new CheckBox { Text = "Continue adding", Dock = DockStyle.Bottom };

        public bool bContinueAdd;

        public SymbolSettingErrorMessageDlg(StringCollection messages)
        {
            Text = "Symbol settings";
            ListBox list = new ListBox { Dock = DockStyle.Fill };
            foreach (string message in messages)
                list.Items.Add(message);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            Button cancel = new Button { Text = Properties.Resources.IDS_BTNCANCEL, DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = Properties.Resources.IDS_BTNOK, DialogResult = DialogResult.OK };
            // With right-to-left flow, Cancel is added first and sits at the far right, with OK to
            // its left.
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            // Docking lays out from the last added control. The buttons take the bottom edge, the
            // check box sits above them, and the list fills what remains.
            Controls.Add(list);
            Controls.Add(m_continueAdd);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            // This runs on every close, including Cancel and the window's close box.
            FormClosing += (s, e) => bContinueAdd = m_continueAdd.Checked;
        }
    }
}

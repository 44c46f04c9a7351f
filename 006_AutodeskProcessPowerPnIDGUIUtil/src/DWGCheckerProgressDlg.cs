using System;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    /// <summary>
    /// The drawing checker's modeless progress dialog: what is being checked and how far; Cancel sets DialogResult to
    /// Cancel, which the checking loop reads between entities.
    /// </summary>
    public class DWGCheckerProgressDlg : Form
    {
        private readonly Label m_label = new Label { Dock = DockStyle.Top, Height = 24 };
        private readonly ProgressBar m_progress = new ProgressBar { Dock = DockStyle.Top, Height = 20 };
        private readonly Button m_cancel = new Button { Text = Properties.Resources.IDS_BTNCANCEL, Dock = DockStyle.Bottom };

        public DWGCheckerProgressDlg()
        {
            Text = Properties.Resources.IDS_DWG_CHECKER_PROGRESS_ANNOTATION;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowInTaskbar = false;
            Width = 360;
            Height = 130;
            m_cancel.Click += (sender, e) => DialogResult = DialogResult.Cancel;
            Controls.Add(m_progress);
            Controls.Add(m_label);
            Controls.Add(m_cancel);
        }

        /// <summary>Shows the text and count of total; the dialog closes itself once count reaches total.</summary>
        public void updateProgress(string text, int count, int total)
        {
            m_label.Text = text;
            m_progress.Maximum = Math.Max(total, 1);
            m_progress.Value = Math.Min(Math.Max(count, 0), m_progress.Maximum);
            if (count >= total)
                Close();
        }

        public int ProgressValue => m_progress.Value;
    }
}

using System;
using System.Windows.Forms;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// The progress window of a transfer with the document service (check-out, check-in, download): a title, a text
    /// and a bar of the given number of steps; each activity the service reports moves the bar one step and shows
    /// the document's name.
    /// </summary>
    public class frmProgressDialog : Form
    {
        private readonly DocumentServer m_server;
        private readonly Label m_label;
        private readonly ProgressBar m_progressBar;
        private readonly string m_text;

        public frmProgressDialog(DocumentServer server, int steps)
            : this(server, string.Empty, string.Empty, steps)
        {
        }

        public frmProgressDialog(DocumentServer server, string title, string text, int steps)
        {
            m_server = server;
            m_text = text ?? string.Empty;
            Text = title ?? string.Empty;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ControlBox = false;
            ShowInTaskbar = false;
            Width = 400;
            Height = 120;
            m_label = new Label { Text = m_text, Dock = DockStyle.Top, Height = 40 };
            m_progressBar = new ProgressBar { Dock = DockStyle.Bottom, Minimum = 0, Maximum = Math.Max(1, steps), Step = 1 };
            Controls.Add(m_label);
            Controls.Add(m_progressBar);
            if (m_server != null)
                m_server.DocProgressEventHandler += Server_DocProgress;
        }

        /// <summary>As ShowAsModeless(IntPtr), the owner's handle given as a number (0: none).</summary>
        public void ShowAsModeless(int owner)
        {
            ShowAsModeless(new IntPtr(owner));
        }

        /// <summary>Shows the window without waiting for it (owner: the window it belongs to, or none).</summary>
        public void ShowAsModeless(IntPtr owner)
        {
            if (owner != IntPtr.Zero)
                Show(new NativeWindowOwner(owner));
            else
                Show();
            Refresh();
        }

        /// <summary>Moves the bar one step with the text of the step.</summary>
        public void UpdateProgress(string text)
        {
            if (m_progressBar.Value < m_progressBar.Maximum)
                m_progressBar.PerformStep();
            m_label.Text = string.IsNullOrEmpty(text) ? m_text : m_text + Environment.NewLine + text;
            Refresh();
        }

        private void Server_DocProgress(object sender, NotifyDocumentActivityProgressEventArgs args)
        {
            UpdateProgress(args.DocumentName);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_server != null)
                m_server.DocProgressEventHandler -= Server_DocProgress;
            base.Dispose(disposing);
        }

        private sealed class NativeWindowOwner : IWin32Window
        {
            public NativeWindowOwner(IntPtr handle) { Handle = handle; }
            public IntPtr Handle { get; }
        }
    }
}

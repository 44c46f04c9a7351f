/*
 * Shows a fixed, topmost status window with no control box, whose centered message can be replaced
 * while work runs on the UI thread.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PerfMonAgent
{
    public partial class PleaseWait : Form
    {
        public PleaseWait(bool bIsEtlUpload)
        {
            InitializeComponent(bIsEtlUpload);
        }

        public void SetInfoText(string infoText)
        {
            label1.Text = infoText;
            label1.TextAlign = ContentAlignment.MiddleCenter;
            this.Refresh();
            // DoEvents lets the new text paint while the caller keeps the message loop busy.
            Application.DoEvents();
        }
    }
}

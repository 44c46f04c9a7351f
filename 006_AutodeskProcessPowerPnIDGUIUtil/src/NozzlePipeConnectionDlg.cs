/*
 * A dialog that shows pipe and nozzle sizes and specs. On OK, it turns the checked radio button
 * into SelectResult: 1 for nozzle-to-pipe, 2 for pipe-to-nozzle, 0 to leave the two inconsistent.
 */
using System;
using System.Windows.Forms;
using Autodesk.ProcessPower.PnIDGUIUtil.Properties;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public partial class NozzlePipeConnectionDlg : Form
    {
        public NozzlePipeConnectionDlg(string PipeSize, string NozzleSize, string PipeSpec, string NozzleSpec)
        {
            InitializeComponent();
            m_lblNozzleSizeVal.Text = NozzleSize;
            m_lblPipeSizeVal.Text = PipeSize;
            m_lblNozzleSpecVal.Text = NozzleSpec;
            m_lblPipeSpecVal.Text = PipeSpec;
        }

        /// <summary>
        /// Starts at 1 to match the radio button checked by default, and stays 1 if the dialog
        /// closes without OK.
        /// </summary>
        private int m_irestult = 1;
        public int SelectResult
        {
            get { return m_irestult; }
        }
        private void m_btnOK_Click(object sender, EventArgs e)
        {
            if (m_rbNozzleToPipe.Checked)
            {
                m_irestult = 1;
            }
            else if (m_rbPipeToNozzle.Checked)
            {
                m_irestult = 2;
            }
            else if (m_rbLeaveInconsistant.Checked)
            {
                m_irestult = 0;
            }
            DialogResult = DialogResult.OK;
        }
    }
}

/*
 * A two-option dialog whose public field m_bMergeTag records the user's choice: it is false while
 * the first radio button is checked and true while the second is. Setting DialogResult closes the
 * modal form, so the OK button and Enter both return OK, and Escape returns Cancel. KeyPreview,
 * set in the designer, lets the form see these keys before the focused control does.
 */
using System;
using System.Drawing;
using System.Windows.Forms; 
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
	public partial class TagUniqueness : Form
	{
        /// <summary>
        /// Starts false, which matches the first radio button being checked in InitializeComponent
        /// before its handler is attached.
        /// </summary>
        public bool m_bMergeTag;

		public TagUniqueness()
		{
			InitializeComponent();            
            HiPPiScaleControls();
		}

        private void HiPPiScaleControls()
        {
            // Only a tenth of the extra DPI scale is applied, e.g. a 1.5 scale gives (1.5 - 1) /
            // 10 + 1 = 1.05, so a 400-pixel-wide form gets a 420-pixel minimum.
            double dHiPPiWidthScale = (HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero) - 1) / 10 + 1;
            double dHiPPiHeightScale = (HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero) - 1) / 10 + 1;
            this.MinimumSize = new Size(Convert.ToInt32(this.Width * dHiPPiWidthScale), Convert.ToInt32(this.Height * dHiPPiHeightScale));
        }

		/// <summary>
		/// When the selection changes, both handlers fire, and they set the same value, so their
		/// order does not matter.
		/// </summary>
		private void m_radioButton1_CheckedChanged(object sender, EventArgs e)
		{
            if (m_radioButton1.Checked)
                m_bMergeTag = false;
            else
                m_bMergeTag = true;
		}

		private void m_radioButton2_CheckedChanged(object sender, EventArgs e)
		{
            if (m_radioButton2.Checked)
                m_bMergeTag = true;
            else
                m_bMergeTag = false;
		}

		private void m_button_OK_Click(object sender, EventArgs e)
		{
            DialogResult = DialogResult.OK;
		}

		private void TagUniqueness_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
                DialogResult = DialogResult.Cancel;
			}
			else if (e.KeyCode == Keys.Enter)
			{
				// Enter goes through the OK handler so both paths give the same result.
				m_button_OK_Click(sender, e);
			}

		}
	}
}

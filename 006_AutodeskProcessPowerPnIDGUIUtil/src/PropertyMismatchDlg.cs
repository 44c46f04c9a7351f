/*
 * A modal dialog that asks which of two conflicting pipe values, spec or size depending on
 * bIsSpecBreak, should be kept. The two values are shown in ordinal sort order. SelectResult
 * translates the chosen button back to argument order: 1 means PipeProp1 and 2 means PipeProp2.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public class PropertyMismatchDlg : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private GroupBox m_ppMismatchGroupBox;
        private RadioButton m_rbKeepSeg2;
        private RadioButton m_rbKeepSeg1;
        private Button btnContinue;
        /// <summary>
        /// True when the upper button shows PipeProp1, that is, when the display order matches the
        /// argument order.
        /// </summary>
        private bool m_bPropsInGivenOrder;

        public int SelectResult
        {
            get { return m_irestult; }
        }
        /// <summary>
        /// Starts at 1, so clicking Continue with neither button checked reports PipeProp1.
        /// </summary>
        private int m_irestult = 1;

        public PropertyMismatchDlg(string PipeProp1, string PipeProp2, bool bIsSpecBreak)
        {
            InitializeComponent();
            if (bIsSpecBreak)
            {
                m_ppMismatchGroupBox.Text = string.Format(Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_PPMISMATCH_GROUPBOX,
                    Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_SELECTSEGMENTDLG_SPEC);
            }
            else
            {
                m_ppMismatchGroupBox.Text = string.Format(Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_PPMISMATCH_GROUPBOX,
                    Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_SELECTSEGMENTDLG_SIZE);
            }

            // The comparison is ordinal and case-sensitive. For example, PipeProp1 "CS300" and
            // PipeProp2 "CS150" compare greater than zero, so the upper button shows "CS150" and
            // the flag is false.
            if (string.Compare(PipeProp1, PipeProp2, StringComparison.Ordinal) <= 0)
            {
                m_rbKeepSeg1.Text = PipeProp1;
                m_rbKeepSeg2.Text = PipeProp2;
                m_bPropsInGivenOrder = true;
            }
            else
            {
                m_rbKeepSeg1.Text = PipeProp2;
                m_rbKeepSeg2.Text = PipeProp1;
                m_bPropsInGivenOrder = false;
            }
        }
        
        private void btnContinue_Click(object sender, EventArgs e)
        {
            if (m_rbKeepSeg1.Checked)
            {
                // Continuing that example, choosing the upper "CS150" gives 2, which is PipeProp2.
                if (m_bPropsInGivenOrder)
                    m_irestult = 1;
                else
                    m_irestult = 2;
            }
            else if (m_rbKeepSeg2.Checked)
            {
                if (m_bPropsInGivenOrder)
                    m_irestult = 2;
                else
                    m_irestult = 1;
            }
            // Setting DialogResult on a modally shown form closes it and returns OK to ShowDialog.
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }


        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyMismatchDlg));
            this.m_ppMismatchGroupBox = new GroupBox();
            this.m_rbKeepSeg2 = new RadioButton();
            this.m_rbKeepSeg1 = new RadioButton();
            this.btnContinue = new Button();
            this.m_ppMismatchGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_ppMismatchGroupBox

            this.m_ppMismatchGroupBox.Controls.Add(this.m_rbKeepSeg2);
            this.m_ppMismatchGroupBox.Controls.Add(this.m_rbKeepSeg1);
            resources.ApplyResources(this.m_ppMismatchGroupBox, "m_ppMismatchGroupBox");
            this.m_ppMismatchGroupBox.Name = "m_ppMismatchGroupBox";
            this.m_ppMismatchGroupBox.TabStop = false;
            // 
            // m_rbKeepSeg2
            // 
            resources.ApplyResources(this.m_rbKeepSeg2, "m_rbKeepSeg2");
            this.m_rbKeepSeg2.Name = "m_rbKeepSeg2";
            this.m_rbKeepSeg2.TabStop = true;
            this.m_rbKeepSeg2.UseVisualStyleBackColor = true;
            // 
            // m_rbKeepSeg1
            // 
            resources.ApplyResources(this.m_rbKeepSeg1, "m_rbKeepSeg1");
            this.m_rbKeepSeg1.Name = "m_rbKeepSeg1";
            this.m_rbKeepSeg1.TabStop = true;
            this.m_rbKeepSeg1.UseVisualStyleBackColor = true;
            // 
            // btnContinue
            // 
            resources.ApplyResources(this.btnContinue, "btnContinue");
            this.btnContinue.Name = "btnContinue";
            this.btnContinue.UseVisualStyleBackColor = true;
            this.btnContinue.Click += new System.EventHandler(this.btnContinue_Click);
            // 
            // PropertyMismatchDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.btnContinue);
            this.Controls.Add(this.m_ppMismatchGroupBox);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PropertyMismatchDlg";
            this.ShowInTaskbar = false;
            this.m_ppMismatchGroupBox.ResumeLayout(false);
            this.m_ppMismatchGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}

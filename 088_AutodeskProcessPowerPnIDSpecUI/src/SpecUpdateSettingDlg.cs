/*
 * A Windows Forms dialog for the spec update check settings: a list of check intervals and an
 * automatic-check checkbox. The constructor builds the controls, then loads the stored interval
 * and on/off flag from PnPSpecUIHelper. List index and CheckNotifyTime value convert into each
 * other by cast. Picking the last, manual entry disables the checkbox and shows
 * m_labelAutoUpdateOff. WriteNotifySettingValue saves both choices. The Apply button itself only
 * closes with OK, while the check button also starts a non-silent check at once.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnIDSpecUI
{
    public class SpecUpdateSettingDlg : System.Windows.Forms.Form
    {
        /// <summary>
        /// Interval stored when the selected index can't be mapped to a valid non-manual
        /// CheckNotifyTime.
        /// </summary>
        private const PnPSpecUIHelper.CheckNotifyTime s_defaultInterval = PnPSpecUIHelper.CheckNotifyTime.eOne;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button m_btnCheckUpdate;
        private System.Windows.Forms.Button m_btnApply;
        private System.Windows.Forms.Button m_btnClose;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label m_lableHours;
        private System.Windows.Forms.ComboBox m_comboBoxHours;
        private System.Windows.Forms.CheckBox m_chkAutomatic;
        private System.Windows.Forms.Label m_labelAutoUpdateOff;

        public SpecUpdateSettingDlg()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the list and checkbox that this
            // fills.
            ReadNotifySettingValue();
        }

        private void m_btnApply_Click(object sender, EventArgs e)
        {
            this.Close();
            this.DialogResult = DialogResult.OK;
        }

        private void m_btnCheckUpdate_Click(object sender, EventArgs e)
        {
            // Cleared before the check starts, so this run is not a silent one.
            SpecCheckConfiguration.IsUpdateSilent = false;
            this.Close();
            this.DialogResult = DialogResult.OK;
            PnPSpecUIHelper.StartCheckingUpdate();
        }

        private void ReadNotifySettingValue()
        {
            // Entries are added in CheckNotifyTime order, so index 0 is 15 minutes and the last
            // index, 5, is manual; IsManualMode and the casts in WriteNotifySettingValue rely on
            // this order.
            m_comboBoxHours.Items.Add(LocalResources.IDS_SPEC_CHECK_INTERVAL_15MINUTES);
            m_comboBoxHours.Items.Add(LocalResources.IDS_SPEC_CHECK_INTERVAL_30MINUTES);
            m_comboBoxHours.Items.Add(LocalResources.IDS_SPEC_CHECK_INTERVAL_HOUR);
            m_comboBoxHours.Items.Add(LocalResources.IDS_SPEC_CHECK_INTERVAL_2HOURS);
            m_comboBoxHours.Items.Add(LocalResources.IDS_SPEC_CHECK_INTERVAL_4HOURS);
            m_comboBoxHours.Items.Add(LocalResources.IDS_SPEC_CHECK_INTERVAL_MANUAL);

            PnPSpecUIHelper.CheckNotifyTime enumCheckTime = PnPSpecUIHelper.GetNotifyTime();

            // The handler wired in InitializeComponent fires here, because the index moves from
            // -1, so the checkbox and label already match the stored interval.
            m_comboBoxHours.SelectedIndex = (int)enumCheckTime;

            PnPSpecUIHelper.CheckNotifyFlag enFlag = PnPSpecUIHelper.GetNotifyFlag();
            if (enFlag == PnPSpecUIHelper.CheckNotifyFlag.eOff)
                m_chkAutomatic.Checked = false;
            else
                m_chkAutomatic.Checked = true;
        }

        private bool IsManualMode()
        {
            // True when the last entry is selected; with six entries that is index 5.
            return m_comboBoxHours.SelectedIndex == m_comboBoxHours.Items.Count - 1;
        }


        public void WriteNotifySettingValue()
        {
            if (m_chkAutomatic.Checked)
            {
                PnPSpecUIHelper.SetNotifyFlag(PnPSpecUIHelper.CheckNotifyFlag.eOn);
            }
            else
            {
                PnPSpecUIHelper.SetNotifyFlag(PnPSpecUIHelper.CheckNotifyFlag.eOff);
            }

            if (IsManualMode())
            {
                PnPSpecUIHelper.SetNotifyTime(PnPSpecUIHelper.CheckNotifyTime.eManual);
            }
            else
            {
                // The index is turned to text and parsed back. An index outside 0..5, such as -1
                // when nothing is selected, stores s_defaultInterval instead. Choosing the
                // 30-minute entry gives index 1, which is stored as (CheckNotifyTime)1.
                string selectedValue = m_comboBoxHours.SelectedIndex.ToString();
                if (!String.IsNullOrEmpty(selectedValue))
                {
                    int iStep = 2;
                    if (!int.TryParse(selectedValue, out iStep))
                    {
                        PnPSpecUIHelper.SetNotifyTime(s_defaultInterval);
                        return;
                    }

                    if (iStep < 0 || iStep > 5)//Maximum None manual settings.
                    {
                        PnPSpecUIHelper.SetNotifyTime(s_defaultInterval);
                        return;
                    }
                    PnPSpecUIHelper.SetNotifyTime((PnPSpecUIHelper.CheckNotifyTime)iStep);
                }
                else
                {
                    PnPSpecUIHelper.SetNotifyTime(s_defaultInterval);
                }
            }
        }

        private void SpecUpdateSettingDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            HelpHookup.InvokeHelp("SpecUpdateCheckDialog");
        }

        private void m_chkAutomatic_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void m_comboBoxHours_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (IsManualMode())
            {
                // In manual mode the checkbox can't be changed, but its Checked value is kept and
                // is still written by WriteNotifySettingValue.
                m_chkAutomatic.Enabled = false;
                m_labelAutoUpdateOff.Visible = true;
            }
            else
            {
                m_chkAutomatic.Enabled = true;
                m_labelAutoUpdateOff.Visible = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// In this designer layout, Close has DialogResult Cancel and is the CancelButton, and
        /// Apply is the AcceptButton. The DropDownList style means only the listed entries can be
        /// chosen.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpecUpdateSettingDlg));
            this.m_btnCheckUpdate = new System.Windows.Forms.Button();
            this.m_btnApply = new System.Windows.Forms.Button();
            this.m_btnClose = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_lableHours = new System.Windows.Forms.Label();
            this.m_comboBoxHours = new System.Windows.Forms.ComboBox();
            this.m_chkAutomatic = new System.Windows.Forms.CheckBox();
            this.m_labelAutoUpdateOff = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_btnCheckUpdate
            // 
            resources.ApplyResources(this.m_btnCheckUpdate, "m_btnCheckUpdate");
            this.m_btnCheckUpdate.Name = "m_btnCheckUpdate";
            this.m_btnCheckUpdate.UseVisualStyleBackColor = true;
            this.m_btnCheckUpdate.Click += new System.EventHandler(this.m_btnCheckUpdate_Click);
            // 
            // m_btnApply
            // 
            resources.ApplyResources(this.m_btnApply, "m_btnApply");
            this.m_btnApply.Name = "m_btnApply";
            this.m_btnApply.UseVisualStyleBackColor = true;
            this.m_btnApply.Click += new System.EventHandler(this.m_btnApply_Click);
            // 
            // m_btnClose
            // 
            this.m_btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_btnClose, "m_btnClose");
            this.m_btnClose.Name = "m_btnClose";
            this.m_btnClose.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.m_labelAutoUpdateOff);
            this.groupBox1.Controls.Add(this.m_lableHours);
            this.groupBox1.Controls.Add(this.m_comboBoxHours);
            this.groupBox1.Controls.Add(this.m_btnCheckUpdate);
            this.groupBox1.Controls.Add(this.m_chkAutomatic);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // m_lableHours
            // 
            resources.ApplyResources(this.m_lableHours, "m_lableHours");
            this.m_lableHours.Name = "m_lableHours";
            // 
            // m_comboBoxHours
            // 
            this.m_comboBoxHours.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.m_comboBoxHours, "m_comboBoxHours");
            this.m_comboBoxHours.Name = "m_comboBoxHours";
            this.m_comboBoxHours.SelectedIndexChanged += new System.EventHandler(this.m_comboBoxHours_SelectedIndexChanged);
            // 
            // m_chkAutomatic
            // 
            resources.ApplyResources(this.m_chkAutomatic, "m_chkAutomatic");
            this.m_chkAutomatic.Checked = true;
            this.m_chkAutomatic.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_chkAutomatic.Name = "m_chkAutomatic";
            this.m_chkAutomatic.UseVisualStyleBackColor = true;
            this.m_chkAutomatic.CheckedChanged += new System.EventHandler(this.m_chkAutomatic_CheckedChanged);
            // 
            // m_labelAutoUpdateOff
            // 
            resources.ApplyResources(this.m_labelAutoUpdateOff, "m_labelAutoUpdateOff");
            this.m_labelAutoUpdateOff.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(208)))), ((int)(((byte)(2)))), ((int)(((byte)(27)))));
            this.m_labelAutoUpdateOff.Name = "m_labelAutoUpdateOff";
            // 
            // SpecUpdateSettingDlg
            // 
            this.AcceptButton = this.m_btnApply;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_btnClose;
            this.Controls.Add(this.m_btnClose);
            this.Controls.Add(this.m_btnApply);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SpecUpdateSettingDlg";
            this.ShowInTaskbar = false;
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.SpecUpdateSettingDlg_HelpRequested);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}

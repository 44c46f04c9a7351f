using System.Windows.Forms;
using Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
	partial class TagUniqueness
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TagUniqueness));
			this.m_descText = new System.Windows.Forms.Label();
			this.m_radioButton1 = new System.Windows.Forms.RadioButton();
			this.m_radioButton2 = new System.Windows.Forms.RadioButton();
			this.m_button_OK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_descText
			// 
			resources.ApplyResources(this.m_descText, "m_descText");
			this.m_descText.Name = "m_descText";
			// 
			// m_radioButton1
			// 
			resources.ApplyResources(this.m_radioButton1, "m_radioButton1");
			this.m_radioButton1.Checked = true;
			this.m_radioButton1.Name = "m_radioButton1";
			this.m_radioButton1.TabStop = true;
			this.m_radioButton1.Text = Resources.IDS_TAGUNIQUENESS_RADIO1;
			this.m_radioButton1.UseVisualStyleBackColor = true;
			this.m_radioButton1.CheckedChanged += new System.EventHandler(this.m_radioButton1_CheckedChanged);
			// 
			// m_radioButton2
			// 
			resources.ApplyResources(this.m_radioButton2, "m_radioButton2");
			this.m_radioButton2.Name = "m_radioButton2";
			this.m_radioButton2.Text = Resources.IDS_TAGUNIQUENESS_RADIO2;
			this.m_radioButton2.UseVisualStyleBackColor = true;
			this.m_radioButton2.CheckedChanged += new System.EventHandler(this.m_radioButton2_CheckedChanged);
			// 
			// m_button_OK
			// 
			resources.ApplyResources(this.m_button_OK, "m_button_OK");
			this.m_button_OK.Name = "m_button_OK";
			this.m_button_OK.Text = Resources.IDS_BTNOK;
			this.m_button_OK.UseVisualStyleBackColor = true;
			this.m_button_OK.Click += new System.EventHandler(this.m_button_OK_Click);
			// 
			// TagUniqueness
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ControlBox = false;
			this.Controls.Add(this.m_button_OK);
			this.Controls.Add(this.m_radioButton2);
			this.Controls.Add(this.m_radioButton1);
			this.Controls.Add(this.m_descText);
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TagUniqueness";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TagUniqueness_KeyDown);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label m_descText;
		private System.Windows.Forms.RadioButton m_radioButton1;
		private System.Windows.Forms.RadioButton m_radioButton2;
		private System.Windows.Forms.Button m_button_OK;
	}
}

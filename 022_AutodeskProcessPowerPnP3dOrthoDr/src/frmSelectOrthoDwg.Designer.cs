namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
	partial class frmSelectOrthoDwg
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

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSelectOrthoDwg));
			this.m_headingLabel = new System.Windows.Forms.Label();
			this.m_btnOK = new System.Windows.Forms.Button();
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.m_btnNewDwg = new System.Windows.Forms.Button();
			this.m_treeView = new System.Windows.Forms.TreeView();
			this.SuspendLayout();
			// 
			// m_headingLabel
			// 
			resources.ApplyResources(this.m_headingLabel, "m_headingLabel");
			this.m_headingLabel.Name = "m_headingLabel";
			// 
			// m_btnOK
			// 
			resources.ApplyResources(this.m_btnOK, "m_btnOK");
			this.m_btnOK.Name = "m_btnOK";
			this.m_btnOK.UseVisualStyleBackColor = true;
			this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
			// 
			// m_btnCancel
			// 
			resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
			this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_btnCancel.Name = "m_btnCancel";
			this.m_btnCancel.UseVisualStyleBackColor = true;
			this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
			// 
			// m_btnNewDwg
			// 
			resources.ApplyResources(this.m_btnNewDwg, "m_btnNewDwg");
			this.m_btnNewDwg.Name = "m_btnNewDwg";
			this.m_btnNewDwg.UseVisualStyleBackColor = true;
			this.m_btnNewDwg.Click += new System.EventHandler(this.m_btnCreateNewDwg_Click);
			// 
			// m_treeView
			// 
			resources.ApplyResources(this.m_treeView, "m_treeView");
			this.m_treeView.Name = "m_treeView";
			this.m_treeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.m_treeView_BeforeExpand);
			// 
			// frmSelectOrthoDwg
			// 
			this.AcceptButton = this.m_btnOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.m_btnCancel;
			this.Controls.Add(this.m_treeView);
			this.Controls.Add(this.m_btnNewDwg);
			this.Controls.Add(this.m_btnCancel);
			this.Controls.Add(this.m_btnOK);
			this.Controls.Add(this.m_headingLabel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmSelectOrthoDwg";
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmSelectOrthoDwg_FormClosing);
			this.Load += new System.EventHandler(this.frmSelectOrthoDwg_Load);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.frmSelectOrthoDwg_HelpRequested);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private System.Windows.Forms.Label m_headingLabel;
		private System.Windows.Forms.Button m_btnOK;
		private System.Windows.Forms.Button m_btnCancel;
		private System.Windows.Forms.Button m_btnNewDwg;
		private System.Windows.Forms.TreeView m_treeView;
	}
}

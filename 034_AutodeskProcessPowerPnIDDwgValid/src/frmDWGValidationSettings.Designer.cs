namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    partial class frmDWGValidationSettings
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmDWGValidationSettings));
            this.gbErrorReporting = new System.Windows.Forms.GroupBox();
            this.lblErrorReporting = new System.Windows.Forms.Label();
            this.treeView2 = new System.Windows.Forms.TreeView();
            this.gbDescription = new System.Windows.Forms.GroupBox();
            this.lblDescription = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.conditionSettingsGroupBox = new System.Windows.Forms.GroupBox();
            this.tolDistanceTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.gbErrorReporting.SuspendLayout();
            this.gbDescription.SuspendLayout();
            this.conditionSettingsGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbErrorReporting
            // 
            resources.ApplyResources(this.gbErrorReporting, "gbErrorReporting");
            this.gbErrorReporting.Controls.Add(this.lblErrorReporting);
            this.gbErrorReporting.Controls.Add(this.treeView2);
            this.gbErrorReporting.Name = "gbErrorReporting";
            this.gbErrorReporting.TabStop = false;
            // 
            // lblErrorReporting
            // 
            resources.ApplyResources(this.lblErrorReporting, "lblErrorReporting");
            this.lblErrorReporting.Name = "lblErrorReporting";
            // 
            // treeView2
            // 
            resources.ApplyResources(this.treeView2, "treeView2");
            this.treeView2.Name = "treeView2";
            this.treeView2.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeView2_AfterCheck);
            this.treeView2.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.treeView2_MouseDoubleClick);
            this.treeView2.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView2_AfterSelect);
            this.treeView2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeView2_MouseDown);
            // 
            // gbDescription
            // 
            resources.ApplyResources(this.gbDescription, "gbDescription");
            this.gbDescription.Controls.Add(this.lblDescription);
            this.gbDescription.Name = "gbDescription";
            this.gbDescription.TabStop = false;
            // 
            // lblDescription
            // 
            resources.ApplyResources(this.lblDescription, "lblDescription");
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.UseMnemonic = false;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = false;
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.UseVisualStyleBackColor = false;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // conditionSettingsGroupBox
            // 
            resources.ApplyResources(this.conditionSettingsGroupBox, "conditionSettingsGroupBox");
            this.conditionSettingsGroupBox.Controls.Add(this.tolDistanceTextBox);
            this.conditionSettingsGroupBox.Controls.Add(this.label1);
            this.conditionSettingsGroupBox.Name = "conditionSettingsGroupBox";
            this.conditionSettingsGroupBox.TabStop = false;
            // 
            // tolDistanceTextBox
            // 
            resources.ApplyResources(this.tolDistanceTextBox, "tolDistanceTextBox");
            this.tolDistanceTextBox.Name = "tolDistanceTextBox";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // frmDWGValidationSettings
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.conditionSettingsGroupBox);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.gbDescription);
            this.Controls.Add(this.gbErrorReporting);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDWGValidationSettings";
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.frmDWGValidationSettings_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmDWGValidationSettings_KeyDown);
            this.Load += new System.EventHandler(this.frmDWGValidationSettings_Load);
            this.gbErrorReporting.ResumeLayout(false);
            this.gbErrorReporting.PerformLayout();
            this.gbDescription.ResumeLayout(false);
            this.conditionSettingsGroupBox.ResumeLayout(false);
            this.conditionSettingsGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox gbErrorReporting;
        private System.Windows.Forms.GroupBox gbDescription;
        private System.Windows.Forms.TreeView treeView2;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.Label lblErrorReporting;
        private System.Windows.Forms.GroupBox conditionSettingsGroupBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tolDistanceTextBox;
    }
}

namespace Autodesk.ProcessPower.P3dConnectionManagerUI
{
    partial class AddAndModifyEndcodeDlg
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddAndModifyEndcodeDlg));
            this.lblEndcode = new System.Windows.Forms.Label();
            this.txtboxEndcode = new System.Windows.Forms.TextBox();
            this.lblDescription = new System.Windows.Forms.Label();
            this.txtboxDesc = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.cbCanCutback = new System.Windows.Forms.CheckBox();
            this.cbIsFlangeLike = new System.Windows.Forms.CheckBox();
            this.cbIsWaferLike = new System.Windows.Forms.CheckBox();
            this.btnHelp = new System.Windows.Forms.Button();
            this.cbIsLAPLike = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lblEndcode
            // 
            resources.ApplyResources(this.lblEndcode, "lblEndcode");
            this.lblEndcode.Name = "lblEndcode";
            // 
            // txtboxEndcode
            // 
            resources.ApplyResources(this.txtboxEndcode, "txtboxEndcode");
            this.txtboxEndcode.Name = "txtboxEndcode";
            this.txtboxEndcode.TextChanged += new System.EventHandler(this.txtboxEndcode_TextChanged);
            // 
            // lblDescription
            // 
            resources.ApplyResources(this.lblDescription, "lblDescription");
            this.lblDescription.Name = "lblDescription";
            // 
            // txtboxDesc
            // 
            resources.ApplyResources(this.txtboxDesc, "txtboxDesc");
            this.txtboxDesc.Name = "txtboxDesc";
            this.txtboxDesc.TextChanged += new System.EventHandler(this.txtboxDesc_TextChanged);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // cbCanCutback
            // 
            resources.ApplyResources(this.cbCanCutback, "cbCanCutback");
            this.cbCanCutback.Name = "cbCanCutback";
            this.cbCanCutback.UseVisualStyleBackColor = true;
            // 
            // cbIsFlangeLike
            // 
            resources.ApplyResources(this.cbIsFlangeLike, "cbIsFlangeLike");
            this.cbIsFlangeLike.Name = "cbIsFlangeLike";
            this.cbIsFlangeLike.UseVisualStyleBackColor = true;
            // 
            // cbIsWaferLike
            // 
            resources.ApplyResources(this.cbIsWaferLike, "cbIsWaferLike");
            this.cbIsWaferLike.Name = "cbIsWaferLike";
            this.cbIsWaferLike.UseVisualStyleBackColor = true;
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // cbIsLAPLike
            // 
            resources.ApplyResources(this.cbIsLAPLike, "cbIsLAPLike");
            this.cbIsLAPLike.Name = "cbIsLAPLike";
            this.cbIsLAPLike.UseVisualStyleBackColor = true;
            // 
            // AddAndModifyEndcodeDlg
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.cbIsLAPLike);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.cbIsWaferLike);
            this.Controls.Add(this.cbIsFlangeLike);
            this.Controls.Add(this.cbCanCutback);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.txtboxDesc);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.txtboxEndcode);
            this.Controls.Add(this.lblEndcode);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddAndModifyEndcodeDlg";
            this.ShowInTaskbar = false;
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.AddAndModifyEndcodeDlg_HelpRequested);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblEndcode;
        private System.Windows.Forms.TextBox txtboxEndcode;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.TextBox txtboxDesc;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.CheckBox cbCanCutback;
        private System.Windows.Forms.CheckBox cbIsFlangeLike;
        private System.Windows.Forms.CheckBox cbIsWaferLike;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.CheckBox cbIsLAPLike;
    }
}

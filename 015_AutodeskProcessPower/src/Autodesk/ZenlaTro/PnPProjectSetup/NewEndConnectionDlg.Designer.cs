namespace Autodesk.ProcessPower.PnPProjectSetup
{
   partial class NewEndConnectionDlg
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
         if ( disposing && ( components != null ) )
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
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewEndConnectionDlg));
         this.m_labelName = new System.Windows.Forms.Label();
         this.m_textBoxName = new System.Windows.Forms.TextBox();
         this.m_textBoxBlockDef = new System.Windows.Forms.TextBox();
         this.m_labelBlockDef = new System.Windows.Forms.Label();
         this.m_btnBrowse = new System.Windows.Forms.Button();
         this.m_btnCancel = new System.Windows.Forms.Button();
         this.m_btnOk = new System.Windows.Forms.Button();
         this.SuspendLayout();
         // 
         // m_labelName
         // 
         resources.ApplyResources(this.m_labelName, "m_labelName");
         this.m_labelName.Name = "m_labelName";
         // 
         // m_textBoxName
         // 
         resources.ApplyResources(this.m_textBoxName, "m_textBoxName");
         this.m_textBoxName.CausesValidation = false;
         this.m_textBoxName.Name = "m_textBoxName";
         // 
         // m_textBoxBlockDef
         // 
         resources.ApplyResources(this.m_textBoxBlockDef, "m_textBoxBlockDef");
         this.m_textBoxBlockDef.CausesValidation = false;
         this.m_textBoxBlockDef.Name = "m_textBoxBlockDef";
         this.m_textBoxBlockDef.ReadOnly = true;
         this.m_textBoxBlockDef.ShortcutsEnabled = false;
         // 
         // m_labelBlockDef
         // 
         resources.ApplyResources(this.m_labelBlockDef, "m_labelBlockDef");
         this.m_labelBlockDef.Name = "m_labelBlockDef";
         // 
         // m_btnBrowse
         // 
         resources.ApplyResources(this.m_btnBrowse, "m_btnBrowse");
         this.m_btnBrowse.CausesValidation = false;
         this.m_btnBrowse.Name = "m_btnBrowse";
         this.m_btnBrowse.UseVisualStyleBackColor = true;
         this.m_btnBrowse.Click += new System.EventHandler(this.m_btnBrowse_Click);
         // 
         // m_btnCancel
         // 
         resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
         this.m_btnCancel.CausesValidation = false;
         this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.m_btnCancel.Name = "m_btnCancel";
         this.m_btnCancel.UseVisualStyleBackColor = true;
         this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
         // 
         // m_btnOk
         // 
         resources.ApplyResources(this.m_btnOk, "m_btnOk");
         this.m_btnOk.CausesValidation = false;
         this.m_btnOk.Name = "m_btnOk";
         this.m_btnOk.UseVisualStyleBackColor = true;
         this.m_btnOk.Click += new System.EventHandler(this.m_btnOk_Click);
         // 
         // NewEndConnectionDlg
         // 
         this.AcceptButton = this.m_btnOk;
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.CancelButton = this.m_btnCancel;
         this.Controls.Add(this.m_btnOk);
         this.Controls.Add(this.m_btnCancel);
         this.Controls.Add(this.m_btnBrowse);
         this.Controls.Add(this.m_textBoxBlockDef);
         this.Controls.Add(this.m_labelBlockDef);
         this.Controls.Add(this.m_textBoxName);
         this.Controls.Add(this.m_labelName);
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "NewEndConnectionDlg";
         this.ShowInTaskbar = false;
         this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
         this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.NewEndConnectionDlg_HelpRequested);
         this.ResumeLayout(false);
         this.PerformLayout();

      }

      #endregion

      private System.Windows.Forms.Label m_labelName;
      private System.Windows.Forms.TextBox m_textBoxName;
      private System.Windows.Forms.TextBox m_textBoxBlockDef;
      private System.Windows.Forms.Label m_labelBlockDef;
      private System.Windows.Forms.Button m_btnBrowse;
      private System.Windows.Forms.Button m_btnCancel;
      private System.Windows.Forms.Button m_btnOk;
   }
}

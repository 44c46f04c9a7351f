/*
 * Shows a small modal form that asks for a style name. StyleName reads and writes the text box
 * directly, so the caller can prefill it and read the result after OK. OK is the accept button and
 * Cancel the cancel button.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
	/// <summary>
	/// Summary description for NewStyleNameDlg.
	/// </summary>
	public class NewStyleNameDlg : System.Windows.Forms.Form
	{

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button m_btnOk;
        private System.Windows.Forms.Button m_btnCancel;
        private System.Windows.Forms.TextBox m_textBoxName;
        private System.Windows.Forms.Label m_labelName;

        /// <summary>
        /// Returns the raw, untrimmed text with no validation; an empty string is possible.
        /// </summary>
        public string StyleName
        {
            get 
            {
                return m_textBoxName.Text;
            }
            set
            {
                m_textBoxName.Text = value;
            }
        }

		public NewStyleNameDlg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

        /// <summary>
        /// Setting DialogResult closes the modal form with OK.
        /// </summary>
        private void m_btnOk_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewStyleNameDlg));
            this.m_btnOk = new System.Windows.Forms.Button();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_textBoxName = new System.Windows.Forms.TextBox();
            this.m_labelName = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_btnOk
            // 
            resources.ApplyResources(this.m_btnOk, "m_btnOk");
            this.m_btnOk.CausesValidation = false;
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.UseVisualStyleBackColor = true;
            this.m_btnOk.Click += new System.EventHandler(this.m_btnOk_Click);
            // 
            // m_btnCancel
            // 
            resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
            this.m_btnCancel.CausesValidation = false;
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            // 
            // m_textBoxName
            // 
            resources.ApplyResources(this.m_textBoxName, "m_textBoxName");
            this.m_textBoxName.CausesValidation = false;
            this.m_textBoxName.Name = "m_textBoxName";
            // 
            // m_labelName
            // 
            resources.ApplyResources(this.m_labelName, "m_labelName");
            this.m_labelName.CausesValidation = false;
            this.m_labelName.Name = "m_labelName";
            // 
            // NewStyleNameDlg
            // 
            this.AcceptButton = this.m_btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_btnCancel;
            this.Controls.Add(this.m_btnOk);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_textBoxName);
            this.Controls.Add(this.m_labelName);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewStyleNameDlg";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
		}
		#endregion
	}
}

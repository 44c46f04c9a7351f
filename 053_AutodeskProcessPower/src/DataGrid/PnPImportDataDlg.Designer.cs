namespace Autodesk.ProcessPower.DataGrid
{
    using System;
    using System.Windows.Forms;

    partial class PnPImportDataDlg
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Autodesk.ProcessPower.DataGrid.PnPImportDataDlg));
            this.m_buttonBrowse = new System.Windows.Forms.Button();
            this.m_textBoxFile = new System.Windows.Forms.TextBox();
            this.m_labelFile = new System.Windows.Forms.Label();
            this.m_comboBoxSettings = new System.Windows.Forms.ComboBox();
            this.m_labelSettings = new System.Windows.Forms.Label();
            this.m_buttonHelp = new System.Windows.Forms.Button();
            this.m_buttonCancel = new System.Windows.Forms.Button();
            this.m_buttonOK = new System.Windows.Forms.Button();
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // m_buttonBrowse
            // 
            resources.ApplyResources(this.m_buttonBrowse, "m_buttonBrowse");
            this.m_buttonBrowse.Name = "m_buttonBrowse";
            this.m_buttonBrowse.UseVisualStyleBackColor = true;
            this.m_buttonBrowse.Click += new System.EventHandler(this.m_buttonBrowse_Click);
            // 
            // m_textBoxFile
            // 
            resources.ApplyResources(this.m_textBoxFile, "m_textBoxFile");
            this.m_textBoxFile.Name = "m_textBoxFile";
            this.m_textBoxFile.TextChanged += new System.EventHandler(this.m_textBoxFile_TextChanged);
            // 
            // m_labelFile
            // 
            resources.ApplyResources(this.m_labelFile, "m_labelFile");
            this.m_labelFile.Name = "m_labelFile";
            // 
            // m_comboBoxSettings
            // 
            this.m_comboBoxSettings.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_comboBoxSettings.FormattingEnabled = true;
            resources.ApplyResources(this.m_comboBoxSettings, "m_comboBoxSettings");
            this.m_comboBoxSettings.Name = "m_comboBoxSettings";
            this.m_comboBoxSettings.Sorted = true;
            this.m_comboBoxSettings.SelectedValueChanged += new System.EventHandler(this.m_comboBoxSettings_SelectedValueChanged);
            // 
            // m_labelSettings
            // 
            resources.ApplyResources(this.m_labelSettings, "m_labelSettings");
            this.m_labelSettings.Name = "m_labelSettings";
            // 
            // m_buttonHelp
            // 
            resources.ApplyResources(this.m_buttonHelp, "m_buttonHelp");
            this.m_buttonHelp.Name = "m_buttonHelp";
            this.m_buttonHelp.UseVisualStyleBackColor = true;
            this.m_buttonHelp.Click += new System.EventHandler(this.m_buttonHelp_Click);
            // 
            // m_buttonCancel
            // 
            this.m_buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_buttonCancel, "m_buttonCancel");
            this.m_buttonCancel.Name = "m_buttonCancel";
            this.m_buttonCancel.UseVisualStyleBackColor = true;
            // 
            // m_buttonOK
            // 
            resources.ApplyResources(this.m_buttonOK, "m_buttonOK");
            this.m_buttonOK.Name = "m_buttonOK";
            this.m_buttonOK.UseVisualStyleBackColor = true;
            this.m_buttonOK.Click += new System.EventHandler(this.m_buttonOK_Click);
            // 
            // PnPImportDataDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_buttonHelp);
            this.Controls.Add(this.m_buttonCancel);
            this.Controls.Add(this.m_buttonOK);
            this.Controls.Add(this.m_comboBoxSettings);
            this.Controls.Add(this.m_labelSettings);
            this.Controls.Add(this.m_buttonBrowse);
            this.Controls.Add(this.m_textBoxFile);
            this.Controls.Add(this.m_labelFile);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PnPImportDataDlg";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.ImportDataDlg_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PnPImportDataDlg_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Button m_buttonBrowse;
        private System.Windows.Forms.TextBox m_textBoxFile;
        private System.Windows.Forms.Label m_labelFile;
        private System.Windows.Forms.ComboBox m_comboBoxSettings;
        private System.Windows.Forms.Label m_labelSettings;
        private System.Windows.Forms.Button m_buttonHelp;
        private System.Windows.Forms.Button m_buttonCancel;
        private System.Windows.Forms.Button m_buttonOK;
        private System.Windows.Forms.ToolTip m_toolTip;
    }
}

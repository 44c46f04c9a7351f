namespace Autodesk.ProcessPower.ProjectManagerUI
{
    partial class frmNewDWG_Revised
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmNewDWG_Revised));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.m_tb_filename = new System.Windows.Forms.TextBox();
            this.lblFileName = new System.Windows.Forms.Label();
            this.tbFolderPath = new System.Windows.Forms.TextBox();
            this.lblFolderPath = new System.Windows.Forms.Label();
            this.tbDWGTemplate = new System.Windows.Forms.TextBox();
            this.lblDWGTemplate = new System.Windows.Forms.Label();
            this.m_gb_project_properties = new System.Windows.Forms.GroupBox();
            this.m_dwtBrowseButton = new System.Windows.Forms.Button();
            this.m_gb_drawing_name = new System.Windows.Forms.GroupBox();
            this.m_panel_filename = new System.Windows.Forms.Panel();
            this.m_cb_override = new System.Windows.Forms.CheckBox();
            this.m_panel_property_names = new System.Windows.Forms.Panel();
            this.m_textBoxAuthor = new System.Windows.Forms.TextBox();
            this.m_StaticAuthor = new System.Windows.Forms.Label();
            this.m_gb_drawing_properties = new System.Windows.Forms.GroupBox();
            this.m_panel_buttons = new System.Windows.Forms.Panel();
            this.m_gb_project_properties.SuspendLayout();
            this.m_gb_drawing_name.SuspendLayout();
            this.m_panel_filename.SuspendLayout();
            this.m_gb_drawing_properties.SuspendLayout();
            this.m_panel_buttons.SuspendLayout();
            this.SuspendLayout();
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
            resources.ApplyResources(this.btnCancel, "btnCancel");
            // cause Esc to close without showing error message box
            this.btnCancel.CausesValidation = false;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.btnCancel.MouseEnter += new System.EventHandler(this.btnCancel_MouseEnter);
            this.btnCancel.MouseLeave += new System.EventHandler(this.btnCancel_MouseLeave);
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            this.btnHelp.MouseEnter += new System.EventHandler(this.btnHelp_MouseEnter);
            this.btnHelp.MouseLeave += new System.EventHandler(this.btnHelp_MouseLeave);
            // 
            // m_tb_filename
            // 
            this.m_tb_filename.AcceptsReturn = true;
            resources.ApplyResources(this.m_tb_filename, "m_tb_filename");
            this.m_tb_filename.Name = "m_tb_filename";
            // 
            // lblFileName
            // 
            resources.ApplyResources(this.lblFileName, "lblFileName");
            this.lblFileName.Name = "lblFileName";
            // 
            // tbFolderPath
            // 
            resources.ApplyResources(this.tbFolderPath, "tbFolderPath");
            this.tbFolderPath.Name = "tbFolderPath";
            this.tbFolderPath.ReadOnly = true;
            this.tbFolderPath.TabStop = false;
            // 
            // lblFolderPath
            // 
            resources.ApplyResources(this.lblFolderPath, "lblFolderPath");
            this.lblFolderPath.Name = "lblFolderPath";
            // 
            // tbDWGTemplate
            // 
            resources.ApplyResources(this.tbDWGTemplate, "tbDWGTemplate");
            this.tbDWGTemplate.Name = "tbDWGTemplate";
            this.tbDWGTemplate.ReadOnly = true;
            this.tbDWGTemplate.TabStop = false;
            // 
            // lblDWGTemplate
            // 
            resources.ApplyResources(this.lblDWGTemplate, "lblDWGTemplate");
            this.lblDWGTemplate.Name = "lblDWGTemplate";
            // 
            // m_gb_project_properties
            // 
            resources.ApplyResources(this.m_gb_project_properties, "m_gb_project_properties");
            this.m_gb_project_properties.Controls.Add(this.m_dwtBrowseButton);
            this.m_gb_project_properties.Controls.Add(this.lblFolderPath);
            this.m_gb_project_properties.Controls.Add(this.tbDWGTemplate);
            this.m_gb_project_properties.Controls.Add(this.tbFolderPath);
            this.m_gb_project_properties.Controls.Add(this.lblDWGTemplate);
            this.m_gb_project_properties.Name = "m_gb_project_properties";
            this.m_gb_project_properties.TabStop = false;
            // 
            // m_dwtBrowseButton
            // 
            resources.ApplyResources(this.m_dwtBrowseButton, "m_dwtBrowseButton");
            this.m_dwtBrowseButton.Name = "m_dwtBrowseButton";
            this.m_dwtBrowseButton.UseVisualStyleBackColor = true;
            this.m_dwtBrowseButton.Click += new System.EventHandler(this.m_dwtBrowseButton_Click);
            // 
            // m_gb_drawing_name
            // 
            resources.ApplyResources(this.m_gb_drawing_name, "m_gb_drawing_name");
            this.m_gb_drawing_name.Controls.Add(this.m_panel_filename);
            this.m_gb_drawing_name.Controls.Add(this.m_panel_property_names);
            this.m_gb_drawing_name.Name = "m_gb_drawing_name";
            this.m_gb_drawing_name.TabStop = false;
            // 
            // m_panel_filename
            // 
            resources.ApplyResources(this.m_panel_filename, "m_panel_filename");
            this.m_panel_filename.Controls.Add(this.m_tb_filename);
            this.m_panel_filename.Controls.Add(this.m_cb_override);
            this.m_panel_filename.Controls.Add(this.lblFileName);
            this.m_panel_filename.Name = "m_panel_filename";
            // 
            // m_cb_override
            // 
            resources.ApplyResources(this.m_cb_override, "m_cb_override");
            this.m_cb_override.Name = "m_cb_override";
            this.m_cb_override.UseVisualStyleBackColor = true;
            this.m_cb_override.CheckedChanged += new System.EventHandler(this.m_cb_override_CheckedChanged);
            // 
            // m_panel_property_names
            // 
            resources.ApplyResources(this.m_panel_property_names, "m_panel_property_names");
            this.m_panel_property_names.Name = "m_panel_property_names";
            // 
            // m_textBoxAuthor
            // 
            resources.ApplyResources(this.m_textBoxAuthor, "m_textBoxAuthor");
            this.m_textBoxAuthor.Name = "m_textBoxAuthor";
            // 
            // m_StaticAuthor
            // 
            resources.ApplyResources(this.m_StaticAuthor, "m_StaticAuthor");
            this.m_StaticAuthor.Name = "m_StaticAuthor";
            // 
            // m_gb_drawing_properties
            // 
            resources.ApplyResources(this.m_gb_drawing_properties, "m_gb_drawing_properties");
            this.m_gb_drawing_properties.Controls.Add(this.m_textBoxAuthor);
            this.m_gb_drawing_properties.Controls.Add(this.m_StaticAuthor);
            this.m_gb_drawing_properties.Name = "m_gb_drawing_properties";
            this.m_gb_drawing_properties.TabStop = false;
            // 
            // m_panel_buttons
            // 
            resources.ApplyResources(this.m_panel_buttons, "m_panel_buttons");
            this.m_panel_buttons.Controls.Add(this.btnOK);
            this.m_panel_buttons.Controls.Add(this.btnHelp);
            this.m_panel_buttons.Controls.Add(this.btnCancel);
            this.m_panel_buttons.Name = "m_panel_buttons";
            // 
            // frmNewDWG_Revised
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.m_panel_buttons);
            this.Controls.Add(this.m_gb_drawing_properties);
            this.Controls.Add(this.m_gb_drawing_name);
            this.Controls.Add(this.m_gb_project_properties);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmNewDWG_Revised";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Load += new System.EventHandler(this.frmNewDWG1_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.NewDWGDlg_KeyDown);
            this.m_gb_project_properties.ResumeLayout(false);
            this.m_gb_project_properties.PerformLayout();
            this.m_gb_drawing_name.ResumeLayout(false);
            this.m_panel_filename.ResumeLayout(false);
            this.m_panel_filename.PerformLayout();
            this.m_gb_drawing_properties.ResumeLayout(false);
            this.m_gb_drawing_properties.PerformLayout();
            this.m_panel_buttons.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.TextBox m_tb_filename;
        private System.Windows.Forms.Label lblFileName;
        private System.Windows.Forms.TextBox tbFolderPath;
        private System.Windows.Forms.Label lblFolderPath;
        private System.Windows.Forms.TextBox tbDWGTemplate;
        private System.Windows.Forms.Label lblDWGTemplate;
        private System.Windows.Forms.GroupBox m_gb_project_properties;
        private System.Windows.Forms.GroupBox m_gb_drawing_name;
        private System.Windows.Forms.Button m_dwtBrowseButton;
        private System.Windows.Forms.TextBox m_textBoxAuthor;
        private System.Windows.Forms.Label m_StaticAuthor;
        private System.Windows.Forms.GroupBox m_gb_drawing_properties;
        private System.Windows.Forms.CheckBox m_cb_override;
        private System.Windows.Forms.Panel m_panel_filename;
        private System.Windows.Forms.Panel m_panel_buttons;
        private System.Windows.Forms.Panel m_panel_property_names;
    }
}

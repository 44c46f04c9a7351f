namespace Autodesk.ProcessPower.PnPProjectSetup
{
    partial class FileNameFormatDefinitionUserCtrl
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.GroupBox m_gb_FNF;
        private System.Windows.Forms.Panel m_panle_1;
        private System.Windows.Forms.Panel m_panel_properties;
        private System.Windows.Forms.Button m_add;
        private System.Windows.Forms.Panel m_pannel_1_2;
        private System.Windows.Forms.Label m_lb_no_format;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileNameFormatDefinitionUserCtrl));
            this.m_gb_FNF = new System.Windows.Forms.GroupBox();
            this.m_lb_no_format = new System.Windows.Forms.Label();
            this.m_panle_1 = new System.Windows.Forms.Panel();
            this.m_pannel_1_2 = new System.Windows.Forms.Panel();
            this.m_add = new System.Windows.Forms.Button();
            this.m_panel_properties = new System.Windows.Forms.Panel();
            this.m_gb_FNF.SuspendLayout();
            this.m_panle_1.SuspendLayout();
            this.m_pannel_1_2.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_gb_FNF
            // 
            this.m_gb_FNF.Controls.Add(this.m_lb_no_format);
            this.m_gb_FNF.Controls.Add(this.m_panle_1);
            resources.ApplyResources(this.m_gb_FNF, "m_gb_FNF");
            this.m_gb_FNF.Name = "m_gb_FNF";
            this.m_gb_FNF.TabStop = false;
            // 
            // m_lb_no_format
            // 
            resources.ApplyResources(this.m_lb_no_format, "m_lb_no_format");
            this.m_lb_no_format.Name = "m_lb_no_format";
            // 
            // m_panle_1
            // 
            this.m_panle_1.Controls.Add(this.m_pannel_1_2);
            this.m_panle_1.Controls.Add(this.m_panel_properties);
            resources.ApplyResources(this.m_panle_1, "m_panle_1");
            this.m_panle_1.Name = "m_panle_1";
            // 
            // m_pannel_1_2
            // 
            this.m_pannel_1_2.Controls.Add(this.m_add);
            resources.ApplyResources(this.m_pannel_1_2, "m_pannel_1_2");
            this.m_pannel_1_2.Name = "m_pannel_1_2";
            // 
            // m_add
            // 
            resources.ApplyResources(this.m_add, "m_add");
            this.m_add.Name = "m_add";
            this.m_add.UseVisualStyleBackColor = true;
            this.m_add.Click += new System.EventHandler(this.m_add_Click);
            // 
            // m_panel_properties
            // 
            resources.ApplyResources(this.m_panel_properties, "m_panel_properties");
            this.m_panel_properties.Name = "m_panel_properties";
            this.m_panel_properties.ControlRemoved += new System.Windows.Forms.ControlEventHandler(this.m_panel_properties_ControlRemoved);
            // 
            // FileNameFormatDefinitionUserCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_gb_FNF);
            this.Name = "FileNameFormatDefinitionUserCtrl";
            this.m_gb_FNF.ResumeLayout(false);
            this.m_gb_FNF.PerformLayout();
            this.m_panle_1.ResumeLayout(false);
            this.m_panle_1.PerformLayout();
            this.m_pannel_1_2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

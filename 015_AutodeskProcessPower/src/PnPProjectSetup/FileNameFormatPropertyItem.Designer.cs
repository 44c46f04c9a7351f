namespace Autodesk.ProcessPower.PnPProjectSetup
{
    partial class FileNameFormatPropertyItem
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileNameFormatPropertyItem));
            this.m_tb_name = new System.Windows.Forms.TextBox();
            this.m_cb_type = new System.Windows.Forms.ComboBox();
            this.m_cb_length = new System.Windows.Forms.ComboBox();
            this.m_tb_dimiliter = new System.Windows.Forms.TextBox();
            this.m_bt_delete = new System.Windows.Forms.Button();
            this.m_panel_property_definition = new System.Windows.Forms.Panel();
            this.m_panel_titles = new System.Windows.Forms.Panel();
            this.m_lb_delimiter = new System.Windows.Forms.Label();
            this.m_lb_length = new System.Windows.Forms.Label();
            this.m_lb_type = new System.Windows.Forms.Label();
            this.m_lb_name = new System.Windows.Forms.Label();
            this.m_lb_error_msg = new System.Windows.Forms.Label();
            this.m_panel_error_msg = new System.Windows.Forms.Panel();
            this.m_panel_property = new System.Windows.Forms.Panel();
            this.m_panel_property_definition.SuspendLayout();
            this.m_panel_titles.SuspendLayout();
            this.m_panel_error_msg.SuspendLayout();
            this.m_panel_property.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_tb_name
            // 
            resources.ApplyResources(this.m_tb_name, "m_tb_name");
            this.m_tb_name.Name = "m_tb_name";
            this.m_tb_name.TextChanged += new System.EventHandler(this.m_tb_name_TextChanged);
            this.m_tb_name.Validating += new System.ComponentModel.CancelEventHandler(this.m_tb_name_Validating);
            // 
            // m_cb_type
            // 
            this.m_cb_type.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.m_cb_type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cb_type.FormattingEnabled = true;
            resources.ApplyResources(this.m_cb_type, "m_cb_type");
            this.m_cb_type.Name = "m_cb_type";
            this.m_cb_type.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.m_cb_type_DrawItem);
            this.m_cb_type.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.m_cb_type_MeasureItem);
            this.m_cb_type.SelectedIndexChanged += new System.EventHandler(this.m_cb_type_SelectedIndexChanged);
            // 
            // m_cb_length
            // 
            this.m_cb_length.FormattingEnabled = true;
            resources.ApplyResources(this.m_cb_length, "m_cb_length");
            this.m_cb_length.Name = "m_cb_length";
            this.m_cb_length.TextChanged += new System.EventHandler(this.m_cb_length_TextChanged);
            // 
            // m_tb_dimiliter
            // 
            resources.ApplyResources(this.m_tb_dimiliter, "m_tb_dimiliter");
            this.m_tb_dimiliter.Name = "m_tb_dimiliter";
            this.m_tb_dimiliter.TextChanged += new System.EventHandler(this.m_tb_dimiliter_TextChanged);
            this.m_tb_dimiliter.Validating += new System.ComponentModel.CancelEventHandler(this.m_tb_dimiliter_Validating);
            // 
            // m_bt_delete
            // 
            this.m_bt_delete.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.bh_remis;
            resources.ApplyResources(this.m_bt_delete, "m_bt_delete");
            this.m_bt_delete.Name = "m_bt_delete";
            this.m_bt_delete.UseVisualStyleBackColor = true;
            this.m_bt_delete.MouseLeave += new System.EventHandler(this.m_bt_delete_MouseLeave);
            this.m_bt_delete.Click += new System.EventHandler(this.m_bt_delete_Click);
            this.m_bt_delete.MouseEnter += new System.EventHandler(this.m_bt_delete_MouseEnter);
            // 
            // m_panel_property_definition
            // 
            resources.ApplyResources(this.m_panel_property_definition, "m_panel_property_definition");
            this.m_panel_property_definition.Controls.Add(this.m_tb_name);
            this.m_panel_property_definition.Controls.Add(this.m_tb_dimiliter);
            this.m_panel_property_definition.Controls.Add(this.m_cb_length);
            this.m_panel_property_definition.Controls.Add(this.m_bt_delete);
            this.m_panel_property_definition.Controls.Add(this.m_cb_type);
            this.m_panel_property_definition.Name = "m_panel_property_definition";
            // 
            // m_panel_titles
            // 
            this.m_panel_titles.Controls.Add(this.m_lb_delimiter);
            this.m_panel_titles.Controls.Add(this.m_lb_length);
            this.m_panel_titles.Controls.Add(this.m_lb_type);
            this.m_panel_titles.Controls.Add(this.m_lb_name);
            resources.ApplyResources(this.m_panel_titles, "m_panel_titles");
            this.m_panel_titles.Name = "m_panel_titles";
            // 
            // m_lb_delimiter
            // 
            resources.ApplyResources(this.m_lb_delimiter, "m_lb_delimiter");
            this.m_lb_delimiter.Name = "m_lb_delimiter";
            // 
            // m_lb_length
            // 
            resources.ApplyResources(this.m_lb_length, "m_lb_length");
            this.m_lb_length.Name = "m_lb_length";
            // 
            // m_lb_type
            // 
            resources.ApplyResources(this.m_lb_type, "m_lb_type");
            this.m_lb_type.Name = "m_lb_type";
            // 
            // m_lb_name
            // 
            resources.ApplyResources(this.m_lb_name, "m_lb_name");
            this.m_lb_name.Name = "m_lb_name";
            // 
            // m_lb_error_msg
            // 
            resources.ApplyResources(this.m_lb_error_msg, "m_lb_error_msg");
            this.m_lb_error_msg.ForeColor = System.Drawing.Color.Red;
            this.m_lb_error_msg.Name = "m_lb_error_msg";
            // 
            // m_panel_error_msg
            // 
            this.m_panel_error_msg.Controls.Add(this.m_lb_error_msg);
            resources.ApplyResources(this.m_panel_error_msg, "m_panel_error_msg");
            this.m_panel_error_msg.Name = "m_panel_error_msg";
            // 
            // m_panel_property
            // 
            resources.ApplyResources(this.m_panel_property, "m_panel_property");
            this.m_panel_property.Controls.Add(this.m_panel_error_msg);
            this.m_panel_property.Controls.Add(this.m_panel_property_definition);
            this.m_panel_property.Controls.Add(this.m_panel_titles);
            this.m_panel_property.Name = "m_panel_property";
            // 
            // FileNameFormatPropertyItem
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_panel_property);
            this.Name = "FileNameFormatPropertyItem";
            this.m_panel_property_definition.ResumeLayout(false);
            this.m_panel_property_definition.PerformLayout();
            this.m_panel_titles.ResumeLayout(false);
            this.m_panel_titles.PerformLayout();
            this.m_panel_error_msg.ResumeLayout(false);
            this.m_panel_error_msg.PerformLayout();
            this.m_panel_property.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox m_tb_name;
        private System.Windows.Forms.ComboBox m_cb_type;
        private System.Windows.Forms.ComboBox m_cb_length;
        private System.Windows.Forms.TextBox m_tb_dimiliter;
        private System.Windows.Forms.Button m_bt_delete;
        private System.Windows.Forms.Panel m_panel_property_definition;
        private System.Windows.Forms.Panel m_panel_titles;
        private System.Windows.Forms.Label m_lb_delimiter;
        private System.Windows.Forms.Label m_lb_length;
        private System.Windows.Forms.Label m_lb_type;
        private System.Windows.Forms.Label m_lb_name;
        private System.Windows.Forms.Label m_lb_error_msg;
        private System.Windows.Forms.Panel m_panel_error_msg;
        private System.Windows.Forms.Panel m_panel_property;



    }
}

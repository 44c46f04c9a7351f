namespace Autodesk.ProcessPower.ProjectManagerUI
{
  partial class DrawingNamePropertyItem
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Label m_lb_name;
    private System.Windows.Forms.TextBox m_tb_property_value;
    private System.Windows.Forms.Label m_lb_error_msg;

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
      base.Dispose( disposing );
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DrawingNamePropertyItem));
      this.m_lb_name = new System.Windows.Forms.Label();
      this.m_tb_property_value = new System.Windows.Forms.TextBox();
      this.m_lb_error_msg = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // m_lb_name
      // 
      resources.ApplyResources(this.m_lb_name, "m_lb_name");
      this.m_lb_name.Name = "m_lb_name";
      // 
      // m_tb_property_value
      // 
      resources.ApplyResources(this.m_tb_property_value, "m_tb_property_value");
      this.m_tb_property_value.Name = "m_tb_property_value";
      this.m_tb_property_value.TextChanged += new System.EventHandler(this.m_tb_property_value_TextChanged);
      this.m_tb_property_value.Validating += new System.ComponentModel.CancelEventHandler(this.m_tb_property_value_Validating);
      // 
      // m_lb_error_msg
      // 
      resources.ApplyResources(this.m_lb_error_msg, "m_lb_error_msg");
      this.m_lb_error_msg.ForeColor = System.Drawing.Color.Red;
      this.m_lb_error_msg.Name = "m_lb_error_msg";
      // 
      // DrawingNamePropertyItem
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_lb_error_msg);
      this.Controls.Add(this.m_tb_property_value);
      this.Controls.Add(this.m_lb_name);
      this.Name = "DrawingNamePropertyItem";
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
  }
}

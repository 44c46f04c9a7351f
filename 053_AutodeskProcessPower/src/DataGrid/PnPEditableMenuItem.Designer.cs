namespace Autodesk.ProcessPower.DataGrid
{
    partial class PnPEditableMenuItem
    {
        /// <summary>
        /// 必要なデザイナ変数
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップする
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( PnPEditableMenuItem ) );
            this.m_textBox = new System.Windows.Forms.TextBox();
            this.m_label = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_textBox
            // 
            resources.ApplyResources( this.m_textBox, "m_textBox" );
            this.m_textBox.Name = "m_textBox";
            this.m_textBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler( this.m_textBox_KeyPress );
            this.m_textBox.LostFocus += new System.EventHandler( this.m_textBox_LostFocus );
            // 
            // m_label
            // 
            this.m_label.BackColor = System.Drawing.SystemColors.Menu;
            resources.ApplyResources( this.m_label, "m_label" );
            this.m_label.Name = "m_label";
            this.m_label.MouseClick += new System.Windows.Forms.MouseEventHandler( this.m_label_MouseClick );
            // 
            // PnPEditableMenuItem
            // 
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add( this.m_textBox );
            this.Controls.Add( this.m_label );
            this.Name = "PnPEditableMenuItem";
            this.ResumeLayout( false );
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox m_textBox;
        private System.Windows.Forms.Label m_label;
    }
}

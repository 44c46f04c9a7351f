namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    public partial class PreviewImageCtrl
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
            this.m_preview = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_preview)).BeginInit();
            this.SuspendLayout();
            // 
            // m_preview
            // 
            this.m_preview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_preview.Location = new System.Drawing.Point(3, 3);
            this.m_preview.Name = "m_preview";
            this.m_preview.Size = new System.Drawing.Size(300, 200);
            this.m_preview.TabIndex = 0;
            this.m_preview.TabStop = false;
            // 
            // PreviewImageCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_preview);
            this.Name = "PreviewImageCtrl";
            this.Size = new System.Drawing.Size(302, 202);
            ((System.ComponentModel.ISupportInitialize)(this.m_preview)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox m_preview;
    }
}

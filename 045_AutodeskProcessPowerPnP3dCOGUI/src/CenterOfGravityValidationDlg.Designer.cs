#pragma warning disable IDE0044
#pragma warning disable IDE1006

namespace Autodesk.ProcessPower.PnP3dCOGUI
{
    partial class CenterOfGravityValidationDlg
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
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(CenterOfGravityValidationDlg));
            m_titleLabel = new global::System.Windows.Forms.Label();
            pictureBox1 = new global::System.Windows.Forms.PictureBox();
            ((global::System.ComponentModel.ISupportInitialize)(pictureBox1)).BeginInit();
            this.SuspendLayout();
            resources.ApplyResources(m_titleLabel, "m_titleLabel");
            this.m_titleLabel.Name = "m_titleLabel";
            pictureBox1.Image = global::Autodesk.ProcessPower.PnP3dCOGUI.Properties.Resources.cog_default;
            resources.ApplyResources(pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.m_titleLabel);
            this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CenterOfGravityValidationDlg";
            this.ShowInTaskbar = false;
            this.FormClosed += new global::System.Windows.Forms.FormClosedEventHandler(this.CenterOfGravityValidationDlg_FormClosed);
            this.Load += new global::System.EventHandler(this.CenterOfGravityValidationDlg_Load);
            ((global::System.ComponentModel.ISupportInitialize)(pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label m_titleLabel;
        private System.Windows.Forms.PictureBox pictureBox1;
    }
}

#pragma warning restore IDE0044
#pragma warning restore IDE1006

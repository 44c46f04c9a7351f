namespace Autodesk.ProcessPower.PnPProjectSetup {
    
    
    public partial class OrthoStyleDefaultSettingsUserControl {
        
        private System.ComponentModel.IContainer components;
        
        private System.Windows.Forms.GroupBox groupBox_elbow;
        
        private System.Windows.Forms.Panel elbowPanel;
        
        private System.Windows.Forms.Label radioCurvedLabel;
        
        private System.Windows.Forms.RadioButton m_radioBtnCurved;
        
        private System.Windows.Forms.Label radioCorneredLabel;
        
        private System.Windows.Forms.RadioButton m_radioBtnCornered;
        
        private System.Windows.Forms.GroupBox groupBox_drawingOutput;
        
        private System.Windows.Forms.CheckBox m_chkShowHiddenPiping;
        
        private System.Windows.Forms.GroupBox groupBox_offsetLocation;
        
        private System.Windows.Forms.LinkLabel linkLabel_learnMore;
        
        private System.Windows.Forms.Label label1;
        
        private System.Windows.Forms.TextBox textBox_rotation;
        
        private System.Windows.Forms.Label label_Z;
        
        private System.Windows.Forms.TextBox textBox_distanceX;
        
        private System.Windows.Forms.TextBox textBox_distanceZ;
        
        private System.Windows.Forms.Label label_distance;
        
        private System.Windows.Forms.Label label_rotation;
        
        private System.Windows.Forms.Label label_X;
        
        private System.Windows.Forms.Label label_Y;
        
        private System.Windows.Forms.TextBox textBox_distanceY;
        
        private System.Windows.Forms.Label label_deg;
        
        private System.Windows.Forms.ToolTip toolTip_OrthoOffsetLocation;
        
        private System.Windows.Forms.ToolTip toolTip_ShowHiddenLinePiping;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OrthoStyleDefaultSettingsUserControl));
            this.groupBox_elbow = new System.Windows.Forms.GroupBox();
            this.elbowPanel = new System.Windows.Forms.Panel();
            this.radioCurvedLabel = new System.Windows.Forms.Label();
            this.m_radioBtnCurved = new System.Windows.Forms.RadioButton();
            this.radioCorneredLabel = new System.Windows.Forms.Label();
            this.m_radioBtnCornered = new System.Windows.Forms.RadioButton();
            this.groupBox_drawingOutput = new System.Windows.Forms.GroupBox();
            this.groupBox_offsetLocation = new System.Windows.Forms.GroupBox();
            this.linkLabel_learnMore = new System.Windows.Forms.LinkLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox_rotation = new System.Windows.Forms.TextBox();
            this.label_Z = new System.Windows.Forms.Label();
            this.textBox_distanceX = new System.Windows.Forms.TextBox();
            this.textBox_distanceZ = new System.Windows.Forms.TextBox();
            this.label_distance = new System.Windows.Forms.Label();
            this.label_rotation = new System.Windows.Forms.Label();
            this.label_X = new System.Windows.Forms.Label();
            this.label_Y = new System.Windows.Forms.Label();
            this.textBox_distanceY = new System.Windows.Forms.TextBox();
            this.label_deg = new System.Windows.Forms.Label();
            this.m_chkShowHiddenPiping = new System.Windows.Forms.CheckBox();
            this.toolTip_OrthoOffsetLocation = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip_ShowHiddenLinePiping = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox_elbow.SuspendLayout();
            this.elbowPanel.SuspendLayout();
            this.groupBox_drawingOutput.SuspendLayout();
            this.groupBox_offsetLocation.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox_elbow
            // 
            resources.ApplyResources(this.groupBox_elbow, "groupBox_elbow");
            this.groupBox_elbow.Controls.Add(this.elbowPanel);
            this.groupBox_elbow.Name = "groupBox_elbow";
            this.groupBox_elbow.TabStop = false;
            // 
            // elbowPanel
            // 
            this.elbowPanel.Controls.Add(this.radioCurvedLabel);
            this.elbowPanel.Controls.Add(this.m_radioBtnCurved);
            this.elbowPanel.Controls.Add(this.radioCorneredLabel);
            this.elbowPanel.Controls.Add(this.m_radioBtnCornered);
            resources.ApplyResources(this.elbowPanel, "elbowPanel");
            this.elbowPanel.Name = "elbowPanel";
            // 
            // radioCurvedLabel
            // 
            resources.ApplyResources(this.radioCurvedLabel, "radioCurvedLabel");
            this.radioCurvedLabel.Name = "radioCurvedLabel";
            // 
            // m_radioBtnCurved
            // 
            resources.ApplyResources(this.m_radioBtnCurved, "m_radioBtnCurved");
            this.m_radioBtnCurved.FlatAppearance.BorderColor = System.Drawing.SystemColors.ScrollBar;
            this.m_radioBtnCurved.FlatAppearance.BorderSize = 4;
            this.m_radioBtnCurved.Name = "m_radioBtnCurved";
            this.m_radioBtnCurved.UseVisualStyleBackColor = false;
            this.m_radioBtnCurved.CheckedChanged += new System.EventHandler(this.m_radioBtnCurved_CheckedChanged);
            this.m_radioBtnCurved.MouseLeave += new System.EventHandler(this.m_radioBtnCurved_MouseLeave);
            this.m_radioBtnCurved.MouseHover += new System.EventHandler(this.m_radioBtnCurved_MouseHover);
            // 
            // radioCorneredLabel
            // 
            resources.ApplyResources(this.radioCorneredLabel, "radioCorneredLabel");
            this.radioCorneredLabel.Name = "radioCorneredLabel";
            // 
            // m_radioBtnCornered
            // 
            resources.ApplyResources(this.m_radioBtnCornered, "m_radioBtnCornered");
            this.m_radioBtnCornered.FlatAppearance.BorderColor = System.Drawing.SystemColors.ScrollBar;
            this.m_radioBtnCornered.FlatAppearance.BorderSize = 4;
            this.m_radioBtnCornered.Name = "m_radioBtnCornered";
            this.m_radioBtnCornered.UseVisualStyleBackColor = false;
            this.m_radioBtnCornered.CheckedChanged += new System.EventHandler(this.m_radioBtnCornered_CheckedChanged);
            this.m_radioBtnCornered.MouseLeave += new System.EventHandler(this.m_radioBtnCornered_MouseLeave);
            this.m_radioBtnCornered.MouseHover += new System.EventHandler(this.m_radioBtnCornered_MouseHover);
            // 
            // groupBox_drawingOutput
            // 
            this.groupBox_drawingOutput.Controls.Add(this.groupBox_offsetLocation);
            this.groupBox_drawingOutput.Controls.Add(this.groupBox_elbow);
            this.groupBox_drawingOutput.Controls.Add(this.m_chkShowHiddenPiping);
            resources.ApplyResources(this.groupBox_drawingOutput, "groupBox_drawingOutput");
            this.groupBox_drawingOutput.Name = "groupBox_drawingOutput";
            this.groupBox_drawingOutput.TabStop = false;
            // 
            // groupBox_offsetLocation
            // 
            resources.ApplyResources(this.groupBox_offsetLocation, "groupBox_offsetLocation");
            this.groupBox_offsetLocation.Controls.Add(this.linkLabel_learnMore);
            this.groupBox_offsetLocation.Controls.Add(this.label1);
            this.groupBox_offsetLocation.Controls.Add(this.textBox_rotation);
            this.groupBox_offsetLocation.Controls.Add(this.label_Z);
            this.groupBox_offsetLocation.Controls.Add(this.textBox_distanceX);
            this.groupBox_offsetLocation.Controls.Add(this.textBox_distanceZ);
            this.groupBox_offsetLocation.Controls.Add(this.label_distance);
            this.groupBox_offsetLocation.Controls.Add(this.label_rotation);
            this.groupBox_offsetLocation.Controls.Add(this.label_X);
            this.groupBox_offsetLocation.Controls.Add(this.label_Y);
            this.groupBox_offsetLocation.Controls.Add(this.textBox_distanceY);
            this.groupBox_offsetLocation.Controls.Add(this.label_deg);
            this.groupBox_offsetLocation.Name = "groupBox_offsetLocation";
            this.groupBox_offsetLocation.TabStop = false;
            // 
            // linkLabel_learnMore
            // 
            resources.ApplyResources(this.linkLabel_learnMore, "linkLabel_learnMore");
            this.linkLabel_learnMore.Name = "linkLabel_learnMore";
            this.linkLabel_learnMore.TabStop = true;
            this.linkLabel_learnMore.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LearnMoreLink_LinkClicked);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBox_rotation
            // 
            resources.ApplyResources(this.textBox_rotation, "textBox_rotation");
            this.textBox_rotation.Name = "textBox_rotation";
            this.toolTip_OrthoOffsetLocation.SetToolTip(this.textBox_rotation, resources.GetString("textBox_rotation.ToolTip"));
            this.textBox_rotation.TextChanged += new System.EventHandler(this.textBox_rotation_TextChanged);
            this.textBox_rotation.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_rotation_Validating);
            // 
            // label_Z
            // 
            resources.ApplyResources(this.label_Z, "label_Z");
            this.label_Z.Name = "label_Z";
            // 
            // textBox_distanceX
            // 
            resources.ApplyResources(this.textBox_distanceX, "textBox_distanceX");
            this.textBox_distanceX.Name = "textBox_distanceX";
            this.toolTip_OrthoOffsetLocation.SetToolTip(this.textBox_distanceX, resources.GetString("textBox_distanceX.ToolTip"));
            this.textBox_distanceX.TextChanged += new System.EventHandler(this.textBox_distanceX_TextChanged);
            this.textBox_distanceX.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_distanceXYZ_Validating);
            // 
            // textBox_distanceZ
            // 
            resources.ApplyResources(this.textBox_distanceZ, "textBox_distanceZ");
            this.textBox_distanceZ.Name = "textBox_distanceZ";
            this.toolTip_OrthoOffsetLocation.SetToolTip(this.textBox_distanceZ, resources.GetString("textBox_distanceZ.ToolTip"));
            this.textBox_distanceZ.TextChanged += new System.EventHandler(this.textBox_distanceZ_TextChanged);
            this.textBox_distanceZ.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_distanceXYZ_Validating);
            // 
            // label_distance
            // 
            resources.ApplyResources(this.label_distance, "label_distance");
            this.label_distance.Name = "label_distance";
            this.toolTip_OrthoOffsetLocation.SetToolTip(this.label_distance, resources.GetString("label_distance.ToolTip"));
            // 
            // label_rotation
            // 
            resources.ApplyResources(this.label_rotation, "label_rotation");
            this.label_rotation.Name = "label_rotation";
            this.toolTip_OrthoOffsetLocation.SetToolTip(this.label_rotation, resources.GetString("label_rotation.ToolTip"));
            // 
            // label_X
            // 
            resources.ApplyResources(this.label_X, "label_X");
            this.label_X.Name = "label_X";
            // 
            // label_Y
            // 
            resources.ApplyResources(this.label_Y, "label_Y");
            this.label_Y.Name = "label_Y";
            // 
            // textBox_distanceY
            // 
            resources.ApplyResources(this.textBox_distanceY, "textBox_distanceY");
            this.textBox_distanceY.Name = "textBox_distanceY";
            this.toolTip_OrthoOffsetLocation.SetToolTip(this.textBox_distanceY, resources.GetString("textBox_distanceY.ToolTip"));
            this.textBox_distanceY.TextChanged += new System.EventHandler(this.textBox_distanceY_TextChanged);
            this.textBox_distanceY.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_distanceXYZ_Validating);
            // 
            // label_deg
            // 
            resources.ApplyResources(this.label_deg, "label_deg");
            this.label_deg.Name = "label_deg";
            // 
            // m_chkShowHiddenPiping
            // 
            resources.ApplyResources(this.m_chkShowHiddenPiping, "m_chkShowHiddenPiping");
            this.m_chkShowHiddenPiping.Checked = true;
            this.m_chkShowHiddenPiping.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_chkShowHiddenPiping.Name = "m_chkShowHiddenPiping";
            this.toolTip_ShowHiddenLinePiping.SetToolTip(this.m_chkShowHiddenPiping, resources.GetString("m_chkShowHiddenPiping.ToolTip"));
            this.m_chkShowHiddenPiping.UseVisualStyleBackColor = true;
            this.m_chkShowHiddenPiping.CheckedChanged += new System.EventHandler(this.m_chkShowHiddenPiping_CheckedChanged);
            // 
            // OrthoStyleDefaultSettingsUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox_drawingOutput);
            this.Name = "OrthoStyleDefaultSettingsUserControl";
            this.groupBox_elbow.ResumeLayout(false);
            this.elbowPanel.ResumeLayout(false);
            this.elbowPanel.PerformLayout();
            this.groupBox_drawingOutput.ResumeLayout(false);
            this.groupBox_drawingOutput.PerformLayout();
            this.groupBox_offsetLocation.ResumeLayout(false);
            this.groupBox_offsetLocation.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    partial class IsometricConfigureTitleBlockUserControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ComboBox comboBox_Isotype;
        private System.Windows.Forms.Button button_Setup_Blk;
        private System.Windows.Forms.Panel panel_TitleBlock;
        private System.Windows.Forms.GroupBox m_previewGroupBox;
        private System.Windows.Forms.Label m_previewLabel;
        private System.Windows.Forms.Button btnTemplateBrowse;
        private System.Windows.Forms.TextBox txtBlockPath;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button button_NewIsoStyle;
        private System.Windows.Forms.GroupBox m_groupBoxInsulation;
        private System.Windows.Forms.CheckBox checkBox_ShowInsulation;
        private System.Windows.Forms.CheckBox m_chkDisplaySupport;
        private System.Windows.Forms.GroupBox m_groupBoxElbowBend;
        private System.Windows.Forms.ComboBox cmbElbows;
        private System.Windows.Forms.ComboBox cmbBends;
        private System.Windows.Forms.Label m_labelSetupTitleBlock;
        private System.Windows.Forms.Label m_labelBend;
        private System.Windows.Forms.Label m_labelElbow;
        private System.Windows.Forms.CheckBox checkBox_ShowTracing;
        private System.Windows.Forms.Button XMLEditor_button;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ToolTip toolTip_XMLEditor;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IsometricConfigureTitleBlockUserControl));
            this.comboBox_Isotype = new System.Windows.Forms.ComboBox();
            this.button_Setup_Blk = new System.Windows.Forms.Button();
            this.panel_TitleBlock = new System.Windows.Forms.Panel();
            this.XMLEditor_button = new System.Windows.Forms.Button();
            this.m_groupBoxInsulation = new System.Windows.Forms.GroupBox();
            this.checkBox_ShowTracing = new System.Windows.Forms.CheckBox();
            this.checkBox_ShowInsulation = new System.Windows.Forms.CheckBox();
            this.m_chkDisplaySupport = new System.Windows.Forms.CheckBox();
            this.m_groupBoxElbowBend = new System.Windows.Forms.GroupBox();
            this.m_labelBend = new System.Windows.Forms.Label();
            this.m_labelElbow = new System.Windows.Forms.Label();
            this.cmbElbows = new System.Windows.Forms.ComboBox();
            this.cmbBends = new System.Windows.Forms.ComboBox();
            this.button_NewIsoStyle = new System.Windows.Forms.Button();
            this.m_previewGroupBox = new System.Windows.Forms.GroupBox();
            this.m_labelSetupTitleBlock = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.btnTemplateBrowse = new System.Windows.Forms.Button();
            this.txtBlockPath = new System.Windows.Forms.TextBox();
            this.m_previewLabel = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip_XMLEditor = new System.Windows.Forms.ToolTip(this.components);
            this.panel_TitleBlock.SuspendLayout();
            this.m_groupBoxInsulation.SuspendLayout();
            this.m_groupBoxElbowBend.SuspendLayout();
            this.m_previewGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBox_Isotype
            // 
            this.comboBox_Isotype.DisplayMember = "IsoDisplayName";
            this.comboBox_Isotype.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBox_Isotype.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Isotype.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_Isotype, "comboBox_Isotype");
            this.comboBox_Isotype.Name = "comboBox_Isotype";
            this.comboBox_Isotype.ValueMember = "IsoStyleName";
            this.comboBox_Isotype.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBox_Isotype_DrawItem);
            this.comboBox_Isotype.SelectedIndexChanged += new System.EventHandler(this.comboBox_Isotype_SelectedIndexChanged);
            // 
            // button_Setup_Blk
            // 
            resources.ApplyResources(this.button_Setup_Blk, "button_Setup_Blk");
            this.button_Setup_Blk.Name = "button_Setup_Blk";
            this.button_Setup_Blk.UseVisualStyleBackColor = true;
            this.button_Setup_Blk.Click += new System.EventHandler(this.button_Setup_Blk_Click);
            // 
            // panel_TitleBlock
            // 
            this.panel_TitleBlock.Controls.Add(this.XMLEditor_button);
            this.panel_TitleBlock.Controls.Add(this.m_groupBoxInsulation);
            this.panel_TitleBlock.Controls.Add(this.m_groupBoxElbowBend);
            this.panel_TitleBlock.Controls.Add(this.button_NewIsoStyle);
            this.panel_TitleBlock.Controls.Add(this.m_previewGroupBox);
            this.panel_TitleBlock.Controls.Add(this.comboBox_Isotype);
            resources.ApplyResources(this.panel_TitleBlock, "panel_TitleBlock");
            this.panel_TitleBlock.Name = "panel_TitleBlock";
            // 
            // XMLEditor_button
            // 
            resources.ApplyResources(this.XMLEditor_button, "XMLEditor_button");
            this.XMLEditor_button.BackColor = System.Drawing.Color.White;
            this.XMLEditor_button.Name = "XMLEditor_button";
            this.toolTip_XMLEditor.ToolTipTitle = resources.GetString("XMLEditor_button.ToolTipTitle");
            this.toolTip_XMLEditor.SetToolTip(this.XMLEditor_button, resources.GetString("XMLEditor_button.ToolTip"));
            this.XMLEditor_button.UseVisualStyleBackColor = false;
            this.XMLEditor_button.Click += new System.EventHandler(this.XMLEditor_button_Click);
            // 
            // m_groupBoxInsulation
            // 
            resources.ApplyResources(this.m_groupBoxInsulation, "m_groupBoxInsulation");
            this.m_groupBoxInsulation.Controls.Add(this.checkBox_ShowTracing);
            this.m_groupBoxInsulation.Controls.Add(this.checkBox_ShowInsulation);
            this.m_groupBoxInsulation.Controls.Add(this.m_chkDisplaySupport);
            this.m_groupBoxInsulation.Name = "m_groupBoxInsulation";
            this.m_groupBoxInsulation.TabStop = false;
            // 
            // checkBox_ShowTracing
            // 
            resources.ApplyResources(this.checkBox_ShowTracing, "checkBox_ShowTracing");
            this.checkBox_ShowTracing.Name = "checkBox_ShowTracing";
            this.checkBox_ShowTracing.UseVisualStyleBackColor = true;
            // 
            // checkBox_ShowInsulation
            // 
            resources.ApplyResources(this.checkBox_ShowInsulation, "checkBox_ShowInsulation");
            this.checkBox_ShowInsulation.Name = "checkBox_ShowInsulation";
            this.checkBox_ShowInsulation.UseVisualStyleBackColor = true;
            this.checkBox_ShowInsulation.CheckedChanged += new System.EventHandler(this.checkBox_ShowInsulation_CheckedChanged);
            // 
            // m_chkDisplaySupport
            // 
            resources.ApplyResources(this.m_chkDisplaySupport, "m_chkDisplaySupport");
            this.m_chkDisplaySupport.Checked = true;
            this.m_chkDisplaySupport.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_chkDisplaySupport.Name = "m_chkDisplaySupport";
            this.m_chkDisplaySupport.UseVisualStyleBackColor = true;
            this.m_chkDisplaySupport.CheckedChanged += new System.EventHandler(this.m_chkDisplaySupport_CheckedChanged);
            // 
            // m_groupBoxElbowBend
            // 
            resources.ApplyResources(this.m_groupBoxElbowBend, "m_groupBoxElbowBend");
            this.m_groupBoxElbowBend.Controls.Add(this.m_labelBend);
            this.m_groupBoxElbowBend.Controls.Add(this.m_labelElbow);
            this.m_groupBoxElbowBend.Controls.Add(this.cmbElbows);
            this.m_groupBoxElbowBend.Controls.Add(this.cmbBends);
            this.m_groupBoxElbowBend.Name = "m_groupBoxElbowBend";
            this.m_groupBoxElbowBend.TabStop = false;
            // 
            // m_labelBend
            // 
            resources.ApplyResources(this.m_labelBend, "m_labelBend");
            this.m_labelBend.Name = "m_labelBend";
            // 
            // m_labelElbow
            // 
            resources.ApplyResources(this.m_labelElbow, "m_labelElbow");
            this.m_labelElbow.Name = "m_labelElbow";
            // 
            // cmbElbows
            // 
            this.cmbElbows.DisplayMember = "Value";
            this.cmbElbows.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbElbows.FormattingEnabled = true;
            resources.ApplyResources(this.cmbElbows, "cmbElbows");
            this.cmbElbows.Name = "cmbElbows";
            this.cmbElbows.SelectedIndexChanged += new System.EventHandler(this.cmbElbows_SelectedIndexChanged);
            // 
            // cmbBends
            // 
            this.cmbBends.DisplayMember = "Value";
            this.cmbBends.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBends.FormattingEnabled = true;
            resources.ApplyResources(this.cmbBends, "cmbBends");
            this.cmbBends.Name = "cmbBends";
            this.cmbBends.SelectedIndexChanged += new System.EventHandler(this.cmbBends_SelectedIndexChanged);
            // 
            // button_NewIsoStyle
            // 
            resources.ApplyResources(this.button_NewIsoStyle, "button_NewIsoStyle");
            this.button_NewIsoStyle.Name = "button_NewIsoStyle";
            this.toolTip1.SetToolTip(this.button_NewIsoStyle, resources.GetString("button_NewIsoStyle.ToolTip"));
            this.button_NewIsoStyle.UseVisualStyleBackColor = false;
            this.button_NewIsoStyle.Click += new System.EventHandler(this.button_NewIsoStyle_Click);
            // 
            // m_previewGroupBox
            // 
            resources.ApplyResources(this.m_previewGroupBox, "m_previewGroupBox");
            this.m_previewGroupBox.Controls.Add(this.m_labelSetupTitleBlock);
            this.m_previewGroupBox.Controls.Add(this.label8);
            this.m_previewGroupBox.Controls.Add(this.btnTemplateBrowse);
            this.m_previewGroupBox.Controls.Add(this.txtBlockPath);
            this.m_previewGroupBox.Controls.Add(this.m_previewLabel);
            this.m_previewGroupBox.Controls.Add(this.button_Setup_Blk);
            this.m_previewGroupBox.Name = "m_previewGroupBox";
            this.m_previewGroupBox.TabStop = false;
            // 
            // m_labelSetupTitleBlock
            // 
            resources.ApplyResources(this.m_labelSetupTitleBlock, "m_labelSetupTitleBlock");
            this.m_labelSetupTitleBlock.Name = "m_labelSetupTitleBlock";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // btnTemplateBrowse
            // 
            resources.ApplyResources(this.btnTemplateBrowse, "btnTemplateBrowse");
            this.btnTemplateBrowse.CausesValidation = false;
            this.btnTemplateBrowse.Name = "btnTemplateBrowse";
            this.btnTemplateBrowse.UseVisualStyleBackColor = true;
            this.btnTemplateBrowse.Click += new System.EventHandler(this.btnTemplateBrowse_Click);
            // 
            // txtBlockPath
            // 
            resources.ApplyResources(this.txtBlockPath, "txtBlockPath");
            this.txtBlockPath.Name = "txtBlockPath";
            this.txtBlockPath.ReadOnly = true;
            this.txtBlockPath.Validating += new System.ComponentModel.CancelEventHandler(this.textBox1_Validating);
            // 
            // m_previewLabel
            // 
            resources.ApplyResources(this.m_previewLabel, "m_previewLabel");
            this.m_previewLabel.BackColor = System.Drawing.Color.Gray;
            this.m_previewLabel.Name = "m_previewLabel";
            // 
            // IsometricConfigureTitleBlockUserControl
            // 
            this.Controls.Add(this.panel_TitleBlock);
            resources.ApplyResources(this, "$this");
            this.Name = "IsometricConfigureTitleBlockUserControl";
            this.Resize += new System.EventHandler(this.IsometricConfigureTitleBlockUserControl_Resize);
            this.panel_TitleBlock.ResumeLayout(false);
            this.m_groupBoxInsulation.ResumeLayout(false);
            this.m_groupBoxInsulation.PerformLayout();
            this.m_groupBoxElbowBend.ResumeLayout(false);
            this.m_groupBoxElbowBend.PerformLayout();
            this.m_previewGroupBox.ResumeLayout(false);
            this.m_previewGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}

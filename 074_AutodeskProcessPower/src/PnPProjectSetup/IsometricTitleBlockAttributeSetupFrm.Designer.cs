namespace Autodesk.ProcessPower.PnPProjectSetup
{
    partial class IsometricTitleBlockAttributeSetupFrm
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IsometricTitleBlockAttributeSetupFrm));
            this.m_attributeCategorLabel = new System.Windows.Forms.Label();
            this.m_attributeCategoryComboBox = new System.Windows.Forms.ComboBox();
            this.m_namesLabel = new System.Windows.Forms.Label();
            this.m_namesListBox = new System.Windows.Forms.ListBox();
            this.m_formatLabel = new System.Windows.Forms.Label();
            this.m_OKButton = new System.Windows.Forms.Button();
            this.m_helpButton = new System.Windows.Forms.Button();
            this.m_formatGridView = new System.Windows.Forms.DataGridView();
            this.FormatName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FormatValue = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_tabControl = new System.Windows.Forms.TabControl();
            this.m_addAttributesTab = new System.Windows.Forms.TabPage();
            this.m_mapATRBtn = new System.Windows.Forms.Button();
            this.m_LDTSetupTab = new System.Windows.Forms.TabPage();
            this.m_viewLDTBtn = new System.Windows.Forms.Button();
            this.m_lineNumberCombo = new System.Windows.Forms.ComboBox();
            this.m_LineNumberLabel = new System.Windows.Forms.Label();
            this.m_headerCombo = new System.Windows.Forms.ComboBox();
            this.m_headerRowLabel = new System.Windows.Forms.Label();
            this.m_workSheetCombo = new System.Windows.Forms.ComboBox();
            this.m_workSheetNameLabel = new System.Windows.Forms.Label();
            this.m_selectLDTFileBtn = new System.Windows.Forms.Button();
            this.m_LDTFileTextBox = new System.Windows.Forms.TextBox();
            this.m_LDTFileLabel = new System.Windows.Forms.Label();
            this.m_closeButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.m_formatGridView)).BeginInit();
            this.m_tabControl.SuspendLayout();
            this.m_addAttributesTab.SuspendLayout();
            this.m_LDTSetupTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_attributeCategorLabel
            // 
            resources.ApplyResources(this.m_attributeCategorLabel, "m_attributeCategorLabel");
            this.m_attributeCategorLabel.Name = "m_attributeCategorLabel";
            // 
            // m_attributeCategoryComboBox
            // 
            this.m_attributeCategoryComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_attributeCategoryComboBox.FormattingEnabled = true;
            this.m_attributeCategoryComboBox.Items.AddRange(new object[] {
            resources.GetString("m_attributeCategoryComboBox.Items"),
            resources.GetString("m_attributeCategoryComboBox.Items1"),
            resources.GetString("m_attributeCategoryComboBox.Items2"),
            resources.GetString("m_attributeCategoryComboBox.Items3")});
            resources.ApplyResources(this.m_attributeCategoryComboBox, "m_attributeCategoryComboBox");
            this.m_attributeCategoryComboBox.Name = "m_attributeCategoryComboBox";
            this.m_attributeCategoryComboBox.SelectedIndexChanged += new System.EventHandler(this.m_attributeCategoryComboBox_SelectedIndexChanged);
            // 
            // m_namesLabel
            // 
            resources.ApplyResources(this.m_namesLabel, "m_namesLabel");
            this.m_namesLabel.Name = "m_namesLabel";
            // 
            // m_namesListBox
            // 
            this.m_namesListBox.FormattingEnabled = true;
            resources.ApplyResources(this.m_namesListBox, "m_namesListBox");
            this.m_namesListBox.Name = "m_namesListBox";
            this.m_namesListBox.SelectedIndexChanged += new System.EventHandler(this.m_namesListBox_SelectedIndexChanged);
            // 
            // m_formatLabel
            // 
            resources.ApplyResources(this.m_formatLabel, "m_formatLabel");
            this.m_formatLabel.Name = "m_formatLabel";
            // 
            // m_OKButton
            // 
            resources.ApplyResources(this.m_OKButton, "m_OKButton");
            this.m_OKButton.Name = "m_OKButton";
            this.m_OKButton.UseVisualStyleBackColor = true;
            this.m_OKButton.Click += new System.EventHandler(this.m_OKButton_Click);
            // 
            // m_helpButton
            // 
            resources.ApplyResources(this.m_helpButton, "m_helpButton");
            this.m_helpButton.Name = "m_helpButton";
            this.m_helpButton.UseVisualStyleBackColor = true;
            this.m_helpButton.Click += new System.EventHandler(this.m_helpButton_Click);
            // 
            // m_formatGridView
            // 
            this.m_formatGridView.AllowUserToAddRows = false;
            this.m_formatGridView.AllowUserToDeleteRows = false;
            this.m_formatGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.m_formatGridView, "m_formatGridView");
            this.m_formatGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.m_formatGridView.ColumnHeadersVisible = false;
            this.m_formatGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.FormatName,
            this.FormatValue});
            this.m_formatGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.m_formatGridView.MultiSelect = false;
            this.m_formatGridView.Name = "m_formatGridView";
            this.m_formatGridView.RowHeadersVisible = false;
            this.m_formatGridView.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.m_formatGridView_EditingControlShowing);
            // 
            // FormatName
            // 
            this.FormatName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.FormatName, "FormatName");
            this.FormatName.Name = "FormatName";
            this.FormatName.ReadOnly = true;
            // 
            // FormatValue
            // 
            this.FormatValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.FormatValue, "FormatValue");
            this.FormatValue.Name = "FormatValue";
            this.FormatValue.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.Frozen = true;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // m_tabControl
            // 
            this.m_tabControl.Controls.Add(this.m_addAttributesTab);
            this.m_tabControl.Controls.Add(this.m_LDTSetupTab);
            resources.ApplyResources(this.m_tabControl, "m_tabControl");
            this.m_tabControl.Name = "m_tabControl";
            this.m_tabControl.SelectedIndex = 0;
            // 
            // m_addAttributesTab
            // 
            this.m_addAttributesTab.Controls.Add(this.m_mapATRBtn);
            this.m_addAttributesTab.Controls.Add(this.m_attributeCategorLabel);
            this.m_addAttributesTab.Controls.Add(this.m_formatGridView);
            this.m_addAttributesTab.Controls.Add(this.m_attributeCategoryComboBox);
            this.m_addAttributesTab.Controls.Add(this.m_namesLabel);
            this.m_addAttributesTab.Controls.Add(this.m_formatLabel);
            this.m_addAttributesTab.Controls.Add(this.m_namesListBox);
            resources.ApplyResources(this.m_addAttributesTab, "m_addAttributesTab");
            this.m_addAttributesTab.Name = "m_addAttributesTab";
            this.m_addAttributesTab.UseVisualStyleBackColor = true;
            // 
            // m_mapATRBtn
            // 
            resources.ApplyResources(this.m_mapATRBtn, "m_mapATRBtn");
            this.m_mapATRBtn.Name = "m_mapATRBtn";
            this.m_mapATRBtn.UseVisualStyleBackColor = true;
            this.m_mapATRBtn.Click += new System.EventHandler(this.m_mapATRBtn_Click);
            // 
            // m_LDTSetupTab
            // 
            this.m_LDTSetupTab.Controls.Add(this.m_viewLDTBtn);
            this.m_LDTSetupTab.Controls.Add(this.m_lineNumberCombo);
            this.m_LDTSetupTab.Controls.Add(this.m_LineNumberLabel);
            this.m_LDTSetupTab.Controls.Add(this.m_headerCombo);
            this.m_LDTSetupTab.Controls.Add(this.m_headerRowLabel);
            this.m_LDTSetupTab.Controls.Add(this.m_workSheetCombo);
            this.m_LDTSetupTab.Controls.Add(this.m_workSheetNameLabel);
            this.m_LDTSetupTab.Controls.Add(this.m_selectLDTFileBtn);
            this.m_LDTSetupTab.Controls.Add(this.m_LDTFileTextBox);
            this.m_LDTSetupTab.Controls.Add(this.m_LDTFileLabel);
            resources.ApplyResources(this.m_LDTSetupTab, "m_LDTSetupTab");
            this.m_LDTSetupTab.Name = "m_LDTSetupTab";
            this.m_LDTSetupTab.UseVisualStyleBackColor = true;
            // 
            // m_viewLDTBtn
            // 
            resources.ApplyResources(this.m_viewLDTBtn, "m_viewLDTBtn");
            this.m_viewLDTBtn.Name = "m_viewLDTBtn";
            this.m_viewLDTBtn.UseVisualStyleBackColor = true;
            this.m_viewLDTBtn.Click += new System.EventHandler(this.m_viewLDTBtn_Click);
            // 
            // m_lineNumberCombo
            // 
            this.m_lineNumberCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_lineNumberCombo.FormattingEnabled = true;
            resources.ApplyResources(this.m_lineNumberCombo, "m_lineNumberCombo");
            this.m_lineNumberCombo.Name = "m_lineNumberCombo";
            this.m_lineNumberCombo.SelectionChangeCommitted += new System.EventHandler(this.m_lineNumberCombo_SelectionChangeCommitted);
            // 
            // m_LineNumberLabel
            // 
            resources.ApplyResources(this.m_LineNumberLabel, "m_LineNumberLabel");
            this.m_LineNumberLabel.Name = "m_LineNumberLabel";
            // 
            // m_headerCombo
            // 
            this.m_headerCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_headerCombo.FormattingEnabled = true;
            resources.ApplyResources(this.m_headerCombo, "m_headerCombo");
            this.m_headerCombo.Name = "m_headerCombo";
            // 
            // m_headerRowLabel
            // 
            resources.ApplyResources(this.m_headerRowLabel, "m_headerRowLabel");
            this.m_headerRowLabel.Name = "m_headerRowLabel";
            // 
            // m_workSheetCombo
            // 
            this.m_workSheetCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_workSheetCombo.FormattingEnabled = true;
            resources.ApplyResources(this.m_workSheetCombo, "m_workSheetCombo");
            this.m_workSheetCombo.Name = "m_workSheetCombo";
            this.m_workSheetCombo.SelectionChangeCommitted += new System.EventHandler(this.m_workSheetCombo_SelectionChangeCommitted);
            // 
            // m_workSheetNameLabel
            // 
            resources.ApplyResources(this.m_workSheetNameLabel, "m_workSheetNameLabel");
            this.m_workSheetNameLabel.Name = "m_workSheetNameLabel";
            // 
            // m_selectLDTFileBtn
            // 
            resources.ApplyResources(this.m_selectLDTFileBtn, "m_selectLDTFileBtn");
            this.m_selectLDTFileBtn.Name = "m_selectLDTFileBtn";
            this.m_selectLDTFileBtn.UseVisualStyleBackColor = true;
            this.m_selectLDTFileBtn.Click += new System.EventHandler(this.m_selectLDTFileBtn_Click);
            // 
            // m_LDTFileTextBox
            // 
            resources.ApplyResources(this.m_LDTFileTextBox, "m_LDTFileTextBox");
            this.m_LDTFileTextBox.Name = "m_LDTFileTextBox";
            this.m_LDTFileTextBox.Leave += new System.EventHandler(this.m_LDTFileTextBox_Leave);
            // 
            // m_LDTFileLabel
            // 
            resources.ApplyResources(this.m_LDTFileLabel, "m_LDTFileLabel");
            this.m_LDTFileLabel.Name = "m_LDTFileLabel";
            // 
            // m_closeButton
            // 
            this.m_closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.m_closeButton, "m_closeButton");
            this.m_closeButton.Name = "m_closeButton";
            this.m_closeButton.UseVisualStyleBackColor = true;
            this.m_closeButton.Click += new System.EventHandler(this.m_closeButton_Click);
            // 
            // IsometricTitleBlockAttributeSetupFrm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_closeButton);
            this.Controls.Add(this.m_tabControl);
            this.Controls.Add(this.m_helpButton);
            this.Controls.Add(this.m_OKButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IsometricTitleBlockAttributeSetupFrm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.IsometricTitleBlockAttributeSetupFrm_HelpButtonClicked);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.IsometricTitleBlockAttributeSetupFrm_FormClosing);
            this.Load += new System.EventHandler(this.IsometricTitleBlockAttributeSetupFrm_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.IsometricTitleBlockAttributeSetupFrm_HelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.m_formatGridView)).EndInit();
            this.m_tabControl.ResumeLayout(false);
            this.m_addAttributesTab.ResumeLayout(false);
            this.m_addAttributesTab.PerformLayout();
            this.m_LDTSetupTab.ResumeLayout(false);
            this.m_LDTSetupTab.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label m_attributeCategorLabel;
        private System.Windows.Forms.ComboBox m_attributeCategoryComboBox;
        private System.Windows.Forms.Label m_namesLabel;
        private System.Windows.Forms.ListBox m_namesListBox;
        private System.Windows.Forms.Label m_formatLabel;
        private System.Windows.Forms.Button m_OKButton;
        private System.Windows.Forms.Button m_helpButton;
        private System.Windows.Forms.DataGridView m_formatGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.TabControl m_tabControl;
        private System.Windows.Forms.TabPage m_addAttributesTab;
        private System.Windows.Forms.TabPage m_LDTSetupTab;
        private System.Windows.Forms.Button m_closeButton;
        private System.Windows.Forms.Label m_workSheetNameLabel;
        private System.Windows.Forms.Button m_selectLDTFileBtn;
        private System.Windows.Forms.TextBox m_LDTFileTextBox;
        private System.Windows.Forms.Label m_LDTFileLabel;
        private System.Windows.Forms.Button m_viewLDTBtn;
        private System.Windows.Forms.ComboBox m_lineNumberCombo;
        private System.Windows.Forms.Label m_LineNumberLabel;
        private System.Windows.Forms.ComboBox m_headerCombo;
        private System.Windows.Forms.Label m_headerRowLabel;
        private System.Windows.Forms.ComboBox m_workSheetCombo;
        private System.Windows.Forms.Button m_mapATRBtn;
        private System.Windows.Forms.DataGridViewTextBoxColumn FormatName;
        private System.Windows.Forms.DataGridViewComboBoxColumn FormatValue;
    }
}

using System;

namespace XDbReferenceUI
{
    partial class XDbExtension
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_grpTop = new System.Windows.Forms.GroupBox();
            this.m_btnCreateSource = new System.Windows.Forms.Button();
            this.m_btnCreateVirtual = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.m_cmbExtensions = new System.Windows.Forms.ComboBox();
            this.m_grpBoxBottom = new System.Windows.Forms.GroupBox();
            this.m_dataGridViewColumnMapping = new System.Windows.Forms.DataGridView();
            this.m_menuForMappingGrid = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_menuitemDelRows = new System.Windows.Forms.ToolStripMenuItem();
            this.m_grpGeneral = new System.Windows.Forms.GroupBox();
            this.m_lblExtensionType = new System.Windows.Forms.Label();
            this.m_chkUse = new System.Windows.Forms.CheckBox();
            this.m_txtExtName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.m_btnDelete = new System.Windows.Forms.Button();
            this.m_btnApply = new System.Windows.Forms.Button();
            this.m_xDbReferencing = new XDbReferencing();
            this.m_splitContainer = new System.Windows.Forms.SplitContainer();
            this.m_grpTop.SuspendLayout();
            this.m_grpBoxBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_dataGridViewColumnMapping)).BeginInit();
            this.m_menuForMappingGrid.SuspendLayout();
            this.m_grpGeneral.SuspendLayout();
            this.m_splitContainer.Panel1.SuspendLayout();
            this.m_splitContainer.Panel2.SuspendLayout();
            this.m_splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_grpTop
            // 
            this.m_grpTop.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_grpTop.Controls.Add(this.m_btnCreateSource);
            this.m_grpTop.Controls.Add(this.m_btnCreateVirtual);
            this.m_grpTop.Controls.Add(this.label2);
            this.m_grpTop.Controls.Add(this.m_cmbExtensions);
            this.m_grpTop.Location = new System.Drawing.Point(8, 14);
            this.m_grpTop.Margin = new System.Windows.Forms.Padding(2);
            this.m_grpTop.Name = "m_grpTop";
            this.m_grpTop.Padding = new System.Windows.Forms.Padding(2);
            this.m_grpTop.Size = new System.Drawing.Size(412, 58);
            this.m_grpTop.TabIndex = 0;
            this.m_grpTop.TabStop = false;
            this.m_grpTop.Text = "Select ";
            // 
            // m_btnCreateSource
            // 
            this.m_btnCreateSource.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnCreateSource.AutoEllipsis = true;
            this.m_btnCreateSource.Location = new System.Drawing.Point(281, 33);
            this.m_btnCreateSource.Margin = new System.Windows.Forms.Padding(2);
            this.m_btnCreateSource.Name = "m_btnCreateSource";
            this.m_btnCreateSource.Size = new System.Drawing.Size(126, 21);
            this.m_btnCreateSource.TabIndex = 3;
            this.m_btnCreateSource.Text = "Map &Existing Property";
            this.m_btnCreateSource.UseVisualStyleBackColor = true;
            this.m_btnCreateSource.Click += new System.EventHandler(this.m_btnCreateSource_Click);
            // 
            // m_btnCreateVirtual
            // 
            this.m_btnCreateVirtual.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnCreateVirtual.AutoEllipsis = true;
            this.m_btnCreateVirtual.Location = new System.Drawing.Point(281, 11);
            this.m_btnCreateVirtual.Margin = new System.Windows.Forms.Padding(2);
            this.m_btnCreateVirtual.Name = "m_btnCreateVirtual";
            this.m_btnCreateVirtual.Size = new System.Drawing.Size(126, 21);
            this.m_btnCreateVirtual.TabIndex = 2;
            this.m_btnCreateVirtual.Text = "Map &Virtual Property";
            this.m_btnCreateVirtual.UseVisualStyleBackColor = true;
            this.m_btnCreateVirtual.Click += new System.EventHandler(this.m_btnCreateVirtual_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(4, 16);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(85, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Select extension";
            // 
            // m_cmbExtensions
            // 
            this.m_cmbExtensions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cmbExtensions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmbExtensions.FormattingEnabled = true;
            this.m_cmbExtensions.Location = new System.Drawing.Point(92, 11);
            this.m_cmbExtensions.Margin = new System.Windows.Forms.Padding(2);
            this.m_cmbExtensions.Name = "m_cmbExtensions";
            this.m_cmbExtensions.Size = new System.Drawing.Size(185, 21);
            this.m_cmbExtensions.TabIndex = 0;
            this.m_cmbExtensions.SelectedIndexChanged += new System.EventHandler(this.m_cmbExtensions_SelectedIndexChanged);
            // 
            // m_grpBoxBottom
            // 
            this.m_grpBoxBottom.Controls.Add(this.m_dataGridViewColumnMapping);
            this.m_grpBoxBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_grpBoxBottom.Location = new System.Drawing.Point(0, 0);
            this.m_grpBoxBottom.Margin = new System.Windows.Forms.Padding(2);
            this.m_grpBoxBottom.Name = "m_grpBoxBottom";
            this.m_grpBoxBottom.Padding = new System.Windows.Forms.Padding(7, 4, 4, 8);
            this.m_grpBoxBottom.Size = new System.Drawing.Size(412, 139);
            this.m_grpBoxBottom.TabIndex = 2;
            this.m_grpBoxBottom.TabStop = false;
            this.m_grpBoxBottom.Text = "Extended properties mapping";
            // 
            // m_dataGridViewColumnMapping
            // 
            this.m_dataGridViewColumnMapping.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.m_dataGridViewColumnMapping.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_dataGridViewColumnMapping.ContextMenuStrip = this.m_menuForMappingGrid;
            this.m_dataGridViewColumnMapping.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_dataGridViewColumnMapping.Location = new System.Drawing.Point(7, 17);
            this.m_dataGridViewColumnMapping.Name = "m_dataGridViewColumnMapping";
            this.m_dataGridViewColumnMapping.RowTemplate.Height = 24;
            this.m_dataGridViewColumnMapping.Size = new System.Drawing.Size(401, 114);
            this.m_dataGridViewColumnMapping.TabIndex = 0;
            this.m_dataGridViewColumnMapping.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.m_dataGridViewColumnMapping_CellBeginEdit);
            this.m_dataGridViewColumnMapping.RowStateChanged += new System.Windows.Forms.DataGridViewRowStateChangedEventHandler(this.m_dataGridViewColumnMapping_RowStateChanged);
            // 
            // m_menuForMappingGrid
            // 
            this.m_menuForMappingGrid.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_menuitemDelRows});
            this.m_menuForMappingGrid.Name = "m_menuDataGridView";
            this.m_menuForMappingGrid.Size = new System.Drawing.Size(198, 26);
            this.m_menuForMappingGrid.Opening += new System.ComponentModel.CancelEventHandler(this.m_menuDataGridView_Opening);
            // 
            // m_menuitemDelRows
            // 
            this.m_menuitemDelRows.Name = "m_menuitemDelRows";
            this.m_menuitemDelRows.Size = new System.Drawing.Size(197, 22);
            this.m_menuitemDelRows.Text = "Delete Selected Mappings";
            this.m_menuitemDelRows.Click += new System.EventHandler(this.m_menuitemDelRows_Click);
            // 
            // m_grpGeneral
            // 
            this.m_grpGeneral.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_grpGeneral.Controls.Add(this.m_lblExtensionType);
            this.m_grpGeneral.Controls.Add(this.m_chkUse);
            this.m_grpGeneral.Controls.Add(this.m_txtExtName);
            this.m_grpGeneral.Controls.Add(this.label1);
            this.m_grpGeneral.Location = new System.Drawing.Point(8, 76);
            this.m_grpGeneral.Margin = new System.Windows.Forms.Padding(2);
            this.m_grpGeneral.Name = "m_grpGeneral";
            this.m_grpGeneral.Padding = new System.Windows.Forms.Padding(2);
            this.m_grpGeneral.Size = new System.Drawing.Size(412, 71);
            this.m_grpGeneral.TabIndex = 4;
            this.m_grpGeneral.TabStop = false;
            this.m_grpGeneral.Text = "General";
            // 
            // m_lblExtensionType
            // 
            this.m_lblExtensionType.AutoEllipsis = true;
            this.m_lblExtensionType.AutoSize = true;
            this.m_lblExtensionType.Location = new System.Drawing.Point(4, 44);
            this.m_lblExtensionType.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.m_lblExtensionType.Name = "m_lblExtensionType";
            this.m_lblExtensionType.Size = new System.Drawing.Size(80, 13);
            this.m_lblExtensionType.TabIndex = 3;
            this.m_lblExtensionType.Text = "Extension Type";
            this.m_lblExtensionType.UseMnemonic = false;
            // 
            // m_chkUse
            // 
            this.m_chkUse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_chkUse.AutoSize = true;
            this.m_chkUse.Location = new System.Drawing.Point(362, 19);
            this.m_chkUse.Margin = new System.Windows.Forms.Padding(2);
            this.m_chkUse.Name = "m_chkUse";
            this.m_chkUse.Size = new System.Drawing.Size(45, 17);
            this.m_chkUse.TabIndex = 2;
            this.m_chkUse.Text = "&Use";
            this.m_chkUse.UseVisualStyleBackColor = true;
            this.m_chkUse.CheckedChanged += new System.EventHandler(this.m_chkUse_CheckedChanged);
            // 
            // m_txtExtName
            // 
            this.m_txtExtName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txtExtName.Location = new System.Drawing.Point(46, 17);
            this.m_txtExtName.Margin = new System.Windows.Forms.Padding(2);
            this.m_txtExtName.Name = "m_txtExtName";
            this.m_txtExtName.Size = new System.Drawing.Size(305, 20);
            this.m_txtExtName.TabIndex = 1;
            this.m_txtExtName.Validating += new System.ComponentModel.CancelEventHandler(this.m_txtExtName_Validating);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(4, 20);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(38, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Name:";
            // 
            // m_btnDelete
            // 
            this.m_btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnDelete.Location = new System.Drawing.Point(345, 515);
            this.m_btnDelete.Margin = new System.Windows.Forms.Padding(2);
            this.m_btnDelete.Name = "m_btnDelete";
            this.m_btnDelete.Size = new System.Drawing.Size(75, 23);
            this.m_btnDelete.TabIndex = 5;
            this.m_btnDelete.Text = "&Delete";
            this.m_btnDelete.UseVisualStyleBackColor = true;
            this.m_btnDelete.Click += new System.EventHandler(this.m_btnDelete_Click);
            // 
            // m_btnApply
            // 
            this.m_btnApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnApply.Location = new System.Drawing.Point(264, 515);
            this.m_btnApply.Margin = new System.Windows.Forms.Padding(2);
            this.m_btnApply.Name = "m_btnApply";
            this.m_btnApply.Size = new System.Drawing.Size(75, 23);
            this.m_btnApply.TabIndex = 6;
            this.m_btnApply.Text = "&Apply";
            this.m_btnApply.UseVisualStyleBackColor = true;
            this.m_btnApply.Click += new System.EventHandler(this.m_btnApply_Click);
            // 
            // m_xDbReferencing
            // 
            this.m_xDbReferencing.AutoSize = true;
            this.m_xDbReferencing.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_xDbReferencing.Location = new System.Drawing.Point(0, 0);
            this.m_xDbReferencing.Margin = new System.Windows.Forms.Padding(2);
            this.m_xDbReferencing.Mode = XRefEditMode.View;
            this.m_xDbReferencing.Name = "m_xDbReferencing";
            this.m_xDbReferencing.Size = new System.Drawing.Size(412, 217);
            this.m_xDbReferencing.TabIndex = 7;
            this.m_xDbReferencing.ControlValueChanged += new ValueChangedHandler(this.m_xDbReferencing_ControlValueChanged);
            // 
            // m_splitContainer
            // 
            this.m_splitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_splitContainer.Location = new System.Drawing.Point(8, 152);
            this.m_splitContainer.Name = "m_splitContainer";
            this.m_splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // m_splitContainer.Panel1
            // 
            this.m_splitContainer.Panel1.Controls.Add(this.m_xDbReferencing);
            this.m_splitContainer.Panel1MinSize = 170;
            // 
            // m_splitContainer.Panel2
            // 
            this.m_splitContainer.Panel2.Controls.Add(this.m_grpBoxBottom);
            this.m_splitContainer.Panel2MinSize = 60;
            this.m_splitContainer.Size = new System.Drawing.Size(412, 358);
            this.m_splitContainer.SplitterDistance = 217;
            this.m_splitContainer.SplitterWidth = 2;
            this.m_splitContainer.TabIndex = 8;
            // 
            // XDbExtension
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_btnApply);
            this.Controls.Add(this.m_btnDelete);
            this.Controls.Add(this.m_grpGeneral);
            this.Controls.Add(this.m_grpTop);
            this.Controls.Add(this.m_splitContainer);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "XDbExtension";
            this.Size = new System.Drawing.Size(428, 540);
            this.m_grpTop.ResumeLayout(false);
            this.m_grpTop.PerformLayout();
            this.m_grpBoxBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_dataGridViewColumnMapping)).EndInit();
            this.m_menuForMappingGrid.ResumeLayout(false);
            this.m_grpGeneral.ResumeLayout(false);
            this.m_grpGeneral.PerformLayout();
            this.m_splitContainer.Panel1.ResumeLayout(false);
            this.m_splitContainer.Panel1.PerformLayout();
            this.m_splitContainer.Panel2.ResumeLayout(false);
            this.m_splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox m_grpTop;
        private System.Windows.Forms.ComboBox m_cmbExtensions;
        private System.Windows.Forms.GroupBox m_grpBoxBottom;
        private System.Windows.Forms.DataGridView m_dataGridViewColumnMapping;
        private System.Windows.Forms.GroupBox m_grpGeneral;
        private System.Windows.Forms.CheckBox m_chkUse;
        private System.Windows.Forms.TextBox m_txtExtName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button m_btnDelete;
        private System.Windows.Forms.Button m_btnApply;
        private XDbReferencing m_xDbReferencing;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label m_lblExtensionType;
        private System.Windows.Forms.Button m_btnCreateSource;
        private System.Windows.Forms.Button m_btnCreateVirtual;
        private System.Windows.Forms.ContextMenuStrip m_menuForMappingGrid;
        private System.Windows.Forms.ToolStripMenuItem m_menuitemDelRows;
        private System.Windows.Forms.SplitContainer m_splitContainer;
    }
}

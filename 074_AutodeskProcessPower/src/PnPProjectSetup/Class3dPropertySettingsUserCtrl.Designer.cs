namespace Autodesk.ProcessPower.PnPProjectSetup
{
    partial class Class3dPropertySettingsUserCtrl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_PreviewCtrlAnn != null)
                {
                    m_PreviewCtrlAnn.Dispose();
                    m_PreviewCtrlAnn = null;
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Class3dPropertySettingsUserCtrl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.m_groupBox = new System.Windows.Forms.GroupBox();
            this.m_groupBoxAnn = new System.Windows.Forms.GroupBox();
            this.m_btnRemoveAnn = new System.Windows.Forms.Button();
            this.m_comboBoxAnn = new System.Windows.Forms.ComboBox();
            this.m_btnAddAnn = new System.Windows.Forms.Button();
            this.m_btnModifyAnn = new System.Windows.Forms.Button();
            this.m_btnEditAnn = new System.Windows.Forms.Button();
            this.m_previewStaticAnn = new System.Windows.Forms.Label();
            this.m_GroupBoxGraphical = new System.Windows.Forms.GroupBox();
            this.m_pictureBox = new System.Windows.Forms.PictureBox();
            this.m_PreviewStatic = new System.Windows.Forms.Label();
            this.m_groupBoxProperties = new System.Windows.Forms.GroupBox();
            this.m_btnMapProperties = new System.Windows.Forms.Button();
            this.m_btnRemoveProperties = new System.Windows.Forms.Button();
            this.m_dataGridView = new System.Windows.Forms.DataGridView();
            this.PropertyNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PropertyDescColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PropertyDisplayNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PropertyValueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PropertyTypeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.m_colAcquisition = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ReadOnlyColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.VisibleAreaColumn = new Autodesk.ProcessPower.PnPCommonUIMgdCs.DataGridViewDisableCheckBoxColumn();
            this.VisibleObjectTypeColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.m_btnEditProperties = new System.Windows.Forms.Button();
            this.m_btnAddProperty = new System.Windows.Forms.Button();
            this.m_groupBoxTag = new System.Windows.Forms.GroupBox();
            this.m_btnDeleteTag = new System.Windows.Forms.Button();
            this.m_btnModifyTag = new System.Windows.Forms.Button();
            this.m_btnNewTag = new System.Windows.Forms.Button();
            this.m_listBoxTag = new System.Windows.Forms.ListBox();
            this.m_contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.MenuAdd = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuRemove = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.m_contextMenuSelUnselect = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.unselectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_groupBox.SuspendLayout();
            this.m_groupBoxAnn.SuspendLayout();
            this.m_GroupBoxGraphical.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBox)).BeginInit();
            this.m_groupBoxProperties.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_dataGridView)).BeginInit();
            this.m_groupBoxTag.SuspendLayout();
            this.m_contextMenu.SuspendLayout();
            this.m_contextMenuSelUnselect.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_groupBox
            // 
            this.m_groupBox.Controls.Add(this.m_groupBoxAnn);
            this.m_groupBox.Controls.Add(this.m_GroupBoxGraphical);
            this.m_groupBox.Controls.Add(this.m_groupBoxProperties);
            this.m_groupBox.Controls.Add(this.m_groupBoxTag);
            resources.ApplyResources(this.m_groupBox, "m_groupBox");
            this.m_groupBox.Name = "m_groupBox";
            this.m_groupBox.TabStop = false;
            // 
            // m_groupBoxAnn
            // 
            resources.ApplyResources(this.m_groupBoxAnn, "m_groupBoxAnn");
            this.m_groupBoxAnn.Controls.Add(this.m_btnRemoveAnn);
            this.m_groupBoxAnn.Controls.Add(this.m_comboBoxAnn);
            this.m_groupBoxAnn.Controls.Add(this.m_btnAddAnn);
            this.m_groupBoxAnn.Controls.Add(this.m_btnModifyAnn);
            this.m_groupBoxAnn.Controls.Add(this.m_btnEditAnn);
            this.m_groupBoxAnn.Controls.Add(this.m_previewStaticAnn);
            this.m_groupBoxAnn.Name = "m_groupBoxAnn";
            this.m_groupBoxAnn.TabStop = false;
            // 
            // m_btnRemoveAnn
            // 
            resources.ApplyResources(this.m_btnRemoveAnn, "m_btnRemoveAnn");
            this.m_btnRemoveAnn.Name = "m_btnRemoveAnn";
            this.m_btnRemoveAnn.UseVisualStyleBackColor = true;
            this.m_btnRemoveAnn.Click += new System.EventHandler(this.m_btnRemoveAnn_Click);
            // 
            // m_comboBoxAnn
            // 
            this.m_comboBoxAnn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_comboBoxAnn.FormattingEnabled = true;
            resources.ApplyResources(this.m_comboBoxAnn, "m_comboBoxAnn");
            this.m_comboBoxAnn.Name = "m_comboBoxAnn";
            this.m_comboBoxAnn.SelectedIndexChanged += new System.EventHandler(this.m_comboBoxAnn_SelectedIndexChanged);
            // 
            // m_btnAddAnn
            // 
            resources.ApplyResources(this.m_btnAddAnn, "m_btnAddAnn");
            this.m_btnAddAnn.Name = "m_btnAddAnn";
            this.m_btnAddAnn.UseVisualStyleBackColor = true;
            this.m_btnAddAnn.Click += new System.EventHandler(this.m_btnAddAnn_Click);
            // 
            // m_btnModifyAnn
            // 
            resources.ApplyResources(this.m_btnModifyAnn, "m_btnModifyAnn");
            this.m_btnModifyAnn.Name = "m_btnModifyAnn";
            this.m_btnModifyAnn.UseVisualStyleBackColor = true;
            this.m_btnModifyAnn.Click += new System.EventHandler(this.m_btnModifyAnn_Click);
            // 
            // m_btnEditAnn
            // 
            resources.ApplyResources(this.m_btnEditAnn, "m_btnEditAnn");
            this.m_btnEditAnn.Name = "m_btnEditAnn";
            this.m_btnEditAnn.UseVisualStyleBackColor = true;
            this.m_btnEditAnn.Click += new System.EventHandler(this.m_btnEditAnn_Click);
            // 
            // m_previewStaticAnn
            // 
            this.m_previewStaticAnn.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.m_previewStaticAnn, "m_previewStaticAnn");
            this.m_previewStaticAnn.Name = "m_previewStaticAnn";
            // 
            // m_GroupBoxGraphical
            // 
            this.m_GroupBoxGraphical.Controls.Add(this.m_pictureBox);
            this.m_GroupBoxGraphical.Controls.Add(this.m_PreviewStatic);
            resources.ApplyResources(this.m_GroupBoxGraphical, "m_GroupBoxGraphical");
            this.m_GroupBoxGraphical.Name = "m_GroupBoxGraphical";
            this.m_GroupBoxGraphical.TabStop = false;
            // 
            // m_pictureBox
            // 
            resources.ApplyResources(this.m_pictureBox, "m_pictureBox");
            this.m_pictureBox.Name = "m_pictureBox";
            this.m_pictureBox.TabStop = false;
            // 
            // m_PreviewStatic
            // 
            this.m_PreviewStatic.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.m_PreviewStatic, "m_PreviewStatic");
            this.m_PreviewStatic.Name = "m_PreviewStatic";
            // 
            // m_groupBoxProperties
            // 
            resources.ApplyResources(this.m_groupBoxProperties, "m_groupBoxProperties");
            this.m_groupBoxProperties.Controls.Add(this.m_btnMapProperties);
            this.m_groupBoxProperties.Controls.Add(this.m_btnRemoveProperties);
            this.m_groupBoxProperties.Controls.Add(this.m_dataGridView);
            this.m_groupBoxProperties.Controls.Add(this.m_btnEditProperties);
            this.m_groupBoxProperties.Controls.Add(this.m_btnAddProperty);
            this.m_groupBoxProperties.Name = "m_groupBoxProperties";
            this.m_groupBoxProperties.TabStop = false;
            // 
            // m_btnMapProperties
            // 
            resources.ApplyResources(this.m_btnMapProperties, "m_btnMapProperties");
            this.m_btnMapProperties.Name = "m_btnMapProperties";
            this.m_btnMapProperties.UseVisualStyleBackColor = true;
            this.m_btnMapProperties.Click += new System.EventHandler(this.m_btnMapProperties_Click);
            // 
            // m_btnRemoveProperties
            // 
            resources.ApplyResources(this.m_btnRemoveProperties, "m_btnRemoveProperties");
            this.m_btnRemoveProperties.Name = "m_btnRemoveProperties";
            this.m_btnRemoveProperties.UseVisualStyleBackColor = true;
            this.m_btnRemoveProperties.Click += new System.EventHandler(this.m_btnRemoveProperties_Click);
            // 
            // m_dataGridView
            // 
            this.m_dataGridView.AllowUserToAddRows = false;
            this.m_dataGridView.AllowUserToDeleteRows = false;
            this.m_dataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.m_dataGridView, "m_dataGridView");
            this.m_dataGridView.BackgroundColor = System.Drawing.SystemColors.Control;
            this.m_dataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.PropertyNameColumn,
            this.PropertyDescColumn,
            this.PropertyDisplayNameColumn,
            this.PropertyValueColumn,
            this.PropertyTypeColumn,
            this.m_colAcquisition,
            this.ReadOnlyColumn,
            this.VisibleAreaColumn,
            this.VisibleObjectTypeColumn});
            this.m_dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.m_dataGridView.MultiSelect = false;
            this.m_dataGridView.Name = "m_dataGridView";
            this.m_dataGridView.RowHeadersVisible = false;
            this.m_dataGridView.RowTemplate.Height = 24;
            this.m_dataGridView.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridView_CellBeginEdit);
            this.m_dataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellEndEdit);
            this.m_dataGridView.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellEnter);
            this.m_dataGridView.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridView_CellValidating);
            this.m_dataGridView.CurrentCellChanged += new System.EventHandler(this.m_dataGridView_CurrentCellChanged);
            this.m_dataGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.m_dataGridView_DataError);
            this.m_dataGridView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_dataGridView_MouseDown);
            // 
            // PropertyNameColumn
            // 
            this.PropertyNameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.InactiveBorder;
            this.PropertyNameColumn.DefaultCellStyle = dataGridViewCellStyle1;
            this.PropertyNameColumn.FillWeight = 73.75438F;
            resources.ApplyResources(this.PropertyNameColumn, "PropertyNameColumn");
            this.PropertyNameColumn.Name = "PropertyNameColumn";
            this.PropertyNameColumn.ReadOnly = true;
            this.PropertyNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // PropertyDescColumn
            // 
            this.PropertyDescColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.PropertyDescColumn.FillWeight = 73.75438F;
            resources.ApplyResources(this.PropertyDescColumn, "PropertyDescColumn");
            this.PropertyDescColumn.Name = "PropertyDescColumn";
            this.PropertyDescColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // PropertyDisplayNameColumn
            // 
            this.PropertyDisplayNameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.PropertyDisplayNameColumn.FillWeight = 73.75438F;
            resources.ApplyResources(this.PropertyDisplayNameColumn, "PropertyDisplayNameColumn");
            this.PropertyDisplayNameColumn.Name = "PropertyDisplayNameColumn";
            this.PropertyDisplayNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // PropertyValueColumn
            // 
            this.PropertyValueColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.PropertyValueColumn.FillWeight = 73.75438F;
            resources.ApplyResources(this.PropertyValueColumn, "PropertyValueColumn");
            this.PropertyValueColumn.Name = "PropertyValueColumn";
            this.PropertyValueColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // PropertyTypeColumn
            // 
            this.PropertyTypeColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.InactiveBorder;
            this.PropertyTypeColumn.DefaultCellStyle = dataGridViewCellStyle2;
            this.PropertyTypeColumn.FillWeight = 73.75438F;
            resources.ApplyResources(this.PropertyTypeColumn, "PropertyTypeColumn");
            this.PropertyTypeColumn.Name = "PropertyTypeColumn";
            this.PropertyTypeColumn.ReadOnly = true;
            this.PropertyTypeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // m_colAcquisition
            // 
            this.m_colAcquisition.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.m_colAcquisition.FillWeight = 64.90387F;
            resources.ApplyResources(this.m_colAcquisition, "m_colAcquisition");
            this.m_colAcquisition.Name = "m_colAcquisition";
            this.m_colAcquisition.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ReadOnlyColumn
            // 
            this.ReadOnlyColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ReadOnlyColumn.FalseValue = "false";
            this.ReadOnlyColumn.FillWeight = 73.75438F;
            resources.ApplyResources(this.ReadOnlyColumn, "ReadOnlyColumn");
            this.ReadOnlyColumn.Name = "ReadOnlyColumn";
            this.ReadOnlyColumn.TrueValue = "true";
            // 
            // VisibleAreaColumn
            // 
            this.VisibleAreaColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.VisibleAreaColumn.FillWeight = 73.75438F;
            resources.ApplyResources(this.VisibleAreaColumn, "VisibleAreaColumn");
            this.VisibleAreaColumn.Name = "VisibleAreaColumn";
            this.VisibleAreaColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // VisibleObjectTypeColumn
            // 
            this.VisibleObjectTypeColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.VisibleObjectTypeColumn.FillWeight = 73.75438F;
            resources.ApplyResources(this.VisibleObjectTypeColumn, "VisibleObjectTypeColumn");
            this.VisibleObjectTypeColumn.Name = "VisibleObjectTypeColumn";
            this.VisibleObjectTypeColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // m_btnEditProperties
            // 
            resources.ApplyResources(this.m_btnEditProperties, "m_btnEditProperties");
            this.m_btnEditProperties.Name = "m_btnEditProperties";
            this.m_btnEditProperties.UseVisualStyleBackColor = true;
            this.m_btnEditProperties.Click += new System.EventHandler(this.m_btnEditProperties_Click);
            // 
            // m_btnAddProperty
            // 
            resources.ApplyResources(this.m_btnAddProperty, "m_btnAddProperty");
            this.m_btnAddProperty.Name = "m_btnAddProperty";
            this.m_btnAddProperty.UseVisualStyleBackColor = true;
            this.m_btnAddProperty.Click += new System.EventHandler(this.m_btnAddProperty_Click);
            // 
            // m_groupBoxTag
            // 
            resources.ApplyResources(this.m_groupBoxTag, "m_groupBoxTag");
            this.m_groupBoxTag.Controls.Add(this.m_btnDeleteTag);
            this.m_groupBoxTag.Controls.Add(this.m_btnModifyTag);
            this.m_groupBoxTag.Controls.Add(this.m_btnNewTag);
            this.m_groupBoxTag.Controls.Add(this.m_listBoxTag);
            this.m_groupBoxTag.Name = "m_groupBoxTag";
            this.m_groupBoxTag.TabStop = false;
            // 
            // m_btnDeleteTag
            // 
            resources.ApplyResources(this.m_btnDeleteTag, "m_btnDeleteTag");
            this.m_btnDeleteTag.Name = "m_btnDeleteTag";
            this.m_btnDeleteTag.Tag = "";
            this.m_btnDeleteTag.UseVisualStyleBackColor = true;
            this.m_btnDeleteTag.Click += new System.EventHandler(this.m_btnDeleteTag_Click);
            // 
            // m_btnModifyTag
            // 
            resources.ApplyResources(this.m_btnModifyTag, "m_btnModifyTag");
            this.m_btnModifyTag.Name = "m_btnModifyTag";
            this.m_btnModifyTag.Tag = "";
            this.m_btnModifyTag.UseVisualStyleBackColor = true;
            this.m_btnModifyTag.Click += new System.EventHandler(this.m_btnModifyTag_Click);
            // 
            // m_btnNewTag
            // 
            resources.ApplyResources(this.m_btnNewTag, "m_btnNewTag");
            this.m_btnNewTag.Name = "m_btnNewTag";
            this.m_btnNewTag.Tag = "";
            this.m_btnNewTag.UseVisualStyleBackColor = true;
            this.m_btnNewTag.Click += new System.EventHandler(this.m_btnNewTag_Click);
            // 
            // m_listBoxTag
            // 
            resources.ApplyResources(this.m_listBoxTag, "m_listBoxTag");
            this.m_listBoxTag.FormattingEnabled = true;
            this.m_listBoxTag.Name = "m_listBoxTag";
            this.m_listBoxTag.SelectedIndexChanged += new System.EventHandler(this.m_listBoxTag_SelectedIndexChanged);
            // 
            // m_contextMenu
            // 
            this.m_contextMenu.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.m_contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuAdd,
            this.MenuRemove,
            this.MenuEdit});
            this.m_contextMenu.Name = "m_contextMenu";
            this.m_contextMenu.ShowImageMargin = false;
            resources.ApplyResources(this.m_contextMenu, "m_contextMenu");
            // 
            // MenuAdd
            // 
            this.MenuAdd.Name = "MenuAdd";
            resources.ApplyResources(this.MenuAdd, "MenuAdd");
            this.MenuAdd.Click += new System.EventHandler(this.MenuAdd_Click);
            // 
            // MenuRemove
            // 
            this.MenuRemove.Name = "MenuRemove";
            resources.ApplyResources(this.MenuRemove, "MenuRemove");
            this.MenuRemove.Click += new System.EventHandler(this.MenuRemove_Click);
            // 
            // MenuEdit
            // 
            this.MenuEdit.Name = "MenuEdit";
            resources.ApplyResources(this.MenuEdit, "MenuEdit");
            this.MenuEdit.Click += new System.EventHandler(this.MenuEdit_Click);
            // 
            // m_contextMenuSelUnselect
            // 
            this.m_contextMenuSelUnselect.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.m_contextMenuSelUnselect.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectAllToolStripMenuItem,
            this.unselectAllToolStripMenuItem});
            this.m_contextMenuSelUnselect.Name = "m_contextMenuSelUnselect";
            this.m_contextMenuSelUnselect.ShowImageMargin = false;
            resources.ApplyResources(this.m_contextMenuSelUnselect, "m_contextMenuSelUnselect");
            // 
            // selectAllToolStripMenuItem
            // 
            this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
            resources.ApplyResources(this.selectAllToolStripMenuItem, "selectAllToolStripMenuItem");
            this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);
            // 
            // unselectAllToolStripMenuItem
            // 
            this.unselectAllToolStripMenuItem.Name = "unselectAllToolStripMenuItem";
            resources.ApplyResources(this.unselectAllToolStripMenuItem, "unselectAllToolStripMenuItem");
            this.unselectAllToolStripMenuItem.Click += new System.EventHandler(this.unselectAllToolStripMenuItem_Click);
            // 
            // Class3dPropertySettingsUserCtrl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_groupBox);
            this.Name = "Class3dPropertySettingsUserCtrl";
            this.Resize += new System.EventHandler(this.Class3dPropertySettingsUserCtrl_Resize);
            this.m_groupBox.ResumeLayout(false);
            this.m_groupBoxAnn.ResumeLayout(false);
            this.m_GroupBoxGraphical.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBox)).EndInit();
            this.m_groupBoxProperties.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_dataGridView)).EndInit();
            this.m_groupBoxTag.ResumeLayout(false);
            this.m_contextMenu.ResumeLayout(false);
            this.m_contextMenuSelUnselect.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox m_groupBox;
        private System.Windows.Forms.DataGridView m_dataGridView;
        private System.Windows.Forms.GroupBox m_GroupBoxGraphical;
        private System.Windows.Forms.Label m_PreviewStatic;
        private System.Windows.Forms.Button m_btnEditProperties;
        private System.Windows.Forms.Button m_btnAddProperty;
        private System.Windows.Forms.GroupBox m_groupBoxTag;
        private System.Windows.Forms.Button m_btnDeleteTag;
        private System.Windows.Forms.Button m_btnModifyTag;
        private System.Windows.Forms.Button m_btnNewTag;
        private System.Windows.Forms.ListBox m_listBoxTag;
        private System.Windows.Forms.GroupBox m_groupBoxProperties;
        private System.Windows.Forms.Button m_btnRemoveProperties;
        private System.Windows.Forms.ContextMenuStrip m_contextMenu;
        private System.Windows.Forms.ToolStripMenuItem MenuAdd;
        private System.Windows.Forms.ToolStripMenuItem MenuRemove;
        private System.Windows.Forms.ToolStripMenuItem MenuEdit;
        private System.Windows.Forms.PictureBox m_pictureBox;
        private System.Windows.Forms.ContextMenuStrip m_contextMenuSelUnselect;
        private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem unselectAllToolStripMenuItem;
        private System.Windows.Forms.DataGridViewTextBoxColumn PropertyNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn PropertyDescColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn PropertyDisplayNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn PropertyValueColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn PropertyTypeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn m_colAcquisition;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ReadOnlyColumn;
        private Autodesk.ProcessPower.PnPCommonUIMgdCs.DataGridViewDisableCheckBoxColumn VisibleAreaColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn VisibleObjectTypeColumn;
        private System.Windows.Forms.GroupBox m_groupBoxAnn;
        private System.Windows.Forms.Button m_btnRemoveAnn;
        private System.Windows.Forms.ComboBox m_comboBoxAnn;
        private System.Windows.Forms.Button m_btnAddAnn;
        private System.Windows.Forms.Button m_btnModifyAnn;
        private System.Windows.Forms.Button m_btnEditAnn;
        private System.Windows.Forms.Label m_previewStaticAnn;
        private System.Windows.Forms.Button m_btnMapProperties;
    }
}

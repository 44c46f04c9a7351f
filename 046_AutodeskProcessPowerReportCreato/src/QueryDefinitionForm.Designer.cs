namespace Autodesk.ProcessPower.ReportCreator
{
    partial class QueryDefinitionForm
    {
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueryDefinitionForm));
            this.m_mainDBufferedSplitContainer = new System.Windows.Forms.SplitContainer();
            this.m_classDefinitionsTreeView = new System.Windows.Forms.TreeView();
            this.m_addRemovePanel = new System.Windows.Forms.FlowLayoutPanel();
            this.m_addClassBtn = new System.Windows.Forms.Button();
            this.m_removeClassBtn = new System.Windows.Forms.Button();
            this.m_availableClassesLbl = new System.Windows.Forms.Label();
            this.m_secDBufferedSplitContainer = new System.Windows.Forms.SplitContainer();
            this.m_downBtn = new System.Windows.Forms.Button();
            this.m_includedClassesLbl = new System.Windows.Forms.Label();
            this.m_upBtn = new System.Windows.Forms.Button();
            this.m_includedClassesList = new System.Windows.Forms.ListView();
            this.m_classNameColumn = new System.Windows.Forms.ColumnHeader();
            this.m_filtersColumn = new System.Windows.Forms.ColumnHeader();
            this.m_orderColumn = new System.Windows.Forms.ColumnHeader();
            this.m_propertyUpBtn = new System.Windows.Forms.Button();
            this.m_propertyDownBtn = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.m_executeQueryBtn = new System.Windows.Forms.Button();
            this.m_propertiesGridView = new System.Windows.Forms.DataGridView();
            this.m_filterExamplesTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_examples2Lbl = new System.Windows.Forms.Label();
            this.m_operatorsDescription2Lbl = new System.Windows.Forms.Label();
            this.m_operators1Lbl = new System.Windows.Forms.Label();
            this.m_examples1Lbl = new System.Windows.Forms.Label();
            this.m_operatorsDescription1Lbl = new System.Windows.Forms.Label();
            this.m_operators2Lbl = new System.Windows.Forms.Label();
            this.m_helpLbl = new System.Windows.Forms.Label();
            this.m_showHideBtn = new System.Windows.Forms.Button();
            this.m_queryTypeLbl = new System.Windows.Forms.Label();
            this.m_queryTypePanel = new System.Windows.Forms.Panel();
            this.m_plant3DRadioBtn = new System.Windows.Forms.RadioButton();
            this.m_drawingsRadioBtn = new System.Windows.Forms.RadioButton();
            this.m_pidClassesRadioBtn = new System.Windows.Forms.RadioButton();
            this.m_cancelBtn = new System.Windows.Forms.Button();
            this.m_okBtn = new System.Windows.Forms.Button();
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_mainDBufferedTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_okCancelBtnsPanel = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.panel2 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.m_mainDBufferedSplitContainer)).BeginInit();
            this.m_mainDBufferedSplitContainer.Panel1.SuspendLayout();
            this.m_mainDBufferedSplitContainer.Panel2.SuspendLayout();
            this.m_mainDBufferedSplitContainer.SuspendLayout();
            this.m_addRemovePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_secDBufferedSplitContainer)).BeginInit();
            this.m_secDBufferedSplitContainer.Panel1.SuspendLayout();
            this.m_secDBufferedSplitContainer.Panel2.SuspendLayout();
            this.m_secDBufferedSplitContainer.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_propertiesGridView)).BeginInit();
            this.m_filterExamplesTableLayoutPanel.SuspendLayout();
            this.m_queryTypePanel.SuspendLayout();
            this.m_mainDBufferedTableLayoutPanel.SuspendLayout();
            this.m_okCancelBtnsPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_mainDBufferedSplitContainer
            // 
            this.m_mainDBufferedSplitContainer.BackColor = System.Drawing.Color.Transparent;
            this.m_mainDBufferedTableLayoutPanel.SetColumnSpan(this.m_mainDBufferedSplitContainer, 2);
            resources.ApplyResources(this.m_mainDBufferedSplitContainer, "m_mainDBufferedSplitContainer");
            this.m_mainDBufferedSplitContainer.Name = "m_mainDBufferedSplitContainer";
            // 
            // m_mainDBufferedSplitContainer.Panel1
            // 
            this.m_mainDBufferedSplitContainer.Panel1.Controls.Add(this.m_classDefinitionsTreeView);
            this.m_mainDBufferedSplitContainer.Panel1.Controls.Add(this.m_addRemovePanel);
            this.m_mainDBufferedSplitContainer.Panel1.Controls.Add(this.m_availableClassesLbl);
            resources.ApplyResources(this.m_mainDBufferedSplitContainer.Panel1, "m_mainDBufferedSplitContainer.Panel1");
            // 
            // m_mainDBufferedSplitContainer.Panel2
            // 
            this.m_mainDBufferedSplitContainer.Panel2.Controls.Add(this.m_secDBufferedSplitContainer);
            // 
            // m_classDefinitionsTreeView
            // 
            resources.ApplyResources(this.m_classDefinitionsTreeView, "m_classDefinitionsTreeView");
            this.m_classDefinitionsTreeView.HideSelection = false;
            this.m_classDefinitionsTreeView.Name = "m_classDefinitionsTreeView";
            this.m_classDefinitionsTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.OnClassDefinitionsTreeView_AfterSelect);
            // 
            // m_addRemovePanel
            // 
            this.m_addRemovePanel.Controls.Add(this.m_addClassBtn);
            this.m_addRemovePanel.Controls.Add(this.m_removeClassBtn);
            resources.ApplyResources(this.m_addRemovePanel, "m_addRemovePanel");
            this.m_addRemovePanel.Name = "m_addRemovePanel";
            // 
            // m_addClassBtn
            // 
            resources.ApplyResources(this.m_addClassBtn, "m_addClassBtn");
            this.m_addClassBtn.Name = "m_addClassBtn";
            this.m_addClassBtn.UseVisualStyleBackColor = true;
            this.m_addClassBtn.Click += new System.EventHandler(this.OnAddBtn_Click);
            // 
            // m_removeClassBtn
            // 
            resources.ApplyResources(this.m_removeClassBtn, "m_removeClassBtn");
            this.m_removeClassBtn.Name = "m_removeClassBtn";
            this.m_removeClassBtn.UseVisualStyleBackColor = true;
            this.m_removeClassBtn.Click += new System.EventHandler(this.OnRemoveBtn_Click);
            // 
            // m_availableClassesLbl
            // 
            resources.ApplyResources(this.m_availableClassesLbl, "m_availableClassesLbl");
            this.m_availableClassesLbl.BackColor = System.Drawing.Color.Transparent;
            this.m_availableClassesLbl.Name = "m_availableClassesLbl";
            // 
            // m_secDBufferedSplitContainer
            // 
            resources.ApplyResources(this.m_secDBufferedSplitContainer, "m_secDBufferedSplitContainer");
            this.m_secDBufferedSplitContainer.Name = "m_secDBufferedSplitContainer";
            // 
            // m_secDBufferedSplitContainer.Panel1
            // 
            this.m_secDBufferedSplitContainer.Panel1.Controls.Add(this.tableLayoutPanel2);
            resources.ApplyResources(this.m_secDBufferedSplitContainer.Panel1, "m_secDBufferedSplitContainer.Panel1");
            // 
            // m_secDBufferedSplitContainer.Panel2
            // 
            this.m_secDBufferedSplitContainer.Panel2.Controls.Add(this.tableLayoutPanel1);
            // 
            // m_downBtn
            // 
            resources.ApplyResources(this.m_downBtn, "m_downBtn");
            this.m_downBtn.FlatAppearance.BorderSize = 0;
            this.m_downBtn.Name = "m_downBtn";
            this.m_downBtn.UseVisualStyleBackColor = true;
            this.m_downBtn.EnabledChanged += new System.EventHandler(this.OnDownBtn_EnabledChanged);
            this.m_downBtn.Click += new System.EventHandler(this.OnDownBtn_Click);
            // 
            // m_includedClassesLbl
            // 
            resources.ApplyResources(this.m_includedClassesLbl, "m_includedClassesLbl");
            this.m_includedClassesLbl.BackColor = System.Drawing.Color.Transparent;
            this.m_includedClassesLbl.Name = "m_includedClassesLbl";
            // 
            // m_upBtn
            // 
            resources.ApplyResources(this.m_upBtn, "m_upBtn");
            this.m_upBtn.FlatAppearance.BorderSize = 0;
            this.m_upBtn.Name = "m_upBtn";
            this.m_upBtn.UseVisualStyleBackColor = true;
            this.m_upBtn.EnabledChanged += new System.EventHandler(this.OnUpBtn_EnabledChanged);
            this.m_upBtn.Click += new System.EventHandler(this.OnUpBtn_Click);
            // 
            // m_includedClassesList
            // 
            this.m_includedClassesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_classNameColumn,
            this.m_filtersColumn,
            this.m_orderColumn});
            resources.ApplyResources(this.m_includedClassesList, "m_includedClassesList");
            this.m_includedClassesList.FullRowSelect = true;
            this.m_includedClassesList.GridLines = true;
            this.m_includedClassesList.HideSelection = false;
            this.m_includedClassesList.MultiSelect = false;
            this.m_includedClassesList.Name = "m_includedClassesList";
            this.m_includedClassesList.ShowItemToolTips = true;
            this.m_includedClassesList.UseCompatibleStateImageBehavior = false;
            this.m_includedClassesList.View = System.Windows.Forms.View.Details;
            this.m_includedClassesList.SelectedIndexChanged += new System.EventHandler(this.OnIncludedClassesList_SelectedIndexChanged);
            // 
            // m_classNameColumn
            // 
            resources.ApplyResources(this.m_classNameColumn, "m_classNameColumn");
            // 
            // m_filtersColumn
            // 
            resources.ApplyResources(this.m_filtersColumn, "m_filtersColumn");
            // 
            // m_orderColumn
            // 
            resources.ApplyResources(this.m_orderColumn, "m_orderColumn");
            // 
            // m_propertyUpBtn
            // 
            resources.ApplyResources(this.m_propertyUpBtn, "m_propertyUpBtn");
            this.m_propertyUpBtn.FlatAppearance.BorderSize = 0;
            this.m_propertyUpBtn.Name = "m_propertyUpBtn";
            this.m_propertyUpBtn.UseVisualStyleBackColor = true;
            this.m_propertyUpBtn.Click += new System.EventHandler(this.OnPropertyUpBtn_Click);
            // 
            // m_propertyDownBtn
            // 
            resources.ApplyResources(this.m_propertyDownBtn, "m_propertyDownBtn");
            this.m_propertyDownBtn.FlatAppearance.BorderSize = 0;
            this.m_propertyDownBtn.Name = "m_propertyDownBtn";
            this.m_propertyDownBtn.UseVisualStyleBackColor = true;
            this.m_propertyDownBtn.Click += new System.EventHandler(this.OnPropertyDownBtn_Click);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.m_executeQueryBtn, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.m_propertiesGridView, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // m_executeQueryBtn
            // 
            resources.ApplyResources(this.m_executeQueryBtn, "m_executeQueryBtn");
            this.m_executeQueryBtn.Name = "m_executeQueryBtn";
            this.m_executeQueryBtn.UseVisualStyleBackColor = true;
            this.m_executeQueryBtn.Click += new System.EventHandler(this.OnExecuteQueryBtn_Click);
            // 
            // m_propertiesGridView
            // 
            this.m_propertiesGridView.AllowUserToAddRows = false;
            this.m_propertiesGridView.AllowUserToDeleteRows = false;
            this.m_propertiesGridView.AllowUserToResizeRows = false;
            this.m_propertiesGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.m_propertiesGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.m_propertiesGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.m_propertiesGridView.DefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.m_propertiesGridView, "m_propertiesGridView");
            this.m_propertiesGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.m_propertiesGridView.GridColor = System.Drawing.SystemColors.Control;
            this.m_propertiesGridView.MultiSelect = false;
            this.m_propertiesGridView.Name = "m_propertiesGridView";
            this.m_propertiesGridView.RowHeadersVisible = false;
            this.m_propertiesGridView.RowTemplate.DefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.m_propertiesGridView.RowTemplate.DefaultCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_propertiesGridView.RowTemplate.DefaultCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.m_propertiesGridView.RowTemplate.Height = 18;
            this.m_propertiesGridView.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.m_propertiesGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.m_propertiesGridView.ShowRowErrors = false;
            this.m_propertiesGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnPropertiesGridView_CellDoubleClick);
            this.m_propertiesGridView.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.OnPropertiesGridView_CellValidating);
            this.m_propertiesGridView.SelectionChanged += new System.EventHandler(this.OnPropertiesGridView_SelectionChanged);
            // 
            // m_filterExamplesTableLayoutPanel
            // 
            resources.ApplyResources(this.m_filterExamplesTableLayoutPanel, "m_filterExamplesTableLayoutPanel");
            this.m_filterExamplesTableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_mainDBufferedTableLayoutPanel.SetColumnSpan(this.m_filterExamplesTableLayoutPanel, 2);
            this.m_filterExamplesTableLayoutPanel.Controls.Add(this.m_examples2Lbl, 6, 0);
            this.m_filterExamplesTableLayoutPanel.Controls.Add(this.m_operatorsDescription2Lbl, 5, 0);
            this.m_filterExamplesTableLayoutPanel.Controls.Add(this.m_operators1Lbl, 0, 0);
            this.m_filterExamplesTableLayoutPanel.Controls.Add(this.m_examples1Lbl, 2, 0);
            this.m_filterExamplesTableLayoutPanel.Controls.Add(this.m_operatorsDescription1Lbl, 1, 0);
            this.m_filterExamplesTableLayoutPanel.Controls.Add(this.m_operators2Lbl, 4, 0);
            this.m_filterExamplesTableLayoutPanel.Controls.Add(this.m_helpLbl, 4, 1);
            this.m_filterExamplesTableLayoutPanel.Name = "m_filterExamplesTableLayoutPanel";
            // 
            // m_examples2Lbl
            // 
            resources.ApplyResources(this.m_examples2Lbl, "m_examples2Lbl");
            this.m_examples2Lbl.Name = "m_examples2Lbl";
            // 
            // m_operatorsDescription2Lbl
            // 
            resources.ApplyResources(this.m_operatorsDescription2Lbl, "m_operatorsDescription2Lbl");
            this.m_operatorsDescription2Lbl.Name = "m_operatorsDescription2Lbl";
            // 
            // m_operators1Lbl
            // 
            resources.ApplyResources(this.m_operators1Lbl, "m_operators1Lbl");
            this.m_operators1Lbl.Name = "m_operators1Lbl";
            this.m_filterExamplesTableLayoutPanel.SetRowSpan(this.m_operators1Lbl, 2);
            // 
            // m_examples1Lbl
            // 
            resources.ApplyResources(this.m_examples1Lbl, "m_examples1Lbl");
            this.m_examples1Lbl.Name = "m_examples1Lbl";
            this.m_filterExamplesTableLayoutPanel.SetRowSpan(this.m_examples1Lbl, 2);
            // 
            // m_operatorsDescription1Lbl
            // 
            resources.ApplyResources(this.m_operatorsDescription1Lbl, "m_operatorsDescription1Lbl");
            this.m_operatorsDescription1Lbl.Name = "m_operatorsDescription1Lbl";
            this.m_filterExamplesTableLayoutPanel.SetRowSpan(this.m_operatorsDescription1Lbl, 2);
            // 
            // m_operators2Lbl
            // 
            resources.ApplyResources(this.m_operators2Lbl, "m_operators2Lbl");
            this.m_operators2Lbl.Name = "m_operators2Lbl";
            // 
            // m_helpLbl
            // 
            resources.ApplyResources(this.m_helpLbl, "m_helpLbl");
            this.m_filterExamplesTableLayoutPanel.SetColumnSpan(this.m_helpLbl, 3);
            this.m_helpLbl.Name = "m_helpLbl";
            // 
            // m_showHideBtn
            // 
            resources.ApplyResources(this.m_showHideBtn, "m_showHideBtn");
            this.m_mainDBufferedTableLayoutPanel.SetColumnSpan(this.m_showHideBtn, 2);
            this.m_showHideBtn.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.m_showHideBtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.DarkOrange;
            this.m_showHideBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.NavajoWhite;
            this.m_showHideBtn.ForeColor = System.Drawing.SystemColors.ControlText;
            this.m_showHideBtn.Name = "m_showHideBtn";
            this.m_showHideBtn.UseVisualStyleBackColor = true;
            this.m_showHideBtn.Click += new System.EventHandler(this.OnShowHideBtn_Click);
            // 
            // m_queryTypeLbl
            // 
            resources.ApplyResources(this.m_queryTypeLbl, "m_queryTypeLbl");
            this.m_queryTypeLbl.BackColor = System.Drawing.Color.Transparent;
            this.m_queryTypeLbl.Name = "m_queryTypeLbl";
            // 
            // m_queryTypePanel
            // 
            resources.ApplyResources(this.m_queryTypePanel, "m_queryTypePanel");
            this.m_queryTypePanel.BackColor = System.Drawing.Color.Transparent;
            this.m_queryTypePanel.Controls.Add(this.m_plant3DRadioBtn);
            this.m_queryTypePanel.Controls.Add(this.m_drawingsRadioBtn);
            this.m_queryTypePanel.Controls.Add(this.m_pidClassesRadioBtn);
            this.m_queryTypePanel.Name = "m_queryTypePanel";
            // 
            // m_plant3DRadioBtn
            // 
            resources.ApplyResources(this.m_plant3DRadioBtn, "m_plant3DRadioBtn");
            this.m_plant3DRadioBtn.Name = "m_plant3DRadioBtn";
            this.m_plant3DRadioBtn.TabStop = true;
            this.m_plant3DRadioBtn.UseVisualStyleBackColor = true;
            this.m_plant3DRadioBtn.CheckedChanged += new System.EventHandler(this.OnPlant3DRadioBtn_CheckedChanged);
            // 
            // m_drawingsRadioBtn
            // 
            resources.ApplyResources(this.m_drawingsRadioBtn, "m_drawingsRadioBtn");
            this.m_drawingsRadioBtn.Name = "m_drawingsRadioBtn";
            this.m_drawingsRadioBtn.UseVisualStyleBackColor = true;
            this.m_drawingsRadioBtn.CheckedChanged += new System.EventHandler(this.OnDrawingsRadioBtn_CheckedChanged);
            // 
            // m_pidClassesRadioBtn
            // 
            resources.ApplyResources(this.m_pidClassesRadioBtn, "m_pidClassesRadioBtn");
            this.m_pidClassesRadioBtn.Checked = true;
            this.m_pidClassesRadioBtn.Name = "m_pidClassesRadioBtn";
            this.m_pidClassesRadioBtn.TabStop = true;
            this.m_pidClassesRadioBtn.UseVisualStyleBackColor = true;
            this.m_pidClassesRadioBtn.CheckedChanged += new System.EventHandler(this.OnPIDClassesRadioBtn_CheckedChanged);
            // 
            // m_cancelBtn
            // 
            resources.ApplyResources(this.m_cancelBtn, "m_cancelBtn");
            this.m_cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelBtn.Name = "m_cancelBtn";
            this.m_cancelBtn.UseVisualStyleBackColor = true;
            this.m_cancelBtn.Click += new System.EventHandler(this.OnCancelBtn_Click);
            // 
            // m_okBtn
            // 
            resources.ApplyResources(this.m_okBtn, "m_okBtn");
            this.m_okBtn.Name = "m_okBtn";
            this.m_okBtn.UseVisualStyleBackColor = true;
            this.m_okBtn.Click += new System.EventHandler(this.OnOkBtn_Click);
            // 
            // m_mainDBufferedTableLayoutPanel
            // 
            resources.ApplyResources(this.m_mainDBufferedTableLayoutPanel, "m_mainDBufferedTableLayoutPanel");
            this.m_mainDBufferedTableLayoutPanel.Controls.Add(this.m_filterExamplesTableLayoutPanel, 0, 3);
            this.m_mainDBufferedTableLayoutPanel.Controls.Add(this.m_mainDBufferedSplitContainer, 0, 1);
            this.m_mainDBufferedTableLayoutPanel.Controls.Add(this.m_queryTypePanel, 1, 0);
            this.m_mainDBufferedTableLayoutPanel.Controls.Add(this.m_showHideBtn, 0, 2);
            this.m_mainDBufferedTableLayoutPanel.Controls.Add(this.m_okCancelBtnsPanel, 1, 4);
            this.m_mainDBufferedTableLayoutPanel.Controls.Add(this.m_queryTypeLbl, 0, 0);
            this.m_mainDBufferedTableLayoutPanel.Name = "m_mainDBufferedTableLayoutPanel";
            // 
            // m_okCancelBtnsPanel
            // 
            this.m_okCancelBtnsPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_okCancelBtnsPanel.Controls.Add(this.m_cancelBtn);
            this.m_okCancelBtnsPanel.Controls.Add(this.m_okBtn);
            resources.ApplyResources(this.m_okCancelBtnsPanel, "m_okCancelBtnsPanel");
            this.m_okCancelBtnsPanel.Name = "m_okCancelBtnsPanel";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.m_propertyUpBtn);
            this.panel1.Controls.Add(this.m_propertyDownBtn);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.panel2, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.m_includedClassesList, 0, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.m_includedClassesLbl);
            this.panel2.Controls.Add(this.m_downBtn);
            this.panel2.Controls.Add(this.m_upBtn);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // QueryDefinitionForm
            // 
            this.AcceptButton = this.m_okBtn;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cancelBtn;
            this.Controls.Add(this.m_mainDBufferedTableLayoutPanel);
            this.DoubleBuffered = true;
            this.MinimizeBox = false;
            this.Name = QueryDefinitionFormAlias;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnQueryDefinitionForm_FormClosing);
            this.Load += new System.EventHandler(this.OnQueryDefinitionForm_Load);
            this.m_mainDBufferedSplitContainer.Panel1.ResumeLayout(false);
            this.m_mainDBufferedSplitContainer.Panel1.PerformLayout();
            this.m_mainDBufferedSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_mainDBufferedSplitContainer)).EndInit();
            this.m_mainDBufferedSplitContainer.ResumeLayout(false);
            this.m_addRemovePanel.ResumeLayout(false);
            this.m_secDBufferedSplitContainer.Panel1.ResumeLayout(false);
            this.m_secDBufferedSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_secDBufferedSplitContainer)).EndInit();
            this.m_secDBufferedSplitContainer.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_propertiesGridView)).EndInit();
            this.m_filterExamplesTableLayoutPanel.ResumeLayout(false);
            this.m_filterExamplesTableLayoutPanel.PerformLayout();
            this.m_queryTypePanel.ResumeLayout(false);
            this.m_queryTypePanel.PerformLayout();
            this.m_mainDBufferedTableLayoutPanel.ResumeLayout(false);
            this.m_mainDBufferedTableLayoutPanel.PerformLayout();
            this.m_okCancelBtnsPanel.ResumeLayout(false);
            this.m_okCancelBtnsPanel.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label m_examples1Lbl;
        private System.Windows.Forms.TreeView m_classDefinitionsTreeView;
        private System.Windows.Forms.ListView m_includedClassesList;
        private System.Windows.Forms.Label m_availableClassesLbl;
        private System.Windows.Forms.Label m_includedClassesLbl;
        private System.Windows.Forms.Button m_upBtn;
        private System.Windows.Forms.Button m_downBtn;
        private System.Windows.Forms.Button m_addClassBtn;
        private System.Windows.Forms.Button m_removeClassBtn;
        private System.Windows.Forms.ColumnHeader m_classNameColumn;
        private System.Windows.Forms.ColumnHeader m_filtersColumn;
        private System.Windows.Forms.Button m_okBtn;
        private System.Windows.Forms.ColumnHeader m_orderColumn;
        private System.Windows.Forms.Button m_cancelBtn;
        private System.Windows.Forms.RadioButton m_pidClassesRadioBtn;
        private System.Windows.Forms.RadioButton m_drawingsRadioBtn;
        private System.Windows.Forms.Label m_queryTypeLbl;
        private System.Windows.Forms.Panel m_queryTypePanel;
        private System.Windows.Forms.ToolTip m_toolTip;
        private System.Windows.Forms.DataGridView m_propertiesGridView;
        private System.Windows.Forms.TableLayoutPanel m_filterExamplesTableLayoutPanel;
        private System.Windows.Forms.Button m_showHideBtn;
        private System.Windows.Forms.Label m_operators1Lbl;
        private System.Windows.Forms.Label m_operatorsDescription1Lbl;
        private System.Windows.Forms.Label m_operators2Lbl;
        private System.Windows.Forms.Label m_operatorsDescription2Lbl;
        private System.Windows.Forms.Label m_examples2Lbl;
        private System.Windows.Forms.Label m_helpLbl;
        private System.Windows.Forms.Button m_executeQueryBtn;
        private System.Windows.Forms.SplitContainer m_mainDBufferedSplitContainer;
        private System.Windows.Forms.SplitContainer m_secDBufferedSplitContainer;
        private System.Windows.Forms.TableLayoutPanel m_mainDBufferedTableLayoutPanel;
        private System.Windows.Forms.Panel m_okCancelBtnsPanel;
        private System.Windows.Forms.RadioButton m_plant3DRadioBtn;
        private System.Windows.Forms.FlowLayoutPanel m_addRemovePanel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button m_propertyUpBtn;
        private System.Windows.Forms.Button m_propertyDownBtn;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Panel panel2;
    }
}

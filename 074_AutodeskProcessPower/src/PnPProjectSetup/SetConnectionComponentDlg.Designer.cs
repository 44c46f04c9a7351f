namespace Autodesk.ProcessPower.PnPProjectSetup
{
    partial class SetConnectionComponentDlg
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetConnectionComponentDlg));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.label2 = new System.Windows.Forms.Label();
            this.treeviewObjDef = new System.Windows.Forms.TreeView();
            this.dgviewProps = new System.Windows.Forms.DataGridView();
            this.cRequired = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.cProperty = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cMatchesTo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.label3 = new System.Windows.Forms.Label();
            this.btnHelp = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.lblComplexJointName = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgviewProps)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.label2);
            this.splitContainer1.Panel1.Controls.Add(this.treeviewObjDef);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.dgviewProps);
            this.splitContainer1.Panel2.Controls.Add(this.label3);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // treeviewObjDef
            // 
            resources.ApplyResources(this.treeviewObjDef, "treeviewObjDef");
            this.treeviewObjDef.HideSelection = false;
            this.treeviewObjDef.Name = "treeviewObjDef";
            this.treeviewObjDef.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeviewObjDef_BeforeSelect);
            this.treeviewObjDef.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeviewObjDef_AfterSelect);
            // 
            // dgviewProps
            // 
            this.dgviewProps.AllowUserToAddRows = false;
            this.dgviewProps.AllowUserToDeleteRows = false;
            this.dgviewProps.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dgviewProps, "dgviewProps");
            this.dgviewProps.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dgviewProps.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgviewProps.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.cRequired,
            this.cProperty,
            this.cMatchesTo});
            this.dgviewProps.MultiSelect = false;
            this.dgviewProps.Name = "dgviewProps";
            this.dgviewProps.RowHeadersVisible = false;
            this.dgviewProps.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgviewProps.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgviewProps_CellContentClick);
            this.dgviewProps.CellContentDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgviewProps_CellContentDoubleClick);
            this.dgviewProps.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgviewProps_CellEndEdit);
            this.dgviewProps.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dgviewProps_CellPainting);
            this.dgviewProps.CurrentCellChanged += new System.EventHandler(this.dgviewProps_CurrentCellChanged);
            // 
            // cRequired
            // 
            this.cRequired.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.cRequired.FalseValue = "0";
            this.cRequired.FillWeight = 50F;
            this.cRequired.Frozen = true;
            resources.ApplyResources(this.cRequired, "cRequired");
            this.cRequired.Name = "cRequired";
            this.cRequired.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.cRequired.TrueValue = "1";
            // 
            // cProperty
            // 
            this.cProperty.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.cProperty, "cProperty");
            this.cProperty.Name = "cProperty";
            this.cProperty.ReadOnly = true;
            this.cProperty.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // cMatchesTo
            // 
            this.cMatchesTo.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.cMatchesTo.FillWeight = 200F;
            resources.ApplyResources(this.cMatchesTo, "cMatchesTo");
            this.cMatchesTo.Name = "cMatchesTo";
            this.cMatchesTo.ReadOnly = true;
            this.cMatchesTo.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lblComplexJointName
            // 
            resources.ApplyResources(this.lblComplexJointName, "lblComplexJointName");
            this.lblComplexJointName.Name = "lblComplexJointName";
            // 
            // SetConnectionComponentDlg
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.lblComplexJointName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.DoubleBuffered = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetConnectionComponentDlg";
            this.ShowInTaskbar = false;
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.SetConnectionComponentDlg_HelpRequested);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgviewProps)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TreeView treeviewObjDef;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.DataGridView dgviewProps;
        private System.Windows.Forms.DataGridViewCheckBoxColumn cRequired;
        private System.Windows.Forms.DataGridViewTextBoxColumn cProperty;
        private System.Windows.Forms.DataGridViewTextBoxColumn cMatchesTo;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblComplexJointName;
        private System.Windows.Forms.Label label3;
    }
}

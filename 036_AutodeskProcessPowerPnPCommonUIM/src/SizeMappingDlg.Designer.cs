using PNPINTEROPMAP = Autodesk.ProcessPower.Interop.PnPInteropMapping;
using PNPPROJECTMGR = Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    partial class SizeMappingDlg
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SizeMappingDlg));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.RadioBtn_Imperial = new System.Windows.Forms.RadioButton();
            this.RadioBtn_Metric = new System.Windows.Forms.RadioButton();
            this.Btn_OK = new System.Windows.Forms.Button();
            this.Btn_Cancel = new System.Windows.Forms.Button();
            this.Btn_Help = new System.Windows.Forms.Button();
            this.DataGridView_SizeMapping = new System.Windows.Forms.DataGridView();
            this.Column_PnIDSize = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_3DSize = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Btn_AddRow = new System.Windows.Forms.Button();
            this.Btn_DeleteRow = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.DataGridView_SizeMapping)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // RadioBtn_Imperial
            // 
            resources.ApplyResources(this.RadioBtn_Imperial, "RadioBtn_Imperial");
            this.RadioBtn_Imperial.Name = "RadioBtn_Imperial";
            this.RadioBtn_Imperial.UseVisualStyleBackColor = true;
            // 
            // RadioBtn_Metric
            // 
            resources.ApplyResources(this.RadioBtn_Metric, "RadioBtn_Metric");
            this.RadioBtn_Metric.Name = "RadioBtn_Metric";
            this.RadioBtn_Metric.UseVisualStyleBackColor = true;
            this.RadioBtn_Metric.CheckedChanged += new System.EventHandler(this.RadioBtn_Metric_CheckedChanged);
            // 
            // Btn_OK
            // 
            resources.ApplyResources(this.Btn_OK, "Btn_OK");
            this.Btn_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Btn_OK.Name = "Btn_OK";
            this.Btn_OK.UseVisualStyleBackColor = true;
            this.Btn_OK.Click += new System.EventHandler(this.Btn_OK_Click);
            // 
            // Btn_Cancel
            // 
            resources.ApplyResources(this.Btn_Cancel, "Btn_Cancel");
            this.Btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Btn_Cancel.Name = "Btn_Cancel";
            this.Btn_Cancel.UseVisualStyleBackColor = true;
            this.Btn_Cancel.Click += new System.EventHandler(this.Btn_Cancel_Click);
            // 
            // Btn_Help
            // 
            resources.ApplyResources(this.Btn_Help, "Btn_Help");
            this.Btn_Help.Name = "Btn_Help";
            this.Btn_Help.UseVisualStyleBackColor = true;
            this.Btn_Help.Click += new System.EventHandler(this.Btn_Help_Click);
            // 
            // DataGridView_SizeMapping
            // 
            resources.ApplyResources(this.DataGridView_SizeMapping, "DataGridView_SizeMapping");
            this.DataGridView_SizeMapping.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DataGridView_SizeMapping.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column_PnIDSize,
            this.Column_3DSize});
            this.DataGridView_SizeMapping.Name = "DataGridView_SizeMapping";
            this.DataGridView_SizeMapping.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_SizeMapping_CellEnter);
            this.DataGridView_SizeMapping.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.DataGridView_SizeMapping_CellValidating);
            this.DataGridView_SizeMapping.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_SizeMapping_CellValueChanged);
            this.DataGridView_SizeMapping.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_SizeMapping_ColumnHeaderMouseClick);
            this.DataGridView_SizeMapping.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.DataGridView_SizeMapping_EditingControlShowing);
            this.DataGridView_SizeMapping.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_SizeMapping_RowEnter);
            // 
            // Column_PnIDSize
            // 
            resources.ApplyResources(this.Column_PnIDSize, "Column_PnIDSize");
            this.Column_PnIDSize.Name = "Column_PnIDSize";
            // 
            // Column_3DSize
            // 
            resources.ApplyResources(this.Column_3DSize, "Column_3DSize");
            this.Column_3DSize.Name = "Column_3DSize";
            // 
            // Btn_AddRow
            // 
            resources.ApplyResources(this.Btn_AddRow, "Btn_AddRow");
            this.Btn_AddRow.Name = "Btn_AddRow";
            this.Btn_AddRow.UseVisualStyleBackColor = true;
            this.Btn_AddRow.Click += new System.EventHandler(this.Btn_AddRow_Click);
            // 
            // Btn_DeleteRow
            // 
            resources.ApplyResources(this.Btn_DeleteRow, "Btn_DeleteRow");
            this.Btn_DeleteRow.Name = "Btn_DeleteRow";
            this.Btn_DeleteRow.UseVisualStyleBackColor = true;
            this.Btn_DeleteRow.Click += new System.EventHandler(this.Btn_DeleteRow_Click);
            // 
            // SizeMappingDlg
            // 
            this.AcceptButton = this.Btn_OK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Btn_Cancel;
            this.Controls.Add(this.Btn_DeleteRow);
            this.Controls.Add(this.Btn_AddRow);
            this.Controls.Add(this.DataGridView_SizeMapping);
            this.Controls.Add(this.Btn_Help);
            this.Controls.Add(this.Btn_Cancel);
            this.Controls.Add(this.Btn_OK);
            this.Controls.Add(this.RadioBtn_Metric);
            this.Controls.Add(this.RadioBtn_Imperial);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SizeMappingDlg";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SizeMappingDlg_FormClosing);
            this.Load += new System.EventHandler(this.SizeMappingDlg_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.SizeMappingDlg_HelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.DataGridView_SizeMapping)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RadioButton RadioBtn_Imperial;
        private System.Windows.Forms.RadioButton RadioBtn_Metric;
        private System.Windows.Forms.Button Btn_OK;
        private System.Windows.Forms.Button Btn_Cancel;
        private System.Windows.Forms.Button Btn_Help;
        private System.Windows.Forms.DataGridView DataGridView_SizeMapping;
        private System.Windows.Forms.Button Btn_AddRow;
        private System.Windows.Forms.Button Btn_DeleteRow;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_PnIDSize;
        private System.Windows.Forms.DataGridViewComboBoxColumn Column_3DSize;
    }
}

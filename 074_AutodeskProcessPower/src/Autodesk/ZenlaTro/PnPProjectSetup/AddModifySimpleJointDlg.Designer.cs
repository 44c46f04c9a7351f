namespace Autodesk.ProcessPower.PnPProjectSetup
{
  partial class AddModifySimpleJointDlg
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddModifySimpleJointDlg));
      this.btnOK = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      this.btnHelp = new System.Windows.Forms.Button();
      this.grpboxConn = new System.Windows.Forms.GroupBox();
      this.dgProperty = new System.Windows.Forms.DataGridView();
      this.cProperty = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.splitContainer1 = new System.Windows.Forms.SplitContainer();
      this.lblEnd1 = new System.Windows.Forms.Label();
      this.lblEnd2 = new System.Windows.Forms.Label();
      this.btnDelete1 = new System.Windows.Forms.Button();
      this.btnFindAdd1 = new System.Windows.Forms.Button();
      this.btnSetRange1 = new System.Windows.Forms.Button();
      this.clstboxFasteners = new System.Windows.Forms.CheckedListBox();
      this.grpboxPropMatches = new System.Windows.Forms.GroupBox();
      this.btnFastenerFilter = new System.Windows.Forms.Button();
      this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.txtboxJointDescription = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.lblLearnMore = new System.Windows.Forms.LinkLabel();
      this.cbIsImperialMetric = new System.Windows.Forms.CheckBox();
      this.lblJoint = new System.Windows.Forms.Label();
      this.txtboxJointName = new System.Windows.Forms.TextBox();
      this.splitContainer2 = new System.Windows.Forms.SplitContainer();
      this.dataGridViewCheckBoxColumn1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
      this.cRequired = new System.Windows.Forms.DataGridViewCheckBoxColumn();
      this.clstboxEnd1 = new TCheckedListBox();
      this.clstboxEnd2 = new TCheckedListBox();
      this.grpboxConn.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dgProperty)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      this.grpboxPropMatches.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
      this.splitContainer2.Panel1.SuspendLayout();
      this.splitContainer2.Panel2.SuspendLayout();
      this.splitContainer2.SuspendLayout();
      this.SuspendLayout();
      // 
      // btnOK
      // 
      resources.ApplyResources(this.btnOK, "btnOK");
      this.btnOK.Name = "btnOK";
      this.btnOK.UseVisualStyleBackColor = true;
      this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
      // 
      // btnCancel
      // 
      resources.ApplyResources(this.btnCancel, "btnCancel");
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.UseVisualStyleBackColor = true;
      // 
      // btnHelp
      // 
      resources.ApplyResources(this.btnHelp, "btnHelp");
      this.btnHelp.Name = "btnHelp";
      this.btnHelp.UseVisualStyleBackColor = true;
      this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
      // 
      // grpboxConn
      // 
      resources.ApplyResources(this.grpboxConn, "grpboxConn");
      this.grpboxConn.Controls.Add(this.dgProperty);
      this.grpboxConn.Controls.Add(this.splitContainer1);
      this.grpboxConn.Controls.Add(this.btnDelete1);
      this.grpboxConn.Controls.Add(this.btnFindAdd1);
      this.grpboxConn.Controls.Add(this.btnSetRange1);
      this.grpboxConn.Name = "grpboxConn";
      this.grpboxConn.TabStop = false;
      // 
      // dgProperty
      // 
      this.dgProperty.AllowUserToAddRows = false;
      this.dgProperty.AllowUserToDeleteRows = false;
      this.dgProperty.AllowUserToResizeRows = false;
      resources.ApplyResources(this.dgProperty, "dgProperty");
      this.dgProperty.BackgroundColor = System.Drawing.SystemColors.Control;
      this.dgProperty.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dgProperty.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.cRequired,
            this.cProperty});
      this.dgProperty.MultiSelect = false;
      this.dgProperty.Name = "dgProperty";
      this.dgProperty.RowHeadersVisible = false;
      this.dgProperty.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.dgProperty.CellMouseEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgProperty_CellMouseEnter);
      this.dgProperty.SelectionChanged += new System.EventHandler(this.dgProperty_SelectionChanged);
      // 
      // cProperty
      // 
      this.cProperty.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.cProperty.FillWeight = 77.15736F;
      resources.ApplyResources(this.cProperty, "cProperty");
      this.cProperty.Name = "cProperty";
      this.cProperty.ReadOnly = true;
      // 
      // splitContainer1
      // 
      resources.ApplyResources(this.splitContainer1, "splitContainer1");
      this.splitContainer1.Name = "splitContainer1";
      // 
      // splitContainer1.Panel1
      // 
      this.splitContainer1.Panel1.Controls.Add(this.clstboxEnd1);
      this.splitContainer1.Panel1.Controls.Add(this.lblEnd1);
      // 
      // splitContainer1.Panel2
      // 
      this.splitContainer1.Panel2.Controls.Add(this.clstboxEnd2);
      this.splitContainer1.Panel2.Controls.Add(this.lblEnd2);
      this.splitContainer1.TabStop = false;
      // 
      // lblEnd1
      // 
      resources.ApplyResources(this.lblEnd1, "lblEnd1");
      this.lblEnd1.Name = "lblEnd1";
      // 
      // lblEnd2
      // 
      resources.ApplyResources(this.lblEnd2, "lblEnd2");
      this.lblEnd2.Name = "lblEnd2";
      // 
      // btnDelete1
      // 
      resources.ApplyResources(this.btnDelete1, "btnDelete1");
      this.btnDelete1.Name = "btnDelete1";
      this.btnDelete1.UseVisualStyleBackColor = true;
      this.btnDelete1.Click += new System.EventHandler(this.btnDelete1_Click);
      // 
      // btnFindAdd1
      // 
      resources.ApplyResources(this.btnFindAdd1, "btnFindAdd1");
      this.btnFindAdd1.Name = "btnFindAdd1";
      this.btnFindAdd1.UseVisualStyleBackColor = true;
      this.btnFindAdd1.Click += new System.EventHandler(this.btnFindAdd1_Click);
      // 
      // btnSetRange1
      // 
      resources.ApplyResources(this.btnSetRange1, "btnSetRange1");
      this.btnSetRange1.Name = "btnSetRange1";
      this.btnSetRange1.UseVisualStyleBackColor = true;
      this.btnSetRange1.Click += new System.EventHandler(this.btnSetRange1_Click);
      // 
      // clstboxFasteners
      // 
      resources.ApplyResources(this.clstboxFasteners, "clstboxFasteners");
      this.clstboxFasteners.FormattingEnabled = true;
      this.clstboxFasteners.MultiColumn = true;
      this.clstboxFasteners.Name = "clstboxFasteners";
      this.clstboxFasteners.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.clstboxFasteners_ItemCheck);
      this.clstboxFasteners.SelectedIndexChanged += new System.EventHandler(this.clstboxFasteners_ItemSelected);
      // 
      // grpboxPropMatches
      // 
      resources.ApplyResources(this.grpboxPropMatches, "grpboxPropMatches");
      this.grpboxPropMatches.Controls.Add(this.btnFastenerFilter);
      this.grpboxPropMatches.Controls.Add(this.clstboxFasteners);
      this.grpboxPropMatches.Name = "grpboxPropMatches";
      this.grpboxPropMatches.TabStop = false;
      // 
      // btnFastenerFilter
      // 
      resources.ApplyResources(this.btnFastenerFilter, "btnFastenerFilter");
      this.btnFastenerFilter.Name = "btnFastenerFilter";
      this.btnFastenerFilter.UseVisualStyleBackColor = true;
      this.btnFastenerFilter.Click += new System.EventHandler(this.btnFastenerFilter_Click);
      // 
      // dataGridViewTextBoxColumn1
      // 
      this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.dataGridViewTextBoxColumn1.FillWeight = 75F;
      resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
      this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
      this.dataGridViewTextBoxColumn1.ReadOnly = true;
      // 
      // txtboxJointDescription
      // 
      resources.ApplyResources(this.txtboxJointDescription, "txtboxJointDescription");
      this.txtboxJointDescription.Name = "txtboxJointDescription";
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // lblLearnMore
      // 
      resources.ApplyResources(this.lblLearnMore, "lblLearnMore");
      this.lblLearnMore.Name = "lblLearnMore";
      this.lblLearnMore.TabStop = true;
      this.lblLearnMore.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblLearnMore_LinkClicked);
      // 
      // cbIsImperialMetric
      // 
      resources.ApplyResources(this.cbIsImperialMetric, "cbIsImperialMetric");
      this.cbIsImperialMetric.Name = "cbIsImperialMetric";
      this.cbIsImperialMetric.UseVisualStyleBackColor = true;
      this.cbIsImperialMetric.CheckedChanged += new System.EventHandler(this.cbIsImperialMetric_CheckedChanged);
      // 
      // lblJoint
      // 
      resources.ApplyResources(this.lblJoint, "lblJoint");
      this.lblJoint.Name = "lblJoint";
      // 
      // txtboxJointName
      // 
      resources.ApplyResources(this.txtboxJointName, "txtboxJointName");
      this.txtboxJointName.Name = "txtboxJointName";
      this.txtboxJointName.TextChanged += new System.EventHandler(this.txtboxJointName_TextChanged);
      // 
      // splitContainer2
      // 
      resources.ApplyResources(this.splitContainer2, "splitContainer2");
      this.splitContainer2.Name = "splitContainer2";
      // 
      // splitContainer2.Panel1
      // 
      this.splitContainer2.Panel1.Controls.Add(this.txtboxJointName);
      this.splitContainer2.Panel1.Controls.Add(this.lblJoint);
      // 
      // splitContainer2.Panel2
      // 
      this.splitContainer2.Panel2.Controls.Add(this.txtboxJointDescription);
      this.splitContainer2.Panel2.Controls.Add(this.label1);
      this.splitContainer2.TabStop = false;
      // 
      // dataGridViewCheckBoxColumn1
      // 
      this.dataGridViewCheckBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.dataGridViewCheckBoxColumn1.FillWeight = 25F;
      resources.ApplyResources(this.dataGridViewCheckBoxColumn1, "dataGridViewCheckBoxColumn1");
      this.dataGridViewCheckBoxColumn1.Name = "dataGridViewCheckBoxColumn1";
      // 
      // cRequired
      // 
      this.cRequired.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.cRequired.FillWeight = 22.84264F;
      resources.ApplyResources(this.cRequired, "cRequired");
      this.cRequired.Name = "cRequired";
      // 
      // clstboxEnd1
      // 
      resources.ApplyResources(this.clstboxEnd1, "clstboxEnd1");
      this.clstboxEnd1.CheckOnClick = true;
      this.clstboxEnd1.FormattingEnabled = true;
      this.clstboxEnd1.MultiColumn = true;
      this.clstboxEnd1.Name = "clstboxEnd1";
      this.clstboxEnd1.Sorted = true;
      this.clstboxEnd1.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.clstboxEnd1_ItemCheck);
      // 
      // clstboxEnd2
      // 
      resources.ApplyResources(this.clstboxEnd2, "clstboxEnd2");
      this.clstboxEnd2.CheckOnClick = true;
      this.clstboxEnd2.FormattingEnabled = true;
      this.clstboxEnd2.MultiColumn = true;
      this.clstboxEnd2.Name = "clstboxEnd2";
      this.clstboxEnd2.Sorted = true;
      this.clstboxEnd2.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.clstboxEnd2_ItemCheck);
      // 
      // AddModifySimpleJointDlg
      // 
      this.AcceptButton = this.btnOK;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btnCancel;
      this.Controls.Add(this.splitContainer2);
      this.Controls.Add(this.cbIsImperialMetric);
      this.Controls.Add(this.lblLearnMore);
      this.Controls.Add(this.grpboxPropMatches);
      this.Controls.Add(this.grpboxConn);
      this.Controls.Add(this.btnHelp);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnOK);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "AddModifySimpleJointDlg";
      this.ShowInTaskbar = false;
      this.Load += new System.EventHandler(this.AddModifySimpleJointDlg_Load);
      this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.AddModifySimpleJointDlg_HelpRequested);
      this.grpboxConn.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.dgProperty)).EndInit();
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel1.PerformLayout();
      this.splitContainer1.Panel2.ResumeLayout(false);
      this.splitContainer1.Panel2.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
      this.splitContainer1.ResumeLayout(false);
      this.grpboxPropMatches.ResumeLayout(false);
      this.splitContainer2.Panel1.ResumeLayout(false);
      this.splitContainer2.Panel1.PerformLayout();
      this.splitContainer2.Panel2.ResumeLayout(false);
      this.splitContainer2.Panel2.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
      this.splitContainer2.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.Button btnOK;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.Button btnHelp;
    private System.Windows.Forms.GroupBox grpboxConn;
    private System.Windows.Forms.SplitContainer splitContainer1;
    private TCheckedListBox clstboxEnd1;
    private System.Windows.Forms.Label lblEnd1;
    private TCheckedListBox clstboxEnd2;
    private System.Windows.Forms.Label lblEnd2;
    private System.Windows.Forms.CheckedListBox clstboxFasteners;
    private System.Windows.Forms.GroupBox grpboxPropMatches;
    private System.Windows.Forms.Button btnDelete1;
    private System.Windows.Forms.Button btnSetRange1;
    private System.Windows.Forms.Button btnFindAdd1;
    private System.Windows.Forms.DataGridView dgProperty;
    private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
    private System.Windows.Forms.TextBox txtboxJointDescription;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn1;
    private System.Windows.Forms.LinkLabel lblLearnMore;
    private System.Windows.Forms.CheckBox cbIsImperialMetric;
    private System.Windows.Forms.Label lblJoint;
    private System.Windows.Forms.TextBox txtboxJointName;
    private System.Windows.Forms.SplitContainer splitContainer2;
    private System.Windows.Forms.Button btnFastenerFilter;
    private System.Windows.Forms.DataGridViewCheckBoxColumn cRequired;
    private System.Windows.Forms.DataGridViewTextBoxColumn cProperty;
  }
}

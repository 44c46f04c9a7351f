namespace Autodesk.ProcessPower.PnPProjectSetup {
  partial class EndConnectionMappingDlg {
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EndConnectionMappingDlg));
      this.label1 = new System.Windows.Forms.Label();
      this.m_dgvEndConnection = new System.Windows.Forms.DataGridView();
      this.m_columnPIDEndConnection = new System.Windows.Forms.DataGridViewComboBoxColumn();
      this.m_columnSpecEndConnection = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.m_btnOK = new System.Windows.Forms.Button();
      this.m_btnHelp = new System.Windows.Forms.Button();
      this.m_btnCancel = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.m_dgvEndConnection)).BeginInit();
      this.SuspendLayout();
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // m_dgvEndConnection
      // 
      this.m_dgvEndConnection.AllowUserToAddRows = false;
      this.m_dgvEndConnection.AllowUserToDeleteRows = false;
      this.m_dgvEndConnection.AllowUserToResizeRows = false;
      resources.ApplyResources(this.m_dgvEndConnection, "m_dgvEndConnection");
      this.m_dgvEndConnection.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.m_dgvEndConnection.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.m_columnPIDEndConnection,
            this.m_columnSpecEndConnection});
      this.m_dgvEndConnection.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
      this.m_dgvEndConnection.MultiSelect = false;
      this.m_dgvEndConnection.Name = "m_dgvEndConnection";
      this.m_dgvEndConnection.RowHeadersVisible = false;
      this.m_dgvEndConnection.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.m_dgvEndConnection_EditingControlShowing);
      // 
      // m_columnPIDEndConnection
      // 
      this.m_columnPIDEndConnection.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      resources.ApplyResources(this.m_columnPIDEndConnection, "m_columnPIDEndConnection");
      this.m_columnPIDEndConnection.Name = "m_columnPIDEndConnection";
      // 
      // m_columnSpecEndConnection
      // 
      this.m_columnSpecEndConnection.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      resources.ApplyResources(this.m_columnSpecEndConnection, "m_columnSpecEndConnection");
      this.m_columnSpecEndConnection.Name = "m_columnSpecEndConnection";
      this.m_columnSpecEndConnection.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
      // 
      // m_btnOK
      // 
      resources.ApplyResources(this.m_btnOK, "m_btnOK");
      this.m_btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.m_btnOK.Name = "m_btnOK";
      this.m_btnOK.UseVisualStyleBackColor = true;
      this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
      // 
      // m_btnHelp
      // 
      resources.ApplyResources(this.m_btnHelp, "m_btnHelp");
      this.m_btnHelp.Name = "m_btnHelp";
      this.m_btnHelp.UseVisualStyleBackColor = true;
      this.m_btnHelp.Click += new System.EventHandler(this.m_btnHelp_Click);
      // 
      // m_btnCancel
      // 
      resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
      this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.m_btnCancel.Name = "m_btnCancel";
      this.m_btnCancel.UseVisualStyleBackColor = true;
      this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
      // 
      // EndConnectionMappingDlg
      // 
      this.AcceptButton = this.m_btnOK;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.m_btnCancel;
      this.Controls.Add(this.m_btnCancel);
      this.Controls.Add(this.m_btnHelp);
      this.Controls.Add(this.m_btnOK);
      this.Controls.Add(this.m_dgvEndConnection);
      this.Controls.Add(this.label1);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "EndConnectionMappingDlg";
      this.ShowInTaskbar = false;
      this.Load += new System.EventHandler(this.EndConnectionMappingDlg_Load);
      ((System.ComponentModel.ISupportInitialize)(this.m_dgvEndConnection)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.DataGridView m_dgvEndConnection;
    private System.Windows.Forms.Button m_btnOK;
    private System.Windows.Forms.Button m_btnHelp;
    private System.Windows.Forms.Button m_btnCancel;
    private System.Windows.Forms.DataGridViewComboBoxColumn m_columnPIDEndConnection;
    private System.Windows.Forms.DataGridViewTextBoxColumn m_columnSpecEndConnection;
  }
}

namespace Autodesk.ProcessPower.PlantReplicationManager
{
    partial class DataSourceControl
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

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmbDbmsType = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.panelDataSource = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // cmbDbmsType
            // 
            this.cmbDbmsType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbDbmsType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDbmsType.FormattingEnabled = true;
            this.cmbDbmsType.Items.AddRange(new object[] {
            "SQL Server",
            "SQLite"});
            this.cmbDbmsType.Location = new System.Drawing.Point(103, 23);
            this.cmbDbmsType.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.cmbDbmsType.Name = "cmbDbmsType";
            this.cmbDbmsType.Size = new System.Drawing.Size(98, 21);
            this.cmbDbmsType.TabIndex = 0;
            this.cmbDbmsType.SelectedIndexChanged += new System.EventHandler(this.cmbDbmsType_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 25);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "DBMS Type";
            // 
            // panelDataSource
            // 
            this.panelDataSource.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelDataSource.Location = new System.Drawing.Point(0, 56);
            this.panelDataSource.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.panelDataSource.Name = "panelDataSource";
            this.panelDataSource.Size = new System.Drawing.Size(332, 190);
            this.panelDataSource.TabIndex = 2;
            // 
            // DataSourceControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelDataSource);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmbDbmsType);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Name = "DataSourceControl";
            this.Size = new System.Drawing.Size(334, 249);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ComboBox cmbDbmsType;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panelDataSource;
    }
}

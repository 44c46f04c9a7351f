namespace Autodesk.ProcessPower.DataGrid
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    partial class DataGridViewRowSpinner
    {

        #region Methods
        protected override void Dispose(bool disposing)
        {
            if ((disposing) && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }
        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataGridViewRowSpinner));
            this.m_firstRowBtn = new System.Windows.Forms.Button();
            this.m_previousRowBtn = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.m_recordIndexTextBox = new System.Windows.Forms.TextBox();
            this.m_rowCountLabel = new System.Windows.Forms.Label();
            this.m_lastRowBtn = new System.Windows.Forms.Button();
            this.m_nextRowBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_firstRowBtn
            // 
            resources.ApplyResources(this.m_firstRowBtn, "m_firstRowBtn");
            this.m_firstRowBtn.Name = "m_firstRowBtn";
            this.m_firstRowBtn.UseVisualStyleBackColor = true;
            this.m_firstRowBtn.Click += new System.EventHandler(this.m_firstRowBtn_Click);
            // 
            // m_previousRowBtn
            // 
            resources.ApplyResources(this.m_previousRowBtn, "m_previousRowBtn");
            this.m_previousRowBtn.Name = "m_previousRowBtn";
            this.m_previousRowBtn.UseVisualStyleBackColor = true;
            this.m_previousRowBtn.Click += new System.EventHandler(this.m_previousRowBtn_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_recordIndexTextBox
            // 
            this.m_recordIndexTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.m_recordIndexTextBox, "m_recordIndexTextBox");
            this.m_recordIndexTextBox.Name = "m_recordIndexTextBox";
            this.m_recordIndexTextBox.Leave += new System.EventHandler(this.m_recordIndexTextBox_Leave);
            this.m_recordIndexTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.m_recordIndexTextBox_KeyUp);
            this.m_recordIndexTextBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_recordIndexTextBox_MouseDown);
            // 
            // m_rowCountLabel
            // 
            resources.ApplyResources(this.m_rowCountLabel, "m_rowCountLabel");
            this.m_rowCountLabel.Name = "m_rowCountLabel";
            // 
            // m_lastRowBtn
            // 
            resources.ApplyResources(this.m_lastRowBtn, "m_lastRowBtn");
            this.m_lastRowBtn.Name = "m_lastRowBtn";
            this.m_lastRowBtn.UseVisualStyleBackColor = true;
            this.m_lastRowBtn.Click += new System.EventHandler(this.m_lastRowBtn_Click);
            // 
            // m_nextRowBtn
            // 
            resources.ApplyResources(this.m_nextRowBtn, "m_nextRowBtn");
            this.m_nextRowBtn.Name = "m_nextRowBtn";
            this.m_nextRowBtn.UseVisualStyleBackColor = true;
            this.m_nextRowBtn.Click += new System.EventHandler(this.m_nextRowBtn_Click);
            // 
            // DataGridViewRowSpinner
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.m_lastRowBtn);
            this.Controls.Add(this.m_nextRowBtn);
            this.Controls.Add(this.m_rowCountLabel);
            this.Controls.Add(this.m_recordIndexTextBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_previousRowBtn);
            this.Controls.Add(this.m_firstRowBtn);
            this.Name = "DataGridViewRowSpinner";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Fields
        // Fields
        private Button m_firstRowBtn;
        private Button m_previousRowBtn;
        private Label label1;
        private TextBox m_recordIndexTextBox;
        private Label m_rowCountLabel;
        private Button m_lastRowBtn;
        private Button m_nextRowBtn;
        private int m_locationFactorY = -1;
        #endregion

        #region Fields
        // Fields
        private double m_buttonSizeFactor = 1;
        private double m_factorY = 1.0;
        private int m_recordCount;
        private int m_oldRecordIndex;
        private int m_recordIndex;
        private double m_factorX = 1.0;
        private IContainer components;
        private bool m_firstClick = true;
        #endregion
    }
}

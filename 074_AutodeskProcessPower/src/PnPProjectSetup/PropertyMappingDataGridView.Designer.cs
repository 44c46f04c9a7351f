namespace Autodesk.ProcessPower.PnPProjectSetup
{
    partial class PropertyMappingDataGridView
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyMappingDataGridView));
            this.m_datagridviewPropertyMapping = new System.Windows.Forms.DataGridView();
            this.m_labelInfo = new System.Windows.Forms.Label();
            this.m_headercellValidate = new Autodesk.ProcessPower.PnPProjectSetup.SelectAllorNoneHeaderCell();
            ((System.ComponentModel.ISupportInitialize)(this.m_datagridviewPropertyMapping)).BeginInit();
            this.SuspendLayout();
            // 
            // m_datagridviewPropertyMapping
            // 
            resources.ApplyResources(this.m_datagridviewPropertyMapping, "m_datagridviewPropertyMapping");
            this.m_datagridviewPropertyMapping.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.m_datagridviewPropertyMapping.EnableHeadersVisualStyles = false;
            this.m_datagridviewPropertyMapping.Name = "m_datagridviewPropertyMapping";
            this.m_datagridviewPropertyMapping.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.m_datagridviewPropertyMapping_CellValueChanged);
            this.m_datagridviewPropertyMapping.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.m_datagridviewPropertyMapping_EditingControlShowing);
            this.m_datagridviewPropertyMapping.Resize += new System.EventHandler(this.m_datagridviewPropertyMapping_Resize);
            this.m_datagridviewPropertyMapping.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.m_datagridviewPropertyMapping_ColumnWidthChanged);
            this.m_datagridviewPropertyMapping.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.m_datagridviewPropertyMapping_CellContentClick);
            this.m_datagridviewPropertyMapping.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.m_datagridviewPropertyMapping_CellPainting);
            this.m_datagridviewPropertyMapping.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.m_datagridviewPropertyMapping_CellClick);
            //
            // m_labelInfo
            // 
            resources.ApplyResources(this.m_labelInfo, "m_labelInfo");
            this.m_labelInfo.Name = "m_labelInfo";
            // 
            // m_headercellValidate
            // 
            resources.ApplyResources(this.m_headercellValidate, "m_headercellValidate");
            this.m_headercellValidate.Name = "m_headercellValidate";
            // 
            // PropertyMappingDataGridView
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.m_headercellValidate);
            this.Controls.Add(this.m_datagridviewPropertyMapping);
            this.Controls.Add(this.m_labelInfo);
            this.Name = "PropertyMappingDataGridView";
            this.Resize += new System.EventHandler(this.m_datagridviewPropertyMapping_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.m_datagridviewPropertyMapping)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.DataGridView m_datagridviewPropertyMapping;
        private SelectAllorNoneHeaderCell m_headercellValidate;
        private System.Windows.Forms.Label m_labelInfo;

    }
}
